using System;
using System.Windows;
using TorriRa.BusinessLayer;
using TorriRa.UI.WizardPanes;
using TorriRa.UI.WizardPanes.CommonWizardStates;

namespace TorriRa.UI.Templates
{
    /// <summary>
    /// A modal dialog whose presenter issues its commands on a wizard command manager of its own.
    /// On OK those commands go to the report's command manager as one undoable command; on Cancel
    /// (or any other close) they are all undone. The presenter is disposed when the dialog closes.
    /// </summary>
    public class CmdDrivenModalDialogHost : ModalDialogHost
    {
        private readonly IWizardCommandManager _wizardCmdMgr;
        private readonly ICommandManager _mainCmdMgr;
        private ICmdDrivenModalDialogPresenter _cmdPresenter;
        private WizardResult _result = WizardResult.Canceled;

        internal CmdDrivenModalDialogHost(IWizardCommandManager wizardCmdMgr, ICommandManager mainCmdMgr)
            : base(true)
        {
            _wizardCmdMgr = wizardCmdMgr;
            _mainCmdMgr = mainCmdMgr;
            // Everything done after this point can be rolled back on cancel.
            _wizardCmdMgr.AddMilestone();
        }

        public void Init(ICmdDrivenModalDialogPresenter presenter, string title)
        {
            _cmdPresenter = presenter;
            IModalDialogPresenter modalPresenter = presenter as IModalDialogPresenter;
            if (modalPresenter != null)
            {
                this.Presenter = modalPresenter;
            }
            else
            {
                this.View = presenter.ViewAsFrameworkElement;
            }
            this.Title = title;
        }

        protected override void OnOkAccepted()
        {
            _result = WizardResult.Finished;
        }

        protected override void OnClosed(EventArgs e)
        {
            WizardStateUtils.HandleCommandManagersOnWizardClosed(_result, _wizardCmdMgr, _mainCmdMgr);
            if (_cmdPresenter != null)
            {
                _cmdPresenter.Dispose();
                _cmdPresenter = null;
            }
            base.OnClosed(e);
        }
    }
}
