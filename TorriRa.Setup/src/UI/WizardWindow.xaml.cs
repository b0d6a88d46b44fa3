/*
 * Window that hosts the wizard pages. Its constructor stores ProductName in a static field that
 * the title and the progress and finish pages format into their text, so it must run before those
 * pages are built.
 */
using System.Windows;

namespace TorriRa.Setup.UI
{
	/// <summary>
	/// Interaction logic for WizardWindow.xaml
	/// </summary>
	public sealed partial class WizardWindow : Window
	{
		public static string ProductName;

		public WizardWindow()
		{
			InitializeComponent();
			WindowStartupLocation = WindowStartupLocation.CenterScreen;
			MsiInterop.MsiGetProperty("ProductName", out ProductName);
			Title = string.Format(Resources["WindowTitleFmt"].ToString(), ProductName);
		}
	}
}
