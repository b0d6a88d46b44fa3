namespace TorriRa.BusinessLayer.Report
{
    /// <summary>
    /// Style of a border line, as named in RDL.
    /// </summary>
    public enum BorderType
    {
        None, Dotted, Dashed, Solid, Double, Groove, Ridge, Inset, WindowInset, Outset, Thin
    };
}
