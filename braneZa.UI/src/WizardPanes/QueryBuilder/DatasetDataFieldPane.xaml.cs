/*
 * Implements the wizard step in which columns are moved between a list of available fields and a
 * list of selected fields. The pane does not move any columns itself. Each button click,
 * qualifying double-click or selection change raises a matching QueryBuilderWizardEventHandler
 * event that carries only the pane. The listener then reads and writes the pane's state through
 * the properties, which pass straight through to the two list views and four buttons. After
 * changing the bound collections or their items, the listener can call the Invalidate methods to
 * make the lists redraw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TorriRa.UI.Appearance;
namespace TorriRa.UI.WizardPanes.QueryBuilder
{
    /// <summary>
    /// Interaction logic for DatasetDataFieldPane.xaml
    /// </summary>
    public partial class DatasetDataFieldPane : DockPanel, IQueryBuilderWizardStateChooseDataFieldView
    {
        #region "Constructors and Destructors"
        public DatasetDataFieldPane()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because it uses the named buttons and lists that
            // the XAML loading creates.
            InitializeComponentStepTwo();
        }
        #endregion

        #region "Events"
        /// <summary>
        /// None of these events carries selection data, so a handler has to read the pane's
        /// properties to find out what was chosen.
        /// </summary>
        public event QueryBuilderWizardEventHandler NavigateNext;
        public event QueryBuilderWizardEventHandler NavigateBack;
        public event QueryBuilderWizardEventHandler NavigateFinish;
        public event QueryBuilderWizardEventHandler AddDataFields;
        public event QueryBuilderWizardEventHandler RemoveDataFields;
        public event QueryBuilderWizardEventHandler ShowFilter;
        public event QueryBuilderWizardEventHandler SelectedFieldsSelectionChanged;
        public event QueryBuilderWizardEventHandler AvailableFieldsSelectionChanged;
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
        public bool AddDataFieldsIsEnabled
        {
            get
            {
                return this.AddButton.IsEnabled;
            }
            set
            {
                this.AddButton.IsEnabled = value;
            }
        }
        public bool RemoveDataFieldsIsEnabled
        {
            get
            {
                return this.RemoveButton.IsEnabled;
            }
            set
            {
                this.RemoveButton.IsEnabled = value;
            }
        }
        public bool ShowFilterIsEnabled
        {
            get
            {
                return this.FilterButton.IsEnabled;
            }
            set
            {
                this.FilterButton.IsEnabled = value;
            }
        }

        /// <summary>
        /// The getter casts with as, so it returns null when nothing is bound or the bound source
        /// is not an ICollection of QueryBuilderColumn.
        /// </summary>
        public ICollection<QueryBuilderColumn> AvailableFieldsItemsSource
        {
            get
            {
                return this.AvailableFieldsList.ItemsSource as ICollection<QueryBuilderColumn>;
            }
            set
            {
                this.AvailableFieldsList.ItemsSource = value;
            }
        }

        /// <summary>
        /// The available list uses Extended selection, so this can hold several columns for a
        /// single add.
        /// </summary>
        public IList AvailableFieldsSelectedItems
        {
            get
            {
                return this.AvailableFieldsList.SelectedItems;
            }
        }

        public int AvailableFieldsSelectedIndex
        {
            get
            {
                return this.AvailableFieldsList.SelectedIndex;
            }
            set
            {
                this.AvailableFieldsList.SelectedIndex = value;
            }
        }
        /// <summary>
        /// Returns null unless the bound source is an ObservableCollection of QueryBuilderColumn.
        /// </summary>
        public ObservableCollection<QueryBuilderColumn> SelectedFieldsItemsSource
        {
            get
            {
                return this.SelectedFieldsList.ItemsSource as ObservableCollection<QueryBuilderColumn>;
            }
            set
            {
                this.SelectedFieldsList.ItemsSource = value;
            }
        }

        /// <summary>
        /// The selected list uses Single selection, so this holds at most one item.
        /// </summary>
        public IList SelectedFieldsSelectedItems
        {
            get
            {
                return this.SelectedFieldsList.SelectedItems;
            }
        }
        public QueryBuilderColumn SelectedFieldsSelectedItem
        {
            get
            {
                return this.SelectedFieldsList.SelectedItem as QueryBuilderColumn;
            }
            set
            {
                this.SelectedFieldsList.SelectedItem = value;
            }
        }
        public int SelectedFieldsSelectedIndex
        {
            get
            {
                return this.SelectedFieldsList.SelectedIndex;
            }
            set
            {
                this.SelectedFieldsList.SelectedIndex = value;
            }
        }
        #endregion

        #region "Methods"
        /// <summary>
        /// Clearing ItemsSource and then restoring the same source makes the list regenerate every
        /// row. This shows changes the collection or its items did not announce, such as a changed
        /// filter state drawn by the cell template. The step then scrolls the current selection
        /// back into view.
        /// </summary>
        public void InvalidateAvailableFields()
        {
            IEnumerable oldValue;
            oldValue = this.AvailableFieldsList.ItemsSource;
            this.AvailableFieldsList.ItemsSource = null;
            this.AvailableFieldsList.ItemsSource = oldValue;
            this.AvailableFieldsList.ScrollIntoView(this.AvailableFieldsList.SelectedItem);
        }
        /// <summary>
        /// Rebinds the same way as InvalidateAvailableFields but does not scroll.
        /// </summary>
        public void InvalidateSelectedFields()
        {
            IEnumerable oldValue;
            oldValue = this.SelectedFieldsList.ItemsSource;
            this.SelectedFieldsList.ItemsSource = null;
            this.SelectedFieldsList.ItemsSource = oldValue;
        }
        #endregion

        #region "Eventhandlers"
        /// <summary>
        /// Adds the non-XAML setup: the Cancel key binding, the event wiring, the selection modes
        /// and the cell templates.
        /// </summary>
        private void InitializeComponentStepTwo()
        {
            // Lets the Escape key click Cancel. No Click handler is attached to it here.
            this.CancelButton.IsCancel = true;

            this.NextButton.Click += new RoutedEventHandler(NextButton_Click);
            this.BackButton.Click += new RoutedEventHandler(BackButton_Click);
            this.FinishButton.Click += new RoutedEventHandler(FinishButton_Click);
            this.AddButton.Click += new RoutedEventHandler(AddButton_Click);
            this.RemoveButton.Click += new RoutedEventHandler(RemoveButton_Click);
            this.FilterButton.Click += new RoutedEventHandler(FilterButton_Click);

            this.AvailableFieldsList.MouseDoubleClick += new MouseButtonEventHandler(AvailableFieldsList_MouseDoubleClick);
            this.AvailableFieldsList.SelectionChanged += new SelectionChangedEventHandler(AvailableFieldsList_SelectionChanged);

            this.SelectedFieldsList.MouseDoubleClick += new MouseButtonEventHandler(SelectedFieldsList_MouseDoubleClick);
            this.SelectedFieldsList.SelectionChanged += new SelectionChangedEventHandler(SelectedFieldsList_SelectionChanged);


            // Extended mode lets Shift and Ctrl select several available fields to add at once,
            // while the selected list is limited to one item at a time.
            this.AvailableFieldsList.SelectionMode = SelectionMode.Extended;
            this.SelectedFieldsList.SelectionMode = SelectionMode.Single;


            GridView gridView;
            // Requires that the XAML view of each list is a GridView with at least one column;
            // otherwise the next line fails.
            gridView = this.AvailableFieldsList.View as GridView;
            // The first column of both lists draws each QueryBuilderColumn with the same shared
            // filter template.
            gridView.Columns[0].CellTemplate = DataTemplates.QueryBuilderColumnFilterDataTemplate;


            gridView = this.SelectedFieldsList.View as GridView;
            gridView.Columns[0].CellTemplate = DataTemplates.QueryBuilderColumnFilterDataTemplate;
            
        }

        private void SelectedFieldsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Every relay in this region checks for null first, so an event with no subscriber is
            // silently dropped.
            if (this.SelectedFieldsSelectionChanged != null)
            {
                this.SelectedFieldsSelectionChanged(this);
            }
        }

        private void AvailableFieldsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.AvailableFieldsSelectionChanged != null)
            {
                this.AvailableFieldsSelectionChanged(this);
            }
        }
        private void FilterButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.ShowFilter != null)
            {
                this.ShowFilter(this);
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

        private void SelectedFieldsList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Acts only when the double-click starts on a TextBlock or Border, so double-clicks on
            // other element types do not remove a field.
            if (e.OriginalSource is TextBlock || e.OriginalSource is Border)
            {
                if (this.RemoveDataFields != null)
                {
                    this.RemoveDataFields(this);
                }
            }
        }

        /// <summary>
        /// Uses the same filter as the selected list, so a qualifying double-click works like
        /// pressing Add.
        /// </summary>
        private void AvailableFieldsList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is TextBlock || e.OriginalSource is Border)
            {
                if (this.AddDataFields != null)
                {
                    this.AddDataFields(this);
                }
            }
        }

        /// <summary>
        /// Raises the same event as a double-click on the selected list, so the listener handles
        /// both paths in the same way.
        /// </summary>
        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.RemoveDataFields != null)
            {
                this.RemoveDataFields(this);
            }
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.AddDataFields!= null)
            {
                this.AddDataFields(this);
            }
        }
        #endregion
    }
}
