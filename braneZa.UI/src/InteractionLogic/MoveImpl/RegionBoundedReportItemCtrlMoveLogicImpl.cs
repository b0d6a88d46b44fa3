/*
 * Wraps another move logic so that a moved report item stays within the report region it started
 * in: horizontally within the owning report's width and vertically within that region's height.
 * BeginAction takes one snapshot of the item's region-relative top and left, its size and both
 * bounds. Every later delta or proposed position is clamped against that snapshot until EndAction
 * clears it. Deltas are clamped directly. Proposed positions are relative to the target container,
 * so they are first shifted by that container's offset within the source region. A negative width
 * or height is handled as an item extending left of or above its anchor.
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
    /// The move logic might force the element to shift to within its parent region so that its boundaries are not violated.
    /// This class serves that core function.
    /// </summary>
    class RegionBoundedReportItemCtrlMoveLogicImpl : ReportItemCtrlMoveLogicImplDecorator
    {
        #region Constructors
        public RegionBoundedReportItemCtrlMoveLogicImpl(IReportItemCtrlMoveLogicImpl underlyingLogic)
            : base(underlyingLogic)
        {
            /// intentionally does nothing here naw
        }
        #endregion

        #region ReportItemCtrlMoveLogicImplDecorator implementation
        /// <summary>
        /// A null control or a repeated BeginAction only logs, and the existing snapshot is kept.
        /// The call is always forwarded to the wrapped logic, whose return value is passed back.
        /// </summary>
        public override bool BeginAction(IRdlReportItemControl reportItemCtrl)
        {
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
            if (_isInitialized)
            {
                // The wrapped logic's delta is clamped after it is computed, so this bound has the
                // last word over any inner layer.
                return ApplyBoundsToDelta(UnderlyingLogic.CalculateEffectiveDelta(deltaX, deltaY));
            }

            Logger.Error("CalculateEffectiveDelta() is called during the uninitialized state!");
            return UnderlyingLogic.CalculateEffectiveDelta(deltaX, deltaY);
        }

        public override IMutableReportItemCtrlMoveResult AdjustMoveResult(IReportItemContainerControl suggestedTargetContainer,
            double suggestedNewTop, double suggestedNewLeft)
        {
            // The wrapped logic may change the target container, so the bounds below are measured
            // against whichever container it returns, not the one suggested.
            IMutableReportItemCtrlMoveResult underlyingResult =
                UnderlyingLogic.AdjustMoveResult(suggestedTargetContainer, suggestedNewTop, suggestedNewLeft);

            if (underlyingResult.IsInvalidOperation)
            {
                return underlyingResult;
            }

            if (_isInitialized)
            {
                return ApplyBoundsToNewTopLeft(underlyingResult);
            }

            Logger.Error("AdjustMoveResult(3) is called during the uninitialized state!");
            return underlyingResult;
        }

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
                return ApplyBoundsToNewTopLeft(underlyingResult);
            }

            Logger.Error("AdjustMoveResult(2) is called during the uninitialized state!");
            return underlyingResult;
        }

        public override void EndAction()
        {
            // Clearing the region together with the flag means a later call made without
            // BeginAction passes results through unchanged instead of using a stale snapshot.
            UnderlyingLogic.EndAction();
            _isInitialized = false;
            _sourceRegion = null;
        }
        #endregion

        #region Private implementation methods
        private void DoBeginMove(IRdlReportItemControl reportItemCtrl)
        {
            // Fields are zeroed first so that a failed region lookup leaves no leftover values
            // from a previous action.
            _topWrtRegionInInches = 0;
            _leftWrtRegionInInches = 0;
            _widthInInches = 0;
            _heightInInches = 0;

            _sourceRegion = InteractionLogicUtils.DetermineParentRegion(reportItemCtrl as FrameworkElement);

            // Should never happen, since this is an "IRdlReportItem".
            if (null == _sourceRegion)
            {
                Logger.Error("Region we are attempting to bound this element's move to, does not exist.  All report items are in regions though!");
                _isInitialized = false;
                return;
            }

            // The first call supplies width and height. Its top and left are then overwritten by
            // the second call with values relative to the source region in device-independent
            // units, which the next two lines convert to inches.
            ReportItemCtrlSizeUtils.RetrieveReportItemSize(reportItemCtrl, out _topWrtRegionInInches, out _leftWrtRegionInInches, out _widthInInches, out _heightInInches);
            ReportItemCtrlSizeUtils.CalculateTopLeftWrtRegionInDi(reportItemCtrl, _sourceRegion, out _topWrtRegionInInches, out _leftWrtRegionInInches);

            _topWrtRegionInInches = LengthUnitConverter.ConvertDiToInch(_topWrtRegionInInches);
            _leftWrtRegionInInches = LengthUnitConverter.ConvertDiToInch(_leftWrtRegionInInches);

            // The horizontal bound is the whole report's width, while the vertical bound is the
            // height of the particular region the item started in.
            _horizontalBoundInInches = reportItemCtrl.RdlReportItem.OwnerReport.Width.Inches;
            _verticalBoundInInches = _sourceRegion.RDLHeight.Inches;

            if (Logger.IsInfoEnabled)
            {
                Logger.Info("entering initialized state with top/left/width/height=(" + _topWrtRegionInInches + ", " + _leftWrtRegionInInches + ", " + _widthInInches + ", " + _heightInInches + 
                    "), X-Y bounds=(" + _horizontalBoundInInches + ", " + _verticalBoundInInches + ")");
            }

            _isInitialized = true;
        }

        /// <summary>
        /// Limits a proposed delta so the item, starting from the snapshot position, stays inside
        /// [0, bound] on each axis. Example: left 1, width 2, bound 6.5 and delta X 5 give 8 &gt;
        /// 6.5, so X becomes 3.5. A delta X of -3 falls below -1 and becomes -1. The right or
        /// bottom limit is applied before the left or top one, so an item larger than the region
        /// ends up at zero.
        /// </summary>
        private Point ApplyBoundsToDelta(Point underlyingResult)
        {
            /// Check X boundaries
            if (_widthInInches >= 0)
            {
                if (_leftWrtRegionInInches + _widthInInches + underlyingResult.X > _horizontalBoundInInches)
                {
                    underlyingResult.X = _horizontalBoundInInches - _leftWrtRegionInInches - _widthInInches;
                }

                if (underlyingResult.X < -_leftWrtRegionInInches)
                {
                    underlyingResult.X = -_leftWrtRegionInInches;
                }
            }
            else
            {
                // Negative width: the anchor must stay at or below the bound and the far edge at
                // left + width + X must not go below zero.
                if (_leftWrtRegionInInches + underlyingResult.X > _horizontalBoundInInches)
                {
                    underlyingResult.X = _horizontalBoundInInches - _leftWrtRegionInInches;
                }

                if (underlyingResult.X + _leftWrtRegionInInches + _widthInInches < 0)
                {
                    underlyingResult.X = -_leftWrtRegionInInches - _widthInInches;
                }
            }

            /// Check Y boundaries
            if (_heightInInches >= 0)
            {
                if (_topWrtRegionInInches + _heightInInches + underlyingResult.Y > _verticalBoundInInches)
                {
                    underlyingResult.Y = _verticalBoundInInches - _topWrtRegionInInches - _heightInInches;
                }

                if (underlyingResult.Y < -_topWrtRegionInInches)
                {
                    underlyingResult.Y = -_topWrtRegionInInches;
                }
            }
            else
            {
                if (_topWrtRegionInInches + underlyingResult.Y > _verticalBoundInInches)
                {
                    underlyingResult.Y = _verticalBoundInInches - _topWrtRegionInInches;
                }

                if (underlyingResult.Y + _topWrtRegionInInches + _heightInInches < 0)
                {
                    underlyingResult.Y = -_topWrtRegionInInches - _heightInInches;
                }
            }

            return underlyingResult;
        }

        /// <summary>
        /// The proposed NewTop and NewLeft are relative to the target container, so the target's
        /// offset within the source region is added before they are compared with the region
        /// bounds, and the clamped value is written back in the container's own coordinates. When
        /// the target is any region the offset stays zero.
        /// </summary>
        private IMutableReportItemCtrlMoveResult ApplyBoundsToNewTopLeft(IMutableReportItemCtrlMoveResult underlyingResult)
        {
            double topWrtRegionInInches = 0;
            double leftWrtRegionInInches = 0;

            if (!(underlyingResult.TargetContainerCtrl is ReportRegionBase))
            {
                // Gotta use this nastiness to detect whether the underlying is moving us into a new parent container that's inside this report region...
                IRdlReportItemControl parentCtrl = underlyingResult.TargetContainerCtrl as IRdlReportItemControl;
                // A target that is neither a region nor a report item control cannot be placed
                // within the region, so the result is returned without bounds after a warning.
                if (null == parentCtrl)
                {
                    if (Logger.IsWarnEnabled)
                    {
                        Logger.Warn("ApplyBoundsToNewTopLeft() target container is not an IRdlReportItemControl; it's a " + underlyingResult.TargetContainerCtrl.GetType().ToString());
                    }

                    return underlyingResult;
                }

                ReportItemCtrlSizeUtils.CalculateTopLeftWrtRegionInDi(parentCtrl, _sourceRegion, out topWrtRegionInInches, out leftWrtRegionInInches);

                topWrtRegionInInches = LengthUnitConverter.ConvertDiToInch(topWrtRegionInInches);
                leftWrtRegionInInches = LengthUnitConverter.ConvertDiToInch(leftWrtRegionInInches);
            }

            /// Maintain the X boundaries.
            if (_widthInInches >= 0)
            {
                // Example: bound 6.5, width 2, target offset 3, NewLeft 2 gives 7 > 6.5, so
                // NewLeft becomes 1.5, which puts the item's right edge exactly on the bound.
                if (_widthInInches + underlyingResult.NewLeft + leftWrtRegionInInches > _horizontalBoundInInches)
                {
                    underlyingResult.NewLeft = _horizontalBoundInInches - _widthInInches - leftWrtRegionInInches;
                    underlyingResult.AdjustmentReason = GeneralizedAdjustmentReasonString;
                }

                if (underlyingResult.NewLeft + leftWrtRegionInInches < 0)
                {
                    underlyingResult.NewLeft = -leftWrtRegionInInches;
                    underlyingResult.AdjustmentReason = GeneralizedAdjustmentReasonString;
                }
            }
            else
            {
                if (underlyingResult.NewLeft + leftWrtRegionInInches > _horizontalBoundInInches)
                {
                    underlyingResult.NewLeft = _horizontalBoundInInches - leftWrtRegionInInches;
                    underlyingResult.AdjustmentReason = GeneralizedAdjustmentReasonString;
                }

                if (underlyingResult.NewLeft + _widthInInches + leftWrtRegionInInches < 0)
                {
                    underlyingResult.NewLeft = -leftWrtRegionInInches - _widthInInches;
                    underlyingResult.AdjustmentReason = GeneralizedAdjustmentReasonString;
                }
            }

            /// Maintain the Y boundaries.
            if (_heightInInches >= 0)
            {
                // Vertical bounds mirror the horizontal ones, using the region height captured at
                // BeginAction instead of the report width.
                if (_heightInInches + underlyingResult.NewTop + topWrtRegionInInches > _verticalBoundInInches)
                {
                    underlyingResult.NewTop = _verticalBoundInInches - _heightInInches - topWrtRegionInInches;
                    underlyingResult.AdjustmentReason = GeneralizedAdjustmentReasonString;
                }

                if (underlyingResult.NewTop + topWrtRegionInInches < 0)
                {
                    underlyingResult.NewTop = -topWrtRegionInInches;
                    underlyingResult.AdjustmentReason = GeneralizedAdjustmentReasonString;
                }
            }
            else
            {
                if (underlyingResult.NewTop + topWrtRegionInInches > _verticalBoundInInches)
                {
                    underlyingResult.NewTop = _verticalBoundInInches - topWrtRegionInInches;
                    underlyingResult.AdjustmentReason = GeneralizedAdjustmentReasonString;
                }

                if (underlyingResult.NewTop + _heightInInches + topWrtRegionInInches < 0)
                {
                    underlyingResult.NewTop = -topWrtRegionInInches - _heightInInches;
                    underlyingResult.AdjustmentReason = GeneralizedAdjustmentReasonString;
                }
            }

            return underlyingResult;
        }
        #endregion

        #region Private helper properties
        /// <summary>
        /// The resource string is fetched on first use and cached for this instance.
        /// </summary>
        private string GeneralizedAdjustmentReasonString
        {
            get
            {
                if (null == _generalizedAdjustmentReasonString)
                {
                    _generalizedAdjustmentReasonString = CommonResources.GetString("UIControl.InteractionLogic.RegionBoundedReportItemCtrlMoveLogic.GeneralizedReason");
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
                    // The static logger is created by the first instance that needs it, from that
                    // instance's runtime type, and is shared by all later instances.
                    return s_logger = SDK.GetLogger(GetType());
                }
                return s_logger;
            }
        }
        #endregion

        #region Private Data
        /// <summary>
        /// Indicator to the logger of this class.
        /// </summary>
        private static ILogger s_logger = null;

        /// <summary>
        /// Region the item started in. It stays fixed for the whole action even if the target
        /// container changes, and it is null outside an action.
        /// </summary>
        private ReportRegionBase _sourceRegion;
        private bool _isInitialized;
        /// <summary>
        /// Item position relative to the source region, in inches, captured once at BeginAction and
        /// not updated as deltas are applied.
        /// </summary>
        private double _topWrtRegionInInches;
        private double _leftWrtRegionInInches;
        private double _widthInInches;
        private double _heightInInches;
        /// <summary>
        /// Right limit, taken from the owning report's width.
        /// </summary>
        private double _horizontalBoundInInches;
        /// <summary>
        /// Bottom limit, taken from the source region's RDL height.
        /// </summary>
        private double _verticalBoundInInches;
        private string _generalizedAdjustmentReasonString;
        #endregion
    }
}
