/*
 * Declares request and result records for adding a cloud source and previewing what it holds,
 * nested in the ApiContracts partial class. Each record offers settable properties over internal
 * fields, a constructor that takes every field in order, and a parameterless constructor that
 * leaves strings null and flags false. Each record also provides structural equality, ordering,
 * hashing and F# structured printing. Ordering checks the leading fields inline with ordinal
 * string comparison and hands ties to static helpers such as CompareAddCloudSourceLeading; hashing
 * and part of equality also go through such helpers. CloudPreviewResponse is partial, and the part
 * declared here holds its Ok flag and backing fields.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop;

public static partial class ApiContracts
{
    [Serializable]
    public sealed class AddCloudSourceRequest : IEquatable<AddCloudSourceRequest>, IStructuralEquatable, IComparable<AddCloudSourceRequest>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// First ordering key, compared with string.CompareOrdinal, so "S3" sorts before "s3"
        /// because uppercase letters have lower code points.
        /// </summary>
        internal string kind;
        /// <summary>
        /// Second ordering key; false sorts before true.
        /// </summary>
        internal bool recursive;
        internal bool skipArchiveTier;
        internal string prefix;
        /// <summary>
        /// None of these strings is checked here, and the parameterless constructor leaves them all
        /// null; string.Equals treats two nulls as equal.
        /// </summary>
        internal string accountUrl;
        internal string container;
        internal string sasUrl;
        internal string accountKey;
        internal string tenantId;
        internal string clientId;
        internal string clientSecret;
        internal string bucket;
        internal string region;
        internal string endpoint;
        internal string accessKeyId;
        internal string secretAccessKey;

        public string Kind { get { return this.kind; } set { this.kind = value; } }

        public bool Recursive { get { return this.recursive; } set { this.recursive = value; } }

        public bool SkipArchiveTier { get { return this.skipArchiveTier; } set { this.skipArchiveTier = value; } }

        public string Prefix { get { return this.prefix; } set { this.prefix = value; } }

        public string AccountUrl { get { return this.accountUrl; } set { this.accountUrl = value; } }

        public string Container { get { return this.container; } set { this.container = value; } }

        public string SasUrl { get { return this.sasUrl; } set { this.sasUrl = value; } }

        public string AccountKey { get { return this.accountKey; } set { this.accountKey = value; } }

        public string TenantId { get { return this.tenantId; } set { this.tenantId = value; } }

        public string ClientId { get { return this.clientId; } set { this.clientId = value; } }

        public string ClientSecret { get { return this.clientSecret; } set { this.clientSecret = value; } }

        public string Bucket { get { return this.bucket; } set { this.bucket = value; } }

        public string Region { get { return this.region; } set { this.region = value; } }

        public string Endpoint { get { return this.endpoint; } set { this.endpoint = value; } }

        public string AccessKeyId { get { return this.accessKeyId; } set { this.accessKeyId = value; } }

        public string SecretAccessKey { get { return this.secretAccessKey; } set { this.secretAccessKey = value; } }

        /// <summary>
        /// Stores every argument in parameter order without checks, so null strings are kept as
        /// given.
        /// </summary>
        public AddCloudSourceRequest(string kind, bool recursive, bool skipArchiveTier, string prefix, string accountUrl, string container, string sasUrl, string accountKey, string tenantId, string clientId, string clientSecret, string bucket, string region, string endpoint, string accessKeyId, string secretAccessKey)
        {
            this.kind = kind;
            this.recursive = recursive;
            this.skipArchiveTier = skipArchiveTier;
            this.prefix = prefix;
            this.accountUrl = accountUrl;
            this.container = container;
            this.sasUrl = sasUrl;
            this.accountKey = accountKey;
            this.tenantId = tenantId;
            this.clientId = clientId;
            this.clientSecret = clientSecret;
            this.bucket = bucket;
            this.region = region;
            this.endpoint = endpoint;
            this.accessKeyId = accessKeyId;
            this.secretAccessKey = secretAccessKey;
        }

        public AddCloudSourceRequest()
        {
        }

        public override string ToString()
        {
            // The "%+A" format prints the record structurally, field by field; a new format object
            // is built on each call.
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<AddCloudSourceRequest, string>, Unit, string, string, AddCloudSourceRequest>("%+A")).Invoke(this);
        }

        public int CompareTo(AddCloudSourceRequest obj)
        {
            // Any instance sorts after null.
            if (obj == null)
            {
                return 1;
            }
            // Example: kind "azure" against "s3" returns a negative value, since 'a' (97) is below
            // 's' (115).
            int result = string.CompareOrdinal(this.kind, obj.kind);
            if (result != 0)
            {
                return result;
            }
            // Maps each flag to 1 or 0 and subtracts: this true and other false gives 1, the
            // reverse gives -1, and equal flags give 0 and fall through.
            result = (this.recursive ? 1 : 0) - (obj.recursive ? 1 : 0);
            if (result != 0)
            {
                return result;
            }
            // Ties on kind and recursive are settled by CompareAddCloudSourceLeading, which gets
            // null as its third argument.
            return CompareAddCloudSourceLeading(this, obj, null);
        }

        public int CompareTo(object obj)
        {
            // The cast throws InvalidCastException for an object of another type; null casts to
            // null and so yields 1.
            return CompareTo((AddCloudSourceRequest)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            // The comp argument is not used; after the same two inline keys, ties go to
            // CompareAddCloudSourceLeadingOrdinal rather than the helper used by the typed
            // CompareTo.
            AddCloudSourceRequest other = (AddCloudSourceRequest)obj;
            if (other == null)
            {
                return 1;
            }
            int result = string.CompareOrdinal(this.kind, other.kind);
            if (result != 0)
            {
                return result;
            }
            result = (this.recursive ? 1 : 0) - (other.recursive ? 1 : 0);
            if (result != 0)
            {
                return result;
            }
            return CompareAddCloudSourceLeadingOrdinal(this, other, null);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            // The supplied comparer is not forwarded, so the hash is the same whatever comparer is
            // passed.
            return GetAddCloudSourceHashCode(this, null);
        }

        public override int GetHashCode()
        {
            // Routes through the comparer overload so both GetHashCode forms return one value.
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(AddCloudSourceRequest obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }
            // Compares kind, both flags, prefix, accountUrl, container and sasUrl inline, stopping
            // at the first mismatch, and leaves the remaining fields to EqualsAddCloudSourceTail.
            return string.Equals(this.kind, obj.kind)
                && this.recursive == obj.recursive
                && this.skipArchiveTier == obj.skipArchiveTier
                && string.Equals(this.prefix, obj.prefix)
                && string.Equals(this.accountUrl, obj.accountUrl)
                && string.Equals(this.container, obj.container)
                && string.Equals(this.sasUrl, obj.sasUrl)
                && EqualsAddCloudSourceTail(this, obj, null);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            // `as` yields null for another type, so such objects compare unequal instead of
            // throwing.
            AddCloudSourceRequest other = obj as AddCloudSourceRequest;
            if (other != null)
            {
                return Equals(other, comp);
            }
            return false;
        }

        public bool Equals(AddCloudSourceRequest obj)
        {
            if (obj == null)
            {
                return false;
            }
            // Compares kind, both flags, prefix, accountUrl and container inline and passes the
            // rest to EqualsAddCloudSourceAllFields; this path does not compare sasUrl itself.
            return string.Equals(this.kind, obj.kind)
                && this.recursive == obj.recursive
                && this.skipArchiveTier == obj.skipArchiveTier
                && string.Equals(this.prefix, obj.prefix)
                && string.Equals(this.accountUrl, obj.accountUrl)
                && string.Equals(this.container, obj.container)
                && EqualsAddCloudSourceAllFields(this, obj, null);
        }

        public override bool Equals(object obj)
        {
            // Objects of other types and null both give false.
            AddCloudSourceRequest other = obj as AddCloudSourceRequest;
            if (other != null)
            {
                return Equals(other);
            }
            return false;
        }
    }

    [Serializable]
    public sealed class CloudPreviewItem : IEquatable<CloudPreviewItem>, IStructuralEquatable, IComparable<CloudPreviewItem>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Sole inline ordering key; ties on it go to the comparison helpers.
        /// </summary>
        internal string name;
        /// <summary>
        /// A long, so sizes above 2 GB fit; compared by value in Equals.
        /// </summary>
        internal long size;
        internal string lastModified;
        internal string tier;
        internal string subtype;
        internal string category;

        public string Name { get { return this.name; } set { this.name = value; } }

        public long Size { get { return this.size; } set { this.size = value; } }

        public string LastModified { get { return this.lastModified; } set { this.lastModified = value; } }

        public string Tier { get { return this.tier; } set { this.tier = value; } }

        public string Subtype { get { return this.subtype; } set { this.subtype = value; } }

        public string Category { get { return this.category; } set { this.category = value; } }

        public CloudPreviewItem(string name, long size, string lastModified, string tier, string subtype, string category)
        {
            this.name = name;
            this.size = size;
            this.lastModified = lastModified;
            this.tier = tier;
            this.subtype = subtype;
            this.category = category;
        }

        public CloudPreviewItem()
        {
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<CloudPreviewItem, string>, Unit, string, string, CloudPreviewItem>("%+A")).Invoke(this);
        }

        public int CompareTo(CloudPreviewItem obj)
        {
            if (obj == null)
            {
                return 1;
            }
            // Ordinal comparison: "B.txt" sorts before "a.txt" because 'B' (66) is below 'a' (97).
            int result = string.CompareOrdinal(this.name, obj.name);
            if (result != 0)
            {
                return result;
            }
            // Equal names hand the remaining fields to CompareCloudPreviewItem.
            return CompareCloudPreviewItem(this, obj, null);
        }

        public int CompareTo(object obj)
        {
            return CompareTo((CloudPreviewItem)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            // The comparer is ignored; a wrong type throws on the cast, and null gives 1.
            CloudPreviewItem other = (CloudPreviewItem)obj;
            if (other == null)
            {
                return 1;
            }
            int result = string.CompareOrdinal(this.name, other.name);
            if (result != 0)
            {
                return result;
            }
            // Ties here go to CompareCloudPreviewItemOrdinal instead of the helper used by the
            // typed CompareTo.
            return CompareCloudPreviewItemOrdinal(this, other, null);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            // The comparer is not forwarded; the helper receives null.
            return GetCloudPreviewItemHashCode(this, null);
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(CloudPreviewItem obj, IEqualityComparer comp)
        {
            // Delegates to the typed Equals, which handles null, so comp plays no part.
            return Equals(obj);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            CloudPreviewItem other = obj as CloudPreviewItem;
            if (other != null)
            {
                return Equals(other, comp);
            }
            return false;
        }

        public bool Equals(CloudPreviewItem obj)
        {
            if (obj == null)
            {
                return false;
            }
            // All six fields must match; strings are compared by exact value, so tiers "Hot" and
            // "hot" differ.
            return string.Equals(this.name, obj.name)
                && this.size == obj.size
                && string.Equals(this.lastModified, obj.lastModified)
                && string.Equals(this.tier, obj.tier)
                && string.Equals(this.subtype, obj.subtype)
                && string.Equals(this.category, obj.category);
        }

        public override bool Equals(object obj)
        {
            CloudPreviewItem other = obj as CloudPreviewItem;
            if (other != null)
            {
                return Equals(other);
            }
            return false;
        }
    }

    [Serializable]
    public sealed partial class CloudPreviewResponse : IEquatable<CloudPreviewResponse>, IStructuralEquatable, IComparable<CloudPreviewResponse>, IComparable, IStructuralComparable
    {
        internal bool Ok2;
        internal string ErrorText;
        internal string PathText;
        internal CloudPreviewItem[] ItemArray;

        /// <summary>
        /// Exposes the Ok2 field as a settable property named Ok.
        /// </summary>
        public bool Ok { get { return this.Ok2; } set { this.Ok2 = value; } }
    }
}
