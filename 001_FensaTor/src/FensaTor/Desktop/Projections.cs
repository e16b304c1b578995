/*
 * Holds the F# function objects that the Projections queries pass to list, option and map helpers:
 * filters, selectors and mappers over catalog records and their frame calibration bindings. Most
 * keep their inputs (a catalog, a bindings map, stores or a date resolver) in public fields set
 * once by an internal constructor, and Invoke does the per-item work. The stateless selectors
 * expose one shared static Instance instead. For session calibration, SessionTupleBuilder builds
 * (canonical key, key, record) triples, SessionInstrumentSelector and SessionRecordSelector pull
 * their first and third items, and SessionCalibrationEntryMapper turns one group of triples into a
 * tallied entry using the slot classifiers, slot filters and flat counters. The usage and health
 * mappers instead walk a calibration's slots and look each master up in the catalog.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop
{
  public static partial class Projections
  {
    /// <summary>
    /// Keeps a (record, date) pair when no session date is set, or when the pair's
    /// date falls on the same day as the session date.
    /// </summary>
    internal sealed partial class SessionDateMatcher : FSharpFunc<Tuple<ArtifactRecord, FSharpOption<DateTime>>, bool>
    {
      /// <summary>
      /// F# None options are null at runtime, so the null checks below test for None. Once a
      /// session date is set, a pair with no date is dropped, and otherwise only the calendar day
      /// counts: 01:00 and 22:00 on the same day match, but 23:50 and 00:10 on the next day do not.
      /// </summary>
      public override bool Invoke(Tuple<ArtifactRecord, FSharpOption<DateTime>> pair)
      {
        FSharpOption<DateTime> recordDate = pair.Item2;
        // This check must come first: with no session date even undated pairs are kept, and
        // reordering it would drop them.
        if (sessionDate == null)
          return true;
        if (recordDate == null)
          return false;
        return recordDate.Value.Date == sessionDate.Value.Date;
      }
    }

    /// <summary>
    /// Pairs a record with its own session date, falling back to the stack's session date.
    /// </summary>
    internal sealed class SessionDateResolver : FSharpFunc<ArtifactRecord, Tuple<ArtifactRecord, FSharpOption<DateTime>>>
    {
      /// <summary>
      /// Called with the record's bux value, and only when the record's own bwq is None.
      /// </summary>
      public FSharpFunc<string, FSharpOption<DateTime>> stackSessionDate;

      internal SessionDateResolver(FSharpFunc<string, FSharpOption<DateTime>> stackSessionDate)
      {
        this.stackSessionDate = stackSessionDate;
      }

      public override Tuple<ArtifactRecord, FSharpOption<DateTime>> Invoke(ArtifactRecord r)
      {
        // The ?? works because None is null. A Some bwq always wins over the stack's date, and if
        // the fallback also yields None, the pair carries None, which SessionDateMatcher drops
        // whenever a session date is set.
        FSharpOption<DateTime> date = r.bwq ?? stackSessionDate.Invoke(r.bux);
        return Tuple.Create(r, date);
      }
    }

    /// <summary>Matches flat masters of one equipment group.</summary>
    internal sealed class FlatGroupMatcher : FSharpFunc<ArtifactRecord, bool>
    {
      public string equipmentGroupId;

      internal FlatGroupMatcher(string equipmentGroupId)
      {
        this.equipmentGroupId = equipmentGroupId;
      }

      public override bool Invoke(ArtifactRecord r)
      {
        // Both string tests are ordinal and case-sensitive, so "master" or "FLAT" fail. bwv is
        // compared structurally with Some(equipmentGroupId), so a record whose bwv is None never
        // matches.
        if (string.Equals(r.bvc, "Master") && string.Equals(r.bvd, "Flat"))
          return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<string>>(r.bwv, FSharpOption<string>.Some(equipmentGroupId));
        return false;
      }
    }

    /// <summary>
    /// Reports a slot's master as <c>missing</c> or <c>rejected</c>; healthy or unbound slots yield nothing.
    /// </summary>
    internal sealed class MasterHealthMapper : FSharpFunc<Tuple<string, FSharpOption<string>>, FSharpOption<CalibrationMasterHealthDto>>
    {
      public Catalog catalog;

      internal MasterHealthMapper(Catalog catalog)
      {
        this.catalog = catalog;
      }

      /// <summary>
      /// Four outcomes: an unbound slot (None id) gives None; an id absent from the catalog gives
      /// missing; a found master with bwu true gives rejected; a found master with bwu false gives
      /// None. Returning None lets a choose over slots keep only the missing and rejected ones.
      /// </summary>
      public override FSharpOption<CalibrationMasterHealthDto> Invoke(Tuple<string, FSharpOption<string>> slot)
      {
        string slotName = slot.Item1;
        FSharpOption<string> masterId = slot.Item2;
        if (masterId == null)
          return null;
        string id = masterId.Value;
        FSharpOption<ArtifactRecord> master = catalog.GetById.Invoke(id);
        if (master == null)
          return FSharpOption<CalibrationMasterHealthDto>.Some(new CalibrationMasterHealthDto(slotName, id, "missing"));
        if (master.Value.bwu)
          return FSharpOption<CalibrationMasterHealthDto>.Some(new CalibrationMasterHealthDto(slotName, id, "rejected"));
        return null;
      }
    }

    /// <summary>Looks up a record by id, keeping it only when it is a light.</summary>
    internal sealed class LightRecordLookup : FSharpFunc<string, FSharpOption<ArtifactRecord>>
    {
      public Catalog catalog;

      internal LightRecordLookup(Catalog catalog)
      {
        this.catalog = catalog;
      }

      /// <summary>
      /// None comes back in two cases: the id is not in the catalog, or the record fails
      /// Projections.isLight.
      /// </summary>
      public override FSharpOption<ArtifactRecord> Invoke(string id)
      {
        FSharpOption<ArtifactRecord> found = catalog.GetById.Invoke(id);
        if (found == null)
          return null;
        ArtifactRecord record = found.Value;
        if (Projections.isLight(record))
          return FSharpOption<ArtifactRecord>.Some(record);
        return null;
      }
    }

    /// <summary>Selects a record's id.</summary>
    internal sealed class ArtifactIdSelector : FSharpFunc<ArtifactRecord, string>
    {
      internal ArtifactIdSelector()
      {
      }

      public override string Invoke(ArtifactRecord r)
      {
        return r.bux;
      }

      /// <summary>
      /// Holds no state, so this one shared object serves every call.
      /// </summary>
      internal static readonly ArtifactIdSelector Instance = new ArtifactIdSelector();
    }

    /// <summary>Builds the batch item for a record from its calibration binding.</summary>
    internal sealed class BatchItemMapper : FSharpFunc<ArtifactRecord, ApiContracts.FrameCalibrationBatchItemDto>
    {
      public FSharpMap<string, FrameCalibration> bindings;

      internal BatchItemMapper(FSharpMap<string, FrameCalibration> bindings)
      {
        this.bindings = bindings;
      }

      /// <summary>
      /// Every record yields an item, even one with no entry in the bindings map.
      /// </summary>
      public override ApiContracts.FrameCalibrationBatchItemDto Invoke(ArtifactRecord r)
      {
        FSharpOption<FrameCalibration> found = bindings.TryFind(r.bux);
        // Built on every call, found or not, from the record's bux value; it is used only when
        // TryFind returns None.
        FrameCalibration fallback = FrameCalibrationModule.unset(r.bux);
        FrameCalibration calibration = found != null ? found.Value : fallback;
        // bxi is passed through Projections.nVal before going into the item.
        return new ApiContracts.FrameCalibrationBatchItemDto(Projections.frameCalibrationDto(calibration), Projections.nVal<bool>(r.bxi));
      }
    }

    /// <summary>Selects a record's optional target id.</summary>
    internal sealed class OptionalStringSelector : FSharpFunc<ArtifactRecord, FSharpOption<string>>
    {
      internal OptionalStringSelector()
      {
      }

      public override FSharpOption<string> Invoke(ArtifactRecord r)
      {
        return r.bvn;
      }

      internal static readonly OptionalStringSelector Instance = new OptionalStringSelector();
    }

    /// <summary>
    /// Matches lights of one session day, optionally narrowed to an object name and an equipment-group token.
    /// </summary>
    internal sealed class SessionMatchFilter : FSharpFunc<ArtifactRecord, bool>
    {
      public DateTime sessionDate;
      public FSharpOption<string> objectName;
      public FSharpOption<string> GroupToken;

      internal SessionMatchFilter(DateTime sessionDate, FSharpOption<string> objectName, FSharpOption<string> groupToken)
      {
        this.sessionDate = sessionDate;
        this.objectName = objectName;
        this.GroupToken = groupToken;
      }

      /// <summary>
      /// Checks run cheapest-first and stop at the first failure: light, then session day, then
      /// object name, then group token.
      /// </summary>
      public override bool Invoke(ArtifactRecord r)
      {
        if (!Projections.isLight(r))
          return false;
        // Only the date part of sessionDate is used, so 08:00 and 23:00 on one day select the same
        // lights; a record whose sessionDay is None never matches.
        if (!LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<DateTime>>(Projections.sessionDay(r), FSharpOption<DateTime>.Some(sessionDate.Date)))
          return false;
        // A None objectName accepts any object, including records whose bvn is None; otherwise bvn
        // must be Some of exactly that string, ordinal and case-sensitive.
        bool objectMatches = objectName == null
          || LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<string>>(r.bvn, FSharpOption<string>.Some(objectName.Value));
        if (!objectMatches)
          return false;
        if (GroupToken == null)
          return true;
        // A None token accepts any group; otherwise the comparison with Projections.groupToken is
        // ordinal.
        return string.Equals(Projections.groupToken(r), GroupToken.Value);
      }
    }

    /// <summary>Selects a record's id as its key.</summary>
    internal sealed class ArtifactKeySelector : FSharpFunc<ArtifactRecord, string>
    {
      internal ArtifactKeySelector()
      {
      }

      public override string Invoke(ArtifactRecord r)
      {
        return r.bux;
      }

      internal static readonly ArtifactKeySelector Instance = new ArtifactKeySelector();
    }

    internal sealed partial class ValuePredicate<T> : FSharpFunc<T, bool>
    {
      /// <summary>
      /// Set once by the constructor and not changed afterwards in the shown code.
      /// </summary>
      public T Operand;

      internal ValuePredicate(T operand)
      {
        this.Operand = operand;
      }
    }

    /// <summary>Selects the record out of a (canonical key, key, record) triple.</summary>
    internal sealed class SessionRecordSelector : FSharpFunc<Tuple<string, SessionCalibrationKey, ArtifactRecord>, ArtifactRecord>
    {
      internal SessionRecordSelector()
      {
      }

      public override ArtifactRecord Invoke(Tuple<string, SessionCalibrationKey, ArtifactRecord> entry)
      {
        return entry.Item3;
      }

      /// <summary>
      /// Shared stateless instance used by SessionCalibrationEntryMapper to turn its triples into
      /// records.
      /// </summary>
      internal static readonly SessionRecordSelector Instance = new SessionRecordSelector();
    }

    /// <summary>Classifies a light's bias slot.</summary>
    internal sealed class BiasSlotClassifier : FSharpFunc<ArtifactRecord, string>
    {
      public Catalog catalog;
      public FSharpMap<string, FrameCalibration> bindings;

      internal BiasSlotClassifier(Catalog catalog, FSharpMap<string, FrameCalibration> bindings)
      {
        this.catalog = catalog;
        this.bindings = bindings;
      }

      public override string Invoke(ArtifactRecord r)
      {
        // Reads only the Bias slot of what Projections.fin returns for this record and this
        // bindings map, then passes it to classifySlot with the catalog.
        return Projections.classifySlot(catalog, Projections.fin(bindings, r).Bias);
      }
    }

    /// <summary>Drops <c>unset</c> dark statuses unless the group warns on missing darks.</summary>
    internal sealed class DarkSlotFilter : FSharpFunc<string, bool>
    {
      public bool warnOnMissingDark;

      internal DarkSlotFilter(bool warnOnMissingDark)
      {
        this.warnOnMissingDark = warnOnMissingDark;
      }

      /// <summary>
      /// With warnings on, every status passes. With them off, only the exact string unset is
      /// removed, so missing and rejected darks are still counted.
      /// </summary>
      public override bool Invoke(string s)
      {
        if (warnOnMissingDark)
          return true;
        return !string.Equals(s, "unset");
      }
    }

    /// <summary>Classifies a light's dark slot.</summary>
    internal sealed class DarkSlotClassifier : FSharpFunc<ArtifactRecord, string>
    {
      public Catalog catalog;
      public FSharpMap<string, FrameCalibration> bindings;

      internal DarkSlotClassifier(Catalog catalog, FSharpMap<string, FrameCalibration> bindings)
      {
        this.catalog = catalog;
        this.bindings = bindings;
      }

      public override string Invoke(ArtifactRecord r)
      {
        // Same path as the bias classifier, but on the Dark slot.
        return Projections.classifySlot(catalog, Projections.fin(bindings, r).Dark);
      }
    }

    /// <summary>
    /// Drops <c>unset</c> and <c>missing</c> flat statuses unless the group warns on missing flats.
    /// </summary>
    internal sealed class FlatSlotFilter : FSharpFunc<string, bool>
    {
      public bool warnOnMissingFlat;

      internal FlatSlotFilter(bool warnOnMissingFlat)
      {
        this.warnOnMissingFlat = warnOnMissingFlat;
      }

      public override bool Invoke(string s)
      {
        // With warnings off, [master, unset, missing, none] becomes [master, none]; rejected flats
        // are always kept.
        if (warnOnMissingFlat)
          return true;
        return !string.Equals(s, "unset") && !string.Equals(s, "missing");
      }
    }

    /// <summary>Classifies a light's flat slot.</summary>
    internal sealed class FlatSlotClassifier : FSharpFunc<ArtifactRecord, string>
    {
      public Catalog catalog;
      public FSharpMap<string, FrameCalibration> bindings;

      internal FlatSlotClassifier(Catalog catalog, FSharpMap<string, FrameCalibration> bindings)
      {
        this.catalog = catalog;
        this.bindings = bindings;
      }

      public override string Invoke(ArtifactRecord r)
      {
        // Same path as the bias classifier, but on the Flat slot.
        return Projections.classifySlot(catalog, Projections.fin(bindings, r).Flat);
      }
    }

    /// <summary>Matches lights whose flat binding crosses an epoch.</summary>
    internal sealed class FlatCrossEpochFilter : FSharpFunc<ArtifactRecord, bool>
    {
      public Catalog catalog;
      public RigLogbookStore rigLogbook;
      public FSharpFunc<string, FSharpOption<DateTime>> flatNightOf;
      public FSharpMap<string, FrameCalibration> bindings;

      internal FlatCrossEpochFilter(Catalog catalog, RigLogbookStore rigLogbook, FSharpFunc<string, FSharpOption<DateTime>> flatNightOf, FSharpMap<string, FrameCalibration> bindings)
      {
        this.catalog = catalog;
        this.rigLogbook = rigLogbook;
        this.flatNightOf = flatNightOf;
        this.bindings = bindings;
      }

      public override bool Invoke(ArtifactRecord r)
      {
        // flatIsCrossEpoch receives the record together with its Flat slot, plus the caller's
        // flatNightOf resolver and rig logbook.
        return Projections.flatIsCrossEpoch(catalog, rigLogbook, flatNightOf, r, Projections.fin(bindings, r).Flat);
      }
    }

    /// <summary>Matches lights whose flat binding still waits for stacking statistics.</summary>
    internal sealed class FlatStatsPendingFilter : FSharpFunc<ArtifactRecord, bool>
    {
      public Catalog catalog;
      public FSharpMap<string, FrameCalibration> bindings;

      internal FlatStatsPendingFilter(Catalog catalog, FSharpMap<string, FrameCalibration> bindings)
      {
        this.catalog = catalog;
        this.bindings = bindings;
      }

      public override bool Invoke(ArtifactRecord r)
      {
        // Reads only the Flat slot, so bias and dark bindings never affect this count.
        return Projections.flatStatsPending(catalog, Projections.fin(bindings, r).Flat);
      }
    }

    /// <summary>
    /// Builds one session calibration entry from a group of lights sharing a calibration key:
    /// bias, dark and flat status tallies, honouring the equipment group's missing-dark and
    /// missing-flat warning preferences (both default to on).
    /// </summary>
    internal sealed class SessionCalibrationEntryMapper : FSharpFunc<Tuple<string, FSharpList<Tuple<string, SessionCalibrationKey, ArtifactRecord>>>, SessionCalibrationEntryDto>
    {
      public Catalog catalog;
      public EquipmentStore equipment;
      public RigLogbookStore rigLogbook;
      public FSharpFunc<string, FSharpOption<DateTime>> flatNightOf;
      public FSharpMap<string, FrameCalibration> bindings;

      internal SessionCalibrationEntryMapper(Catalog catalog, EquipmentStore equipment, RigLogbookStore rigLogbook, FSharpFunc<string, FSharpOption<DateTime>> flatNightOf, FSharpMap<string, FrameCalibration> bindings)
      {
        this.catalog = catalog;
        this.equipment = equipment;
        this.rigLogbook = rigLogbook;
        this.flatNightOf = flatNightOf;
        this.bindings = bindings;
      }

      /// <summary>
      /// group.Item1 is not read. ListModule.Head throws on an empty list, so each group needs at
      /// least one member, and that first member's key stands for the whole group.
      /// </summary>
      public override SessionCalibrationEntryDto Invoke(Tuple<string, FSharpList<Tuple<string, SessionCalibrationKey, ArtifactRecord>>> group)
      {
        FSharpList<Tuple<string, SessionCalibrationKey, ArtifactRecord>> members = group.Item2;
        SessionCalibrationKey key = ListModule.Head(members).Item2;
        // records keeps every light in the group; the status lists below may be shorter after
        // filtering.
        FSharpList<ArtifactRecord> records = ListModule.Map(SessionRecordSelector.Instance, members);
        FSharpList<string> biasStatuses = ListModule.Map(new BiasSlotClassifier(catalog, bindings), records);

        // With no FilterGroup, or an id unknown to the equipment store, the warning preference
        // falls back to on.
        FSharpOption<StoredEquipmentGroup> darkGroup = key.FilterGroup != null
          ? equipment.TryFindGroup.Invoke(key.FilterGroup.Value)
          : null;
        // Only an explicit Some(false) turns dark warnings off; None for the group or for the
        // setting both mean on.
        bool warnOnMissingDark = darkGroup == null
          || darkGroup.Value.WarnOnMissingDark == null
          || darkGroup.Value.WarnOnMissingDark.Value;
        // Classification happens before filtering, so with warnings off unset darks simply vanish
        // from the tally.
        FSharpList<string> darkStatuses = ListModule.Filter(new DarkSlotFilter(warnOnMissingDark), ListModule.Map(new DarkSlotClassifier(catalog, bindings), records));

        // Same lookup as the dark group, done again for the flat preference.
        FSharpOption<StoredEquipmentGroup> flatGroup = key.FilterGroup != null
          ? equipment.TryFindGroup.Invoke(key.FilterGroup.Value)
          : null;
        // Same defaulting as darks: only an explicit Some(false) turns flat warnings off.
        bool warnOnMissingFlat = flatGroup == null
          || flatGroup.Value.WarnOnMissingFlat == null
          || flatGroup.Value.WarnOnMissingFlat.Value;
        FSharpList<string> flatStatuses = ListModule.Filter(new FlatSlotFilter(warnOnMissingFlat), ListModule.Map(new FlatSlotClassifier(catalog, bindings), records));

        // Both flat counts run over all records, unfiltered by the warning preference, so they can
        // exceed the number of flats left in flatStatuses.
        int crossEpochCount = ListModule.Filter(new FlatCrossEpochFilter(catalog, rigLogbook, flatNightOf, bindings), records).Length;
        int statsPendingCount = ListModule.Filter(new FlatStatsPendingFilter(catalog, bindings), records).Length;

        // Id and name become null when the key has no FilterGroup; the name is also null when
        // nameOf returns None.
        string equipmentGroupId = key.FilterGroup != null ? key.FilterGroup.Value : null;
        FSharpOption<string> groupName = key.FilterGroup != null
          ? Projections.nameOf(equipment, key.FilterGroup.Value)
          : null;
        string equipmentGroupName = groupName != null ? groupName.Value : null;

        // The light count is records.Length, the whole group. The five fio calls receive the
        // filtered flatStatuses, so with flat warnings off the unset and missing labels never find
        // any entries.
        return new SessionCalibrationEntryDto(
          equipmentGroupId,
          equipmentGroupName,
          key.FilterName,
          key.WavelengthNm,
          key.BandpassNm,
          key.ReadoutMode,
          key.InstrumentId,
          key.ImageWidthPx,
          key.ImageHeightPx,
          key.CameraId,
          key.SettingsHash,
          records.Length,
          Projections.fip(biasStatuses),
          Projections.fip(darkStatuses),
          new FlatTallyDto(
            Projections.fio<string>("master", flatStatuses),
            Projections.fio<string>("none", flatStatuses),
            Projections.fio<string>("unset", flatStatuses),
            Projections.fio<string>("rejected", flatStatuses),
            Projections.fio<string>("missing", flatStatuses),
            crossEpochCount,
            statsPendingCount));
      }
    }

    /// <summary>Selects the canonical key out of a (canonical key, key, record) triple.</summary>
    internal sealed class SessionInstrumentSelector : FSharpFunc<Tuple<string, SessionCalibrationKey, ArtifactRecord>, string>
    {
      internal SessionInstrumentSelector()
      {
      }

      /// <summary>
      /// Exposes the canonical key string, which comes first in each triple.
      /// </summary>
      public override string Invoke(Tuple<string, SessionCalibrationKey, ArtifactRecord> entry)
      {
        return entry.Item1;
      }

      internal static readonly SessionInstrumentSelector Instance = new SessionInstrumentSelector();
    }

    /// <summary>
    /// Builds a (canonical key, key, record) triple for records that resolve a recipe key.
    /// </summary>
    internal sealed class SessionTupleBuilder : FSharpFunc<ArtifactRecord, FSharpOption<Tuple<string, SessionCalibrationKey, ArtifactRecord>>>
    {
      public FSharpOption<string> sessionInstrument;

      internal SessionTupleBuilder(FSharpOption<string> sessionInstrument)
      {
        this.sessionInstrument = sessionInstrument;
      }

      /// <summary>
      /// A record for which tryRecipeKeyOf returns None gives None, so a choose over the records
      /// drops it rather than failing.
      /// </summary>
      public override FSharpOption<Tuple<string, SessionCalibrationKey, ArtifactRecord>> Invoke(ArtifactRecord r)
      {
        FSharpOption<SessionCalibrationKey> key = Projections.tryRecipeKeyOf(sessionInstrument, r);
        if (key == null)
          return null;
        SessionCalibrationKey resolved = key.Value;
        // The canonical string is computed once here, so later steps can pick it out without
        // recomputing it from the key.
        return FSharpOption<Tuple<string, SessionCalibrationKey, ArtifactRecord>>.Some(
          Tuple.Create(SessionCalibrationKeyModule.canonical(resolved), resolved, r));
      }
    }

    /// <summary>
    /// Reports a usage row when a slot's master is one of the wanted ids and the light exists.
    /// </summary>
    internal sealed class CalibrationUsageMapper : FSharpFunc<Tuple<string, SlotBinding>, FSharpOption<CalibrationUsageDto>>
    {
      public Catalog catalog;
      public FSharpSet<string> wanted;
      public FrameCalibration Calibration;

      internal CalibrationUsageMapper(Catalog catalog, FSharpSet<string> wanted, FrameCalibration calibration)
      {
        this.catalog = catalog;
        this.wanted = wanted;
        this.Calibration = calibration;
      }

      /// <summary>
      /// A slot yields a row only when all of these hold: its binding has a master id, that id is
      /// in the wanted set, and the calibration's light exists in the catalog.
      /// </summary>
      public override FSharpOption<CalibrationUsageDto> Invoke(Tuple<string, SlotBinding> slot)
      {
        string role = slot.Item1;
        FSharpOption<string> masterId = SlotBindingModule.masterId(slot.Item2);
        if (masterId == null || !wanted.Contains(masterId.Value))
          return null;
        // The light comes from the captured calibration's LightId rather than from the slot, so
        // all three slots of one calibration report the same session, target and group.
        FSharpOption<ArtifactRecord> light = catalog.GetById.Invoke(Calibration.LightId);
        if (light == null)
          return null;
        ArtifactRecord record = light.Value;
        FSharpOption<DateTime> day = Projections.sessionDay(record);
        // The session date is written as year-month-day with dashes; a light with no session day
        // gives null, and a None bvn or bwv likewise becomes null.
        string sessionDate = day != null ? day.Value.ToString("yyyy-MM-dd") : null;
        string targetName = record.bvn != null ? record.bvn.Value : null;
        string equipmentGroupId = record.bwv != null ? record.bwv.Value : null;
        return FSharpOption<CalibrationUsageDto>.Some(new CalibrationUsageDto(masterId.Value, role, sessionDate, targetName, equipmentGroupId));
      }
    }

    /// <summary>Lists a light's bias, dark and flat usages of the wanted masters.</summary>
    internal sealed class CalibrationUsageListBuilder : FSharpFunc<FrameCalibration, FSharpList<CalibrationUsageDto>>
    {
      public Catalog catalog;
      public FSharpSet<string> wanted;

      internal CalibrationUsageListBuilder(Catalog catalog, FSharpSet<string> wanted)
      {
        this.catalog = catalog;
        this.wanted = wanted;
      }

      public override FSharpList<CalibrationUsageDto> Invoke(FrameCalibration fc)
      {
        // The slots are always listed in the order bias, dark, flat, and Choose keeps that order,
        // so each calibration gives at most three rows. A master used in two slots gives two rows,
        // one per role.
        FSharpList<Tuple<string, SlotBinding>> slots = ListModule.OfArray(new[]
        {
          Tuple.Create("bias", fc.Bias),
          Tuple.Create("dark", fc.Dark),
          Tuple.Create("flat", fc.Flat)
        });
        return ListModule.Choose(new CalibrationUsageMapper(catalog, wanted, fc), slots);
      }
    }

    internal sealed partial class RigLogbookEntryMapper : FSharpFunc<RigLogbookRecord, ApiContracts.RigLogbookEntryDto>
    {
      internal RigLogbookEntryMapper()
      {
      }
    }
  }
}
