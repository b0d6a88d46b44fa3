namespace TorriRa.UI.InteractionLogic
{
    using TorriRa.Sdk;
    using TorriRa.UI.InteractionLogic.ResizeImpl;
    using TorriRa.UI.ReportControls;
    using TorriRa.UI.ValueConverters;

    /// <summary>
    /// Logic class for performing resize calcluations for line ctrl.
    /// </summary>
    internal class LineCtrlResizeLogic : ILineCtrlResizeLogic
    {
        /// <summary>
        /// May be null, and then BeginAction returns false; the other members call it without a
        /// check, so they rely on BeginAction having succeeded.
        /// </summary>
        private ILineCtrlResizeLogicImpl _impl;
        private object _reportItemCtrl;

        /// <summary>
        /// Initializes a new instance of the LineCtrlResizeLogic class.
        /// </summary>
        /// <param name="impl">The real logic impl.</param>
        public LineCtrlResizeLogic(ILineCtrlResizeLogicImpl impl)
        {
            _impl = impl;
        }

        #region ILineCtrlResizeLogic Members

        /// <summary>
        /// Begin resize action.
        /// </summary>
        /// <param name="reportItemCtrl">The report item control</param>
        /// <returns>False when the resize action cannot be started, else true.</returns>
        public bool BeginAction(object reportItemCtrl)
        {
            // Stored before the null check so that AdjustResizeResult can read the control's
            // current size for the rest of the action.
            _reportItemCtrl = reportItemCtrl;

            if (_impl == null)
            {
                return false;
            }

            return _impl.BeginAction(reportItemCtrl);
        }

        /// <summary>
        /// Calculate resize result when user is dragging the origin point of the line.
        /// </summary>
        /// <param name="deltaXInDi">Mouse movement delta X in di</param>
        /// <param name="deltaYInDi">Mouse movement delta Y in di</param>
        /// <returns>The suggested resize result</returns>
        public IReportItemCtrlResizeResult CalculateResizeOrigin(double deltaXInDi, double deltaYInDi)
        {
            return _impl.CalculateResizeOrigin(deltaXInDi, deltaYInDi);
        }

        /// <summary>
        /// Calculate resize result when user is dragging on the end point of the line.
        /// When the delta value is zero, perform value adjust to return the latest values.
        /// </summary>
        /// <param name="deltaXInDi">Mouse movement delta X in di</param>
        /// <param name="deltaYInDi">Mouse movement delta Y in di</param>
        /// <returns>The suggested resize result</returns>
        public IReportItemCtrlResizeResult CalculateResizeTail(double deltaXInDi, double deltaYInDi)
        {
            return _impl.CalculateResizeTail(deltaXInDi, deltaYInDi);
        }

        /// <summary>
        /// Adjusting resize result for setting exact values in properties pane.
        /// </summary>
        /// <param name="newWidthInInches">The new width value. New Value will be ignored when the value is null.</param>
        /// <param name="newHeightInInches">The new height value. New Value will be ignored when the value is null.</param>
        /// <returns>An adjusted resize result.</returns>
        public IReportItemCtrlResizeResult AdjustResizeResult(double? newWidthInInches, double? newHeightInInches)
        {
            // With neither value supplied, a zero-delta tail calculation simply returns the size
            // recorded at the start of the action.
            if (newWidthInInches == null && newHeightInInches == null)
            {
                return _impl.CalculateResizeTail(0, 0);
            }
            else
            {
                // Adjusting result for setting exact values in properties pane
                SizeAndPosition<double> oldSizeAndPosition;
                if (!ReportItemCtrlSizeUtils.TryRetrieveSize(_reportItemCtrl, out oldSizeAndPosition))
                {
                    return MutableReportItemCtrlResizeResult.DefaultInvalidOperationResult;
                }

                // The impl works in device-independent units measured from the starting size, so
                // the inch difference is converted to a delta. A null value gives zero change on
                // that axis.
                double deltaXInDi = newWidthInInches.HasValue ? LengthUnitConverter.ConvertInchToDi(newWidthInInches.Value - oldSizeAndPosition.Width) : 0;
                double deltaYInDi = newHeightInInches.HasValue ? LengthUnitConverter.ConvertInchToDi(newHeightInInches.Value - oldSizeAndPosition.Height) : 0;

                return _impl.CalculateResizeTail(deltaXInDi, deltaYInDi);
            }
        }

        /// <summary>
        /// End a resize action.
        /// </summary>
        public void EndAction()
        {
            // Cleared so that a finished action keeps no reference to the control.
            _reportItemCtrl = null;
            _impl.EndAction();
        }

        #endregion
    }
}
