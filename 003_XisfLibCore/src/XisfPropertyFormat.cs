/*
 * Holds optional formatting settings for an XISF property as an immutable record; each setting is
 * nullable, with null meaning it is not specified.
 */
namespace XisfLib.Core
{
    /// <summary> Encapsulates XISF property formatting information. </summary>
    public sealed record XisfPropertyFormat(uint? Width = null, char? FillChar = null,
        XisfAlignment? Alignment = null, XisfSignMode? SignMode = null, uint? Precision = null,
        XisfFloatMode? FloatMode = null, XisfBoolMode? BoolMode = null,
        XisfNumericBase? Base = null, string? Unit = null)
    {
        /// <summary>
        /// Each property is declared explicitly and initialized from its same-named constructor
        /// parameter, so with-expressions and object initializers can still set it.
        /// </summary>
        public uint? Width { get; init; } = Width;
        public char? FillChar { get; init; } = FillChar;
        public XisfAlignment? Alignment { get; init; } = Alignment;
        public XisfSignMode? SignMode { get; init; } = SignMode;
        public uint? Precision { get; init; } = Precision;
        public XisfFloatMode? FloatMode { get; init; } = FloatMode;
        public XisfBoolMode? BoolMode { get; init; } = BoolMode;
        public XisfNumericBase? Base { get; init; } = Base;
        public string? Unit { get; init; } = Unit;
    }
}
