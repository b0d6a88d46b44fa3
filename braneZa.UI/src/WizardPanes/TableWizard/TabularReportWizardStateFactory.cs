/*
 * Wires the tabular report wizard's states for a TabularReportWizardControl. A data source is
 * chosen from the library, then a data set, then detail fields, then groupings; a shortcut from
 * the source step creates new data and jumps straight to the fields step. Steps that build the RDL
 * table add a milestone to the wizard's command manager first, undo back to it on failure, and the
 * fields step's Back undoes to it again. The shared wizard data carries the selections, the target
 * report, the RdlTable and CanReselectDataset, which the fields step reads to decide whether Back
 * is allowed. Finishing from either of the last two steps positions the table, opens the report in
 * the designer, closes the wizard and then grows the body to fit.
 */
using System;
using System.Windows;
using TorriRa.Logging;
using TorriRa.RDL;
using TorriRa.UI.ReportControls;
using TorriRa.UI.WizardPanes.CommonWizardStates;
using TorriRa.Utils;
using TorriRa.BusinessLayer;
using TorriRa.UI.InteractionLogic;

namespace TorriRa.UI.WizardPanes.TableWizard
{
    internal static class TabularReportWizardStateFactory
    {
        /// <summary>
        /// A single logger for the class; only the create-new-data path logs.
        /// </summary>
        private static ILogger Logger = SDK.GetLogger(typeof(TabularReportWizardStateFactory));
         
        
//--------------------
// STATE - ChooseDataSrcFromLib
        public static WizardStateChooseDataSrcFromLib CreateStateChooseDataSrcFromLib(TabularReportWizardControl ownerWizard, TabularReportWizardData wizardData)
        {
            WizardStateChooseDataSrcFromLib newState = new WizardStateChooseDataSrcFromLib(ownerWizard,
                                                                                           wizardData);
            // The source step handles Next and CreateNewData only; it is the first step, so it has
            // no Back handler.
            newState.WizardNavigateNext += tableWizardStateChooseDataSrcFromLib_WizardNavigateNext;
            newState.CreateNewData += tableWizardStateChooseDataSrcFromLib_CreateNewData;
            return newState;
        }

        private static void tableWizardStateChooseDataSrcFromLib_CreateNewData(IWizardState sender)
        {
            // Runs when the user creates new data instead of picking a source from the library.
            WizardStateChooseDataSrcFromLib state = (WizardStateChooseDataSrcFromLib) sender;
            TabularReportWizardControl wizard = GetTabularReportWizardCtrl(sender);
            TabularReportWizardData data = GetTabularReportWizardData(state);
            // With no target report yet, a starting report is made so the new data set has
            // somewhere to live.
            if (data.RdlReportToAddTable == null)
            {
                data.RdlReportToAddTable = ReportControl.CreateInitialReport();
            }

            TabularReportWizardControl tableWizard = GetTabularReportWizardCtrl(state);
            // The milestone comes before creating the data set, so a later undo also removes the
            // data set commands issued through the command manager.
            AddMilestoneInWizardCmdManager(tableWizard);

            DataSet newDataSet = WizardStateUtils.CreateAndAddNewData(data.RdlReportToAddTable, state.OwnerWizard,
                                                                      wizard.WizardCommandManager,
                                                                      wizard.OwnerUIEngine);
            // A null data set ends the handler here, with no table built and no state change.
            if (null != newDataSet)
            {
                try
                {
                    TabularReportWizardUtils.CreateAndAddRdlTable(tableWizard, newDataSet, data);
                }
                catch (Exception ex)
                {
                    Logger.Error("tableWizardStateChooseDataSrcFromLib_CreateNewData() " + (ex == null ? "" : ex.Message));
                    // A failed table build undoes everything back to the milestone, removing it
                    // too, and leaves the wizard on this step.
                    UndoUpToLastMilestoneInWizardCmdManager(state, true);
                    MessageBoxTools.ShowOKMessage(ex, MessageBoxTools.MessageBoxType.Error);
                    return;
                }
                state.ShouldInvalidateNextState = true;
                // The new data was created here and not picked from the library, so the fields
                // step will disable Back.
                data.CanReselectDataset = false;
                // Skips the data set step and goes straight to fields, since the table is already
                // built on the new data set.
                state.ChangeStateWithAutoInvalidate(tableWizard.WizardStateChooseFieldsForTableDetails);
            }
        }

