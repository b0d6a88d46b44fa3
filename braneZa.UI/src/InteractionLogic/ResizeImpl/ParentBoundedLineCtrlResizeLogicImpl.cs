/*
 * Wraps another line resize logic and keeps its results inside the parent container. Calls run in
 * order: BeginAction, then any number of CalculateResizeOrigin or CalculateResizeTail calls, then
 * EndAction. Each call is forwarded to the wrapped logic, and both calculations pass its result
 * through ReportItemCtrlResizeMath.EnsureInContainer.
 */
namespace TorriRa.UI.InteractionLogic.ResizeImpl {
    using TorriRa.Logging;
    using TorriRa.UI.ReportControls;


    /// <summary>
    /// Implements the calculation of resize operations when the line is constrained
    /// to stay within the bounds of its parent.
    /// </summary>
    internal class ParentBoundedLineCtrlResizeLogicImpl : ILineCtrlResizeLogicImpl {
        public ParentBoundedLineCtrlResizeLogicImpl(ILineCtrlResizeLogicImpl underlyingLogic) {
            _underlyingLogic = underlyingLogic;
        }


        public bool BeginAction(object reportItemCtrl) {
            _lineCtrl = reportItemCtrl as LineControl;

            if (_lineCtrl == null && Logger.IsErrorEnabled) {
                Logger.Error("BeginAction() unsupported parameter: " + ((reportItemCtrl == null) ? "null" : ("type = " + reportItemCtrl.GetType().ToString())));
                return false;
            }

            return _underlyingLogic.BeginAction(reportItemCtrl);
        }


        public IMutableReportItemCtrlResizeResult CalculateResizeOrigin(double deltaXInDi, double deltaYInDi) {
            // The drag direction comes from the sign of each delta. For example, deltaX -5 with
            // deltaY 3 means bottom and left. A zero delta counts as top or left.
            bool isResizingOnBottom = deltaYInDi > 0;
            bool isResizingOnRight = deltaXInDi > 0;
            return ReportItemCtrlResizeMath.EnsureInContainer(_underlyingLogic.CalculateResizeOrigin(deltaXInDi, deltaYInDi), isResizingOnBottom, isResizingOnRight);
        }


        public IMutableReportItemCtrlResizeResult CalculateResizeTail(double deltaXInDi, double deltaYInDi) {
            // The tail end of the line uses the same direction rule as the origin.
            bool isResizingOnBottom = deltaYInDi > 0;
            bool isResizingOnRight = deltaXInDi > 0;
            return ReportItemCtrlResizeMath.EnsureInContainer(_underlyingLogic.CalculateResizeTail(deltaXInDi, deltaYInDi), isResizingOnBottom, isResizingOnRight);
        }


        public void EndAction() {
            // Clears the control captured in BeginAction before the wrapped logic ends its own
            // action.
            _lineCtrl = null;
            _underlyingLogic.EndAction();
        }


        private IMutableReportItemCtrlResizeResult EnsureInContainer(IMutableReportItemCtrlResizeResult result) {
            return null;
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

        private LineControl _lineCtrl;
        private ILineCtrlResizeLogicImpl _underlyingLogic;
    }
}
