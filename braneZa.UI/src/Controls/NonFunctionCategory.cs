using System.Collections.Generic;

namespace TorriRa.UI.Controls
{
    /// <summary>
    /// A top-level category of the expression editor that lists its entries directly (Globals,
    /// Fields).
    /// </summary>
    public class NonFunctionCategory : ICategory
    {
        private readonly string _name;
        private readonly List<NonFunctionItem> _subItems = new List<NonFunctionItem>();

        public NonFunctionCategory(string name)
        {
            _name = name;
        }

        public string Name
        {
            get { return _name; }
        }

        public List<NonFunctionItem> SubItems
        {
            get { return _subItems; }
        }
    }
}
