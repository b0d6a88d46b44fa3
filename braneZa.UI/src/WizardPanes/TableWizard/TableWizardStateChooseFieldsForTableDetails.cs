/*
 * Implements the wizard step where the user picks the fields for a table's detail rows. On each
 * entry it requires a non-null table from the shared state data and discards any previous view and
 * presenter. It then builds a new TableDetailsControl with its presenter and places the view in
 * the wizard window. The presenter uses the command manager given at construction, or a new
 * UICommandManager if none was given. When the wizard closes, CleanupAfterClosed closes the
 * presenter.
 */
using System;
using TorriRa.BusinessLayer;
using TorriRa.Logging;
using TorriRa.RDL;
using TorriRa.UI.Controls;
using ControlResources = TorriRa.Common.CommonResources;

namespace TorriRa.UI.WizardPanes.TableWizard
{
    /// <summary>
    /// This class is part of the TableWizard family. It represents the state where
    /// we prompt user to pick field components of a tabular control's Details columns and
    /// Details group. (applicable for TableWizard, TabularReportWizard, MatrixWizard)
    /// </summary>
    public class TableWizardStateChooseFieldsForTableDetails : WizardStateBaseWithEvents
    {
        #region Member Variables

        private static readonly ILogger Logger = SDK.GetLogger(typeof(TableWizardStateChooseFieldsForTableDetails));

        /// <summary>
        /// These are set on entry and cleared by UninitializeViewAndPresenter; they are null before
        /// the first entry and after cleanup.
        /// </summary>
        private IStateData _wizardData;
        private TableDetailsControl _view;
        private TableDetailsControlPresenter _presenter;
        
        /// <summary>
        /// Existing command manager passed in from the wizard
        /// that will be used whenever the state's presenter is created.
        /// </summary>
        private ICommandManager _cmdManager;

        #endregion

        /// <summary>
        /// The only data this state needs is the table being edited; TabularReportWizardData
        /// implements this interface.
        /// </summary>
        public interface IStateData
        {
            Table RdlTable { get; }
        }

        #region Constructors

        /// <summary>
        /// Passing null here means every entry creates its own UICommandManager, so edits made in
        /// this step are not recorded in any wizard-wide manager.
        /// </summary>
        public TableWizardStateChooseFieldsForTableDetails(IWizardControl ownerWizard, IStateData wizardData) :
            this(ownerWizard, wizardData, null)
        {
        }

        public TableWizardStateChooseFieldsForTableDetails(IWizardControl ownerWizard, IStateData wizardData, ICommandManager cmdManager) : 
            base(ownerWizard)
        {
            _wizardData = wizardData;
            _cmdManager = cmdManager;
        }
        #endregion

        internal IStateData WizardData
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _wizardData; }
        }

        public override string LocalizedWizardStateTitle
        {
            get { return ControlResources.GetString("UIControl.WizardPanes.WizardStateTitleChooseDataFieldsForTable"); }
        }

        public override void CleanupAfterClosed()
        {
            UninitializeViewAndPresenter();
        }

        /// <summary>
        /// The presenter is rebuilt on every entry, so it always binds to whatever table the state
        /// data holds at that moment.
        /// </summary>
        protected override void EnterWizardStateOverride()
        {
            Logger.Debug("Entering Wizard State: ChooseFieldsForTableDetails");

            // A missing table is treated as an error and throws, so an earlier step must set
            // RdlTable before this state is entered.
            if (WizardData.RdlTable == null)
            {
                Logger.Error("RDL table is null when entering this state!");
                throw new Exception("RDL table is null when entering this state!");
            }

            ShouldInvalidateNextState = true;

            // Closing the old presenter first keeps two presenters from being attached to the same
            // table after re-entry.
            UninitializeViewAndPresenter();
            InitializeViewAndPresenter();
            OwnerWizard.SetWizardWindowContent(_view, null);
        }

        /// <summary>
        /// Nothing else needs clearing, because the view and presenter are recreated on the next
        /// entry anyway.
        /// </summary>
        protected override void InvalidateStateDataOverride()
        {
            ShouldInvalidateNextState = true;
        }

        private void InitializeViewAndPresenter()
        {
            _view = new TableDetailsControl();
            // The wizard window is passed as the owner window, so the window must already exist
            // when this state is entered.
            _presenter = new TableDetailsControlPresenter(
                _wizardData.RdlTable,
                _cmdManager != null ? _cmdManager : new UICommandManager(),
                OwnerWizard.WizardWindow.ThisObjAsWindow,
                _view);
        }

        /// <summary>
        /// Works whether or not a presenter exists, as on the first entry; the presenter is closed
        /// before its reference is dropped.
        /// </summary>
        private void UninitializeViewAndPresenter()
        {
            _view = null;
            if (_presenter != null)
            {
                _presenter.Close();
                _presenter = null;
            }
        }
    }
}
