/*
 * Drives the wizard step where the user picks a data source from the report's data sources or adds
 * one through the repository browser. Initialization binds that collection to the pane, preselects
 * the source remembered in the stateful data or else the first one, and subscribes to collection
 * changes to keep the selection and the Next button in range. Next stores the chosen source in the
 * stateful data and invalidates the data type step when it changed. Uninitializing, which also
 * runs on wizard close, unsubscribes and forgets the chosen source.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.DataAccess;
using TorriRa.RDL;
using TorriRa.UI.Controls;
using TorriRa.UI.WizardPanes.CommonWizardStates;

namespace TorriRa.UI.WizardPanes.QueryBuilder {
    public class QueryBuilderWizardStateChooseDataSrc : IQueryBuilderWizardState {
        private QueryBuilderWizard _queryBuilderWizard;
        private IQueryBuilderWizardStateChooseDataSrcView _view;
        /// <summary>
        /// Holds the collection returned by the report's DataSources, watched for changes only
        /// while initialized.
        /// </summary>
        private DataSources _dataSrcs;
        private bool _isStateInitialized;

        public QueryBuilderWizardStateChooseDataSrc(QueryBuilderWizard queryBuilder) {
            _queryBuilderWizard = queryBuilder;
            _isStateInitialized = false;

            _view = new DatasetDataSourcePane();

            _view.NavigateNext += HandleNavigateNext;
            _view.NavigateBack += HandleNavigateBack;
            _view.NavigateFinish += HandleNavigateFinish;
            _view.NavigateDataSourceBrowser += HandleNavigateDataSourceBrowser;
        }

        /// <summary>
        /// After building the state, reselects the remembered source if the collection still
        /// contains it; otherwise the selection made during initialization stands.
        /// </summary>
        public void EnterQueryBuilderWizardState(QueryBuilderWizard queryBuilder) {
            _queryBuilderWizard.WizardWindow.SetWizardWindowView(_view);

            try {
                InitializeStateData();
            }
            catch (Exception) {
                _view.NextButtonIsEnabled = false;
                throw;
            }

            DataSource dataSrc = _queryBuilderWizard.StatefulData.DataSource;
            if (dataSrc != null) {
                if (_dataSrcs.Contains(dataSrc)) {
                    _view.DataSourceCollectionSelectedItem = dataSrc;
                    return;
                }
            }
        }
        public void InvalidateStateData() {
            UninitializeStateData();
        }

        public void HandleWizardWindowClosing(QueryBuilderWizard queryBuilder, object sender, CancelEventArgs e) {
        }

        public void CleanupAfterClose(QueryBuilderWizard queryBuilder) {
            UninitializeStateData();
        }

        private IQueryBuilderWizardState NextState {
            get {
                return _queryBuilderWizard.StateChooseDataType;
            }
        }


        #region -- Event Handlers --
        /// <summary>
        /// Writes the selection into stateful data before checking the change flag, so the flag
        /// reflects this choice; a changed source invalidates the data type step so it does not
        /// keep results from the old source.
        /// </summary>
        private void HandleNavigateNext(object sender) {
            DataSource selectedDataSrc = _view.DataSourceCollectionSelectedItem;
            if (selectedDataSrc != null) { // Just in-case
                _queryBuilderWizard.StatefulData.DataSource = selectedDataSrc;

                if (_queryBuilderWizard.StatefulData.IsDataSourceChanged) {
                    NextState.InvalidateStateData();
                    _queryBuilderWizard.StatefulData.ResetDataSourceChangedFlag();
                }

                _queryBuilderWizard.ChangeWizardState(NextState);
            }
        }

        private void HandleNavigateBack(object sender) {
        }

        private void HandleNavigateFinish(object sender) {
        }

        /// <summary>
        /// Shows the repository browser modally under a wait cursor and restores the previous
        /// cursor once the dialog closes; the browser's OK callback does the actual adding.
        /// </summary>
        private void HandleNavigateDataSourceBrowser(object sender) {
            Cursor oldCursor = _queryBuilderWizard.WizardWindow.Cursor;
            _queryBuilderWizard.WizardWindow.Cursor = Cursors.Wait;

            ReportItemSelectionControl dataSourceBrowserUI = null;

            dataSourceBrowserUI = new ReportItemSelectionControl(
                Sdk.Constants.RdlObjectType.DataSource,
                _queryBuilderWizard.OwnerUIEngine,
                ReportItemSelectionControlOkHandler
            );

            dataSourceBrowserUI.Owner = _queryBuilderWizard.WizardWindow as Window;
            dataSourceBrowserUI.ShowDialog();

            _queryBuilderWizard.WizardWindow.Cursor = oldCursor;
        }

        /// <summary>
        /// Adds the picked repository element's data source to the report. Returns true in every
        /// case, including when the element yields no data source.
        /// </summary>
        private bool ReportItemSelectionControlOkHandler(ReportItemSelectionControl sender) {
            RepoElement repoElement = sender.SelectedRepoElement;
            if (repoElement != null) {
                DataSource rdlDataSrc = WizardStateUtils.RetrieveRdlDataSrcFromRepoElement(repoElement);
                if (rdlDataSrc != null) {
                    _queryBuilderWizard.ParentReport.DataSources.Add(rdlDataSrc);
                }
            }
            return true;
        }
        #endregion -- Event Handlers --

        /// <summary>
        /// A report without a data source collection leaves the state uninitialized, so it is
        /// retried on the next entry; the flag keeps the change handler from being subscribed
        /// twice.
        /// </summary>
        private void InitializeStateData() {
            if (!_isStateInitialized) {
                Report ownerReport = _queryBuilderWizard.ParentReport;
                if (ownerReport != null) {
                    _dataSrcs = ownerReport.DataSources;
                    if (_dataSrcs == null) {
                        return;
                    }
            
                    _view.DataSourceCollectionItemsSource = _dataSrcs;

                    if (_queryBuilderWizard.StatefulData.DataSource != null && _dataSrcs.Contains(_queryBuilderWizard.StatefulData.DataSource)) {
                        _view.DataSourceCollectionSelectedItem = _queryBuilderWizard.StatefulData.DataSource;
                    }
                    else {
                        if (_dataSrcs.Count > 0) {
                            _view.DataSourceCollectionSelectedIndex = 0;
                        }
                    }

                    UpdateNextButtonState();

                    _dataSrcs.CollectionChanged += _dataSrcs_CollectionChanged;

                    _isStateInitialized = true;
                }
            }
        }

        /// <summary>
        /// Unsubscribes before dropping the collection, so a later initialization does not add a
        /// second handler, and clears the remembered data source.
        /// </summary>
        private void UninitializeStateData() {
            if (_isStateInitialized) {
                _isStateInitialized = false;
                _dataSrcs.CollectionChanged -= _dataSrcs_CollectionChanged;
                _dataSrcs = null;

                _view.DataSourceCollectionItemsSource = null;
                _dataSrcs = null;
                _queryBuilderWizard.StatefulData.DataSource = null;
            }
        }

        /// <summary>
        /// Keeps the selection valid after the collection changes: a single remaining source is
        /// selected, and a selection past the end moves to the last item, so index 2 with two
        /// sources left becomes index 1.
        /// </summary>
        private void _dataSrcs_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            if (_dataSrcs.Count == 1) {
                _view.DataSourceCollectionSelectedIndex = 0;
            }
            else {
                if (_view.DataSourceCollectionSelectedIndex >= _dataSrcs.Count) {
                    _view.DataSourceCollectionSelectedIndex = _dataSrcs.Count - 1;
                }
            }
            UpdateNextButtonState();
        }

        /// <summary>
        /// Next depends only on the collection being non-empty, not on a selection.
        /// </summary>
        private void UpdateNextButtonState() {
            _view.NextButtonIsEnabled = (_dataSrcs != null && _dataSrcs.Count > 0);
        }
    }
}
