/*
 * Builds the matrix wizard's library data-source, library data-set and matrix editor states and
 * wires static handlers to their events; these handlers carry the wizard forward and back.
 * Choosing a data source stores it and moves to the data-set state. Choosing a data set, or
 * creating new data, records an undo milestone in the wizard's command manager, builds a default
 * matrix bound to the data set and moves to the editor. Failures undo to that milestone and show
 * the error, and Back from the editor undoes the same milestone and drops the matrix. The handlers
 * cast the owner wizard to MatrixReportWizardControl and the state data to MatrixReportWizardData.
 */
using System;
using TorriRa.Logging;
using TorriRa.BusinessLayer;
using TorriRa.RDL;
using RDL = TorriRa.RDL;
using TorriRa.UI.Appearance;
using TorriRa.UI.Controls;
using TorriRa.UI.ReportControls;
using TorriRa.UI.WizardPanes;
using TorriRa.UI.WizardPanes.MatrixWizard;
using TorriRa.UI.WizardPanes.CommonWizardStates;

namespace TorriRa.UI.WizardPanes.MatrixWizard
{
    internal static class MatrixReportWizardStateFactory
    {   
        private static readonly ILogger Logger = SDK.GetLogger(typeof(MatrixReportWizardStateFactory));

        public static WizardStateChooseDataSrcFromLib CreateStateChooseDataSrcFromLib(IWizardControl ownerWizard,
                                                                                       WizardStateChooseDataSrcFromLib.IStateData wizardData)
        {
            var state = new WizardStateChooseDataSrcFromLib(ownerWizard, wizardData);

            state.WizardNavigateNext += stateChooseDataSrcFromLib_WizardNavigateNext;
            state.CreateNewData += stateChooseDataSrcFromLib_CreateNewData;

            return state;
        }

        public static WizardStateChooseDataSetFromLib CreateStateChooseDataSetFromLib(IWizardControl ownerWizard,
                                                                                       WizardStateChooseDataSetFromLib.IStateData wizardData)
        {
            var state = new WizardStateChooseDataSetFromLib(ownerWizard, wizardData);

            // Back from the data-set step only backtracks, without undoing to a milestone, unlike
            // Back from the editor.
            state.WizardNavigateBack += common_WizardNavigateBackWithoutUndoMilestone;
            state.WizardNavigateNext += stateChooseDataSetFromLib_WizardNavigateNext;

            return state;
        }

        public static MatrixWizardStateMatrixEditor CreateStateMatrixEditor(IWizardControl ownerWizard,
                                                                            MatrixWizardStateMatrixEditor.IStateData wizardData,
                                                                            IWizardCommandManager cmdManager)
        {
            var state = new MatrixWizardStateMatrixEditor(ownerWizard, wizardData, cmdManager);

            // EnteredState sets the editor's navigation buttons each time the editor is entered.
            state.EnteredState += stateChooseMatrixEditor_EnteredState;
            state.WizardNavigateBack += stateChooseMatrixEditor_WizardNavigateBack;
            state.WizardNavigateFinish += stateChooseMatrixEditor_WizardNavigateFinish;

            return state;
        }

        /// <summary>
        /// Shared Back handler that only returns to the previous state.
        /// </summary>
        private static void common_WizardNavigateBackWithoutUndoMilestone(IWizardState s)
        {
            s.OwnerWizard.BacktrackWizardState();
        }

