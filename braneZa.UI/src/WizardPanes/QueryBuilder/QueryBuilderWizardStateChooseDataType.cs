/*
 * Lists the objects of one data type, read from the shared SchemaProvider through a visitor, and
 * lets the user move rows into the shared SelectedDataTables as QueryBuilderTable entries. The
 * pane is built once in the constructor and bound to data on first entry; _isStateInitialized
 * guards that binding, and UninitializeState drops it when the data source changes or the window
 * closes, so the next entry loads afresh. Add, remove and selection events keep the Add, Remove
 * and Next buttons in step with the lists. Next invalidates the field step when the picked objects
 * changed and sets the dataset's command type before moving on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using TorriRa.BusinessLayer.DataAccess.Schema;

namespace TorriRa.UI.WizardPanes.QueryBuilder {
    /// <summary>
    /// Second wizard step: pick tables, views, stored procedures or table functions of the chosen
    /// data source. The picked objects go into the shared SelectedDataTables.
    /// </summary>
    public class QueryBuilderWizardStateChooseDataType : IQueryBuilderWizardState {
        private QueryBuilderWizard _queryBuilderWizard;
        private IQueryBuilderWizardStateChooseDataTypeView _view;
        /// <summary>
        /// True while the pane's lists are bound; set only at the end of a successful
        /// InitializeState, so a load that throws leaves it false and the next entry tries again.
        /// </summary>
        private bool _isStateInitialized;

        public QueryBuilderWizardStateChooseDataType(QueryBuilderWizard queryBuilder) {
            _queryBuilderWizard = queryBuilder;
            _isStateInitialized = false;

            _view = new DatasetDataTypePane();
            // Nothing is highlighted in either list yet, so both buttons start disabled.
            _view.AddDataTablesIsEnabled = false;
            _view.RemoveDataTablesIsEnabled = false;

            _view.NavigateNext += HandleNavigateNext;
            _view.NavigateBack += HandleNavigateBack;
            _view.DataTypeSelectionChanged += HandleDataTypeSelectionChanged;
            _view.AddDataTables += HandleAddDataTables;
            _view.RemoveDataTables += HandleRemoveDataTables;
            _view.SelectedTablesSelectionChanged += HandleSelectedTablesSelectionChanged;
            _view.AvailableTablesSelectionChanged += HandleAvailableTablesSelectionChanged;
        }

        public void EnterQueryBuilderWizardState(QueryBuilderWizard queryBuilder) {
            // The pane is shown before loading, so this step stays on screen even when the load
            // fails.
            _queryBuilderWizard.WizardWindow.SetWizardWindowView(_view);

            try {
                InitializeState();
            }
            catch (Exception) {
                // Next is disabled first; the rethrown exception is then shown to the user by
                // ChangeWizardState.
                _view.NextButtonIsEnabled = false;
                throw;
            }
        }

        /// <summary>
        /// Called when the data source changed: the picked tables belonged to the old source.
        /// </summary>
        public void InvalidateStateData() {
            // Unbinding makes the next entry reload the lists, now from the new data source.
            UninitializeState();
            if (SelectedDataTables.Count > 0) {
                SelectedDataTables.Clear();
            }
        }

        public void HandleWizardWindowClosing(QueryBuilderWizard queryBuilder, object sender, CancelEventArgs e) {
            // Closing is always allowed from this step.
        }

        public void CleanupAfterClose(QueryBuilderWizard queryBuilder) {
            UninitializeState();
        }

        private void UninitializeState() {
            if (_isStateInitialized) {
                _isStateInitialized = false;
                // Only the two table lists are unbound; the data type list is set again by the
                // next InitializeState.
                _view.AvailableTablesItemsSource = null;
                _view.SelectedTablesItemsSource = null;
            }
        }

        private IList<QueryBuilderTable> SelectedDataTables {
            get { return _queryBuilderWizard.StatefulData.SelectedDataTables; }
        }

        private void InitializeState() {
            if (!_isStateInitialized) {
                // The shared list object itself is handed to the pane; adding and removing below
                // change that same list.
                _view.SelectedTablesItemsSource = _queryBuilderWizard.StatefulData.SelectedDataTables;
                _view.DataTypeItemsSource = QueryDataType.GetAllTypes();
                // Each new binding starts on Tables and loads that list directly, because
                // HandleDataTypeSelectionChanged ignores changes while _isStateInitialized is
                // still false.
                _view.DataTypeSelectedItem = QueryDataType.Tables;
                LoadAvailableTables(QueryDataType.Tables);
                _isStateInitialized = true;
            }
            // Runs on every entry, since the shared selection may have been cleared or changed
            // while this step was not shown.
            UpdateNextButtonState();
        }

        private void LoadAvailableTables(QueryDataType dataType) {
            // The visitor picks GetTables, GetViews, GetProcedures or GetTableValuedFunctions by
            // the data type; the rows are copied into a list so the pane's items are DataRow
            // objects.
            DataTable schemaTable = (DataTable)dataType.AcceptVisitor(new SchemaListVisitor(), _queryBuilderWizard.StatefulData.SchemaProvider);
            List<DataRow> rows = new List<DataRow>(schemaTable.Rows.Count);
            foreach (DataRow row in schemaTable.Rows) {
                rows.Add(row);
            }
            _view.AvailableTablesItemsSource = rows;
            _view.InvalidateAvailableTables(dataType);
            // A freshly loaded list has nothing highlighted, so Add stays disabled until the user
            // selects a row.
            _view.AddDataTablesIsEnabled = false;
        }

        #region -- Event Handlers --
        private void HandleDataTypeSelectionChanged(object sender) {
            // Changes raised while InitializeState sets the type are skipped, so Tables is loaded
            // only once there.
            if (_isStateInitialized && _view.DataTypeSelectedItem != null) {
                LoadAvailableTables(_view.DataTypeSelectedItem);
            }
        }

        private void HandleAvailableTablesSelectionChanged(object sender) {
            // An index of -1 means no row is highlighted.
            _view.AddDataTablesIsEnabled = (_view.AvailableTablesSelectedIndex >= 0);
        }

        private void HandleSelectedTablesSelectionChanged(object sender) {
            _view.RemoveDataTablesIsEnabled = (_view.SelectedTablesSelectedIndex >= 0);
        }

        /// <summary>
        /// Each highlighted row becomes a QueryBuilderTable of the current data type; a row that
        /// is already picked is not added twice.
        /// </summary>
        private void HandleAddDataTables(object sender) {
            QueryDataType dataType = _view.DataTypeSelectedItem;
            IList availableSelectedItems = _view.AvailableTablesSelectedItems;
            if (dataType == null || availableSelectedItems == null || availableSelectedItems.Count == 0) {
                return;
            }

            // A snapshot of the highlighted rows is iterated, so later changes to the pane's
            // selection do not disturb the loop.
            foreach (DataRow row in new ArrayList(availableSelectedItems)) {
                bool isAlreadySelected = false;
                foreach (QueryBuilderTable table in SelectedDataTables) {
                    // A duplicate is found by DataRow reference, not by comparing schema and name.
                    if (table.SchemaRow == row) {
                        isAlreadySelected = true;
                        break;
                    }
                }
                if (!isAlreadySelected) {
                    // Each table takes the data type shown at this moment, so one selection can
                    // mix tables, views and functions.
                    SelectedDataTables.Add(new QueryBuilderTable(dataType, row));
                }
            }
            _view.UnselectAllAvailableTables();
            UpdateNextButtonState();
        }

        private void HandleRemoveDataTables(object sender) {
            IList selectedItems = _view.SelectedTablesSelectedItems;
            if (selectedItems == null || selectedItems.Count == 0) {
                return;
            }

            // Read before removing, as the starting point for the new selection after a single
            // removal.
            int selectedIndex = _view.SelectedTablesSelectedIndex;
            selectedItems = new ArrayList(selectedItems);
            foreach (QueryBuilderTable table in selectedItems) {
                SelectedDataTables.Remove(table);
            }

            // After one removal the new index comes from the remaining count and the old index;
            // after several, nothing stays selected.
            if (selectedItems.Count == 1) {
                _view.SelectedTablesSelectedIndex = QueryBuilderWizardUtils.CalculateNewSelectedIndexAfterSingleRemoveOnList(
                    SelectedDataTables.Count,
                    selectedIndex
                    );
            }
            else {
                _view.UnselectAllSelectedTables();
            }
            UpdateNextButtonState();
        }

        /// <summary>
        /// A changed table choice invalidates the field step, whose columns came from the old
        /// tables. A single stored procedure is run as a stored procedure command.
        /// </summary>
        private void HandleNavigateNext(object sender) {
            // Next does nothing unless the selection passes the same check that enables the
            // button.
            if (CheckStateDataValidity()) {
                QueryBuilderStatefulData statefulData = _queryBuilderWizard.StatefulData;
                // The flag is reset only after invalidating, so going back and forth without
                // changing tables keeps the chosen fields.
                if (statefulData.IsSelectedDataTablesChanged) {
                    _queryBuilderWizard.StateChooseDataField.InvalidateStateData();
                    statefulData.ResetSelectedDataTablesChangedFlag();
                }
                // The validity check allows a stored procedure only as the sole entry, so the
                // first entry decides: a single procedure gives StoredProcedure, any other
                // selection gives Text.
                statefulData.DatasetCommandType = ReferenceEquals(SelectedDataTables[0].DataType, QueryDataType.StoredProcedures)
                    ? CommandType.StoredProcedure
                    : CommandType.Text;
                _queryBuilderWizard.ChangeWizardState(_queryBuilderWizard.StateChooseDataField);
            }
        }

        private void HandleNavigateBack(object sender) {
            _queryBuilderWizard.ChangeWizardState(_queryBuilderWizard.StateChooseDataSrc);
        }

        #endregion -- Event Handlers --

        private void UpdateNextButtonState() {
            _view.NextButtonIsEnabled = CheckStateDataValidity();
        }

        /// <summary>
        /// At least one object must be picked, and a stored procedure can only be queried alone.
        /// </summary>
        private bool CheckStateDataValidity() {
            if (SelectedDataTables.Count == 0) {
                return false;
            }
            // Example: a table with a procedure fails, one procedure alone passes, two views pass.
            if (SelectedDataTables.Count > 1) {
                foreach (QueryBuilderTable table in SelectedDataTables) {
                    // Comparing by reference works because the private constructor leaves only the
                    // four static instances.
                    if (ReferenceEquals(table.DataType, QueryDataType.StoredProcedures)) {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Reads the list of objects of one data type from the SchemaProvider passed as data.
        /// </summary>
        private sealed class SchemaListVisitor : IQueryDataTypeVisitor {
            public object VisitingTableType(QueryDataType dataType, object visitorSpecificData) {
                return ((SchemaProvider)visitorSpecificData).GetTables();
            }

            public object VisitingViewType(QueryDataType dataType, object visitorSpecificData) {
                return ((SchemaProvider)visitorSpecificData).GetViews();
            }

            public object VisitingStoredProcedureType(QueryDataType dataType, object visitorSpecificData) {
                return ((SchemaProvider)visitorSpecificData).GetProcedures();
            }

            public object VisitingTableFunctionType(QueryDataType dataType, object visitorSpecificData) {
                return ((SchemaProvider)visitorSpecificData).GetTableValuedFunctions();
            }
        }
    }
}
