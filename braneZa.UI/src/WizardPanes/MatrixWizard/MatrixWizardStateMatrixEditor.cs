/*
 * Shows the editor for the matrix held in the shared wizard data, through a
 * MatrixEditorControlPresenter whose view becomes the wizard window's content. The presenter is
 * kept between visits and rebuilt only when the matrix object in the data differs from the one it
 * edits. It is disposed when the wizard closes.
 */
using System;
using TorriRa.Common;
using TorriRa.Logging;
using TorriRa.BusinessLayer;
using TorriRa.RDL;
using TorriRa.UI.Controls;
using TorriRa.UI.Appearance;

namespace TorriRa.UI.WizardPanes.MatrixWizard
{
    public class MatrixWizardStateMatrixEditor
        : WizardStateBaseWithEvents
    {
        private static readonly ILogger Logger = SDK.GetLogger(typeof(MatrixWizardStateMatrixEditor));

        private IWizardControl _ownerWizard = null;

        private IStateData _wizardData = null;

        /// <summary>
        /// Command manager handed to the presenter; when it is null, a new UICommandManager is used
        /// instead.
        /// </summary>
        private ICommandManager _cmdManager = null;
        private MatrixEditorControlPresenter _presenter = null;

        #region Creation
        public interface IStateData
        {
            RDL.Matrix RdlMatrix { get; }
        }

        public MatrixWizardStateMatrixEditor(IWizardControl ownerWizard, IStateData wizardData, ICommandManager cmdManager) : base(ownerWizard)
        {
            _ownerWizard = ownerWizard;
            _wizardData = wizardData;
            _cmdManager = cmdManager;
            _presenter = null;
        }
        #endregion
        #region Public properties
        internal IStateData WizardData
        {
            get { return _wizardData; }
        }
        #endregion
        #region Overrides
        /// <summary>
        /// Always reports true and ignores assignments, so the wizard is asked to invalidate after
        /// this state whatever callers set.
        /// </summary>
        public override bool ShouldInvalidateNextState
        {
            get
            {
                return true;
            }
            set { }
        }

        public override string LocalizedWizardStateTitle
        {
            get { return CommonResources.GetString("UIControl.WizardPanes.WizardStateTitleMatrixEditor"); }
        }

        public override void CleanupAfterClosed()
        {
            UninitializePresenter();
        }
        #endregion
        #region Protected methods
        protected override void EnterWizardStateOverride()
        {
            Logger.Debug("Entering Wizard State: MatrixEditor");

            // Entering without a matrix is an error; the factory's forward handlers build one
            // before moving here.
            if (WizardData.RdlMatrix == null)
            {
                Logger.Error("RDL matrix is null when entering this state!");
                throw new Exception("RDL matrix is null when entering this state!");
            }
            if (ShouldReinitializePresenter())
            {
                ReinitializePresenter();
            }

            OwnerWizard.SetWizardWindowContent(_presenter.View, null);
        }

        /// <summary>
        /// Nothing is cleared here; the presenter is checked against the matrix on entry instead.
        /// </summary>
        protected override void InvalidateStateDataOverride() { }
        #endregion
        #region Private methods

        /// <summary>
        /// True on first entry, or after Back and a new forward step have put a different matrix
        /// object into the data, such as one built by a later CreateAndAddMatrix call.
        /// </summary>
        private bool ShouldReinitializePresenter()
        {
            return (_presenter == null
                || !ReferenceEquals(_presenter.RdlMatrix, _wizardData.RdlMatrix));
        }

        /// <summary>
        /// Disposes any old presenter before building one for the current matrix.
        /// </summary>
        private void ReinitializePresenter()
        {
            UninitializePresenter();

            _presenter = new MatrixEditorControlPresenter(_wizardData.RdlMatrix, 
                                                          OwnerWizard.OwnerUIEngine,
                                                          _cmdManager ?? new UICommandManager(),
                                                          Styles.PropertyDialogBox_Background);
        }


        private void UninitializePresenter()
        {
            if (_presenter != null)
            {
                _presenter.Dispose();
                _presenter = null;
            }
        }
        #endregion
    }
}
