using System.Windows;
using TorriRa.UI.Templates;

namespace TorriRa.UI.WizardPanes
{
    public interface IWizardControl
    {
        /// <summary>
        /// The engine that owns this wizard and receives what it produces.
        /// </summary>
        UIEngine OwnerUIEngine { get; }

        bool IsWizardRunning { get; }
        IWizardWindow WizardWindow { get; }
        /// <summary>
        /// False when there is no earlier state to go back to.
        /// </summary>
        bool IsBacktrackAvailable { get; }

        /// <summary>
        /// Blocks until the wizard closes, then returns how it ended.
        /// </summary>
        WizardResult EnterWizard();

        /// <summary>
        /// Transite wizard to another state...all wizard operation is delegated to the
        /// state (Note that there is no wizard specific methods on this interface like
        /// HandleNavigateNext(), HandleNavigateBack() etc...)
        /// </summary>
        /// <param name="nextState"></param>
        void ChangeWizardState(IWizardState nextState);

        /// <returns>Flag indicating weather state machine actually go to previous state</returns>
        bool BacktrackWizardState();

        /// <summary>
        /// There is only a single window for the wizard. The owner state object are allowed to change
        /// the content of the window (and all other operations that donwed to other wizard states).
        /// </summary>
        /// <param name="content"></param>
        /// <param name="loadedEventHandler"></param>
        void SetWizardWindowContent(FrameworkElement content, RoutedEventHandler loadedEventHandler);

        /// <summary>
        /// Close the wizard
        /// </summary>
        void CloseWizard(WizardResult result);
    }
}
