/*
 * Wraps another move logic so that a moved report item ends up inside its target container; every
 * call runs the wrapped logic first and then edits its result. BeginAction records the moving
 * control and sets an initialized flag, which EndAction clears. Each AdjustMoveResult takes the
 * wrapped logic's result and rewrites its top, left, target container and adjustment reason in
 * place. An item whose target has a single-report-item parent is pinned to zero. Otherwise
 * AdjustTopLeft clamps the item into the current target, while FindNewParent climbs to outer
 * containers until one holds it. The factory above uses FindNewParent for drag and drop and
 * AdjustTopLeft for direct input.
 */
using System.Windows;
using System.Windows.Controls;

using TorriRa.Common;
using TorriRa.Logging;
using TorriRa.RDL;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;

using TorriRa.UI.ReportControls;
using TorriRa.UI.ValueConverters;

namespace TorriRa.UI.InteractionLogic.MoveImpl
{
    /// <summary>
    /// The move logic might force the element to shift to within its parent container so that the parent also contains the child.
    /// This class serves that core function.
    /// NOTE: the way things work, the parent changes to a much easier coordinate system based on top-left corner, in a a similar way 
    /// that absolute report items are handled.
    /// 
    /// report item control's are encapsulated within container controls:
    /// 
    /// body control
    /// ---list, table, matrix, rectangle, and chart are report item controls, but not container controls
    /// </summary>
    class ParentBoundedReportItemCtrlMoveLogicImpl : ReportItemCtrlMoveLogicImplDecorator
    {
        #region Constructors
        /// <summary>
        /// The mode is fixed for the lifetime of the instance and decides how DoAdjustMoveResult
        /// resolves an item that does not fit its target container.
        /// </summary>
        public ParentBoundedReportItemCtrlMoveLogicImpl(IReportItemCtrlMoveLogicImpl underlyingLogic,
            ResolutionMode resMode)
            : base(underlyingLogic)
        {
            _resolutionMode = resMode;
        }
        #endregion

        #region ReportItemCtrlMoveLogicImplDecorator implementation
        public override bool BeginAction(IRdlReportItemControl reportItemCtrl)
        {
            // A null control or a repeated BeginAction only logs, and the first recorded control
            // is kept. The call is still forwarded below, so the wrapped logic always sees
            // BeginAction and its return value is what the caller gets.
            if (null == reportItemCtrl)
            {
                Logger.Error("BeginAction() - report item control is null!");
            }
            else if (_isInitialized)
            {
                Logger.Error("BeginAction() - this logic is already in the initialized state...");
            }
            else
            {
                DoBeginMove(reportItemCtrl);
            }

            return UnderlyingLogic.BeginAction(reportItemCtrl);
        }

        public override Point CalculateEffectiveDelta(double deltaX, double deltaY)
        {
            // Without a prior successful BeginAction this layer passes the wrapped logic's delta
            // through unchanged.
            if (!_isInitialized)
            {
                Logger.Error("CalculateEffectiveDelta() is called during the uninitialized state!");
                return UnderlyingLogic.CalculateEffectiveDelta(deltaX, deltaY);
            }

            /// Only three possible ways one could call this method: (1) drag and drop (drag and drop enables the logic after pick event), 
            /// (2) direct input (direct input methods will call this method during its begin action), and (3) arrow keys (arrow key methods will
            /// call this method during its begin action).
            if (ResolutionMode.FindNewParent == _resolutionMode)
            {
                // In FindNewParent mode deltas are not limited here, because containment is
                // resolved later in AdjustMoveResult by changing the parent instead of restricting
                // movement.
                return UnderlyingLogic.CalculateEffectiveDelta(deltaX, deltaY);
            }
            
            Logger.Error("CalculateEffectiveDelta() for mode=" + _resolutionMode.ToString() + " is not implemented yet");
            return UnderlyingLogic.CalculateEffectiveDelta(deltaX, deltaY);
        }

