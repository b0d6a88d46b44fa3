using System;
using System.Globalization;
using System.Runtime.InteropServices;
using TorriRa.Setup.Configuration;
using TorriRa.Setup.UI;

namespace TorriRa.Setup.Example
{
	/// <summary>
	/// Does the installer's part for the setup's custom actions: opens the package named on the
	/// command line, sets the properties the installer would set, then makes the calls in the
	/// installer's order: the wizard, the deferred configuration when the wizard went on to
	/// install, and the finish dialog in the state their results call for. Like the installer's
	/// process it ends after the finish dialog, with the installer's exit code.
	/// Usage: SetupExample package.msi [path-to-braneZa.Sdk.dll]
	/// </summary>
	static class Program
	{
		const int ERROR_INSTALL_USEREXIT = 1602;
		const int ERROR_INSTALL_FAILURE = 1603;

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
			int exitCode;
			try
			{
				// No native init dialog is open here; the wizard's close message goes to no window.
				MsiSetProperty(hInstall, "NDSInitDlgHandle", "0");
				MsiSetProperty(hInstall, "CustomActionData", args.Length > 1 ? args[1] : "braneZa.Sdk.dll");
				string handle = hInstall.ToInt32().ToString(CultureInfo.InvariantCulture);
				exitCode = WizardManager.ShowInstallUI(handle);
				Console.WriteLine("ShowInstallUI: " + exitCode);
				// The deferred action runs only when the wizard went on to install, and before the
				// exit dialog; only its failure changes the outcome.
				if (exitCode == 0)
				{
					int result = SqlConfiguration.DoConfiguration(handle);
					Console.WriteLine("DoConfiguration: " + result);
					if (result == ERROR_INSTALL_FAILURE)
						exitCode = result;
				}
				string finish = exitCode == 0 ? "Finished" : exitCode == ERROR_INSTALL_USEREXIT ? "FinishedUserExit" : "FinishedError";
				Console.WriteLine("ShowInstallUIFinished(" + finish + "): " + WizardManager.ShowInstallUIFinished(finish));
			}
			finally
			{
				MsiCloseHandle(hInstall);
			}
			// The wizard's window stays open on its own thread after the finish dialog's OK; the
			// installer's process ends there, and so does this one.
			Environment.Exit(exitCode);
			return exitCode;
		}
	}
}
