/*
 * Wizard step that shows a dependencies matching control for ReportParameter elements, fed with
 * the query parameter dependencies from the shared data. The presenter is created once and kept.
 * Each entry appends QueryParamsInDataSets to it, and Back calls ClearAddedElements before the
 * base raises WizardNavigateBack, pairing with that append. CleanupAfterClosed closes and drops
 * the presenter.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;
using TorriRa.Common;
using TorriRa.BusinessLayer.Repository;
using TorriRa.UI.Controls;
using TorriRa.SemanticEngine;

namespace TorriRa.UI.WizardPanes.DependencyWizard
{
    /// <summary>
    /// Wizard State for choosing parameters to match with dependency
    /// </summary>
    public class WizardStateParametersMatching : WizardStateBaseWithEvents
    {
        #region public interface
        public interface IStateData
        {
            Report RdlReportToAddElements { get; }
            ISemanticElement SemanticElementForParametersMatching { get; }
            /// <summary>
            /// May be null; entry then shows the control without adding anything.
            /// </summary>
            IList<Dependency> QueryParamsInDataSets { get; }
        }
        #endregion

        IStateData _wizardData;
        #region constructor
        public WizardStateParametersMatching(IWizardControl ownerWizard, IStateData wizardData) : base(ownerWizard)
        {
            _wizardData = wizardData;
        }
        #endregion

        #region properties
        public IStateData WizardData { get { return _wizardData; } }
        #endregion

        #region IState members
        public override String LocalizedWizardStateTitle
        {
            get { return CommonResources.GetString("UIControl.WizardPanes.WizardStateTitleParametersDependencyMatching"); }
        }

        #endregion

        private DependenciesMatchingControlPresenter _presenter;
        protected override void EnterWizardStateOverride()
        {
            // Every entry flags the following state for invalidation.
            this.ShouldInvalidateNextState = true;

            if (_presenter == null)
            {
                _presenter = new DependenciesMatchingControlPresenter(WizardData.RdlReportToAddElements,
                WizardData.SemanticElementForParametersMatching,
                ReportElementType.ReportParameter,
                new DependenciesMatchingControl());
            }
            if (_wizardData.QueryParamsInDataSets != null)
            {
                // Runs on each entry, not only when the presenter is created, so the list is added
                // again after a Back and re-entry.
                _presenter.AddElementRange(_wizardData.QueryParamsInDataSets);
            }
            OwnerWizard.SetWizardWindowContent((System.Windows.FrameworkElement)_presenter.View, null);
        }

        public override void HandleWizardNavigateBack()
        {
            // Clearing first means the Back handlers, which backtrack to the previous state, run
            // after the added elements are gone.
            if(_presenter != null)
                _presenter.ClearAddedElements();

            base.HandleWizardNavigateBack();
        }

        protected override void InvalidateStateDataOverride()
        {
            this.ShouldInvalidateNextState = true;
        }


        /// <summary>
        /// Unlike the datasets state, no presenter event was subscribed here, so there is nothing
        /// to detach before closing.
        /// </summary>
        public override void CleanupAfterClosed()
        {
            if (_presenter != null)
            {
                _presenter.Close();
                _presenter = null;
            }
        }
    }
}
