/*
 * Wizard step that shows a dependencies matching control for the report's DataSet elements against
 * the semantic element being imported. The presenter and its view are created on the first entry
 * and reused on every later entry until the wizard closes, so the same view comes back after Back.
 * The presenter's MatchSelectionChanged is relayed through this state's own event.
 * CleanupAfterClosed detaches, closes and drops the presenter.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Repository;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;
using TorriRa.SemanticEngine;
using TorriRa.UI.Controls;
using TorriRa.Common;

namespace TorriRa.UI.WizardPanes.DependencyWizard
{
    public class WizardStateDatasetsMatching : WizardStateBaseWithEvents
    {
        #region public interface
        public interface IStateData
        {
            Report RdlReportToAddElements { get; }
            ISemanticElement SemanticElementForDatasetsMatching { get; }
        }
        #endregion

        #region public events
        /// <summary>
        /// Re-raised with the presenter as sender rather than this state.
        /// </summary>
        public event EventHandler MatchSelectionChanged;
        #endregion

        IStateData _wizardData;
        public WizardStateDatasetsMatching(IWizardControl ownerWizard, IStateData wizardData) : base(ownerWizard)
        {
            _wizardData = wizardData;
        }
        internal IStateData WizardData { get { return _wizardData; } }
        #region IState members
        public override String LocalizedWizardStateTitle
        {
            get { return CommonResources.GetString("UIControl.WizardPanes.WizardStateTitleDatasetDependencyMatching"); }
        }

        public override void CleanupAfterClosed()
        {
            if (_presenter != null)
            {
                // Removing with a new delegate instance works because delegate removal matches on
                // target and method.
                _presenter.MatchSelectionChanged -= new System.EventHandler(DataSet_MatchSelectionChanged);
                _presenter.Close();
                _presenter = null;
            }
        }
        #endregion

        private TorriRa.UI.Controls.DependenciesMatchingControlPresenter _presenter;
        
        protected override void EnterWizardStateOverride()
        {
            // Every entry flags the following state for invalidation.
            this.ShouldInvalidateNextState = true;

            if (_presenter == null)
            {
                _presenter = new DependenciesMatchingControlPresenter(WizardData.RdlReportToAddElements,
                WizardData.SemanticElementForDatasetsMatching,
                ReportElementType.DataSet,
                new DependenciesMatchingControl());

                _presenter.MatchSelectionChanged += new System.EventHandler(this.DataSet_MatchSelectionChanged);
            }
            // No loaded callback is passed, since the presenter's view is complete once created.
            OwnerWizard.SetWizardWindowContent((FrameworkElement)_presenter.View, null);
        }

        void DataSet_MatchSelectionChanged(object sender, EventArgs e)
        {
            if (this.MatchSelectionChanged != null)
                this.MatchSelectionChanged(sender, e);
        }

        protected override void InvalidateStateDataOverride()
        {
            this.ShouldInvalidateNextState = true;
        }
    }
}
