namespace TorriRa.UI.Controls
{
    /// <summary>
    /// A dataset (query) listed by the expression editor.
    /// </summary>
    public class RDLDataSetItem : NonFunctionItem
    {
        public RDLDataSetItem(string name)
            : base(name)
        {
        }
    }
}