        #region WizardStateChooseDataSrcFromLib event handlers
        /// <summary>
        /// Handles a request to create new data instead of picking a library source. It makes sure
        /// a report exists, records a milestone and lets WizardStateUtils create the data set. It
        /// then builds the matrix and jumps straight to the editor, skipping the data-set step. If
        /// no data set comes back, the wizard stays on this state.
        /// </summary>
        private static void stateChooseDataSrcFromLib_CreateNewData(IWizardState s)
        {
            var state = (WizardStateChooseDataSrcFromLib)s;
            var ownerWizard = GetMatrixReportWizardCtrl(s);
            var wizardData = GetMatrixReportWizardData(state);

            if (wizardData.RdlReportToAddMatrix == null)
            {
                wizardData.RdlReportToAddMatrix = ReportControl.CreateInitialReport();
            }

            var wizardMatrix = GetMatrixReportWizardCtrl(state);
            // The milestone is recorded before any command runs here, so a failure or a later Back
            // from the editor can undo everything done through the command manager from this
            // point.
            AddMilestoneInMatrixReportWizardCmdManager(wizardMatrix);

            DataSet newlyAddedRdlDataSet = WizardStateUtils.CreateAndAddNewData(wizardData.RdlReportToAddMatrix,
                                                                                state.OwnerWizard,
                                                                                ownerWizard.WizardCommandManager,
                                                                                ownerWizard.OwnerUIEngine);

            if (newlyAddedRdlDataSet != null)
            {
                try
                {
                    CreateAndAddMatrix(wizardMatrix, newlyAddedRdlDataSet, wizardData);
                }
                catch (Exception ex)
                {
                    Logger.Error("stateChooseDataSrcFromLib_CreateNewData() " + (ex != null ? ex.Message : ""));
                    // Only failures in matrix creation are caught; the undo rolls back to the
                    // milestone and removes it.
                    UndoUpToLastMilestoneInMatrixReportWizardCmdManager(state, removeMilestone: true);
                    MessageBoxTools.ShowOKMessage(ex, MessageBoxTools.MessageBoxType.Error);
                    return;
                }

                state.ShouldInvalidateNextState = true;
                // False disables Back in the editor, since this path never passed through the
                // data-set step.
                wizardData.CanReselectDataset = false;
                state.ChangeStateWithAutoInvalidate(wizardMatrix.WizardStateMatrixEditor);
            }
        }

        /// <summary>
        /// With no source selected, Next is refused and disabled. When the selected source is the
        /// same object already stored, the prepared data and later states are kept. Otherwise later
        /// states are marked for invalidation and the data is reprocessed before moving on.
        /// </summary>
        private static void stateChooseDataSrcFromLib_WizardNavigateNext(IWizardState s)
        {
            var state = (WizardStateChooseDataSrcFromLib)s;

            if (!stateChooseDataSrcFromLib_IsNavigateNextReady(state))
            {
                state.OwnerWizard.WizardWindow.IsNavigateNextEnabled = false;
                return;
            }
            if (!ReferenceEquals(state.WizardData.SelectedRepoDataSrcFromLib, state.SelectedDataSourceOnUI))
            {
                state.ShouldInvalidateNextState = true;

                try
                {
                    stateChooseDataSrcFromLib_PrepareDataForNextState(state);
                }
                catch (Exception ex)
                {
                    // On failure the wizard stays on this state after showing the error, with
                    // ShouldInvalidateNextState already set.
                    MessageBoxTools.ShowOKMessage(ex, MessageBoxTools.MessageBoxType.Error);
                    return;
                }
            }

            state.ChangeStateWithAutoInvalidate(GetNextState(state));
        }

        private static bool stateChooseDataSrcFromLib_IsNavigateNextReady(WizardStateChooseDataSrcFromLib state)
        {
            return null != state.SelectedDataSourceOnUI;
        }

        /// <summary>
        /// The selection is stored before ProcessDataInStateTransition is called with the shared
        /// data object as both arguments; a throw from either step is caught by the caller.
        /// </summary>
        private static void stateChooseDataSrcFromLib_PrepareDataForNextState(WizardStateChooseDataSrcFromLib state)
        {
            state.WizardData.SelectedRepoDataSrcFromLib = state.SelectedDataSourceOnUI;

            var wizardData = GetMatrixReportWizardData(state);
            WizardStateUtils.ProcessDataInStateTransition(wizardData, wizardData);
        }

