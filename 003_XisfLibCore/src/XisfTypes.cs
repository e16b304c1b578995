using System.Collections.Generic;
using System;

namespace XisfLib.Core
{
    /// <summary> Represents a resource checksum or the internal length checksum. </summary>
    /// <param name="Algorithm">
    ///  Digest algorithm used to compute the checksum (typically SHA-1).
    /// </param>
    /// <param name="Digest">
    ///  Binary representation of the hash value. A variable-length byte sequence that consists
    ///  of a multiple of 8 bits. For internal length checksums, must be the 8-byte
    ///  little-endian representation of a 64-bit integer.
    /// </param>
    public sealed record XisfChecksum(XisfHashAlgorithm Algorithm, ReadOnlyMemory<byte> Digest)
    {
        public XisfHashAlgorithm Algorithm { get; init; } = Algorithm;
        /// <summary>
        /// Record equality compares a ReadOnlyMemory by its backing buffer, offset and length, so
        /// two checksums with identical digest bytes in different arrays are unequal.
        /// </summary>
        public ReadOnlyMemory<byte> Digest { get; init; } = Digest;
    }

    /// <summary> Represents an object data compression scheme. </summary>
    /// <param name="Codec"> XISF compression codec. </param>
    /// <param name="UncompressedSize">
    ///  Uncompressed size of the compressed item in bytes. Shall be less than or equal to 2^64-1.
    /// </param>
    /// <param name="ItemSize">
    ///  Size in bytes of each member of the compressed item (typically, the number of bytes per
    ///  sample). Must be required if byte shuffling or byte interleaving was applied to compress a
    ///  block or item.
    /// </param>
    /// <param name="Subblocks">
    ///  Subblock definitions. Must be required if the subblock compression model was applied to
    ///  compress a data block.
    /// </param>
    public sealed record XisfCompression(XisfCompressionCodec Codec, ulong UncompressedSize,
        uint? ItemSize = null, IReadOnlyList<XisfCompressionSubblock>? Subblocks = null)
    {
        public XisfCompressionCodec Codec { get; init; } = Codec;
        /// <summary>
        /// A ulong spans 0 to 2^64-1, so the documented upper bound always holds.
        /// </summary>
        public ulong UncompressedSize { get; init; } = UncompressedSize;
        /// <summary>
        /// Null means no item size was given. Set it when byte shuffling or interleaving was
        /// applied.
        /// </summary>
        public uint? ItemSize { get; init; } = ItemSize;
        /// <summary>
        /// Null means the subblock model is not used. Equality compares the list reference only.
        /// </summary>
        public IReadOnlyList<XisfCompressionSubblock>? Subblocks { get; init; } = Subblocks;
    }

    /// <summary> Represents an XISF table structure. </summary>
    /// <param name="Fields"> Table fields. </param>
    public sealed record XisfTableStructure(IReadOnlyList<XisfTableField> Fields)
    {
        public IReadOnlyList<XisfTableField> Fields { get; init; } = Fields;
    }

    /// <summary>
    ///  Encapsulates XML Signature <c>KeyInfo</c> data for a certificate-based XISF signature.
    /// </summary>
    public sealed record XisfKeyInfo(string? SubjectName = null, string? IssuerName = null,
        string? SerialNumber = null, ReadOnlyMemory<byte>? Certificate = null)
    {
        public string? SubjectName { get; init; } = SubjectName;
        public string? IssuerName { get; init; } = IssuerName;
        public string? SerialNumber { get; init; } = SerialNumber;
        /// <summary>
        /// Null means no certificate, and an empty memory is distinct from null.
        /// </summary>
        public ReadOnlyMemory<byte>? Certificate { get; init; } = Certificate;
    }
}
