namespace XisfLib.Core
{
    /// <summary> Base class for XISF properties. </summary>
    /// <param name="Id">
    ///  Property identifier. Specifies the fully qualified name of the metadata item represented
    ///  by this property. Can be an abbreviated name using the <c>XISF:</c> namespace prefix.
    /// </param>
    /// <param name="Comment">Optional property comment.</param>
    /// <param name="Format">Optional property formatting information.</param>
    public abstract record XisfProperty(string Id, string? Comment = null, XisfPropertyFormat? Format = null)
    {
    }
}
