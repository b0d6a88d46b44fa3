using System.Collections.Generic;

namespace TorriRa.UI.Controls
{
    /// <summary>
    /// The expression editor's category of datasets (shown as "Queries").
    /// </summary>
    public class DataSetCategory : ICategory
    {
        private readonly string _name;
        private readonly List<RDLDataSetItem> _dataSetItems = new List<RDLDataSetItem>();

        public DataSetCategory(string name)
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
        public List<RDLDataSetItem> RDLDataSetItem
        {
            get { return _dataSetItems; }
        }
    }
}
