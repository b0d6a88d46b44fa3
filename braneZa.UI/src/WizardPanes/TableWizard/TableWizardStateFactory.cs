/*
 * Wires the table wizard's state objects for a TableWizardControl: each Create method builds a
 * state and subscribes static handlers to its navigation events, some of them borrowed from
 * TabularReportWizardStateFactory. The flow runs from choosing a data set already in the report,
 * to choosing detail fields, to choosing groupings. Leaving the data set step adds a milestone to
 * the wizard's command manager and then builds the RDL table. If that fails, the commands are
 * undone back to the milestone. Going back from the fields step undoes back to that same
 * milestone, so each forward pass and each backward pass stay paired.
 */
using System;
using TorriRa.Logging;
using TorriRa.RDL;
using TorriRa.UI.WizardPanes.CommonWizardStates;
using TorriRa.Utils;
using TorriRa.BusinessLayer;

namespace TorriRa.UI.WizardPanes.TableWizard
{
    internal static class TableWizardStateFactory
    {
        /// <summary>
        /// One logger shared by every handler in this class; only the data set step writes to it.
        /// </summary>
        private static ILogger Logger = SDK.GetLogger(typeof(TableWizardStateFactory));


//--------------------
// STATE - ChooseFieldsForTableDetails
        public static TableWizardStateChooseFieldsForTableDetails CreateStateChooseFieldsForTableDetails(TableWizardControl ownerWizard, TableWizardStateChooseFieldsForTableDetails.IStateData wizardData)
        {
            // The state gets the owner wizard's command manager, so its edits land on the same
            // undo stack as the milestones added here.
            TableWizardStateChooseFieldsForTableDetails newState
                = new TableWizardStateChooseFieldsForTableDetails(ownerWizard, wizardData, ownerWizard.WizardCommandManager);
            // Entering and going back reuse the tabular wizard's handlers: entering sets Back from
            // CanReselectDataset, and Back undoes to the last milestone, clears RdlTable and
            // backtracks.
            newState.EnteredState += TabularReportWizardStateFactory.tableWizardStateChooseFieldsForTableDetails_EnteredState;
            newState.WizardNavigateBack += TabularReportWizardStateFactory.tableWizardStateChooseFieldsForTableDetails_WizardNavigateBack;
            newState.WizardNavigateNext += tableWizardStateChooseFieldsForTableDetails_WizardNavigateNext;
            newState.WizardNavigateFinish += tableWizardStateChooseFieldsForTableDetails_WizardNavigateFinish;
            return newState;
        }

        /// <summary>
        /// Finishing from the fields step only closes the wizard with Finished; nothing here
        /// positions the table or opens the report.
        /// </summary>
        private static void tableWizardStateChooseFieldsForTableDetails_WizardNavigateFinish(IWizardState s)
        {
            s.OwnerWizard.CloseWizard(WizardResult.Finished);
        }

        private static void tableWizardStateChooseFieldsForTableDetails_WizardNavigateNext(IWizardState s)
        {
            // The cast holds because this handler is subscribed only to the fields state built
            // above.
            TableWizardStateChooseFieldsForTableDetails state = (TableWizardStateChooseFieldsForTableDetails) s;
            IWizardState nextState = tableWizardStateChooseFieldsForTableDetails_GetNextState(state);
            // ChangeWizardState is used here, not ChangeStateWithAutoInvalidate as in the tabular
            // factory, so the groupings state is not told to invalidate.
            state.OwnerWizard.ChangeWizardState(nextState);
        }

        private static TableWizardStateChooseTableGroupings tableWizardStateChooseFieldsForTableDetails_GetNextState(TableWizardStateChooseFieldsForTableDetails state)
        {
            // The next state is the instance the wizard control keeps, not a new object, so its
            // data persists across visits.
            return GetTableWizardCtrl(state).WizardStateChooseTableGroupings;
        }
//--------------------


//--------------------
// STATE - ChooseTableGroupings
        public static TableWizardStateChooseTableGroupings CreateStateChooseTableGroupings(TableWizardControl ownerWizard, TableWizardStateChooseTableGroupings.IStateData wizardData)
        {
            TableWizardStateChooseTableGroupings newState
                = new TableWizardStateChooseTableGroupings(ownerWizard, wizardData, ownerWizard.WizardCommandManager);
            // Back uses the handler that does not undo, because no milestone is added on the way
            // into the groupings step.
            newState.EnteredState += TabularReportWizardStateFactory.tableWizardStateChooseTableGroupings_EnteredState;
            newState.WizardNavigateBack += TabularReportWizardStateFactory.common_WizardNavigateBackWithoutUndoMilestone;
            newState.WizardNavigateFinish += tableWizardStateChooseTableGroupings_WizardNavigateFinish;
            return newState;
        }

