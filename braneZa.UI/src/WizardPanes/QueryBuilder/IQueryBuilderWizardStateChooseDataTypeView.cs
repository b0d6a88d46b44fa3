/*
 * View for choosing a query data type and its tables. It raises events for navigation, data type
 * selection changes, adding and removing tables, and selection changes in the available and
 * selected table lists. Available tables are data rows, while chosen tables are QueryBuilderTable
 * items in an ObservableCollection. Setters let a caller enable Next, Add and Remove and set each
 * list's source, selection and index.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Collections;

namespace TorriRa.UI.WizardPanes.QueryBuilder
{
    public interface IQueryBuilderWizardStateChooseDataTypeView
    {
        event QueryBuilderWizardEventHandler NavigateNext;
        event QueryBuilderWizardEventHandler NavigateBack;
        event QueryBuilderWizardEventHandler NavigateFinish;

        event QueryBuilderWizardEventHandler DataTypeSelectionChanged;

        event QueryBuilderWizardEventHandler AddDataTables;
        event QueryBuilderWizardEventHandler RemoveDataTables;

        event QueryBuilderWizardEventHandler SelectedTablesSelectionChanged;
        event QueryBuilderWizardEventHandler AvailableTablesSelectionChanged;

        bool NextButtonIsEnabled { get; set; }

        // Toolbox button status setter
        bool AddDataTablesIsEnabled { get; set; }
        bool RemoveDataTablesIsEnabled { get; set; }

        ICollection<QueryDataType> DataTypeItemsSource { get; set; }
        // By settings these properties, UI will the display corresponding item as selected
        QueryDataType DataTypeSelectedItem { get; set; }
        int DataTypeSelectedIndex { get; set; }

        /// <summary>
        /// Holds System.Data rows, unlike the selected list, which holds QueryBuilderTable items.
        /// </summary>
        ICollection<DataRow> AvailableTablesItemsSource { get; set; }
        IList AvailableTablesSelectedItems { get; }
        int AvailableTablesSelectedIndex { get; set; }
        /// <summary>
        /// Receives the data type whose tables the available list should show.
        /// </summary>
        void InvalidateAvailableTables(QueryDataType currentDataType);
        void UnselectAllAvailableTables();

        /// <summary>
        /// As an ObservableCollection, this list raises notifications when tables are added or
        /// removed.
        /// </summary>
        ObservableCollection<QueryBuilderTable> SelectedTablesItemsSource { get; set; }
        IList SelectedTablesSelectedItems { get; }
        int SelectedTablesSelectedIndex { get; set; }
        /// <summary>
        /// Each table list has its own unselect-all method.
        /// </summary>
        void UnselectAllSelectedTables();
    }
}
