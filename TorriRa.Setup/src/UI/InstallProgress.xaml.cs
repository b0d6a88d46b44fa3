/*
 * Wizard page shown while the install runs. On its first Loaded event it shows a wait cursor and
 * releases the custom action thread blocked in ShowInstallUI, so the installer goes on while this
 * page stays visible.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TorriRa.Setup.UI
{
	/// <summary>
	/// Interaction logic for InstallProgress.xaml
	/// </summary>
	public sealed partial class InstallProgress : UserControl, IWizardState
	{
		readonly WizardManager _mgr;

		public InstallProgress(WizardManager mgr)
		{
			InitializeComponent();
			_mgr = mgr;
			_txtProgress.Text = string.Format(Resources["InstallProgressFmt"].ToString(), WizardWindow.ProductName);
			this.Loaded += InstallProgress_Loaded;
		}

		void InstallProgress_Loaded(object sender, RoutedEventArgs e)
		{
			// Unsubscribing means a second Loaded event cannot signal the shared event again.
			this.Loaded -= InstallProgress_Loaded;
			this.Cursor = Cursors.Wait;
			WizardManager.UnblockCustomAction();
		}

		State IWizardState.State
		{
			get { return State.InstallProgress; }
		}

		public Control GetControl()
		{
			return this;
		}
	}
}
