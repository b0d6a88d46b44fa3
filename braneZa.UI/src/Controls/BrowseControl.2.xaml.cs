/*
 * Switches the repository list between two layouts. Its constructor sends the Click of both view
 * toggles to one handler, and that handler reads the toggles' checked state to choose a view.
 */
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
                // The grid toggle is checked first, so it wins if both are checked. If neither is
                // checked, the list keeps its current view. Each view is a ViewBase stored in the
                // list's own Resources under the key "Grid" or "HyperLink".
                if (gridIcon.IsChecked == true)
                {
                    lvRepoElements.View = (ViewBase)lvRepoElements.Resources["Grid"];
                }
                else if (hyperLinkIcon.IsChecked == true)
                {
                    lvRepoElements.View = (ViewBase)lvRepoElements.Resources["HyperLink"];
                }
        }
    }
}
