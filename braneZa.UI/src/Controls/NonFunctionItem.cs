namespace TorriRa.UI.Controls
{
    /// <summary>
    /// A named entry of the expression editor's categories (a global, field, parameter, report
    /// item or dataset); its name is what the editor inserts.
    /// </summary>
    public class NonFunctionItem
    {
        private readonly string _name;

        public NonFunctionItem(string name)
        {
            _name = name;
        }

        public string Name
        {
            get { return _name; }
        }
    }
}
