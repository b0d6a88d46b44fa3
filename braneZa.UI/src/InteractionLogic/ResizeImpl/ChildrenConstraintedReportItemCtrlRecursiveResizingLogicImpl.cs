using TorriRa.Logging;
using TorriRa.BusinessLayer;
using TorriRa.RDL;
using TorriRa.Sdk;
using TorriRa.UI.ValueConverters;
using TorriRa.UI.ReportControls;

namespace TorriRa.UI.InteractionLogic.ResizeImpl
{
    /// <summary>
    /// This logic implementation, upon BeginAction, checks whether the thing that's
    /// being resized contains any recursive child report item controls (i.e. containers and ractangles).
    /// If it finds none that places a limitation on how much this "thing" can shrink (say 
    /// a container has three child report item controls, but all of them occupy the space from
    /// its x = 0 position - its top-left corner - then there will be no place from which this
    /// container can be resized from the bottom right to top left because all the child
    /// report item controls are in its way.  for rectangles it will not work for resizing just
    /// any direction as long as the rectangle has some child report item controls that are inside
    /// the rectangle), then what's being resized will be governed by the settings of the underlying
    /// report item control.
    /// 
    /// If it does find recursive children, then it will record the child that places the
    /// most limitations on how much this "thing" can shrink in each of the horizontal and vertical
    /// directions.  Based on the limition, if the resizing calculation will yield a size that's
    /// smaller than the limitation, the resizing calculation result then would be further constrainted
    /// by each of the limitation.
    /// </summary>
    internal class ChildrenConstraintedReportItemCtrlRecursiveResizingLogicImpl : ReportItemCtrlResizeLogicImplDecorator
    {
        /// <summary>
        /// Decorator that stops a container from shrinking past its recursive children. The
        /// underlying logic computes the raw resize, and this class then clamps it with the limits
        /// found in BeginAction.
        /// </summary>
        private static ILogger s_logger;

        private IReportItemContainerControl _reportItemContainerCtrl;

        private IRdlReportItemControl _worstHorizontalCtrl;
        private IRdlReportItemControl _worstVerticalCtrl;

        private double? _horizontalShrinkLimitInDi;
        private double? _verticalShrinkLimitInDi;

        private ChildrenConstraintedAdjustmentReasons _reasons;

        public ChildrenConstraintedReportItemCtrlRecursiveResizingLogicImpl(IReportItemCtrlResizeLogicImpl underlyingLogic) : base(underlyingLogic) {}

        /// <summary>
        /// Container checks are done before the underlying BeginAction is called. The underlying
        /// result is still required, so both must succeed for the method to return true.
        /// </summary>
        public override bool BeginAction(object reportItemCtrl)
        {
            bool resizeValid = false;

            // Already in action. resizeValid stays false, but the underlying BeginAction is still
            // called and does its own checks.
            if (_reportItemContainerCtrl != null)
            {
                if (Logger.IsErrorEnabled) Logger.Error("BeginActionImpl() the object is already initialized with a " + _reportItemContainerCtrl.GetType().ToString());
            }
            else
            {
                IReportItemContainerControl container = reportItemCtrl as IReportItemContainerControl;

                if (container == null)
                {
                    if (Logger.IsErrorEnabled) Logger.Error("BeginAction() unsupported parameter: " + (reportItemCtrl == null ? "null" : "type = " + reportItemCtrl.GetType().ToString()));

                    // Clears any limits left over so a non-container never applies constraints
                    // from an earlier action.
                    _worstHorizontalCtrl = null;
                    _worstVerticalCtrl = null;
                    _horizontalShrinkLimitInDi = null;
                    _verticalShrinkLimitInDi = null;
                }
                else
                {
                    resizeValid = BeginActionImplForRecursiveResizing(container);
                }
            }

            // The underlying BeginAction runs even when this decorator has already failed, so the
            // underlying logic may be in action while false is returned.
            return (UnderlyingLogic.BeginAction(reportItemCtrl) ? resizeValid : false);
        }

