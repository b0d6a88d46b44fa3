using System;
using System.Globalization;
using System.Runtime.InteropServices;
using TorriRa.Setup.Configuration;
using TorriRa.Setup.UI;

namespace TorriRa.Setup.Example
{
	/// <summary>
	/// Does the installer's part for the setup's custom actions: opens the package named on the
	/// command line, sets the properties the installer would set, then makes the three calls in
	/// the installer's order. Usage: SetupExample package.msi [path-to-braneZa.Sdk.dll]
	/// </summary>
	static class Program
	{
		[DllImport("msi.dll", CharSet = CharSet.Unicode)]
		static extern uint MsiOpenPackage(string szPackagePath, out IntPtr hProduct);

		[DllImport("msi.dll", CharSet = CharSet.Unicode)]
		static extern uint MsiSetProperty(IntPtr hInstall, string szName, string szValue);

		[DllImport("msi.dll")]
		static extern uint MsiCloseHandle(IntPtr hAny);

		static int Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.Error.WriteLine("usage: SetupExample package.msi [path-to-braneZa.Sdk.dll]");
				return 2;
			}
			IntPtr hInstall;
			uint error = MsiOpenPackage(args[0], out hInstall);
			if (error != 0)
			{
				Console.Error.WriteLine("MsiOpenPackage failed: " + error);
				return 1;
			}
			try
			{
				// No native init dialog is open here; the wizard's close message goes to no window.
				MsiSetProperty(hInstall, "NDSInitDlgHandle", "0");
				MsiSetProperty(hInstall, "CustomActionData", args.Length > 1 ? args[1] : "braneZa.Sdk.dll");
				string handle = hInstall.ToInt32().ToString(CultureInfo.InvariantCulture);
				Console.WriteLine("ShowInstallUI: " + WizardManager.ShowInstallUI(handle));
				Console.WriteLine("ShowInstallUIFinished: " + WizardManager.ShowInstallUIFinished("Finished"));
				Console.WriteLine("DoConfiguration: " + SqlConfiguration.DoConfiguration(handle));
				return 0;
			}
			finally
			{
				MsiCloseHandle(hInstall);
			}
		}
	}
}
