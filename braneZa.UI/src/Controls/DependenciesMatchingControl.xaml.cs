/*
 * A code-behind user control that shows dataset dependencies in a ListView inside a group box. Its
 * properties set the group box header, the first grid column header and the list's items, and
 * Close detaches the items.
 */
#region Using directives

using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
#endregion

namespace TorriRa.UI.Controls
{
    public partial class DependenciesMatchingControl : UserControl, IDependenciesMatchingControl
    {
        public DependenciesMatchingControl()
        {
            InitializeComponent();
        }

        public ListView DatasetDependenciesList
        {
            get { return this._datasetDependenciesList; }
        }
        
        public string GroupBoxTitle
        {
            set { this._datesetDependenciesListGroupBox.Header = value; }
        }
        
        public string GridColumnNameHeader
        {
            set 
            { 
                // Applied only when the list uses a GridView with at least one column; otherwise
                // the value is silently dropped.
                GridView gv = this._datasetDependenciesList.View as GridView;
                if (gv != null && gv.Columns.Count > 0)
                {
                    if (gv.Columns[0] != null) gv.Columns[0].Header = value;
                }
            }
        }

        public IEnumerable DependenciesItemsSource 
        {
            get { return this._datasetDependenciesList.ItemsSource; }
            set { this._datasetDependenciesList.ItemsSource = value; }
        }

        #region IDependenciesMatchingControl Members

        public void Close()
        {
            // After Close, DependenciesItemsSource returns null until a new source is assigned.
            this._datasetDependenciesList.ItemsSource = null;
        }
        #endregion
    }
}
