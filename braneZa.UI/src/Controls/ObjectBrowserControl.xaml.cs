using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Data;
using System.Windows.Threading;

using TorriRa.BusinessLayer.Repository;
using TorriRa.UI.Controls.Primatives;

namespace TorriRa.UI.Controls
{
    /// <summary>
    /// Shows RepoElement items as medium icons. Results can arrive from a background search through
    /// AddNewRepoItems, and commands executed inside the control are raised again as OpenReport and
    /// AddLibraryRdlItemToReport.
    /// </summary>
    public class ObjectBrowserControl : ObjectBrowserControlBase, ILibraryBrowserControl
    {
        private ObjectDataProvider _resultListViewDataProvider = null;

        private FilterItems _categoryFilterMenuItems = null;
        private FilterItems _typeFilterMenuItems = null;

        private QueryType _queryType = QueryType.Local;
        private string _searchString = String.Empty;

        private RoutedCommand _openReportCommand = null;
        private RoutedCommand _addLibraryRdlItemToReportCommand = null;

        /// <summary>
        /// Matches the signature of AddRepoItemToList so Dispatcher.Invoke can pass both arguments
        /// through.
        /// </summary>
        private delegate void RepoElementListDelegate(IList list, bool allowDrag);

        /// <summary>
        /// Creates an ObjectBrowserControl that exposes a 'Special' button.  This is used to 
        /// support host applications that want to perform custom processing against
        /// the items that are in browser control.
        /// </summary>
        /// <param name="specialButtonCaption">Caption tht appears on the button.</param>
        /// <param name="specialButtonClickHandler">RoutedEventHandler for the Click event on the button.</param>
        /// <returns>An ObjectBrowserControl with the Special button visible and events from the button wired up.</returns>
        static public ObjectBrowserControl CreateObjectBrowserControlWithSpecialButton(string specialButtonCaption, 
            System.Windows.RoutedEventHandler specialButtonClickHandler)
        {
            ObjectBrowserControl specialObjectBrowserControl = new ObjectBrowserControl();
            // The button is Collapsed in the XAML, so only controls built by this factory show it.
            // The handler is attached before the control is handed back.
            specialObjectBrowserControl._specialButton.Click += specialButtonClickHandler;
            specialObjectBrowserControl._specialButton.Content = specialButtonCaption;
            specialObjectBrowserControl._specialButton.Visibility = Visibility.Visible;

            return specialObjectBrowserControl;
        }

        public ObjectBrowserControl() : base()
        {
            _resultListViewDataProvider = new ObjectDataProvider();
            _resultListViewDataProvider.ObjectType = typeof(RepoElements);
            // The provider creates the RepoElements instance from its parameterless constructor on
            // the calling thread. Data, and therefore LibraryElementObjects, stays null until
            // that creation finishes.
            _resultListViewDataProvider.IsAsynchronous = false;

            _categoryFilterMenuItems = new FilterItems();
            _typeFilterMenuItems = new FilterItems();

            // Bindings in the list view resolve against the provider, which supplies the created
            // RepoElements.
            LibraryElementListView.DataContext = _resultListViewDataProvider;
            // With no View, the ListView lays items out like a ListBox and uses ItemTemplate
            // instead of columns.
            LibraryElementListView.View = null;
            LibraryElementListView.ItemTemplate = (System.Windows.DataTemplate)this.Resources["IconTemplateForRepoElement"];

            InitEvents();
        }

        #region ILibraryBrowserControl Members

        /// <summary>
        /// Gets or sets the search string.
        /// </summary>
        /// <value>The search string.</value>
        public string SearchString
        {
            get { return _searchString; }
            set { _searchString = value; }
        }
                
        /// <summary>
        /// Gets the library element list view.
        /// </summary>
        /// <value>The library element list view.</value>
        public System.Windows.Controls.ListView LibraryElementListView
        {
            get { return this.ResultListView; }
        }

        /// <summary>
        /// Gets the library element objects.
        /// </summary>
        /// <value>The library element objects.</value>
        public RepoElements LibraryElementObjects
        {
            // Null until the provider has finished its creation.
            get { return (RepoElements)_resultListViewDataProvider.Data; }
        }

        /// <summary>
        /// Gets the category filter items.
        /// </summary>
        /// <value>The category filter items.</value>
        public FilterItems CategoryFilterItems
        {
            get { return _categoryFilterMenuItems; }
        }

        /// <summary>
        /// Gets the filter type menu items.
        /// </summary>
        /// <value>The filter type menu items.</value>
        public FilterItems FilterTypeMenuItems
        {
            get { return _typeFilterMenuItems; }
        }

        /// <summary>
        /// Gets the owner filter menu.
        /// </summary>
        /// <value>The owner filter menu.</value>
        public MenuItem OwnerFilterMenu
        {
            get { return new MenuItem(); }
        }

        /// <summary>
        /// Gets the open command.
        /// </summary>
        /// <value>The open command.</value>
        public ICommand OpenCommand
        {
            get { return _openReportCommand; }
        }

