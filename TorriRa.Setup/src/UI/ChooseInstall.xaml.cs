/*
 * Wizard page that lets the user start the install or customize it first. A click stores the
 * choice in InstallResponse and then calls ContinueWizard, which reads that choice to pick the
 * next page. In repair mode the install button gets the repair label and customizing is disabled.
 */
using System.Windows.Controls;

namespace TorriRa.Setup.UI
{
	enum CustomizeInstallResponse
	{
		DoInstall,
		CustomizeInstall
	}

	/// <summary>
	/// Interaction logic for ChooseInstall.xaml
	/// </summary>
	public sealed partial class ChooseInstall : UserControl, IWizardState
	{
		readonly WizardManager _mgr;

		public ChooseInstall(WizardManager mgr)
		{
			InitializeComponent();
			_mgr = mgr;
			// InstallMode.Uninstall has no case here. In that mode no customize handler is
			// attached and the button keeps its default label.
			switch (_mgr.Mode)
			{
				case InstallMode.InitialInstall:
					_btnCustomize.Click += _btnCustomize_Click;
					break;
				case InstallMode.RepairInstall:
					_btnDoInstall.Content = Resources["RepairModeButtonText"];
					_btnCustomize.IsEnabled = false;
					break;
			}
			_btnDoInstall.Click += _btnDoInstall_Click;
		}

		/// <summary>
		/// Stays at DoInstall, the enum default, until a button is clicked.
		/// </summary>
		CustomizeInstallResponse _InstallResponse;

		internal CustomizeInstallResponse InstallResponse
		{
			get { return _InstallResponse; }
			private set { _InstallResponse = value; }
		}

		void _btnDoInstall_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			EndDialog(CustomizeInstallResponse.DoInstall);
		}

		void _btnCustomize_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			EndDialog(CustomizeInstallResponse.CustomizeInstall);
		}

		void EndDialog(CustomizeInstallResponse response)
		{
			// This must be set before ContinueWizard, because the manager reads it synchronously
			// to choose the next page.
			InstallResponse = response;
			_mgr.ContinueWizard();
		}

		State IWizardState.State
		{
			get { return State.ChooseInstall; }
		}

		public Control GetControl()
		{
			return this;
		}
	}
}
