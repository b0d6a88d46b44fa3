using System;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Specialized;
using System.Collections.Generic;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Repository;

namespace TorriRa.UI.Controls
{
    /// <summary>
    /// Provides presentation logic for the BrowseControl in the main DataInsights ReportDesigner and Library applications.
    /// 
    /// The BrowseControlPresenter is created in the constructor of the BrowseControlWin winform hosting the WPF BrowseControl.
    /// </summary>
    public class BrowseControlPresenter
    {
        /// <summary>
        /// An empty filter type gives an untyped browser, which uses CreateBrowser and Workbook
        /// queries.
        /// </summary>
        public BrowseControlPresenter(IBrowseControl browseControl)
            : this(browseControl, string.Empty)
        {            
        }

        public BrowseControlPresenter(IBrowseControl browseControl, string filterType)
        {
            _browseControl = browseControl;
            _browseControl.OpenReport += delegate(Object sender, ExecutedRoutedEventArgs e)
            {
                this.OpenReport(e);
            };
            _browseControl.AddRepoRdlItemToReport += delegate(Object sender, ExecutedRoutedEventArgs e)
            {
                this.AddRepoRdlItemToReport(e);
            };
            _browseControl.RepoElementListStatusChange += delegate(Object sender, EventArgs e)
            {
                this.RepoElementListStatusChange();
            };

            _browseControl.SearchClicked += delegate(object sender, RoutedEventArgs e)
            {
                this.DoSearch();
            };

            // When the user selectes a new item in the combobox, 
            // the result set needs to be refreshed.
            _browseControl.ComboBoxSelectionChanged += delegate(object sender, SelectionChangedEventArgs e)
            {
                this.ComboBoxSelectionChange();
            };

            // Indicate what kind of browser we are creating... adds default value filtering on the object type
            _filterType = filterType;

            _myRepoID = SDK.GetInstance().Identifier;
            // Searching starts here, so the browser is ready before the control is first shown.
            // The current SDK identifier serves as both the user's own repository and the selected
            // one.
            SetRepository(SDK.GetInstance().Identifier, null);
            // This lets items be dragged from the result list.
            DragAndDropUtils.Instance.RegisterDragInitiator(_browseControl.RepoElementList, BrowseControlDragInitiatorImpl.Instance);
        }

        #region public methods
        public bool IsVisible
        {
            get { return _browseControl.IsVisible; }
        }

        public RepoElement SelectedRepoElement
        {
            get
            {
                return _browseControl.RepoElementList.SelectedItem as RepoElement;
            }
        }

        /// <summary>
        /// Only added items are forwarded. Other collection changes are ignored.
        /// </summary>
        private void AddRepoItem(Object sender, NotifyCollectionChangedEventArgs e)
        {
            this._browseControl.AddNewRepoItems(e.NewItems);
        }

        /// <summary>
        /// Used for adding an Open command via XAML to an item in the ListView
        /// </summary>
        /// <param name="e"></param>
        public void AddRepoRdlItemToReport(ExecutedRoutedEventArgs e)
        {
            AddReportItemToReport((RepoElement)e.Parameter);
        }

        /// <summary>
        /// Call this from Macros to Add/Replace the currently selected item to/in the active RdlDocument
        /// </summary>
        public void AddRepoRdlItemToReport()
        {
            AddReportItemToReport((RepoElement)_browseControl.RepoElementList.SelectedItem);
        }

        private void AddReportItemToReport(RepoElement repoElement)
        {
            // A null item, such as when nothing is selected, is ignored.
            if (repoElement != null)
            {
                UIEngine.ActiveEngine.AddRepoRdlItemToReport(repoElement.SemanticElement);
            }
        }

        /// <summary>
        /// Java Script so I don't have to do the translation
        /// </summary>
        /// <param name="searchString"></param>
        public void DoSearch(string searchString)
        {
            // A null search string is stored as an empty string.
            _browseControl.SearchString = searchString == null ? "" : searchString;
            DoSearch();
        }

