using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace TorriRa.UI.Controls {
	using System;
    using System.Collections;
    using System.Windows;
	using System.Windows.Controls;
	using ICommand				= System.Windows.Input.ICommand;
	using CommandBinding		= System.Windows.Input.CommandBinding;
	using CanExecuteRoutedEventArgs		= System.Windows.Input.CanExecuteRoutedEventArgs;
	using ExecutedRoutedEventHandler	= System.Windows.Input.ExecutedRoutedEventHandler;
	using TorriRa.BusinessLayer.Report;
	using TorriRa.BusinessLayer.Repository;

    /// <summary>
    /// Describes the needed interface for the library browse control portion of the application.  Used to hook-up events and interact with the browse control state.
    /// </summary>
    public interface ILibraryBrowserControl {
        /// <summary>
        /// Gets/sets the text to-be-searched for contents (either a library or repo takes the opportunity to search contents - such as name and possibly tags) that match.
        /// </summary>
        string SearchString { get; set; }

        /// <summary>
        /// Gets the ListView that appears in the BrowseControl as the primary item.  The primary item is the thing that is intended to be manipulated as opposed to the repository that is being searched;
        /// therefore, the list available here is the primary thing that will be available for selection and manipulation in the UI.
        /// </summary>
        System.Windows.Controls.ListView LibraryElementListView { get; }

        /// <summary>
        /// The items behind LibraryElementListView.
        /// </summary>
        RepoElements LibraryElementObjects { get; }

        /// <summary>
        /// Filter items for the category filter.
        /// </summary>
        FilterItems CategoryFilterItems { get; }

        /// <summary>
        /// Filter items for the filter type menu.
        /// </summary>
        FilterItems FilterTypeMenuItems { get; }

        /// <summary>
        /// The menu that AddReportItemToFilterMenu adds items to.
        /// </summary>
        MenuItem		OwnerFilterMenu { get; }

        /// <summary>
        /// Gets a command implementation that is setup to execute the opening of a report.  This can be bound using the associated binding machinery or directly invoked to cause the open command
        /// in the BrowseControl to be executed.
        /// </summary>
        ICommand OpenCommand { get; }

        /// <summary>
        /// Gets a command implementation that is setup to execute the addition of the selected RDL item (report/datasource/dataset/etc...) to the report through copy-paste routines.  This can be bound
        /// using the associated binding machinery or directly invoked to cause the open command
        /// in the BrowseControl to be executed.
        /// </summary>
        ICommand AddRdlItemCommand { get; }

        /// <summary>
        /// Gets the kind of search that is currently specified by the user/control.  The search options are such that all items in the selected repository
        /// the items recursively in the user-supplied directory or only those items that are specifically potential report specific items (does not include templates where the objects themselves are report specific).
        /// </summary>
        QueryType SearchType { get; set; }
        /// <summary>
        /// Settable here, unlike on IBrowseControl, so the presenter can show or hide the library
        /// browser.
        /// </summary>
        Visibility Visibility { get; set; }
        /// <summary>
        /// Event associated with the command endpoint that is ready and has run to add a new RDL item to the report
        /// </summary>
        event ExecutedRoutedEventHandler AddLibraryRdlItemToReport;

        /// <summary>
        /// Event designated by indirection to be called by the framework when the user searches the library (either targets a library or repo).
        /// </summary>
        event EventHandler BrowseTargetedLibrary;

        /// <summary>
        /// Raised when the library element list changes.
        /// </summary>
        event EventHandler LibraryElementListStatusChange;

        /// <summary>
        /// Fired when the LibraryElementListView has an open requested event, which is typically a double click.
        /// </summary>
        event ExecutedRoutedEventHandler OpenReport;

        /// <summary>
        /// Fired when the user presses enter key while in the text box control for <see cref="LibraryBrowserControl.SearchString"/>
        /// </summary>
        event RoutedEventHandler SearchClicked;

        /// <summary>
        /// Raised when visibility changes, for example so the list can be refreshed when the
        /// browser is shown.
        /// </summary>
        event DependencyPropertyChangedEventHandler IsVisibleChanged;

        /// <summary>
        /// Adds a filter entry to OwnerFilterMenu.
        /// </summary>
        void AddReportItemToFilterMenu( FilterItem reportFilteredItem );

        /// <summary>
        /// Adds new  RepoReportItems to the managed list of the LibraryBrowserControl.  These new items will appear in the visual component the library browser control represents.
        /// </summary>
        /// <param name="list">A IEnumerable that implements INotifyCollectionChanged.  Any items implementing the RepoReportItem interface will be
        /// displayed in the primary element list.</param>
        /// <param name="allowDrage">Specifies if the items added to the list should allow dragging.</param>
        void AddNewRepoItems( IList list, bool allowDrage );
    }
}
