/*
 * Wizard page that shows the RTF license named by the EulaFile property. Its OK button is bound to
 * the accept checkbox, so it is enabled only while the box is checked. Clicking OK moves the
 * wizard to the next page.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;

namespace TorriRa.Setup.UI
{
	/// <summary>
	/// Interaction logic for EULA.xaml
	/// </summary>
	public sealed partial class Eula : UserControl, IWizardState
	{
		readonly WizardManager _mgr;

		public Eula(WizardManager mgr)
		{
			InitializeComponent();
			_mgr = mgr;
			_okButton.Click += _okButton_Click;

			string eulaFile;
			MsiInterop.MsiGetProperty("EulaFile", out eulaFile);
			// An empty or missing file path makes File.OpenRead throw here, inside the page
			// constructor.
			LoadRtfFile(eulaFile, _tbEula);

			var b = new Binding("IsChecked");
			b.Source = _chkAcceptEula;
			_okButton.SetBinding(IsEnabledProperty, b);
		}

		static void LoadRtfFile(string filename, RichTextBox richTextBox)
		{
			using (var stream = File.OpenRead(filename))
			{
				// The range covers the whole document, so Load replaces all existing content with
				// the file's text.
				var textRange = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
				textRange.Load(stream, DataFormats.Rtf);
			}
		}

		void _okButton_Click(object sender, RoutedEventArgs e)
		{
			_mgr.ContinueWizard();
		}

		State IWizardState.State
		{
			get { return State.Eula; }
		}

		public Control GetControl()
		{
			return this;
		}
	}
}
