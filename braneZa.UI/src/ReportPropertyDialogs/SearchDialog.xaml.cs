/*
 * Hosts a find bar that searches the current document through a DocumentControlPresenter and keeps
 * a history of search strings in its combo box. A Find call with true starts a new search, and a
 * call with false continues from the previous match. The _searchString and _resetSearch fields
 * decide which kind of call is made. Closing is handed to a SingleControlHostForm that the caller
 * assigns through ParentHostWindow. Failures are shown in a WinForms message box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Media;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;

using TorriRa.UI.Templates;
using TorriRa.UI.Controls;
using TorriRa.UI.Appearance;

using TorriRa.Common;
using UIEngine = TorriRa.UI.UIEngine;


namespace TorriRa.UI.ReportPropertyDialogs
{
	/// <summary>
	/// Interaction logic for SearchDialog.xaml
	/// </summary>
	public partial class SearchDialog : UserControl
	{
        private SingleControlHostForm _parentHost;
        private DocumentControlPresenter _documentControlPresenter;
        /// <summary>
        /// Holds the last text that produced at least one match. Find Next compares the box text
        /// against it to choose between restarting and continuing.
        /// </summary>
        private string _searchString;
        /// <summary>
        /// Starts as true, so the first Find Next always restarts. Outside code can set it through
        /// ResetSearch to force a fresh search.
        /// </summary>
        private bool _resetSearch;

        //---------------------------------------------------------------------
        #region Init
		public SearchDialog(DocumentControlPresenter documentControlPresenter)
        {
			this.InitializeComponent();

            this.Background = new SolidColorBrush(Styles.PropertyDialogBox_BackgroundColor);

            _documentControlPresenter = documentControlPresenter;
            _searchString = String.Empty;
            _resetSearch = true;
		}
        #endregion

        //---------------------------------------------------------------------
        #region Internal Properties

        internal SingleControlHostForm ParentHostWindow
        {
            get
            {
                return _parentHost;
            }
            set
            {
                _parentHost = value;
            }
        }

        internal bool ResetSearch
        {
            get
            {
                return _resetSearch;
            }
            set
            {
                _resetSearch = value;
            }
        }
        #endregion
		//---------------------------------------------------------------------
		#region Control Event Handlers
        private void btnFindNext_Click(object sender, RoutedEventArgs e)
        {
            // Each distinct string is added to the top of the dropdown history only once.
            if (!SearchString.Items.Contains(SearchString.Text))
            {
                SearchString.Items.Insert(0, SearchString.Text);
            }

            if (_documentControlPresenter != null)
            {
                int result = 0;

                // Example: the user types "abc" and presses Find Next, which calls Find("abc",
                // true). If that returns 3, "abc" is stored. A second press calls Find("abc",
                // false) to move to the next match. Editing the text starts a fresh search again.
                if (!SearchString.Text.Equals(_searchString) || _resetSearch)
                {
                    _resetSearch = false;

                    result = _documentControlPresenter.Find(SearchString.Text, true);

                    if (result > 0)
                    {
                        // The text is stored only on success, so retrying after a failed search
                        // still takes the restart branch.
                        _searchString = SearchString.Text;
                    }
                    else
                    {
                        this.ErrorMessage("No results were found that match your search criteria.");
                    }
                }
                else
                {
                        result = _documentControlPresenter.Find(_searchString, false);

                        if (result < 1)
                        {
                            this.ErrorMessage("No more matches were found.");                            
                        }
                }
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            if (_parentHost != null)
            {
                _parentHost.Close();
            }
        }

        private void OnKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key.Equals(Key.Escape))
            {
                if (_parentHost != null)
                {
                    _parentHost.Close();
                }
            }
            else if (e.Key.Equals(Key.Return) && !btnClose.IsFocused)
            {
                btnFindNext_Click(sender, e);
            }
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // This stops Return on the focused Close button from clicking it or reaching
            // OnKeyDown.
            if (e.Key == Key.Return && btnClose.IsFocused)
            {
                e.Handled = true;
            }
        }

        private void HandleClosing(object sender, CancelEventArgs e)
        {

        }
        #endregion	

        //---------------------------------------------------------------------
        #region Private member
        private void HandleKeyUp(object sender, KeyEventArgs e)
        {
            // Find Next stays disabled while the box is empty.
            if (SearchString.Text.Equals(String.Empty))
            {
                btnFindNext.IsEnabled = false;
            }
            else
            {
                btnFindNext.IsEnabled = true;
            }
        }

        private void ErrorMessage(string message)
        {
            if (_documentControlPresenter != null)
            {
                // With a presenter, the box is owned by the shell window, and focus then returns
                // to the search box so the user can edit the text.
                System.Windows.Forms.MessageBox.Show(UIEngine.ActiveEngine.WinFormShellWindow, message, CommonResources.GetString("RibbonControl.ApplicationTitle"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                SearchString.Focus();
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(message, CommonResources.GetString("RibbonControl.ApplicationTitle"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }
        #endregion
	}
}