        private static void tableWizardStateChooseDataSrcFromLib_WizardNavigateNext(IWizardState s)
        {
            WizardStateChooseDataSrcFromLib state = (WizardStateChooseDataSrcFromLib) s;
            if (!tableWizardStateChooseDataSrcFromLib_IsNavigateNextReady(state))
            {
                state.OwnerWizard.WizardWindow.IsNavigateNextEnabled = false;
                return;
            }

            // Preparation runs only when the selection differs by reference from the one stored
            // earlier; for example, going back and pressing Next again with the same source moves
            // on without reprocessing or invalidating the next state.
            if (!ReferenceEquals(state.WizardData.SelectedRepoDataSrcFromLib, state.SelectedDataSourceOnUI))
            {
                // Flagged before preparing, so the data set step is invalidated on the move below
                // and reloads for the new source.
                state.ShouldInvalidateNextState = true;

                //=== prepare data for next state ===
                try
                {
                    tableWizardStateChooseDataSrcFromLib_PrepareDataForNextState(state);
                }
                catch (Exception ex)
                {
                    // No milestone is involved in this step; on failure the error is shown and the
                    // wizard stays put.
                    MessageBoxTools.ShowOKMessage(ex, MessageBoxTools.MessageBoxType.Error);
                    return;
                }
            }

            state.ChangeStateWithAutoInvalidate(tableWizardStateChooseDataSrcFromLib_GetNextState(state));
        }

        private static void tableWizardStateChooseDataSrcFromLib_PrepareDataForNextState(WizardStateChooseDataSrcFromLib state)
        {
            // Stored first so ProcessDataInStateTransition sees the new source.
            state.WizardData.SelectedRepoDataSrcFromLib = state.SelectedDataSourceOnUI;

            TabularReportWizardData wizardData = GetTabularReportWizardData(state);

            try
            {
                WizardStateUtils.ProcessDataInStateTransition(wizardData, wizardData);
            }
            catch (Exception)
            {
                // Clearing the stored source on failure makes the next Next compare unequal at the
                // ReferenceEquals check, so preparation is retried instead of skipped.
                wizardData.SelectedRepoDataSrcFromLib = null;
                // Rethrown so the Next handler shows the error and stays on this step.
                throw;
            }
        }

        private static bool tableWizardStateChooseDataSrcFromLib_IsNavigateNextReady(WizardStateChooseDataSrcFromLib state)
        {
            return (null != state.SelectedDataSourceOnUI);
        }

        private static IWizardState tableWizardStateChooseDataSrcFromLib_GetNextState(WizardStateChooseDataSrcFromLib state)
        {
            return GetTabularReportWizardCtrl(state).WizardStateChooseDataSetFromLib;
        }
//--------------------


//--------------------
// STATE - ChooseDataSetFromLib
        public static WizardStateChooseDataSetFromLib CreateStateChooseDataSetFromLib(TabularReportWizardControl ownerWizard, TabularReportWizardData wizardData)
        {
            WizardStateChooseDataSetFromLib newState
                = new WizardStateChooseDataSetFromLib(ownerWizard, wizardData);
            newState.WizardNavigateNext += tableWizardStateChooseDataSetFromLib_WizardNavigateNext;
            // Back from the data set step does not undo: the milestone is only added on leaving
            // this step forward.
            newState.WizardNavigateBack += common_WizardNavigateBackWithoutUndoMilestone;
            return newState;
        }

