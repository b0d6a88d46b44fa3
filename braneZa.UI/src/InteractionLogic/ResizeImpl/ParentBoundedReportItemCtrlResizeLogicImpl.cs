/*
 * Decorates another report item resize logic so that each handle's result is kept within the
 * parent container. BeginAction, the eight Calculate methods and EndAction all forward to
 * UnderlyingLogic. Every calculation passes the wrapped result to
 * ReportItemCtrlResizeMath.EnsureInContainer with two fixed flags for its handle. The first flag
 * is true for the bottom edge, false for the top and null when the handle does not move
 * vertically. The second flag is true for the right edge, false for the left and null when the
 * handle does not move horizontally.
 */
namespace TorriRa.UI.InteractionLogic.ResizeImpl {
    using System.Windows;

    using TorriRa.Logging;
    using TorriRa.UI.ReportControls;


    /// <summary>
    /// Implements the calculation of resize operations when the report item is constrained
    /// to stay within the bounds of its parent.
    /// </summary>
    internal class ParentBoundedReportItemCtrlResizeLogicImpl : ReportItemCtrlResizeLogicImplDecorator {
        public ParentBoundedReportItemCtrlResizeLogicImpl(IReportItemCtrlResizeLogicImpl underlyingLogic)
            : base(underlyingLogic) {
        }


        /// <summary>
        /// An argument that is not an IRdlReportItemControl is logged when error logging is
        /// enabled. The call still goes to the wrapped logic, and its answer is returned.
        /// </summary>
        public override bool BeginAction(object reportItemCtrl) {
            _reportItemCtrl = reportItemCtrl as IRdlReportItemControl;

            if (_reportItemCtrl == null && Logger.IsErrorEnabled) {
                Logger.Error("BeginAction() unsupported parameter: " + ((reportItemCtrl == null) ? "null" : ("type = " + reportItemCtrl.GetType().ToString())));
            }

            return UnderlyingLogic.BeginAction(reportItemCtrl);
        }


        public override IMutableReportItemCtrlResizeResult CalculateResizeTop(double deltaXInDi, double deltaYInDi) {
            // For the top handle the vertical flag is false and the horizontal flag is null.
            return ReportItemCtrlResizeMath.EnsureInContainer(UnderlyingLogic.CalculateResizeTop(deltaXInDi, deltaYInDi), false, null);
        }


        public override IMutableReportItemCtrlResizeResult CalculateResizeBottom(double deltaXInDi, double deltaYInDi) {
            return ReportItemCtrlResizeMath.EnsureInContainer(UnderlyingLogic.CalculateResizeBottom(deltaXInDi, deltaYInDi), true, null);
        }


        public override IMutableReportItemCtrlResizeResult CalculateResizeLeft(double deltaXInDi, double deltaYInDi) {
            return ReportItemCtrlResizeMath.EnsureInContainer(UnderlyingLogic.CalculateResizeLeft(deltaXInDi, deltaYInDi), null, false);
        }


        public override IMutableReportItemCtrlResizeResult CalculateResizeRight(double deltaXInDi, double deltaYInDi) {
            return ReportItemCtrlResizeMath.EnsureInContainer(UnderlyingLogic.CalculateResizeRight(deltaXInDi, deltaYInDi), null, true);
        }


        /// <summary>
        /// Corner handles set both flags; for example, bottom-right passes true and true.
        /// </summary>
        public override IMutableReportItemCtrlResizeResult CalculateResizeBottomRight(double deltaXInDi, double deltaYInDi) {
            return ReportItemCtrlResizeMath.EnsureInContainer(UnderlyingLogic.CalculateResizeBottomRight(deltaXInDi, deltaYInDi), true, true);
        }


        public override IMutableReportItemCtrlResizeResult CalculateResizeBottomLeft(double deltaXInDi, double deltaYInDi) {
            return ReportItemCtrlResizeMath.EnsureInContainer(UnderlyingLogic.CalculateResizeBottomLeft(deltaXInDi, deltaYInDi), true, false);
        }


        public override IMutableReportItemCtrlResizeResult CalculateResizeTopRight(double deltaXInDi, double deltaYInDi) {
            return ReportItemCtrlResizeMath.EnsureInContainer(UnderlyingLogic.CalculateResizeTopRight(deltaXInDi, deltaYInDi), false, true);
        }


        public override IMutableReportItemCtrlResizeResult CalculateResizeTopLeft(double deltaXInDi, double deltaYInDi) {
            return ReportItemCtrlResizeMath.EnsureInContainer(UnderlyingLogic.CalculateResizeTopLeft(deltaXInDi, deltaYInDi), false, false);
        }


        public override void EndAction() {
            // Drops the control saved by BeginAction, then ends the wrapped action.
            _reportItemCtrl = null;
            UnderlyingLogic.EndAction();
        }


        private ILogger Logger {
            get {
                // The logger is created on first use and cached in a static field that all
                // instances share.
                if (s_logger == null) {
                    s_logger = BusinessLayer.SDK.GetLogger(this.GetType());
                }

                return s_logger;
            }
        }


        private static ILogger s_logger;

        private IRdlReportItemControl _reportItemCtrl;
    }
}
