/*
 * Lets the user pick a zoom percentage or a fit-to-window option. ZoomLevel holds the number and
 * ZoomViewOptions holds the preset choices. The two controls are kept in step by a pair of lookup
 * tables: OnZoomViewChanged maps a preset index to a value, and SetZoomRadioSelection maps a value
 * back to an index. Index 0 means fit to window and stands for the value 0. The caller reads the
 * Zoom and FitToWindow properties after OK. OK and Return set DialogResult true, while Escape and
 * Close do not.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using TorriRa.UI.Appearance;


namespace TorriRa.UI.ReportPropertyDialogs
{
	/// <summary>
	/// Interaction logic for ZoomDialog.xaml
	/// </summary>
	public partial class ZoomDialog : Window
	{
        //---------------------------------------------------------------------
        #region Init
		public ZoomDialog(int currentZoomLevel, bool fitToWindow)
        {
			this.InitializeComponent();

            this.Background = new SolidColorBrush(TorriRa.UI.Appearance.Styles.PropertyDialogBox_BackgroundColor);
            // Subscribes before the initial value is set, so the starting zoom also selects its
            // matching preset.
            this.ZoomLevel.ValueChanged += new RoutedPropertyChangedEventHandler<decimal>(ZoomLevel_ValueChanged);

            // Fit mode is shown by selecting preset 0 instead of setting a numeric zoom.
            if (fitToWindow)
            {
                this.ZoomViewOptions.SelectedIndex = 0;
            }
            else
            {
                this.ZoomLevel.Value = currentZoomLevel;
            }

            this.KeyDown += new KeyEventHandler(HandleKeyDown);
            this.PreviewKeyDown += new KeyEventHandler(HandlePreviewKeyDown);
		}
        #endregion

		//---------------------------------------------------------------------
		#region Control Event Handlers
        public decimal Zoom
        {
            get { return ZoomLevel.Value; }
        }

        public bool FitToWindow
        {
            // True only while preset 0 is selected. An arbitrary zoom value clears the selection
            // to -1, so it reads false.
            get { return (ZoomViewOptions.SelectedIndex == 0); }
        }

        private void HandleOk(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void HandleClose(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Preset table: index 0 maps to 0 (fit), then 400, 200, 100, 66, 50 and 33 for indices 1
        /// to 6. A cleared selection (-1) leaves the value alone.
        /// </summary>
        private void OnZoomViewChanged(object sender, SelectionChangedEventArgs args)
        {
            if (this.ZoomViewOptions.SelectedIndex == 0)
            {
                this.ZoomLevel.Value = 0;
            }
            else if (this.ZoomViewOptions.SelectedIndex == 1)
            {
                this.ZoomLevel.Value = 400;
            }
            else if (this.ZoomViewOptions.SelectedIndex == 2)
            {
                this.ZoomLevel.Value = 200;
            }
            else if (this.ZoomViewOptions.SelectedIndex == 3)
            {
                this.ZoomLevel.Value = 100;
            }
            else if (this.ZoomViewOptions.SelectedIndex == 4)
            {
                this.ZoomLevel.Value = 66;
            }
            else if (this.ZoomViewOptions.SelectedIndex == 5)
            {
                this.ZoomLevel.Value = 50;
            }
            else if (this.ZoomViewOptions.SelectedIndex == 6)
            {
                this.ZoomLevel.Value = 33;
            }
        }
        #endregion
        
        //---------------------------------------------------------------------
        #region Private member

        private void HandleKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Escape closes without a DialogResult, so ShowDialog reports false. The return stops
            // the Return check below from also running.
            if (e.Key == Key.Escape)
            {
                this.HandleClose(sender, e);
                return;
            }

            // Return accepts from anywhere except the focused Cancel button.
            if (e.Key == Key.Return && (!btnCancel.IsFocused))
            {
                this.HandleOk(sender, e);
            }
        }

        private void HandlePreviewKeyDown(object sender, KeyEventArgs e)
        {
            // On a focused OK or Cancel button, Return is marked handled in the preview pass, so
            // HandleKeyDown does not act on it.
            if (e.Key == Key.Return)
            {
                if (btnOk.IsFocused || btnCancel.IsFocused)
                {
                    e.Handled = true;
                }
            }
        }

        private void ZoomLevel_ValueChanged(object sender, RoutedPropertyChangedEventArgs<decimal> e)
        {
            SetZoomRadioSelection();
        }

        /// <summary>
        /// This must stay the exact inverse of OnZoomViewChanged, or choosing a preset would select
        /// a different index. Example: 75 matches no preset and clears the selection.
        /// </summary>
        private void SetZoomRadioSelection()
        {

            if (this.ZoomLevel.Value == 0)
            {
                this.ZoomViewOptions.SelectedIndex = 0;
            }
            else if (this.ZoomLevel.Value == 400)
            {
                this.ZoomViewOptions.SelectedIndex = 1;
            }
            else if (this.ZoomLevel.Value == 200)
            {
                this.ZoomViewOptions.SelectedIndex = 2;
            }
            else if (this.ZoomLevel.Value == 100)
            {
                this.ZoomViewOptions.SelectedIndex = 3;
            }
            else if (this.ZoomLevel.Value == 66)
            {
                this.ZoomViewOptions.SelectedIndex = 4;
            }
            else if (this.ZoomLevel.Value == 50)
            {
                this.ZoomViewOptions.SelectedIndex = 5;
            }
            else if (this.ZoomLevel.Value == 33)
            {
                this.ZoomViewOptions.SelectedIndex = 6;
            }
            else
            {
                this.ZoomViewOptions.SelectedIndex = -1;
            }
        }
        #endregion	
	}
}
