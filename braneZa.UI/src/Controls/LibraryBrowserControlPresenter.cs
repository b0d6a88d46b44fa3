using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ServiceModel;
using System.Windows.Input;
using Microsoft.Win32;
using TorriRa.BusinessLayer.Repository;
using TorriRa.Common;
using TorriRa.Logging;
using TorriRa.Repository;
using TorriRa.SemanticEngine;
using SDK = TorriRa.BusinessLayer.SDK;

namespace TorriRa.UI.Controls
{
	/// <summary>
	/// Class which presents browsing functionality.
	/// </summary>
	public class LibraryBrowserControlPresenter
	{
		#region CTOR & INIT
		
		/// <summary>
		/// Default CTOR
		/// </summary>
		/// <param name="libraryBrowserControl">Browser this presenter is attached to</param>
		public LibraryBrowserControlPresenter(ILibraryBrowserControl libraryBrowserControl) : this(libraryBrowserControl, string.Empty)
		{
		}

		private FilterItems _categoryFilterItems = new FilterItems();
		private string _filterType = string.Empty;

		/// <summary>
		/// Secondary CTOR
		/// </summary>
		/// <param name="libraryBrowserControl">Browser this presenter is attached to</param>
		/// <param name="filterType">Data type to filter on in addition to resource type</param>
		public LibraryBrowserControlPresenter(ILibraryBrowserControl libraryBrowserControl, string filterType)
		{
			_libraryBrowserControl = libraryBrowserControl;
			// These handlers are anonymous delegates and cannot be unsubscribed, so the control
			// keeps this presenter alive for as long as it exists.
			_libraryBrowserControl.AddLibraryRdlItemToReport += delegate(object sender, ExecutedRoutedEventArgs e) { AddRepoRdlItemToReport(e); };
			_libraryBrowserControl.BrowseTargetedLibrary += delegate(object sender, EventArgs e) { SearchTargetedLibrary(e as BrowseTargetedLibraryEventArgs); };

			// Context menus are attached only when no filter type is given. A presenter built with
			// a filter type never hooks the list status change, so its result items get no context
			// menu from here.
			if (filterType == string.Empty)
			{
				_libraryBrowserControl.LibraryElementListStatusChange += delegate(object sender, EventArgs e) { RepoElementListStatusChange(); };

			}
			else
			{
				_filterType = filterType;
			}
			
			_libraryBrowserControl.OpenReport += delegate(object sender, ExecutedRoutedEventArgs e) { OpenReport(e); };
			_libraryBrowserControl.SearchClicked += delegate(object sender, RoutedEventArgs e) { DoSearch(); };

			// The user's own repository id is read once, at construction.
			_myRepoID = BusinessLayer.SDK.GetInstance().Identifier;

			// set up drag drop
			DragAndDropUtils.Instance.RegisterDragInitiator(_libraryBrowserControl.LibraryElementListView, BrowseControlDragInitiatorImpl.Instance);

			// Set up filters
			AddFilterType("Chart", "Chart");
			AddFilterType("Connection", "Connection");
			AddFilterType("Image", "EmbeddedImage");
			AddFilterType("List", "List");
			AddFilterType("Matrix", "Matrix");
			AddFilterType("Parameter", "ReportParameter");
			AddFilterType("Query", "Query");
			AddFilterType("Rectangle", "Rectangle");
			AddFilterType("Report", "Report");
			AddFilterType("Table", "Table");
			AddFilterType("Textbox", "Textbox");

			// This replaces the collection created in the field initializer.
			// RefreshCategoryFiltersList then fills the control's own collection, which the
			// control displays.
			_categoryFilterItems = _libraryBrowserControl.CategoryFilterItems;
			_libraryBrowserControl.OwnerFilterMenu.ItemsSource = UIEngine.Contacts;

			//the filterables are the same through the run - so not bothering with offline/online here
			_libraryBrowserControl.IsVisibleChanged += delegate(object sender, DependencyPropertyChangedEventArgs e)
			{
				// IsVisibleChanged fires on both show and hide, so categories are reloaded only
				// when the control becomes visible, and again each time it does.
				if (libraryBrowserControl.Visibility == Visibility.Visible)
				{
					RefreshCategoryFiltersList();
				}
			};
		}

		/// <summary>
		/// Exposes the available category Filters
		/// </summary>
		public FilterItems AvailableCategoryFilters
		{
			get
			{
				return _categoryFilterItems;
			}
		}

