namespace TorriRa.UI.InteractionLogic.ResizeImpl
{
    using TorriRa.BusinessLayer;
    using TorriRa.Logging;
    using TorriRa.Sdk;
    using TorriRa.UI.ReportControls;
    using TorriRa.UI.ValueConverters;

    /// <summary>
    /// Resize Calculations for line controls, with consideration of whether to maintain the aspect ratio.
    /// </summary>
    internal class LineCtrlResizeLogicImpl : ILineCtrlResizeLogicImpl
    {
        /// <summary>
        /// Shared lazily by all instances and created on first use by the Logger property.
        /// </summary>
        private static ILogger s_logger = null;
        private LineControl _lineControl;
        /// <summary>
        /// The size and position captured at BeginAction, in device-independent units. Every delta
        /// is applied to this snapshot rather than to the previous result, so deltas are totals
        /// since the start of the drag.
        /// </summary>
        private SizeAndPosition<double> _startingSizeAndPos;

        #region ILineCtrlResizeLogicImpl Members

        /// <summary>
        /// Perform setup for resize calculation.
        /// </summary>
        /// <param name="reportItemCtrl">The line control</param>
        /// <returns>False when setup for resize calculation failed, else true.</returns>
        public bool BeginAction(object reportItemCtrl)
        {
            _lineControl = reportItemCtrl as LineControl;

            if (_lineControl == null && Logger.IsErrorEnabled)
            {
                // A non-line control is logged, and BeginAction then returns false.
                Logger.Error("BeginAction() unsupported parameter: " + (reportItemCtrl == null ? "null" : "type = " + reportItemCtrl.GetType()));
            }

            // This runs even when the cast gave null, so the size is read from a null control in
            // that case.
            _startingSizeAndPos = LengthUnitConverter.ConvertInchToDi(ReportItemCtrlSizeUtils.RetrieveReportItemSize(_lineControl));

            return _lineControl != null;
        }

        /// <summary>
        /// Calculate resize amount when user is dragging the origin point of the line.
        /// </summary>
        /// <param name="deltaXInDi">Mouse movement delta X in di</param>
        /// <param name="deltaYInDi">Mouse movement delta Y in di</param>
        /// <returns>The suggested movement and resize.</returns>
        public IMutableReportItemCtrlResizeResult CalculateResizeOrigin(double deltaXInDi, double deltaYInDi)
        {
            // Null direction flags mean the result reports no edge as being resized, so the
            // command only moves the item at the origin end and skips the width and height check.
            return LineCtrlResizeCalculation(_lineControl, /*dragOnLineOrigin*/ true, deltaXInDi, deltaYInDi, false, false);
        }

        /// <summary>
        /// Calculate resize amount when user is dragging the end point of the line.
        /// </summary>
        /// <param name="deltaXInDi">Mouse movement delta X in di</param>
        /// <param name="deltaYInDi">Mouse movement delta Y in di</param>
        /// <returns>The suggested resize</returns>
        public IMutableReportItemCtrlResizeResult CalculateResizeTail(double deltaXInDi, double deltaYInDi)
        {
            // Dragging the tail marks the bottom and right halves, which lets the result's command
            // change width and height while leaving top and left fixed.
            return LineCtrlResizeCalculation(_lineControl, false, deltaXInDi, deltaYInDi, true, true);
        }

        /// <summary>
        /// End resize action.
        /// </summary>
        public void EndAction()
        {
            _lineControl = null;
        }

        #endregion

        private IMutableReportItemCtrlResizeResult LineCtrlResizeCalculation(LineControl lineCtrl, bool dragOnLineOrigin, double deltaXInDi, double deltaYInDi, bool? resizingOnBottomHalf, bool? resizingOnRightHalf)
        {
            // The snapshot is copied here, so repeated calls during one drag never build on each
            // other.
            SizeAndPosition<double> originalSizeAndPos = _startingSizeAndPos;

            if (dragOnLineOrigin)
            {
                // Apply resize delta, with origin as the anchor point.
                if (deltaXInDi != 0)
                {
                    originalSizeAndPos = ReportItemCtrlResizeMath.ApplyHorizontalDeltaFromLeft(originalSizeAndPos, deltaXInDi);
                }

                if (deltaYInDi != 0)
                {
                    originalSizeAndPos = ReportItemCtrlResizeMath.ApplyVerticalDeltaFromTop(originalSizeAndPos, deltaYInDi);
                }
            }
            else
            {
                // Apply resize delta, with tail as the anchor point.
                if (deltaXInDi != 0)
                {
                    originalSizeAndPos = ReportItemCtrlResizeMath.ApplyHorizontalDeltaFromRight(originalSizeAndPos, deltaXInDi);
                }

                if (deltaYInDi != 0)
                {
                    originalSizeAndPos = ReportItemCtrlResizeMath.ApplyVerticalDeltaFromBottom(originalSizeAndPos, deltaYInDi);
                }
            }

            // The flags are passed on unchanged; they decide which edges the created command
            // changes.
            return new MutableLineCtrlResizeResult(lineCtrl, originalSizeAndPos, resizingOnBottomHalf, resizingOnRightHalf, dragOnLineOrigin);
        }

        private ILogger Logger
        {
            get
            {
                if (s_logger == null)
                {
                    // Assigns and returns in one step; when two threads race, both may create a
                    // logger, and either result serves.
                    return s_logger = BusinessLayer.SDK.GetLogger(GetType());
                }

                return s_logger;
            }
        }
    }
}
