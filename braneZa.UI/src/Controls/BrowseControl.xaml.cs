using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using TorriRa.BusinessLayer.Repository;

namespace TorriRa.UI.Controls
{
	/// <summary>
	/// Interaction logic for BrowseControl.xaml
	/// </summary>
	public partial class BrowseControl : UserControl, IBrowseControl
	{
		public BrowseControl()
		{
			InitializeComponent();
			hyperLinkIcon.Click += new RoutedEventHandler(OnViewStateChanged);
			gridIcon.Click += new RoutedEventHandler(OnViewStateChanged);
			OnViewStateChanged(this, EventArgs.Empty);
			InitBrowsing();
		}

		//-------------------------
		// Event Handlers
		//-------------------------
		
		void OnViewStateChanged(object sender, EventArgs e)
		{
				// Both toggles share this handler; grid view wins when both are checked, and
				// nothing changes when neither is.
				if (gridIcon.IsChecked == true)
				{
					// The view is taken from the list's own resources by key; a missing key gives
					// null and resets the list to its default view.
					lvRepoElements.View = (ViewBase)lvRepoElements.Resources["Grid"];
				}
				else if (hyperLinkIcon.IsChecked == true)
				{
					lvRepoElements.View = (ViewBase)lvRepoElements.Resources["HyperLink"];
				}
		}

		//-------------------------
		// IBrowseControl
		//-------------------------

		private readonly RepoElements _repoList = new RepoElements();
		private readonly RoutedCommand _openCommand = new RoutedCommand();
		private readonly RoutedCommand _addRdlItemCommand = new RoutedCommand();
		private readonly RoutedCommand _searchCommand = new RoutedCommand();

		private delegate void RepoElementListDelegate(IList list);

		public event RoutedEventHandler SearchClicked;
		public event SelectionChangedEventHandler ComboBoxSelectionChanged;
		public event EventHandler RepoElementListStatusChange;
		public event ExecutedRoutedEventHandler OpenReport;
		public event ExecutedRoutedEventHandler AddRepoRdlItemToReport;

		/// <summary>
		/// Binds the list to the managed elements and turns the list's and the search bar's input
		/// into the control's commands and events.
		/// </summary>
		private void InitBrowsing()
		{
			lvRepoElements.ItemsSource = _repoList;
			lvRepoElements.ItemContainerGenerator.StatusChanged += delegate
			{
				if (RepoElementListStatusChange != null)
				{
					RepoElementListStatusChange(this, EventArgs.Empty);
				}
			};
			lvRepoElements.MouseDoubleClick += delegate
			{
				if (lvRepoElements.SelectedItem != null)
				{
					_openCommand.Execute(lvRepoElements.SelectedItem, lvRepoElements);
				}
			};

			CommandBindings.Add(new CommandBinding(_openCommand, delegate(object sender, ExecutedRoutedEventArgs e)
			{
				if (OpenReport != null)
				{
					OpenReport(this, e);
				}
			}));
			CommandBindings.Add(new CommandBinding(_addRdlItemCommand, delegate(object sender, ExecutedRoutedEventArgs e)
			{
				if (AddRepoRdlItemToReport != null)
				{
					AddRepoRdlItemToReport(this, e);
				}
			}));
			CommandBindings.Add(new CommandBinding(_searchCommand, delegate(object sender, ExecutedRoutedEventArgs e)
			{
				// A search is asked for only while the control is shown.
				if (IsVisible && SearchClicked != null)
				{
					SearchClicked(this, e);
				}
			}));

			btnSearch.Command = _searchCommand;
			txtSearchString.KeyDown += delegate(object sender, KeyEventArgs e)
			{
				if (e.Key == Key.Return)
				{
					_searchCommand.Execute(null, txtSearchString);
				}
			};
			cmbQueryType.SelectionChanged += delegate(object sender, SelectionChangedEventArgs e)
			{
				if (ComboBoxSelectionChanged != null)
				{
					ComboBoxSelectionChanged(this, e);
				}
			};
		}

		public string RepoName
		{
			get { return txtRepoName.Text; }
			set { txtRepoName.Text = value; }
		}

		public string TargetLibraryName
		{
			get { return cbiQueryTypeTarget.Content as string; }
			set { cbiQueryTypeTarget.Content = value; }
		}

		public string SearchString
		{
			get { return txtSearchString.Text; }
			set { txtSearchString.Text = value; }
		}

		public RepoElements RepoList
		{
			get { return _repoList; }
		}

		public ListView RepoElementList
		{
			get { return lvRepoElements; }
		}

		public ICommand OpenCommand
		{
			get { return _openCommand; }
		}

		/// <summary>
		/// Runs a search, as the Search button and the Return key in the search box do.
		/// </summary>
		public ICommand Command
		{
			get { return _searchCommand; }
		}

		public ICommand AddRdlItemCommand
		{
			get { return _addRdlItemCommand; }
		}

		/// <summary>
		/// My library searches the user's own repository, the target item the library the browser
		/// was pointed at, all libraries every reachable repository.
		/// </summary>
		public QueryType SearchType
		{
			get
			{
				if (cmbQueryType.SelectedItem == cbiQueryTypeTarget)
				{
					return QueryType.Target;
				}
				if (cmbQueryType.SelectedItem == cbiQueryTypeFederated)
				{
					return QueryType.Federated;
				}
				return QueryType.Local;
			}
		}

		public Window Owner
		{
			get { return Window.GetWindow(this); }
		}

		/// <summary>
		/// Results can come from a background thread; Invoke adds them on the UI thread and waits.
		/// </summary>
		public void AddNewRepoItems(IList list)
		{
			Dispatcher.Invoke(DispatcherPriority.Normal, new RepoElementListDelegate(AddRepoItemsToList), list);
		}

		private void AddRepoItemsToList(IList list)
		{
			foreach (IQueryResult result in list)
			{
				// The presenter registers this list as a drag source, so its elements may be dragged.
				_repoList.Add(new RepoElement(result, true, Constants.ListViewMode.Detail));
			}
		}

		/// <summary>
		/// Hiding the target item while it is selected moves the choice up to the user's own library.
		/// </summary>
		public void ShowHideComboBoxItemQueryTypeTarget(bool show)
		{
			cbiQueryTypeTarget.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
			if (!show && cmbQueryType.SelectedItem == cbiQueryTypeTarget)
			{
				cmbQueryType.SelectedItem = cbiQueryTypeLocal;
			}
		}
	}
}
