using System.Collections.Generic;

namespace TorriRa.UI.Controls
{
    /// <summary>
    /// The expression editor's category of report items.
    /// </summary>
    public class RDLReportItemCategory : ICategory
    {
        private readonly string _name;
        private readonly List<RDLReportItem> _subItems = new List<RDLReportItem>();

        public RDLReportItemCategory(string name)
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
        public List<RDLReportItem> SubItems
        {
            get { return _subItems; }
        }
    }
}
