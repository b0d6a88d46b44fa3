/*
 * Shows repository query results in a WPF list view that switches between a sortable detail grid
 * and two icon layouts, and filters them by category, owner and type. Incoming results are passed
 * to the UI thread and wrapped as RepoElement items in the ElementObjects resource. The default
 * collection view of the main grid's DataContext gets the LibraryBrowserFilter predicate. Header
 * clicks pick a direction from the last clicked header and direction, call Sort and swap arrow
 * templates. Choosing My Library, a contact or federated search updates SearchType and raises
 * BrowseTargetedLibrary, while search, open and add-item actions are raised as events.
 */
namespace TorriRa.UI.Controls
{
    using System.Windows.Input;

    using TorriRa.BusinessLayer.Repository;
    using TorriRa.Collaboration;
    using TorriRa.Common;
    using TorriRa.P2P;

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Threading;

    public partial class LibraryBrowserControl : UserControl, ILibraryBrowserControl
    {
        /// <summary>
        /// InitializeComponent must come first because every later step reads named elements or
        /// Resources, and CreateGridView must run before ViewMode is assigned because
        /// ChangeViewMode installs _gridView for Detail mode.
        /// </summary>
        public LibraryBrowserControl()
        {
            this.InitializeComponent();
            this.InitEvents();
            this.CreateGridView();
            this.InitCategoryFilterView();
            this.InitContactTreeView();
            this.ViewMode = Constants.ListViewMode.Detail;
        }

        public ICommand AddRdlItemCommand
        {
            get
            {
                return this.Resources["AddLibraryRdlItemToReportCommand"] as ICommand;
            }
        }

        /// <summary>
        /// Reads the Data of the CategoryFilterItems ObjectDataProvider resource on each call
        /// rather than caching it, so it reflects whatever the provider holds now.
        /// </summary>
        public FilterItems CategoryFilterItems
        {
            get
            {
                ObjectDataProvider odp = this.Resources["CategoryFilterItems"] as ObjectDataProvider;
                return odp.Data as FilterItems;
            }
        }

        public event ExecutedRoutedEventHandler AddLibraryRdlItemToReport;

        /// <summary>
        /// Raised with BrowseTargetedLibraryEventArgs for contact selections and with
        /// EventArgs.Empty for My Library or federated search, so handlers must check the argument
        /// type.
        /// </summary>
        public event EventHandler BrowseTargetedLibrary;

        /// <summary>
        /// Forwarded from status changes of the results list's ItemContainerGenerator, hooked up in
        /// InitEvents.
        /// </summary>
        public event EventHandler LibraryElementListStatusChange;

        public ICommand OpenCommand
        {
            get
            {
                return this.Resources["OpenReportCommand"] as ICommand;
            }
        }

        public event ExecutedRoutedEventHandler OpenReport;

        public FilterItems FilterTypeMenuItems
        {
            get
            {
                return this._typeFilterMenuItems;
            }
        }

        public MenuItem OwnerFilterMenu
        {
            get
            {
                return this._ownerMenuHeader;
            }
        }

        /// <summary>
        /// Write-only hooks that let outside code replace the remembered sort header; the header
        /// click handlers read these fields to decide whether the next click flips direction.
        /// </summary>
        public GridViewColumn LastGridViewHeaderClicked
        {
            set
            {
                this._lastGridViewHeaderClicked = value;
            }
        }

        public Button LastHeaderButtonClicked
        {
            set
            {
                this._lastHeaderButtonClicked = value;
            }
        }

        public ListView LibraryElementListView
        {
            get
            {
                return this._resultsListView;
            }
        }

        /// <summary>
        /// Backed by the Data of the ElementObjects ObjectDataProvider resource; AddRepoItemToList
        /// appends to it.
        /// </summary>
        public RepoElements LibraryElementObjects
        {
            get
            {
                ObjectDataProvider odp = this.Resources["ElementObjects"] as ObjectDataProvider;
                return odp.Data as RepoElements;
            }
        }

        public string SearchString
        {
            get
            {
                return this._searchStringTextBox.Text;
            }
            set
            {
                this._searchStringTextBox.Text = value;
            }
        }

