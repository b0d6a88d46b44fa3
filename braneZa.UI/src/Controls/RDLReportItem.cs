namespace TorriRa.UI.Controls
{
    /// <summary>
    /// A report item listed by the expression editor.
    /// </summary>
    public class RDLReportItem : NonFunctionItem
    {
        public RDLReportItem(string name)
            : base(name)
        {
        }
    }
}