        /// <summary>
        /// Groupings is the last step, so Finish is its only forward exit.
        /// </summary>
        private static void tableWizardStateChooseTableGroupings_WizardNavigateFinish(IWizardState s)
        {
            s.OwnerWizard.CloseWizard(WizardResult.Finished);
        }
//--------------------


//--------------------
// STATE - ChooseDataSetFromReport
        public static WizardStateChooseDataSetFromReport CreateStateChooseDataSetFromReport(TableWizardControl ownerWizard, WizardStateChooseDataSetFromReport.IStateData wizardData)
        {
            WizardStateChooseDataSetFromReport newState
                = new WizardStateChooseDataSetFromReport(ownerWizard, wizardData);
            // Only Next is handled; the data set step has no Back, Finish or EnteredState handler
            // of its own.
            newState.WizardNavigateNext += tableWizardStateChooseDataSetFromReport_WizardNavigateNext;
            return newState;
        }

        private static void tableWizardStateChooseDataSetFromReport_WizardNavigateNext(IWizardState s)
        {
            WizardStateChooseDataSetFromReport state = (WizardStateChooseDataSetFromReport) s;
            // With no data set selected, Next is turned off and the wizard stays on this step.
            if (!tableWizardStateChooseDataSetFromReport_IsNavigateNextReady(state))
            {
                state.OwnerWizard.WizardWindow.IsNavigateNextEnabled = false;
                return;
            }

            // The selection is read before the milestone and data changes, so the value stored
            // below is what the user had chosen at that moment.
            DataSet selectedDataSet = state.SelectedDataSetOnUI;
            IWizardState nextState = tableWizardStateChooseDataSetFromReport_GetNextState(state);

            // The milestone goes in before any table commands run, so the catch below and the
            // fields step's Back can both undo back to this point.
            AddMilestoneInWizardCmdManager(state);

            state.WizardData.SelectedRdlDataSetFromReport = selectedDataSet;
            // The fields state's data is invalidated so it rebuilds from the new data set when
            // entered.
            nextState.InvalidateStateData();

            //=== prepare data for next state ===
            try
            {
                tableWizardStateChooseDataSetFromReport_PrepareDataForNextState(state);
            }
            catch (Exception ex)
            {
                // On failure the milestone is removed as well (true), the error is shown, and the
                // wizard stays on this step.
                Logger.Error("tableWizardStateChooseDataSetFromReport_WizardNavigateNext() error when preparing data for next state: " + ex.Message);
                UndoUpToLastMilestoneInWizardCmdManager(state, true);
                MessageBoxTools.ShowOKMessage(ex, MessageBoxTools.MessageBoxType.Error);
                return;
            }
            // Set only after preparation succeeds, so the fields step enables Back only when this
            // step finished cleanly.
            GetTableWizardData(state).CanReselectDataset = true;
            state.OwnerWizard.ChangeWizardState(nextState);
        }

        private static bool tableWizardStateChooseDataSetFromReport_IsNavigateNextReady(WizardStateChooseDataSetFromReport state)
        {
            return (null != state.SelectedDataSetOnUI);
        }

        private static void tableWizardStateChooseDataSetFromReport_PrepareDataForNextState(WizardStateChooseDataSetFromReport state)
        {
            TableWizardControl wizard = GetTableWizardCtrl(state);
            TableWizardData wizardData = GetTableWizardData(state);
            // Builds the RDL table from the data set stored in the shared wizard data and adds it;
            // this is the step the milestone protects.
            TabularReportWizardUtils.CreateAndAddRdlTable(wizard, wizardData.SelectedRdlDataSetFromReport, wizardData);
        }

        private static TableWizardStateChooseFieldsForTableDetails tableWizardStateChooseDataSetFromReport_GetNextState(WizardStateChooseDataSetFromReport state)
        {
            return GetTableWizardCtrl(state).WizardStateChooseFieldsForTableDetails;
        }
//--------------------

        //--------------------
        private static void AddMilestoneInWizardCmdManager(IWizardState state)
        {
            AddMilestoneInWizardCmdManager(GetTableWizardCtrl(state));
        }

        private static void AddMilestoneInWizardCmdManager(TableWizardControl tableWizard)
        {
            tableWizard.WizardCommandManager.AddMilestone();
        }

        private static void UndoUpToLastMilestoneInWizardCmdManager(IWizardState state, bool removeMilestone)
        {
            UndoUpToLastMilestoneInWizardCmdManager(GetTableWizardCtrl(state), removeMilestone);
        }

        private static void UndoUpToLastMilestoneInWizardCmdManager(TableWizardControl tableWizard, bool removeMilestone)
        {
            tableWizard.WizardCommandManager.UndoUpToLastMilestone(removeMilestone);
        }
        //--------------------

        private static TableWizardControl GetTableWizardCtrl(IWizardState state)
        {
            // Every state here is owned by a TableWizardControl, which this cast relies on.
            return (TableWizardControl)state.OwnerWizard;
        }

        /// <summary>
        /// Both overloads cast the state's data to TableWizardData; the two state types differ, so
        /// one overload is needed per type.
        /// </summary>
        private static TableWizardData GetTableWizardData(TableWizardStateChooseTableGroupings state)
        {
            return (TableWizardData)state.WizardData;
        }

        private static TableWizardData GetTableWizardData(WizardStateChooseDataSetFromReport state)
        {
            return (TableWizardData)state.WizardData;
        }
    }
}
