using System.Collections.Generic;

namespace TorriRa.UI.Controls
{
    /// <summary>
    /// A top-level category of the expression editor whose functions are grouped (Operators,
    /// Common Functions).
    /// </summary>
    public class FunctionCategory : ICategory
    {
        private readonly string _name;
        private readonly List<CategoryItem> _categoryItems = new List<CategoryItem>();

        public FunctionCategory(string name)
        {
            _name = name;
        }

        public string Name
        {
            get { return _name; }
        }

        public List<CategoryItem> CategoryItems
        {
            get { return _categoryItems; }
        }
    }
}
