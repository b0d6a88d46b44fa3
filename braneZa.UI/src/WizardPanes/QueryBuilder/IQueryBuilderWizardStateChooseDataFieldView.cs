/*
 * View for choosing data fields in the query builder. It raises events for navigation, for adding
 * and removing fields, for showing a filter, and for selection changes in either list. Setters let
 * a caller enable buttons and set each list's source, selection and index. Available fields are a
 * plain ICollection, while selected fields are an ObservableCollection, whose changes raise
 * collection notifications.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace TorriRa.UI.WizardPanes.QueryBuilder
{
    public interface IQueryBuilderWizardStateChooseDataFieldView
    {
        event QueryBuilderWizardEventHandler NavigateNext;
        event QueryBuilderWizardEventHandler NavigateBack;
        event QueryBuilderWizardEventHandler NavigateFinish;

        event QueryBuilderWizardEventHandler AddDataFields;
        event QueryBuilderWizardEventHandler RemoveDataFields;
        event QueryBuilderWizardEventHandler ShowFilter;
        
        event QueryBuilderWizardEventHandler SelectedFieldsSelectionChanged;
        event QueryBuilderWizardEventHandler AvailableFieldsSelectionChanged;
        
        bool NextButtonIsEnabled { get; set; }

        // Toolbox button status setter
        bool AddDataFieldsIsEnabled { get; set; }
        bool RemoveDataFieldsIsEnabled { get; set; }
        bool ShowFilterIsEnabled { get; set; }

        ICollection<QueryBuilderColumn> AvailableFieldsItemsSource { get; set; }
        /// <summary>
        /// This selection can only be read, and only the index is settable.
        /// </summary>
        IList AvailableFieldsSelectedItems { get; }
        int AvailableFieldsSelectedIndex { get; set; }

        ObservableCollection<QueryBuilderColumn> SelectedFieldsItemsSource { get; set; }
        IList SelectedFieldsSelectedItems { get; }
        /// <summary>
        /// A single settable selected field, held alongside the multi-selection list.
        /// </summary>
        QueryBuilderColumn SelectedFieldsSelectedItem { get; set; }
        int SelectedFieldsSelectedIndex { get; set; }

        void InvalidateAvailableFields();
        void InvalidateSelectedFields();
    }
}
