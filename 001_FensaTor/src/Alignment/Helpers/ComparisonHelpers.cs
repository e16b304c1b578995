/*
 * Ordering, equality and hashing routines for the program's immutable records: build events,
 * detection results, eviction summaries, pump heartbeats, tile diagnostics, calibration specs and
 * freshness timings. Each is a static function that takes the record as an explicit first
 * argument. A comparison is a lexicographic chain: one method compares a fixed group of fields in
 * order and returns the first non-zero result, and on a tie it hands off to the next method, so a
 * type's full sort key is spread over several methods and is only complete when entered at the top
 * of the chain. Hash methods fold the same ordering fields in reverse order through one repeated
 * mixing step. Equality methods check field groups with early exit, and some of them cover fewer
 * fields than the matching comparison. The class also holds process-wide static fields for
 * callbacks, settings and a counter.
 */
using System.Collections;
using System.Reflection;
using FensaTor.Desktop;
using Microsoft.FSharp.Core;

namespace Alignment.Helpers
{
    /// <summary>
    /// Static and internal, so every field below is one slot shared by all code in the assembly for
    /// the life of the process; none of the methods write to those fields, so each result depends
    /// only on its arguments.
    /// </summary>
    internal static class ComparisonHelpers
    {
        /// <summary>
        /// Readonly only fixes which CalibrationSpec reference this field holds after type
        /// initialization; it does not stop code from changing the object it points to, if that
        /// type allows it.
        /// </summary>
        internal static readonly CalibrationSpec DefaultCalibration;

        /// <summary>
        /// F# function value from DetectionEvent to unit. Being static and not readonly, it is a
        /// single replaceable slot, so whatever assigns it last is what every reader sees.
        /// </summary>
        internal static FSharpFunc<DetectionEvent, Unit> DetectionHandler;

        /// <summary>
        /// Same kind of replaceable process-wide callback slot as DetectionHandler, taking an
        /// EvictionEvent.
        /// </summary>
        internal static FSharpFunc<EvictionEvent, Unit> EvictionHandler;

        /// <summary>
        /// Same kind of replaceable process-wide callback slot, taking a PumpHeartbeatEvent.
        /// </summary>
        internal static FSharpFunc<PumpHeartbeatEvent, Unit> PumpHeartbeatHandler;

        /// <summary>
        /// Readonly string, assignable only during the type's static initialization.
        /// </summary>
        internal static readonly string ResourceName;

        /// <summary>
        /// Readonly Assembly reference, fixed once the type is initialized.
        /// </summary>
        internal static readonly Assembly OwnerAssembly;

        /// <summary>
        /// F# option; at run time F# represents None as a null reference, so readers should test it
        /// with the FSharpOption helpers rather than dereference Value directly.
        /// </summary>
        internal static readonly FSharpOption<string> OptionalLabel;

        /// <summary>
        /// F# option over object; as with OptionalLabel, None is a null reference at run time.
        /// </summary>
        internal static readonly FSharpOption<object> OptionalState;

        /// <summary>
        /// F# option over object, with the same null-for-None representation.
        /// </summary>
        internal static readonly FSharpOption<object> OptionalContext;

        /// <summary>
        /// Readonly string fixed at type initialization.
        /// </summary>
        internal static readonly string ServiceLabel;

        /// <summary>
        /// Readonly TileService reference; the reference is fixed, but the service object itself
        /// can still change state.
        /// </summary>
        internal static readonly TileService TileProvider;

        /// <summary>
        /// Mutable, process-wide int. Plain reads and writes of it carry no synchronization of
        /// their own, so any concurrent update has to bring its own, for example Interlocked.
        /// </summary>
        internal static int ActiveCount;

        /// <summary>
        /// Last link of the BuildEvent ordering chain. It compares SessionId, ProjectId, LaunchId
        /// and RequestHash as signed 64-bit values and always returns -1, 0 or 1. The unit argument
        /// is ignored; callers in this class pass null, which is how F# represents unit at run
        /// time. Neither record is null-checked before its fields are read.
        /// </summary>
        internal static int CompareBuildIntervals(BuildEvent @this, BuildEvent obj, Unit unitVar)
        {
            int num;
            long ImmutableSessionId = @this.ImmutableSessionId;
            long ImmutableSessionId2 = obj.ImmutableSessionId;
            // The sign comes from (a > b) - (a < b) rather than a - b, so it cannot overflow. With
            // a = long.MaxValue and b = -1, subtraction would wrap to a negative number, while
            // this form gives 1 - 0 = 1.
            num = ((ImmutableSessionId > ImmutableSessionId2) ? 1 : 0) - ((ImmutableSessionId < ImmutableSessionId2) ? 1 : 0);
            // Any non-zero result ends the method, so later fields only break ties. The separate <
            // 0 and > 0 branches both just return the value.
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            // The two locals are reused for the next key, so from here on their names no longer
            // match the field they hold.
            ImmutableSessionId = @this.ImmutableProjectId;
            ImmutableSessionId2 = obj.ImmutableProjectId;
            int result = ((ImmutableSessionId > ImmutableSessionId2) ? 1 : 0) - ((ImmutableSessionId < ImmutableSessionId2) ? 1 : 0);
            if (result < 0)
            {
                return result;
            }
            if (result > 0)
            {
                return result;
            }
            // Third key, LaunchId, reached only when both SessionId and ProjectId tie.
            ImmutableSessionId = @this.ImmutableLaunchId;
            ImmutableSessionId2 = obj.ImmutableLaunchId;
            int result2 = ((ImmutableSessionId > ImmutableSessionId2) ? 1 : 0) - ((ImmutableSessionId < ImmutableSessionId2) ? 1 : 0);
            if (result2 < 0)
            {
                return result2;
            }
            if (result2 > 0)
            {
                return result2;
            }
            // Final key: its -1/0/1 is the whole result, so 0 means all four identifiers match.
            ImmutableSessionId = @this.ImmutableRequestHash;
            ImmutableSessionId2 = obj.ImmutableRequestHash;
            return ((ImmutableSessionId > ImmutableSessionId2) ? 1 : 0) - ((ImmutableSessionId < ImmutableSessionId2) ? 1 : 0);
        }