        private static void tableWizardStateChooseDataSetFromLib_WizardNavigateNext(IWizardState s)
        {
            WizardStateChooseDataSetFromLib state = (WizardStateChooseDataSetFromLib) s;
            if (!tableWizardStateChooseDataSetFromLib_IsNavigateNextReady(state))
            {
                state.OwnerWizard.WizardWindow.IsNavigateNextEnabled = false;
                return;
            }

            // Added before preparation so the catch below, or later the fields step's Back, can
            // undo the report and table changes made for this data set.
            AddMilestoneInWizardCmdManager(state);

            // Set on every successful pass, so the fields step always rebuilds for the chosen data
            // set.
            state.ShouldInvalidateNextState = true;

            //=== prepare data for next state ===
            try
            {
                tableWizardStateChooseDataSetFromLib_PrepareDataForNextState(state);
            }
            catch (Exception ex)
            {
                // The milestone is removed (true) along with the undone commands, so a failed
                // attempt leaves no milestone behind.
                UndoUpToLastMilestoneInWizardCmdManager(state, true);
                MessageBoxTools.ShowOKMessage(ex, MessageBoxTools.MessageBoxType.Error);
                return;
            }
            // Set only after success; it lets the fields step enable Back to this step.
            GetTabularReportWizardData(state).CanReselectDataset = true;
            state.ChangeStateWithAutoInvalidate(tableWizardStateChooseDataSetFromLib_GetNextState(state));
        }

        private static bool tableWizardStateChooseDataSetFromLib_IsNavigateNextReady(WizardStateChooseDataSetFromLib state)
        {
            return (null != state.SelectedDataSetOnUI);
        }

        private static IWizardState tableWizardStateChooseDataSetFromLib_GetNextState(WizardStateChooseDataSetFromLib state)
        {
            return GetTabularReportWizardCtrl(state).WizardStateChooseFieldsForTableDetails;
        }

        private static void tableWizardStateChooseDataSetFromLib_PrepareDataForNextState(WizardStateChooseDataSetFromLib state)
        {
            TabularReportWizardControl wizard = GetTabularReportWizardCtrl(state);
            TabularReportWizardData wizardData = GetTabularReportWizardData(state);

            //-- set state wizard data
            wizardData.SelectedRepoDataSetFromLib = state.SelectedDataSetOnUI;

            //-- create the new report, keep dataset reference
            Report newRdlReport = wizardData.RdlReportToAddTable;
            DataSet newRdlDataSet
                = WizardStateUtils.ProcessDataAfterWizardStateChooseDataSetFromLib(ref newRdlReport, wizardData,
                                                                                   wizard.WizardCommandManager);
            wizardData.RdlReportToAddTable = newRdlReport;
            // The table is built on the data set the processing returns, not on the library data
            // set the user picked.
            TabularReportWizardUtils.CreateAndAddRdlTable(wizard, newRdlDataSet, wizardData);
        }
//--------------------


//--------------------
// STATE - ChooseFieldsForTableDetails
        public static TableWizardStateChooseFieldsForTableDetails CreateStateChooseFieldsForTableDetails(TabularReportWizardControl ownerWizard, TabularReportWizardData wizardData)
        {
            TableWizardStateChooseFieldsForTableDetails newState
                = new TableWizardStateChooseFieldsForTableDetails(ownerWizard, wizardData, ownerWizard.WizardCommandManager);
            // This factory's EnteredState and Back handlers are also subscribed by
            // TableWizardStateFactory.
            newState.EnteredState += tableWizardStateChooseFieldsForTableDetails_EnteredState;
            newState.WizardNavigateBack += tableWizardStateChooseFieldsForTableDetails_WizardNavigateBack;
            newState.WizardNavigateNext += tableWizardStateChooseFieldsForTableDetails_WizardNavigateNext;
            newState.WizardNavigateFinish += tableWizardStateChooseFieldsForTableDetails_WizardNavigateFinish;
            return newState;
        }

        private static void tableWizardStateChooseFieldsForTableDetails_WizardNavigateNext(IWizardState s)
        {
            var state = (TableWizardStateChooseFieldsForTableDetails) s;
            // Moves to the groupings step and invalidates it if the state's flag calls for it.
            state.ChangeStateWithAutoInvalidate(tableWizardStateChooseFieldsForTableDetails_GetNextState(state));
        }