        public override IMutableReportItemCtrlMoveResult AdjustMoveResult(IReportItemContainerControl suggestedTargetContainer,
            double suggestedNewTop, double suggestedNewLeft)
        {
            // The wrapped logic runs first, so this layer sees and amends whatever the inner
            // decorators have already adjusted.
            IMutableReportItemCtrlMoveResult underlyingResult =
                UnderlyingLogic.AdjustMoveResult(suggestedTargetContainer, suggestedNewTop, suggestedNewLeft);

            // A result already marked invalid is returned untouched; containment is only resolved
            // for moves that can still happen.
            if (underlyingResult.IsInvalidOperation)
            {
                return underlyingResult;
            }

            if (_isInitialized)
            {
                return DoAdjustMoveResult(underlyingResult);
            }

            Logger.Error("AdjustMoveResult(3) is called during the uninitialized state!");
            return underlyingResult;
        }

        /// <summary>
        /// Same flow as the three-argument overload, for a move that keeps the target container the
        /// wrapped logic reports.
        /// </summary>
        public override IMutableReportItemCtrlMoveResult AdjustMoveResult(double suggestedNewTop, double suggestedNewLeft)
        {
            IMutableReportItemCtrlMoveResult underlyingResult =
                UnderlyingLogic.AdjustMoveResult(suggestedNewTop, suggestedNewLeft);

            if (underlyingResult.IsInvalidOperation)
            {
                return underlyingResult;
            }

            if (_isInitialized)
            {
                return DoAdjustMoveResult(underlyingResult);
            }

            Logger.Error("AdjustMoveResult(2) is called during the uninitialized state!");
            return underlyingResult;
        }

        public override void EndAction()
        {
            // The wrapped logic is ended first, then this layer leaves the initialized state so
            // the next BeginAction is accepted. The recorded control is left in place and is
            // replaced by the next BeginAction.
            UnderlyingLogic.EndAction();
            _isInitialized = false;
        }
        #endregion

        #region Private implementation methods
        private void DoBeginMove(IRdlReportItemControl reportItemCtrl)
        {
            // Kept for the whole action so that each AdjustMoveResult can measure the moving
            // item's size against the candidate container.
            _movingReportItemCtrl = reportItemCtrl;
            _isInitialized = true;
        }

        private IMutableReportItemCtrlMoveResult DoAdjustMoveResult(IMutableReportItemCtrlMoveResult underlyingResult)
        {
            // This check runs before either resolution mode and returns without checking extents,
            // so a single-item cell never triggers a parent search or clamping. It reads a member
            // of TargetContainerCtrl, so the wrapped logic must supply a non-null target.
            if (null != underlyingResult.TargetContainerCtrl.SingleReportItemParent)
            {
                /// If the report item is residing in a matrix cell (it's parent is a single-report item, the top left corner must be the top left
                /// corner of the parent cell.
                if (0 != underlyingResult.NewTop)
                {
                    underlyingResult.NewTop = 0;
                    underlyingResult.AdjustmentReason = CommonResources.GetString("UIControl.InteractionLogic.ParentBoundedReportItemCtrlMoveLogic.NonZeroTopLeftInsideTableMatrixCell");
                }

                if (0 != underlyingResult.NewLeft)
                {
                    underlyingResult.NewLeft = 0;
                    underlyingResult.AdjustmentReason = CommonResources.GetString("UIControl.InteractionLogic.ParentBoundedReportItemCtrlMoveLogic.NonZeroTopLeftInsideTableMatrixCell");
                }

                return underlyingResult;
            }

            // AdjustTopLeft clamps once against the current target and never changes the
            // container.
            if (_resolutionMode == ResolutionMode.AdjustTopLeft)
            {
                DoAdjustMoveResultByAdjustTopLeft(underlyingResult, _movingReportItemCtrl);
                return underlyingResult;
            }
            else if (ResolutionMode.FindNewParent == _resolutionMode)
            {
                // Each pass moves the target one level outward and turns the position into that
                // level's coordinates. The loop ends when CanContain succeeds, which a region
                // target always does, or when a step fails because the hierarchy has no further
                // usable container, leaving the last target in place.
                while (!CanContain(underlyingResult, _movingReportItemCtrl))
                {
                    if (!DoAdjustMoveResultByFindNewParent(underlyingResult, _movingReportItemCtrl))
                    {
                        break;
                    }
                }

                return underlyingResult;
            }

            Logger.Error("DoAdjustMoveResult() for mode=" + _resolutionMode.ToString() + " is not implemented yet");
            return underlyingResult;
        }