        /// <summary>
        /// Third link of the BuildEvent chain. It orders by FileWriteTicks, FileLength, SizeBytes
        /// and ModifiedAtUtcTicks, then defers to CompareBuildIntervals. For example, with equal
        /// write ticks and lengths 100 and 200, it returns -1 without reading the remaining fields.
        /// </summary>
        internal static int CompareBuildCounters(BuildEvent @this, BuildEvent obj, Unit unitVar)
        {
            int num;
            long ImmutableFileWriteTicks = @this.ImmutableFileWriteTicks;
            long ImmutableFileWriteTicks2 = obj.ImmutableFileWriteTicks;
            // Same overflow-free sign idiom as in CompareBuildIntervals, applied to 64-bit tick
            // counts.
            num = ((ImmutableFileWriteTicks > ImmutableFileWriteTicks2) ? 1 : 0) - ((ImmutableFileWriteTicks < ImmutableFileWriteTicks2) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            ImmutableFileWriteTicks = @this.ImmutableFileLength;
            ImmutableFileWriteTicks2 = obj.ImmutableFileLength;
            int num2 = ((ImmutableFileWriteTicks > ImmutableFileWriteTicks2) ? 1 : 0) - ((ImmutableFileWriteTicks < ImmutableFileWriteTicks2) ? 1 : 0);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            // SizeBytes is compared separately from FileLength, so two records with the same
            // length but different sizes still order apart here.
            ImmutableFileWriteTicks = @this.ImmutableSizeBytes;
            ImmutableFileWriteTicks2 = obj.ImmutableSizeBytes;
            int num3 = ((ImmutableFileWriteTicks > ImmutableFileWriteTicks2) ? 1 : 0) - ((ImmutableFileWriteTicks < ImmutableFileWriteTicks2) ? 1 : 0);
            if (num3 < 0)
            {
                return num3;
            }
            if (num3 > 0)
            {
                return num3;
            }
            ImmutableFileWriteTicks = @this.ImmutableModifiedAtUtcTicks;
            ImmutableFileWriteTicks2 = obj.ImmutableModifiedAtUtcTicks;
            int result = ((ImmutableFileWriteTicks > ImmutableFileWriteTicks2) ? 1 : 0) - ((ImmutableFileWriteTicks < ImmutableFileWriteTicks2) ? 1 : 0);
            if (result < 0)
            {
                return result;
            }
            if (result > 0)
            {
                return result;
            }
            // All four counters tie, so the four identifiers decide the result.
            return CompareBuildIntervals(@this, obj, null);
        }

        /// <summary>
        /// Second link of the BuildEvent chain. It compares ProjectPath and TargetFramework as
        /// strings, then MaxModifiedAtUtcTicks and SnapshotFileCount, then falls through to
        /// CompareBuildCounters.
        /// </summary>
        internal static int CompareBuildLabels(BuildEvent @this, BuildEvent obj, Unit unitVar)
        {
            int num;
            // string.CompareOrdinal compares UTF-16 code units with no case or culture folding, so
            // "Z" (90) sorts before "a" (97). A null string sorts before any non-null one, and two
            // nulls tie. The result can have a magnitude above 1, so only its sign is meaningful
            // to callers.
            num = string.CompareOrdinal(@this.ImmutableProjectPath, obj.ImmutableProjectPath);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            // TargetFramework is reached only when ProjectPath matches exactly, code unit for code
            // unit.
            int num2 = string.CompareOrdinal(@this.ImmutableTargetFramework, obj.ImmutableTargetFramework);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            int num3;
            long ImmutableMaxModifiedAtUtcTicks = @this.ImmutableMaxModifiedAtUtcTicks;
            long ImmutableMaxModifiedAtUtcTicks2 = obj.ImmutableMaxModifiedAtUtcTicks;
            num3 = ((ImmutableMaxModifiedAtUtcTicks > ImmutableMaxModifiedAtUtcTicks2) ? 1 : 0) - ((ImmutableMaxModifiedAtUtcTicks < ImmutableMaxModifiedAtUtcTicks2) ? 1 : 0);
            if (num3 < 0)
            {
                return num3;
            }
            if (num3 > 0)
            {
                return num3;
            }
            int num4;
            // SnapshotFileCount is an int; the same sign idiom avoids the overflow that int
            // subtraction would risk near int.MinValue or int.MaxValue.
            int ImmutableSnapshotFileCount = @this.ImmutableSnapshotFileCount;
            int ImmutableSnapshotFileCount2 = obj.ImmutableSnapshotFileCount;
            num4 = ((ImmutableSnapshotFileCount > ImmutableSnapshotFileCount2) ? 1 : 0) - ((ImmutableSnapshotFileCount < ImmutableSnapshotFileCount2) ? 1 : 0);
            if (num4 < 0)
            {
                return num4;
            }
            if (num4 > 0)
            {
                return num4;
            }
            // All four label keys tie, so the counter and identifier links decide.
            return CompareBuildCounters(@this, obj, null);
        }

        /// <summary>
        /// Entry point of the BuildEvent ordering. It compares RecordedAtUtc first, so events sort
        /// chronologically, then ContentRoot, UtcOffsetMinutes and LocalOffset, then the label,
        /// counter and identifier links in that order: 16 keys in all. A caller that starts lower
        /// in the chain skips the earlier keys.
        /// </summary>
        internal static int CompareBuildEvents(BuildEvent @this, BuildEvent obj, Unit unitVar)
        {
            int num;
            // DateTime.CompareTo compares Ticks only and ignores Kind, so a UTC value and a local
            // value with the same tick count tie here.
            num = @this.ImmutableRecordedAtUtc.CompareTo(obj.ImmutableRecordedAtUtc);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            // ContentRoot breaks ties between events recorded at the same instant.
            int num2 = string.CompareOrdinal(@this.ImmutableContentRoot, obj.ImmutableContentRoot);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            int num3;
            // The offset in minutes is compared numerically before LocalOffset is compared as
            // text, so two records with equal minutes still order by their text form.
            int ImmutableUtcOffsetMinutes = @this.ImmutableUtcOffsetMinutes;
            int ImmutableUtcOffsetMinutes2 = obj.ImmutableUtcOffsetMinutes;
            num3 = ((ImmutableUtcOffsetMinutes > ImmutableUtcOffsetMinutes2) ? 1 : 0) - ((ImmutableUtcOffsetMinutes < ImmutableUtcOffsetMinutes2) ? 1 : 0);
            if (num3 < 0)
            {
                return num3;
            }
            if (num3 > 0)
            {
                return num3;
            }
            // num3 is reused for a string comparison whose magnitude can exceed 1; that value
            // passes straight through to the caller.
            num3 = string.CompareOrdinal(@this.ImmutableLocalOffset, obj.ImmutableLocalOffset);
            if (num3 < 0)
            {
                return num3;
            }
            if (num3 > 0)
            {
                return num3;
            }
            // Time and location keys all tie, so the project labels are next.
            return CompareBuildLabels(@this, obj, null);
        }

        /// <summary>
        /// Same keys and result as CompareBuildIntervals. It is the tail of the chain reached from
        /// CompareBuildEventsBoxed, and the second record arrives as objTemp.
        /// </summary>
        internal static int CompareBuildIntervalsOrdinal(BuildEvent @this, BuildEvent objTemp, Unit unitVar)
        {
            int num;
            long ImmutableSessionId = @this.ImmutableSessionId;
            long ImmutableSessionId2 = objTemp.ImmutableSessionId;
            // SessionId is the first identifier key, as in CompareBuildIntervals.
            num = ((ImmutableSessionId > ImmutableSessionId2) ? 1 : 0) - ((ImmutableSessionId < ImmutableSessionId2) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            ImmutableSessionId = @this.ImmutableProjectId;
            ImmutableSessionId2 = objTemp.ImmutableProjectId;
            int num2 = ((ImmutableSessionId > ImmutableSessionId2) ? 1 : 0) - ((ImmutableSessionId < ImmutableSessionId2) ? 1 : 0);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            ImmutableSessionId = @this.ImmutableLaunchId;
            ImmutableSessionId2 = objTemp.ImmutableLaunchId;
            int num3 = ((ImmutableSessionId > ImmutableSessionId2) ? 1 : 0) - ((ImmutableSessionId < ImmutableSessionId2) ? 1 : 0);
            if (num3 < 0)
            {
                return num3;
            }
            if (num3 > 0)
            {
                return num3;
            }
            ImmutableSessionId = @this.ImmutableRequestHash;
            ImmutableSessionId2 = objTemp.ImmutableRequestHash;
            // Final identifier key; returns -1, 0 or 1.
            return ((ImmutableSessionId > ImmutableSessionId2) ? 1 : 0) - ((ImmutableSessionId < ImmutableSessionId2) ? 1 : 0);
        }

        /// <summary>
        /// Same four counters and the same order as CompareBuildCounters, but on a tie it continues
        /// into CompareBuildIntervalsOrdinal, keeping the boxed path on its own chain.
        /// </summary>
        internal static int CompareBuildCountersOrdinal(BuildEvent @this, BuildEvent objTemp, Unit unitVar)
        {
            int num;
            long ImmutableFileWriteTicks = @this.ImmutableFileWriteTicks;
            long ImmutableFileWriteTicks2 = objTemp.ImmutableFileWriteTicks;
            num = ((ImmutableFileWriteTicks > ImmutableFileWriteTicks2) ? 1 : 0) - ((ImmutableFileWriteTicks < ImmutableFileWriteTicks2) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            ImmutableFileWriteTicks = @this.ImmutableFileLength;
            ImmutableFileWriteTicks2 = objTemp.ImmutableFileLength;
            int num2 = ((ImmutableFileWriteTicks > ImmutableFileWriteTicks2) ? 1 : 0) - ((ImmutableFileWriteTicks < ImmutableFileWriteTicks2) ? 1 : 0);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            ImmutableFileWriteTicks = @this.ImmutableSizeBytes;
            ImmutableFileWriteTicks2 = objTemp.ImmutableSizeBytes;
            int num3 = ((ImmutableFileWriteTicks > ImmutableFileWriteTicks2) ? 1 : 0) - ((ImmutableFileWriteTicks < ImmutableFileWriteTicks2) ? 1 : 0);
            if (num3 < 0)
            {
                return num3;
            }
            if (num3 > 0)
            {
                return num3;
            }
            ImmutableFileWriteTicks = @this.ImmutableModifiedAtUtcTicks;
            ImmutableFileWriteTicks2 = objTemp.ImmutableModifiedAtUtcTicks;
            int result = ((ImmutableFileWriteTicks > ImmutableFileWriteTicks2) ? 1 : 0) - ((ImmutableFileWriteTicks < ImmutableFileWriteTicks2) ? 1 : 0);
            if (result < 0)
            {
                return result;
            }
            if (result > 0)
            {
                return result;
            }
            // The counters tie, so the ordinal identifier link decides.
            return CompareBuildIntervalsOrdinal(@this, objTemp, null);
        }

        /// <summary>
        /// Same label keys as CompareBuildLabels; on a tie it continues into the ordinal counter
        /// link.
        /// </summary>
        internal static int CompareBuildLabelsOrdinal(BuildEvent @this, BuildEvent objTemp, Unit unitVar)
        {
            // Ordinal string comparison: null sorts first, and case is significant.
            int num = string.CompareOrdinal(@this.ImmutableProjectPath, objTemp.ImmutableProjectPath);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            int num2 = string.CompareOrdinal(@this.ImmutableTargetFramework, objTemp.ImmutableTargetFramework);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            int num3;
            long ImmutableMaxModifiedAtUtcTicks = @this.ImmutableMaxModifiedAtUtcTicks;
            long ImmutableMaxModifiedAtUtcTicks2 = objTemp.ImmutableMaxModifiedAtUtcTicks;
            num3 = ((ImmutableMaxModifiedAtUtcTicks > ImmutableMaxModifiedAtUtcTicks2) ? 1 : 0) - ((ImmutableMaxModifiedAtUtcTicks < ImmutableMaxModifiedAtUtcTicks2) ? 1 : 0);
            if (num3 < 0)
            {
                return num3;
            }
            if (num3 > 0)
            {
                return num3;
            }
            int num4;
            int ImmutableSnapshotFileCount = @this.ImmutableSnapshotFileCount;
            int ImmutableSnapshotFileCount2 = objTemp.ImmutableSnapshotFileCount;
            num4 = ((ImmutableSnapshotFileCount > ImmutableSnapshotFileCount2) ? 1 : 0) - ((ImmutableSnapshotFileCount < ImmutableSnapshotFileCount2) ? 1 : 0);
            if (num4 < 0)
            {
                return num4;
            }
            if (num4 > 0)
            {
                return num4;
            }
            // The label keys tie, so the ordinal counter link is next.
            return CompareBuildCountersOrdinal(@this, objTemp, null);
        }

        /// <summary>
        /// Boxed entry point. obj is the other record typed as object and objTemp is the same
        /// record already typed: only obj is tested for null, and only objTemp's fields are read. A
        /// null obj gives 1, placing any instance after null. If obj is not a BuildEvent, the cast
        /// throws InvalidCastException. The key order matches CompareBuildEvents.
        /// </summary>
        internal static int CompareBuildEventsBoxed(BuildEvent @this, object obj, BuildEvent objTemp, Unit unitVar)
        {
            // The cast is evaluated before the null test, so the type check happens even when the
            // value is later ignored.
            if ((BuildEvent)obj != null)
            {
                // From here the comparison reads objTemp, so the caller must pass the same record
                // in both obj and objTemp.
                int num = @this.ImmutableRecordedAtUtc.CompareTo(objTemp.ImmutableRecordedAtUtc);
                if (num < 0)
                {
                    return num;
                }
                if (num > 0)
                {
                    return num;
                }
                int num2 = string.CompareOrdinal(@this.ImmutableContentRoot, objTemp.ImmutableContentRoot);
                if (num2 < 0)
                {
                    return num2;
                }
                if (num2 > 0)
                {
                    return num2;
                }
                int num3;
                int ImmutableUtcOffsetMinutes = @this.ImmutableUtcOffsetMinutes;
                int ImmutableUtcOffsetMinutes2 = objTemp.ImmutableUtcOffsetMinutes;
                num3 = ((ImmutableUtcOffsetMinutes > ImmutableUtcOffsetMinutes2) ? 1 : 0) - ((ImmutableUtcOffsetMinutes < ImmutableUtcOffsetMinutes2) ? 1 : 0);
                if (num3 < 0)
                {
                    return num3;
                }
                if (num3 > 0)
                {
                    return num3;
                }
                num3 = string.CompareOrdinal(@this.ImmutableLocalOffset, objTemp.ImmutableLocalOffset);
                if (num3 < 0)
                {
                    return num3;
                }
                if (num3 > 0)
                {
                    return num3;
                }
                // The time and location keys tie, so the chain continues through the ordinal
                // links.
                return CompareBuildLabelsOrdinal(@this, objTemp, null);
            }

            // Non-null versus null: the instance sorts after the missing value.
            return 1;
        }

        /// <summary>
        /// Hashes all 16 fields that CompareBuildEvents orders by, in exactly the reverse order, so
        /// records that compare as 0 get the same hash whenever their string hashes agree. Only
        /// RecordedAtUtc goes through the supplied equality comparer; every other field is mixed in
        /// directly.
        /// </summary>
        internal static int HashBuildEvent(IEqualityComparer comp, BuildEvent @this, Unit unitVar)
        {
            // Running hash starts at 0. Each step computes num = C + value + (num << 6) + (num >>
            // 2), where C is the same fixed constant on every step.
            int num = 0;
            int num2 = -1640531527;
            long ImmutableRequestHash = @this.ImmutableRequestHash;
            // A 64-bit field is folded to 32 bits by XOR of its low and high halves. For example,
            // 4294967298 (2^32 + 2) has low half 2 and high half 1, giving 3, so this first step
            // with num = 0 yields just C + 3.
            num = num2 + ((int)ImmutableRequestHash ^ (int)(ImmutableRequestHash >> 32)) + ((num << 6) + (num >> 2));
            int num3 = -1640531527;
            ImmutableRequestHash = @this.ImmutableLaunchId;
            // << 6 multiplies the running value by 64 and >> 2 is an arithmetic shift that keeps
            // the sign. In C#'s default unchecked context the sum wraps around instead of
            // throwing.
            num = num3 + ((int)ImmutableRequestHash ^ (int)(ImmutableRequestHash >> 32)) + ((num << 6) + (num >> 2));
            int num4 = -1640531527;
            ImmutableRequestHash = @this.ImmutableProjectId;
            num = num4 + ((int)ImmutableRequestHash ^ (int)(ImmutableRequestHash >> 32)) + ((num << 6) + (num >> 2));
            int num5 = -1640531527;
            ImmutableRequestHash = @this.ImmutableSessionId;
            num = num5 + ((int)ImmutableRequestHash ^ (int)(ImmutableRequestHash >> 32)) + ((num << 6) + (num >> 2));
            int num6 = -1640531527;
            ImmutableRequestHash = @this.ImmutableModifiedAtUtcTicks;
            num = num6 + ((int)ImmutableRequestHash ^ (int)(ImmutableRequestHash >> 32)) + ((num << 6) + (num >> 2));
            int num7 = -1640531527;
            ImmutableRequestHash = @this.ImmutableSizeBytes;
            num = num7 + ((int)ImmutableRequestHash ^ (int)(ImmutableRequestHash >> 32)) + ((num << 6) + (num >> 2));
            int num8 = -1640531527;
            ImmutableRequestHash = @this.ImmutableFileLength;
            num = num8 + ((int)ImmutableRequestHash ^ (int)(ImmutableRequestHash >> 32)) + ((num << 6) + (num >> 2));
            int num9 = -1640531527;
            ImmutableRequestHash = @this.ImmutableFileWriteTicks;
            num = num9 + ((int)ImmutableRequestHash ^ (int)(ImmutableRequestHash >> 32)) + ((num << 6) + (num >> 2));
            // SnapshotFileCount is already 32-bit, so it is added without folding.
            num = -1640531527 + (@this.ImmutableSnapshotFileCount + ((num << 6) + (num >> 2)));
            int num11 = -1640531527;
            ImmutableRequestHash = @this.ImmutableMaxModifiedAtUtcTicks;
            // MaxModifiedAtUtcTicks is folded like the other 64-bit fields; it sits between the
            // counters and the strings, as it does in the ordering.
            num = num11 + ((int)ImmutableRequestHash ^ (int)(ImmutableRequestHash >> 32)) + ((num << 6) + (num >> 2));
            int num12 = -1640531527;
            string ImmutableTargetFramework = @this.ImmutableTargetFramework;
            int num13;
            // A null string contributes 0 instead of throwing. string.GetHashCode is not
            // guaranteed to stay the same across processes, so these hashes are only meaningful
            // within a single run.
            if (ImmutableTargetFramework != null)
            {
                num13 = ImmutableTargetFramework.GetHashCode();
            }
            else
            {
                num13 = 0;
            }

            num = num12 + (num13 + ((num << 6) + (num >> 2)));
            int num14 = -1640531527;
            // The local named after TargetFramework is reused for ProjectPath, and below for
            // LocalOffset and ContentRoot.
            ImmutableTargetFramework = @this.ImmutableProjectPath;
            int num15;
            if (ImmutableTargetFramework != null)
            {
                num15 = ImmutableTargetFramework.GetHashCode();
            }
            else
            {
                num15 = 0;
            }

            num = num14 + (num15 + ((num << 6) + (num >> 2)));
            int num16 = -1640531527;
            ImmutableTargetFramework = @this.ImmutableLocalOffset;
            int num17;
            if (ImmutableTargetFramework != null)
            {
                num17 = ImmutableTargetFramework.GetHashCode();
            }
            else
            {
                num17 = 0;
            }

            num = num16 + (num17 + ((num << 6) + (num >> 2)));
            // UtcOffsetMinutes is an int and is added directly.
            num = -1640531527 + (@this.ImmutableUtcOffsetMinutes + ((num << 6) + (num >> 2)));
            int num18 = -1640531527;
            ImmutableTargetFramework = @this.ImmutableContentRoot;
            int num19;
            if (ImmutableTargetFramework != null)
            {
                num19 = ImmutableTargetFramework.GetHashCode();
            }
            else
            {
                num19 = 0;
            }

            num = num18 + (num19 + ((num << 6) + (num >> 2)));
            // The DateTime goes through F#'s generic hashing with comp, so this last contribution
            // follows whatever equality comparer the caller supplies; the other fields ignore
            // comp.
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<System.DateTime>(comp, @this.ImmutableRecordedAtUtc) + ((num << 6) + (num >> 2)));
            return num;
        }

        /// <summary>
        /// Equality over nine numeric fields, from SnapshotFileCount through the four identifiers,
        /// stopping at the first mismatch. It does not look at MaxModifiedAtUtcTicks, the strings,
        /// RecordedAtUtc or UtcOffsetMinutes, so records that differ only in one of those still
        /// test equal here.
        /// </summary>
        internal static bool EqualBuildCounters(BuildEvent @this, BuildEvent obj, Unit unitVar)
        {
            // SnapshotFileCount, a 32-bit count, is checked first, ahead of the 64-bit tick and
            // size fields.
            if (@this.ImmutableSnapshotFileCount == obj.ImmutableSnapshotFileCount)
            {
                if (@this.ImmutableFileWriteTicks == obj.ImmutableFileWriteTicks)
                {
                    if (@this.ImmutableFileLength == obj.ImmutableFileLength)
                    {
                        if (@this.ImmutableSizeBytes == obj.ImmutableSizeBytes)
                        {
                            if (@this.ImmutableModifiedAtUtcTicks == obj.ImmutableModifiedAtUtcTicks)
                            {
                                if (@this.ImmutableSessionId == obj.ImmutableSessionId)
                                {
                                    if (@this.ImmutableProjectId == obj.ImmutableProjectId)
                                    {
                                        if (@this.ImmutableLaunchId == obj.ImmutableLaunchId)
                                        {
                                            // Every earlier field matched, so RequestHash alone
                                            // decides.
                                            return @this.ImmutableRequestHash == obj.ImmutableRequestHash;
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Same test as EqualBuildCounters with MaxModifiedAtUtcTicks checked first. It repeats the
        /// nine counter and identifier checks inline instead of calling EqualBuildCounters, so
        /// changes to one must be mirrored in the other.
        /// </summary>
        internal static bool EqualBuildEvents(BuildEvent @this, BuildEvent obj, Unit unitVar)
        {
            if (@this.ImmutableMaxModifiedAtUtcTicks == obj.ImmutableMaxModifiedAtUtcTicks)
            {
                if (@this.ImmutableSnapshotFileCount == obj.ImmutableSnapshotFileCount)
                {
                    if (@this.ImmutableFileWriteTicks == obj.ImmutableFileWriteTicks)
                    {
                        if (@this.ImmutableFileLength == obj.ImmutableFileLength)
                        {
                            if (@this.ImmutableSizeBytes == obj.ImmutableSizeBytes)
                            {
                                if (@this.ImmutableModifiedAtUtcTicks == obj.ImmutableModifiedAtUtcTicks)
                                {
                                    if (@this.ImmutableSessionId == obj.ImmutableSessionId)
                                    {
                                        if (@this.ImmutableProjectId == obj.ImmutableProjectId)
                                        {
                                            if (@this.ImmutableLaunchId == obj.ImmutableLaunchId)
                                            {
                                                // Last check; reaching it means all nine earlier
                                                // numeric fields matched.
                                                return @this.ImmutableRequestHash == obj.ImmutableRequestHash;
                                            }
                                            return false;
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Last link of the DetectionEvent ordering. It compares Starts, Ends, Saturated and
        /// Accepted as ints and returns -1, 0 or 1.
        /// </summary>
        internal static int CompareDetectionScores(DetectionEvent @this, DetectionEvent obj, Unit unitVar)
        {
            int num;
            // Locals are reused across keys (obj3 holds obj.Starts, then this.Ends), so names do
            // not track fields.
            int obj2 = @this.Starts;
            int obj3 = obj.Starts;
            num = ((obj2 > obj3) ? 1 : 0) - ((obj2 < obj3) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            obj3 = @this.Ends;
            int obj4 = obj.Ends;
            int num2 = ((obj3 > obj4) ? 1 : 0) - ((obj3 < obj4) ? 1 : 0);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            // Saturated is reached only when both Starts and Ends tie.
            obj4 = @this.Saturated;
            int Saturated = obj.Saturated;
            num2 = ((obj4 > Saturated) ? 1 : 0) - ((obj4 < Saturated) ? 1 : 0);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            obj4 = @this.Accepted;
            int accepted = obj.Accepted;
            // Accepted is the final key; 0 here means the whole DetectionEvent key matched.
            return ((obj4 > accepted) ? 1 : 0) - ((obj4 < accepted) ? 1 : 0);
        }

        /// <summary>
        /// Fifth link: Possible, Considered, VerifiedStars and VerifiedEccentricStars, then
        /// CompareDetectionScores.
        /// </summary>
        internal static int CompareDetectionLevels(DetectionEvent @this, DetectionEvent obj, Unit unitVar)
        {
            int num;
            int obj2 = @this.Possible;
            int obj3 = obj.Possible;
            num = ((obj2 > obj3) ? 1 : 0) - ((obj2 < obj3) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            obj3 = @this.Considered;
            int obj4 = obj.Considered;
            int num2 = ((obj3 > obj4) ? 1 : 0) - ((obj3 < obj4) ? 1 : 0);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            // The verified-star counts are compared after Possible and Considered, so they only
            // break ties between those.
            obj4 = @this.VerifiedStars;
            int verifiedStars = obj.VerifiedStars;
            num2 = ((obj4 > verifiedStars) ? 1 : 0) - ((obj4 < verifiedStars) ? 1 : 0);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            obj4 = @this.VerifiedEccentricStars;
            int verifiedEccentricStars = obj.VerifiedEccentricStars;
            num2 = ((obj4 > verifiedEccentricStars) ? 1 : 0) - ((obj4 < verifiedEccentricStars) ? 1 : 0);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            // The level counts tie, so the score counts decide.
            return CompareDetectionScores(@this, obj, null);
        }

        /// <summary>
        /// Fourth link: MeanFwhm, NonCircularStars, Highlights and Rejected, then
        /// CompareDetectionLevels. F#'s GenericComparer is fetched once and is used only for a
        /// MeanFwhm pair that &lt;, &gt; and == cannot order.
        /// </summary>
        internal static int CompareDetectionMetrics(DetectionEvent @this, DetectionEvent obj, Unit unitVar)
        {
            int num;
            System.Collections.IComparer genericComparer = LanguagePrimitives.GenericComparer;
            var meanFwhm = @this.MeanFwhm;
            var meanFwhm2 = obj.MeanFwhm;
            // Three-way test for a floating value. <, > and == together cover every ordered pair;
            // only when all three are false, as when either side is NaN, does F#'s generic
            // comparison decide, and the result in that case depends on the comparer given.
            int num2 = (meanFwhm < meanFwhm2) ? (-1) :
                        (meanFwhm > meanFwhm2) ? 1 :
                        (meanFwhm == meanFwhm2) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer, meanFwhm, meanFwhm2);
            num = num2;
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            // Integer keys follow with the same sign idiom, so a NaN is only handled at the
            // floating keys.
            int obj2 = @this.NonCircularStars;
            int obj3 = obj.NonCircularStars;
            num2 = ((obj2 > obj3) ? 1 : 0) - ((obj2 < obj3) ? 1 : 0);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            obj3 = @this.Highlights;
            int obj4 = obj.Highlights;
            num2 = ((obj3 > obj4) ? 1 : 0) - ((obj3 < obj4) ? 1 : 0);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            obj4 = @this.Rejected;
            int rejected = obj.Rejected;
            num2 = ((obj4 > rejected) ? 1 : 0) - ((obj4 < rejected) ? 1 : 0);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            // The metric keys tie, so the level counts are next.
            return CompareDetectionLevels(@this, obj, null);
        }

        /// <summary>
        /// Third link. n is the MeanFwhmCv result from CompareDetectionBounds, which has already
        /// returned when n &lt; 0; a positive n returns here at once, so only a tie reaches
        /// MeanEccentricity, MeanHfr and then CompareDetectionMetrics. A negative n is not returned
        /// by this method, so any caller must return it first.
        /// </summary>
        internal static int CompareDetectionRanges(DetectionEvent @this, DetectionEvent obj, int n, Unit unitVar)
        {
            if (n > 0)
            {
                return n;
            }
            int num;
            // The comparer is used only for unordered floating pairs, such as those involving NaN.
            System.Collections.IComparer genericComparer = LanguagePrimitives.GenericComparer;
            var meanEccentricity = @this.MeanEccentricity;
            var meanEccentricity2 = obj.MeanEccentricity;
            int num2 = (meanEccentricity < meanEccentricity2) ? (-1) :
                        (meanEccentricity > meanEccentricity2) ? 1 :
                        (meanEccentricity == meanEccentricity2) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer, meanEccentricity, meanEccentricity2);
            num = num2;
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            double meanHfr = @this.MeanHfr;
            double meanHfr2 = obj.MeanHfr;
            // MeanHfr is declared double; the same three-way test applies.
            int result = (meanHfr < meanHfr2) ? (-1) :
                            (meanHfr > meanHfr2) ? 1 :
                            (meanHfr == meanHfr2) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer, meanHfr, meanHfr2);
            num2 = result;
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            // Both shape averages tie, so the FWHM and count keys decide.
            return CompareDetectionMetrics(@this, obj, null);
        }

        /// <summary>
        /// Second link. It compares Raw (int), then Measured and MeanFwhmCv through the three-way
        /// floating test. It returns a negative MeanFwhmCv result itself and passes the rest to
        /// CompareDetectionRanges, which returns a positive one, so the outcome is the same as
        /// checking both signs here.
        /// </summary>
        internal static int CompareDetectionBounds(DetectionEvent @this, DetectionEvent obj, Unit unitVar)
        {
            int num;
            System.Collections.IComparer genericComparer = LanguagePrimitives.GenericComparer;
            int obj2 = @this.Raw;
            int obj3 = obj.Raw;
            num = ((obj2 > obj3) ? 1 : 0) - ((obj2 < obj3) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            var measured = @this.Measured;
            var measured2 = obj.Measured;
            // Measured uses the three-way test, with GenericComparer as the fallback for unordered
            // pairs.
            int num2 = (measured < measured2) ? (-1) :
                        (measured > measured2) ? 1 :
                        (measured == measured2) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer, measured, measured2);
            num = num2;
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            var meanFwhmCv = @this.MeanFwhmCv;
            var meanFwhmCv2 = obj.MeanFwhmCv;
            num2 = (meanFwhmCv < meanFwhmCv2) ? (-1) :
                   (meanFwhmCv > meanFwhmCv2) ? 1 :
                   (meanFwhmCv == meanFwhmCv2) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer, meanFwhmCv, meanFwhmCv2);
            num = num2;
            if (num < 0)
            {
                return num;
            }
            // A positive or zero num is handed on; the ranges link returns it if positive, or
            // continues on 0.
            return CompareDetectionRanges(@this, obj, num, null);
        }

        /// <summary>
        /// Entry point of the DetectionEvent ordering. It compares Start, then WorkDir and Name
        /// ordinally, then Calibrated, and continues through the bounds, ranges, metrics, levels
        /// and scores links: 21 keys in all. Neither record is null-checked.
        /// </summary>
        internal static int CompareDetectionEvents(DetectionEvent @this, DetectionEvent obj, Unit unitVar)
        {
            int num;
            // Start's CompareTo decides first, so detections sort by start time before any other
            // key.
            num = @this.Start.CompareTo(obj.Start);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            // Ordinal: null WorkDir sorts first, and the magnitude of the result can exceed 1.
            int num2 = string.CompareOrdinal(@this.WorkDir, obj.WorkDir);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            // num2 is reused for Name, which only breaks ties between equal WorkDir values.
            num2 = string.CompareOrdinal(@this.Name, obj.Name);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            int num3;
            int calibrated = @this.Calibrated;
            int calibrated2 = obj.Calibrated;
            num3 = ((calibrated > calibrated2) ? 1 : 0) - ((calibrated < calibrated2) ? 1 : 0);
            if (num3 < 0)
            {
                return num3;
            }
            if (num3 > 0)
            {
                return num3;
            }
            // Identity keys all tie, so the measured values decide.
            return CompareDetectionBounds(@this, obj, null);
        }

        /// <summary>
        /// Same keys and result as CompareDetectionScores. It is reached from the comparer-taking
        /// chain and takes the second record as objTemp.
        /// </summary>
        internal static int CompareDetectionScoresOrdinal(DetectionEvent @this, DetectionEvent objTemp, Unit unitVar)
        {
            int num;
            int obj = @this.Starts;
            int obj2 = objTemp.Starts;
            num = ((obj > obj2) ? 1 : 0) - ((obj < obj2) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            obj2 = @this.Ends;
            int obj3 = objTemp.Ends;
            int num2 = ((obj2 > obj3) ? 1 : 0) - ((obj2 < obj3) ? 1 : 0);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            obj3 = @this.Saturated;
            int obj4 = objTemp.Saturated;
            num2 = ((obj3 > obj4) ? 1 : 0) - ((obj3 < obj4) ? 1 : 0);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            obj4 = @this.Accepted;
            int accepted = objTemp.Accepted;
            // Final key of the comparer-based DetectionEvent chain.
            return ((obj4 > accepted) ? 1 : 0) - ((obj4 < accepted) ? 1 : 0);
        }

        /// <summary>
        /// Same keys as CompareDetectionLevels. All of them are ints, so no comparer is needed past
        /// this point.
        /// </summary>
        internal static int CompareDetectionLevelsOrdinal(DetectionEvent @this, DetectionEvent objTemp, Unit unitVar)
        {
            int num;
            int obj = @this.Possible;
            int obj2 = objTemp.Possible;
            num = ((obj > obj2) ? 1 : 0) - ((obj < obj2) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            obj2 = @this.Considered;
            int obj3 = objTemp.Considered;
            int num2 = ((obj2 > obj3) ? 1 : 0) - ((obj2 < obj3) ? 1 : 0);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            obj3 = @this.VerifiedStars;
            int obj4 = objTemp.VerifiedStars;
            num2 = ((obj3 > obj4) ? 1 : 0) - ((obj3 < obj4) ? 1 : 0);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            obj4 = @this.VerifiedEccentricStars;
            int verifiedEccentricStars = objTemp.VerifiedEccentricStars;
            num2 = ((obj4 > verifiedEccentricStars) ? 1 : 0) - ((obj4 < verifiedEccentricStars) ? 1 : 0);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            // The level counts tie, so the ordinal score link decides.
            return CompareDetectionScoresOrdinal(@this, objTemp, null);
        }

        /// <summary>
        /// Like CompareDetectionMetrics, but an unordered MeanFwhm pair is resolved by the caller's
        /// comp rather than F#'s GenericComparer. On a tie it continues into the ordinal levels
        /// link, which has only int keys.
        /// </summary>
        internal static int CompareDetectionMetricsWithComparer(IComparer comp, DetectionEvent @this, DetectionEvent objTemp, Unit unitVar)
        {
            int num;
            var meanFwhm = @this.MeanFwhm;
            var meanFwhm2 = objTemp.MeanFwhm;
            // Only a NaN-type pair reaches comp; ordered values never call it.
            int num2 = (meanFwhm < meanFwhm2) ? (-1) :
                       (meanFwhm > meanFwhm2) ? 1 :
                       (meanFwhm == meanFwhm2) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, meanFwhm, meanFwhm2);
            num = num2;
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            int obj = @this.NonCircularStars;
            int obj2 = objTemp.NonCircularStars;
            num2 = ((obj > obj2) ? 1 : 0) - ((obj < obj2) ? 1 : 0);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            obj2 = @this.Highlights;
            int obj3 = objTemp.Highlights;
            num2 = ((obj2 > obj3) ? 1 : 0) - ((obj2 < obj3) ? 1 : 0);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            obj3 = @this.Rejected;
            int obj4 = objTemp.Rejected;
            num2 = ((obj3 > obj4) ? 1 : 0) - ((obj3 < obj4) ? 1 : 0);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            // comp is not passed on, because the remaining links hold no floating fields.
            return CompareDetectionLevelsOrdinal(@this, objTemp, null);
        }

        /// <summary>
        /// Comparer-taking form of CompareDetectionRanges, with the same rule for n: a positive n
        /// returns at once, and a negative n must already have been returned by the caller.
        /// </summary>
        internal static int CompareDetectionRangesWithComparer(IComparer comp, DetectionEvent @this, DetectionEvent objTemp, int n, Unit unitVar)
        {
            if (n > 0)
            {
                return n;
            }
            int num;
            var meanEccentricity = @this.MeanEccentricity;
            var meanEccentricity2 = objTemp.MeanEccentricity;
            // MeanEccentricity uses comp only when the pair cannot be ordered.
            int num2 = (meanEccentricity < meanEccentricity2) ? (-1) :
                       (meanEccentricity > meanEccentricity2) ? 1 :
                       (meanEccentricity == meanEccentricity2) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, meanEccentricity, meanEccentricity2);
            num = num2;
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            var meanHfr = @this.MeanHfr;
            var meanHfr2 = objTemp.MeanHfr;
            int result = (meanHfr < meanHfr2) ? (-1) :
                            (meanHfr > meanHfr2) ? 1 :
                            (meanHfr == meanHfr2) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, meanHfr, meanHfr2);
            num2 = result;
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            // Both averages tie, so the metrics link runs with the same comp.
            return CompareDetectionMetricsWithComparer(comp, @this, objTemp, null);
        }

        /// <summary>
        /// Comparer-taking form of CompareDetectionBounds: Raw, Measured and MeanFwhmCv, with comp
        /// used only for unordered floating pairs.
        /// </summary>
        internal static int CompareDetectionBoundsWithComparer(IComparer comp, DetectionEvent @this, DetectionEvent objTemp, Unit unitVar)
        {
            int num;
            int obj = @this.Raw;
            int obj2 = objTemp.Raw;
            num = ((obj > obj2) ? 1 : 0) - ((obj < obj2) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            var measured = @this.Measured;
            var measured2 = objTemp.Measured;
            // Measured is ordered by <, > and ==, and falls back to comp only when all three are
            // false.
            int num2 =
                (measured < measured2) ? (-1) :
                (measured > measured2) ? 1 :
                (measured == measured2) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, measured, measured2);
            num = num2;
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            var meanFwhmCv = @this.MeanFwhmCv;
            var meanFwhmCv2 = objTemp.MeanFwhmCv;
            int result =
                (meanFwhmCv < meanFwhmCv2) ? (-1) :
                (meanFwhmCv > meanFwhmCv2) ? 1 :
                (meanFwhmCv == meanFwhmCv2) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, meanFwhmCv, meanFwhmCv2);
            num2 = result;
            if (num2 < 0)
            {
                return num2;
            }
            // Returns a negative result here and leaves a positive or zero one to the ranges link.
            return CompareDetectionRangesWithComparer(comp, @this, objTemp, num2, null);
        }

        /// <summary>
        /// Boxed entry for DetectionEvent. It tests obj for null and reads objTemp, so both must be
        /// the same record. A null obj gives 1; an obj of another type makes the cast throw. Key
        /// order matches CompareDetectionEvents, and unordered floating pairs go to comp.
        /// </summary>
        internal static int CompareDetectionEventsBoxed(IComparer comp, DetectionEvent @this, object obj, DetectionEvent objTemp, Unit unitVar)
        {
            if ((DetectionEvent)obj != null)
            {
                // From here on, only objTemp's fields are read.
                int num = @this.Start.CompareTo(objTemp.Start);
                if (num < 0)
                {
                    return num;
                }
                if (num > 0)
                {
                    return num;
                }
                int num2 = string.CompareOrdinal(@this.WorkDir, objTemp.WorkDir);
                if (num2 < 0)
                {
                    return num2;
                }
                if (num2 > 0)
                {
                    return num2;
                }
                num2 = string.CompareOrdinal(@this.Name, objTemp.Name);
                if (num2 < 0)
                {
                    return num2;
                }
                if (num2 > 0)
                {
                    return num2;
                }
                int num3;
                int calibrated = @this.Calibrated;
                int calibrated2 = objTemp.Calibrated;
                num3 = ((calibrated > calibrated2) ? 1 : 0) - ((calibrated < calibrated2) ? 1 : 0);
                if (num3 < 0)
                {
                    return num3;
                }
                if (num3 > 0)
                {
                    return num3;
                }

                // The identity keys tie, so the comparer-based bounds link continues.
                return CompareDetectionBoundsWithComparer(comp, @this, objTemp, null);
            }
            // Any instance sorts after null.
            return 1;
        }

        /// <summary>
        /// Mixes all 21 ordering fields in exactly the reverse of the CompareDetectionEvents order,
        /// using the same step as HashBuildEvent: num = C + value + (num &lt;&lt; 6) + (num
        /// &gt;&gt; 2). The five floating fields and Start go through comp; the ints and strings
        /// are added directly.
        /// </summary>
        internal static int HashDetectionEvent(IEqualityComparer comp, DetectionEvent @this, Unit unitVar)
        {
            int num = 0;
            // With num = 0, the first step is C + Accepted; for Accepted = 5 that is C + 5, before
            // any shifting.
            num = -1640531527 + (@this.Accepted + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.Saturated + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.Ends + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.Starts + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.VerifiedEccentricStars + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.VerifiedStars + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.Considered + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.Possible + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.Rejected + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.Highlights + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.NonCircularStars + ((num << 6) + (num >> 2)));
            // Floating values are hashed through F#'s generic hashing with comp, so how NaN or
            // -0.0 hash depends on that comparer.
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.MeanFwhm) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.MeanHfr) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.MeanEccentricity) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.MeanFwhmCv) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.Measured) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.Raw + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.Calibrated + ((num << 6) + (num >> 2)));
            int num2 = -1640531527;
            // The local named workDir holds Name first and WorkDir after that.
            string workDir = @this.Name;
            int num3;
            // A null Name contributes 0, and string hashes are only meaningful within one process.
            if (workDir != null)
            {
                num3 = workDir.GetHashCode();
            }
            else
            {
                num3 = 0;
            }

            num = num2 + (num3 + ((num << 6) + (num >> 2)));
            int num4 = -1640531527;
            workDir = @this.WorkDir;
            int num5;
            if (workDir != null)
            {
                num5 = workDir.GetHashCode();
            }
            else
            {
                num5 = 0;
            }

            num = num4 + (num5 + ((num << 6) + (num >> 2)));
            // Start is mixed last, matching its place as the first ordering key.
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.Start) + ((num << 6) + (num >> 2)));
            return num;
        }

        /// <summary>
        /// Equality over the nine ints from Rejected through Accepted, stopping at the first
        /// mismatch.
        /// </summary>
        internal static bool EqualDetectionScores(DetectionEvent @this, DetectionEvent obj, Unit unitVar)
        {
            if (@this.Rejected == obj.Rejected)
            {
                if (@this.Possible == obj.Possible)
                {
                    if (@this.Considered == obj.Considered)
                    {
                        if (@this.VerifiedStars == obj.VerifiedStars)
                        {
                            if (@this.VerifiedEccentricStars == obj.VerifiedEccentricStars)
                            {
                                if (@this.Starts == obj.Starts)
                                {
                                    if (@this.Ends == obj.Ends)
                                    {
                                        if (@this.Saturated == obj.Saturated)
                                        {
                                            // Accepted is checked last; reaching it means the
                                            // eight earlier counts matched.
                                            return @this.Accepted == obj.Accepted;
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Checks Calibrated, Raw, the five floating fields with plain ==, NonCircularStars and
        /// Highlights, then EqualDetectionScores for the remaining ints. It leaves out Start,
        /// WorkDir and Name. With plain ==, a NaN on either side fails the check, so a record
        /// holding a NaN is not equal even to itself here.
        /// </summary>
        internal static bool EqualDetectionMetrics(DetectionEvent @this, DetectionEvent obj, Unit unitVar)
        {
            if (@this.Calibrated == obj.Calibrated)
            {
                if (@this.Raw == obj.Raw)
                {
                    if (@this.Measured == obj.Measured)
                    {
                        if (@this.MeanFwhmCv == obj.MeanFwhmCv)
                        {
                            if (@this.MeanEccentricity == obj.MeanEccentricity)
                            {
                                if (@this.MeanHfr == obj.MeanHfr)
                                {
                                    if (@this.MeanFwhm == obj.MeanFwhm)
                                    {
                                        if (@this.NonCircularStars == obj.NonCircularStars)
                                        {
                                            if (@this.Highlights == obj.Highlights)
                                            {
                                                // Rejected is not checked in this method because
                                                // EqualDetectionScores starts with it.
                                                return EqualDetectionScores(@this, obj, null);
                                            }
                                            return false;
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Highlights, followed inline by the same nine int checks as EqualDetectionScores.
        /// </summary>
        internal static bool EqualDetectionLevels(DetectionEvent @this, DetectionEvent obj, Unit unitVar)
        {
            if (@this.Highlights == obj.Highlights)
            {
                if (@this.Rejected == obj.Rejected)
                {
                    if (@this.Possible == obj.Possible)
                    {
                        if (@this.Considered == obj.Considered)
                        {
                            if (@this.VerifiedStars == obj.VerifiedStars)
                            {
                                if (@this.VerifiedEccentricStars == obj.VerifiedEccentricStars)
                                {
                                    if (@this.Starts == obj.Starts)
                                    {
                                        if (@this.Ends == obj.Ends)
                                        {
                                            if (@this.Saturated == obj.Saturated)
                                            {
                                                return @this.Accepted == obj.Accepted;
                                            }
                                            return false;
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Checks MeanFwhmCv, MeanEccentricity, MeanHfr and MeanFwhm with NaN-aware equality, then
        /// NonCircularStars, then EqualDetectionLevels. Start, WorkDir, Name, Calibrated, Raw and
        /// Measured are not part of this test.
        /// </summary>
        internal static bool EqualDetectionEvents(DetectionEvent @this, DetectionEvent obj, Unit unitVar)
        {
            // x != x is true only for NaN, so the second clause makes two NaNs equal: (NaN, NaN)
            // passes, (NaN, 1.0) fails, and (0.0, -0.0) passes through ==.
            if ((@this.MeanFwhmCv == obj.MeanFwhmCv) || (@this.MeanFwhmCv != @this.MeanFwhmCv && obj.MeanFwhmCv != obj.MeanFwhmCv))
            {
                if ((@this.MeanEccentricity == obj.MeanEccentricity) || (@this.MeanEccentricity != @this.MeanEccentricity && obj.MeanEccentricity != obj.MeanEccentricity))
                {
                    if ((@this.MeanHfr == obj.MeanHfr) || (@this.MeanHfr != @this.MeanHfr && obj.MeanHfr != obj.MeanHfr))
                    {
                        if ((@this.MeanFwhm == obj.MeanFwhm) || (@this.MeanFwhm != @this.MeanFwhm && obj.MeanFwhm != obj.MeanFwhm))
                        {
                            // NonCircularStars is the only int checked here; the remaining counts
                            // come from EqualDetectionLevels.
                            if (@this.NonCircularStars == obj.NonCircularStars)
                            {
                                return EqualDetectionLevels(@this, obj, null);
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Orders EvictionEvent by Keep, FilesRemoved, FilesKept and BytesFreed, returning -1, 0 or
        /// 1. There is no further link: these four fields are the whole key.
        /// </summary>
        internal static int CompareEvictionEvents(EvictionEvent @this, EvictionEvent obj, Unit unitVar)
        {
            int num;
            int ImmutableKeep = @this.ImmutableKeep;
            int ImmutableKeep2 = obj.ImmutableKeep;
            num = ((ImmutableKeep > ImmutableKeep2) ? 1 : 0) - ((ImmutableKeep < ImmutableKeep2) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            // Keep is an int and the rest are long; num is reused for both because the sign idiom
            // always yields -1, 0 or 1.
            long ImmutableFilesRemoved = @this.ImmutableFilesRemoved;
            long ImmutableFilesRemoved2 = obj.ImmutableFilesRemoved;
            num = ((ImmutableFilesRemoved > ImmutableFilesRemoved2) ? 1 : 0) - ((ImmutableFilesRemoved < ImmutableFilesRemoved2) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            // FilesKept only breaks ties between equal removal counts.
            ImmutableFilesRemoved = @this.ImmutableFilesKept;
            ImmutableFilesRemoved2 = obj.ImmutableFilesKept;
            int num2 = ((ImmutableFilesRemoved > ImmutableFilesRemoved2) ? 1 : 0) - ((ImmutableFilesRemoved < ImmutableFilesRemoved2) ? 1 : 0);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            ImmutableFilesRemoved = @this.ImmutableBytesFreed;
            ImmutableFilesRemoved2 = obj.ImmutableBytesFreed;
            // BytesFreed is the final key, compared without subtraction.
            return ((ImmutableFilesRemoved > ImmutableFilesRemoved2) ? 1 : 0) - ((ImmutableFilesRemoved < ImmutableFilesRemoved2) ? 1 : 0);
        }

        /// <summary>
        /// Same four keys and result as CompareEvictionEvents, taking the second record as objTemp.
        /// </summary>
        internal static int CompareEvictionEventsOrdinal(EvictionEvent @this, EvictionEvent objTemp, Unit unitVar)
        {
            int num;
            int ImmutableKeep = @this.ImmutableKeep;
            int ImmutableKeep2 = objTemp.ImmutableKeep;
            num = ((ImmutableKeep > ImmutableKeep2) ? 1 : 0) - ((ImmutableKeep < ImmutableKeep2) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            long ImmutableFilesRemoved = @this.ImmutableFilesRemoved;
            long ImmutableFilesRemoved2 = objTemp.ImmutableFilesRemoved;
            num = ((ImmutableFilesRemoved > ImmutableFilesRemoved2) ? 1 : 0) - ((ImmutableFilesRemoved < ImmutableFilesRemoved2) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            ImmutableFilesRemoved = @this.ImmutableFilesKept;
            ImmutableFilesRemoved2 = objTemp.ImmutableFilesKept;
            int num2 = ((ImmutableFilesRemoved > ImmutableFilesRemoved2) ? 1 : 0) - ((ImmutableFilesRemoved < ImmutableFilesRemoved2) ? 1 : 0);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            ImmutableFilesRemoved = @this.ImmutableBytesFreed;
            ImmutableFilesRemoved2 = objTemp.ImmutableBytesFreed;
            // Final key; 0 means all four eviction fields match.
            return ((ImmutableFilesRemoved > ImmutableFilesRemoved2) ? 1 : 0) - ((ImmutableFilesRemoved < ImmutableFilesRemoved2) ? 1 : 0);
        }

        /// <summary>
        /// Last link of the PumpHeartbeatEvent ordering: Processed, Calibrated, Failed and Skipped
        /// as ints, returning -1, 0 or 1.
        /// </summary>
        internal static int ComparePumpSpanFields(PumpHeartbeatEvent @this, PumpHeartbeatEvent obj, Unit unitVar)
        {
            int num;
            int ImmutableProcessed = @this.ImmutableProcessed;
            int ImmutableProcessed2 = obj.ImmutableProcessed;
            num = ((ImmutableProcessed > ImmutableProcessed2) ? 1 : 0) - ((ImmutableProcessed < ImmutableProcessed2) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            // Locals shift one position per key, so ImmutableProcessed2 now holds this.Calibrated
            // and ImmutableProcessed3 holds obj.Calibrated.
            ImmutableProcessed2 = @this.ImmutableCalibrated;
            int ImmutableProcessed3 = obj.ImmutableCalibrated;
            num = ((ImmutableProcessed2 > ImmutableProcessed3) ? 1 : 0) - ((ImmutableProcessed2 < ImmutableProcessed3) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            ImmutableProcessed3 = @this.ImmutableFailed;
            int ImmutableProcessed4 = obj.ImmutableFailed;
            num = ((ImmutableProcessed3 > ImmutableProcessed4) ? 1 : 0) - ((ImmutableProcessed3 < ImmutableProcessed4) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            ImmutableProcessed4 = @this.ImmutableSkipped;
            int ImmutableSkipped = obj.ImmutableSkipped;
            // Skipped is the final key of the whole heartbeat ordering.
            return ((ImmutableProcessed4 > ImmutableSkipped) ? 1 : 0) - ((ImmutableProcessed4 < ImmutableSkipped) ? 1 : 0);
        }

        /// <summary>
        /// Fifth link: PumpPid, Total, Queued and InFlight, then ComparePumpSpanFields.
        /// </summary>
        internal static int ComparePumpCountFields(PumpHeartbeatEvent @this, PumpHeartbeatEvent obj, Unit unitVar)
        {
            int num;
            int ImmutablePumpPid = @this.ImmutablePumpPid;
            int ImmutablePumpPid2 = obj.ImmutablePumpPid;
            num = ((ImmutablePumpPid > ImmutablePumpPid2) ? 1 : 0) - ((ImmutablePumpPid < ImmutablePumpPid2) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            // The locals are reused for Total, Queued and InFlight in turn.
            ImmutablePumpPid2 = @this.ImmutableTotal;
            int ImmutablePumpPid3 = obj.ImmutableTotal;
            num = ((ImmutablePumpPid2 > ImmutablePumpPid3) ? 1 : 0) - ((ImmutablePumpPid2 < ImmutablePumpPid3) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            ImmutablePumpPid3 = @this.ImmutableQueued;
            int ImmutablePumpPid4 = obj.ImmutableQueued;
            num = ((ImmutablePumpPid3 > ImmutablePumpPid4) ? 1 : 0) - ((ImmutablePumpPid3 < ImmutablePumpPid4) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            ImmutablePumpPid4 = @this.ImmutableInFlight;
            int ImmutablePumpPid5 = obj.ImmutableInFlight;
            num = ((ImmutablePumpPid4 > ImmutablePumpPid5) ? 1 : 0) - ((ImmutablePumpPid4 < ImmutablePumpPid5) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            // These four counts tie, so the processed counts decide.
            return ComparePumpSpanFields(@this, obj, null);
        }

        /// <summary>
        /// Fourth link: TimestampTicks as a long, then DoneAt, Retried and Deferred as ints, then
        /// ComparePumpCountFields.
        /// </summary>
        internal static int ComparePumpStateFields(PumpHeartbeatEvent @this, PumpHeartbeatEvent obj, Unit unitVar)
        {
            int num;
            long ImmutableTimestampTicks = @this.ImmutableTimestampTicks;
            long ImmutableTimestampTicks2 = obj.ImmutableTimestampTicks;
            // The 64-bit timestamp uses the same sign idiom, so values far apart cannot overflow.
            num = ((ImmutableTimestampTicks > ImmutableTimestampTicks2) ? 1 : 0) - ((ImmutableTimestampTicks < ImmutableTimestampTicks2) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            int ImmutableDoneAt = @this.ImmutableDoneAt;
            int ImmutableDoneAt2 = obj.ImmutableDoneAt;
            num = ((ImmutableDoneAt > ImmutableDoneAt2) ? 1 : 0) - ((ImmutableDoneAt < ImmutableDoneAt2) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            ImmutableDoneAt2 = @this.ImmutableRetried;
            int ImmutableDoneAt3 = obj.ImmutableRetried;
            num = ((ImmutableDoneAt2 > ImmutableDoneAt3) ? 1 : 0) - ((ImmutableDoneAt2 < ImmutableDoneAt3) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            ImmutableDoneAt3 = @this.ImmutableDeferred;
            int ImmutableDeferred = obj.ImmutableDeferred;
            num = ((ImmutableDoneAt3 > ImmutableDeferred) ? 1 : 0) - ((ImmutableDoneAt3 < ImmutableDeferred) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            // State fields tie, so the count link is next.
            return ComparePumpCountFields(@this, obj, null);
        }

        /// <summary>
        /// Third link: CalibratedStatement, WarmFailures, BurstIndex and Acquired, then
        /// ComparePumpStateFields.
        /// </summary>
        internal static int ComparePumpQueueFields(PumpHeartbeatEvent @this, PumpHeartbeatEvent obj, Unit unitVar)
        {
            int num;
            int ImmutableCalibratedStatement = @this.ImmutableCalibratedStatement;
            int ImmutableCalibratedStatement2 = obj.ImmutableCalibratedStatement;
            num = ((ImmutableCalibratedStatement > ImmutableCalibratedStatement2) ? 1 : 0) - ((ImmutableCalibratedStatement < ImmutableCalibratedStatement2) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            ImmutableCalibratedStatement2 = @this.ImmutableWarmFailures;
            int ImmutableCalibratedStatement3 = obj.ImmutableWarmFailures;
            num = ((ImmutableCalibratedStatement2 > ImmutableCalibratedStatement3) ? 1 : 0) - ((ImmutableCalibratedStatement2 < ImmutableCalibratedStatement3) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            ImmutableCalibratedStatement3 = @this.ImmutableBurstIndex;
            int ImmutableCalibratedStatement4 = obj.ImmutableBurstIndex;
            num = ((ImmutableCalibratedStatement3 > ImmutableCalibratedStatement4) ? 1 : 0) - ((ImmutableCalibratedStatement3 < ImmutableCalibratedStatement4) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            ImmutableCalibratedStatement4 = @this.ImmutableAcquired;
            int ImmutableCalibratedStatement5 = obj.ImmutableAcquired;
            num = ((ImmutableCalibratedStatement4 > ImmutableCalibratedStatement5) ? 1 : 0) - ((ImmutableCalibratedStatement4 < ImmutableCalibratedStatement5) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            // Queue fields tie, so the timestamp and state fields decide.
            return ComparePumpStateFields(@this, obj, null);
        }

        /// <summary>
        /// Second link: ConsecutiveFailures and DisabledProjects as ints, then MeanWarmElapsedMs
        /// through the three-way floating test, with F#'s GenericComparer for an unordered pair,
        /// then ComparePumpQueueFields.
        /// </summary>
        internal static int ComparePumpRateFields(PumpHeartbeatEvent @this, PumpHeartbeatEvent obj, Unit unitVar)
        {
            int num;
            System.Collections.IComparer genericComparer = LanguagePrimitives.GenericComparer;
            int ImmutableConsecutiveFailures = @this.ImmutableConsecutiveFailures;
            int ImmutableConsecutiveFailures2 = obj.ImmutableConsecutiveFailures;
            num = ((ImmutableConsecutiveFailures > ImmutableConsecutiveFailures2) ? 1 : 0) - ((ImmutableConsecutiveFailures < ImmutableConsecutiveFailures2) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            ImmutableConsecutiveFailures2 = @this.ImmutableDisabledProjects;
            int ImmutableConsecutiveFailures3 = obj.ImmutableDisabledProjects;
            num = ((ImmutableConsecutiveFailures2 > ImmutableConsecutiveFailures3) ? 1 : 0) - ((ImmutableConsecutiveFailures2 < ImmutableConsecutiveFailures3) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            var meanWarmElapsedMs = @this.MeanWarmElapsedMs;
            var meanWarmElapsedMs2 = obj.MeanWarmElapsedMs;
            // An ordered pair is resolved by <, > or ==; only when all three are false, as with a
            // NaN, does the generic comparer decide.
            num = (meanWarmElapsedMs < meanWarmElapsedMs2) ? (-1) :
                  (meanWarmElapsedMs > meanWarmElapsedMs2) ? 1 :
                  (meanWarmElapsedMs == meanWarmElapsedMs2) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer, meanWarmElapsedMs, meanWarmElapsedMs2);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            // The rate fields tie, so the queue link continues.
            return ComparePumpQueueFields(@this, obj, null);
        }

        /// <summary>
        /// Entry point of the PumpHeartbeatEvent ordering: ActiveProjects, PreWarmed, Rejected and
        /// ConsecutiveDisables, then the rate, queue, state, count and span links, 23 keys in all.
        /// Neither record is null-checked.
        /// </summary>
        internal static int ComparePumpLoadFields(PumpHeartbeatEvent @this, PumpHeartbeatEvent obj, Unit unitVar)
        {
            int num;
            int ImmutableActiveProjects = @this.ImmutableActiveProjects;
            int ImmutableActiveProjects2 = obj.ImmutableActiveProjects;
            num = ((ImmutableActiveProjects > ImmutableActiveProjects2) ? 1 : 0) - ((ImmutableActiveProjects < ImmutableActiveProjects2) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            // PreWarmed breaks ties between heartbeats with the same ActiveProjects.
            ImmutableActiveProjects2 = @this.ImmutablePreWarmed;
            int ImmutableActiveProjects3 = obj.ImmutablePreWarmed;
            num = ((ImmutableActiveProjects2 > ImmutableActiveProjects3) ? 1 : 0) - ((ImmutableActiveProjects2 < ImmutableActiveProjects3) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            ImmutableActiveProjects3 = @this.ImmutableRejected;
            int ImmutableActiveProjects4 = obj.ImmutableRejected;
            num = ((ImmutableActiveProjects3 > ImmutableActiveProjects4) ? 1 : 0) - ((ImmutableActiveProjects3 < ImmutableActiveProjects4) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            ImmutableActiveProjects4 = @this.ImmutableConsecutiveDisables;
            int ImmutableConsecutiveDisables = obj.ImmutableConsecutiveDisables;
            num = ((ImmutableActiveProjects4 > ImmutableConsecutiveDisables) ? 1 : 0) - ((ImmutableActiveProjects4 < ImmutableConsecutiveDisables) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            // The load fields tie, so the rate link is next.
            return ComparePumpRateFields(@this, obj, null);
        }

        /// <summary>
        /// Same keys as ComparePumpSpanFields; tail of the comparer-taking chain.
        /// </summary>
        internal static int ComparePumpSpanOrdinal(PumpHeartbeatEvent @this, PumpHeartbeatEvent objTemp, Unit unitVar)
        {
            int num;
            int ImmutableProcessed = @this.ImmutableProcessed;
            int ImmutableProcessed2 = objTemp.ImmutableProcessed;
            num = ((ImmutableProcessed > ImmutableProcessed2) ? 1 : 0) - ((ImmutableProcessed < ImmutableProcessed2) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            ImmutableProcessed2 = @this.ImmutableCalibrated;
            int ImmutableProcessed3 = objTemp.ImmutableCalibrated;
            num = ((ImmutableProcessed2 > ImmutableProcessed3) ? 1 : 0) - ((ImmutableProcessed2 < ImmutableProcessed3) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            ImmutableProcessed3 = @this.ImmutableFailed;
            int ImmutableProcessed4 = objTemp.ImmutableFailed;
            num = ((ImmutableProcessed3 > ImmutableProcessed4) ? 1 : 0) - ((ImmutableProcessed3 < ImmutableProcessed4) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            ImmutableProcessed4 = @this.ImmutableSkipped;
            int ImmutableSkipped = objTemp.ImmutableSkipped;
            // Final key; returns -1, 0 or 1.
            return ((ImmutableProcessed4 > ImmutableSkipped) ? 1 : 0) - ((ImmutableProcessed4 < ImmutableSkipped) ? 1 : 0);
        }

        /// <summary>
        /// Same keys as ComparePumpCountFields, continuing into ComparePumpSpanOrdinal.
        /// </summary>
        internal static int ComparePumpCountOrdinal(PumpHeartbeatEvent @this, PumpHeartbeatEvent objTemp, Unit unitVar)
        {
            int num;
            int ImmutablePumpPid = @this.ImmutablePumpPid;
            int ImmutablePumpPid2 = objTemp.ImmutablePumpPid;
            num = ((ImmutablePumpPid > ImmutablePumpPid2) ? 1 : 0) - ((ImmutablePumpPid < ImmutablePumpPid2) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            ImmutablePumpPid2 = @this.ImmutableTotal;
            int ImmutablePumpPid3 = objTemp.ImmutableTotal;
            num = ((ImmutablePumpPid2 > ImmutablePumpPid3) ? 1 : 0) - ((ImmutablePumpPid2 < ImmutablePumpPid3) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            ImmutablePumpPid3 = @this.ImmutableQueued;
            int ImmutablePumpPid4 = objTemp.ImmutableQueued;
            num = ((ImmutablePumpPid3 > ImmutablePumpPid4) ? 1 : 0) - ((ImmutablePumpPid3 < ImmutablePumpPid4) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            ImmutablePumpPid4 = @this.ImmutableInFlight;
            int ImmutablePumpPid5 = objTemp.ImmutableInFlight;
            num = ((ImmutablePumpPid4 > ImmutablePumpPid5) ? 1 : 0) - ((ImmutablePumpPid4 < ImmutablePumpPid5) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            // Count fields tie, so the span link decides.
            return ComparePumpSpanOrdinal(@this, objTemp, null);
        }

        /// <summary>
        /// Same keys as ComparePumpStateFields, continuing into ComparePumpCountOrdinal.
        /// </summary>
        internal static int ComparePumpStateOrdinal(PumpHeartbeatEvent @this, PumpHeartbeatEvent objTemp, Unit unitVar)
        {
            int num;
            long ImmutableTimestampTicks = @this.ImmutableTimestampTicks;
            long ImmutableTimestampTicks2 = objTemp.ImmutableTimestampTicks;
            num = ((ImmutableTimestampTicks > ImmutableTimestampTicks2) ? 1 : 0) - ((ImmutableTimestampTicks < ImmutableTimestampTicks2) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            int ImmutableDoneAt = @this.ImmutableDoneAt;
            int ImmutableDoneAt2 = objTemp.ImmutableDoneAt;
            num = ((ImmutableDoneAt > ImmutableDoneAt2) ? 1 : 0) - ((ImmutableDoneAt < ImmutableDoneAt2) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            ImmutableDoneAt2 = @this.ImmutableRetried;
            int ImmutableDoneAt3 = objTemp.ImmutableRetried;
            num = ((ImmutableDoneAt2 > ImmutableDoneAt3) ? 1 : 0) - ((ImmutableDoneAt2 < ImmutableDoneAt3) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            ImmutableDoneAt3 = @this.ImmutableDeferred;
            int ImmutableDeferred = objTemp.ImmutableDeferred;
            num = ((ImmutableDoneAt3 > ImmutableDeferred) ? 1 : 0) - ((ImmutableDoneAt3 < ImmutableDeferred) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            // State fields tie, so the count link continues.
            return ComparePumpCountOrdinal(@this, objTemp, null);
        }

        /// <summary>
        /// Same keys as ComparePumpQueueFields, continuing into ComparePumpStateOrdinal.
        /// </summary>
        internal static int ComparePumpQueueOrdinal(PumpHeartbeatEvent @this, PumpHeartbeatEvent objTemp, Unit unitVar)
        {
            int num;
            int ImmutableCalibratedStatement = @this.ImmutableCalibratedStatement;
            int ImmutableCalibratedStatement2 = objTemp.ImmutableCalibratedStatement;
            num = ((ImmutableCalibratedStatement > ImmutableCalibratedStatement2) ? 1 : 0) - ((ImmutableCalibratedStatement < ImmutableCalibratedStatement2) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            ImmutableCalibratedStatement2 = @this.ImmutableWarmFailures;
            int ImmutableCalibratedStatement3 = objTemp.ImmutableWarmFailures;
            num = ((ImmutableCalibratedStatement2 > ImmutableCalibratedStatement3) ? 1 : 0) - ((ImmutableCalibratedStatement2 < ImmutableCalibratedStatement3) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            ImmutableCalibratedStatement3 = @this.ImmutableBurstIndex;
            int ImmutableCalibratedStatement4 = objTemp.ImmutableBurstIndex;
            num = ((ImmutableCalibratedStatement3 > ImmutableCalibratedStatement4) ? 1 : 0) - ((ImmutableCalibratedStatement3 < ImmutableCalibratedStatement4) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            ImmutableCalibratedStatement4 = @this.ImmutableAcquired;
            int ImmutableCalibratedStatement5 = objTemp.ImmutableAcquired;
            num = ((ImmutableCalibratedStatement4 > ImmutableCalibratedStatement5) ? 1 : 0) - ((ImmutableCalibratedStatement4 < ImmutableCalibratedStatement5) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            // Queue fields tie, so the state link continues.
            return ComparePumpStateOrdinal(@this, objTemp, null);
        }

        /// <summary>
        /// Comparer-taking form of ComparePumpRateFields: comp is consulted only for a
        /// MeanWarmElapsedMs pair that &lt;, &gt; and == cannot order. The remaining links are int
        /// or long only and do not take comp.
        /// </summary>
        internal static int ComparePumpRateWithComparer(IComparer comp, PumpHeartbeatEvent @this, PumpHeartbeatEvent objTemp, Unit unitVar)
        {
            int num;
            int ImmutableConsecutiveFailures = @this.ImmutableConsecutiveFailures;
            int ImmutableConsecutiveFailures2 = objTemp.ImmutableConsecutiveFailures;
            num = ((ImmutableConsecutiveFailures > ImmutableConsecutiveFailures2) ? 1 : 0) - ((ImmutableConsecutiveFailures < ImmutableConsecutiveFailures2) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            ImmutableConsecutiveFailures2 = @this.ImmutableDisabledProjects;
            int ImmutableConsecutiveFailures3 = objTemp.ImmutableDisabledProjects;
            num = ((ImmutableConsecutiveFailures2 > ImmutableConsecutiveFailures3) ? 1 : 0) - ((ImmutableConsecutiveFailures2 < ImmutableConsecutiveFailures3) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            var meanWarmElapsedMs = @this.MeanWarmElapsedMs;
            var meanWarmElapsedMs2 = objTemp.MeanWarmElapsedMs;
            // comp decides only the unordered case, such as when a NaN is present.
            int num2 = (meanWarmElapsedMs < meanWarmElapsedMs2) ? (-1) :
                (meanWarmElapsedMs > meanWarmElapsedMs2) ? 1 :
                (meanWarmElapsedMs == meanWarmElapsedMs2) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, meanWarmElapsedMs, meanWarmElapsedMs2);
            num = num2;
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            // Rate fields tie, so the ordinal queue link continues.
            return ComparePumpQueueOrdinal(@this, objTemp, null);
        }

        /// <summary>
        /// Comparer-taking entry point for PumpHeartbeatEvent, with the same 23 keys in the same
        /// order as ComparePumpLoadFields.
        /// </summary>
        internal static int ComparePumpLoadWithComparer(IComparer comp, PumpHeartbeatEvent @this, PumpHeartbeatEvent objTemp, Unit unitVar)
        {
            int num;
            int ImmutableActiveProjects = @this.ImmutableActiveProjects;
            int ImmutableActiveProjects2 = objTemp.ImmutableActiveProjects;
            num = ((ImmutableActiveProjects > ImmutableActiveProjects2) ? 1 : 0) - ((ImmutableActiveProjects < ImmutableActiveProjects2) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            ImmutableActiveProjects2 = @this.ImmutablePreWarmed;
            int ImmutableActiveProjects3 = objTemp.ImmutablePreWarmed;
            num = ((ImmutableActiveProjects2 > ImmutableActiveProjects3) ? 1 : 0) - ((ImmutableActiveProjects2 < ImmutableActiveProjects3) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            ImmutableActiveProjects3 = @this.ImmutableRejected;
            int ImmutableActiveProjects4 = objTemp.ImmutableRejected;
            num = ((ImmutableActiveProjects3 > ImmutableActiveProjects4) ? 1 : 0) - ((ImmutableActiveProjects3 < ImmutableActiveProjects4) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            ImmutableActiveProjects4 = @this.ImmutableConsecutiveDisables;
            int ImmutableConsecutiveDisables = objTemp.ImmutableConsecutiveDisables;
            num = ((ImmutableActiveProjects4 > ImmutableConsecutiveDisables) ? 1 : 0) - ((ImmutableActiveProjects4 < ImmutableConsecutiveDisables) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            // Load fields tie; comp is passed on for the single floating key.
            return ComparePumpRateWithComparer(comp, @this, objTemp, null);
        }

        /// <summary>
        /// Mixes all 23 heartbeat ordering fields in exactly the reverse of the
        /// ComparePumpLoadFields order, using the same step as the other hashes. Only
        /// MeanWarmElapsedMs goes through comp; TimestampTicks is folded from 64 to 32 bits and the
        /// ints are added directly.
        /// </summary>
        internal static int HashPumpHeartbeat(IEqualityComparer comp, PumpHeartbeatEvent @this, Unit unitVar)
        {
            int num = 0;
            // The first step from num = 0 is C + Skipped, so a Skipped of 2 starts the hash at C +
            // 2.
            num = -1640531527 + (@this.ImmutableSkipped + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.ImmutableFailed + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.ImmutableCalibrated + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.ImmutableProcessed + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.ImmutableInFlight + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.ImmutableQueued + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.ImmutableTotal + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.ImmutablePumpPid + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.ImmutableDeferred + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.ImmutableRetried + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.ImmutableDoneAt + ((num << 6) + (num >> 2)));
            int num2 = -1640531527;
            long timestampTicks = @this.ImmutableTimestampTicks;
            // TimestampTicks is folded by XOR of its low and high 32-bit halves before mixing,
            // like the long fields in HashBuildEvent.
            num = num2 + ((int)timestampTicks ^ (int)(timestampTicks >> 32)) + ((num << 6) + (num >> 2));
            num = -1640531527 + (@this.ImmutableAcquired + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.ImmutableBurstIndex + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.ImmutableWarmFailures + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.ImmutableCalibratedStatement + ((num << 6) + (num >> 2)));
            // The floating field is hashed through F#'s generic hashing with comp, so how NaN
            // hashes depends on the comparer.
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.MeanWarmElapsedMs) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.ImmutableDisabledProjects + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.ImmutableConsecutiveFailures + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.ImmutableConsecutiveDisables + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.ImmutableRejected + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.ImmutablePreWarmed + ((num << 6) + (num >> 2)));
            // ActiveProjects is mixed last, matching its place as the first ordering key.
            num = -1640531527 + (@this.ImmutableActiveProjects + ((num << 6) + (num >> 2)));
            return num;
        }

        /// <summary>
        /// Equality over nine ints: Deferred, PumpPid, Total, Queued, InFlight, Processed,
        /// Calibrated, Failed and Skipped, stopping at the first mismatch.
        /// </summary>
        internal static bool EqualPumpSpanFields(PumpHeartbeatEvent @this, PumpHeartbeatEvent obj, Unit unitVar)
        {
            if (@this.ImmutableDeferred == obj.ImmutableDeferred)
            {
                if (@this.ImmutablePumpPid == obj.ImmutablePumpPid)
                {
                    if (@this.ImmutableTotal == obj.ImmutableTotal)
                    {
                        if (@this.ImmutableQueued == obj.ImmutableQueued)
                        {
                            if (@this.ImmutableInFlight == obj.ImmutableInFlight)
                            {
                                if (@this.ImmutableProcessed == obj.ImmutableProcessed)
                                {
                                    if (@this.ImmutableCalibrated == obj.ImmutableCalibrated)
                                    {
                                        if (@this.ImmutableFailed == obj.ImmutableFailed)
                                        {
                                            // Skipped is checked last; reaching it means the eight
                                            // earlier counts matched.
                                            return @this.ImmutableSkipped == obj.ImmutableSkipped;
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Checks DisabledProjects, then MeanWarmElapsedMs with plain ==, then CalibratedStatement,
        /// WarmFailures, BurstIndex, Acquired, TimestampTicks, DoneAt and Retried, then
        /// EqualPumpSpanFields. Plain == makes a NaN fail even against itself. ActiveProjects,
        /// PreWarmed, Rejected, ConsecutiveDisables and ConsecutiveFailures are not part of this
        /// test.
        /// </summary>
        internal static bool EqualPumpStateFields(PumpHeartbeatEvent @this, PumpHeartbeatEvent obj, Unit unitVar)
        {
            if (@this.ImmutableDisabledProjects == obj.ImmutableDisabledProjects)
            {
                if (@this.MeanWarmElapsedMs == obj.MeanWarmElapsedMs)
                {
                    if (@this.ImmutableCalibratedStatement == obj.ImmutableCalibratedStatement)
                    {
                        if (@this.ImmutableWarmFailures == obj.ImmutableWarmFailures)
                        {
                            if (@this.ImmutableBurstIndex == obj.ImmutableBurstIndex)
                            {
                                if (@this.ImmutableAcquired == obj.ImmutableAcquired)
                                {
                                    if (@this.ImmutableTimestampTicks == obj.ImmutableTimestampTicks)
                                    {
                                        if (@this.ImmutableDoneAt == obj.ImmutableDoneAt)
                                        {
                                            if (@this.ImmutableRetried == obj.ImmutableRetried)
                                            {
                                                // Deferred and the remaining counts are checked by
                                                // EqualPumpSpanFields.
                                                return EqualPumpSpanFields(@this, obj, null);
                                            }
                                            return false;
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Retried, followed inline by the same nine checks as EqualPumpSpanFields.
        /// </summary>
        internal static bool EqualPumpQueueFields(PumpHeartbeatEvent @this, PumpHeartbeatEvent obj, Unit unitVar)
        {
            if (@this.ImmutableRetried == obj.ImmutableRetried)
            {
                if (@this.ImmutableDeferred == obj.ImmutableDeferred)
                {
                    if (@this.ImmutablePumpPid == obj.ImmutablePumpPid)
                    {
                        if (@this.ImmutableTotal == obj.ImmutableTotal)
                        {
                            if (@this.ImmutableQueued == obj.ImmutableQueued)
                            {
                                if (@this.ImmutableInFlight == obj.ImmutableInFlight)
                                {
                                    if (@this.ImmutableProcessed == obj.ImmutableProcessed)
                                    {
                                        if (@this.ImmutableCalibrated == obj.ImmutableCalibrated)
                                        {
                                            if (@this.ImmutableFailed == obj.ImmutableFailed)
                                            {
                                                return @this.ImmutableSkipped == obj.ImmutableSkipped;
                                            }
                                            return false;
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Same field coverage as EqualPumpStateFields, but MeanWarmElapsedMs uses NaN-aware
        /// equality, so two NaN means count as equal. The load fields and ConsecutiveFailures are
        /// not checked.
        /// </summary>
        internal static bool EqualPumpHeartbeats(PumpHeartbeatEvent @this, PumpHeartbeatEvent obj, Unit unitVar)
        {
            if (@this.ImmutableDisabledProjects == obj.ImmutableDisabledProjects)
            {
                var meanWarmElapsedMs = @this.MeanWarmElapsedMs;
                var meanWarmElapsedMs2 = obj.MeanWarmElapsedMs;
                // v != v holds only for NaN, so (NaN, NaN) passes and (NaN, 3.5) fails.
                if ((meanWarmElapsedMs == meanWarmElapsedMs2) || (meanWarmElapsedMs != meanWarmElapsedMs && meanWarmElapsedMs2 != meanWarmElapsedMs2))
                {
                    if (@this.ImmutableCalibratedStatement == obj.ImmutableCalibratedStatement)
                    {
                        if (@this.ImmutableWarmFailures == obj.ImmutableWarmFailures)
                        {
                            if (@this.ImmutableBurstIndex == obj.ImmutableBurstIndex)
                            {
                                if (@this.ImmutableAcquired == obj.ImmutableAcquired)
                                {
                                    if (@this.ImmutableTimestampTicks == obj.ImmutableTimestampTicks)
                                    {
                                        if (@this.ImmutableDoneAt == obj.ImmutableDoneAt)
                                        {
                                            // Retried and the span counts come from
                                            // EqualPumpQueueFields.
                                            return EqualPumpQueueFields(@this, obj, null);
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Orders TileDiagnostics by ResumedProjectCount, then LastTimerElapsedSeconds through the
        /// three-way floating test, then LastCompletedBuilds and LastDetections through F#'s
        /// generic structural comparison. Neither record is null-checked.
        /// </summary>
        internal static int CompareTileDiagnostics(TileDiagnostics @this, TileDiagnostics obj, Unit unitVar)
        {
            int num;
            System.Collections.IComparer genericComparer = LanguagePrimitives.GenericComparer;
            int resumedProjectCount = @this.ResumedProjectCount;
            int resumedProjectCount2 = obj.ResumedProjectCount;
            num = ((resumedProjectCount > resumedProjectCount2) ? 1 : 0) - ((resumedProjectCount < resumedProjectCount2) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            var lastTimerElapsedSeconds = @this.LastTimerElapsedSeconds;
            var lastTimerElapsedSeconds2 = obj.LastTimerElapsedSeconds;
            // Ordered pairs are settled by <, > or ==; the generic comparer handles only the
            // unordered case.
            num = (lastTimerElapsedSeconds < lastTimerElapsedSeconds2) ? (-1) :
                  (lastTimerElapsedSeconds > lastTimerElapsedSeconds2) ? 1 :
                  (lastTimerElapsedSeconds == lastTimerElapsedSeconds2) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer, lastTimerElapsedSeconds, lastTimerElapsedSeconds2);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            // F#'s generic comparison compares these fields structurally according to their
            // runtime type; a type that supports no comparison makes the call fail at run time
            // instead of returning a sign.
            num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, @this.LastCompletedBuilds, obj.LastCompletedBuilds);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            // LastDetections is the final key, and its generic comparison result is returned
            // unchanged.
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, @this.LastDetections, obj.LastDetections);
        }

        /// <summary>
        /// Comparer-taking form of CompareTileDiagnostics: the same four keys, with comp used for
        /// the unordered floating case and for both structural fields.
        /// </summary>
        internal static int CompareTileDiagnosticsWithComparer(IComparer comp, TileDiagnostics @this, TileDiagnostics objTemp, Unit unitVar)
        {
            int num;
            int resumedProjectCount = @this.ResumedProjectCount;
            int resumedProjectCount2 = objTemp.ResumedProjectCount;
            num = ((resumedProjectCount > resumedProjectCount2) ? 1 : 0) - ((resumedProjectCount < resumedProjectCount2) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            var lastTimerElapsedSeconds = @this.LastTimerElapsedSeconds;
            var lastTimerElapsedSeconds2 = objTemp.LastTimerElapsedSeconds;
            int num2 =
                (lastTimerElapsedSeconds < lastTimerElapsedSeconds2) ? (-1) :
                (lastTimerElapsedSeconds > lastTimerElapsedSeconds2) ? 1 :
                (lastTimerElapsedSeconds == lastTimerElapsedSeconds2) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, lastTimerElapsedSeconds, lastTimerElapsedSeconds2);
            num = num2;
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            // comp decides the structural comparison here, so a caller's comparer affects nested
            // values as well.
            num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.LastCompletedBuilds, objTemp.LastCompletedBuilds);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            // Final key; its sign is the result.
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.LastDetections, objTemp.LastDetections);
        }

        /// <summary>
        /// Tail of the CalibrationSpec ordering: Silent, then Threshold and StarSigma through the
        /// three-way floating test, with F#'s GenericComparer for unordered pairs.
        /// </summary>
        internal static int CompareCalibrationValues(CalibrationSpec @this, CalibrationSpec obj, Unit unitVar)
        {
            int num;
            System.Collections.IComparer genericComparer = LanguagePrimitives.GenericComparer;
            bool silent = @this.Silent;
            bool silent2 = obj.Silent;
            // A bool maps to 1 or 0, so false sorts before true: (true, false) gives 1 - 0 = 1.
            num = (silent ? 1 : 0) - (silent2 ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            int num2;
            var threshold = @this.Threshold;
            var threshold2 = obj.Threshold;
            int num3 = (threshold < threshold2) ? (-1) :
                       (threshold > threshold2) ? 1 :
                       (threshold == threshold2) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer, threshold, threshold2);
            num2 = num3;
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            // The threshold locals are reused for StarSigma, the last key.
            threshold = @this.StarSigma;
            threshold2 = obj.StarSigma;
            int result = (threshold < threshold2) ? (-1) :
                            (threshold > threshold2) ? 1 :
                            (threshold == threshold2) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer, threshold, threshold2);
            return result;
        }

        internal static int CompareCalibrationSpecs(CalibrationSpec @this, CalibrationSpec obj, Unit unitVar)
        {
            if (obj != null)
            {
                // Generic comparison accepts any field type F# can compare, including options and
                // strings; for those two kinds a None or null value sorts first.
                int num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, @this.OutputRoot, obj.OutputRoot);
                if (num < 0)
                {
                    return num;
                }
                if (num > 0)
                {
                    return num;
                }
                int num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, @this.Flat, obj.Flat);
                if (num2 < 0)
                {
                    return num2;
                }
                if (num2 > 0)
                {
                    return num2;
                }
                int num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, @this.Bias, obj.Bias);
                if (num3 < 0)
                {
                    return num3;
                }
                if (num3 > 0)
                {
                    return num3;
                }
                int num4;
                bool overwrite = @this.Overwrite;
                bool overwrite2 = obj.Overwrite;
                // Overwrite is compared as 1/0, so false sorts before true.
                num4 = (overwrite ? 1 : 0) - (overwrite2 ? 1 : 0);
                if (num4 < 0)
                {
                    return num4;
                }
                if (num4 > 0)
                {
                    return num4;
                }
                // Path and flag keys tie, so Silent and the numeric thresholds decide.
                return CompareCalibrationValues(@this, obj, null);
            }

            // Any instance sorts after null.
            return 1;
        }

        /// <summary>
        /// Comparer-taking form of CompareCalibrationValues: Silent, Threshold and StarSigma, with
        /// comp used only for unordered floating pairs.
        /// </summary>
        internal static int CompareCalibrationValuesWithComparer(IComparer comp, CalibrationSpec @this, CalibrationSpec objTemp, Unit unitVar)
        {
            int num;
            bool silent = @this.Silent;
            bool silent2 = objTemp.Silent;
            num = (silent ? 1 : 0) - (silent2 ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            int num2;
            var threshold = @this.Threshold;
            var threshold2 = objTemp.Threshold;
            int num3 = (threshold < threshold2) ? (-1) :
                       (threshold > threshold2) ? 1 :
                       (threshold == threshold2) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, threshold, threshold2);
            num2 = num3;
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            threshold = @this.StarSigma;
            threshold2 = objTemp.StarSigma;
            int result = (threshold < threshold2) ? (-1) :
                            (threshold > threshold2) ? 1 :
                            (threshold == threshold2) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, threshold, threshold2);
            // StarSigma's result is returned as the final key.
            return result;
        }

        /// <summary>
        /// Boxed entry for CalibrationSpec. It tests obj for null and reads objTemp, so both must
        /// be the same record; an obj of another type makes the cast throw. comp is used for the
        /// three structural fields and the floating thresholds.
        /// </summary>
        internal static int CompareCalibrationSpecsBoxed(IComparer comp, CalibrationSpec @this, object obj, CalibrationSpec objTemp, Unit unitVar)
        {
            if ((CalibrationSpec)obj != null)
            {
                // OutputRoot, Flat and Bias are compared through comp here rather than F#'s
                // default generic comparer.
                int num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.OutputRoot, objTemp.OutputRoot);
                if (num < 0)
                {
                    return num;
                }
                if (num > 0)
                {
                    return num;
                }
                int num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.Flat, objTemp.Flat);
                if (num2 < 0)
                {
                    return num2;
                }
                if (num2 > 0)
                {
                    return num2;
                }
                int num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.Bias, objTemp.Bias);
                if (num3 < 0)
                {
                    return num3;
                }
                if (num3 > 0)
                {
                    return num3;
                }
                int num4;
                bool overwrite = @this.Overwrite;
                bool overwrite2 = objTemp.Overwrite;
                num4 = (overwrite ? 1 : 0) - (overwrite2 ? 1 : 0);
                if (num4 < 0)
                {
                    return num4;
                }
                if (num4 > 0)
                {
                    return num4;
                }
                // Flag keys tie, so the comparer-based value link decides.
                return CompareCalibrationValuesWithComparer(comp, @this, objTemp, null);
            }

            return 1;
        }

        /// <summary>
        /// Equality over all seven CalibrationSpec fields. OutputRoot, Flat and Bias use F#'s
        /// structural equality in its ER form, under which NaN equals NaN inside nested values, and
        /// two nulls are equal. The bools and the NaN-aware threshold checks follow.
        /// </summary>
        internal static bool EqualCalibrationSpecs(CalibrationSpec @this, CalibrationSpec obj, Unit unitVar)
        {
            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.OutputRoot, obj.OutputRoot))
            {
                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.Flat, obj.Flat))
                {
                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.Bias, obj.Bias))
                    {
                        if (@this.Overwrite == obj.Overwrite)
                        {
                            if (@this.Silent == obj.Silent)
                            {
                                // A self-inequality test marks NaN, so two NaN thresholds count as
                                // equal while NaN and 0.5 do not.
                                if ((@this.Threshold == obj.Threshold) || (@this.Threshold != @this.Threshold && obj.Threshold != obj.Threshold))
                                {
                                    if ((@this.StarSigma == obj.StarSigma) || (@this.StarSigma != @this.StarSigma && obj.StarSigma != obj.StarSigma))
                                    {
                                        // All seven fields matched.
                                        return true;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Orders FreshnessTiming by TimestampTicks, TimersVerifiedAtTicks, PostToastAtTicks and
        /// ToastsShownAtTicks as longs, returning -1, 0 or 1.
        /// </summary>
        internal static int CompareFreshnessTiming(FreshnessTiming @this, FreshnessTiming obj, Unit unitVar)
        {
            int num;
            long timestampTicks = @this.TimestampTicks;
            long timestampTicks2 = obj.TimestampTicks;
            num = ((timestampTicks > timestampTicks2) ? 1 : 0) - ((timestampTicks < timestampTicks2) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            // The two locals are reused for each later tick field.
            timestampTicks = @this.TimersVerifiedAtTicks;
            timestampTicks2 = obj.TimersVerifiedAtTicks;
            int num2 = ((timestampTicks > timestampTicks2) ? 1 : 0) - ((timestampTicks < timestampTicks2) ? 1 : 0);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            timestampTicks = @this.PostToastAtTicks;
            timestampTicks2 = obj.PostToastAtTicks;
            int num3 = ((timestampTicks > timestampTicks2) ? 1 : 0) - ((timestampTicks < timestampTicks2) ? 1 : 0);
            if (num3 < 0)
            {
                return num3;
            }
            if (num3 > 0)
            {
                return num3;
            }
            timestampTicks = @this.ToastsShownAtTicks;
            timestampTicks2 = obj.ToastsShownAtTicks;
            // ToastsShownAtTicks is the final key.
            return ((timestampTicks > timestampTicks2) ? 1 : 0) - ((timestampTicks < timestampTicks2) ? 1 : 0);
        }

        /// <summary>
        /// Same four keys and result as CompareFreshnessTiming, taking the second record as
        /// objTemp.
        /// </summary>
        internal static int CompareFreshnessTimingOrdinal(FreshnessTiming @this, FreshnessTiming objTemp, Unit unitVar)
        {
            int num;
            long timestampTicks = @this.TimestampTicks;
            long timestampTicks2 = objTemp.TimestampTicks;
            num = ((timestampTicks > timestampTicks2) ? 1 : 0) - ((timestampTicks < timestampTicks2) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            timestampTicks = @this.TimersVerifiedAtTicks;
            timestampTicks2 = objTemp.TimersVerifiedAtTicks;
            int num2 = ((timestampTicks > timestampTicks2) ? 1 : 0) - ((timestampTicks < timestampTicks2) ? 1 : 0);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            timestampTicks = @this.PostToastAtTicks;
            timestampTicks2 = objTemp.PostToastAtTicks;
            int num3 = ((timestampTicks > timestampTicks2) ? 1 : 0) - ((timestampTicks < timestampTicks2) ? 1 : 0);
            if (num3 < 0)
            {
                return num3;
            }
            if (num3 > 0)
            {
                return num3;
            }
            timestampTicks = @this.ToastsShownAtTicks;
            timestampTicks2 = objTemp.ToastsShownAtTicks;
            // Final key; 0 means all four tick fields match.
            return ((timestampTicks > timestampTicks2) ? 1 : 0) - ((timestampTicks < timestampTicks2) ? 1 : 0);
        }

        /// <summary>
        /// Takes no comparer. It folds the four tick fields in reverse order of the comparison,
        /// then mixes in ImmutableStale as 1 or 0 and the two strings. Those last three fields are
        /// not ordering keys, so two timings that compare as 0 can still hash differently.
        /// </summary>
        internal static int HashFreshnessTiming(FreshnessTiming @this, Unit unitVar)
        {
            int num = 0;
            int num2 = -1640531527;
            long toastsShownAtTicks = @this.ToastsShownAtTicks;
            // The 64-bit ticks are folded by XOR of their halves: a value of 4294967297 (2^32 + 1)
            // has halves 1 and 1 and contributes 0.
            num = num2 + ((int)toastsShownAtTicks ^ (int)(toastsShownAtTicks >> 32)) + ((num << 6) + (num >> 2));
            int num3 = -1640531527;
            toastsShownAtTicks = @this.PostToastAtTicks;
            num = num3 + ((int)toastsShownAtTicks ^ (int)(toastsShownAtTicks >> 32)) + ((num << 6) + (num >> 2));
            int num4 = -1640531527;
            toastsShownAtTicks = @this.TimersVerifiedAtTicks;
            num = num4 + ((int)toastsShownAtTicks ^ (int)(toastsShownAtTicks >> 32)) + ((num << 6) + (num >> 2));
            int num5 = -1640531527;
            toastsShownAtTicks = @this.TimestampTicks;
            num = num5 + ((int)toastsShownAtTicks ^ (int)(toastsShownAtTicks >> 32)) + ((num << 6) + (num >> 2));
            // The bool adds 1 when stale and 0 otherwise, then goes through the same shift-and-add
            // step.
            num = -1640531527 + ((@this.ImmutableStale ? 1 : 0) + ((num << 6) + (num >> 2)));
            int num6 = -1640531527;
            string immutableToastedPumpActivity = @this.ImmutableToastedPumpActivity;
            int num7;
            // A null string adds 0; string hashes are only stable within one process.
            if (immutableToastedPumpActivity != null)
            {
                num7 = immutableToastedPumpActivity.GetHashCode();
            }
            else
            {
                num7 = 0;
            }

            num = num6 + (num7 + ((num << 6) + (num >> 2)));
            int num8 = -1640531527;
            // The local named after the activity string is reused for the agent string.
            immutableToastedPumpActivity = @this.ImmutableToastedPumpAgent;
            int num9;
            if (immutableToastedPumpActivity != null)
            {
                num9 = immutableToastedPumpActivity.GetHashCode();
            }
            else
            {
                num9 = 0;
            }

            num = num8 + (num9 + ((num << 6) + (num >> 2)));
            return num;
        }
    }

}