        private static IWizardState GetNextState(WizardStateChooseDataSrcFromLib state)
        {
            return GetMatrixReportWizardCtrl(state).WizardStateChooseDataSetFromLib;
        }
        #endregion
        #region WizardStateChooseDataSetFromLib event handlers
        /// <summary>
        /// Unlike the data-source step, this handler always rebuilds. It records a milestone,
        /// invalidates later states and builds a new matrix from the selected data set, even if
        /// that data set was chosen before.
        /// </summary>
        private static void stateChooseDataSetFromLib_WizardNavigateNext(IWizardState s)
        {
            var state = (WizardStateChooseDataSetFromLib)s;

            if (!stateChooseDataSetFromLib_IsNavigateNextReady(state))
            {
                state.OwnerWizard.WizardWindow.IsNavigateNextEnabled = false;
                return;
            }

            AddMilestoneInMatrixReportWizardCmdManager(state);
            state.ShouldInvalidateNextState = true;

            try
            {
                stateChooseDataSetFromLib_PrepareDataForNextState(state);
            }
            catch (Exception ex)
            {
                // Rolls back what the data processing and matrix creation did through the command
                // manager and removes the milestone, leaving the wizard as it was before Next.
                UndoUpToLastMilestoneInMatrixReportWizardCmdManager(state, removeMilestone: true);
                MessageBoxTools.ShowOKMessage(ex, MessageBoxTools.MessageBoxType.Error);
                return;
            }

            // True lets the editor offer Back, which returns to this state.
            GetMatrixReportWizardData(state).CanReselectDataset = true;
            state.ChangeStateWithAutoInvalidate(GetNextState(state));
        }

        private static bool stateChooseDataSetFromLib_IsNavigateNextReady(WizardStateChooseDataSetFromLib state)
        {
            return null != state.SelectedDataSetOnUI;
        }

        /// <summary>
        /// ProcessDataAfterWizardStateChooseDataSetFromLib may replace the report through its ref
        /// argument, so the resulting report is written back before the matrix is placed in it.
        /// </summary>
        private static void stateChooseDataSetFromLib_PrepareDataForNextState(WizardStateChooseDataSetFromLib state)
        {
            var wizardMatrix = GetMatrixReportWizardCtrl(state);
            var wizardData = GetMatrixReportWizardData(state);
            wizardData.SelectedRepoDataSetFromLib = state.SelectedDataSetOnUI;

            RDL.Report reportUpdatedWithNewData = wizardData.RdlReportToAddMatrix;
            DataSet dataSetToBind = WizardStateUtils.ProcessDataAfterWizardStateChooseDataSetFromLib(ref reportUpdatedWithNewData,
                                                                                                     wizardData,
                                                                                                     wizardMatrix.WizardCommandManager);
            wizardData.RdlReportToAddMatrix = reportUpdatedWithNewData;

            CreateAndAddMatrix(wizardMatrix, dataSetToBind, wizardData);
        }

        private static IWizardState GetNextState(WizardStateChooseDataSetFromLib state)
        {
            return GetMatrixReportWizardCtrl(state).WizardStateMatrixEditor;
        }
        #endregion
        #region WizardStateMatrixEditor event handlers
        /// <summary>
        /// Opens the matrix's owner report as a template and closes the wizard as finished. It then
        /// asks RegionResizingLogic whether the body must change to fit the matrix's size and
        /// position in inches, and runs the returned command, if any, through the wizard's command
        /// manager.
        /// </summary>
        private static void stateChooseMatrixEditor_WizardNavigateFinish(IWizardState s)
        {
            var wizardMatrix = GetMatrixReportWizardCtrl(s);
            var state = (MatrixWizardStateMatrixEditor)s;
            Matrix matrixTemplate = state.WizardData.RdlMatrix;
            Report report = matrixTemplate.OwnerReport;
            state.OwnerWizard.OwnerUIEngine.OpenTemplateReport(report);
            state.OwnerWizard.CloseWizard(WizardResult.Finished);

            var cmd = UI.InteractionLogic.RegionResizingLogic.CheckRegionForRdlObjectFit(report, report.Body, matrixTemplate.Height.Inches,
                                                                                           matrixTemplate.Width.Inches, matrixTemplate.Top.Inches,
                                                                                           matrixTemplate.Left.Inches);
            if (cmd != null)
            {
                wizardMatrix.WizardCommandManager.DoCommand(cmd);
            }
        }

