/*
 * Links a report preview parameters control to the UI engine: when the control's display-report
 * button is clicked, the engine refreshes the report preview, unless any visible parameter reports
 * an error. The other members pass the control's button state, parameters and visibility straight
 * through.
 */
using System;
using System.Windows;
using TorriRa.UI.Viewer;
using TorriRa.Logging;
using TorriRa.BusinessLayer;

namespace TorriRa.UI.Controls
{
    public class ReportPreviewParametersControlPresenter
    {
        private static ILogger LOGGER = SDK.GetLogger(typeof(ReportPreviewParametersControlPresenter));

        private IReportPreviewParametersControl _reportPreviewParametersControl;
        private UIEngine _engine;

        /// <summary>
        /// Neither argument is checked for null; a null control makes the event subscription throw.
        /// </summary>
        public ReportPreviewParametersControlPresenter(IReportPreviewParametersControl
            reportPreviewParametersControl, UIEngine engine)
        {
            _reportPreviewParametersControl = reportPreviewParametersControl;
            _engine = engine;
            _reportPreviewParametersControl.DisplayReportClick += HandleDisplayReportClick;
        }

        public Boolean DisplayReportButtonEnabled
        {
            get { return _reportPreviewParametersControl.DisplayReportButtonEnabled; }
            set { _reportPreviewParametersControl.DisplayReportButtonEnabled = value; }
        }

        public VisibleParameters ParametersCollection
        {
            get { return _reportPreviewParametersControl.ParametersCollection; }
        }

        public Visibility Visible
        {
            get { return _reportPreviewParametersControl.Visibility; }
        }

        /// <summary>
        /// A single parameter with HasError stops the loop and returns, so the engine is only
        /// called when every parameter is free of errors.
        /// </summary>
        private void HandleDisplayReportClick(object sender, EventArgs e)
        {
            // If any parameters have invalid values, bail out
            foreach (VisibleParameter item in ParametersCollection)
            {
                if (item.HasError)
                {
                    return;
                }
            }

            _engine.RefreshReportPreview(false);
        }
    }
}
