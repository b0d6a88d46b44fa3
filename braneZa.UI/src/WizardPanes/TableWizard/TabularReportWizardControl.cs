using TorriRa.UI.WizardPanes.CommonWizardStates;
using ControlResources=TorriRa.Common.CommonResources;

namespace TorriRa.UI.WizardPanes.TableWizard
{
    /// <summary>
    /// This is the Wizard control that is intended to serve as the base of specialized flavors of 
    /// tabular wizard. (eg. adding a table into a report (TableWizard), adding a matrix(MatrixWizard)
    /// creating a tabular report(TabularReportWizard), etc.). It builds on the default
    /// implementation of IWizardControl (WizardControlBase).
    /// 
    /// The basic wizard control is defined in terms of its own set of wizard states--WizardState
    /// The basic set of wizard states for a tabular wizard are the following: 
    /// 
    ///  StateChooseDataSrcFromLib: prompt user to select a datasource from Repository
    ///  StateChooseDataSetFromLib: prompt user to select a dataset from Repository
    ///  StateChooseFieldsForTableDetails: prompt user to pick field components of 
    ///           a tabular control's Details columns and Details group (applicable for TableWizard
    ///           TabularReportWizard and MatrixWizard)
    ///  StateChooseTableGroupings: prompt user to create table groupins (applicable for TableWizard
    ///           TabularReportWizard and MatrixWizard)
    /// 
    /// The actual set of states is defined by a derived class, which derives from this class.
    /// </summary>

    public class TabularReportWizardControl : WizardControlBase
    {
        #region Member Variables

        /// <summary>
        /// Each wizard state is created lazily on first use and then reused until the wizard
        /// window closes.
        /// </summary>
        private WizardStateChooseDataSrcFromLib _stateChooseDataSrcFromLib;
        private WizardStateChooseDataSetFromLib _stateChooseDataSetFromLib;
        private TableWizardStateChooseFieldsForTableDetails _stateChooseFieldsForTableDetails;
        private TableWizardStateChooseTableGroupings _stateChooseTableGroupings;
        private TabularReportWizardData _wizardData;
        private IWizardCommandManager _wizardCmdManager;

        #endregion

        #region Constructors

        public TabularReportWizardControl(UIEngine ownerUIEngine)
            : base(ownerUIEngine)
        {
            // Data stays null until OnEnteringWizard, and the WizardData getter throws before
            // then.
            _wizardData = null;
        }
        #endregion

        internal IWizardCommandManager WizardCommandManager
        {
            // Created on first use, so derived constructors can use it before any other setup.
            get { return _wizardCmdManager ?? (_wizardCmdManager = new WizardCommandManager()); }
        }

        public override string LocalizedWizardName
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return ControlResources.GetString("UIControl.WizardPanes.TabularReportWizardName"); }
        }
        
        protected TabularReportWizardData WizardData
        {
            get
            {
                if(_wizardData == null)
                    throw new System.Exception("accessing wizard data when it is not ready (before this.OnEnteringWizard() is called)");
                
                return _wizardData;
            }
        }
        
        public WizardStateChooseDataSrcFromLib WizardStateChooseDataSrcFromLib
        {
            // The factories get the raw field, so a state created before OnEnteringWizard holds
            // null data.
            get { return _stateChooseDataSrcFromLib ?? (_stateChooseDataSrcFromLib = CreateStateChooseDataSrcFromLib()); }
        }

        public WizardStateChooseDataSetFromLib WizardStateChooseDataSetFromLib
        {
            get { return _stateChooseDataSetFromLib ?? (_stateChooseDataSetFromLib = CreateStateChooseDataSetFromLib()); }
        }
        
        public TableWizardStateChooseFieldsForTableDetails WizardStateChooseFieldsForTableDetails
        {
            get { return _stateChooseFieldsForTableDetails ?? 
                (_stateChooseFieldsForTableDetails = CreateStateChooseFieldsForTableDetails()); }
        }
        
        public TableWizardStateChooseTableGroupings WizardStateChooseTableGroupings
        {
            get { return _stateChooseTableGroupings ?? (_stateChooseTableGroupings = CreateStateChooseTableGroupings()); }
        }

        protected override void OnEnteringWizard()
        {
            base.OnEnteringWizard();
            // Runs after the base call, so the data exists before the first state is entered.
            _wizardData = CreateWizardData();
        }

        protected override void EnterFirstStateOnStart()
        {
            // A tabular report always starts from choosing a data source.
            ChangeWizardState(WizardStateChooseDataSrcFromLib);
        }

        protected override void OnWizardWindowClosed()
        {
            // Closed and cleared, so a later entry into the wizard builds fresh data. A second
            // close does nothing.
            if (_wizardData != null)
            {
                _wizardData.Close();
                _wizardData = null;
                _stateChooseDataSrcFromLib = null;
                _stateChooseDataSetFromLib = null;
                _stateChooseFieldsForTableDetails = null;
                _stateChooseTableGroupings = null;
            }
        }

        /// <summary>
        /// Overridden by derived wizards to supply their own data type, such as TableWizardData.
        /// </summary>
        protected virtual TabularReportWizardData CreateWizardData()
        {
            return new TabularReportWizardData();
        }

        protected virtual WizardStateChooseDataSrcFromLib CreateStateChooseDataSrcFromLib()
        {
            return TabularReportWizardStateFactory.CreateStateChooseDataSrcFromLib(this, _wizardData);
        }

        protected virtual WizardStateChooseDataSetFromLib CreateStateChooseDataSetFromLib()
        {
            return TabularReportWizardStateFactory.CreateStateChooseDataSetFromLib(this, _wizardData);
        }

        protected virtual TableWizardStateChooseFieldsForTableDetails CreateStateChooseFieldsForTableDetails()
        {
            return TabularReportWizardStateFactory.CreateStateChooseFieldsForTableDetails(this, _wizardData);
        }

        protected virtual TableWizardStateChooseTableGroupings CreateStateChooseTableGroupings()
        {
            return TabularReportWizardStateFactory.CreateStateChooseTableGroupings(this, _wizardData);
        }
    }
}
