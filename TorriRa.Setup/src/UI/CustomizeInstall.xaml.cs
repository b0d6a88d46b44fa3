/*
 * Wizard page for editing the target directory NDSDIR and two optional flags. The constructor
 * reads their current values from installer properties. The install click writes them back and
 * moves the wizard on. The install button is enabled only while the typed path passes the
 * converter's checks.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace TorriRa.Setup.UI
{
	/// <summary>
	/// Interaction logic for CustomizeInstall.xaml
	/// </summary>
	public sealed partial class CustomizeInstall : UserControl, IWizardState
	{
		readonly WizardManager _mgr;
		/// <summary>
		/// Filled by the static constructor with one-character strings, used to append a trailing
		/// separator and to strip separators before the invalid-character check.
		/// </summary>
		static readonly string _pathSep;
		static readonly string _volSep;

		public CustomizeInstall(WizardManager mgr)
		{
			InitializeComponent();
			_mgr = mgr;

			string dir;
			MsiInterop.MsiGetProperty("NDSDIR", out dir);

			_txtTargetDir.Text = dir;
			_btnBrowseDirectory.Click += _btnBrowseDirectory_Click;
			_btnDoInstall.Click += _btnDoInstall_Click;

			// A MultiBinding over the single Text binding runs the converter again on every text
			// change.
			var miSource = new MultiBinding();
			var bindingSource = new Binding("Text");
			bindingSource.Source = _txtTargetDir;
			miSource.Bindings.Add(bindingSource);
			miSource.Converter = InstallButtonEnabledConverter.Instance;
			_btnDoInstall.SetBinding(IsEnabledProperty, miSource);
			string result;
			MsiInterop.MsiGetProperty("INSTALL_STARTMENUSHORTCUTS", out result);
			// Any non-empty property value counts as checked.
			_chkInstallShortcuts.IsChecked = !string.IsNullOrEmpty(result);
			string extnResult;
			MsiInterop.MsiGetProperty("INSTALL_EXTENSIONASSOCIATIONS", out extnResult);
			_chkInstallExtns.IsChecked = !string.IsNullOrEmpty(extnResult);
		}

		sealed class InstallButtonEnabledConverter : IMultiValueConverter
		{
			public static readonly IMultiValueConverter Instance = new InstallButtonEnabledConverter();

			public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
			{
				var path = values[0].ToString();

				bool enabled = true;
				try
				{
					// Example: "C:\Apps\Tool" is rooted and becomes "CAppsTool" after stripping,
					// which has no invalid characters, so the button is enabled. "Apps\Tool" is
					// not rooted, and "C:\A?b" contains '?', so both disable it.
					enabled &= Path.IsPathRooted(path);
					enabled &= path.Replace(_pathSep, string.Empty).Replace(_volSep, string.Empty).IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
				}
				catch (Exception)
				{
					// If a path call throws on a malformed string, the button is disabled rather
					// than the binding failing.
					enabled = false;
				}
				return enabled;
			}

			public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
			{
				// The binding is one-way, so values never flow back to the text box.
				throw new NotSupportedException();
			}
		}

		void _btnBrowseDirectory_Click(object sender, RoutedEventArgs e)
		{
			var dlg = new System.Windows.Forms.FolderBrowserDialog();
			dlg.RootFolder = Environment.SpecialFolder.MyComputer;
			// A cancelled dialog leaves the typed text unchanged.
			if (System.Windows.Forms.DialogResult.OK == dlg.ShowDialog())
			{
				_txtTargetDir.Text = dlg.SelectedPath;
			}
		}

		void _btnDoInstall_Click(object sender, RoutedEventArgs e)
		{
			var path = _txtTargetDir.Text.Trim();
			// "C:\Apps" becomes "C:\Apps\"; text that already ends with the separator is left
			// alone.
			if (false == path.EndsWith(_pathSep))
			{
				path += _pathSep;
			}

			MsiInterop.MsiSetProperty("NDSDIR", path);
			// An unchecked box passes null, which clears the property in msi.dll. The
			// constructor's IsNullOrEmpty test then reads it back as unchecked.
			MsiInterop.MsiSetProperty("INSTALL_STARTMENUSHORTCUTS", (_chkInstallShortcuts.IsChecked == true) ? "1" : null);
			MsiInterop.MsiSetProperty("INSTALL_EXTENSIONASSOCIATIONS", (_chkInstallExtns.IsChecked == true) ? "1" : null);

			_mgr.ContinueWizard();
		}

		State IWizardState.State
		{
			get { return State.CustomizeInstall; }
		}

		static CustomizeInstall()
		{
			_pathSep = Path.DirectorySeparatorChar.ToString();
			_volSep = Path.VolumeSeparatorChar.ToString();
		}

		public Control GetControl()
		{
			return this;
		}
	}
}