		/// <summary>
		/// Add a filter type to the filter menu.
		/// </summary>
		/// <param name="name">Friendly name of filter to display</param>
		/// <param name="rdlRepresentation">RDL value to filter on</param>
		public void AddFilterType(string name, string rdlRepresentation)
		{
			_libraryBrowserControl.AddReportItemToFilterMenu(new FilterItem(name, rdlRepresentation));
		}

		/// <summary>
		/// Callback for addition to observable collection of repository elements.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">Event arguments</param>
		private void AddRepoItem(object sender, NotifyCollectionChangedEventArgs e)
		{
			// The second argument is true only when no fixed filter type was given.
			_libraryBrowserControl.AddNewRepoItems(e.NewItems, (_filterType == string.Empty));
		}

		#endregion

		#region UI EVENT HANDLING

		/// <summary>
		/// Event handler adding the repository item passed as command parameter to the report design surface.
		/// </summary>
		/// <param name="e">Event arguments</param>
		public void AddRepoRdlItemToReport(ExecutedRoutedEventArgs e)
		{
			// The parameter must be a RepoElement or null. Any other type throws
			// InvalidCastException, while null is ignored further down.
			AddReportItemToReport((RepoElement)e.Parameter);
		}

		public void AddRepoRdlItemToReport()
		{
			AddReportItemToReport((RepoElement)_libraryBrowserControl.LibraryElementListView.SelectedItem);
		}

		private void AddReportItemToReport(RepoElement repoElement)
		{
			if (repoElement != null)
			{
				UIEngine.ActiveEngine.AddRepoRdlItemToReport(repoElement.SemanticElement);
			}
		}

		public void DoSearch(string searchString)
		{
			// Null becomes an empty string so that the empty-online check in DoSearch treats both
			// the same way.
			_libraryBrowserControl.SearchString = (null == searchString) ? "" : searchString;
			DoSearch();
		}

		/// <summary>
		/// Event handler for search, uses current search string.
		/// </summary>
		public void DoSearch()
		{
			// Searches do nothing until a browse engine has been created.
			if (null != _browseEngine && null != _rootNode)
			{
				if(null != _results)
				{
					// The running query is cancelled first so that its callback stops adding stale
					// items to the list.
					_results.Cancel();
				}

				_rootNode.SearchString = _libraryBrowserControl.SearchString;
				
				if (_filterType != string.Empty)
				{
					// With a fixed filter type, the type value is set back to true on every
					// search. This keeps results limited to that type even if the user's filters
					// changed the root node.
					_rootNode.Values[_filterType] = true;
				}
				
				// The library filter is cleared on every search. Otherwise an online search would
				// keep the local-library restriction left over from an earlier search.
				_libraryFilterNode.Values.Clear();
				if(_libraryBrowserControl.SearchType != QueryType.Federated)
				{
					// search library only locally
					_libraryFilterNode.Values["1"] = true;
				}

				try
				{
					// An online search with an empty search string and no fixed filter type runs
					// no query. The earlier query has already been cancelled and the list is not
					// cleared, so the previous results stay on screen.
					if (!(_libraryBrowserControl.SearchString == string.Empty && _libraryBrowserControl.SearchType == QueryType.Federated && _filterType.Equals(string.Empty)))
					{
						FillResultset();
					}
				}
				catch (RepositoryException rex)
				{
					LOGGER.Error("RepositoryException caught in DoSearch - cannot connect to database", rex);
					MessageBoxTools.ShowOKMessage(CommonResources.GetString("UIControl.Error.BrowseControlPresenter.NoConnectionSearchRepo"), MessageBoxTools.MessageBoxType.Error);
				}
				catch (CommunicationException cex)
				{
					LOGGER.Warn("CommunicationException caught in DoSearch - user went offline", cex);
					MessageBoxTools.ShowOKMessage(CommonResources.GetString("UIControl.Error.BrowseControlPresenter.LostConnectionSearchRepo"), MessageBoxTools.MessageBoxType.Warning);
				}
				catch (Exception ex)
				{
					LOGGER.Error("Exception caught in DoSearch", ex);
				}
			}
		}