        internal static void tableWizardStateChooseFieldsForTableDetails_WizardNavigateBack(IWizardState sender)
        {
            // Undoes back to the milestone added when this step was reached, removing it, so the
            // table built for that pass is taken out before returning.
            UndoUpToLastMilestoneInWizardCmdManager(sender, true);
            // RdlTable is cleared so nothing downstream keeps the table that was just undone.
            GetTabularReportWizardData((TableWizardStateChooseFieldsForTableDetails) sender).RdlTable = null;

            sender.OwnerWizard.BacktrackWizardState();
        }

		public static void tableWizardStateChooseFieldsForTableDetails_EnteredState(IWizardState sender)
		{
			TabularReportWizardData data = GetTabularReportWizardData((TableWizardStateChooseFieldsForTableDetails)sender);
			// Back is offered only when the step before can be revisited; after create-new-data
			// the flag is false and Back stays off.
			sender.OwnerWizard.WizardWindow.IsNavigateBackEnabled = data.CanReselectDataset;
			sender.OwnerWizard.WizardWindow.IsNavigateNextEnabled = true;
			// Next and Finish are both on, so the user may finish without choosing groupings.
			sender.OwnerWizard.WizardWindow.IsNavigateFinishEnabled = true;
		}

        private static TableWizardStateChooseTableGroupings tableWizardStateChooseFieldsForTableDetails_GetNextState(TableWizardStateChooseFieldsForTableDetails state)
        {
            return GetTabularReportWizardCtrl(state).WizardStateChooseTableGroupings;
        }

        private static void tableWizardStateChooseFieldsForTableDetails_WizardNavigateFinish(IWizardState s)
        {
            TableWizardStateChooseFieldsForTableDetails state = (TableWizardStateChooseFieldsForTableDetails) s;
            // The table to add is the one stored in the shared wizard data; its owning report is
            // the report that gets opened.
            Table tableToAdd = state.WizardData.RdlTable;
            Report targetRdlReport = tableToAdd.OwnerReport;

            // Positioned before the report opens, so the size check below uses the table's final
            // Top and Left.
            TabularReportWizardUtils.PositionNewTable(tableToAdd);

            //-- open new report in designer
            state.OwnerWizard.OwnerUIEngine.OpenTemplateReport(targetRdlReport);

            //-- close wizard
            state.OwnerWizard.CloseWizard(WizardResult.Finished);

            //-- expand the body to contain the table
            CompositeCommand cmdOnTableLoc =
                RegionResizingLogic.CheckRegionForRdlObjectFit(targetRdlReport, targetRdlReport.Body, tableToAdd.Height.Inches,
                                                               tableToAdd.Width.Inches, tableToAdd.Top.Inches, tableToAdd.Left.Inches);
            // A null command means there is nothing to run for the body.
            if (null != cmdOnTableLoc)
                GetTabularReportWizardCtrl(s).WizardCommandManager.DoCommand(cmdOnTableLoc);
        }
//--------------------


//--------------------
// STATE - ChooseTableGroupings
        public static TableWizardStateChooseTableGroupings CreateStateChooseTableGroupings(TabularReportWizardControl ownerWizard, TabularReportWizardData wizardData)
        {
            TableWizardStateChooseTableGroupings newState
                = new TableWizardStateChooseTableGroupings(ownerWizard, wizardData, ownerWizard.WizardCommandManager);
            newState.EnteredState += tableWizardStateChooseTableGroupings_EnteredState;
            // Groupings has no milestone of its own, so Back only backtracks and leaves the table
            // as it is.
            newState.WizardNavigateBack += common_WizardNavigateBackWithoutUndoMilestone;
            newState.WizardNavigateFinish += tableWizardStateChooseTableGroupings_WizardNavigateFinish;
            return newState;
        }

