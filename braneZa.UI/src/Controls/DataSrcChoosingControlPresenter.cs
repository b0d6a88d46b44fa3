/*
 * Shows the report's data sources as a sorted, disposable collection view in a view control and
 * lets the user pick one, create a new one or add one from a library. The view's selection changes
 * are raised again as this presenter's own event. Listening to the report's DataSources collection
 * lets any newly added data source, whether from the creation dialog or the library, become the
 * selection. Dispose must be called to detach that collection handler and dispose the collection
 * view.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

using TorriRa.BusinessLayer;

using TorriRa.RDL;
using TorriRa.Sdk;
using static TorriRa.Sdk.Constants;
using TorriRa.SemanticEngine;
using TorriRa.UI.ReportPropertyDialogs;
using TorriRa.Logging;
using TorriRa.BusinessLayer.Report;
using TorriRa.UI;
using TorriRa.UI.Templates;
#endregion

namespace TorriRa.UI.Controls
{
    public class DataSrcChoosingControlPresenter : ICmdDrivenModalDialogPresenter, IDisposable
    {
        public event System.Windows.Controls.SelectionChangedEventHandler DataSrcSelectionChanged;

        #region Ctor

        /// <summary>
        /// Uses a default DataSrcChoosingControl as the view; the second constructor accepts any
        /// IDataSrcChoosingControl instead.
        /// </summary>
        public DataSrcChoosingControlPresenter(Report ownerReport, UIEngine ownerUIEngine, ICommandManager cmdManager, Window ownerWindow) :
            this(ownerReport, ownerUIEngine, cmdManager, ownerWindow, new DataSrcChoosingControl())
        {
        }

        public DataSrcChoosingControlPresenter(Report ownerReport, UIEngine ownerUIEngine, ICommandManager cmdManager, Window ownerWindow, IDataSrcChoosingControl view)
        {
            this._ownerReport = ownerReport;
            this._ownerUIEngine = ownerUIEngine;
            this._view = view;
            this._cmdManager = cmdManager;
            this._ownerWindow = ownerWindow;

            // The view gets its list and event handlers before the collection handler is attached,
            // so the handler always finds a populated view; this subscription keeps the presenter
            // attached to the report until Dispose removes it.
            InitializeView(this._ownerReport, this._view);
            // need to select the new, or added datasource
            this._ownerReport.DataSources.CollectionChanged += new NotifyCollectionChangedEventHandler(DataSources_CollectionChanged);
        }

        #endregion

        #region ICmdDrivenModalDialogPresenter Members

        public DataSource SelectedDataSource
        {
            get
            {
                // Read live from the view, so it also reflects selections made automatically by
                // DataSources_CollectionChanged.
                return this._view.SelectedDataSource;
            }
        }

        public Report OwnerReport
        {
            get
            {
                return this._ownerReport;
            }
        }

        public FrameworkElement ViewAsFrameworkElement
        {
            get
            {
                return this._view.ThisObjAsControl;
            }
        }

        #endregion

        #region IDisposable members

        /// <summary>
        /// Class are not sealed so that another class could inherit it and dispose its own members.
        /// Inherited classes need a override Dispose(bool) and should implements ~ClassName(). See Microsoft FxCop rules.
        /// Disposable classes should call SuppressFinalize so that their finalizer will not be executed.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

            // Use SupressFinalize in case a subclass of this type implements a
            // finalizer.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The bulk of the clean-up code is implemented in Dispose(bool)
        /// </summary>
        protected virtual void Dispose(bool disposeManagedResources)
        {
            // The flag makes a second Dispose call a no-op, so the handler is removed and the view
            // disposed only once.
            if (!this._isDisposed)
            {
                if (disposeManagedResources)
                {
                    CleanupManagedResources();
                }

                _isDisposed = true;
            }
        }

        #endregion

        #region Private vars

        /// <summary>
        /// Static, so one logger is shared by every instance; it is built lazily from the runtime
        /// type of the first instance that asks for it.
        /// </summary>
        private static ILogger s_logger;

        private Report _ownerReport;
        private ICommandManager _cmdManager;
        private IDataSrcChoosingControl _view;
        private Window _ownerWindow;
        private UIEngine _ownerUIEngine;
        private bool _isDisposed;

        #endregion

        #region Private Properties

        private ILogger Logger
        {
            get
            {
                return s_logger ?? (s_logger = SDK.GetLogger(this.GetType()));
            }
        }

        #endregion

        #region Private functions

        private void InitializeView(Report ownerReport, IDataSrcChoosingControl view)
        {
            // Sorts by DisplayName ascending, and Refresh applies the sort before
            // MoveCurrentToFirst; with "Sales" and "Archive" the view starts on "Archive".
            DisposableListCollectionView collView = new DisposableListCollectionView(ownerReport.DataSources);
            SortDescription sortDesc = new SortDescription("DisplayName", System.ComponentModel.ListSortDirection.Ascending);
            collView.SortDescriptions.Add(sortDesc);
            collView.Refresh();
            collView.MoveCurrentToFirst();
            view.AvailableDataSources = collView;
            view.BrowseDataSourcesInLibrary += new EventHandler(view_BrowseDataSourcesInLibrary);
            view.CreateNewDataSource += new EventHandler(view_CreateNewDataSource);
            view.DataSrcSelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(view_DataSrcSelectionChanged);
        }

        private void view_DataSrcSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (this.DataSrcSelectionChanged != null)
            {
                // Passes the view's event arguments through unchanged but names the presenter as
                // sender.
                this.DataSrcSelectionChanged(this, e);
            }
        }

        private void view_CreateNewDataSource(object sender, System.EventArgs e)
        {
            // The owner window shows a wait cursor while the modal dialogs are open and gets its
            // earlier cursor back on both the early-return path and the normal path.
            Cursor initialCursor = _ownerWindow.Cursor;
            _ownerWindow.Cursor = Cursors.Wait;

            DataSourceTypeBrowserControlPresenter presenter = new DataSourceTypeBrowserControlPresenter();
            ModalDialogHost dialogHost = new ModalDialogHost(true, true, presenter);
            dialogHost.Owner = this._ownerWindow;
            bool? result = dialogHost.ShowDialog();
            // A null or false dialog result, or no selected item, skips creation entirely.
            if (result.GetValueOrDefault() == true && presenter.HasSelectedBrowserItem)
            {
                // An OLEDB choice whose provider is not installed stops here with a message,
                // before any data source dialog opens.
                if (presenter.SelectedBrowserItem.DataProviderType == DataProviderType.OLEDB && !CommonTools.IsOleDBProviderExist(presenter.SelectedBrowserItem.OleDBProvider))
                {
                    MessageBoxTools.ShowOKMessage(TorriRa.Common.CommonResources.GetString("Designer.Datasource.OleDBProviderNotFound"), MessageBoxTools.MessageBoxType.Information);
                    // restore old cursor
                    _ownerWindow.Cursor = initialCursor;
                    return;
                }
                // create the data source dialog
                DataSourceDialog dataSourceDlg = new DataSourceDialog(this._ownerReport, presenter.SelectedBrowserItem.DataProviderType, presenter.SelectedBrowserItem.OleDBProvider, this._cmdManager);
                dataSourceDlg.Owner = this._ownerWindow;
                dataSourceDlg.ShowDialog();
            }
            // restore old cursor
            _ownerWindow.Cursor = initialCursor;
        }

        private void view_BrowseDataSourcesInLibrary(object sender, System.EventArgs e)
        {
            Cursor initialCursor = _ownerWindow.Cursor;
            _ownerWindow.Cursor = Cursors.Wait;
            // create the report item selection dialog
            ReportItemSelectionControl reportItemSelectionControl = new ReportItemSelectionControl(RdlObjectType.DataSource, this._ownerUIEngine, ReportItemSelectionControlOkHandler);
            reportItemSelectionControl.Owner = this._ownerWindow;
            reportItemSelectionControl.ShowDialog();
            // restore old cursor
            _ownerWindow.Cursor = initialCursor;
        }

        /// <summary>
        /// Passed to the library selection dialog as its OK callback; it always returns true. With
        /// no selected element, or when no command comes back, the report is left unchanged.
        /// </summary>
        private bool ReportItemSelectionControlOkHandler(ReportItemSelectionControl sender)
        {
            RepoElement selectedRepoElm = sender.SelectedRepoElement;
            if (selectedRepoElm != null)
            {
                IUndoableCommand cmd = SemanticTools.AddSemanticElementToReport(this._ownerReport, null, selectedRepoElm.SemanticElement, null);
                if (cmd != null)
                {
                    // The command is given to the command manager through DoCommandNonExecute
                    // rather than a normal execute call.
                    _cmdManager.DoCommandNonExecute(cmd);
                }
            }
            return true;
        }

        private void DataSources_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (this._view != null && this._view.AvailableDataSources != null)
            {
                // Removals and resets carry no new items and are ignored; when several items
                // arrive at once, only the first becomes selected.
                if (e.NewItems != null && e.NewItems.Count > 0)
                {
                    this._view.SelectedDataSource = (DataSource)e.NewItems[0];
                }
            }
        }

        private void CleanupManagedResources()
        {
            // Removing a newly built delegate works because delegates compare equal by target and
            // method.
            this._ownerReport.DataSources.CollectionChanged -= new NotifyCollectionChangedEventHandler(DataSources_CollectionChanged);
            if (this._view != null && this._view.AvailableDataSources != null)
            {
                // Only a DisposableListCollectionView is disposed; any other list is logged as a
                // warning, and the view's list is cleared in both cases.
                DisposableListCollectionView coll = this._view.AvailableDataSources as DisposableListCollectionView;
                if (coll != null)
                {
                    coll.Dispose();
                }
                else
                {
                    Logger.Warn("CleanupManagedResources() _view.AvailableDataSources is not a DisposableListCollectionView");
                }
                this._view.AvailableDataSources = null;
            }
        }

        #endregion
    }
}
