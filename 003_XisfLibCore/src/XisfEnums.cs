namespace XisfLib.Core
{
    /// <summary> Alignment of a formatted property value within its field width. </summary>
    public enum XisfAlignment { Left, Right, Center }

    /// <summary> How the sign of a formatted numeric value is shown. </summary>
    public enum XisfSignMode { Auto, Force }

    /// <summary> Notation of a formatted floating point value. </summary>
    public enum XisfFloatMode { Auto, Fixed, Exponential }

    /// <summary> Representation of a formatted Boolean value. </summary>
    public enum XisfBoolMode { Alpha, Numeric }

    /// <summary> Radix of a formatted integer value. </summary>
    public enum XisfNumericBase { Decimal, Binary, Octal, Hexadecimal }

    /// <summary> Digest algorithms of XISF checksums. </summary>
    public enum XisfHashAlgorithm { Sha1, Sha256, Sha512, Sha3_256, Sha3_512 }

    /// <summary> XISF compression codecs; the Sh variants apply byte shuffling. </summary>
    public enum XisfCompressionCodec { Zlib, ZlibSh, Lz4, Lz4Sh, Lz4Hc, Lz4HcSh, Zstd, ZstdSh }
}
