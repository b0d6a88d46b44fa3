/*
 * A prompt about dependencies matched in a report, offering two buttons: use the matching
 * dependencies or keep the originals. Each button reports its choice through OptionSelected as a
 * presenter result value. Header and body texts come from resources. The default checkbox is
 * collapsed at construction, though IsSettingDefault still reads and writes it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using TorriRa.Common;
using TorriRa.UI.Appearance;

namespace TorriRa.UI.Controls
{
	/// <summary>
	/// Interaction logic for DependenciesImportPromptControl.xaml
	/// </summary>
	public partial class DependenciesImportPromptControl
		: UserControl, IDependenciesImportPromptControl
	{
		#region Events

		public event DependenciesImportPromptControlEventHandler	OptionSelected;

		#endregion


		#region Constructor

		public DependenciesImportPromptControl()
		{
			this.InitializeComponent();

			this._chooseMatchesButton.Click += new RoutedEventHandler(this._chooseMatchesButton_Click);
			this._userOriginalsButton.Click += new RoutedEventHandler(this._userOriginalsButton_Click);
			this._defaultCheckBox.Visibility = Visibility.Collapsed;
			this._firstHeaderTitle.Text = CommonResources.GetString("Designer.DependencyInReportMatch.Header");
			this._secondHeaderTitle.Text = CommonResources.GetString("Designer.DependencyInReportMatch.BodyText");
		}

		#endregion

		#region Public Property(ies)

		/// <summary>
		/// An indeterminate (null) checkbox state reads as false.
		/// </summary>
		public bool IsSettingDefault
		{
			get
			{
				if (this._defaultCheckBox.IsChecked.HasValue)
				{
					return this._defaultCheckBox.IsChecked.Value;
				}
				return false;
			}

			set { this._defaultCheckBox.IsChecked = value; }
		}

		/// <summary>
		/// Write-only. The value replaces the resource body text set in the constructor with a
		/// single 11-point run, and null shows as empty text.
		/// </summary>
		public string DependenciesDescriptionText
		{
			set
			{
				Run run = new Run(value != null? value : string.Empty );
				run.FontSize = 11.0;

				this._secondHeaderTitle.Inlines.Clear();
				this._secondHeaderTitle.Inlines.Add(run);
			}
		}

		#endregion


		#region Event Handler(s)

		/// <summary>
		/// Reports KeepOriginals only when a handler is attached; otherwise the click does nothing.
		/// </summary>
		private void _userOriginalsButton_Click(object sender, RoutedEventArgs e)
		{
			if (null != this.OptionSelected)
			{
				this.OptionSelected(this, DependenciesImportPromptControlPresenter.ResultType.KeepOriginals);
			}
		}

		/// <summary>
		/// Reports ChooseMatching under the same handler check as the other button.
		/// </summary>
		private void _chooseMatchesButton_Click(object sender, RoutedEventArgs e)
		{
			if (null != this.OptionSelected)
			{
				this.OptionSelected(this, DependenciesImportPromptControlPresenter.ResultType.ChooseMatching);
			}
		}

		#endregion
	}
}
