/*
 * Lets the user pick a library data set that depends on the data source chosen earlier in the
 * wizard. The list control is built lazily and handed to the wizard window. When it raises Loaded,
 * it either runs a reverse-dependency search for data sets of the stored source or, if nothing was
 * invalidated since the last search, reselects the data set remembered in the shared state data.
 * Selection changes on the list toggle the wizard's Next button and raise DataSetSelectionChanged.
 * Invalidating the state or closing the wizard drops the chosen data set or the view and
 * presenter, and sets the flag so the next Loaded searches again.
 */
using System;
using System.Windows.Controls;

using TorriRa.Common;
using TorriRa.Logging;
using TorriRa.RDL;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Repository;
using TorriRa.UI.Controls;

namespace TorriRa.UI.WizardPanes.CommonWizardStates
{
    public class WizardStateChooseDataSetFromLib : WizardStateBaseWithEvents
    {
        private static readonly ILogger Logger = SDK.GetLogger(typeof(WizardStateChooseDataSrcFromLib));

        /// <summary>
        /// Shared wizard data; the constructor rejects null, so it is never null afterwards.
        /// </summary>
        private IStateData _wizardData = null;

        private LibraryBrowserControlPresenter _libBrowserPresenter = null;
        private ObjectBrowserControl _libBrowserCtrl = null;
        /// <summary>
        /// True when the next Loaded must run a fresh search rather than restore the earlier
        /// selection. It starts true, is set by invalidation and cleanup, and is cleared only once
        /// a search has been started.
        /// </summary>
        private bool _isStateInvalidated = false;

        /// <summary>
        /// Raised from the list's SelectionChanged handler after the Next button has been updated;
        /// the argument is this state.
        /// </summary>
        public event WizardStateEventHandler DataSetSelectionChanged = null;

        #region Creation

        /// <summary>
        /// Read view of the shared data: the data source picked earlier and the data set chosen in
        /// this state.
        /// </summary>
        public interface IStateData
        {
            RDL.DataSource SelectedRdlDataSrcFromLib { get; }
            RepoElement SelectedRepoDataSetFromLib { get; set; }
        }

        /// <summary>
        /// Adds a setter for the data source, hiding the read-only member of IStateData, so holders
        /// of this interface can assign it.
        /// </summary>
        public interface IFullAccessStateData
            : IStateData
        {
            new RDL.DataSource SelectedRdlDataSrcFromLib { get; set; }
        }

        public WizardStateChooseDataSetFromLib(IWizardControl ownerWizard, IStateData wizardData)
            : base(ownerWizard)
        {
            if (ownerWizard == null || wizardData == null)
            {
                throw new ArgumentNullException("Constructor parameters cannot be null");
            }

            _wizardData = wizardData;
            _isStateInvalidated = true;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// The item currently selected in the list, cast to RepoElement, or null when nothing is
        /// selected. Reading it builds the control through LibBrowserCtrl if none exists yet.
        /// </summary>
        internal RepoElement SelectedDataSetOnUI
        {
            get
            {
                return (RepoElement)LibBrowserCtrl.LibraryElementListView.SelectedItem;
            }
        }

        internal IStateData WizardData
        {
            get
            {
                return _wizardData;
            }
        }

        #endregion

        #region Private properties

        /// <summary>
        /// Creates the control on first use, sets its header and subscribes to selection changes.
        /// CleanupViewAndPresenter unsubscribes and clears the field, so the next access builds a
        /// fresh control.
        /// </summary>
        private ObjectBrowserControl LibBrowserCtrl
        {
            get
            {
                if (_libBrowserCtrl == null)
                {
                    _libBrowserCtrl = new ObjectBrowserControl();

                    _libBrowserCtrl.MainGroupBoxHeader = WizardStateUtils.LocalizedNameOfDataSets;

                    _libBrowserCtrl.LibraryElementListView.SelectionChanged += LibraryElementListView_SelectionChanged;
                }

                return _libBrowserCtrl;
            }
        }

        #endregion

        #region Overrides

        public override string LocalizedWizardStateTitle
        {
            get
            {
                return CommonResources.GetString("UIControl.WizardPanes.WizardStateTitleChooseDataSetFromLibrary");
            }
        }

        public override void CleanupAfterClosed()
        {
            CleanupViewAndPresenter();
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Does nothing while no control exists, so unlike SelectedDataSetOnUI it never forces the
        /// control to be built.
        /// </summary>
        internal void SetUIDataSetSelection(RepoElement selectedItem)
        {
            if (_libBrowserCtrl != null)
            {
                _libBrowserCtrl.LibraryElementListView.SelectedItem = selectedItem;
            }
        }

        #endregion

        #region Protected methods

        protected override void EnterWizardStateOverride()
        {
            Logger.Debug("Entering Wizard State: ChooseDataSetFromLib");
            // Passing LibBrowserCtrl builds the control first, so _libBrowserCtrl is set before
            // the Loaded handler reads it.
            OwnerWizard.SetWizardWindowContent(LibBrowserCtrl, new System.Windows.RoutedEventHandler(_libBrowserCtrl_Loaded));
        }

        /// <summary>
        /// Clears the stored data set and forces a fresh search on the next Loaded;
        /// ShouldInvalidateNextState marks later states for invalidation as well.
        /// </summary>
        protected override void InvalidateStateDataOverride()
        {
            _wizardData.SelectedRepoDataSetFromLib = null;
            _isStateInvalidated = true;
            ShouldInvalidateNextState = true;
        }

        #endregion

        #region Private methods

        private void LibraryElementListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Next is enabled only while some data set is selected.
            OwnerWizard.WizardWindow.IsNavigateNextEnabled = (null != SelectedDataSetOnUI);

            if (this.DataSetSelectionChanged != null)
            {
                this.DataSetSelectionChanged(this);
            }
        }

        /// <summary>
        /// Detaches the handler before dropping the control, so the old control no longer calls
        /// into this state. The presenter is dropped too, so the next search builds a new one over
        /// the new control.
        /// </summary>
        private void CleanupViewAndPresenter()
        {
            if (_libBrowserCtrl != null)
            {
                _libBrowserCtrl.LibraryElementListView.SelectionChanged -= LibraryElementListView_SelectionChanged;
                _libBrowserCtrl = null;
            }

            _libBrowserPresenter = null;

            _isStateInvalidated = true;
        }

        /// <summary>
        /// Handler passed with the control to SetWizardWindowContent in EnterWizardStateOverride;
        /// it picks between a new search and restoring the last choice.
        /// </summary>
        private void _libBrowserCtrl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Following steps only needed when switching states
            if (_isStateInvalidated)
            {
                // A stale state searches again for data sets of the stored data source.
                ConfigLibraryBrowserForDataSetsAndExecuteSearch(WizardData.SelectedRdlDataSrcFromLib);
            }
            else
            {
                // Otherwise the list still holds the last results, so only the earlier choice is
                // reselected.
                ConfigPrevSelectedDataSetInLibBrowser();
            }
        }

