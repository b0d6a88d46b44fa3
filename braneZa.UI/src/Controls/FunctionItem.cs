namespace TorriRa.UI.Controls
{
    /// <summary>
    /// An operator, function or global of the expression editor, with the description the editor
    /// shows for it.
    /// </summary>
    public class FunctionItem : NonFunctionItem
    {
        private readonly string _description;

        public FunctionItem(string name, string description)
            : base(name)
        {
            _description = description;
        }

        public string Description
        {
            get { return _description; }
        }
    }
}
