#region Using Directives

using System;
using System.Windows.Controls;

using TorriRa.UI.ReportPropertyDialogs;
using Common = TorriRa.Common;
using System.Windows;

#endregion // Using Directives

namespace TorriRa.UI.ReportContextMenus
{
    /// <summary>
    /// Interaction logic for BodyContextMenu.xaml
    /// </summary>
    public partial class BodyContextMenu : ContextMenu
    {
        /// <summary>
        /// This menu belongs to one report control and reads its clipboard, body and UI engine.
        /// </summary>
        protected readonly UI.ReportControls.ReportControl _reportControl;

        public BodyContextMenu(UI.ReportControls.ReportControl reportControl)
        {
            _reportControl = reportControl;
            InitializeComponent();
        }

        /// <summary>
        /// Checks to see if an paste event can be applied.
        /// </summary>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // Go through the list to see if the Paste MenuItem was present in the Context
            // Ideally this should have been checked when constructing the context menu but
            // the inconsistencies with object models made some of the code look very weird
            foreach (MenuItem menuItem in this.Items)
            {
                // The match is on the item's x:Name against a resource string, so the Paste item
                // is only found if that resource matches the XAML name.
                if (menuItem.Name.Equals(Common.CommonResources.GetString("UIControl.BodyContextMenu.MenuItem.Paste"))) 
                {
                    // Check if we have can grab something off the Clipboard that will
                    // fit into the body
                    menuItem.IsEnabled = _reportControl.ClipBoardManager.ValidPasteObjectOnClipBoard();
                    // Only one Paste item is expected, so the search stops at the first match.
                    break;
                }
            }
        }

        private void PropertiesClick(object sender, RoutedEventArgs e)
        {
            BodyPropDialog bodyPropDialog = new BodyPropDialog(_reportControl.BodyControl);
            // Attaches the dialog to the designer's window before it is shown.
            _reportControl.UIEngine.AssociateDialogToParentWindow(bodyPropDialog);
            bodyPropDialog.ShowPropDialog();
        }

        private void PasteClick(object sender, RoutedEventArgs e)
        {
            _reportControl.UIEngine.DocumentControlPresenter.Paste();
        }
    }
}
