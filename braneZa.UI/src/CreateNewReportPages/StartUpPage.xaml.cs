/*
 * A WPF page of the new-report dialog that offers three starting points (blank, tabular and
 * matrix) as buttons held as items of the `_lvOpenReport` list view. The choice is read back as
 * the list view's selected index. A single click on a button selects its list item. A left
 * double-click hands off to the owning `CreateNewReportDialog`, which creates a blank report or
 * opens the table or matrix wizard and closes the window. The constructor wires these handlers and
 * loads the button and header images from resources.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using TorriRa.UI.Controls;
using TorriRa.UI.Properties;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using TorriRa.RDL;
using Microsoft.Win32;

namespace TorriRa.UI.CreateNewReportPages
{
    /// <summary>
    /// Interaction logic for StartUpPage.xaml
    /// </summary>
    public partial class StartUpPage : Page, INewReportPage
    {
        /// <summary>
        /// The dialog passed to the constructor; the three double-click handlers call into it, so
        /// it must not be null.
        /// </summary>
        private CreateNewReportDialog _NewReportControlDialog;

        public StartUpPage(CreateNewReportDialog newReportControlDialog)
        {
            InitializeComponent();

            _NewReportControlDialog = newReportControlDialog;

            // Starts with the blank button selected, so `SelectedTemplateType` reports Normal
            // until the user picks another item.
            _lvOpenReport.SelectedItem = _btnBlankReport;

            _btnBlankReport.Focus();

            // All three buttons share one click handler, which finds the clicked button's list
            // item through the sender.
            _btnBlankReport.Click += new RoutedEventHandler(HandleBtnReportClick);
            _btnTabularReport.Click += new RoutedEventHandler(HandleBtnReportClick);
            _btnMatrixReport.Click += new RoutedEventHandler(HandleBtnReportClick);

            _btnBlankReport.MouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(HandleBtnBlankReportDoubleClick);
            _btnTabularReport.MouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(HandleBtnTabularReportDoubleClick);
            _btnMatrixReport.MouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(HandleBtnMatrixReportDoubleClick);

            _imgBlankReport.Source = CommonTools.ConvertWin32ImageToWPF(Properties.Resources.BlankDocument, System.Drawing.Imaging.ImageFormat.Png);
            _imgTabularReport.Source = CommonTools.ConvertWin32ImageToWPF(Properties.Resources.TableWizardDocument, System.Drawing.Imaging.ImageFormat.Png);
            _imgMatrixReport.Source = CommonTools.ConvertWin32ImageToWPF(Properties.Resources.MatrixWizardDocument, System.Drawing.Imaging.ImageFormat.Png);

            BitmapImage img = CommonTools.ConvertWin32ImageToWPF(Properties.Resources.NewDialogHeaderBackground, System.Drawing.Imaging.ImageFormat.Png);

            _borderTitle.Background = new ImageBrush(img);
        }

        /// <summary>
        /// Maps the selected index by position, so the order 0, 1, 2 must match the order of the
        /// buttons in the list view; -1 (nothing selected) or any other index falls back to Normal.
        /// </summary>
        public Constants.NewReportType SelectedTemplateType
        {
            get
            {
                switch (_lvOpenReport.SelectedIndex)
                {
                    case 0: return Constants.NewReportType.Normal;
                    case 1: return Constants.NewReportType.Tabular;
                    case 2: return Constants.NewReportType.Matrix;
                    default: return Constants.NewReportType.Normal;
                }
            }
        }

        private void HandleBtnReportClick(object sender, RoutedEventArgs e)
        {
            // `ContainerFromItem` finds the `ListViewItem` only when the button is itself an item
            // of the list; otherwise it yields null and the selection is left unchanged.
            ListViewItem lvItem = _lvOpenReport.ItemContainerGenerator.ContainerFromItem(sender) as ListViewItem;
            if (lvItem != null)
            {
                // Clears every selection first, so only the clicked item stays selected even if
                // the list allows several.
                _lvOpenReport.UnselectAll();
                lvItem.IsSelected = true;
            }
        }

        private void HandleBtnBlankReportDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only a left-button double-click acts; right or middle double-clicks are ignored.
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
            {
                _NewReportControlDialog.CreateNewReportAndCloseWindow();
            }
        }

        private void HandleBtnTabularReportDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
            {
                _NewReportControlDialog.OpenTableWizardDialogAndCloseWindow();
            }
        }

        private void HandleBtnMatrixReportDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
            {
                _NewReportControlDialog.OpenMatrixWizardDialogAndCloseWindow();
            }
        }

        /// <summary>
        /// Returns null in every case.
        /// </summary>
        public TorriRa.RDL.Report GetSelectedReport()
        {
            return null;
        }
    }
}