        /// <summary>
        /// Tests whether the proposed top and left, taken relative to the target container, keep
        /// the moving item's whole extent within the target's RDL width and height. A negative
        /// width or height is read as extending left of or above the anchor. Example: target width
        /// 5, child width 2, NewLeft 3.5 gives 5.5 greater than 5, so false. With child width -2
        /// and NewLeft 1, 1 - 2 = -1 is below zero, so false as well.
        /// </summary>
        private bool CanContain(IMutableReportItemCtrlMoveResult underlyingResult, IRdlReportItemControl containeeCtrl)
        {
            /// If the target is a report region, then it can always contain anything.
            if (underlyingResult.TargetContainerCtrl is ReportRegionBase)
            {
                return true;
            }

            // Any target that is neither a region nor a report item control is reported as unable
            // to contain, which makes the caller try to climb past it.
            IRdlReportItemControl parentCtrl = underlyingResult.TargetContainerCtrl as IRdlReportItemControl;
            if (null == parentCtrl)
            {
                if (Logger.IsErrorEnabled)
                {
                    Logger.Error("CanContain() unexpected container type: " + (null != underlyingResult.TargetContainerCtrl ? underlyingResult.TargetContainerCtrl.GetType().ToString() : "null"));
                }

                return false;
            }

            ReportItem rdlContainerRptItem = parentCtrl.RdlReportItem;

            double childTop, childLeft, childWidth, childHeight;
            ReportItemCtrlSizeUtils.RetrieveReportItemSize(containeeCtrl, out childTop, out childLeft, out childWidth, out childHeight);

            // Check X position
            bool canContainX = false;
            if (childWidth >= 0)
            {
                // The item's right edge must not pass the container's width and its left edge must
                // not be negative; both edges may touch the bounds exactly.
                canContainX = (underlyingResult.NewLeft >= 0) && (rdlContainerRptItem.Width.Inches >= underlyingResult.NewLeft + childWidth);
            }
            else
            {
                canContainX = (underlyingResult.NewLeft <= rdlContainerRptItem.Width.Inches) && (underlyingResult.NewLeft + childWidth >= 0);
            }

            if (!canContainX)
            {
                return false;
            }

            bool canContainY = false;
            if (childHeight >= 0)
            {
                canContainY = (underlyingResult.NewTop >= 0) && (rdlContainerRptItem.Height.Inches >= underlyingResult.NewTop + childHeight);
            }
            else
            {
                canContainY = (underlyingResult.NewTop <= rdlContainerRptItem.Height.Inches) && (underlyingResult.NewTop + childHeight >= 0);
            }

            return canContainY;
        }

