/*
 * Defines the wizard outcome, the state event delegates, and the state interface. Each state knows
 * its owning wizard and handles entry, data invalidation, cleanup after closing, Next, Back,
 * Finish and a cancellable close.
 */
using System.ComponentModel;

namespace TorriRa.UI.WizardPanes
{
    public enum WizardResult
    {
        /// <summary>
        /// Canceled is zero, so a default WizardResult reads as Canceled.
        /// </summary>
        Canceled = 0,
        Finished,
        Error
    }

    public delegate void WizardStateEventHandler(IWizardState sender);
    public delegate void WizardStateClosingEventHandler(IWizardState sender, CancelEventArgs e);

    public interface IWizardState
    {
        IWizardControl OwnerWizard { get; }

        void EnterWizardState();
        void InvalidateStateData();
        void CleanupAfterClosed();
        void HandleWizardNavigateNext();
        void HandleWizardNavigateBack();
        void HandleWizardNavigateFinish();
        void HandleWizardClosing(CancelEventArgs e);
    }
}
