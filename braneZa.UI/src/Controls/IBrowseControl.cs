using System.Windows.Input;

namespace TorriRa.UI.Controls {
    using System;
    using System.Collections;
    using System.Windows;
    using System.Windows.Controls;
    using ICommand				= System.Windows.Input.ICommand;
    using CommandBinding		= System.Windows.Input.CommandBinding;
    using CanExecuteRoutedEventArgs		= System.Windows.Input.CanExecuteRoutedEventArgs;
    using TorriRa.BusinessLayer.Report;
    using TorriRa.BusinessLayer.Repository;
    using System.Windows.Input;
    using System.Collections.Specialized;
    using ExecutedRoutedEventHandler	= System.Windows.Input.ExecutedRoutedEventHandler;

    /// <summary>
    /// Describes the needed interface for the browse control portion of the application.  Used to hook-up events and interact with the browse control state.
    /// </summary>
    public interface IBrowseControl {
        /// <summary>
        /// Gets/sets RepoName or display/readable name of the object the user supplies for a repository to the BrowseControl
        /// </summary>
        string RepoName { get; set; }

        /// <summary>
        /// Gets/sets the TargetLibraryName or display/readable name of the object the user supplies for a repository to the BrowseControl
        /// </summary>
        string TargetLibraryName { get; set; }

        /// <summary>
        /// Gets/sets the text typed by the user into the search text area of the BrowseControl.
        /// </summary>
        string SearchString { get; set; }

        /// <summary>
        /// Gets the item list of the repo item list that the browse control encapsulates at form-design time (a <see cref=" System.Windows.Controls.ListView" />).
        /// </summary>
        RepoElements RepoList { get; }

        /// <summary>
        /// Gets the ListView that appears in the BrowseControl as the primary item.  The primary item is the thing that is intended to be manipulated as opposed to the repository that is being searched;
        /// therefore, the list available here is the primary thing that will be available for selection and manipulation in the UI.
        /// </summary>
        System.Windows.Controls.ListView RepoElementList { get; }

        /// <summary>
        /// Gets a command implementation that is setup to execute the opening of a report.  This can be bound using the associated binding machinery or directly invoked to cause the open command
        /// in the BrowseControl to be executed.
        /// </summary>
        ICommand OpenCommand { get; }

        /// <summary>
        /// A general command of the browse control, alongside OpenCommand and AddRdlItemCommand.
        /// </summary>
        ICommand Command { get; }

        /// <summary>
        /// Gets a command implementation that is setup to execute the addition of the selected RDL item (report/datasource/dataset/etc...) to the report through copy-paste routines.  This can be bound
        /// using the associated binding machinery or directly invoked to cause the open command
        /// in the BrowseControl to be executed.
        /// </summary>
        ICommand AddRdlItemCommand { get; }

        /// <summary>
        /// Gets the kind of search that is currently specified by the user/control.  The search options are such that all items in the selected repository
        /// or only those items that are specifically potential report specific items (does not include templates where the objects themselves are report specific).
        /// </summary>
        QueryType SearchType { get; }

        /// <summary>
        /// Gets the owner of this window-esque control.
        /// </summary>
        Window Owner { get; }
        /// <summary>
        /// Whether the control is currently visible. SearchClicked is raised only while it is
        /// visible.
        /// </summary>
        bool IsVisible { get; }

        /// <summary>
        /// Fired when the control is visible and the user presses enter with focus in the search text box.
        /// </summary>
        event RoutedEventHandler SearchClicked;

        /// <summary>
        /// Fired when the selection changes in the repository chooser combobox control.
        /// </summary>
        event SelectionChangedEventHandler ComboBoxSelectionChanged;

        /// <summary>
        /// Fired when the RepoElementList changes.
        /// </summary>
        event EventHandler RepoElementListStatusChange;

        /// <summary>
        /// Fired when the RepoElementList has an open requested event, which is typically a double click.
        /// </summary>
        event ExecutedRoutedEventHandler OpenReport;

        /// <summary>
        /// Fired when the RepoElementList has an AddRepo RdlItem event requested, which is typically fired by the user through hitting a button or hitting the Add RDL Item executed event on the RepoElementList.
        /// </summary>
        event ExecutedRoutedEventHandler AddRepoRdlItemToReport;


        /// <summary>
        /// Adds new RepoReportItems to the managed list in BrowseControl.  These, if there, will be displayed in the primary element list.
        /// </summary>
        /// <param name="list">A IEnumerable that implements INotifyCollectionChanged.  Any items implementing the RepoReportItem interface will be
        /// displayed in the primary element list.</param>
        void AddNewRepoItems( IList list );

        /// <summary>
        /// Hides or shows the repo picker, which is a combobox that allows the user to pick the repo they wish to be targeted by search.
        /// </summary>
        /// <param name="show"></param>
        void ShowHideComboBoxItemQueryTypeTarget( bool show );
    }
}