        /// <summary>
        /// Does the same work as the fields step's Finish: position, open, close, then fit the body
        /// around the table.
        /// </summary>
        private static void tableWizardStateChooseTableGroupings_WizardNavigateFinish(IWizardState s)
        {
            TableWizardStateChooseTableGroupings state = (TableWizardStateChooseTableGroupings) s;
            Table tableToAdd = state.WizardData.RdlTable;
            Report targetRdlReport = tableToAdd.OwnerReport;

            TabularReportWizardUtils.PositionNewTable(tableToAdd);

            //-- open new report in designer
            state.OwnerWizard.OwnerUIEngine.OpenTemplateReport(targetRdlReport);

            //-- close wizard
            state.OwnerWizard.CloseWizard(WizardResult.Finished);

            //-- expand the body to contain the table
            CompositeCommand cmdOnTableLoc =
                RegionResizingLogic.CheckRegionForRdlObjectFit(targetRdlReport, targetRdlReport.Body, tableToAdd.Height.Inches,
                                                               tableToAdd.Width.Inches, tableToAdd.Top.Inches,
                                                               tableToAdd.Left.Inches);
            if (null != cmdOnTableLoc)
                GetTabularReportWizardCtrl(s).WizardCommandManager.DoCommand(cmdOnTableLoc);
        }

        /// <summary>
        /// Groupings is the last step, so Next is off while Back and Finish stay on.
        /// </summary>
        public static void tableWizardStateChooseTableGroupings_EnteredState(IWizardState sender)
        {
            sender.OwnerWizard.WizardWindow.IsNavigateFinishEnabled = true;
            sender.OwnerWizard.WizardWindow.IsNavigateBackEnabled = true;
            sender.OwnerWizard.WizardWindow.IsNavigateNextEnabled = false;
        }
//--------------------

        public static void common_WizardNavigateBackWithoutUndoMilestone(IWizardState state)
        {
            // Shared Back handler for steps whose way in adds no milestone; it only returns to the
            // previous state.
            state.OwnerWizard.BacktrackWizardState();
        }

        //--------------------
        private static void AddMilestoneInWizardCmdManager(IWizardState state)
        {
            // Resolves the owner wizard and adds a milestone to its command manager; the milestone
            // is removed later by an undo call with true.
            AddMilestoneInWizardCmdManager(GetTabularReportWizardCtrl(state));
        }

        private static void AddMilestoneInWizardCmdManager(TabularReportWizardControl wizard)
        {
            wizard.WizardCommandManager.AddMilestone();
        }

        private static void UndoUpToLastMilestoneInWizardCmdManager(IWizardState state, bool removeMilestone)
        {
            UndoUpToLastMilestoneInWizardCmdManager(GetTabularReportWizardCtrl(state), removeMilestone);
        }

        /// <summary>
        /// With removeMilestone true the milestone is dropped as well, so the next undo reaches an
        /// earlier milestone.
        /// </summary>
        private static void UndoUpToLastMilestoneInWizardCmdManager(TabularReportWizardControl wizard, bool removeMilestone)
        {
            wizard.WizardCommandManager.UndoUpToLastMilestone(removeMilestone);
        }
        //--------------------
        
        
        
        private static TabularReportWizardControl GetTabularReportWizardCtrl(IWizardState state)
        {
            // Every state in this factory is owned by a TabularReportWizardControl, which this
            // cast relies on.
            return (TabularReportWizardControl)state.OwnerWizard;
        }
        
        /// <summary>
        /// One overload per state type; each one casts that state's data to
        /// TabularReportWizardData.
        /// </summary>
        private static TabularReportWizardData GetTabularReportWizardData(WizardStateChooseDataSrcFromLib state)
        {
            return (TabularReportWizardData)state.WizardData;
        }
        
        private static TabularReportWizardData GetTabularReportWizardData(WizardStateChooseDataSetFromLib state)
        {
            return (TabularReportWizardData)state.WizardData;
        }
        
        private static TabularReportWizardData GetTabularReportWizardData(TableWizardStateChooseFieldsForTableDetails state)
        {
            return (TabularReportWizardData)state.WizardData;
        }        

        private static TabularReportWizardData GetTabularReportWizardData(TableWizardStateChooseTableGroupings state)
        {
            return (TabularReportWizardData)state.WizardData;
        } 
    }
}