        public void DoSearch()
        {
            // Nothing happens until InitializeBrowser has created the engine. SetRepository skips
            // that step when showing or hiding the target option changes the search type.
            if (_browseEngine != null)
            {
                if (_results != null)
                {
                    // Stop the running query before changing the root node it was built from.
                    // FillResultset cancels again, so calling it on its own is also covered.
                    _results.Cancel();
                }
                _rootNode.SearchString = _browseControl.SearchString;

                // Clear Any Previous Value Settings for the Library Filter
                _libraryFilterNode.Values.Clear();

                // Only filter the results when not doing a global search, otherwise use the existing settings.
                if (_browseControl.SearchType != QueryType.Federated)
                {
                    // After the Clear above, a Global search leaves the library filter node with
                    // no values, so it adds no restriction.
                    _libraryFilterNode.Values["1"] = true;  // Only show reports when the user is doing a library search
                }

                try
                {
                    // A repository error and a lost connection each log and show their own
                    // message. Any other exception is only logged, so the user sees the list just
                    // stay empty.
                    FillResultset();
                }
                catch (Repository.RepositoryException aException)
                {
                    LOGGER.Error("RepositoryException caught in DoSearch - cannot connect to database", aException);
                    MessageBoxTools.ShowOKMessage(Common.CommonResources.GetString("UIControl.Error.BrowseControlPresenter.NoConnectionSearchRepo"), MessageBoxTools.MessageBoxType.Error);
                }
                catch (CommunicationException aException)
                {
                    LOGGER.Warn("CommunicationException caught in DoSearch - user went offline", aException);
                    MessageBoxTools.ShowOKMessage(Common.CommonResources.GetString("UIControl.Error.BrowseControlPresenter.LostConnectionSearchRepo"), MessageBoxTools.MessageBoxType.Warning);
                }
                catch (Exception aException)
                {
                    LOGGER.Error("Exception caught in DoSearch", aException);
                }
            }
        }
        #endregion

        #region private methods

        private void ComboBoxSelectionChange()
        {
            // This only rebuilds the browser. The list is refreshed by the next search.
            InitializeBrowser();
        }

        void FillResultset()
        {
            if (_results != null)
            {
                _results.Cancel();
            }
            Guid filterRepoID;
            if (_browseControl.SearchType == QueryType.Local)
            {
                filterRepoID = this._myRepoID;
            }
            else
            {
                filterRepoID = this._repoID;
            }
            if (_browseControl.RepoList != null)
            {
                // Empty the list first so the AddRepoItem callbacks of the new query fill a clean
                // list.
                _browseControl.RepoList.Clear();
            }
            // If we are creating a type filtered browser, then set the type filter for the 'All Items' branch
            if (_filterType != string.Empty)
            {
                // Set on the root node at every fill. The filter type is fixed when the presenter
                // is built, so the value is never removed.
                _rootNode.Values[_filterType.ToString()] = true;
            }

            if (_browseControl.SearchType == QueryType.Federated)
            {
                // Global queries get no repository list. Untyped queries are Workbook queries
                // limited to one repository. Typed queries always run as User queries with no
                // list, whatever search type is chosen. Each batch of results reaches AddRepoItem
                // as it arrives.
                _results = _browseEngine.Query(_rootNode, QueryType.Federated, null, true, new NotifyCollectionChangedEventHandler(AddRepoItem));
            }
            else if (_filterType == string.Empty)
            {
                List<Guid> guidList = new List<Guid>();
                guidList.Add(filterRepoID);
                _results = _browseEngine.Query(_rootNode, QueryType.Target, guidList, true, new NotifyCollectionChangedEventHandler(AddRepoItem));
            }
            else
            {
                // Skip the workbook filter for type filtered browses.
                _results = _browseEngine.Query(_rootNode, QueryType.Local, null, true, new NotifyCollectionChangedEventHandler(AddRepoItem));
            }
        }

        private void OnPublishRepoItemClick(Object sender, RoutedEventArgs e)
        {
            // walk up the visual tree to find the context menu and get the button
            ContextMenu contextMenu = (sender as MenuItem).Parent as ContextMenu;
            if (contextMenu != null)
            {
                ContentControl listItem = contextMenu.PlacementTarget as ContentControl;
                if (listItem != null)
                {
                    RepoElement repoElement = listItem.Content as RepoElement;
                    if ( repoElement != null)
                    {
                        repoElement.PublishRepoItem();
                        if ( IsVisible )
                        {
                            // Publishing resets the browser to the user's own repository with no
                            // target library. This happens only while the control is visible.
                            SetRepository(SDK.GetInstance().Identifier, null);//Refresh the browse control list
                        }
                    }
                }
            }
        }

