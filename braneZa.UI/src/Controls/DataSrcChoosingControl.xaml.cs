/*
 * Wraps a combo box of data sources and two buttons, and re-raises their UI events as the
 * control's own events, so a host never has to reach the inner controls. Button clicks surface as
 * CreateNewDataSource and BrowseDataSourcesInLibrary with empty arguments, and selection changes
 * pass through as DataSrcSelectionChanged with the original arguments. The list and the selection
 * are read and written straight through the combo box.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using TorriRa.RDL;
using TorriRa.UI.Properties;
using TorriRa.UI.Appearance;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.UI.Controls
{
    /// <summary>
    /// Interaction logic for DataSrcChoosingControl.xaml
    /// </summary>
    public partial class DataSrcChoosingControl : UserControl, IDataSrcChoosingControl
    {
        #region Constructors
        public DataSrcChoosingControl()
        {
            InitializeComponent();
            // The item template is assigned in code, so every entry in the list is drawn with the
            // shared data-source template.
            _datasourceCombobox.ItemTemplate = DataTemplates.DataSourceItemTemplate;

            // Each handler below forwards with this control as sender, so subscribers see the
            // composite control rather than the inner combo box or button.
            _datasourceCombobox.SelectionChanged += new SelectionChangedEventHandler(datasourceCombobox_SelectionChanged);
            _browseButton.Click += new RoutedEventHandler(browseButton_Click);
            _newDataSrcButton.Click += new RoutedEventHandler(newDataSrcButton_Click);
        }
        #endregion

        #region Public Events
        public event EventHandler CreateNewDataSource;
        public event EventHandler BrowseDataSourcesInLibrary;
        public event SelectionChangedEventHandler DataSrcSelectionChanged;
        #endregion

        #region Private Event Handlers
        private void newDataSrcButton_Click(object sender, RoutedEventArgs e)
        {
            // The null check skips raising when nobody has subscribed, since invoking a null
            // delegate would throw.
            if (CreateNewDataSource != null)
            {
                CreateNewDataSource(this, EventArgs.Empty);
            }
        }

        private void browseButton_Click(object sender, RoutedEventArgs e)
        {
            if (BrowseDataSourcesInLibrary != null)
            {
                BrowseDataSourcesInLibrary(this, EventArgs.Empty);
            }
        }

        private void datasourceCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DataSrcSelectionChanged != null)
            {
                // The selection arguments are passed on unchanged, so subscribers can still read
                // the added and removed items.
                DataSrcSelectionChanged(this, e);
            }
        }        
        #endregion

        #region IDataSrcChoosingControl Members
        /// <summary>
        /// Lets callers that hold only the interface place this object in a visual tree as a plain
        /// Control.
        /// </summary>
        public Control ThisObjAsControl
        {
            get { return this; }
        }

        public System.Collections.IEnumerable AvailableDataSources
        {
            get { return _datasourceCombobox.ItemsSource; }

            set { _datasourceCombobox.ItemsSource = value; }
        }

        public DataSource SelectedDataSource
        {
            // With nothing selected, SelectedItem is null and null is returned; any non-DataSource
            // item in the list would make the cast throw.
            get { return (DataSource)_datasourceCombobox.SelectedItem; }

            set { _datasourceCombobox.SelectedItem = value; }
        }
        #endregion
    }
}
