using System.Collections.Generic;

namespace TorriRa.UI.Controls
{
    /// <summary>
    /// The expression editor's category of report parameters.
    /// </summary>
    public class ParameterCategory : ICategory
    {
        private readonly string _name;
        private readonly List<RDLParameterItem> _parameters = new List<RDLParameterItem>();

        public ParameterCategory(string name)
        {
            _name = name;
        }

        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Returns the list itself, not a copy. Callers fill the category by adding to it.
        /// </summary>
        public List<RDLParameterItem> Parameters
        {
            get { return _parameters; }
        }
    }
}