        private void OnRepoElementContextMenuOpen(object sender, RoutedEventArgs e)
        {
            // Enabled states are worked out on each opening, because the publish state and whether
            // a report is loaded can change after the menu was built.
            ContextMenu contextMenu = sender as ContextMenu;
            if (contextMenu != null)
            {
                ContentControl listItem = contextMenu.PlacementTarget as ContentControl;
                if (listItem != null)
                {
                    RepoElement repoElement = listItem.Content as RepoElement;
                    if (repoElement != null)
                    {
                        foreach (MenuItem menuItem in contextMenu.Items)
                        {
                            // Items are matched by Name. Open has no Name, so neither branch
                            // touches it.
                            if (menuItem.Name.Equals(MENU_PUBLISH_STATE))//Enable/Disable publish repo item context menu
                            {
                                if (repoElement.PublishState == RepositoryObjectState.Published)//The repo item is published, so no need to be able to publish again
                                {
                                    menuItem.IsEnabled = false;
                                }
                                else
                                {
                                    menuItem.IsEnabled = true;//Not yet published, so publishing the RepoEelement is still an option
                                }
                            }
                            else if (menuItem.Name.Equals(MENU_ADD_TO_REPORT))
                            {
                                // With no active engine there is no report to add to, so the item
                                // is disabled.
                                if (UIEngine.ActiveEngine != null && UIEngine.ActiveEngine.IsReportLoaded())
                                {
                                    menuItem.IsEnabled = true;
                                }
                                else
                                {
                                    menuItem.IsEnabled = false;
                                }
                            }
                        }
                    }
                }
            }
        }

        public void OpenReport(ExecutedRoutedEventArgs e)
        {
            OpenRepoElementReport((RepoElement)e.Parameter);
        }

        public void OpenReport()
        {
            // When nothing is selected, nothing is opened.
            if (_browseControl.RepoElementList.SelectedIndex >= 0)
            {
                OpenRepoElementReport((RepoElement)_browseControl.RepoElementList.SelectedItem);
            }
        }

        private void OpenRepoElementReport(RepoElement repoElement)
        {
            if (repoElement != null)
            {
                // Published items always open read-only.
                bool readOnly = repoElement.PublishState == RepositoryObjectState.Published ? true : false;
                String xmlData = repoElement.RepositoryObject.XmlData;
                // With no active engine the report opens in a new window. Otherwise it replaces
                // the report in the active engine.
                if (UIEngine.ActiveEngine == null)
                {
                    UIEngine.OpenReportInNewWindow(xmlData, readOnly, repoElement.RepositoryObject.Guid.ToString());
                }
                else
                {
                    UIEngine.ActiveEngine.OpenReportRDLText(xmlData, readOnly, repoElement.RepositoryObject.Guid.ToString());
                }
            }
        }

        public void SetRepository(Guid repoID, String targetLibraryName)
        {
            _repoID = repoID;
            _libraryName = targetLibraryName;

            QueryType currentSearchType = _browseControl.SearchType;
            // A null name means the main repository, so the target option is hidden. A non-null
            // name is shown with " Library" added.
            if (targetLibraryName == null)
            {
                // When we are selecting the main repository, don't need this option and then we hide it and if it was already selected, switch up one level
                _browseControl.ShowHideComboBoxItemQueryTypeTarget(false); 
            }
            else
            {
                _browseControl.TargetLibraryName = targetLibraryName  + " Library"; 
                _browseControl.ShowHideComboBoxItemQueryTypeTarget(true);
            }
            // If the search type didn't change as a result of showing or hiding the target option
            if (currentSearchType == _browseControl.SearchType)
            {
                this.InitializeBrowser();
                this.DoSearch();
            }
        }

