using System;
using TorriRa.Logging;
using TorriRa.BusinessLayer;
using TorriRa.RDL;
using TorriRa.UI.WizardPanes.CommonWizardStates;

namespace TorriRa.UI.WizardPanes.MatrixWizard
{
    /// <summary>
    /// Wires event handlers onto the states of the matrix wizard that adds a matrix to the open
    /// report. The matrix editor's Back and entry handlers come from
    /// MatrixReportWizardStateFactory, so both matrix wizards share that behaviour.
    /// </summary>
    internal static class MatrixWizardStateFactory
    {
        private static readonly ILogger Logger = SDK.GetLogger(typeof(MatrixWizardStateFactory));

        public static WizardStateChooseDataSetFromReport CreateStateChooseDataSetFromReport(MatrixWizardControl ownerWizard, WizardStateChooseDataSetFromReport.IStateData wizardData)
        {
            var state = new WizardStateChooseDataSetFromReport(ownerWizard, wizardData);
            state.WizardNavigateNext += stateChooseDataSetFromReport_WizardNavigateNext;
            return state;
        }

        public static MatrixWizardStateMatrixEditor CreateStateMatrixEditor(MatrixWizardControl ownerWizard,
                                                                            MatrixWizardStateMatrixEditor.IStateData wizardData,
                                                                            IWizardCommandManager cmdManager)
        {
            var state = new MatrixWizardStateMatrixEditor(ownerWizard, wizardData, cmdManager);
            state.EnteredState += MatrixReportWizardStateFactory.stateChooseMatrixEditor_EnteredState;
            state.WizardNavigateBack += MatrixReportWizardStateFactory.stateChooseMatrixEditor_WizardNavigateBack;
            state.WizardNavigateFinish += stateMatrixEditor_WizardNavigateFinish;
            return state;
        }

        /// <summary>
        /// The matrix is already in the open report, so finishing only closes the wizard; the
        /// wizard control then fits the body to the matrix.
        /// </summary>
        private static void stateMatrixEditor_WizardNavigateFinish(IWizardState s)
        {
            s.OwnerWizard.CloseWizard(WizardResult.Finished);
        }

        /// <summary>
        /// Sets a milestone, records the selection and adds the matrix bound to the chosen dataset;
        /// a failure undoes back to the milestone and stays in this state.
        /// </summary>
        private static void stateChooseDataSetFromReport_WizardNavigateNext(IWizardState s)
        {
            var state = (WizardStateChooseDataSetFromReport)s;
            DataSet selectedDataSet = state.SelectedDataSetOnUI;
            if (selectedDataSet == null)
            {
                state.OwnerWizard.WizardWindow.IsNavigateNextEnabled = false;
                return;
            }

            var wizard = (MatrixWizardControl)state.OwnerWizard;
            var wizardData = (MatrixWizardData)state.WizardData;
            IWizardState nextState = wizard.WizardStateMatrixEditor;

            wizard.WizardCommandManager.AddMilestone();
            wizardData.SelectedRdlDataSetFromReport = selectedDataSet;
            nextState.InvalidateStateData();

            try
            {
                MatrixReportWizardStateFactory.CreateAndAddMatrix(wizard, selectedDataSet, wizardData);
            }
            catch (Exception ex)
            {
                Logger.Error("stateChooseDataSetFromReport_WizardNavigateNext() error when preparing data for next state: " + ex.Message);
                wizard.WizardCommandManager.UndoUpToLastMilestone(true);
                MessageBoxTools.ShowOKMessage(ex, MessageBoxTools.MessageBoxType.Error);
                return;
            }

            // Set only after success, so the matrix editor enables Back.
            wizardData.CanReselectDataset = true;
            state.OwnerWizard.ChangeWizardState(nextState);
        }
    }
}