        /// <summary>
        /// Climbs one level: the visual parent of the current target becomes the new target, and
        /// the target's own top and left are added so that the position stays in the same place but
        /// is expressed relative to the new container. Example: target at top 1, left 2, proposed
        /// top 0.5, left 4 becomes top 1.5, left 6 in the outer container. Returns false without
        /// changing the result when any of the casts fails, which stops the loop in
        /// DoAdjustMoveResult.
        /// </summary>
        private bool DoAdjustMoveResultByFindNewParent(IMutableReportItemCtrlMoveResult underlyingResult, IRdlReportItemControl containeeCtrl)
        {
            /// If the target container does not contain this report item control *and* suggests a new topleft position, then all our options are
            /// essentially gone (we could choose whether to adjust top left to cause the containee ctrl to egress to a parent, or set
            /// an indicator to prevent the move from occurring).
            /// Our only option left is to find a new container that the proposed move position makes sense for.

            FrameworkElement frame = underlyingResult.TargetContainerCtrl as FrameworkElement;
            if (null == frame)
            {
                if (Logger.IsErrorEnabled)
                {
                    Logger.Error("target container is not a framework element; it's a " + (null != underlyingResult.TargetContainerCtrl ? underlyingResult.TargetContainerCtrl.GetType().ToString() : "null"));
                }

                return false;
            }

            IReportItemContainerControl newContainer = frame.Parent as IReportItemContainerControl;
            if (null == newContainer)
            {
                if (Logger.IsErrorEnabled)
                {
                    Logger.Error("parent of target container is not a container control; it's a " + (null != frame.Parent ? frame.Parent.GetType().ToString() : "null"));
                }

                return false;
            }

            IRdlReportItemControl itemCtrl = underlyingResult.TargetContainerCtrl as IRdlReportItemControl;
            if (null == itemCtrl)
            {
                if (Logger.IsErrorEnabled)
                {
                    Logger.Error("target container is not an item control; it's a " + (null != underlyingResult.TargetContainerCtrl ? underlyingResult.TargetContainerCtrl.GetType().ToString() : "null"));
                }

                return false;
            }

            double containerTop;
            double containerLeft;
            double containerWidth;
            double containerHeight;
            ReportItemCtrlSizeUtils.RetrieveReportItemSize(itemCtrl, out containerTop, out containerLeft, out containerWidth, out containerHeight);

            // The container is switched only after all three casts succeed, so a failed climb
            // leaves the result exactly as it was.
            underlyingResult.TargetContainerCtrl = newContainer;
            underlyingResult.NewTop += containerTop;
            underlyingResult.NewLeft += containerLeft;
            underlyingResult.AdjustmentReason = GeneralizedAdjustmentReasonString;
            return true;
        }

