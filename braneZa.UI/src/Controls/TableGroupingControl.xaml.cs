/*
 * A user control that loads its XAML layout and can take a brush from the caller to paint its
 * background.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TorriRa.UI;

namespace TorriRa.UI.Controls
{
	/// <summary>
	/// Interaction logic for TableGroupingControl.xaml
	/// </summary>
	public partial class TableGroupingControl : UserControl
	{
		#region Constructor
		public TableGroupingControl()
		{
			InitializeComponent();
		}

		public TableGroupingControl( Brush backgroundBrush )
		{
			InitializeComponent();
			// This is assigned after InitializeComponent, so it replaces any background the XAML
			// sets.
			Background = backgroundBrush;
		}

		#endregion
	}//class
}//namespace
