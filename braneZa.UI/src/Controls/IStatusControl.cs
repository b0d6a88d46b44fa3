namespace TorriRa.UI.Controls
{
    /// <summary>
    /// Contract for the status bar that shows page position and rendering progress.
    /// </summary>
    public interface IStatusControl
    {
        int CurrentPage { get; set; }

        /// <summary>
        /// Write-only, so the text shown is set from outside and cannot be read back through this
        /// contract.
        /// </summary>
        string PageNumber { set; }

        bool PageNumberVisible { get; set; }

        bool ProgressBarVisible { get; set; }

        /// <summary>
        /// Total number of pages to be shown in the progress bar control.
        /// </summary>
        int TotalPages { get; set; }

        #region IStatusControl Members

        void RefreshControl();

        int GetProgressBarCurrentValue();

        int GetProgressBarMaximumValue();

        void ProgressBarReset();

        /// <summary>
        /// Advances the progress bar by the given amount.
        /// </summary>
        void ProgressBarIncrement(int progressValue);

        #endregion
    }
}