        /// <summary>
        /// Clamps the proposed top and left so that the moving item stays inside the current
        /// target's size; the target container itself is kept. The right edge is tested before the
        /// left, so an item wider than its container ends up at the left bound. Example: container
        /// width 4, child width 5, NewLeft 1 gives 1 + 5 &gt; 4, so NewLeft becomes -1, then it is
        /// raised to 0.
        /// </summary>
        private void DoAdjustMoveResultByAdjustTopLeft(IMutableReportItemCtrlMoveResult underlyingResult, IRdlReportItemControl containeeCtrl)
        {
            /// This mode doesn't change the item ctrl parent on a move, and instead doesn't allow moves that don't preserve containment.

            FrameworkElement frame = underlyingResult.TargetContainerCtrl as FrameworkElement;
            if (null == frame)
            {
                if (Logger.IsErrorEnabled)
                {
                    Logger.Error("target container is not a framework element; it's a " + (null != underlyingResult.TargetContainerCtrl ? underlyingResult.TargetContainerCtrl.GetType().ToString() : "null"));
                }

                return;
            }

            IRdlReportItemControl itemCtrl = underlyingResult.TargetContainerCtrl as IRdlReportItemControl;
            if (null == itemCtrl)
            {
                if (Logger.IsErrorEnabled)
                {
                    Logger.Error("target container is not an item control; it's a " + (null != underlyingResult.TargetContainerCtrl ? underlyingResult.TargetContainerCtrl.GetType().ToString() : "null"));
                }

                return;
            }

            double containerTop = 0, containerLeft = 0, containerWidth = 0, containerHeight = 0;
            ReportItemCtrlSizeUtils.RetrieveReportItemSize(itemCtrl, out containerTop, out containerLeft, out containerWidth, out containerHeight);

            double childTop = 0, childLeft = 0, childWidth = 0, childHeight = 0;
            ReportItemCtrlSizeUtils.RetrieveReportItemSize(containeeCtrl, out childTop, out childLeft, out childWidth, out childHeight);

            // Check X position
            if (childWidth >= 0)
            {
                if (underlyingResult.NewLeft + childWidth > containerWidth)
                {
                    underlyingResult.NewLeft = containerWidth - childWidth;
                    underlyingResult.AdjustmentReason = GeneralizedAdjustmentReasonString;
                }

                if (underlyingResult.NewLeft < 0)
                {
                    underlyingResult.NewLeft = 0;
                    underlyingResult.AdjustmentReason = GeneralizedAdjustmentReasonString;
                }
            }
            else
            {
                // Negative width: the anchor itself may go no further right than the container's
                // width, and the far edge at NewLeft + childWidth may not go below zero. Example:
                // container width 4, width -2, NewLeft 1 gives -1, so NewLeft becomes 2.
                if (underlyingResult.NewLeft > containerWidth)
                {
                    underlyingResult.NewLeft = containerWidth;
                    underlyingResult.AdjustmentReason = GeneralizedAdjustmentReasonString;
                }

                if (underlyingResult.NewLeft + childWidth < 0)
                {
                    underlyingResult.NewLeft = -childWidth;
                    underlyingResult.AdjustmentReason = GeneralizedAdjustmentReasonString;
                }
            }

            // Check Y position
            if (childHeight >= 0)
            {
                // The vertical clamp follows the same order as the horizontal one, so an item
                // taller than its container is pinned at top zero.
                if (underlyingResult.NewTop + childHeight > containerHeight)
                {
                    underlyingResult.NewTop = containerHeight - childHeight;
                    underlyingResult.AdjustmentReason = GeneralizedAdjustmentReasonString;
                }

                if (underlyingResult.NewTop < 0)
                {
                    underlyingResult.NewTop = 0;
                    underlyingResult.AdjustmentReason = GeneralizedAdjustmentReasonString;
                }
            }
            else
            {
                if (underlyingResult.NewTop > containerHeight)
                {
                    underlyingResult.NewTop = containerHeight;
                    underlyingResult.AdjustmentReason = GeneralizedAdjustmentReasonString;
                }

                if (underlyingResult.NewTop + childHeight < 0)
                {
                    underlyingResult.NewTop = -childHeight;
                    underlyingResult.AdjustmentReason = GeneralizedAdjustmentReasonString;
                }
            }
        }
        #endregion

        #region Private helper properties
        /// <summary>
        /// The resource string is looked up on first use and cached for this instance; every clamp
        /// or climb reports the same reason.
        /// </summary>
        private string GeneralizedAdjustmentReasonString
        {
            get
            {
                if (null == _generalizedAdjustmentReasonString)
                {
                    _generalizedAdjustmentReasonString = CommonResources.GetString("UIControl.InteractionLogic.ParentBoundedReportItemCtrlMoveLogic.GeneralizedReason");
                }

                return _generalizedAdjustmentReasonString;
            }
        }

        /// <summary>
        /// Gets the logger for this class.
        /// </summary>
        private ILogger Logger
        {
            get
            {
                if (null == s_logger)
                {
                    // The logger is static, so the first instance to ask creates it from its
                    // runtime type and every later instance shares it.
                    return s_logger = SDK.GetLogger(GetType());
                }
                return s_logger;
            }
        }
        #endregion

        #region Enumerations
        /// <summary>
        /// AdjustTopLeft keeps the target container and clamps the position into it; FindNewParent
        /// keeps the position and moves the target outward until it fits.
        /// </summary>
        public enum ResolutionMode
        {
            AdjustTopLeft = 0,
            FindNewParent = 1,
        }
        #endregion

        #region Private Data
        /// <summary>
        /// Indicator to the logger of this class.
        /// </summary>
        private static ILogger s_logger = null;

        /// <summary>
        /// Set only by DoBeginMove and cleared by EndAction; while false, every adjustment and
        /// delta is passed through after logging an error.
        /// </summary>
        private bool _isInitialized;
        private IRdlReportItemControl _movingReportItemCtrl;
        private ResolutionMode _resolutionMode;
        private string _generalizedAdjustmentReasonString;
        #endregion
    }
}
