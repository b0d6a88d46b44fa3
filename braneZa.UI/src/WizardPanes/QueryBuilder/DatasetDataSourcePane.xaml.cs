/*
 * Implements the wizard step in which a data source is chosen from a combo box. As on the field
 * pane, the buttons only raise events that carry the pane. The listener reads and sets the choice
 * through properties that forward to the combo box. Browse raises a separate
 * NavigateDataSourceBrowser event for picking a source elsewhere.
 */
using System.Windows;
using System.Windows.Controls;
using TorriRa.RDL;
using TorriRa.UI.Appearance;

namespace TorriRa.UI.WizardPanes.QueryBuilder
{
    /// <summary>
    /// Interaction logic for DatasetDataSourcePane.xaml
    /// </summary>
    public partial class DatasetDataSourcePane : DockPanel, IQueryBuilderWizardStateChooseDataSrcView
    {
        #region "Constructors and Destructors"
        public DatasetDataSourcePane()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because it uses the named controls created there.
            InitializeComponentStepTwo();
        }
        #endregion

        #region "Events"
        public event QueryBuilderWizardEventHandler NavigateNext;
        public event QueryBuilderWizardEventHandler NavigateBack;
        public event QueryBuilderWizardEventHandler NavigateFinish;
        public event QueryBuilderWizardEventHandler NavigateDataSourceBrowser;
        #endregion

        #region "Properties"
        public bool NextButtonIsEnabled 
        { 
            get
            {
                return this.NextButton.IsEnabled;
            }
            set
            {
                this.NextButton.IsEnabled = value;
            }
        }

        /// <summary>
        /// Returns null when nothing is bound or the bound source is not a DataSources instance.
        /// </summary>
        public DataSources DataSourceCollectionItemsSource 
        { 
            get
            {
                return this.DatasourceCombobox.ItemsSource as DataSources; 
            }
            set
            {
                this.DatasourceCombobox.ItemsSource = value; 
            }
        }
        public int DataSourceCollectionSelectedIndex 
        { 
            get
            {
                return this.DatasourceCombobox.SelectedIndex; 
            }
            set
            {
                // An index at or beyond Items.Count is ignored and the current selection stays.
                // For example, with 3 items, 3 does nothing while 2 selects the last item.
                // Negative values pass the check and go straight to the combo box, where -1 clears
                // the selection.
                if (this.DatasourceCombobox.Items.Count > value)
                {
                    this.DatasourceCombobox.SelectedIndex = value;
                }
            }
        }

        public DataSource DataSourceCollectionSelectedItem 
        { 
            get
            {
                return this.DatasourceCombobox.SelectedItem as DataSource; 
            }
            set
            {
                this.DatasourceCombobox.SelectedItem = value; 
            }
        }
        #endregion

        #region "Eventhandlers"
        private void InitializeComponentStepTwo()
        {
            // Each DataSource in the drop-down is drawn with the shared template.
            this.DatasourceCombobox.ItemTemplate = DataTemplates.DataSourceItemTemplate;

            // Lets the Escape key click Cancel. No Click handler is attached to it here.
            this.CancelButton.IsCancel = true;

            this.NextButton.Click += new RoutedEventHandler(NextButton_Click);
            this.BackButton.Click += new RoutedEventHandler(BackButton_Click);
            this.FinishButton.Click += new RoutedEventHandler(FinishButton_Click);
            this.BrowseButton.Click += new RoutedEventHandler(BrowseButton_Click);
        }

        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            // The pane opens no browser itself; the event's listener decides what happens.
            if (this.NavigateDataSourceBrowser != null)
            {
                this.NavigateDataSourceBrowser(this);
            }
        }

        private void FinishButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.NavigateFinish != null)
            {
                this.NavigateFinish(this);
            }
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.NavigateBack != null)
            {
                this.NavigateBack(this);
            }
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.NavigateNext != null)
            {
                this.NavigateNext(this);
            }
        }
        #endregion




    }
}