        private void InitializeBrowser()
        {
            // Each call replaces the engine, the root node and the filter node. The search string
            // and filter values are set again only by the next DoSearch.
            _browseEngine = SDK.GetBrowseEngine();

            Guid filterRepoID;

            // If the user is searching just for their items  or for all items, always pickup the user browse repo
            if (_browseControl.SearchType == QueryType.Local || _browseControl.SearchType == QueryType.Federated)
            {
                filterRepoID = this._myRepoID;
            }
            else
            {
                filterRepoID = this._repoID;
            }
            // If we are creating a type filtered browser, then set the type filter for the 'All Items' branch
            if (_filterType == string.Empty)
            {
                _rootNode = _browseEngine.CreateBrowser(filterRepoID);
            }
            else
            {
                _rootNode = _browseEngine.CreateTypeBrowser(filterRepoID);
            }

            // This filter node is joined to the root with And. DoSearch clears and refills its
            // values before every query.
            _libraryFilterNode = _browseEngine.CreateBrowseNode(filterRepoID, _rootNode, _browseEngine.BrowsableFields["InMyLibrary"], BrowseType.completeString, DBBrowseValues.None);
        }

        public void RepoElementListStatusChange()
        {
            if (_browseControl.RepoElementList.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                for (int i = 0; i < _browseControl.RepoElementList.Items.Count; i++)
                {
                    ListViewItem element = _browseControl.RepoElementList.ItemContainerGenerator.ContainerFromIndex(i) as ListViewItem;
                    RepoElement repoElement = _browseControl.RepoElementList.Items[i] as RepoElement;

                    // Each container gets its menu only once. Items whose containers are not
                    // generated yet get theirs on a later status change.
                    if (element != null && repoElement != null && element.ContextMenu == null)
                    {
                        element.ContextMenu = CreateRepoElementContextMenu(repoElement);
                    }
                }
            }
        }

        private ContextMenu CreateRepoElementContextMenu(RepoElement item)
        {
            ContextMenu contextMenu = new ContextMenu();
            // Add to Report is offered only for report items and report data items. Open is
            // offered only when the first Type value displays "RDL.Report", so every item needs a
            // Type property with at least one value. Share is always offered.
            if (UIEngine.IsReportItem(item.RepositoryObject.Type) || UIEngine.IsReportDataItem(item.RepositoryObject.Type))
            {
                // Add To Report
                MenuItem addToReport = new MenuItem();
                addToReport.Header = Common.CommonResources.GetString("UIControl.BrowseControl.Menu.AddToReport");
                // The Name is what OnRepoElementContextMenuOpen uses to find this item.
                addToReport.Name = MENU_ADD_TO_REPORT;
                addToReport.Command = _browseControl.AddRdlItemCommand;
                addToReport.CommandParameter = item;
                contextMenu.Items.Add(addToReport);
            }
            // Open Item 
            if (item.MetaDataProperties["Type"].Values[0].DisplayValue.Equals("RDL.Report"))
            {
                MenuItem openItem = new MenuItem();
                openItem.Header = Common.CommonResources.GetString("UIControl.BrowseControl.Menu.Open");//Open
                openItem.Command = _browseControl.OpenCommand;
                openItem.CommandParameter = item;
                contextMenu.Items.Add(openItem);
            }

            // Share Item
            MenuItem publishItem = new MenuItem();
            publishItem.Header = Common.CommonResources.GetString("UIControl.BrowseControl.Menu.ShareItem");//Share Item
            publishItem.Name = MENU_PUBLISH_STATE;
            publishItem.Click +=new RoutedEventHandler(OnPublishRepoItemClick);
            contextMenu.Items.Add(publishItem);

            // Set Event to enable disable the menu items at runtime
            contextMenu.Opened += new RoutedEventHandler(OnRepoElementContextMenuOpen);

            return contextMenu;
        }
        #endregion

        private IBrowseControl _browseControl;
        private IBrowseEngine _browseEngine;
        private IBrowseNode _rootNode;
        private IBrowseNode _libraryFilterNode;
        private IQueryResults _results;
        private Guid _repoID;
        private Guid _myRepoID;
        private String _libraryName;
        private String _filterType;
        private static readonly String MENU_ADD_TO_REPORT = "AddToReport";
        private static readonly String MENU_PUBLISH_STATE = "PublishState";

        private static Logging.ILogger LOGGER = SDK.GetLogger(typeof(BrowseControlPresenter));
    }
}
