/*
 * Contract for the report preview's parameter panel: it exposes the visible parameters, its
 * visibility, a flag for the display-report button and the click event for that button.
 */
using System;
using TorriRa.UI.Viewer;

namespace TorriRa.UI.Controls
{
    public interface IReportPreviewParametersControl
    {
        #region Properties

        /// <summary>
        /// Display Report Button Visibility
        /// </summary>
        bool DisplayReportButtonEnabled { get; set; }

        /// <summary>
        /// Parameters Collection
        /// </summary>
        VisibleParameters ParametersCollection { get; }

        /// <summary>
        /// Uses the WPF Visibility type and is read-only here, so callers can query but not hide
        /// the panel through this contract.
        /// </summary>
        System.Windows.Visibility Visibility { get; }

        #endregion

        #region Events

        event EventHandler DisplayReportClick;

        #endregion
    }
}
