/*
 * Implements LocalStackRequest's equality, order and hash interfaces by forwarding to the static
 * ApiContracts helpers, so every entry point shares one field-by-field rule.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop;

public static partial class ApiContracts
{
    // F# record equality and order of LocalStackRequest, through ApiContracts.SettingsComparers' helpers; joins
    // the build together with ApiContracts.CacheMigration.cs (which declares the interfaces).
    public sealed partial class LocalStackRequest
    {
        /// <summary>
        /// A null argument sorts this instance after it.
        /// </summary>
        public int CompareTo(LocalStackRequest obj) => obj == null ? 1 : ApiContracts.CompareLocalStackRequests(this, obj, null);

        /// <summary>
        /// A foreign type throws InvalidCastException.
        /// </summary>
        public int CompareTo(object obj) => CompareTo((LocalStackRequest)obj);

        /// <summary>
        /// comp is not used. This calls the Default helper, and a foreign type throws on the cast.
        /// </summary>
        public int CompareTo(object obj, IComparer comp) => obj == null ? 1 : ApiContracts.CompareLocalStackRequestsDefault(this, (LocalStackRequest)obj, null);

        public int GetHashCode(IEqualityComparer comp) => ApiContracts.GetLocalStackRequestHashCode(comp, this, null);

        /// <summary>
        /// Passes the default generic comparer.
        /// </summary>
        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public bool Equals(LocalStackRequest obj, IEqualityComparer comp) => ApiContracts.EqualsLocalStackRequest(this, obj, comp, null);

        /// <summary>
        /// A foreign type or null gives false.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp) => obj is LocalStackRequest other && Equals(other, comp);

        /// <summary>
        /// Uses the default generic comparer.
        /// </summary>
        public bool Equals(LocalStackRequest obj) => Equals(obj, LanguagePrimitives.GenericEqualityComparer);

        public override bool Equals(object obj) => obj is LocalStackRequest other && Equals(other);
    }
}