        /// <summary>
        /// Checks the data source, then searches. Each failed check shows a message, disables Next
        /// and tears down the view, leaving the flag set so the next visit starts over. On success
        /// the flag is cleared, so a later Loaded only restores the selection.
        /// </summary>
        private void ConfigLibraryBrowserForDataSetsAndExecuteSearch(DataSource cachedDataSrcRepoElement)
        {
            SetUIDataSetSelection(null);

            if (cachedDataSrcRepoElement == null)
            {
                Logger.Error("No chosen data source, or failed to retrieve it from Library.");
                MessageBoxTools.ShowOKMessage(CommonResources.GetString("UIControl.WizardStateChooseDataSetFromLib.NoDataSource"), MessageBoxTools.MessageBoxType.Information);
                OwnerWizard.WizardWindow.IsNavigateNextEnabled = false;
                CleanupViewAndPresenter();
                return;
            }

            // A source with an empty ObjectId cannot serve as the key of the reverse-dependency
            // search below.
            if (cachedDataSrcRepoElement.ObjectId == Guid.Empty)
            {
                Logger.Error("The selected data source does not have a GUID; cannot perform search for datasets.");
                MessageBoxTools.ShowOKMessage(CommonResources.GetString("UIControl.WizardStateChooseDataSetFromLib.NoGUID"), MessageBoxTools.MessageBoxType.Information);
                OwnerWizard.WizardWindow.IsNavigateNextEnabled = false;
                CleanupViewAndPresenter();
                return;
            }

            // The presenter is kept across visits and built over the current control; only
            // CleanupViewAndPresenter clears it.
            if (_libBrowserPresenter == null)
            {
                _libBrowserPresenter = new LibraryBrowserControlPresenter(LibBrowserCtrl, "RDL.DataSet");
            }

            SetUIDataSetSelection(null);
            OwnerWizard.WizardWindow.IsNavigateNextEnabled = false;
            // Searches locally for RDL.DataSet elements that depend on the source's ObjectId; Next
            // stays disabled until the user picks a result.
            _libBrowserPresenter.DoSearchWithReverseDependency(cachedDataSrcRepoElement.ObjectId, "RDL.DataSet", QueryType.Local);
            _isStateInvalidated = false;
        }

        /// <summary>
        /// If nothing is remembered, or the list cannot select the remembered element, the
        /// selection reads back as null. In that case the stored choice is cleared and Next
        /// disabled; otherwise Next is enabled.
        /// </summary>
        private void ConfigPrevSelectedDataSetInLibBrowser()
        {
            SetUIDataSetSelection(_wizardData.SelectedRepoDataSetFromLib);

            if (SelectedDataSetOnUI == null)
            {
                _wizardData.SelectedRepoDataSetFromLib = null;
                OwnerWizard.WizardWindow.IsNavigateNextEnabled = false;
                return;
            }

            OwnerWizard.WizardWindow.IsNavigateNextEnabled = true;
        }

        #endregion
    }
}
