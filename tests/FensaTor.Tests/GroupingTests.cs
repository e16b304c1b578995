/*
 * Checks Grouping's rule matching of frame metadata against an equipment group, and its
 * session-date and key helpers, with Meta varying only instrument and gain.
 */
using FensaTor.PreProcessing;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Xunit;

namespace FensaTor.Tests;

// Equipment group and session night of a catalogued frame.
public class GroupingTests
{
    static FSharpOption<T> Some<T>(T v) => FSharpOption<T>.Some(v);

    static Grouping.FrameGroupingMeta Meta(string instrument, FSharpOption<double> gain) =>
        new("Frame", "Light", Some(instrument), Some("RedCat 51"), gain, null, null, Some(2), Some(1), null,
            Some(300.0), null, Some(-10.0), Some(4144), Some(2822), null, null, null, Some("M 31"), Some("Ha"));

    [Fact]
    public void A_frame_joins_a_group_only_when_every_rule_matches()
    {
        var rules = ListModule.OfArray(new[]
        {
            new Grouping.GroupRule("INSTRUMENT", " zwo asi294mm ", null),
            new Grouping.GroupRule("Gain", "100", Some("200")),
            new Grouping.GroupRule("binning", "2", null),
        });
        var group = new Grouping.EquipmentGroup("g1", "Mono rig", 1, rules);

        // Rule names and values match regardless of case and surrounding spaces, the gain range
        // 100 to 200 includes 200, and binning 2 matches Some(2).
        Assert.True(Grouping.groupMatches(Meta("ZWO ASI294MM", Some(200.0)), group));
        Assert.False(Grouping.groupMatches(Meta("ZWO ASI294MM", Some(201.0)), group));
        // A frame with no gain fails the gain rule.
        Assert.False(Grouping.groupMatches(Meta("ZWO ASI294MM", null), group));
        Assert.False(Grouping.groupMatches(Meta("ZWO ASI2600MM", Some(150.0)), group));
        // A group with no rules matches nothing.
        Assert.False(Grouping.groupMatches(Meta("ZWO ASI294MM", Some(150.0)), new Grouping.EquipmentGroup("g2", "Empty", 0, FSharpList<Grouping.GroupRule>.Empty)));
    }

    [Fact]
    public void Session_night_rolls_over_at_local_noon_and_keys_join_parts_with_the_unit_separator()
    {
        var utc = new DateTime(2024, 3, 10, 3, 0, 0, DateTimeKind.Utc);
        Assert.Equal(new DateTime(2024, 3, 9), Grouping.sessionDateFromUtc(utc, Some(-120.0)).Value);
        Assert.Equal(new DateTime(2024, 3, 9), Grouping.sessionDateFromUtc(utc, Some(15.0)).Value);
        // Both values put 03:00 UTC on 10 March in the night of 9 March; without one there is no
        // date.
        Assert.Null(Grouping.sessionDateFromUtc(utc, null));

        // Object, filter and group id, each prefixed with S, joined by U+001F.
        Assert.Equal("SM 31\u001FSHa\u001FSg1", Grouping.sessionLightGroupKey("g1", Meta("ZWO ASI294MM", null)));
    }
}
