/*
 * Closing page for a finished, cancelled or failed install. Its text comes from the resource key
 * made of the state name plus "TitleFmt", for example "FinishedErrorTitleFmt", formatted with the
 * product name as {0} and a newline as {1}. OK releases the waiting custom action rather than
 * closing the window.
 */
using System.Windows;
using System.Windows.Controls;

namespace TorriRa.Setup.UI
{
	/// <summary>
	/// Interaction logic for Finished.xaml
	/// </summary>
	public partial class Finished : UserControl, IWizardState
	{
		readonly WizardManager _mgr;

		internal Finished(WizardManager mgr, State finishState)
		{
			InitializeComponent();
			_mgr = mgr;
			_txtInstalled.Text = string.Format(Resources[finishState.ToString() + "TitleFmt"].ToString(), WizardWindow.ProductName, System.Environment.NewLine);
			_btnOk.Click += _btnOk_Click;
		}


		void _btnOk_Click(object sender, RoutedEventArgs e)
		{
			// Releases the thread blocked in ShowInstallUIFinished.
			WizardManager.UnblockCustomAction();
		}

		State IWizardState.State
		{
			get { return State.Finished; }
		}

		public Control GetControl()
		{
			return this;
		}
	}
}
