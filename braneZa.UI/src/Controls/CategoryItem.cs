using System.Collections.Generic;

namespace TorriRa.UI.Controls
{
    /// <summary>
    /// A group of operators or functions inside a function category, e.g. "Arithmetic".
    /// </summary>
    public class CategoryItem
    {
        private readonly string _name;
        private readonly List<FunctionItem> _subItems = new List<FunctionItem>();

        public CategoryItem(string name)
        {
            _name = name;
        }

        public string Name
        {
            get { return _name; }
        }

        public List<FunctionItem> SubItems
        {
            get { return _subItems; }
        }
    }
}
