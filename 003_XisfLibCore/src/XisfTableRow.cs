using System.Collections.Generic;

namespace XisfLib.Core
{
    /// <summary> Represents an in-memory table row, a.k.a. a record. </summary>
    /// <param name="CellValues">
    ///  Table cell values. The order and data types of values are specified by <see cref="
    ///  XisfTableStructure.Fields"/>. Value items can be <c>sbyte</c>, <c>byte</c>, <c>short</c>,
    ///  <c>ushort</c>, <c>int</c>, <c>uint</c>, <c>long</c>, <c>ulong</c>, <c>float</c>,
    ///  <c>double</c>, <c>string</c> or one-dimensional arrays of such types.
    /// </param>
    public sealed record XisfTableRow(IReadOnlyList<object> CellValues)
    {
        /// <summary>
        /// Without this initializer the property stays null. Record equality compares the list
        /// reference, not the cell values.
        /// </summary>
        public IReadOnlyList<object> CellValues { get; init; } = CellValues;
    }
}
