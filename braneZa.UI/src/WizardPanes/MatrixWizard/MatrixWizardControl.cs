/*
 * Runs the matrix wizard against the report open in the editor. It reuses the shared report-wizard
 * control and adds a state for choosing a data set already in that report. The wizard starts there
 * when the report has any data sets, and otherwise at the library data-source state. On close, a
 * finished wizard adjusts the body region to fit the new matrix if needed, and WizardStateUtils
 * reconciles the wizard's command manager with the report control's one.
 */
using System;
using TorriRa.Common;
using TorriRa.UI.WizardPanes.CommonWizardStates;
using TorriRa.UI.ReportControls;

namespace TorriRa.UI.WizardPanes.MatrixWizard
{
    public class MatrixWizardControl : MatrixReportWizardControl
    {
        private static readonly Logging.ILogger Logger = BusinessLayer.SDK.GetLogger(typeof(MatrixWizardControl));

        // Wizard states:
        private WizardStateChooseDataSetFromReport _stateChooseDataSetFromReport = null;

        public override string LocalizedWizardName
        {
            get { return CommonResources.GetString("UIControl.WizardPanes.MatrixWizardName"); }
        }

        /// <summary>
        /// Built on first access and cleared when the window closes, so the next access after a
        /// close builds a fresh state.
        /// </summary>
        public WizardStateChooseDataSetFromReport WizardStateChooseDataSetFromReport
        {
            get
            {
                return _stateChooseDataSetFromReport ?? (_stateChooseDataSetFromReport =
                        MatrixWizardStateFactory.CreateStateChooseDataSetFromReport(this, (MatrixWizardData)WizardData));
            }
        }

        #region Constructors
        public MatrixWizardControl(UIEngine ownerUIEngine) : base(ownerUIEngine)
        {
            // Records a milestone before any wizard command runs.
            WizardCommandManager.AddMilestone();
        }

        /// <summary>
        /// Walks from the owner engine down to its report; any missing link throws
        /// ArgumentException with a localized message, so the wizard cannot start without an open
        /// report. The assignment inside the condition captures the report for the constructor
        /// call.
        /// </summary>
        protected override MatrixReportWizardData CreateWizardData()
        {
            RDL.Report reportToAddMatrix = null;
            if (OwnerUIEngine == null || OwnerUIEngine.DocumentControlPresenter == null || 
                OwnerUIEngine.DocumentControlPresenter.ReportControl == null || (reportToAddMatrix = OwnerUIEngine.DocumentControlPresenter.ReportControl.RDLReport) == null)
            {
                Logger.Error("owner UI Engine does not seem to have a RDL report");
                throw new ArgumentException(CommonResources.GetString("UIControl.Error.WizardPanes.NoReportOpened"));
            }
            
            return new MatrixWizardData(reportToAddMatrix);
        }
        #endregion

        protected override void EnterFirstStateOnStart()
        {
            // With at least one data set in the report, for example a Count of 2, the wizard
            // starts by choosing among those data sets; with 0 it goes to the library.
            if (WizardData.RdlReportToAddMatrix.DataSets.Count > 0)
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
            // Only a finished wizard has a matrix whose size and position are checked against the
            // body.
            if (Result == WizardResult.Finished)
            {
                var cmd = UI.InteractionLogic.RegionResizingLogic.CheckRegionForRdlObjectFit(WizardData.RdlReportToAddMatrix,
                                                                                               WizardData.RdlReportToAddMatrix.Body,
                                                                                               WizardData.RdlMatrix.Height.Inches,
                                                                                               WizardData.RdlMatrix.Width.Inches,
                                                                                               WizardData.RdlMatrix.Top.Inches,
                                                                                               WizardData.RdlMatrix.Left.Inches);
                if (cmd != null)
                {
                    WizardCommandManager.DoCommand(cmd);
                }
            }
                    
            // Called whatever the result, with both the wizard's and the report control's command
            // managers.
            WizardStateUtils.HandleCommandManagersOnWizardClosed(Result, WizardCommandManager, 
                OwnerUIEngine.DocumentControlPresenter.ReportControl.GetCommandManager());
            base.OnWizardWindowClosed();
            // Cleared after the base cleanup so the next access builds a new state.
            _stateChooseDataSetFromReport = null;
        }

        protected override MatrixWizardStateMatrixEditor CreateWizardStateMatrixEditor()
        {
            return MatrixWizardStateFactory.CreateStateMatrixEditor(this,
                                                                    WizardData,
                                                                    WizardCommandManager);
        }
    }
}
