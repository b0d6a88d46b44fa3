using System;
using TorriRa.BusinessLayer;
using TorriRa.Logging;
using TorriRa.UI.WizardPanes.CommonWizardStates;
using ControlResources = TorriRa.Common.CommonResources;

namespace TorriRa.UI.WizardPanes.TableWizard
{
    /// <summary>
    /// This is a concrete implementation of TabularReportWizard, that is used to facilitate
    /// adding a table into a report. We are treating adding a table as a case of TabularReport,
    /// since they both deal with tabular data. It differs from a TabularReport in the following ways:
    /// 
    /// 1) It's a specialized case where the report is already created.
    /// 
    /// 2) The set of wizard states supported are a superset (set) of states supported by a TabularReport.
    /// It also includes StateChooseDataSetFromReport.State.
    /// </summary>

    public class TableWizardControl : TabularReportWizardControl
    {
        public override string LocalizedWizardName
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return ControlResources.GetString("UIControl.WizardPanes.TableWizardName"); }
        }

        #region Member Variables

        private static readonly ILogger Logger = SDK.GetLogger(typeof(TableWizardControl));
        private WizardStateChooseDataSetFromReport _stateChooseDataSetFromReport;

        #endregion

        public WizardStateChooseDataSetFromReport WizardStateChooseDataSetFromReport
        {
            get { return _stateChooseDataSetFromReport ?? (_stateChooseDataSetFromReport = TableWizardStateFactory.CreateStateChooseDataSetFromReport(this, (TableWizardData)WizardData)); }
        }
        
        #region Constructors

        public TableWizardControl(UIEngine ownerUIEngine)
            : base(ownerUIEngine)
        {
            // Marks the point that undo or cleanup goes back to when the wizard closes.
            WizardCommandManager.AddMilestone();
        }

        protected override TabularReportWizardData CreateWizardData()
        {
            RDL.Report rdlReportToAddTable;
            
            // Each link in the chain is checked, so a missing engine, presenter, control or report
            // all give one localized error.
            if (OwnerUIEngine == null ||
                OwnerUIEngine.DocumentControlPresenter == null ||
                OwnerUIEngine.DocumentControlPresenter.ReportControl == null ||
                (rdlReportToAddTable = OwnerUIEngine.DocumentControlPresenter.ReportControl.RDLReport) == null)
            {
                Logger.Error("owner UI Engine does not seem to have a RDL report");
                throw new ArgumentException(ControlResources.GetString("UIControl.Error.WizardPanes.NoReportOpened"));
            }

            return new TableWizardData(rdlReportToAddTable);
        }

        #endregion

        protected override void EnterFirstStateOnStart()
        {
            // If the report already has data sets, the user picks one of them first; otherwise the
            // wizard starts from the data source library.
            if (WizardData.RdlReportToAddTable.DataSets.Count > 0)
            {
                ChangeWizardState(WizardStateChooseDataSetFromReport);
            }
            else
            {
                ChangeWizardState(WizardStateChooseDataSrcFromLib);
            }
        }

        protected override void OnWizardWindowClosed()
        {
            // If there was an actual table added during the wizard process then check for resizing the parent object.
            if (Result == WizardResult.Finished)
            {
                // Sizes are passed in inches; a null result means the body already fits the table.
                var compCmd = UI.InteractionLogic.RegionResizingLogic.CheckRegionForRdlObjectFit(
                    WizardData.RdlReportToAddTable, WizardData.RdlReportToAddTable.Body,
                    WizardData.RdlTable.Height.Inches, WizardData.RdlTable.Width.Inches,
                    WizardData.RdlTable.Top.Inches, WizardData.RdlTable.Left.Inches);

                if (compCmd != null)
                    WizardCommandManager.DoCommand(compCmd);
            }

            // cleanup the command managers
            WizardStateUtils.HandleCommandManagersOnWizardClosed(Result, WizardCommandManager, OwnerUIEngine.DocumentControlPresenter.ReportControl.GetCommandManager());
            
            base.OnWizardWindowClosed();
            _stateChooseDataSetFromReport = null;
        }

        protected override TableWizardStateChooseFieldsForTableDetails CreateStateChooseFieldsForTableDetails()
        {
            // Uses the table factory, unlike the base, which creates it with the tabular report
            // factory.
            return TableWizardStateFactory.CreateStateChooseFieldsForTableDetails(this, WizardData);
        }

        protected override TableWizardStateChooseTableGroupings CreateStateChooseTableGroupings()
        {
            return TableWizardStateFactory.CreateStateChooseTableGroupings(this, WizardData);
        }
    }
}
