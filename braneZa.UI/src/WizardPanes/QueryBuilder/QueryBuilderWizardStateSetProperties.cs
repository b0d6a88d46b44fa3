using System;
using System.ComponentModel;
using TorriRa.BusinessLayer.Report;
using TorriRa.Common;
using TorriRa.RDL;
using TorriRa.RDL.DataAccess;

namespace TorriRa.UI.WizardPanes.QueryBuilder {
    /// <summary>
    /// Last wizard step: name and label the dataset, then Finish builds the SQL from the picked
    /// tables and fields and adds the dataset to the report.
    /// </summary>
    public class QueryBuilderWizardStateSetProperties : IQueryBuilderWizardState {
        private QueryBuilderWizard _queryBuilderWizard;
        private IQueryBuilderWizardStateSetPropertiesView _view;

        public QueryBuilderWizardStateSetProperties(QueryBuilderWizard queryBuilder) {
            _queryBuilderWizard = queryBuilder;

            _view = new DatasetPropertiesPane();
            _view.NavigateBack += HandleNavigateBack;
            _view.NavigateFinish += HandleNavigateFinish;
            _view.DatasetLabelChanged += HandleDatasetLabelChanged;
        }

        /// <summary>
        /// The dataset name is given once, unique in the report and made from the data source's
        /// name; the label starts as that name.
        /// </summary>
        public void EnterQueryBuilderWizardState(QueryBuilderWizard queryBuilder) {
            _queryBuilderWizard.WizardWindow.SetWizardWindowView(_view);

            QueryBuilderStatefulData statefulData = _queryBuilderWizard.StatefulData;
            if (statefulData.DatasetName == null) {
                statefulData.DatasetName = _queryBuilderWizard.ParentReport.DefaultName(IdentifiableKeyType.Name,
                                                                                        IdentifiableElementType.DataSet,
                                                                                        CommonResources.FormatString("Designer.Dataset.DefaultNameFmt", statefulData.DataSource.DisplayName));
                statefulData.DatasetLabel = statefulData.DatasetName;
            }
            _view.DatasetNameText = statefulData.DatasetName;
            _view.DatasetLabelText = statefulData.DatasetLabel;
            UpdateFinishButtonState();
        }

        public void InvalidateStateData() {
            // The name and label do not depend on the picked fields, so they are kept.
        }

        public void HandleWizardWindowClosing(QueryBuilderWizard queryBuilder, object sender, CancelEventArgs e) {
            // Closing is always allowed; a cancel simply adds no dataset.
        }

        public void CleanupAfterClose(QueryBuilderWizard queryBuilder) {
            // This step holds no data of its own.
        }

        private void HandleDatasetLabelChanged(object sender) {
            _queryBuilderWizard.StatefulData.DatasetLabel = _view.DatasetLabelText;
            UpdateFinishButtonState();
        }

        private void HandleNavigateBack(object sender) {
            _queryBuilderWizard.ChangeWizardState(_queryBuilderWizard.StateChooseDataField);
        }

        /// <summary>
        /// A failure leaves the window open with the error shown, so the user can go back.
        /// </summary>
        private void HandleNavigateFinish(object sender) {
            QueryBuilderStatefulData statefulData = _queryBuilderWizard.StatefulData;
            try {
                string commandText = QueryBuilderWizardUtils.BuildSqlStatement(_queryBuilderWizard);
                QueryBuilderWizardUtils.CreateAndAddDataSet(_queryBuilderWizard.ParentReport,
                                                            statefulData.DatasetName,
                                                            statefulData.DatasetLabel.Trim(),
                                                            statefulData.DataSource.Name,
                                                            commandText,
                                                            statefulData.DatasetCommandType);
            }
            catch (DataAccessException ex) {
                MessageBoxTools.ShowOKMessage(ex.Message, MessageBoxTools.MessageBoxType.Information);
                return;
            }
            catch (Exception ex) {
                MessageBoxTools.ShowOKMessage(ex, MessageBoxTools.MessageBoxType.Error);
                return;
            }
            _queryBuilderWizard.Close(QueryBuilderResult.Finished);
        }

        private void UpdateFinishButtonState() {
            string label = _view.DatasetLabelText;
            _view.FinishButtonIsEnabled = (label != null && label.Trim().Length > 0);
        }
    }
}
