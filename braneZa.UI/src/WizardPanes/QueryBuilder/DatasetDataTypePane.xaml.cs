/*
 * Implements the query builder page where the user picks a data type, sees the available objects
 * of that type and moves them to a list of chosen tables. Every button, selection change and
 * qualifying double click is forwarded as an event that carries the pane itself. The wizard state
 * reads and sets the controls through the view properties.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TorriRa.UI.Appearance;

namespace TorriRa.UI.WizardPanes.QueryBuilder
{
    /// <summary>
    /// Interaction logic for DatasetDataTypePane.xaml
    /// </summary>
    public partial class DatasetDataTypePane : DockPanel, IQueryBuilderWizardStateChooseDataTypeView
    {
        #region "Constructors and Destructors"
        /// <summary>
        /// A wizard page with a data type chooser, the objects of that type and the objects picked
        /// so far. It only raises events; the wizard state decides what moves.
        /// </summary>
        public DatasetDataTypePane()
        {
            InitializeComponent();
            // The wiring needs the named controls that InitializeComponent creates, so this call
            // must come second.
            InitializeComponentStepTwo();
        }
        #endregion

        #region "Events"
        /// <summary>
        /// Each event is raised with the pane as its argument, and nothing happens while an event
        /// has no subscriber.
        /// </summary>
        public event QueryBuilderWizardEventHandler NavigateNext;
        public event QueryBuilderWizardEventHandler NavigateBack;
        public event QueryBuilderWizardEventHandler NavigateFinish;
        public event QueryBuilderWizardEventHandler DataTypeSelectionChanged;
        public event QueryBuilderWizardEventHandler AddDataTables;
        public event QueryBuilderWizardEventHandler RemoveDataTables;
        public event QueryBuilderWizardEventHandler SelectedTablesSelectionChanged;
        public event QueryBuilderWizardEventHandler AvailableTablesSelectionChanged;
        #endregion

        #region "Properties"
        public bool NextButtonIsEnabled
        {
            get { return this.NextButton.IsEnabled; }
            set { this.NextButton.IsEnabled = value; }
        }

        public bool AddDataTablesIsEnabled
        {
            get { return this.AddButton.IsEnabled; }
            set { this.AddButton.IsEnabled = value; }
        }

        public bool RemoveDataTablesIsEnabled
        {
            get { return this.RemoveButton.IsEnabled; }
            set { this.RemoveButton.IsEnabled = value; }
        }

        public ICollection<QueryDataType> DataTypeItemsSource
        {
            // The as cast makes this return null when the combo box is bound to a collection of
            // another type.
            get { return this.DataTypeCombobox.ItemsSource as ICollection<QueryDataType>; }
            set { this.DataTypeCombobox.ItemsSource = value; }
        }

        public QueryDataType DataTypeSelectedItem
        {
            get { return this.DataTypeCombobox.SelectedItem as QueryDataType; }
            set { this.DataTypeCombobox.SelectedItem = value; }
        }

        public int DataTypeSelectedIndex
        {
            get { return this.DataTypeCombobox.SelectedIndex; }
            set { this.DataTypeCombobox.SelectedIndex = value; }
        }

        /// <summary>
        /// The available list holds plain DataRow values; a source that is not an
        /// ICollection&lt;DataRow&gt; reads back as null.
        /// </summary>
        public ICollection<DataRow> AvailableTablesItemsSource
        {
            get { return this.AvailableTablesList.ItemsSource as ICollection<DataRow>; }
            set { this.AvailableTablesList.ItemsSource = value; }
        }

        public IList AvailableTablesSelectedItems
        {
            // This is the list box's live SelectedItems collection, not a copy, so it changes
            // whenever the selection or the bound items change.
            get { return this.AvailableTablesList.SelectedItems; }
        }

        public int AvailableTablesSelectedIndex
        {
            get { return this.AvailableTablesList.SelectedIndex; }
            set { this.AvailableTablesList.SelectedIndex = value; }
        }

        /// <summary>
        /// Because this is an ObservableCollection, adding or removing chosen tables updates the
        /// list without a rebind.
        /// </summary>
        public ObservableCollection<QueryBuilderTable> SelectedTablesItemsSource
        {
            get { return this.SelectedTablesList.ItemsSource as ObservableCollection<QueryBuilderTable>; }
            set { this.SelectedTablesList.ItemsSource = value; }
        }

        public IList SelectedTablesSelectedItems
        {
            get { return this.SelectedTablesList.SelectedItems; }
        }

        public int SelectedTablesSelectedIndex
        {
            get { return this.SelectedTablesList.SelectedIndex; }
            set { this.SelectedTablesList.SelectedIndex = value; }
        }
        #endregion

        #region "Methods"
        /// <summary>
        /// Rebinds the available list, which holds plain rows, and titles it after the data type.
        /// </summary>
        public void InvalidateAvailableTables(QueryDataType currentDataType)
        {
            // Assigning the same reference again would not count as a change. Going through null
            // forces the list to regenerate its items from rows that cannot signal edits
            // themselves.
            IEnumerable oldValue = this.AvailableTablesList.ItemsSource;
            this.AvailableTablesList.ItemsSource = null;
            this.AvailableTablesList.ItemsSource = oldValue;
            // The title comes from the data type's ToString. A null data type throws here, after
            // the list has already been rebound.
            this.AvailableTablesGroupBox.Header = currentDataType.ToString();
        }

        public void UnselectAllAvailableTables()
        {
            this.AvailableTablesList.UnselectAll();
        }

        public void UnselectAllSelectedTables()
        {
            this.SelectedTablesList.UnselectAll();
        }
        #endregion

        #region "Eventhandlers"
        private void InitializeComponentStepTwo()
        {
            // The item template decides how each data type is drawn in the combo box.
            this.DataTypeCombobox.ItemTemplate = DataTemplates.DatabaseQueryDataTypeTemplate;
            // IsCancel makes the Escape key press the Cancel button.
            this.CancelButton.IsCancel = true;

            // Each control event becomes the matching view event. The anonymous delegates ignore
            // the control's arguments and cannot be detached later.
            this.NextButton.Click += delegate { Raise(this.NavigateNext); };
            this.BackButton.Click += delegate { Raise(this.NavigateBack); };
            this.FinishButton.Click += delegate { Raise(this.NavigateFinish); };
            this.AddButton.Click += delegate { Raise(this.AddDataTables); };
            this.RemoveButton.Click += delegate { Raise(this.RemoveDataTables); };
            this.DataTypeCombobox.SelectionChanged += delegate { Raise(this.DataTypeSelectionChanged); };
            this.AvailableTablesList.SelectionChanged += delegate { Raise(this.AvailableTablesSelectionChanged); };
            this.SelectedTablesList.SelectionChanged += delegate { Raise(this.SelectedTablesSelectionChanged); };
            this.AvailableTablesList.MouseDoubleClick += delegate(object sender, MouseButtonEventArgs e)
            {
                // Only double clicks whose original source is a TextBlock or Border count; hits on
                // any other element of the list are ignored.
                if (e.OriginalSource is TextBlock || e.OriginalSource is Border)
                {
                    Raise(this.AddDataTables);
                }
            };
            this.SelectedTablesList.MouseDoubleClick += delegate(object sender, MouseButtonEventArgs e)
            {
                // Same check as for the available list, but a double click on a chosen table
                // requests its removal.
                if (e.OriginalSource is TextBlock || e.OriginalSource is Border)
                {
                    Raise(this.RemoveDataTables);
                }
            };
        }

        /// <summary>
        /// The handler arrives as a value, so the null check and the call see the same delegate
        /// even if a subscriber detaches in between.
        /// </summary>
        private void Raise(QueryBuilderWizardEventHandler handler)
        {
            if (handler != null)
            {
                handler(this);
            }
        }
        #endregion
    }
}
