using System;

namespace XisfLib.Core
{
    /// <summary> One subblock of a data block compressed with the subblock model. </summary>
    public sealed record XisfCompressionSubblock(ulong CompressedSize, ulong UncompressedSize)
    {
        public ulong CompressedSize { get; init; } = CompressedSize;
        public ulong UncompressedSize { get; init; } = UncompressedSize;
    }

    /// <summary> A field (column) of an XISF table structure. </summary>
    public sealed record XisfTableField(string Id, Type DataType, string? Header = null)
    {
        public string Id { get; init; } = Id;
        public Type DataType { get; init; } = DataType;
        public string? Header { get; init; } = Header;
    }

    /// <summary> Base class of the XISF core elements attached to an image. </summary>
    /// <param name="Uid"> Optional unique element identifier. </param>
    public abstract record XisfCoreElement(string? Uid = null)
    {
    }

    /// <summary> A FITS header keyword carried by an XISF image. </summary>
    public sealed record XisfFitsKeyword(string Name, string Value, string Comment, string? Uid = null)
        : XisfCoreElement(Uid)
    {
        public string Name { get; init; } = Name;
        public string Value { get; init; } = Value;
        public string Comment { get; init; } = Comment;
    }
}