        public override IMutableReportItemCtrlResizeResult CalculateResizeTop(double deltaXInDi, double deltaYInDi)
        {
            IMutableReportItemCtrlResizeResult result = UnderlyingLogic.CalculateResizeTop(deltaXInDi, deltaYInDi);

            // Clamping happens only if some child limits shrinking in at least one direction. A
            // null limit for one axis leaves that axis unconstrained.
            if (_worstHorizontalCtrl != null || _worstVerticalCtrl != null)
            {
                result = ReportItemCtrlResizeMath.ConstraintedResizeFromTopCore(result, _horizontalShrinkLimitInDi, _verticalShrinkLimitInDi, null, null, _reasons);
            }

            return result;
        }

        public override IMutableReportItemCtrlResizeResult CalculateResizeBottom(double deltaXInDi, double deltaYInDi)
        {
            IMutableReportItemCtrlResizeResult result = UnderlyingLogic.CalculateResizeBottom(deltaXInDi, deltaYInDi);

            if (_worstHorizontalCtrl != null || _worstVerticalCtrl != null)
            {
                result = ReportItemCtrlResizeMath.ConstraintedResizeFromBottomCore(result, _horizontalShrinkLimitInDi, _verticalShrinkLimitInDi, null, null, _reasons);
            }

            return result;
        }

        public override IMutableReportItemCtrlResizeResult CalculateResizeLeft(double deltaXInDi, double deltaYInDi)
        {
            IMutableReportItemCtrlResizeResult result = UnderlyingLogic.CalculateResizeLeft(deltaXInDi, deltaYInDi);

            if (_worstHorizontalCtrl != null || _worstVerticalCtrl != null)
            {
                result = ReportItemCtrlResizeMath.ConstraintedResizeFromLeftCore(result, _horizontalShrinkLimitInDi, _verticalShrinkLimitInDi, null, null, _reasons);
            }

            return result;
        }

        public override IMutableReportItemCtrlResizeResult CalculateResizeRight(double deltaXInDi, double deltaYInDi)
        {
            IMutableReportItemCtrlResizeResult result = UnderlyingLogic.CalculateResizeRight(deltaXInDi, deltaYInDi);

            if (_worstHorizontalCtrl != null || _worstVerticalCtrl != null)
            {
                result = ReportItemCtrlResizeMath.ConstraintedResizeFromRightCore(result, _horizontalShrinkLimitInDi, _verticalShrinkLimitInDi, null, null, _reasons);
            }

            return result;
        }

        public override IMutableReportItemCtrlResizeResult CalculateResizeBottomRight(double deltaXInDi, double deltaYInDi)
        {
            IMutableReportItemCtrlResizeResult result = UnderlyingLogic.CalculateResizeBottomRight(deltaXInDi, deltaYInDi);

            if (_worstHorizontalCtrl != null || _worstVerticalCtrl != null)
            {
                result = ReportItemCtrlResizeMath.ConstraintedResizeFromBottomRightCore(result, _horizontalShrinkLimitInDi, _verticalShrinkLimitInDi, null, null, _reasons);
            }

            return result;
        }

        public override IMutableReportItemCtrlResizeResult CalculateResizeBottomLeft(double deltaXInDi, double deltaYInDi)
        {
            IMutableReportItemCtrlResizeResult result = UnderlyingLogic.CalculateResizeBottomLeft(deltaXInDi, deltaYInDi);

            if (_worstHorizontalCtrl != null || _worstVerticalCtrl != null)
            {
                result = ReportItemCtrlResizeMath.ConstraintedResizeFromBottomLeftCore(result, _horizontalShrinkLimitInDi, _verticalShrinkLimitInDi, null, null, _reasons);
            }

            return result;
        }

        public override IMutableReportItemCtrlResizeResult CalculateResizeTopRight(double deltaXInDi, double deltaYInDi)
        {
            IMutableReportItemCtrlResizeResult result = UnderlyingLogic.CalculateResizeTopRight(deltaXInDi, deltaYInDi);

            if (_worstHorizontalCtrl != null || _worstVerticalCtrl != null)
            {
                result = ReportItemCtrlResizeMath.ConstraintedResizeFromTopRightCore(result, _horizontalShrinkLimitInDi, _verticalShrinkLimitInDi, null, null, _reasons);
            }

            return result;
        }