        public QueryType SearchType
        {
            get
            {
                return this._queryMode;
            }
            set
            {
                this._queryMode = value;
                // Keeps the contact tree and the search-type combo box in step with the mode:
                // Local and Target use combo index 0 and Federated uses index 1, Local also
                // selects the My Library node and Federated clears every tree selection. The
                // inequality checks avoid assigning an unchanged index.
                switch (value)
                {
                    case QueryType.Local:
                        this.SelectMyLibraryContactListTreeViewItem();
                        if (this._searchTypeComboBox.SelectedIndex != 0)
                        {
                            this._searchTypeComboBox.SelectedIndex = 0;
                        }
                        break;
                    // Target leaves the tree alone because the selected contact is what set this
                    // mode in OnContactLibrariesChanged.
                    case QueryType.Target:
                        if (this._searchTypeComboBox.SelectedIndex != 0)
                        {
                            this._searchTypeComboBox.SelectedIndex = 0;
                        }
                        break;
                    case QueryType.Federated:
                        this.UnselectContactListTVSelection();
                        if (this._searchTypeComboBox.SelectedIndex != 1)
                        {
                            this._searchTypeComboBox.SelectedIndex = 1;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Setting the mode rebuilds the list view's presentation at once through ChangeViewMode.
        /// </summary>
        public Constants.ListViewMode ViewMode
        {
            get
            {
                return this._viewMode;
            }
            set
            {
                this._viewMode = value;
                this.ChangeViewMode();
            }
        }

        /// <summary>
        /// These explicit interface members forward straight to the inherited UIElement members.
        /// </summary>
        Visibility ILibraryBrowserControl.Visibility
        {
            get
            {
                return this.Visibility;
            }
            set
            {
                this.Visibility = value;
            }
        }

        event DependencyPropertyChangedEventHandler ILibraryBrowserControl.IsVisibleChanged
        {
            add
            {
                this.IsVisibleChanged += value;
            }
            remove
            {
                this.IsVisibleChanged -= value;
            }
        }

        /// <summary>
        /// Clears the arrow on the previous header button and its grid column, picks a direction,
        /// sorts, then shows the arrow on both the clicked button and the grid column whose header
        /// text equals the button's content.
        /// </summary>
        private void ButtonColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
        {
            Button headerClicked = e.OriginalSource as Button;
            if (headerClicked != null)
            {
                if (this._lastHeaderButtonClicked != null)
                {
                    this._lastHeaderButtonClicked.ContentTemplate = this.Resources["BlankHeaderTemplate"] as DataTemplate;

                    // reset arrow on GridViewColumn
                    if (this._lastGridViewHeaderClicked != null)
                    {
                        this._lastGridViewHeaderClicked.HeaderTemplate = this.Resources["BlankHeaderTemplate"] as DataTemplate;
                    }
                }
                
                ListSortDirection direction;
                string header = headerClicked.Content as string;
                // A different button starts Ascending only while a sort is active whose property
                // name does not contain this header text; otherwise the last direction flips.
                // Example: with no sort descriptions (count 0, as after an Owner sort clears them)
                // a first click flips the initial Ascending to Descending.
                if (headerClicked != this._lastHeaderButtonClicked && (this._resultsListView.Items.SortDescriptions.Count > 0 && !this._resultsListView.Items.SortDescriptions[0].PropertyName.Contains(header)))
                {
                        direction = ListSortDirection.Ascending;
                }
                else
                {
                    if (this._lastDirection == ListSortDirection.Ascending)
                    {
                        direction = ListSortDirection.Descending;
                    }
                    else
                    {
                        direction = ListSortDirection.Ascending;
                    }
                }

                // sort data
                this.Sort(this.ColumnHeaderToRepoElementProperty(header), direction);

                // set the arrow on the GridViewColumn
                GridViewColumn column = null;
                // Maps the header text back to its grid column using the same resource strings as
                // CreateGridView; with no match, column stays null and only the button gets an
                // arrow.
                if (header.Equals(CommonResources.GetString("UIControl.LibraryBrowserControl.ColumnHeader.Name")))
                {
                    column = this._nameColumn;
                }
                else if (header.Equals(CommonResources.GetString("UIControl.LibraryBrowserControl.ColumnHeader.Description")))
                {
                    column = this._descriptionColumn;
                }
                else if (header.Equals(CommonResources.GetString("UIControl.LibraryBrowserControl.ColumnHeader.Owner")))
                {
                    column = this._ownerColumn;
                }
                else if (header.Equals(CommonResources.GetString("UIControl.LibraryBrowserControl.ColumnHeader.Type")))
                {
                    column = this._typeColumn;
                }

                if (direction == ListSortDirection.Ascending)
                {
                    headerClicked.ContentTemplate = this.Resources["HeaderTemplateArrowUp"] as DataTemplate;
                    if (column != null)
                    {
                        column.HeaderTemplate = this.Resources["HeaderTemplateArrowUp"] as DataTemplate;
                    }
                }
                else
                {
                    headerClicked.ContentTemplate = this.Resources["HeaderTemplateArrowDown"] as DataTemplate;
                    if (column != null)
                    {
                        column.HeaderTemplate = this.Resources["HeaderTemplateArrowDown"] as DataTemplate;
                    }
                }

                // The next click's toggle reads these three values; marking the event handled
                // stops the click from routing further.
                this._lastHeaderButtonClicked = headerClicked;
                this._lastGridViewHeaderClicked = column;
                this._lastDirection = direction;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Takes the default view of the main grid's current DataContext and attaches the filter
        /// predicate; this must run before Sort or any filter handler, since they all use
        /// _elementObjectsCollectionView. The predicate reads the shared filter lists, so later
        /// edits take effect on Refresh without reassigning it.
        /// </summary>
        private void ChangeDisplayedItems(object sender, DependencyPropertyChangedEventArgs args)
        {
            this._elementObjectsCollectionView = (ListCollectionView)CollectionViewSource.GetDefaultView(this._mainGrid.DataContext);
            this._elementObjectsCollectionView.Filter = new Predicate<object>(this._libraryBrowserFilter.Contains);
        }

        /// <summary>
        /// Ignores sources that are not GridView column headers, as well as headers without a
        /// column.
        /// </summary>
        private void GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader headerClicked = e.OriginalSource as GridViewColumnHeader;

            if (headerClicked == null)
            {
                return;
            }
            
            GridViewColumn column = headerClicked.Column; 

            if (column != null)
            {
                // reset arrow on GridViewColumn
                if (this._lastGridViewHeaderClicked != null)
                {
                    this._lastGridViewHeaderClicked.HeaderTemplate = this.Resources["BlankHeaderTemplate"] as DataTemplate;
                }

                ListSortDirection direction;
                // A new column with no header template starts Ascending; the last column, or any
                // column still carrying a template, flips _lastDirection. Since the previous
                // column was just set to BlankHeaderTemplate, which is non-null, clicking it again
                // toggles. Example: Name sorted Ascending, clicked again, becomes Descending.
                if (column != this._lastGridViewHeaderClicked && column.HeaderTemplate == null)
                {
                    direction = ListSortDirection.Ascending;
                }
                else if (this._lastDirection == ListSortDirection.Ascending)
                {
                    direction = ListSortDirection.Descending;
                }
                else
                {
                    direction = ListSortDirection.Ascending;
                }

                // sort data
                StringBuilder sortBy = new StringBuilder(column.Header as string);
                this.Sort(this.ColumnHeaderToRepoElementProperty(sortBy.ToString()), direction);

                // set the arrow on the GridViewColumn
                if (direction == ListSortDirection.Ascending)
                {
                    column.HeaderTemplate = this.Resources["HeaderTemplateArrowUp"] as DataTemplate;
                }
                else
                {
                    column.HeaderTemplate = this.Resources["HeaderTemplateArrowDown"] as DataTemplate;
                }

                this._lastGridViewHeaderClicked = column;
                this._lastDirection = direction;
            }
        }

        /// <summary>
        /// Adds the checkbox's FilterItem name to the category list when checked, skipping
        /// duplicates, or removes it when unchecked, then refreshes immediately so the predicate
        /// reruns; owner and type filters defer their refresh instead.
        /// </summary>
        private void HandleCategoryFilterChange(object sender, RoutedEventArgs e)
        {
            CheckBox checkbox = sender as CheckBox;
            FilterItem fi = checkbox.DataContext as FilterItem;
            if (checkbox.IsChecked == true)
            {
                if (!this._libraryBrowserFilter._categoryFilterList.Contains(fi.Name))
                {
                    this._libraryBrowserFilter._categoryFilterList.Add(fi.Name);
                }
            }
            else
            {
                this._libraryBrowserFilter._categoryFilterList.Remove(fi.Name);
            }

            this._elementObjectsCollectionView.Refresh();           
        }

        /// <summary>
        /// The first tree node is selected once the control has loaded, because ContainerFromIndex
        /// yields null for items whose containers are not yet generated.
        /// </summary>
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            this.SelectMyLibraryContactListTreeViewItem();
            this._searchStringTextBox.Focus();
        }

        /// <summary>
        /// Adds the owner header text when checked and removes it when unchecked, but only marks
        /// the filter as changed; HandleReportItemFilterChange refreshes later, so several menu
        /// toggles cost one refresh.
        /// </summary>
        private void HandleOwnerFilterClick(object sender, RoutedEventArgs e)
        {
            if (!this._filterTypeHasChanged)
            {
                this._filterTypeHasChanged = true;
            }

            MenuItem menuItem = sender as MenuItem;
            string ownerInfo = menuItem.Header.ToString();
            if (menuItem.IsChecked)
            {
                if (!this._libraryBrowserFilter._ownerFilterList.Contains(ownerInfo))
                {
                    this._libraryBrowserFilter._ownerFilterList.Add(ownerInfo);
                }
            }
            else
            {
                this._libraryBrowserFilter._ownerFilterList.Remove(ownerInfo);
            }
        }

        /// <summary>
        /// Refreshes only when an owner or type toggle happened since the last refresh, then clears
        /// the flag.
        /// </summary>
        private void HandleReportItemFilterChange(object sender, RoutedEventArgs e)
        {
            if (this._filterTypeHasChanged)
            {
                this._elementObjectsCollectionView.Refresh();
                this._filterTypeHasChanged = false;
            }
        }

        /// <summary>
        /// Index 0 only falls back to Local from Federated, so a Target search set by a contact
        /// survives the setter putting the combo at 0. Index 1 switches to Federated and raises
        /// BrowseTargetedLibrary with empty args; reselecting it while already federated does
        /// nothing.
        /// </summary>
        private void HandleSearchTypeSelectionChanged(object sender, RoutedEventArgs e)
        {
            if (this._searchTypeComboBox.SelectedIndex == 0)
            {
                if (this.SearchType == QueryType.Federated)
                {
                    this.SearchType = QueryType.Local;                    
                }
            }
            else if (this._searchTypeComboBox.SelectedIndex == 1)
            {
                if (this.SearchType != QueryType.Federated)
                {
                    this.SearchType = QueryType.Federated;
                    if (this.BrowseTargetedLibrary != null)
                    {
                        this.BrowseTargetedLibrary(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Hidden rather than Collapsed keeps the metadata grid's layout space while nothing is
        /// selected (SelectedIndex is -1).
        /// </summary>
        private void HandleSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this._resultsListView.SelectedIndex >= 0)
            {
                if (this._metaDataPropertiesGrid.Visibility != Visibility.Visible)
                {
                    this._metaDataPropertiesGrid.Visibility = Visibility.Visible;
                }
            }
            else
            {
                if (this._metaDataPropertiesGrid.Visibility != Visibility.Hidden)
                {
                    this._metaDataPropertiesGrid.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Uses the menu item's Name, which AddReportItemToFilterMenu sets to
        /// BrowseEngineFilterValue, as the key matched against RepoElement.ElementType; the refresh
        /// is deferred just as for owner filters.
        /// </summary>
        private void HandleTypeFilterClick(object sender, RoutedEventArgs e)
        {
            if (!this._filterTypeHasChanged)
            {
                this._filterTypeHasChanged = true;
            }

            MenuItem menuItem = sender as MenuItem;
            string reportFilter = menuItem.Name.ToString();
            if (menuItem.IsChecked)
            {
                if (!this._libraryBrowserFilter._typeFilterList.Contains(reportFilter))
                {
                    this._libraryBrowserFilter._typeFilterList.Add(reportFilter);
                }
            }
            else
            {
                this._libraryBrowserFilter._typeFilterList.Remove(reportFilter);
            }
        }

        /// <summary>
        /// Identifies the clicked item by reference; ChangeViewMode then updates the check marks of
        /// all three items.
        /// </summary>
        private void HandleViewModeClick(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem != null)
            {
                if (menuItem == this._detailView)
                {
                    this.ViewMode = Constants.ListViewMode.Detail;
                }
                else if (menuItem == this._mediumIconView)
                {
                    this.ViewMode = Constants.ListViewMode.MediumIcon;
                }
                else if (menuItem == this._largeIconView)
                {
                    this.ViewMode = Constants.ListViewMode.LargeIcon;
                }
            }
        }

        protected virtual void OnAddLibraryRdlItemToReport(ExecutedRoutedEventArgs e)
        {
            if (this.AddLibraryRdlItemToReport != null)
            {
                this.AddLibraryRdlItemToReport(this, e);
            }
        }

        /// <summary>
        /// An online contact switches to Target and passes its MessageOwner id, an offline contact
        /// raises the event with Guid.Empty without changing SearchType, and the My Library string
        /// switches to Local with empty args. Any other selected item, or none, raises nothing.
        /// </summary>
        protected virtual void OnContactLibrariesChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            PeerFriendInfo pfi = this._contactLibraries.SelectedItem as PeerFriendInfo;
            if (pfi != null && pfi.Online)
            {
                this.SearchType = QueryType.Target;
                if (this.BrowseTargetedLibrary != null)
                {
                    this.BrowseTargetedLibrary(this, new BrowseTargetedLibraryEventArgs(pfi.ContactInfo.MessageOwner));
                }
            }
            else if (pfi != null && !pfi.Online)
            {
                if (this.BrowseTargetedLibrary != null)
                {
                    this.BrowseTargetedLibrary(this, new BrowseTargetedLibraryEventArgs(Guid.Empty));
                }
            }
            else if (this._contactLibraries.SelectedItem is string)
            {
                this.SearchType = QueryType.Local;
                if (this.BrowseTargetedLibrary != null)
                {
                    this.BrowseTargetedLibrary(this, EventArgs.Empty);
                }
            }
        }

        protected virtual void OnOpenReport(ExecutedRoutedEventArgs e)
        {
            if (this.OpenReport != null)
            {
                this.OpenReport(this, e);
            }
        }

        protected virtual void OnLibraryElementStatusChange(EventArgs e)
        {
            if (this.LibraryElementListStatusChange != null)
            {
                this.LibraryElementListStatusChange(this, e);
            }
        }

        /// <summary>
        /// Raised by the search button and by pressing Return in the search box.
        /// </summary>
        public event RoutedEventHandler SearchClicked;

        protected virtual void OnSearchClick(RoutedEventArgs e)
        {
            if (this.SearchClicked != null)
            {
                this.SearchClicked(this, e);
            }
        }

        /// <summary>
        /// Selecting all text on focus lets typing replace the previous query.
        /// </summary>
        private void _searchStringTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            this._searchStringTextBox.SelectAll();
        }

        private void _searchStringTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (Key.Return == e.Key)
            {
                this.OnSearchClick(e);
            }
        }

        /// <summary>
        /// Creates a checkable menu item keyed by BrowseEngineFilterValue and labelled with the
        /// filter's Name; its check state is two-way bound to FilterItem.IsFiltered so changes on
        /// either side stay in step. The FilterItem is also kept in _typeFilterMenuItems for
        /// FilterTypeMenuItems.
        /// </summary>
        public void AddReportItemToFilterMenu(FilterItem reportFilteredItem)
        {
            MenuItem mi = new MenuItem();
            mi.Name = reportFilteredItem.BrowseEngineFilterValue;
            mi.Header = reportFilteredItem.Name;
            mi.IsCheckable = true;
            mi.Click += new RoutedEventHandler(this.HandleTypeFilterClick);
            Binding b = new Binding("IsFiltered");
            b.Source = reportFilteredItem;
            b.Mode = BindingMode.TwoWay;
            mi.SetBinding(MenuItem.IsCheckedProperty, b);
            this._typeFilterMenuItems.Add(reportFilteredItem);
            this._typeMenuHeader.Items.Add(mi);
        }

        /// <summary>
        /// Dispatcher.Invoke runs AddRepoItemToList synchronously on the control's thread, so
        /// callers on other threads block until the items are added and the bound collection is
        /// only changed on that thread.
        /// </summary>
        public void AddNewRepoItems(IList list, bool allowDrag)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new RepoElementListDelegate(this.AddRepoItemToList), list, allowDrag);
        }

        /// <summary>
        /// Each result becomes a RepoElement carrying the drag flag and the ViewMode current at the
        /// time it is added.
        /// </summary>
        private void AddRepoItemToList(IList list, bool allowDrag)
        {
            foreach (IQueryResult repo in list)
            {
                this.LibraryElementObjects.Add(new RepoElement(repo, allowDrag, this.ViewMode));
            }
        }

        /// <summary>
        /// Detail installs the GridView and its item container style and clears the icon settings;
        /// both icon modes drop the View, apply IconListViewStyle and pick the medium or large item
        /// template. Every branch sets all three menu checks, leaving exactly one checked.
        /// </summary>
        private void ChangeViewMode()
        {
            switch (this._viewMode)
            {
                case Constants.ListViewMode.Detail:
                    this.LibraryElementListView.View = this._gridView;
                    this.LibraryElementListView.Style = null;
                    this.LibraryElementListView.ItemTemplate = null;
                    this.LibraryElementListView.ItemContainerStyle = this.Resources["GridViewListViewItemStyle"] as Style; ;
                    this._detailView.IsChecked = true;
                    this._mediumIconView.IsChecked = false;
                    this._largeIconView.IsChecked = false;
                    break;
                case Constants.ListViewMode.MediumIcon:
                    this.LibraryElementListView.View = null;
                    this.LibraryElementListView.Style = this.Resources["IconListViewStyle"] as Style;
                    this.LibraryElementListView.ItemTemplate = this.Resources["MediumIconTemplate"] as DataTemplate;
                    this.LibraryElementListView.ItemContainerStyle = null;
                    this._detailView.IsChecked = false;
                    this._mediumIconView.IsChecked = true;
                    this._largeIconView.IsChecked = false;
                    break;
                case Constants.ListViewMode.LargeIcon:
                    this.LibraryElementListView.View = null;
                    this.LibraryElementListView.Style = this.Resources["IconListViewStyle"] as Style;
                    this.LibraryElementListView.ItemTemplate = this.Resources["LargeIconTemplate"] as DataTemplate;
                    this.LibraryElementListView.ItemContainerStyle = null;
                    this._detailView.IsChecked = false;
                    this._mediumIconView.IsChecked = false;
                    this._largeIconView.IsChecked = true;
                    break;
            }
        }

        /// <summary>
        /// Columns appear as Name, Type, Description, Owner with fixed widths and no reordering.
        /// The header strings are the ones the click handlers and ColumnHeaderToRepoElementProperty
        /// compare against, so a header change here must be matched there.
        /// </summary>
        private void CreateGridView()
        {
            this._gridView = new GridView();
            this._gridView.AllowsColumnReorder = false;

            this._nameColumn = new GridViewColumn();
            this._nameColumn.Header = CommonResources.GetString("UIControl.LibraryBrowserControl.ColumnHeader.Name");
            this._nameColumn.CellTemplate = this.Resources["NameTemplate"] as DataTemplate;
            this._nameColumn.Width = 125D;
            this._gridView.Columns.Add(this._nameColumn);

            this._typeColumn = new GridViewColumn();
            this._typeColumn.Header = CommonResources.GetString("UIControl.LibraryBrowserControl.ColumnHeader.Type");
            this._typeColumn.DisplayMemberBinding = new Binding("ElementType");
            this._typeColumn.Width = 100D;
            this._gridView.Columns.Add(this._typeColumn);

            this._descriptionColumn = new GridViewColumn();
            this._descriptionColumn.Header = CommonResources.GetString("UIControl.LibraryBrowserControl.ColumnHeader.Description");
            this._descriptionColumn.DisplayMemberBinding = new Binding("Description");
            this._descriptionColumn.Width = 200D;
            this._gridView.Columns.Add(this._descriptionColumn);

            this._ownerColumn = new GridViewColumn();
            this._ownerColumn.Header = CommonResources.GetString("UIControl.LibraryBrowserControl.ColumnHeader.Owner");
            this._ownerColumn.Width = 175D;
            // The owner cell combines three OwnerInfo values through the owner name converter, so
            // there is no single display property; Sort handles Owner with SortByOwner rather than
            // a SortDescription.
            MultiBinding ownerMultiBinding = new MultiBinding();
            ownerMultiBinding.Converter = ValueConverters.RepoElementOwnerNameConverter.Instance;
            ownerMultiBinding.Bindings.Add(new Binding("OwnerInfo.CommonName"));
            ownerMultiBinding.Bindings.Add(new Binding("OwnerInfo.Description"));
            ownerMultiBinding.Bindings.Add(new Binding("OwnerInfo.ContactInfo"));
            this._ownerColumn.DisplayMemberBinding = ownerMultiBinding;
            this._gridView.Columns.Add(this._ownerColumn);
        }

        /// <summary>
        /// Items is the list's sorted view, so the right-click handler's index lookups follow this
        /// descending order.
        /// </summary>
        private void InitCategoryFilterView()
        {
            SortDescription sd = new SortDescription("Name", ListSortDirection.Descending);
            this._categoryFilterListView.Items.SortDescriptions.Add(sd);
        }

        /// <summary>
        /// The My Library string must stay at index 0: SelectMyLibraryContactListTreeViewItem
        /// selects the container at index 0, and OnContactLibrariesChanged recognises it by its
        /// being a string.
        /// </summary>
        private void InitContactTreeView()
        {
            ObservableCollection<Object> items = new ObservableCollection<Object>();
            items.Add(CommonResources.GetString("UIControl.LibraryBrowserControl.MyLibrary"));
            items.Add(PeerFriends.GetInstance());
            this._contactLibraries.ItemsSource = items;
        }

        private void InitEvents()
        {
            this._contactLibraries.SelectedItemChanged += (sender, e) => 
                {
                    this.OnContactLibrariesChanged(sender, e);
                };

            this._doSearchButton.Click += (sender, e) => 
                {
                    this.OnSearchClick(e);
                };

            this._searchStringTextBox.GotFocus += new RoutedEventHandler(this._searchStringTextBox_GotFocus);

            this._searchStringTextBox.KeyDown += new KeyEventHandler(this._searchStringTextBox_KeyDown);

            // adding commands for custom events
            this.CommandBindings.Add(new CommandBinding(this.Resources["OpenReportCommand"] as ICommand));
            this.CommandBindings.Add(new CommandBinding(this.Resources["AddLibraryRdlItemToReportCommand"] as ICommand));
            // Indexes 0 and 1 rely on these being the first two entries in CommandBindings, added
            // in this order; a binding added earlier would shift them.
            this.CommandBindings[0].Executed += (sender, e) =>
                {
                    this.OnOpenReport(e);
                };

            this.CommandBindings[1].Executed += (sender, e) =>
                {
                    this.OnAddLibraryRdlItemToReport(e);
                };

            // we can use one event for ListView.ItemContainerGenerator.StatusChanged not
            // both ContainersGenerated, GeneratingContainers

            this._resultsListView.ItemContainerGenerator.StatusChanged += (sender, e) =>
                {
                    this.OnLibraryElementStatusChange(e);
                };

            // Handled in preview so the row under the pointer becomes selected on right-click.
            this._categoryFilterListView.PreviewMouseRightButtonDown += new MouseButtonEventHandler(this._categoryFilterListView_PreviewMouseRightButtonDown);
        }

        /// <summary>
        /// Does nothing while the first container is not yet generated.
        /// </summary>
        private void SelectMyLibraryContactListTreeViewItem()
        {
            TreeViewItem myLibraryItem = this._contactLibraries.ItemContainerGenerator.ContainerFromIndex(0) as TreeViewItem;
            if (myLibraryItem != null)
            {
                myLibraryItem.IsSelected = true;
            }
        }

        /// <summary>
        /// Owner puts the SortByOwner comparer on the collection view and clears the list's
        /// SortDescriptions; any other property clears CustomSort, installs a single
        /// SortDescription and refreshes. Clearing the other mechanism each time leaves only one
        /// ordering in force.
        /// </summary>
        private void Sort(string sortBy, ListSortDirection direction)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(sortBy);
            if (sortBy.Equals("Owner"))
            {
                this._resultsListView.Items.SortDescriptions.Clear();
                this._elementObjectsCollectionView.CustomSort = new SortByOwner(direction);
            }
            else
            {
                this._elementObjectsCollectionView.CustomSort = null;
                SortDescription sd = new SortDescription(sb.ToString(), direction);
                this._resultsListView.Items.SortDescriptions.Clear();
                this._resultsListView.Items.SortDescriptions.Add(sd);
                this._resultsListView.Items.Refresh();
            }
        }

        /// <summary>
        /// Walks the tree recursively, clearing IsSelected on each generated container; items
        /// without a generated container, and everything below them, are skipped.
        /// </summary>
        private static void DeselectAllNodes(ItemsControl control)
        {
            foreach (object i in control.Items)
            {
                TreeViewItem tvi = control.ItemContainerGenerator.ContainerFromItem(i) as TreeViewItem;
                if (tvi != null)
                {
                    if (tvi.IsSelected)
                    {
                        tvi.IsSelected = false;
                    }

                    if (tvi.HasItems)
                    {
                        DeselectAllNodes(tvi);
                    }
                }
            }
        }

        private void UnselectContactListTVSelection()
        {
            DeselectAllNodes(this._contactLibraries);
        }

        /// <summary>
        /// Estimates the row under the pointer by dividing its Y offset by the first row's height,
        /// which assumes equal row heights starting at the top. Example: Y = 45 with 20-pixel rows
        /// gives index 2; the bounds check drops positions past the last item.
        /// </summary>
        private void _categoryFilterListView_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point position = e.GetPosition(this._categoryFilterListView);
            ListViewItem item = this._categoryFilterListView.ItemContainerGenerator.ContainerFromIndex(0) as ListViewItem;
            if (item != null)
            {
                int index = (int)(position.Y / item.ActualHeight);
                if (index > -1 && index < this._categoryFilterListView.Items.Count)
                {
                    this._categoryFilterListView.SelectedItem = this._categoryFilterListView.Items[index];
                }
            }
        }

        /// <summary>
        /// Turns displayed header text into the name Sort uses: RepoElement property names, or
        /// "Owner", which Sort checks to switch to SortByOwner. Unknown text yields string.Empty.
        /// </summary>
        private string ColumnHeaderToRepoElementProperty(string headerTitle)
        {
            if (headerTitle.Equals(CommonResources.GetString("UIControl.LibraryBrowserControl.ColumnHeader.Name")))
            {
                return "ElementName";
            }
            else if (headerTitle.Equals(CommonResources.GetString("UIControl.LibraryBrowserControl.ColumnHeader.Description")))
            {
                return "Description";
            }
            else if (headerTitle.Equals(CommonResources.GetString("UIControl.LibraryBrowserControl.ColumnHeader.Owner")))
            {
                return "Owner";
            }
            else if (headerTitle.Equals(CommonResources.GetString("UIControl.LibraryBrowserControl.ColumnHeader.Type")))
            {
                return "ElementType";
            }

            return string.Empty;
        }

        private FilterItems _typeFilterMenuItems = new FilterItems();

        private LibraryBrowserFilter _libraryBrowserFilter = new LibraryBrowserFilter();

        /// <summary>
        /// Set by owner and type menu clicks and cleared by HandleReportItemFilterChange after its
        /// refresh.
        /// </summary>
        private bool _filterTypeHasChanged;

        private Constants.ListViewMode _viewMode;

        private QueryType _queryMode;

        #region BrowseFilter

        /// <summary>
        /// Shared filter state: the handlers edit the three lists directly, and Contains reads them
        /// each time the view refreshes.
        /// </summary>
        private class LibraryBrowserFilter
        {
            public List<string> _categoryFilterList = new List<string>();
            public List<string> _ownerFilterList = new List<string>();
            public List<string> _typeFilterList = new List<string>();

            public LibraryBrowserFilter()
            {
            }

            /// <summary>
            /// An empty list places no restriction. A non-empty category list passes an element if
            /// any of its category display values is listed, owner and type need an exact string
            /// match, and all three must pass. Example: categories {A} and types {T} show an
            /// element with categories B, A and type T, but not one of type U.
            /// </summary>
            public bool Contains(object de)
            {
                RepoElement repo = de as RepoElement;
                bool catFilterBool = true, ownerFilterBool = true, typeFilterBool = true;
                if (this._categoryFilterList.Count > 0)
                {
                    catFilterBool = false;
                    foreach (IMetaDataValue metaValue in repo.MetaDataProperties.Categories.Values)
                    {
                        if (this._categoryFilterList.Contains(metaValue.DisplayValue))
                        {
                            catFilterBool = true;
                        }
                    }
                }

                if (this._ownerFilterList.Count > 0)
                {
                    ownerFilterBool = this._ownerFilterList.Contains(repo.RepositoryObject.OwnerRepository.ToString());
                }

                if (this._typeFilterList.Count > 0)
                {
                    typeFilterBool = this._typeFilterList.Contains(repo.ElementType);
                }

                return catFilterBool && ownerFilterBool && typeFilterBool;
            }
        }

        #endregion BrowseFilter

        #region SortingClasses

        /// <summary>
        /// Compares the ContactInfo text of each element's OwnerInfo; missing owner info stays
        /// null, which string.Compare orders before any string.
        /// </summary>
        private class SortByOwner : IComparer
        {
            private ListSortDirection _direction;

            public SortByOwner(ListSortDirection direction)
            {
                this._direction = direction;
            }

            public int Compare(object x, object y)
            {
                RepoElement re1 = x as RepoElement;
                RepoElement re2 = y as RepoElement;
                string ownerInfo1 = null;
                string ownerInfo2 = null;
                PeerFriendInfo pfInfo1 = re1.OwnerInfo;
                PeerFriendInfo pfInfo2 = re2.OwnerInfo;

                if (pfInfo1 != null)
                {
                    ownerInfo1 = pfInfo1.ContactInfo.ToString();
                }

                if (pfInfo2 != null)
                {
                    ownerInfo2 = pfInfo2.ContactInfo.ToString();
                }

                // Ascending passes the arguments swapped, and Descending or any other value uses
                // plain order. Example: for x = "b" and y = "a", Ascending returns Compare("a",
                // "b"), which is negative, placing b before a.
                switch (this._direction)
                {
                    case ListSortDirection.Ascending:
                        return string.Compare(ownerInfo2, ownerInfo1);
                    case ListSortDirection.Descending:
                    default:
                        return string.Compare(ownerInfo1, ownerInfo2);
                }
            }
        }

        #endregion SortingClasses
    }
}