        /// <summary>
        /// Gets the add RDL item command.
        /// </summary>
        /// <value>The add RDL item command.</value>
        public ICommand AddRdlItemCommand
        {
            get { return _addLibraryRdlItemToReportCommand; }
        }

        /// <summary>
        /// Gets or sets the type of the search.
        /// </summary>
        /// <value>The type of the search.</value>
        public QueryType SearchType
        {
            get { return _queryType; }
            set { _queryType = value; }
        }

        /// <summary>
        /// Adds the report item to filter menu.
        /// </summary>
        /// <param name="reportFilteredItem">The report filtered item.</param>
        public void AddReportItemToFilterMenu(FilterItem reportFilteredItem)
        {
        }

        /// <summary>
        /// Called from the LibraryElementBrowser when the result list is returned
        /// by the backend repository.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <param name="allowDrag">if set to <c>true</c> [allow drag].</param>
        public void AddNewRepoItems(IList list, bool allowDrag)
        {
            // Invoke is synchronous, so a background caller waits until the items are added on the
            // UI thread that owns the control. A call made on the UI thread runs the method
            // directly.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new RepoElementListDelegate(AddRepoItemToList), list, allowDrag);
        }

        #endregion              
        
        private void InitEvents()
        {
            _openReportCommand = new RoutedCommand();
            _addLibraryRdlItemToReportCommand = new RoutedCommand();

            // The Executed handlers below find these bindings by index. Bindings 0 and 1 must stay
            // the first two added, in this order.
            base.CommandBindings.Add(new CommandBinding(_openReportCommand));
            base.CommandBindings.Add(new CommandBinding(_addLibraryRdlItemToReportCommand));

            // Runs when _openReportCommand is executed by an element inside this control. The
            // ExecutedRoutedEventArgs, with its parameter and original source, are passed on
            // unchanged.
            base.CommandBindings[0].Executed += delegate(object sender, ExecutedRoutedEventArgs e)
            { FireOpenReportEvent(e); };

            base.CommandBindings[1].Executed += delegate(object sender, ExecutedRoutedEventArgs e)
            { FireAddLibraryRdlItemToReportEvent(e); };

            //
            // This forwards the StatusChanged events thrown by the 
            // ItemContainer that is sitting in the main ListView
            // that contains all the repoItems
            //
            _resultsListView.ItemContainerGenerator.StatusChanged += delegate(object sender, EventArgs e)
            { FireLibraryElementStatusChangeEvent(e); };
        }

        /// <summary>
        /// Runs on the UI thread. An empty list adds nothing. Every element gets the same allowDrag
        /// value, and an element that is not an IQueryResult throws InvalidCastException from the
        /// foreach cast.
        /// </summary>
        private void AddRepoItemToList(IList list, bool allowDrag)
        {
            foreach (IQueryResult r in list)
            {
                LibraryElementObjects.Add(new RepoElement(r,
                                                allowDrag,
                                                Constants.ListViewMode.MediumIcon));
            }
        }

        #region ILibraryBrowserControl events

        /// <summary>
        /// Occurs when add library RDL item to report.
        /// </summary>
        public event ExecutedRoutedEventHandler AddLibraryRdlItemToReport;

        /// <summary>
        /// Occurs when browse targeted library.
        /// </summary>
        public event EventHandler BrowseTargetedLibrary;
        
        /// <summary>
        /// Occurs when filter menu item change.
        /// </summary>
        public event EventHandler FilterMenuItemChange;

        /// <summary>
        /// Occurs when library element list status change.
        /// </summary>
        public event EventHandler LibraryElementListStatusChange;

        /// <summary>
        /// Occurs when open report.
        /// </summary>
        public event ExecutedRoutedEventHandler OpenReport;

        /// <summary>
        /// Occurs when search clicked.
        /// </summary>
        public event System.Windows.RoutedEventHandler SearchClicked;

        #endregion

        #region Event Firing Methods

        private void FireOpenReportEvent(ExecutedRoutedEventArgs e)
        {
            // With no subscribers the event is dropped. Every Fire method passes this control as
            // sender.
            if (null != OpenReport)
                OpenReport(this, e);
        }

        private void FireAddLibraryRdlItemToReportEvent(ExecutedRoutedEventArgs e)
        {
            if (null != AddLibraryRdlItemToReport)
                AddLibraryRdlItemToReport(this, e);
        }

        private void FireLibraryElementStatusChangeEvent(EventArgs e)
        {
            if (null != LibraryElementListStatusChange)
                LibraryElementListStatusChange(this, e);
        }

        private void FireFilterMenuItemChangeEvent(EventArgs e)
        {
            if (null != FilterMenuItemChange)
                FilterMenuItemChange(this, e);
        }

        private void FireSearchClickedEvent(RoutedEventArgs e)
        {
            if (null != SearchClicked)
                SearchClicked(this, e);
        }

        private void FireBrowseTargetedLibraryEvent(RoutedEventArgs e)
        {
            if (null != BrowseTargetedLibrary)
                BrowseTargetedLibrary(this, e);
        }
        #endregion

        /// <summary>
        /// Explicit interface members forward to the inherited WPF members, so the interface
        /// exposes them without new state.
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
    }
}