		public void DoSearchWithReverseDependency(Guid guidOfDependedItem, string resultType, QueryType queryType)
		{
			// An empty guid returns at once, without cancelling the running query or clearing the
			// list.
			if (Guid.Empty == guidOfDependedItem)
			{
				return;
			}


			if (null != _results)
			{
				_results.Cancel();
			}
			if (_libraryBrowserControl.LibraryElementObjects != null)
			{
				_libraryBrowserControl.LibraryElementObjects.Clear();
			}


			IQueryEngine queryEngine = BusinessLayer.SDK.GetQueryEngine();
			IQueryDefinition queryDef = queryEngine.NewQueryDefinition(_myRepoID);

			queryDef.Type = queryType;
			// Only online queries run asynchronously; other query types run synchronously.
			queryDef.AsyncQuery = (QueryType.Federated == queryType);
			
			// search only for things that depend on the passed in item
			QueryFilterValues values = queryDef.Filters["Dependency"];
			// The guid is matched exactly in lower-case string form.
			values.Add(new QueryFilterValue(QueryFilterValue.QueryFilterType.exactMatch, guidOfDependedItem.ToString().ToLower()));

			if (!string.IsNullOrEmpty(resultType))
			{
				// search on specific type
				QueryFilterValues typeValues = queryDef.Filters["Type"];
				typeValues.Add(new QueryFilterValue(QueryFilterValue.QueryFilterType.exactMatch, resultType));
			}

			_results = queryEngine.Query(queryDef, AddRepoItem);
		}

		/// <summary>
		/// Structures a browse query, making sure the nodes Values are appropriately set for the library you are "in" and the specific search you are doing
		/// and initiates the browse query. Any results are then added to the observable collection through delegate.
		/// </summary>
		private void FillResultset()
		{
			if(null != _results)
			{
				_results.Cancel();
			}
			if (_libraryBrowserControl.LibraryElementObjects != null)
			{
				_libraryBrowserControl.LibraryElementObjects.Clear();
			}

			if (_libraryBrowserControl.SearchType == QueryType.Federated)
			{
				_results = _browseEngine.Query(_rootNode, QueryType.Federated, null, true, AddRepoItem);
			}
			else if (_libraryBrowserControl.SearchType == QueryType.Local)
			{
				_results = _browseEngine.Query(_rootNode, QueryType.Local, null, true, AddRepoItem);
			}
			else if (_libraryBrowserControl.SearchType == QueryType.Target && _repoID != Guid.Empty)
			{
				List<Guid> targetIDs = new List<Guid>();
				targetIDs.Add(_repoID);
				// Failures in a targeted query are only logged. The user sees an empty list.
				try
				{
					_results = _browseEngine.Query(_rootNode, QueryType.Target, targetIDs, true, AddRepoItem);
				}
				catch(Exception ex)
				{
					LOGGER.Error("Exception caught in executing a targeted query search.",ex);
				}
			}
		}

		private void OnPublishRepoItemClick(Object sender, RoutedEventArgs e)
		{
			ContextMenu listContextMenu = ((MenuItem)sender).Parent as ContextMenu;
			if (listContextMenu != null)
			{
				ContentControl cc = listContextMenu.PlacementTarget as ContentControl;
				if (cc != null)
				{
					RepoElement repoElement = cc.Content as RepoElement;
					if (repoElement != null)
					{
						repoElement.PublishRepoItem();
						// The search is re-run so that the list shows the item's new publish
						// state.
						DoSearch();
					}
				}
			}
		}


		private void OnSaveItemToLibraryClick(Object sender, RoutedEventArgs e)
		{
			ContextMenu listContextMenu = ((MenuItem)sender).Parent as ContextMenu;
			if (listContextMenu != null)
			{
				ContentControl cc = listContextMenu.PlacementTarget as ContentControl;
				if (cc != null)
				{
					RepoElement repoElement = cc.Content as RepoElement;
					if (repoElement != null)
					{
						try
						{
							// Saving does not refresh the list. Only SemanticException is caught
							// here; any other exception propagates.
							repoElement.SemanticElement.SaveToMyLibrary();
						}
						catch (SemanticException saveToMyLibraryException)
						{
							LOGGER.Error("SemanticException in SaveToMyLibrary", saveToMyLibraryException);
							MessageBoxTools.ShowOKMessage(saveToMyLibraryException, MessageBoxTools.MessageBoxType.Error);
						}
					}
				}
			}
		}

