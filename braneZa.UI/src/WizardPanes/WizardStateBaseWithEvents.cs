/*
 * Base for wizard states that turns each wizard callback into an event. EnterWizardState and
 * InvalidateStateData are sealed and always run the derived override first, then raise their
 * event. As a result, EnteredState handlers see content the state has already set up. The
 * navigation and closing handlers only raise the matching event and stay overridable, so a derived
 * state can act before calling base.
 */
using System.ComponentModel; // for CancelEventArgs
using System.Windows;
using TorriRa.Common;
using TorriRa.UI.Controls;
using System.Media;
using TorriRa.UI.WizardPanes;

namespace TorriRa.UI.WizardPanes 
{
    public abstract class WizardStateBaseWithEvents : WizardStateBase
    {
        public event WizardStateEventHandler EnteredState;            
        public event WizardStateEventHandler StateInvalidated;
        public event WizardStateEventHandler WizardNavigateNext;
        public event WizardStateEventHandler WizardNavigateBack;
        public event WizardStateEventHandler WizardNavigateFinish;
        /// <summary>
        /// Passes the wizard's closing CancelEventArgs through to handlers unchanged.
        /// </summary>
        public event WizardStateClosingEventHandler WizardNavigateClosing;

        protected WizardStateBaseWithEvents(IWizardControl ownerWizard): base(ownerWizard)
        {
        }

        public sealed override void EnterWizardState()
        {
            // The title is shown before the derived state sets its content.
            this.ShowWizardStateTitle();

            this.EnterWizardStateOverride();

            // Raised after the override, so subscribers can rely on the state's content being in
            // place.
            if (this.EnteredState != null)
                this.EnteredState(this);
        }

        public sealed override void InvalidateStateData()
        {
            // No title step here: invalidation only resets data through the override, then
            // notifies.
            this.InvalidateStateDataOverride();

            if (this.StateInvalidated != null)
                this.StateInvalidated(this);
        }

        /// <summary>
        /// With no subscriber, a Next request does nothing.
        /// </summary>
        public override void HandleWizardNavigateNext()
        {
            if (this.WizardNavigateNext != null)
                this.WizardNavigateNext(this);
        }

        public override void HandleWizardNavigateBack()
        {
            if (this.WizardNavigateBack != null)
                this.WizardNavigateBack(this);
        }

        public override void HandleWizardNavigateFinish()
        {
            if (this.WizardNavigateFinish != null)
                this.WizardNavigateFinish(this);
        }

        public override void HandleWizardClosing(CancelEventArgs e)
        {
            if (this.WizardNavigateClosing != null)
                this.WizardNavigateClosing(this, e);
        }

        #region derived class implements this to reset itself before entering state
        protected abstract void EnterWizardStateOverride();
        #endregion

        #region derived class implements this to reset itself before needing retention
        protected abstract void InvalidateStateDataOverride();
        #endregion
    }
}
