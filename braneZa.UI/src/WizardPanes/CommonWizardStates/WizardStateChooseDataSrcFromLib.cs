/*
 * Provides a wizard step that shows a library browser of data sources, lets the user pick one, and
 * raises events when the pick changes or when the user asks to create new data. The browser
 * control is built on first access and its list's selection changes are wired to this state. The
 * presenter that fills the list is created on the first Loaded after an invalidation and then runs
 * a search. The flag _isStateInvalidated decides whether Loaded clears and searches again or
 * restores the selection kept in the shared IStateData. CleanupAfterClosed drops the control and
 * presenter and sets the flag again, so the next entry rebuilds both.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TorriRa.Common;
using TorriRa.Logging;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Repository;
using TorriRa.RDL;
using TorriRa.UI.Controls;
namespace TorriRa.UI.WizardPanes.CommonWizardStates
{
    #region WizardStateChooseDataSrcFromLib
    /// <summary>
    /// WizardStateChooseDataSrcFromLib
    /// </summary>
    public class WizardStateChooseDataSrcFromLib : WizardStateBaseWithEvents
    {
        #region public interface
        /// <summary>
        /// This class only reads SelectedRepoDataSrcFromLib or sets it to null, so the value it
        /// restores on re-entry has to be stored by other code.
        /// </summary>
        public interface IStateData
        {
            RepoElement SelectedRepoDataSrcFromLib { get; set; }
        }
        #endregion

        #region public events
        /// <summary>
        /// Raised after each list selection change, once Next has been enabled or disabled;
        /// handlers receive this state as sender.
        /// </summary>
        public event WizardStateEventHandler DataSrcSelectionChanged;
        /// <summary>
        /// Raised when the browser's special "new dataset" button is clicked.
        /// </summary>
        public event WizardStateEventHandler CreateNewData;
        #endregion

        #region constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public WizardStateChooseDataSrcFromLib(IWizardControl ownerWizard, IStateData wizardData)
            : base(ownerWizard)
        {
            // A null data object is rejected here because Loaded and InvalidateStateDataOverride
            // dereference it without checking.
            if (wizardData == null) throw new ArgumentNullException("Constructor parameters cannot be null");
            _wizardData = wizardData;
            // Starting invalidated makes the first Loaded run a search instead of restoring a
            // selection.
            _isStateInvalidated = true;
        }
        #endregion

        #region properties

        // Handling to access state data
        IStateData _wizardData;
        /// <summary>
        /// True means the next Loaded clears the selection, disables Next and searches again; false
        /// means it restores the stored selection.
        /// </summary>
        bool _isStateInvalidated;
        /// <summary>
        /// Reads the list's live selection; going through LibBrowserCtrl builds the control if it
        /// does not exist yet, and the cast throws if the selected item is not a RepoElement.
        /// </summary>
        internal RepoElement SelectedDataSourceOnUI { get { return (RepoElement)LibBrowserCtrl.LibraryElementListView.SelectedItem; } }
        internal IStateData WizardData { get { return _wizardData; } }
        
        
        /// <summary>
        /// LibBrowserCtrl referred to the control displayed inside the wizard
        /// </summary>
        ObjectBrowserControl _libBrowserCtrl;
        /// <summary>
        /// The selection handler is attached once for each control built here and detached in
        /// CleanupAfterClosed.
        /// </summary>
        private ObjectBrowserControl LibBrowserCtrl
        {
            get
            {
                if(_libBrowserCtrl == null)
                {
                    _libBrowserCtrl = ObjectBrowserControl.CreateObjectBrowserControlWithSpecialButton(
                      CommonResources.GetString("UIControl.ButtonCaption.NewDataset"), libBrowserCtrl_CreateNewDataHandler);
                    _libBrowserCtrl.MainGroupBoxHeader = WizardStateUtils.LocalizedNameOfDataSources;
                    _libBrowserCtrl.LibraryElementListView.SelectionChanged += LibraryElementListView_SelectionChanged;
                }

              return _libBrowserCtrl;
            }
        }

        #endregion

        #region IState methods
        
        /// <summary>
        /// DEFAULT_WIZARD_STATE_TITLE
        /// </summary>
        public override String LocalizedWizardStateTitle
        {
            get
            {
                return CommonResources.GetString("UIControl.WizardPanes.WizardStateTitleChooseDataSrcFromLibrary");
            }
        }

        /// <summary>
        /// Detaching before dropping the control removes the control's reference to this state;
        /// together with the cleared presenter and the set flag, the next entry builds a new
        /// control, presenter and search.
        /// </summary>
        public override void CleanupAfterClosed()
        {
            if(_libBrowserCtrl != null)
            {
               _libBrowserCtrl.LibraryElementListView.SelectionChanged -= LibraryElementListView_SelectionChanged;
                _libBrowserCtrl = null;
            }

            _libBrowserPresenter = null;
            _isStateInvalidated = true;
        }
        #endregion 

        void libBrowserCtrl_CreateNewDataHandler(object sender, RoutedEventArgs e)
        {
            if (this.CreateNewData != null)
                this.CreateNewData(this);
            return;
        }

        void LibraryElementListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Next is enabled exactly when an item is selected, for example disabled again if the
            // selection is cleared.
            OwnerWizard.WizardWindow.IsNavigateNextEnabled = (null != SelectedDataSourceOnUI);
            if (this.DataSrcSelectionChanged != null)
                this.DataSrcSelectionChanged(this);
        }

        /// <summary>
        /// Checks the field rather than the property so that clearing a selection never builds the
        /// control as a side effect.
        /// </summary>
        internal void SetUIDataSrcSelection(RepoElement selectedItem)
        {
            if (_libBrowserCtrl != null)
                _libBrowserCtrl.LibraryElementListView.SelectedItem = selectedItem;
        }
        
        protected override void EnterWizardStateOverride()
        {
            Logger.Debug("Entering Wizard State: ChooseDataSrcFromLib");
            // The selection and search logic runs in _libBrowserCtrl_Loaded, which is passed here
            // as the content's loaded callback.
            OwnerWizard.SetWizardWindowContent(LibBrowserCtrl, _libBrowserCtrl_Loaded);           
        }

        LibraryBrowserControlPresenter _libBrowserPresenter;

        private void _libBrowserCtrl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this._isStateInvalidated)
            {
                SetUIDataSrcSelection(null);
                // The presenter is created only once until CleanupAfterClosed, bound to this
                // control, the "RDL.DataSource" key and the SDK instance's repository identifier.
                if (_libBrowserPresenter == null)
                {
                    LibBrowserCtrl.SearchType = QueryType.Local;
                    _libBrowserPresenter = new LibraryBrowserControlPresenter(LibBrowserCtrl, "RDL.DataSource");
                    this._libBrowserPresenter.SetRepository(SDK.GetInstance().Identifier, null);
                }

                this.SetUIDataSrcSelection(null);
                // Next stays disabled until the user picks from the new results.
                OwnerWizard.WizardWindow.IsNavigateNextEnabled = false;

                this._libBrowserPresenter.DoSearch();
                // Cleared so that a later entry, for example coming back from a following step,
                // restores the stored pick instead of searching again.
                this._isStateInvalidated = false;
            }
            else
            {
                SetUIDataSrcSelection(_wizardData.SelectedRepoDataSrcFromLib);

                // If the list did not end up selecting the stored element, the stored value is
                // dropped so the shared data and the UI agree.
                if (SelectedDataSourceOnUI == null)
                {
                    _wizardData.SelectedRepoDataSrcFromLib = null;

                    OwnerWizard.WizardWindow.IsNavigateNextEnabled = false;
                }
                else
                {
                    OwnerWizard.WizardWindow.IsNavigateNextEnabled = true;
                }
            }

        }

        private static ILogger Logger = SDK.GetLogger(typeof(WizardStateChooseDataSrcFromLib));

        /// <summary>
        /// Clears the stored pick, makes the next Loaded search afresh, and flags the following
        /// state for invalidation as well.
        /// </summary>
        protected override void InvalidateStateDataOverride()
        {
            this._wizardData.SelectedRepoDataSrcFromLib = null;
            this._isStateInvalidated = true;
            ShouldInvalidateNextState = true;
        }
    }
    #endregion
}