		private void OnRemoveItemFromLibraryClick(Object sender, RoutedEventArgs e)
		{
			ContextMenu listContextMenu = ((MenuItem)sender).Parent as ContextMenu;
			if (listContextMenu != null)
			{
				ContentControl cc = listContextMenu.PlacementTarget as ContentControl;
				if (cc != null)
				{
					RepoElement repoElement = cc.Content as RepoElement;
					if (repoElement != null)
					{
						repoElement.SemanticElement.RemoveFromMyLibrary();
						// The item is dropped from the visible list at once rather than by running
						// the query again.
						_libraryBrowserControl.LibraryElementObjects.Remove(repoElement);
					}
				}
			}
		}

		private void OnRepoElementContextMenuOpen(Object sender, RoutedEventArgs e)
		{
			ContextMenu listContextMenu = sender as ContextMenu;
			if (listContextMenu != null)
			{
				ContentControl cc = listContextMenu.PlacementTarget as ContentControl;
				if (cc != null)
				{
					RepoElement repoElement = cc.Content as RepoElement;
					if (repoElement != null)
					{
						// Every item in this menu must be a MenuItem, because the foreach casts
						// each entry. Adding a Separator or any other control would throw
						// InvalidCastException when the menu opens.
						foreach (MenuItem menuItem in listContextMenu.Items)
						{
							// Entries are matched by Name. The Open entry has no Name, so none of
							// these branches touch it.
							if (menuItem.Name.Equals(MENU_PUBLISH_STATE))
							{
								if (repoElement.PublishState == RepositoryObjectState.Published)
								{
									menuItem.IsEnabled = false;
								}
								else
								{
									menuItem.IsEnabled = true;
								}
							}
							else if (menuItem.Name.Equals(MENU_ADD_TO_REPORT))
							{
                                // Adding to the report is enabled only while an active engine has
                                // a report loaded.
                                if (UIEngine.ActiveEngine != null && UIEngine.ActiveEngine.IsReportLoaded())
								{
									menuItem.IsEnabled = true;
								}
								else
								{
									menuItem.IsEnabled = false;
								}
							}
							else if (menuItem.Name.Equals(MENU_SAVE_ITEM_TO_LIBRARY))
							{
								if (!repoElement.RepositoryObject.InMyLibrary)
								{
									menuItem.IsEnabled = true;
								}
								else
								{
									menuItem.IsEnabled = false;
								}
							}
							else if (menuItem.Name.Equals(MENU_REMOVE_ITEM_FROM_LIBRARY))
							{
								if (repoElement.RepositoryObject.InMyLibrary)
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
			// SelectedIndex is -1 when nothing is selected.
			if (_libraryBrowserControl.LibraryElementListView.SelectedIndex >= 0)
			{
				OpenRepoElementReport((RepoElement)_libraryBrowserControl.LibraryElementListView.SelectedItem);
			}
		}

		private void OpenRepoElementReport(RepoElement repoElement)
		{
			if (repoElement != null)
			{
				bool isPublished = (repoElement.PublishState == RepositoryObjectState.Published);
				string repoText = repoElement.RepositoryObject.XmlData;

				// With no active engine, the report opens in a new window.
				if (UIEngine.ActiveEngine == null)
				{
					UIEngine.OpenReportInNewWindow(repoText, isPublished, repoElement.RepositoryObject.Guid.ToString());
				}
				else
				{
					UIEngine.ActiveEngine.OpenReportRDLText(repoText, isPublished, repoElement.RepositoryObject.Guid.ToString());
				}
			}
		}

		/// <summary>
		/// Allows browsing to work on a specific repository, can be local or remote for example in the case of a
		/// targeted library search.
		/// </summary>
		/// <param name="repoID">Guid of targeted repository</param>
		/// <param name="targetLibraryName">DisplayName of targeted repository</param>
		public void SetRepository(Guid repoID, string targetLibraryName)
		{
			_repoID = repoID;
			_libraryName = targetLibraryName;

			//if it's mine then I'm searching my library
			if(_repoID == _myRepoID)
			{
				_libraryBrowserControl.SearchType = QueryType.Local;
			}
			else
			{
				_libraryBrowserControl.SearchType = QueryType.Target;
			}

			// This rebuilds all browse nodes, so filter values set on the previous nodes are
			// discarded.
			InitializeBrowser();
		}

		/// <summary>
		/// Searches the library given by the event arguments, or the own library if none is given.
		/// </summary>
		/// <param name="browseTargetedLibraryEventArgs">Arguments naming the library to search</param>
		private void SearchTargetedLibrary(BrowseTargetedLibraryEventArgs browseTargetedLibraryEventArgs)
		{
			//initializeBrowser sets the _libraryBrowserControl.SearchType and can take away the searchtype previously set - so only call initBrowser if it is needed
			if(_libraryBrowserControl.SearchType != QueryType.Federated)
			{
				Guid ID = (null == browseTargetedLibraryEventArgs) ? _myRepoID : browseTargetedLibraryEventArgs.LibraryID;
				
				//pass this on for initialiation
				SetRepository(ID, string.Empty);
			}
			
			//a targeted library search may also have a search string
			DoSearch();
		}

		#endregion UI EVENT HANDLING

		#region CLASS METHODS

		/// <summary>
		/// Creates the browse objects and initializes properties.
		/// </summary>
		private void InitializeBrowser()
		{
			// A new browse engine is fetched on every initialization, replacing any earlier one.
			_browseEngine = SDK.GetBrowseEngine();

			// Create the root element that is used as the basis of all searches.  This determines which Type of Repository element will be searched.
			// also, our current design is that the queries are never ANDd, so the filters function like folders.  This was requested as a ui search style
			_rootNode = _browseEngine.CreateBrowseNode(_repoID, null, _browseEngine.BrowsableFields["Type"], BrowseType.completeString, DBBrowseValues.Unfiltered);

			// set up the filters:
			_ownerFilterNode = _browseEngine.CreateBrowseNode(_repoID, _rootNode, _browseEngine.BrowsableFields["Owner"], BrowseType.completeString, DBBrowseValues.Unfiltered);

			_categoryFilterNode = _browseEngine.CreateBrowseNode(_repoID, _rootNode, _browseEngine.BrowsableFields["Category"], BrowseType.completeString, DBBrowseValues.Unfiltered);

			_libraryFilterNode = _browseEngine.CreateBrowseNode(_repoID, _rootNode, _browseEngine.BrowsableFields["InMyLibrary"], BrowseType.completeString, DBBrowseValues.None);
		}

		/// <summary>
		/// Retrieves the list of currently available categories and updates the filteritems collection with the information.
		/// </summary>
		public void RefreshCategoryFiltersList()
		{
			try
			{
				if (null == _browseEngine)
				{
					_browseEngine = BusinessLayer.SDK.GetBrowseEngine();
				}
				// The list is cleared before it is refilled. A RepositoryException part-way
				// through leaves it empty or partly filled.
				_categoryFilterItems.Clear();
				// Categories are always read from the user's own repository, whatever library is
				// currently being browsed.
				IBrowseNode categoryFilter = _browseEngine.CreateBrowseNode(_myRepoID, null, _browseEngine.BrowsableFields["Category"], BrowseType.completeString, DBBrowseValues.Unfiltered);
				foreach (KeyValuePair<string, bool> categoryValuePair in categoryFilter.Values)
				{
					_categoryFilterItems.Add(new FilterItem(categoryValuePair.Key));
				}
			}
			catch (RepositoryException rex)
			{
				LOGGER.Error("RepositoryException caught in RefreshCategoryFiltersList - cannot connect to database", rex);
				MessageBoxTools.ShowOKMessage(CommonResources.GetString("UIControl.Error.BrowseControlPresenter.NoConnectionSearchRepo"), MessageBoxTools.MessageBoxType.Error);
			}
		}

		/// <summary>
		/// Applies the listview item context menu to each container generated in the listview.
		/// </summary>
		public void RepoElementListStatusChange()
		{
			//inpired by code from msdn:
			//http://msdn.microsoft.com/library/default.asp?url=/library/en-us/dnwpf/html/virtualization.asp?frame=true 

			ListView resultsListView = _libraryBrowserControl.LibraryElementListView;

			ItemContainerGenerator generator = resultsListView.ItemContainerGenerator;
			// Menus are attached only once containers exist. Only items whose containers are
			// realized and visible get a menu on this pass; the rest get one on a later status
			// change.
			if (generator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
			{
				ItemCollection resultCollection = _libraryBrowserControl.LibraryElementListView.Items;
				int count = resultCollection.Count;
				for (int i = 0; i < count; i++)
				{
					ListViewItem lvi = generator.ContainerFromIndex(i) as ListViewItem;
					if (lvi != null && lvi.Visibility == Visibility.Visible)
					{
						RepoElement repoElement = resultCollection[i] as RepoElement;
						if (repoElement != null)
						{
							// A menu is built only once per container and never rebuilt. The
							// Remove entry therefore reflects the search type at the moment the
							// menu was first created.
							if (lvi.ContextMenu == null)
							{
								lvi.ContextMenu = CreateRepoElementContextMenu(repoElement);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Creates a context menu for the specified repository element.
		/// </summary>
		/// <param name="item">Item to create a context menu for</param>
		/// <returns>Menu</returns>
		private ContextMenu CreateRepoElementContextMenu(RepoElement item)
		{
			ContextMenu contextMenu = new ContextMenu();
			if (UIEngine.IsReportItem(item.RepositoryObject.Type) ||
				UIEngine.IsReportDataItem(item.RepositoryObject.Type) ||
				item.RepositoryObject.Type.ToLower().Equals("rdl.reportparameter"))
			{
				MenuItem addMenu = new MenuItem();
				addMenu.IsCheckable = false;
				addMenu.Header = CommonResources.GetString("UIControl.LibraryBrowserControlPresenter.ContextMenu.AddToReport");
				addMenu.Name = MENU_ADD_TO_REPORT;
				addMenu.Command = _libraryBrowserControl.AddRdlItemCommand;
				// The item travels as the command parameter, which AddRepoRdlItemToReport casts
				// back to RepoElement.
				addMenu.CommandParameter = item;
				contextMenu.Items.Add(addMenu);
			}
			// This assumes the Type property has at least one value; an empty Values list throws
			// here.
			if (item.MetaDataProperties["Type"].Values[0].DisplayValue.Equals("RDL.Report"))
			{
				MenuItem openMenu = new MenuItem();
				openMenu.IsCheckable = false;
				openMenu.Header = CommonResources.GetString("UIControl.LibraryBrowserControlPresenter.ContextMenu.Open");
				openMenu.Command = _libraryBrowserControl.OpenCommand;
				openMenu.CommandParameter = item;
				contextMenu.Items.Add(openMenu);
			}

			MenuItem sharingMenu = new MenuItem();
			sharingMenu.IsCheckable = false;
			sharingMenu.Header = CommonResources.GetString("UIControl.LibraryBrowserControlPresenter.ContextMenu.ShareItem");
			sharingMenu.Name = MENU_PUBLISH_STATE;
			sharingMenu.Click += OnPublishRepoItemClick;
			contextMenu.Items.Add(sharingMenu);

			MenuItem saveMenu = new MenuItem();
			saveMenu.IsCheckable = false;
			saveMenu.Header = CommonResources.GetString("UIControl.LibraryBrowserControlPresenter.ContextMenu.SaveToLibrary");
			saveMenu.Name = MENU_SAVE_ITEM_TO_LIBRARY;
			saveMenu.Click += OnSaveItemToLibraryClick;
			contextMenu.Items.Add(saveMenu);

			// Remove is offered only when the menu is built during an own-library search.
			if (_libraryBrowserControl.SearchType == QueryType.Local)
			{
				MenuItem removeMenu = new MenuItem();
				removeMenu.IsCheckable = false;
				removeMenu.Header = CommonResources.GetString("UIControl.LibraryBrowserControlPresenter.ContextMenu.RemoveFromLibrary");
				removeMenu.Name = MENU_REMOVE_ITEM_FROM_LIBRARY;
				removeMenu.Click += OnRemoveItemFromLibraryClick;
				contextMenu.Items.Add(removeMenu);
			}

			contextMenu.Opened += OnRepoElementContextMenuOpen;

			return contextMenu;
		}

		#endregion CLASS METHODS

		#region PRIVATE CONSTANTS

		private static readonly string MENU_ADD_TO_REPORT = "AddToReport";
		private static readonly string MENU_PUBLISH_STATE = "PublishState";
		private static readonly string MENU_SAVE_ITEM_TO_LIBRARY = "SaveItemToLibrary";
		private static readonly string MENU_REMOVE_ITEM_FROM_LIBRARY = "RemoveItemFromLibrary";

		#endregion

		#region PRIVATE MEMBERS
		private static ILogger LOGGER = SDK.GetLogger(typeof(LibraryBrowserControlPresenter));

		//Containing object
		private ILibraryBrowserControl _libraryBrowserControl;
		
		//Browse arguments and results, various other bits of info.
		private IBrowseEngine _browseEngine;
		private IBrowseNode _rootNode;
		private IBrowseNode _ownerFilterNode;
		private IBrowseNode _categoryFilterNode;
		private IBrowseNode _libraryFilterNode;
		private IQueryResults _results;

		private Guid _repoID;
		private Guid _myRepoID;

		private string _libraryName;
		
		#endregion
	}
}
