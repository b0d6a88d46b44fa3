namespace TorriRa.UI.Controls
{
    /// <summary>
    /// A report parameter listed by the expression editor.
    /// </summary>
    public class RDLParameterItem : NonFunctionItem
    {
        public RDLParameterItem(string name)
            : base(name)
        {
        }
    }
}
