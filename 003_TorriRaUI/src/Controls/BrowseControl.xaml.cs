using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace TorriRa.UI.Controls
{
	/// <summary>
	/// Interaction logic for BrowseControl.xaml
	/// </summary>
	public partial class BrowseControl : UserControl
	{
		public BrowseControl()
		{
			InitializeComponent();
			hyperLinkIcon.Click += new RoutedEventHandler(OnViewStateChanged);
			gridIcon.Click += new RoutedEventHandler(OnViewStateChanged);
		}

		//-------------------------
		// Event Handlers
		//-------------------------
		
		void OnViewStateChanged(object sender, EventArgs e)
		{
				// Both toggles share this handler; grid view wins when both are checked, and
				// nothing changes when neither is.
				if (gridIcon.IsChecked == true)
				{
					// The view is taken from the list's own resources by key; a missing key gives
					// null and resets the list to its default view.
					lvRepoElements.View = (ViewBase)lvRepoElements.Resources["Grid"];
				}
				else if (hyperLinkIcon.IsChecked == true)
				{
					lvRepoElements.View = (ViewBase)lvRepoElements.Resources["HyperLink"];
				}
		}
	}
}
