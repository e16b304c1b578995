using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace XisfLib.Core
{
    /// <summary>
    /// Writes a monolithic XISF 1.0 file holding one uncompressed grayscale Float32 image and its
    /// FITS keywords (HISTORY lines included). The image data is attached right after the header.
    /// </summary>
    public static class XisfWriter
    {
        static readonly XNamespace Ns = "http://www.pixinsight.com/xisf";

        /// <summary> Writes width × height samples (row-major) with the given core elements. </summary>
        public static void Write(string path, int width, int height, float[] pixels, IEnumerable<XisfCoreElement> elements)
        {
            if (width <= 0 || height <= 0 || pixels.Length < (long)width * height)
                throw new ArgumentException("Image geometry does not match the pixel count.", nameof(pixels));
            long dataSize = (long)width * height * sizeof(float);
            XElement image = new XElement(Ns + "Image",
                new XAttribute("geometry", string.Format(CultureInfo.InvariantCulture, "{0}:{1}:1", width, height)),
                new XAttribute("sampleFormat", "Float32"),
                new XAttribute("bounds", "0:1"),
                new XAttribute("colorSpace", "Gray"),
                new XAttribute("location", ""));
            foreach (XisfFitsKeyword k in elements.OfType<XisfFitsKeyword>())
            {
                image.Add(new XElement(Ns + "FITSKeyword", new XAttribute("name", k.Name),
                    new XAttribute("value", k.Value ?? ""), new XAttribute("comment", k.Comment ?? "")));
            }
            // The attachment position is written in the header, so the header is sized with a wide
            // position first; the data then starts at the next 4096-byte boundary after it.
            string Render(long position)
            {
                image.SetAttributeValue("location", "attachment:" + position.ToString(CultureInfo.InvariantCulture) + ":" + dataSize.ToString(CultureInfo.InvariantCulture));
                return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n"
                    + new XElement(Ns + "xisf", new XAttribute("version", "1.0"), image).ToString(SaveOptions.DisableFormatting);
            }
            long headerEnd = 16 + Encoding.UTF8.GetByteCount(Render(99999999999L));
            long dataPosition = (headerEnd + 4095) / 4096 * 4096;
            byte[] xml = Encoding.UTF8.GetBytes(Render(dataPosition));
            string temp = path + ".tmp";
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);
            using (var fs = new FileStream(temp, FileMode.Create, FileAccess.Write))
            using (var w = new BinaryWriter(fs))
            {
                w.Write(Encoding.ASCII.GetBytes("XISF0100"));
                w.Write((uint)xml.Length);
                w.Write(0u);
                w.Write(xml);
                w.Write(new byte[dataPosition - 16 - xml.Length]);
                byte[] data = new byte[dataSize];
                Buffer.BlockCopy(pixels, 0, data, 0, (int)dataSize);
                w.Write(data);
            }
            File.Move(temp, path, true);
        }
    }
}