        /// <summary>
        /// Undoes back to the last milestone and removes it, clears the matrix reference in the
        /// shared data, then backtracks to the previous state.
        /// </summary>
        internal static void stateChooseMatrixEditor_WizardNavigateBack(IWizardState s)
        {
            UndoUpToLastMilestoneInMatrixReportWizardCmdManager(s, removeMilestone: true);
            var state = (MatrixWizardStateMatrixEditor)s;
            var wizardData = GetMatrixReportWizardData(state);
            wizardData.RdlMatrix = null;
            state.OwnerWizard.BacktrackWizardState();
        }

        /// <summary>
        /// In the editor, Finish is always available and Next never is. Back is available only when
        /// CanReselectDataset was set by the data-set path.
        /// </summary>
        internal static void stateChooseMatrixEditor_EnteredState(IWizardState s)
        {
            var state = (MatrixWizardStateMatrixEditor)s;
            var wizardData = GetMatrixReportWizardData(state);

            state.OwnerWizard.WizardWindow.IsNavigateFinishEnabled = true;
            state.OwnerWizard.WizardWindow.IsNavigateBackEnabled = wizardData.CanReselectDataset;
            state.OwnerWizard.WizardWindow.IsNavigateNextEnabled = false;
        }
        #endregion
        /// <summary>
        /// Creates a default matrix for the data set in the report. It then runs a move command
        /// through the wizard's command manager, placing the matrix at top and left offsets derived
        /// from the body height and report width.
        /// </summary>
        public static void CreateAndAddMatrix(MatrixReportWizardControl ownerWizard, DataSet selectedRdlDataSet, MatrixReportWizardData wizardData)
        {
            wizardData.RdlMatrix = MatrixControl.CreateDefaultRdlMatrix(wizardData.RdlReportToAddMatrix,
                                                                        ownerWizard.WizardCommandManager,
                                                                        selectedRdlDataSet);

            ownerWizard.WizardCommandManager.DoCommand(Sdk.Commands.ReportItemCommandFactory.Instance.CreateMoveCommand(wizardData.RdlMatrix,
                                                 Constants.GetMatrixWizardInitialTopInInches(wizardData.RdlReportToAddMatrix.Body.Height.Inches),
                                                 Constants.GetMatrixWizardInitialLeftInInches(wizardData.RdlReportToAddMatrix.Width.Inches)));
        }

        #region Private Methods
        private static void AddMilestoneInMatrixReportWizardCmdManager(IWizardState state)
        {
            AddMilestoneInMatrixReportWizardCmdManager(GetMatrixReportWizardCtrl(state));
        }

        private static void AddMilestoneInMatrixReportWizardCmdManager(MatrixReportWizardControl wizard)
        {
            wizard.WizardCommandManager.AddMilestone();
        }

        private static void UndoUpToLastMilestoneInMatrixReportWizardCmdManager(IWizardState state, bool removeMilestone)
        {
            UndoUpToLastMilestoneInMatrixReportWizardCmdManager(GetMatrixReportWizardCtrl(state), removeMilestone);
        }

        private static void UndoUpToLastMilestoneInMatrixReportWizardCmdManager(MatrixReportWizardControl wizard, bool removeMilestone)
        {
            wizard.WizardCommandManager.UndoUpToLastMilestone(removeMilestone);
        }

        /// <summary>
        /// The casts below throw InvalidCastException when these states are used with another
        /// wizard or data class.
        /// </summary>
        private static MatrixReportWizardControl GetMatrixReportWizardCtrl(IWizardState state)
        {
            return (MatrixReportWizardControl)state.OwnerWizard;
        }

        private static MatrixReportWizardData GetMatrixReportWizardData(WizardStateChooseDataSrcFromLib state)
        {
            return (MatrixReportWizardData)state.WizardData;
        }

        private static MatrixReportWizardData GetMatrixReportWizardData(WizardStateChooseDataSetFromLib state)
        {
            return (MatrixReportWizardData)state.WizardData;
        }

        private static MatrixReportWizardData GetMatrixReportWizardData(MatrixWizardStateMatrixEditor state)
        {
            return (MatrixReportWizardData)state.WizardData;
        }
        #endregion
    }
}
