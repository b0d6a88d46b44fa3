/*
 * Drives the status bar through IStatusControl: the page-number display, the current and total
 * page counts and a progress bar. Visibility changes call RefreshControl afterwards, while
 * page-count updates and progress increments do not.
 */
using TorriRa.UI.ReportControls;
using TorriRa.RDL;
using TorriRa.Logging;
using TorriRa.BusinessLayer;

namespace TorriRa.UI.Controls
{
    public class StatusControlPresenter
    {

        private IStatusControl _statusControl;
        private UIEngine _engine;

        public StatusControlPresenter(IStatusControl statusControl, UIEngine engine)
        {
            _statusControl = statusControl;
            _engine = engine;
        }

        public bool PageNumberVisible
        {
            get { return _statusControl.PageNumberVisible; }
            set { _statusControl.PageNumberVisible = value; }
        }

        public bool ProgressBarVisible
        {
            get { return _statusControl.ProgressBarVisible; }
            set { _statusControl.ProgressBarVisible = value; }
        }

        /// <summary>
        /// DesignerView, and any mode not listed, hides both the page number and the progress bar.
        /// ReportPreview shows the page number and leaves progress bar visibility unchanged.
        /// </summary>
        public void ChangeStatusDisplayView(Constants.RibbonControlDisplayMode displayMode)
        {
            switch (displayMode)
            {
                case Constants.RibbonControlDisplayMode.DesignerView:
                default:
                    _statusControl.PageNumberVisible = false;
                    _statusControl.ProgressBarVisible = false;
                    break;
                case Constants.RibbonControlDisplayMode.ReportPreview:
                    _statusControl.PageNumberVisible = true;
                    break;
            }
            _statusControl.RefreshControl();
        }

        public void InitializeReportCloseState()
        {
            _statusControl.PageNumberVisible = false;
            _statusControl.RefreshControl();
        }

        /// <summary>
        /// Assigns only when the value differs; for example, setting page 3 while 3 is shown leaves
        /// the control untouched. UpdateTotalPages follows the same rule.
        /// </summary>
        public void UpdateCurrentPage(int currentPage)
        {
            if (_statusControl.CurrentPage != currentPage)
            {
                _statusControl.CurrentPage = currentPage;
            }
        }

        public void UpdateTotalPages(int totalPageNumber)
        {
            if (_statusControl.TotalPages != totalPageNumber)
            {
                _statusControl.TotalPages = totalPageNumber;
            }
        }

        public void ProgressBarHide()
        {
            _statusControl.ProgressBarVisible = false;
            _statusControl.RefreshControl();
        }

        /// <summary>
        /// Resets the bar, then makes it visible and refreshes, so each new run starts from the
        /// reset state.
        /// </summary>
        public void ProgressBarReset()
        {
            _statusControl.ProgressBarReset();
            _statusControl.ProgressBarVisible = true;
            _statusControl.RefreshControl();
        }

        /// <summary>
        /// Passes the increment to the control without refreshing it.
        /// </summary>
        public void IncrementProgressBar(int incrementValue)
        {
            _statusControl.ProgressBarIncrement(incrementValue);
        }

        public int ProgressBarGetMaximumValue()
        {
            return _statusControl.GetProgressBarMaximumValue();
        }

        public int ProgressBarGetCurrentValue()
        {
            return _statusControl.GetProgressBarCurrentValue();
        }
    }
}