        public override IMutableReportItemCtrlResizeResult CalculateResizeTopLeft(double deltaXInDi, double deltaYInDi)
        {
            IMutableReportItemCtrlResizeResult result = UnderlyingLogic.CalculateResizeTopLeft(deltaXInDi, deltaYInDi);

            if (_worstHorizontalCtrl != null || _worstVerticalCtrl != null)
            {
                result = ReportItemCtrlResizeMath.ConstraintedResizeFromTopLeftCore(result, _horizontalShrinkLimitInDi, _verticalShrinkLimitInDi, null, null, _reasons);
            }

            return result;
        }

        /// <summary>
        /// Clears this decorator's state first and then ends the underlying action, mirroring
        /// BeginAction.
        /// </summary>
        public override void EndAction()
        {
            _reportItemContainerCtrl = null;
            _worstHorizontalCtrl = null;
            _worstVerticalCtrl  = null;
            _horizontalShrinkLimitInDi = null;
            _verticalShrinkLimitInDi = null;
            _reasons = null;

            UnderlyingLogic.EndAction();
        }

        #region private methods and properties

        /// <summary>
        /// Returns true even when no limiting child is found. Only a failure to read the container
        /// size returns false.
        /// </summary>
        private bool BeginActionImplForRecursiveResizing(IReportItemContainerControl reportItemCtrl)
        {
            _worstHorizontalCtrl = null;
            _worstVerticalCtrl = null;
            _horizontalShrinkLimitInDi = null;
            _verticalShrinkLimitInDi = null;
            _reasons = null;

            _reportItemContainerCtrl = reportItemCtrl;

            double horizontalRatio, verticalRatio;

            // horizontalRatio and verticalRatio are fractions of the container's size that the
            // worst horizontal and vertical children require.
            if (ReportItemCtrlSizeUtils.FindRecursiveShrinkLimitingChildCtrl(_reportItemContainerCtrl, out _worstHorizontalCtrl, out horizontalRatio, out _worstVerticalCtrl, out verticalRatio))
            {
                SizeAndPosition<double> sizeAndPos;
                if (!ReportItemCtrlSizeUtils.TryRetrieveSize(reportItemCtrl, out sizeAndPos))
                {
                    if (Logger.IsErrorEnabled) Logger.Error("BeginActionImplForRecursiveResizing() failed to retrieve size of " + reportItemCtrl.GetType().ToString());
                    return false;
                }

                if (_worstHorizontalCtrl != null)
                {
                    if (Logger.IsInfoEnabled) Logger.Info("BeginActionImplForRecursiveResizing() this container has a limiting horizontal shrink ratio of " + horizontalRatio + " due to " + _worstHorizontalCtrl.GetType().Name);
                    // The limit is the container size scaled by the child's ratio. The 0.005 inch
                    // pad is added before conversion, so rounding cannot shrink the container past
                    // the child. Example: Width 2 in at 96 DI per inch gives 192.48 DI, and with
                    // horizontalRatio = 0.5 the limit is 96.24 DI.
                    _horizontalShrinkLimitInDi = LengthUnitConverter.ConvertInchToDi(sizeAndPos.Width + 0.005) * horizontalRatio;
                }
                else _horizontalShrinkLimitInDi = null;

                if (_worstVerticalCtrl != null)
                {
                    if (Logger.IsInfoEnabled) Logger.Info("BeginActionImplForRecursiveResizing() this container has a limiting vertical shrink ratio of " + verticalRatio + " due to " + _worstVerticalCtrl.GetType().Name);
                    _verticalShrinkLimitInDi = LengthUnitConverter.ConvertInchToDi(sizeAndPos.Height + 0.005) * verticalRatio;
                }
                else _verticalShrinkLimitInDi = null;

                // The reasons record which children caused each limit. They are passed to every
                // clamp so the adjusted result can report them.
                _reasons = new ChildrenConstraintedAdjustmentReasons(_worstHorizontalCtrl, _worstVerticalCtrl);
            }
            else Logger.Info("BeginActionImplForRecursiveResizing() this container has no limiting shrink ratio");

            return true;
        }
        private ILogger Logger
        {
            get { return (s_logger ?? (s_logger = SDK.GetLogger(GetType()))); }
        }
        #endregion private methods and properties
    }
}
