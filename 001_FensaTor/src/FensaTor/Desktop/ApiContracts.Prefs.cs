/*
 * Defines the JSON request and snapshot types for the preferences API, along with their equality,
 * ordering and hashing. PutPrefRequest wraps one optional string value. ImportPrefsRequest wraps
 * an optional string-to-string dictionary. Both expose a public property and a parameterless
 * constructor so a deserializer can create an instance and then set the value. A second
 * ApiContracts class, in another namespace, holds the shared System.Text.Json options.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop
{
    public static partial class ApiContracts
    {
        public sealed partial class PrefsSnapshotDto : IEquatable<PrefsSnapshotDto>
        {
            /// <summary>
            /// Null gives false. isEnabled is compared by value, while entries goes through
            /// object.Equals, so the result depends on whatever Equals the entries type provides.
            /// </summary>
            public bool Equals(PrefsSnapshotDto? obj)
            {
                if (obj is null)
                {
                    return false;
                }
                return isEnabled == obj.isEnabled && object.Equals(entries, obj.entries);
            }

            public override bool Equals(object? obj) => obj is PrefsSnapshotDto other && Equals(other);
        }

        /// <summary>
        /// CLIMutable and the empty constructor let System.Text.Json build the object first and
        /// then fill Value through its setter.
        /// </summary>
        [Serializable]
        [CLIMutable]
        public sealed class PutPrefRequest
            : IEquatable<PutPrefRequest>, IStructuralEquatable,
              IComparable<PutPrefRequest>, IComparable, IStructuralComparable
        {
            internal string? prefValue;

            public string? Value
            {
                get => prefValue;
                set => prefValue = value;
            }

            public PutPrefRequest(string? value)
            {
                prefValue = value;
            }

            public PutPrefRequest()
            {
            }

            /// <summary>
            /// Formats the instance with F#'s structured %+A printer rather than a hand-written
            /// layout.
            /// </summary>
            public override string ToString() =>
                ExtraTopLevelOperators.PrintFormatToString(
                    new PrintfFormat<FSharpFunc<PutPrefRequest, string>, Unit, string, string, PutPrefRequest>("%+A"))
                    .Invoke(this);

            /// <summary>
            /// A null argument returns 1, so any instance sorts after null. Otherwise the
            /// comparison is ordinal on the raw value: "a" against "b" is negative, and a null
            /// value sorts before any string.
            /// </summary>
            public int CompareTo(PutPrefRequest? obj)
            {
                if (obj is null)
                {
                    return 1;
                }
                return string.CompareOrdinal(prefValue, obj.prefValue);
            }

            public int CompareTo(object? obj) => CompareTo((PutPrefRequest?)obj);

            /// <summary>
            /// The comparer argument is ignored, so this gives the same ordinal result as
            /// CompareTo(PutPrefRequest).
            /// </summary>
            public int CompareTo(object? obj, IComparer comp)
            {
                var other = (PutPrefRequest?)obj;
                if (other is null)
                {
                    return 1;
                }
                return string.CompareOrdinal(prefValue, other.prefValue);
            }

            /// <summary>
            /// A null value hashes to the constant alone. Otherwise the string's hash is added to
            /// that constant, so equal values give equal hashes, matching the ordinal Equals below.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                int valueHash = prefValue == null ? 0 : prefValue.GetHashCode();
                return -1640531527 + valueHash;
            }

            public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

            /// <summary>
            /// string.Equals is ordinal and treats two nulls as equal. The comparer argument is not
            /// used.
            /// </summary>
            public bool Equals(PutPrefRequest? obj, IEqualityComparer comp)
            {
                if (obj is null)
                {
                    return false;
                }
                return string.Equals(prefValue, obj.prefValue);
            }

            public bool Equals(object? obj, IEqualityComparer comp) =>
                obj is PutPrefRequest other && Equals(other, comp);

            public bool Equals(PutPrefRequest? obj)
            {
                if (obj is null)
                {
                    return false;
                }
                return string.Equals(prefValue, obj.prefValue);
            }

            public override bool Equals(object? obj) => obj is PutPrefRequest other && Equals(other);
        }

        [Serializable]
        [CLIMutable]
        public sealed class ImportPrefsRequest : IEquatable<ImportPrefsRequest>, IStructuralEquatable
        {
            internal Dictionary<string, string>? prefValues;

            public Dictionary<string, string>? Values
            {
                get => prefValues;
                set => prefValues = value;
            }

            public ImportPrefsRequest(Dictionary<string, string>? values)
            {
                prefValues = values;
            }

            public ImportPrefsRequest()
            {
            }

            public override string ToString() =>
                ExtraTopLevelOperators.PrintFormatToString(
                    new PrintfFormat<FSharpFunc<ImportPrefsRequest, string>, Unit, string, string, ImportPrefsRequest>("%+A"))
                    .Invoke(this);

            /// <summary>
            /// The hash comes from the Dictionary instance itself, which does not override
            /// GetHashCode, so dictionaries with the same contents need not hash alike.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                int valuesHash = prefValues == null ? 0 : prefValues.GetHashCode();
                return -1640531527 + valuesHash;
            }

            public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

            public bool Equals(ImportPrefsRequest? obj, IEqualityComparer comp)
            {
                if (obj is null)
                {
                    return false;
                }
                // Dictionary does not override Equals, so two requests are equal only when both
                // hold the same dictionary instance or both hold null.
                return object.Equals(prefValues, obj.prefValues);
            }

            public bool Equals(object? obj, IEqualityComparer comp) =>
                obj is ImportPrefsRequest other && Equals(other, comp);

            public bool Equals(ImportPrefsRequest? obj)
            {
                if (obj is null)
                {
                    return false;
                }
                return object.Equals(prefValues, obj.prefValues);
            }

            public override bool Equals(object? obj) => obj is ImportPrefsRequest other && Equals(other);
        }
    }
}

namespace u.ac.Desktop
{
    internal static class ApiContracts
    {
        internal static readonly JsonSerializerOptions CamelCaseOptions;

        /// <summary>
        /// Web defaults plus camelCase names, with Never so that null members are still written to
        /// the output.
        /// </summary>
        internal static readonly JsonSerializerOptions WebDefaultOptions =
            new JsonSerializerOptions(JsonSerializerDefaults.Web)
            {
                PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
                DefaultIgnoreCondition = JsonIgnoreCondition.Never
            };

        /// <summary>
        /// Static field initializers run before this body, so WebDefaultOptions already exists
        /// here. Both fields then share one options instance, and a change made through either
        /// field affects the other.
        /// </summary>
        static ApiContracts()
        {
            CamelCaseOptions = WebDefaultOptions;
        }
    }
}
