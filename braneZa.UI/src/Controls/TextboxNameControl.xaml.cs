using System.Windows;
using System.Windows.Controls;

namespace TorriRa.UI.Controls
{
	/// <summary>
	/// Interaction logic for TextboxNameControl.xaml
	/// </summary>
	public partial class TextboxNameControl : UserControl
	{
		#region Constructor

		/// <summary>
		/// Builds the caption and text box from the XAML; nothing else is set up here, so the
		/// caption text stays empty until code fills it.
		/// </summary>
		public TextboxNameControl()
		{
			InitializeComponent();	
		}

		#endregion
	}
}
