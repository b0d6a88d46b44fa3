using System;
using TorriRa.BusinessLayer;
using TorriRa.Logging;
using TorriRa.RDL;
using TorriRa.UI.Appearance;
using TorriRa.UI.Controls;
using ControlResources=TorriRa.Common.CommonResources;

namespace TorriRa.UI.WizardPanes.TableWizard
{
    /// <summary>
    /// This class is part of the TableWizard family. It represents the state where
    /// we prompt user to create table groupins (applicable for TableWizard, TabularReportWizard 
    /// and MatrixWizard). It created a TableGroupingsControl to visually represent the table groupings.
    /// </summary>
    public class TableWizardStateChooseTableGroupings : WizardStateBaseWithEvents
    {
        #region Member Variables

        private TableWizardStateChooseTableGroupings.IStateData _wizardData;
        private static readonly ILogger Logger = SDK.GetLogger(typeof(TableWizardStateChooseTableGroupings));
        private TableGroupingControlPresenter _presenter;
        
        /// <summary>
        /// Used to check whether the rdl table changes.
        /// </summary>
        private Table _rdlTableInPresenter;
        
        /// <summary>
        /// Existing command manager passed in from the wizard
        /// that will be used whenever the state's presenter is created.
        /// </summary>
        private ICommandManager _cmdManager;

        #endregion

        /// <summary>
        /// Data this state needs from the wizard: the table being grouped.
        /// </summary>
        public interface IStateData
        {
            Table RdlTable { get; }
        }

        #region Constructors

        public TableWizardStateChooseTableGroupings(IWizardControl ownerWizard, IStateData wizardData) : 
            this(ownerWizard, wizardData, null)
        {
        }

        public TableWizardStateChooseTableGroupings(IWizardControl ownerWizard, IStateData wizardData, ICommandManager cmdManager) : 
            base(ownerWizard)
        {
            _wizardData = wizardData;
            _cmdManager = cmdManager;
        }
        #endregion

        internal TableWizardStateChooseTableGroupings.IStateData WizardData
        {
            get { return _wizardData; }
        }

        public override string LocalizedWizardStateTitle
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return ControlResources.GetString("UIControl.WizardPanes.WizardStateTitleChooseTableGroupings"); }
        }

        public override void CleanupAfterClosed()
        {
            CleanupPresenter();
        }

        protected override void EnterWizardStateOverride()
        {
            Logger.Debug("Entering Wizard State: ChooseTableGroupings");

            if (WizardData.RdlTable == null)
            {
                Logger.Error("RDL table is null when entering this state!");
                throw new Exception("RDL table is null when entering this state!");
            }

            // need to recreate the presenter when the table object changes
            if (_rdlTableInPresenter == null ||
                !object.ReferenceEquals(_rdlTableInPresenter, _wizardData.RdlTable))
            {
                CleanupPresenter();

                _rdlTableInPresenter = _wizardData.RdlTable;
                _presenter = new TableGroupingControlPresenter(
                    _rdlTableInPresenter, _cmdManager ?? new UICommandManager(), new TableGroupingControl(Styles.PropertyDialogBox_Background));
            }
   
            // Also shows the reused presenter's view when no rebuild happened.
            OwnerWizard.SetWizardWindowContent(_presenter.View, null);
            ShouldInvalidateNextState = true;
        }

        protected override void InvalidateStateDataOverride()
        {
            // Clearing the cached table forces a new presenter on the next entry.
            _rdlTableInPresenter = null;
            ShouldInvalidateNextState = true;
        }

        private void CleanupPresenter()
        {
            if (_presenter != null)
            {
                _presenter.Dispose();
                _presenter = null;
            }
        }

    }
}
