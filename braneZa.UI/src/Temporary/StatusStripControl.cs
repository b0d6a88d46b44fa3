/*
 * Implements the status bar contract on a WinForms status strip with two items: a page label that
 * shows the preview position, and a progress bar whose range is fixed at 0 to 100. Setting either
 * CurrentPage or TotalPages rebuilds the label text from both stored values. Both items start
 * hidden until callers turn them on.
 */
using System.Windows.Forms;
using TorriRa.UI.Controls;

namespace TorriRa.UI.Temporary
{
    /// <summary>
    /// The designer's status bar: the preview's page position and its rendering progress, as the
    /// StatusControlPresenter sets them.
    /// </summary>
    public class StatusStripControl : StatusStrip, IStatusControl
    {
        private readonly ToolStripStatusLabel _pageLabel = new ToolStripStatusLabel();
        private readonly ToolStripProgressBar _progressBar = new ToolStripProgressBar();
        /// <summary>
        /// Both numbers are kept here, so that either setter can rebuild the whole label from the
        /// other's last value.
        /// </summary>
        private int _currentPage;
        private int _totalPages;

        public StatusStripControl()
        {
            Dock = DockStyle.Bottom;
            // With Spring set, the label takes up the strip's spare width, and the progress bar
            // that is added after it sits at the far end.
            _pageLabel.Spring = true;
            _pageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            _progressBar.Minimum = 0;
            // ProgressBarIncrement clamps against this maximum, and ProgressBarReset returns to
            // the minimum of 0.
            _progressBar.Maximum = 100;
            Items.Add(_pageLabel);
            Items.Add(_progressBar);
            // Both items stay hidden until a caller sets these properties.
            PageNumberVisible = false;
            ProgressBarVisible = false;
        }

        public int CurrentPage
        {
            get { return _currentPage; }
            set
            {
                _currentPage = value;
                ShowPagePosition();
            }
        }

        public string PageNumber
        {
            // This is write-only, and the next change to CurrentPage or TotalPages overwrites any
            // text set here.
            set { _pageLabel.Text = value; }
        }

        public bool PageNumberVisible
        {
            get { return _pageLabel.Visible; }
            set { _pageLabel.Visible = value; }
        }

        public bool ProgressBarVisible
        {
            get { return _progressBar.Visible; }
            set { _progressBar.Visible = value; }
        }

        public int TotalPages
        {
            get { return _totalPages; }
            set
            {
                _totalPages = value;
                ShowPagePosition();
            }
        }

        /// <summary>
        /// "Page 2 of 5"; with no page count yet, only the current page.
        /// </summary>
        private void ShowPagePosition()
        {
            // With a total of 0, which is the value before TotalPages is first set, a current page
            // of 3 gives "Page 3". A negative total gives the same short form.
            PageNumber = _totalPages > 0
                ? string.Format("Page {0} of {1}", _currentPage, _totalPages)
                : string.Format("Page {0}", _currentPage);
        }

        public void RefreshControl()
        {
            Refresh();
        }

        public int GetProgressBarCurrentValue()
        {
            return _progressBar.Value;
        }

        public int GetProgressBarMaximumValue()
        {
            return _progressBar.Maximum;
        }

        public void ProgressBarReset()
        {
            _progressBar.Value = _progressBar.Minimum;
        }

        public void ProgressBarIncrement(int progressValue)
        {
            // The sum is capped at Maximum, because ToolStripProgressBar.Value throws for a value
            // above it. For example, at 90 an increment of 25 sets 100 rather than 115.
            _progressBar.Value = System.Math.Min(_progressBar.Maximum, _progressBar.Value + progressValue);
        }
    }
}
