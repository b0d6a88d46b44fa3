/*
 * Drives the wizard step where the user picks which columns of the previously chosen tables go
 * into the query and attaches optional filters to them. On entry it builds the available columns
 * from the schema of each selected table and binds them, together with the shared chosen-column
 * collection in the wizard's stateful data, to the pane. The add and remove handlers move columns
 * between those two lists, keep a sensible highlight, and re-check whether Next may be enabled.
 * Moving on invalidates the properties step when the selection changed, and invalidating this step
 * clears the shared selection so it is rebuilt on the next entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.DataAccess;
using TorriRa.BusinessLayer.DataAccess.Schema;
using TorriRa.Logging;
using TorriRa.RDL;
using TorriRa.UI.ReportPropertyDialogs;

namespace TorriRa.UI.WizardPanes.QueryBuilder {
    public class QueryBuilderWizardStateChooseDataField : IQueryBuilderWizardState {
        private QueryBuilderWizard _queryBuilderWizard;
        private IQueryBuilderWizardStateChooseDataFieldView _view;
        /// <summary>
        /// Columns not yet chosen, built in InitializeState and bound to the view; it is a plain
        /// list, so the handlers call InvalidateAvailableFields after changing it.
        /// </summary>
        private List<QueryBuilderColumn> _availableColumns;
        /// <summary>
        /// Guards the add, remove and filter handlers, and makes InitializeState and
        /// UninitializeState each do their work once per cycle.
        /// </summary>
        private bool _isStateInitialized;

        private static ILogger s_logger;

        /// <summary>
        /// Creates the pane once and wires every view event; Add, Remove and Filter start disabled
        /// until a list selection enables them.
        /// </summary>
        public QueryBuilderWizardStateChooseDataField(QueryBuilderWizard queryBuilder) {
            _isStateInitialized = false;

            _queryBuilderWizard = queryBuilder;

            _view = new DatasetDataFieldPane();
            _view.AddDataFieldsIsEnabled = false;
            _view.RemoveDataFieldsIsEnabled = false;
            _view.ShowFilterIsEnabled = false;

            _view.NavigateBack += HandleNavigateBack;
            _view.NavigateFinish += HandleNavigateFinish;
            _view.NavigateNext += HandleNavigateNext;

            _view.AddDataFields += HandleAddDataFields;
            _view.RemoveDataFields += HandleRemoveDataFields;
            _view.ShowFilter += HandleShowFilter;

            _view.SelectedFieldsSelectionChanged += HandleSelectedFieldsSelectionChanged;
            _view.AvailableFieldsSelectionChanged += HandleAvailableFieldsSelectionChanged;
        }

        /// <summary>
        /// Shows the pane and builds the lists; if building fails, Next is disabled before the
        /// exception is rethrown, so the wizard cannot advance on half-built data.
        /// </summary>
        public void EnterQueryBuilderWizardState(QueryBuilderWizard queryBuilder) {
            _queryBuilderWizard.WizardWindow.SetWizardWindowView(_view);

            try {
                InitializeState();
            }
            catch (Exception) {
                _view.NextButtonIsEnabled = false;
                throw;
            }
        }

        public void InvalidateStateData() {
            UninitializeState();
        }

        public void HandleWizardWindowClosing(QueryBuilderWizard queryBuilder, object sender, CancelEventArgs e) {
        }

        public void CleanupAfterClose(QueryBuilderWizard queryBuilder) {
        }

        private IQueryBuilderWizardState NextState {
            get {
                return _queryBuilderWizard.StateSetProperties;
            }
        }

        private IQueryBuilderWizardState PreviousState {
            get {
                return _queryBuilderWizard.StateChooseDataType;
            }
        }

        private SchemaProvider SchemaProvider {
            get {
                return _queryBuilderWizard.StatefulData.SchemaProvider;
            }
        }

        /// <summary>
        /// Lives in the wizard's stateful data rather than here, so the chosen columns survive
        /// moving between steps and are what BuildSqlStatement reads.
        /// </summary>
        private ObservableCollection<QueryBuilderColumn> SelectedDataColumns {
            get {
                return _queryBuilderWizard.StatefulData.SelectedDataColumns;
            }
        }

        private void HandleAvailableFieldsSelectionChanged(object sender) {
            _view.AddDataFieldsIsEnabled = (_view.AvailableFieldsSelectedIndex >= 0);
        }

        /// <summary>
        /// A selection in the chosen list enables both Remove and Filter, because the filter dialog
        /// works on the highlighted chosen column.
        /// </summary>
        private void HandleSelectedFieldsSelectionChanged(object sender) {
            bool selectedFieldIsSelected = _view.SelectedFieldsSelectedIndex >= 0;
            _view.RemoveDataFieldsIsEnabled = selectedFieldIsSelected;
            _view.ShowFilterIsEnabled = selectedFieldIsSelected;
        }

        /// <summary>
        /// Advances only when at least one column is chosen. If the stateful data reports the
        /// chosen columns changed, the properties step is invalidated first and the flag reset, so
        /// that step rebuilds from the new columns instead of reusing its old data.
        /// </summary>
        private void HandleNavigateNext(object sender) {
            if (CheckStateDataValidity()) {
                if (_queryBuilderWizard.StatefulData.IsSelectedDataColumnsChanged) {
                    NextState.InvalidateStateData();
                    _queryBuilderWizard.StatefulData.ResetSelectedDataColumnsChangedFlag();
                }
                _queryBuilderWizard.ChangeWizardState(NextState);
            }
        }

        private void HandleNavigateBack(object sender) {
            _queryBuilderWizard.ChangeWizardState(PreviousState);
        }

        private void HandleNavigateFinish(object sender) {
        }

        /// <summary>
        /// Moves every highlighted available column into the shared chosen collection. After a
        /// single move the highlight stays at the same index, clamped to the shortened list: with
        /// five columns, moving the last one at index 4 leaves four, so index 3 is highlighted.
        /// </summary>
        private void HandleAddDataFields(object sender) {
            if (!_isStateInitialized) {
                return;
            }
            if (0 > _view.AvailableFieldsSelectedIndex) {
                // If there is nothing to work with then bail out.
                return;
            }

            // If there are selected items then move them to the selected list.
            IList availableSelectedItems = _view.AvailableFieldsSelectedItems;
            if (availableSelectedItems != null && availableSelectedItems.Count > 0) {
                // copy the collection because our selected item collection is going to get modified in the editor
                availableSelectedItems = new ArrayList(availableSelectedItems);

                // remember the index before row deletion
                int availableSelectedIndex = _view.AvailableFieldsSelectedIndex;
                foreach (QueryBuilderColumn qbColumn in availableSelectedItems) {
                    if (qbColumn != null) {
                        // event handlers will make sure selected collection view will sync accordingly
                        _availableColumns.Remove(qbColumn);
                        SelectedDataColumns.Add(qbColumn);
                    }
                }

                // let's refresh datafields in the editor
                _view.InvalidateAvailableFields();

                // now find the selected item
                if (availableSelectedItems.Count == 1) {
                    // Uses the count after removal; when several items were moved, the highlight
                    // is left to the view.
                    _view.AvailableFieldsSelectedIndex = QueryBuilderWizardUtils.CalculateNewSelectedIndexAfterSingleRemoveOnList(
                        _availableColumns.Count,
                        availableSelectedIndex
                        );
                }

                UpdateNextButtonState();
            }
        }

        /// <summary>
        /// Reverse of the add handler: chosen columns go back to the available list, appended at
        /// its end rather than re-sorted, and their filters stay on the column objects.
        /// </summary>
        private void HandleRemoveDataFields(object sender) {
            if (!_isStateInitialized) {
                return;
            }
            if (0 > _view.SelectedFieldsSelectedIndex) {
                // If there is nothing to work with then bail out.
                return;
            }

            // If there are selected items then move them to the available list.
            IList selectedItems = _view.SelectedFieldsSelectedItems;
            if (selectedItems != null && selectedItems.Count > 0) {
                // copy the collection because our selected item collection is going to get modified in the editor
                selectedItems = new ArrayList(selectedItems);

                // remember the index before row deletion
                int selectedItemsIndex = _view.SelectedFieldsSelectedIndex;
                foreach (QueryBuilderColumn qbColumn in selectedItems) {
                    if (qbColumn != null) {
                        SelectedDataColumns.Remove(qbColumn);
                        // event handlers will make sure selected collection view will sync accordingly
                        _availableColumns.Add(qbColumn);
                    }
                }

                // let's refresh datafields in the editor
                _view.InvalidateAvailableFields();

                // now find the selected item
                if (selectedItems.Count == 1) {
                    // Example: with three chosen columns, removing index 0 leaves two, so index 0
                    // stays highlighted; removing the only column gives -1, which clears the
                    // highlight.
                    _view.SelectedFieldsSelectedIndex = QueryBuilderWizardUtils.CalculateNewSelectedIndexAfterSingleRemoveOnList(
                        SelectedDataColumns.Count,
                        selectedItemsIndex
                        );
                }

                UpdateNextButtonState();
            }
        }

        /// <summary>
        /// Edits the filter of the single highlighted chosen column. The dialog is pre-filled from
        /// an existing filter; on confirmation a non-blank trimmed value updates or creates the
        /// filter, while a blank or whitespace-only value removes it.
        /// </summary>
        private void HandleShowFilter(object sender) {
            if (!_isStateInitialized) {
                return;
            }
            QueryBuilderColumn qbColumn = _view.SelectedFieldsSelectedItem;
            if (qbColumn != null) {
                DatasetFilterDialog dialog = new DatasetFilterDialog();
                if (qbColumn.Filter != null) {
                    dialog.SelectedRelation = qbColumn.Filter.RelationType;
                    dialog.ValueText = qbColumn.Filter.Value;
                }

                Nullable<bool> dialogResult = dialog.ShowDialog();
                // Proceeds only when the dialog returned true; false or null leaves the filter as
                // it was.
                if (dialogResult.GetValueOrDefault() && dialogResult.HasValue) {
                    string filterValue = null;

                    if (dialog.ValueText != null) {
                        filterValue = dialog.ValueText.Trim();
                    }

                    if (filterValue != null && filterValue.Length > 0) {
                        if (qbColumn.Filter != null) {
                            qbColumn.Filter.RelationType = dialog.SelectedRelation;
                            qbColumn.Filter.Value = filterValue;
                        }
                        else {
                            qbColumn.Filter = new QueryBuilderFilter(qbColumn, dialog.SelectedRelation, filterValue);
                        }
                    }
                    else {
                        qbColumn.Filter = null;
                    }

                    // Redraws the chosen list after its filter changed.
                    _view.InvalidateSelectedFields();
                }
            }
        }

        /// <summary>
        /// Runs only while not initialized and only once a schema provider exists; without one the
        /// state stays uninitialized and is retried on the next entry, but Next is still
        /// re-evaluated.
        /// </summary>
        private void InitializeState() {
            if (!_isStateInitialized) {
                if (SchemaProvider != null) {
                    QueryBuilderStatefulData statefullData = _queryBuilderWizard.StatefulData;
                    if (statefullData.SelectedDataTables != null && statefullData.SelectedDataTables.Count > 0) {
                        // The available list is built only when nothing is chosen yet; entering
                        // uninitialized with chosen columns already present throws, which
                        // EnterQueryBuilderWizardState turns into a disabled Next button.
                        if (SelectedDataColumns.Count <= 0) {
                            IList<QueryBuilderTable> selectedQueryTables = statefullData.SelectedDataTables;
                            List<System.Data.DataTable> dataTables = new List<System.Data.DataTable>(selectedQueryTables.Count);
                            int totalAvailableColumnCount = 0;
                            System.Data.DataTable schemaTable;

                            // The first pass fetches every table's schema to size the list; a null
                            // schema is still stored, so dataTables stays index-aligned with
                            // selectedQueryTables for the second pass.
                            foreach (QueryBuilderTable queryTable in selectedQueryTables) {
                                schemaTable = queryTable.GetSchema(SchemaProvider);
                                if (schemaTable != null) {
                                    totalAvailableColumnCount += schemaTable.Columns.Count;
                                }
                                dataTables.Add(schemaTable);
                            }
                            _availableColumns = new List<QueryBuilderColumn>(totalAvailableColumnCount);

                            for (int queryTableIndex = 0; queryTableIndex < selectedQueryTables.Count; queryTableIndex++) {
                                if (dataTables[queryTableIndex] != null) {
                                    foreach (System.Data.DataColumn col in dataTables[queryTableIndex].Columns) {
                                        if (col != null) {
                                            // Each column keeps a reference to its query table,
                                            // which BuildSqlStatement later uses to group columns
                                            // by table.
                                            _availableColumns.Add(new QueryBuilderColumn(selectedQueryTables[queryTableIndex], col));
                                        }
                                    }
                                }
                            }

                            // Sorted with SortQueryBuilderColumn; columns moved back by the remove
                            // handler are appended and do not keep this order.
                            _availableColumns.Sort(new SortQueryBuilderColumn());
                        }
                        else {
                            throw new Exception("selected columns exist during non-initialized state, not implemented yet");
                        }
                    }
                    else {
                        // With no tables chosen, an empty list keeps the view bound and Next
                        // disabled.
                        _availableColumns = new List<QueryBuilderColumn>();
                    }

                    _view.AvailableFieldsItemsSource = _availableColumns;
                    _view.SelectedFieldsItemsSource = SelectedDataColumns;

                    _view.InvalidateAvailableFields();
                    _isStateInitialized = true;
                }
                UpdateNextButtonState();
            }
        }

        /// <summary>
        /// Unbinds both lists and clears the shared chosen collection, so the next entry rebuilds
        /// the available list from scratch and meets the empty-selection requirement in
        /// InitializeState.
        /// </summary>
        private void UninitializeState() {
            if (_isStateInitialized) {
                _isStateInitialized = false;
                _view.AvailableFieldsItemsSource = null;
                _view.SelectedFieldsItemsSource = null;

                if (SelectedDataColumns.Count > 0) {
                    SelectedDataColumns.Clear();
                }
            }
        }

        private void UpdateNextButtonState() {
            _view.NextButtonIsEnabled = CheckStateDataValidity();
        }

        /// <summary>
        /// The only rule for leaving this step: at least one column chosen.
        /// </summary>
        private bool CheckStateDataValidity() {
            return (SelectedDataColumns != null && SelectedDataColumns.Count > 0);
        }

        /// <summary>
        /// Lazily creates one logger, shared by all instances through the static field.
        /// </summary>
        private ILogger Logger {
            get {
                if (s_logger == null) {
                    return s_logger = SDK.GetLogger(GetType());
                }
                return s_logger;
            }
        }
    }
}
