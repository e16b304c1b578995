using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace XisfLib.Core
{
    /// <summary> One XISF property as stored in the header: id, type name and value text. </summary>
    public sealed record XisfHeaderProperty(string Id, string Type, string Value);

    /// <summary> An Image element of the XML header: geometry, sample format, attachment position, keywords, properties. </summary>
    public sealed record XisfImageHeader(int Width, int Height, int Channels, string SampleFormat,
        long AttachmentPosition, long AttachmentSize, IReadOnlyList<XisfFitsKeyword> Keywords,
        IReadOnlyList<XisfHeaderProperty> Properties, string? Compression = null);

    /// <summary> The parsed XML header of an XISF file: its images and file-level properties. </summary>
    public sealed record XisfHeader(IReadOnlyList<XisfImageHeader> Images, IReadOnlyList<XisfHeaderProperty> Properties);

    /// <summary> Thrown when a file is not a readable XISF 1.0 monolithic file. </summary>
    public sealed class XisfFormatException : Exception
    {
        public XisfFormatException(string message, Exception? inner = null) : base(message, inner) { }
    }

    /// <summary> Reads the header of a monolithic XISF 1.0 file: signature, header length, XML header. </summary>
    public static class XisfHeaderReader
    {
        static readonly byte[] Signature = Encoding.ASCII.GetBytes("XISF0100");

        public static XisfHeader Read(string path)
        {
            using var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            return Read(fs);
        }

        public static XisfHeader Read(Stream stream)
        {
            // 8-byte signature, 4-byte little-endian header length, 4 reserved bytes, then the XML.
            var prefix = new byte[16];
            if (stream.ReadAtLeast(prefix, 16, throwOnEndOfStream: false) < 16 || !prefix.AsSpan(0, 8).SequenceEqual(Signature))
                throw new XisfFormatException("Not an XISF 1.0 file (signature missing).");
            uint length = BinaryPrimitives.ReadUInt32LittleEndian(prefix.AsSpan(8, 4));
            if (length == 0 || length > 64 * 1024 * 1024)
                throw new XisfFormatException($"Invalid XISF header length {length}.");
            var xml = new byte[length];
            if (stream.ReadAtLeast(xml, (int)length, throwOnEndOfStream: false) < length)
                throw new XisfFormatException("XISF header is truncated.");
            XDocument doc;
            try
            {
                doc = XDocument.Parse(Encoding.UTF8.GetString(xml).TrimEnd('\0', ' ', '\r', '\n', '\t'));
            }
            catch (Exception ex)
            {
                throw new XisfFormatException("XISF header is not well-formed XML.", ex);
            }
            var root = doc.Root ?? throw new XisfFormatException("XISF header has no root element.");
            var images = root.Elements().Where(e => e.Name.LocalName == "Image").Select(ReadImage).ToList();
            return new XisfHeader(images, root.Elements().Where(e => e.Name.LocalName == "Property").Select(ReadProperty).ToList());
        }

        static XisfImageHeader ReadImage(XElement e)
        {
            var geometry = ((string?)e.Attribute("geometry") ?? "").Split(':');
            if (geometry.Length < 2 || !geometry.All(g => int.TryParse(g, NumberStyles.Integer, CultureInfo.InvariantCulture, out int n) && n > 0))
                throw new XisfFormatException("Image element has no valid geometry.");
            int width = int.Parse(geometry[0], CultureInfo.InvariantCulture);
            int height = int.Parse(geometry[1], CultureInfo.InvariantCulture);
            // geometry is dim1:dim2[:...]:channelCount; a 2-D image without a channel count has one channel.
            int channels = geometry.Length >= 3 ? int.Parse(geometry[^1], CultureInfo.InvariantCulture) : 1;
            string sampleFormat = (string?)e.Attribute("sampleFormat") ?? throw new XisfFormatException("Image element has no sampleFormat.");
            long position = 0, size = 0;
            var location = ((string?)e.Attribute("location") ?? "").Split(':');
            if (location.Length == 3 && location[0] == "attachment")
            {
                position = long.Parse(location[1], CultureInfo.InvariantCulture);
                size = long.Parse(location[2], CultureInfo.InvariantCulture);
            }
            var keywords = e.Elements().Where(k => k.Name.LocalName == "FITSKeyword")
                .Select(k => new XisfFitsKeyword((string?)k.Attribute("name") ?? "", (string?)k.Attribute("value") ?? "", (string?)k.Attribute("comment") ?? ""))
                .ToList();
            var properties = e.Elements().Where(p => p.Name.LocalName == "Property").Select(ReadProperty).ToList();
            return new XisfImageHeader(width, height, channels, sampleFormat, position, size, keywords, properties, (string?)e.Attribute("compression"));
        }

        static XisfHeaderProperty ReadProperty(XElement p) =>
            // Scalars carry their value in the value attribute; strings may carry it as element text.
            new((string?)p.Attribute("id") ?? "", (string?)p.Attribute("type") ?? "", (string?)p.Attribute("value") ?? p.Value);
    }
}
