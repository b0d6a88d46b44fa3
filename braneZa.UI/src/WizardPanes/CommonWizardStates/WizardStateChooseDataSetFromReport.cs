/*
 * Shows the report's datasets in a list box as one wizard step and keeps Next enabled only while a
 * dataset is selected on screen. Each entry builds the list if needed, binds it to the report's
 * datasets and restores the stored choice. CleanupAfterClosed detaches and drops the list, so the
 * next entry builds a fresh one. The Next handler reads SelectedDataSetOnUI, and
 * InvalidateStateDataOverride forgets the stored choice.
 */
using System;
using System.Windows.Controls;

using TorriRa.Common;
using TorriRa.Logging;
using TorriRa.RDL;
using TorriRa.BusinessLayer;

namespace TorriRa.UI.WizardPanes.CommonWizardStates
{
    /// <summary>
    /// Wizard state that lists the datasets already in the report, and enables Next only while one
    /// is selected. What Next does is wired by the wizard's state factory.
    /// </summary>
    public class WizardStateChooseDataSetFromReport : WizardStateBaseWithEvents
    {
        private static readonly ILogger Logger = SDK.GetLogger(typeof(WizardStateChooseDataSetFromReport));

        private readonly IStateData _wizardData;
        private ListBox _dataSetList;

        #region Creation

        /// <summary>
        /// The report whose datasets are offered, and the dataset chosen from it.
        /// </summary>
        public interface IStateData
        {
            Report RdlReportWithDataSets { get; }
            DataSet SelectedRdlDataSetFromReport { get; set; }
        }

        public WizardStateChooseDataSetFromReport(IWizardControl ownerWizard, IStateData wizardData)
            : base(ownerWizard)
        {
            if (ownerWizard == null || wizardData == null)
            {
                throw new ArgumentNullException("Constructor parameters cannot be null");
            }

            _wizardData = wizardData;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Reads the list's current selection, not the stored one, so it is null before the first
        /// entry and after cleanup.
        /// </summary>
        internal DataSet SelectedDataSetOnUI
        {
            get { return _dataSetList == null ? null : _dataSetList.SelectedItem as DataSet; }
        }

        internal IStateData WizardData
        {
            get { return _wizardData; }
        }

        #endregion

        #region Overrides

        public override string LocalizedWizardStateTitle
        {
            get { return CommonResources.GetString("UIControl.WizardPanes.WizardStateTitleChooseDataSetFromReport"); }
        }

        public override void CleanupAfterClosed()
        {
            if (_dataSetList != null)
            {
                // Unhooking the handler and clearing ItemsSource remove the list's links to this
                // state and to the report's datasets before the list is dropped.
                _dataSetList.SelectionChanged -= DataSetList_SelectionChanged;
                _dataSetList.ItemsSource = null;
                _dataSetList = null;
            }
        }

        protected override void EnterWizardStateOverride()
        {
            Logger.Debug("Entering Wizard State: ChooseDataSetFromReport");
            if (_dataSetList == null)
            {
                // The list is created on the first entry, or again after cleanup; each dataset is
                // shown by its DisplayName property.
                _dataSetList = new ListBox();
                _dataSetList.DisplayMemberPath = "DisplayName";
                _dataSetList.SelectionChanged += DataSetList_SelectionChanged;
            }
            _dataSetList.ItemsSource = _wizardData.RdlReportWithDataSets.DataSets;
            // The dataset chosen on an earlier visit is selected again; the first visit selects
            // the first dataset.
            if (_wizardData.SelectedRdlDataSetFromReport != null)
            {
                _dataSetList.SelectedItem = _wizardData.SelectedRdlDataSetFromReport;
            }
            else if (_dataSetList.Items.Count > 0)
            {
                _dataSetList.SelectedIndex = 0;
            }
            OwnerWizard.SetWizardWindowContent(_dataSetList, null);
            // Back and Finish are off in this state, so only Next moves on. Next reflects whether
            // a selection took after the restore above.
            OwnerWizard.WizardWindow.IsNavigateBackEnabled = false;
            OwnerWizard.WizardWindow.IsNavigateFinishEnabled = false;
            OwnerWizard.WizardWindow.IsNavigateNextEnabled = (null != SelectedDataSetOnUI);
        }

        protected override void InvalidateStateDataOverride()
        {
            // With the stored choice cleared, the next entry falls back to selecting the first
            // dataset.
            _wizardData.SelectedRdlDataSetFromReport = null;
            ShouldInvalidateNextState = true;
        }

        #endregion

        private void DataSetList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Next is kept in step with every selection change, so clearing the selection disables
            // it.
            OwnerWizard.WizardWindow.IsNavigateNextEnabled = (null != SelectedDataSetOnUI);
        }
    }
}
