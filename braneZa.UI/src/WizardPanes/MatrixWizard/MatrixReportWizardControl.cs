/*
 * Wizard control for matrix reports that owns the shared wizard data and three states created on
 * first access. The data is created in OnEnteringWizard, before the first state is entered, and
 * the WizardData getter throws when the data does not exist. The first state entered is the data
 * source chooser. When the window closes, the data is closed and the data and cached states are
 * dropped, so the next run builds fresh ones. Protected virtual factory methods let a derived
 * class supply its own data or states; the defaults delegate to MatrixReportWizardStateFactory.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TorriRa.Common;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Repository;
using TorriRa.RDL;
using TorriRa.SemanticEngine;
using TorriRa.UI.WizardPanes.CommonWizardStates;
using TorriRa.UI.Controls;
using TorriRa.UI.WizardPanes;


namespace TorriRa.UI.WizardPanes.MatrixWizard
{
    #region MatrixReportWizardControl
    /// <summary>
    /// MatrixReportWizardControl
    /// </summary>
    public class MatrixReportWizardControl : WizardControlBase
    {
        private MatrixReportWizardData _wizardData;
        private IWizardCommandManager _wizardCmdManager;
        private WizardStateChooseDataSrcFromLib _stateChooseDataSrcFromLib;
        private WizardStateChooseDataSetFromLib _stateChooseDataSetFromLib;
        private MatrixWizardStateMatrixEditor _stateMatrixEditor;
        #region constructor & destructor
        /// <summary>
        /// Constructor
        /// </summary>
        public MatrixReportWizardControl(UIEngine ownerUIEngine)
            : base(ownerUIEngine, new Size(Constants.WizardWindowDefaultChildContentWidth, Constants.WizardWindowDefaultChildContentHeight))
        {
            // Stays null until OnEnteringWizard, and again after the window closes.
            _wizardData = null;
        }

        #endregion

        #region public properties

        internal IWizardCommandManager WizardCommandManager {
            get{
                // Created on first use and not cleared when the window closes, so it is kept for
                // the life of this control.
                return _wizardCmdManager ?? (_wizardCmdManager = new WizardCommandManager());
            }
        }
        #region wizard data, also used by the factory class below to provide wizard states
        protected MatrixReportWizardData WizardData 
        { 
            get {
                // The state factory methods below read this, so building a state before
                // OnEnteringWizard or after close throws here.
                if (_wizardData == null)
                    throw new Exception("accessing wizard data when it is not ready (before this.OnEnteringWizard() is called)");
                return _wizardData;
                } 
        }       
        #endregion

        public override String LocalizedWizardName
        {
            get { return CommonResources.GetString("UIControl.WizardPanes.MatrixReportWizardName"); }
        }
        /// <summary>
        /// States are built lazily on first access and then cached until the wizard window closes,
        /// so every access while it runs returns the same instance.
        /// </summary>
        public WizardStateChooseDataSrcFromLib WizardStateChooseDataSrcFromLib
        {
            get { return _stateChooseDataSrcFromLib ?? (_stateChooseDataSrcFromLib = CreateWizardStateChooseDataSrcFromLib()); }
        }
        public WizardStateChooseDataSetFromLib WizardStateChooseDataSetFromLib
        {
            get { return _stateChooseDataSetFromLib ?? (_stateChooseDataSetFromLib = CreateWizardStateChooseDataSetFromLib()); }
        }

        public MatrixWizardStateMatrixEditor WizardStateMatrixEditor
        {
            get { return _stateMatrixEditor ?? (_stateMatrixEditor = CreateWizardStateMatrixEditor()); }
        }

        #endregion

        #region WizardControlBase overrides
        protected override void OnEnteringWizard()
        {
            base.OnEnteringWizard();
            _wizardData = CreateWizardData(); // we need this task of creating _wizardData be done earlier than EnterFirstStateOnStart()
        }
        protected override void EnterFirstStateOnStart()
        {
            // Reading the property builds the state, which reads WizardData, so the data must
            // already exist at this point.
            ChangeWizardState(WizardStateChooseDataSrcFromLib);
        }

        // the trick that allow wizard states can really get disposed when the wizard is closed
        protected override void OnWizardWindowClosed()
        {
            // The null check makes a second close notification do nothing.
            if (_wizardData != null)
            {
                _wizardData.Close(); // the trick that allow wizard states can really get disposed after the wizard is closed
                _wizardData = null;
                // Clearing the cached states makes the getters build new ones bound to the next
                // run's data.
                _stateChooseDataSrcFromLib = null;
                _stateChooseDataSetFromLib = null;
                _stateMatrixEditor = null;
            }
        }
        #endregion

        #region customized wizard state factory
        // for optional customization by derived class
        protected virtual MatrixReportWizardData CreateWizardData()
        {
            return new MatrixReportWizardData();
        }
        protected virtual WizardStateChooseDataSrcFromLib CreateWizardStateChooseDataSrcFromLib()
        {
            return MatrixReportWizardStateFactory.CreateStateChooseDataSrcFromLib(this, WizardData);
        }
        protected virtual WizardStateChooseDataSetFromLib CreateWizardStateChooseDataSetFromLib()
        {            
            return MatrixReportWizardStateFactory.CreateStateChooseDataSetFromLib(this, WizardData);
        }
        protected virtual MatrixWizardStateMatrixEditor CreateWizardStateMatrixEditor()
        {
            // Only the matrix editor state receives the command manager.
            return MatrixReportWizardStateFactory.CreateStateMatrixEditor(this, WizardData, this.WizardCommandManager);
        }
        #endregion
    }
    #endregion
}
