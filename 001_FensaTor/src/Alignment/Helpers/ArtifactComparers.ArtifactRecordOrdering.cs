/*
 * Orders two ArtifactRecord values key by key, the way a sort or ordered collection needs, by
 * chaining helpers that each compare a group of fields and return the first nonzero result. The
 * chain runs from CompareCaptureTimeAndPaths through CompareIdentifiers, CompareTimestampedLabels,
 * CompareSensorValues, CompareNamesAndScores, CompareReadingsAndCounts, CompareTextAndMeasurements
 * and CompareMeasurementsAndLabel, and ends in CompareRangesAndDates. Helpers taking an int n
 * receive the comparison of the previous helper's last field, which that caller passes only after
 * it has already returned any negative result. The IComparer comp is handed unchanged to every
 * step and used for the optional fields. The position of a field in this chain is its sort
 * priority, so moving one changes the result for any pair of records that differ in more than one
 * field.
 */
using Microsoft.FSharp.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using FensaTor.Desktop;

namespace Alignment.Helpers;

internal static partial class ArtifactComparers
{
    /// <summary>
    /// Ninth group of the chain, reached from CompareTextAndMeasurements only when every earlier
    /// field ties. It compares bwg (optional double), bwh and bwi (optional ints), bwj (optional
    /// double) and bwk (optional string) in that order. It then hands the bwk result to
    /// CompareRangesAndDates. The Unit parameter carries no data, and the shown caller passes null.
    /// </summary>
    internal static int CompareMeasurementsAndLabel(IComparer comp, ArtifactRecord thisR, ArtifactRecord objTemp, Unit unitVar)
    {
        // Leading key of this group. For F# options None is null, and generic comparison sorts
        // null first. So a record with bwg None compared with one holding Some 2.5 gives a
        // negative result here, and the later keys are not looked at.
        var num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(comp, thisR.bwg, objTemp.bwg);
        // Each level computes the field comparison and returns it when it is below or above zero,
        // otherwise it moves to the next field. The last key, bwk, is handled only for a negative
        // result here. Zero or positive is passed as n to CompareRangesAndDates, so for those
        // cases the value returned is whatever that method gives back. Example: bwk Some "b"
        // against Some "a" compares positive, and that positive value travels on as n instead of
        // being returned directly.
        return num < 0
            ? num
            : num > 0
            ? num
            : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(
                     comp,
                    thisR.bwh,
                     objTemp.bwh) < 0
                     ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(
                         comp,
                        thisR.bwh,
                         objTemp.bwh)
                     : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(
                         comp,
                        thisR.bwh,
                         objTemp.bwh) > 0
                         ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(
                             comp,
                            thisR.bwh,
                             objTemp.bwh)
                         : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(
                             comp,
                            thisR.bwi,
                             objTemp.bwi) < 0
                             ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(
                                 comp,
                                thisR.bwi,
                                 objTemp.bwi)
                             : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(
                                 comp,
                                thisR.bwi,
                                 objTemp.bwi) > 0
                                 ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(
                                     comp,
                                    thisR.bwi,
                                     objTemp.bwi)
                                 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                     comp,
                                    thisR.bwj,
                                     objTemp.bwj) < 0
                                     ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                         comp,
                                        thisR.bwj,
                                         objTemp.bwj)
                                     : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                         comp,
                                        thisR.bwj,
                                         objTemp.bwj) > 0
                                         ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                             comp,
                                            thisR.bwj,
                                             objTemp.bwj)
                                         : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(
                                             comp,
                                            thisR.bwk,
                                             objTemp.bwk) < 0
                                             ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(
                                                 comp,
                                                thisR.bwk,
                                                 objTemp.bwk)
                                             : CompareRangesAndDates(
                                                 comp,
                                                thisR,
                                                 objTemp,
                                                 LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, thisR.bwk, objTemp.bwk),
                                                null);
    }

    /// <summary>
    /// Eighth group, entered from CompareReadingsAndCounts with n set to the bwb comparison. By
    /// then that caller has returned any negative bwb result, so n is zero or positive here. The
    /// group compares bwc (optional string), bwd and bwe (optional doubles) and bwf (optional
    /// string), then calls CompareMeasurementsAndLabel.
    /// </summary>
    internal static int CompareTextAndMeasurements(IComparer comp, ArtifactRecord thisR, ArtifactRecord objTemp, int n, Unit unitVar)
    {
        // A positive n means the earlier bwb key already puts this record after the other one.
        // Returning it keeps that decision and skips every later key.
        if (n > 0)
        {
            // For example, bwb Some 7 against Some 3 gives a positive n, which reaches the caller
            // unchanged from this line.
            return n;
        }

        // Only n equal to zero reaches this line, meaning all keys up to bwb tie. The comparer
        // comp orders the strings inside two Some values, and None sorts before any Some.
        var num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, thisR.bwc, objTemp.bwc);
        // Order of keys is bwc, bwd, bwe, bwf. Unlike bwk and bwb in other groups, bwf is checked
        // for both signs here. So CompareMeasurementsAndLabel is called with no n and runs only
        // when all four fields tie exactly under comp.
        return num < 0
            ? num
            : num > 0
            ? num
            : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                     comp,
                    thisR.bwd,
                     objTemp.bwd) < 0
                     ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                         comp,
                        thisR.bwd,
                         objTemp.bwd)
                     : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                         comp,
                        thisR.bwd,
                         objTemp.bwd) > 0
                         ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                             comp,
                            thisR.bwd,
                             objTemp.bwd)
                         : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                             comp,
                            thisR.bwe,
                             objTemp.bwe) < 0
                             ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                 comp,
                                thisR.bwe,
                                 objTemp.bwe)
                             : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                 comp,
                                thisR.bwe,
                                 objTemp.bwe) > 0
                                 ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                     comp,
                                    thisR.bwe,
                                     objTemp.bwe)
                                 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(
                                     comp,
                                    thisR.bwf,
                                     objTemp.bwf) < 0
                                     ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(
                                         comp,
                                        thisR.bwf,
                                         objTemp.bwf)
                                     : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(
                                         comp,
                                        thisR.bwf,
                                         objTemp.bwf) > 0
                                         ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(
                                             comp,
                                            thisR.bwf,
                                             objTemp.bwf)
                                         : CompareMeasurementsAndLabel(comp, thisR, objTemp, null);
    }

    /// <summary>
    /// Sixth group, reached from CompareNamesAndScores after bvt through bvw tie. It compares bvx
    /// (optional double), bvy (optional string), bvz (optional double), then bwa and bwb (optional
    /// ints). It forwards to CompareTextAndMeasurements with the bwb comparison as n.
    /// </summary>
    internal static int CompareReadingsAndCounts(IComparer comp, ArtifactRecord thisR, ArtifactRecord objTemp, Unit unitVar)
    {
        // Leading key bvx: None before Some, and two Some values are compared through comp.
        var num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(comp, thisR.bvx, objTemp.bvx);
        // The first four keys return on any nonzero result. For bwb only a negative result is
        // returned here, and a zero or positive one is handed on as n. That is why
        // CompareTextAndMeasurements begins by returning positive n. Example: bwb None against
        // Some 0 is negative and returns here. Some 4 against Some 4 gives zero, so the walk
        // continues with bwc.
        return num < 0
            ? num
            : num > 0
            ? num
            : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(
                     comp,
                    thisR.bvy,
                     objTemp.bvy) < 0
                     ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(
                         comp,
                        thisR.bvy,
                         objTemp.bvy)
                     : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(
                         comp,
                        thisR.bvy,
                         objTemp.bvy) > 0
                         ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(
                             comp,
                            thisR.bvy,
                             objTemp.bvy)
                         : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                             comp,
                            thisR.bvz,
                             objTemp.bvz) < 0
                             ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                 comp,
                                thisR.bvz,
                                 objTemp.bvz)
                             : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                 comp,
                                thisR.bvz,
                                 objTemp.bvz) > 0
                                 ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                     comp,
                                    thisR.bvz,
                                     objTemp.bvz)
                                 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(
                                     comp,
                                    thisR.bwa,
                                     objTemp.bwa) < 0
                                     ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(
                                         comp,
                                        thisR.bwa,
                                         objTemp.bwa)
                                     : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(
                                         comp,
                                        thisR.bwa,
                                         objTemp.bwa) > 0
                                         ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(
                                             comp,
                                            thisR.bwa,
                                             objTemp.bwa)
                                         : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(
                                             comp,
                                            thisR.bwb,
                                             objTemp.bwb) < 0
                                             ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(
                                                 comp,
                                                thisR.bwb,
                                                 objTemp.bwb)
                                             : CompareTextAndMeasurements(
                                                 comp,
                                                thisR,
                                                 objTemp,
                                                 LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(
                                                     comp,
                                                    thisR.bwb,
                                                     objTemp.bwb),
                                                null);
    }

    /// <summary>
    /// Fourth group, entered from CompareSensorValues with n set to the bvs comparison. Negative
    /// bvs results were already returned there, so n is zero or positive. The group compares bvt
    /// and bvu (optional strings), then bvv and bvw (optional doubles), and after a full tie calls
    /// CompareReadingsAndCounts.
    /// </summary>
    internal static int CompareNamesAndScores(IComparer comp, ArtifactRecord thisR, ArtifactRecord objTemp, int n, Unit unitVar)
    {
        // Positive n means bvs already decided the order. Returning it here keeps later keys from
        // overriding that result.
        if (n > 0)
        {
            // Returned as is, so the caller sees the exact value comp produced for bvs, not a
            // value clamped to 1.
            return n;
        }

        // Reached only with n equal to zero. bvt is compared as an optional string through comp.
        var num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, thisR.bvt, objTemp.bvt);
        // Keys bvt and bvu are compared as strings, then bvv and bvw as doubles. Each one returns
        // its comparison as soon as it is nonzero. When all four tie, the walk moves on to
        // CompareReadingsAndCounts with no n, because every field here was checked for both signs.
        return num < 0
            ? num
            : num > 0
            ? num
            : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(
                     comp,
                    thisR.bvu,
                     objTemp.bvu) < 0
                     ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(
                         comp,
                        thisR.bvu,
                         objTemp.bvu)
                     : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(
                         comp,
                        thisR.bvu,
                         objTemp.bvu) > 0
                         ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(
                             comp,
                            thisR.bvu,
                             objTemp.bvu)
                         : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                             comp,
                            thisR.bvv,
                             objTemp.bvv) < 0
                             ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                 comp,
                                thisR.bvv,
                                 objTemp.bvv)
                             : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                 comp,
                                thisR.bvv,
                                 objTemp.bvv) > 0
                                 ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                     comp,
                                    thisR.bvv,
                                     objTemp.bvv)
                                 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                     comp,
                                    thisR.bvw,
                                     objTemp.bvw) < 0
                                     ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                         comp,
                                        thisR.bvw,
                                         objTemp.bvw)
                                     : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                         comp,
                                        thisR.bvw,
                                         objTemp.bvw) > 0
                                         ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                             comp,
                                            thisR.bvw,
                                             objTemp.bvw)
                                         : CompareReadingsAndCounts(comp, thisR, objTemp, null);
    }

    /// <summary>
    /// Third group, called by CompareTimestampedLabels once bvk through bvn tie. It compares bvo
    /// (optional string), then bvp, bvq, bvr and bvs (optional doubles). The bvs result goes to
    /// CompareNamesAndScores as n.
    /// </summary>
    internal static int CompareSensorValues(IComparer comp, ArtifactRecord thisR, ArtifactRecord objTemp, Unit unitVar)
    {
        // Leading key bvo. A record whose bvo is None sorts before one holding any Some value,
        // whatever its later fields hold.
        var num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, thisR.bvo, objTemp.bvo);
        // bvp, bvq and bvr return on any nonzero comparison. bvs returns here only when negative,
        // and its zero or positive result becomes n for CompareNamesAndScores. Example: bvs Some
        // 1.0 against Some 0.5 is positive and is returned by that method's first check.
        return num < 0
            ? num
            : num > 0
            ? num
            : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                     comp,
                    thisR.bvp,
                     objTemp.bvp) < 0
                     ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                         comp,
                        thisR.bvp,
                         objTemp.bvp)
                     : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                         comp,
                        thisR.bvp,
                         objTemp.bvp) > 0
                         ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                             comp,
                            thisR.bvp,
                             objTemp.bvp)
                         : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                             comp,
                            thisR.bvq,
                             objTemp.bvq) < 0
                             ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                 comp,
                                thisR.bvq,
                                 objTemp.bvq)
                             : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                 comp,
                                thisR.bvq,
                                 objTemp.bvq) > 0
                                 ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                     comp,
                                    thisR.bvq,
                                     objTemp.bvq)
                                 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                     comp,
                                    thisR.bvr,
                                     objTemp.bvr) < 0
                                     ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                         comp,
                                        thisR.bvr,
                                         objTemp.bvr)
                                     : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                         comp,
                                        thisR.bvr,
                                         objTemp.bvr) > 0
                                         ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                             comp,
                                            thisR.bvr,
                                             objTemp.bvr)
                                         : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                             comp,
                                            thisR.bvs,
                                             objTemp.bvs) < 0
                                             ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                                 comp,
                                                thisR.bvs,
                                                 objTemp.bvs)
                                             : CompareNamesAndScores(comp, thisR, objTemp, LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(comp, thisR.bvs, objTemp.bvs), null);
    }

    /// <summary>
    /// Second group after CompareIdentifiers, entered with n set to the bvj comparison. That caller
    /// has already returned a negative bvj, so n is zero or positive. The group compares bvk
    /// (optional string), bvl (optional double), bvm (optional DateTime) and bvn (optional string),
    /// then calls CompareSensorValues.
    /// </summary>
    internal static int CompareTimestampedLabels(IComparer comp, ArtifactRecord thisR, ArtifactRecord objTemp, int n, Unit unitVar)
    {
        // Positive n means bvj already ordered the pair, so that result wins over every key in
        // this group.
        if (n > 0)
        {
            // The caller's value is passed back untouched.
            return n;
        }

        // With n equal to zero, bvk is the next key. It is an optional string compared through
        // comp, with None first.
        var num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, thisR.bvk, objTemp.bvk);
        // bvm is an optional DateTime, so an absent timestamp sorts before any present one. Two
        // present timestamps are compared through comp. All four keys are checked for both signs,
        // so CompareSensorValues runs only on a full tie and gets no n.
        return num < 0
            ? num
            : num > 0
            ? num
            : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                     comp,
                    thisR.bvl,
                     objTemp.bvl) < 0
                     ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                         comp,
                        thisR.bvl,
                         objTemp.bvl)
                     : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                         comp,
                        thisR.bvl,
                         objTemp.bvl) > 0
                         ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                             comp,
                            thisR.bvl,
                             objTemp.bvl)
                         : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<DateTime>>(
                             comp,
                            thisR.bvm,
                             objTemp.bvm) < 0
                             ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<DateTime>>(
                                 comp,
                                thisR.bvm,
                                 objTemp.bvm)
                             : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<DateTime>>(
                                 comp,
                                thisR.bvm,
                                 objTemp.bvm) > 0
                                 ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<DateTime>>(
                                     comp,
                                    thisR.bvm,
                                     objTemp.bvm)
                                 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(
                                     comp,
                                    thisR.bvn,
                                     objTemp.bvn) < 0
                                     ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(
                                         comp,
                                        thisR.bvn,
                                         objTemp.bvn)
                                     : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(
                                         comp,
                                        thisR.bvn,
                                         objTemp.bvn) > 0
                                         ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(
                                             comp,
                                            thisR.bvn,
                                             objTemp.bvn)
                                         : CompareSensorValues(
                                                 comp,
                                                thisR,
                                                 objTemp,
                                                null);
    }

    /// <summary>
    /// Identifier group, called by CompareCaptureTimeAndPaths once the capture time and the three
    /// path strings tie. It compares bvf and bvg (optional strings), then bvh, bvi and bvj
    /// (optional ints). The bvj comparison goes to CompareTimestampedLabels as n.
    /// </summary>
    internal static int CompareIdentifiers(IComparer comp, ArtifactRecord thisR, ArtifactRecord objTemp, Unit unitVar)
    {
        // Unlike the plain strings in the previous group, these optional strings go through comp,
        // so comp, not ordinal rules, decides how two Some values order.
        var num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, thisR.bvf, objTemp.bvf);
        // bvg, bvh and bvi return on any nonzero result. bvj returns only when negative, otherwise
        // its value is passed on. Example: bvj Some 2 against Some 9 is negative and returns here.
        // Some 9 against Some 2 is positive and is returned by CompareTimestampedLabels at its
        // first check.
        return num < 0
            ? num
            : num > 0
            ? num
            : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(
                     comp,
                    thisR.bvg,
                     objTemp.bvg) < 0
                     ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(
                         comp,
                        thisR.bvg,
                         objTemp.bvg)
                     : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(
                         comp,
                        thisR.bvg,
                         objTemp.bvg) > 0
                         ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(
                             comp,
                            thisR.bvg,
                             objTemp.bvg)
                         : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(
                             comp,
                            thisR.bvh,
                             objTemp.bvh) < 0
                             ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(
                                 comp,
                                thisR.bvh,
                                 objTemp.bvh)
                             : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(
                                 comp,
                                thisR.bvh,
                                 objTemp.bvh) > 0
                                 ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(
                                     comp,
                                    thisR.bvh,
                                     objTemp.bvh)
                                 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(
                                     comp,
                                    thisR.bvi,
                                     objTemp.bvi) < 0
                                     ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(
                                         comp,
                                        thisR.bvi,
                                         objTemp.bvi)
                                     : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(
                                         comp,
                                        thisR.bvi,
                                         objTemp.bvi) > 0
                                         ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(
                                             comp,
                                            thisR.bvi,
                                             objTemp.bvi)
                                         : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(
                                             comp,
                                            thisR.bvj,
                                             objTemp.bvj) < 0
                                             ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(
                                                 comp,
                                                thisR.bvj,
                                                 objTemp.bvj)
                                             : CompareTimestampedLabels(
                                                     comp,
                                                    thisR,
                                                     objTemp,
                                                     LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(comp, thisR.bvj, objTemp.bvj),
                                                    null);
    }

    /// <summary>
    /// Earliest key group in this chain: n first, then bvb (DateTime), then bvc, bvd and bve
    /// (strings). A positive n is returned unchanged, and any other n continues to the field
    /// comparisons. After a full tie it calls CompareIdentifiers, which starts the optional-field
    /// groups.
    /// </summary>
    internal static int CompareCaptureTimeAndPaths(IComparer comp, ArtifactRecord thisR, ArtifactRecord objTemp, int n, Unit unitVar)
    {
        // A positive n is taken as already deciding the order, the same way as in the other
        // n-taking helpers.
        if (n > 0)
        {
            // Returned without change, so the caller gets the same magnitude it passed in.
            return n;
        }

        // DateTime.Compare looks only at Ticks and ignores Kind. Two capture times with equal
        // ticks, one Utc and one Local, therefore tie here and the order falls to bvc.
        var num = DateTime.Compare(thisR.bvb, objTemp.bvb);
        // These three strings use string.CompareOrdinal, not comp, so they order by UTF-16 code
        // unit and ignore culture and case rules. For example "B" (0x42) sorts before "a" (0x61),
        // and null sorts before any non-null string. Only when bvc, bvd and bve all tie does
        // control pass to CompareIdentifiers.
        return num < 0
            ? num
            : num > 0
            ? num
            : string.CompareOrdinal(thisR.bvc, objTemp.bvc) < 0
                     ? string.CompareOrdinal(thisR.bvc, objTemp.bvc)
                     : string.CompareOrdinal(thisR.bvc, objTemp.bvc) > 0
                         ? string.CompareOrdinal(thisR.bvc, objTemp.bvc)
                         : string.CompareOrdinal(thisR.bvd, objTemp.bvd) < 0
                             ? string.CompareOrdinal(thisR.bvd, objTemp.bvd)
                             : string.CompareOrdinal(thisR.bvd, objTemp.bvd) > 0
                                 ? string.CompareOrdinal(thisR.bvd, objTemp.bvd)
                                 : string.CompareOrdinal(thisR.bve, objTemp.bve) < 0
                                     ? string.CompareOrdinal(thisR.bve, objTemp.bve)
                                     : string.CompareOrdinal(thisR.bve, objTemp.bve) > 0
                                         ? string.CompareOrdinal(thisR.bve, objTemp.bve)
                                         : CompareIdentifiers(comp, thisR, objTemp, null);
    }
}
