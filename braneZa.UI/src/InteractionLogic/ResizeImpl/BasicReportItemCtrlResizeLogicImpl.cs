/*
 * Works out the new size and position of a report item or report region while one of its eight
 * resize handles is dragged. BeginAction reads the starting size in inches and converts it once to
 * DI. It also picks one of three result factories by the control's type. Each CalculateResize
 * method applies its delta to that starting size, not to the last result, and hands the box to the
 * factory with flags saying which edges move. EndAction clears the state so a new action can
 * begin. Calling a Calculate method outside an action logs an error and returns an invalid result.
 */
using TorriRa.Logging;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;
using TorriRa.Sdk;
using TorriRa.Sdk.Commands;
using TorriRa.UI.ValueConverters;
using TorriRa.UI.ReportControls;

namespace TorriRa.UI.InteractionLogic.ResizeImpl
{
    internal class BasicReportItemCtrlResizeLogicImpl : IReportItemCtrlResizeLogicImpl
    {
        /// <summary>
        /// Signature shared by the three static factories. In each flag, true means the bottom or
        /// right edge moves, false means the top or left edge moves, and null means that axis is
        /// not being resized.
        /// </summary>
        private delegate IMutableReportItemCtrlResizeResult ResultFactoryMethodType(object reportItemCtrl, SizeAndPosition<double> sizeAndPosition, bool? isResizingOnBottomHalf, bool? isResizingOnRightHalf);

        /// <summary>
        /// Shared by all instances and created on first use by the Logger property.
        /// </summary>
        private static ILogger s_logger;

        /// <summary>
        /// Read once in BeginAction, so each Calculate call measures its delta from the size at the
        /// start of the drag rather than adding up earlier calls.
        /// </summary>
        private SizeAndPosition<double> _startingSizeAndPos;
        /// <summary>
        /// Set in BeginAction to the factory that matches the control's type; null outside an
        /// action.
        /// </summary>
        private ResultFactoryMethodType _resultFactory;
        /// <summary>
        /// Non-null while an action is in progress. It is typed as object because a
        /// ReportRegionBase is accepted as well as an IRdlReportItemControl.
        /// </summary>
        private object _reportItemCtrl;

        public BasicReportItemCtrlResizeLogicImpl() {}

        #region IReportItemCtrlResizeLogicImpl implementation

        public bool BeginAction(object reportItemCtrl)
        {
            // A second BeginAction without EndAction is refused, and the action already running is
            // left untouched.
            if (_reportItemCtrl != null)
            {
                if (Logger.IsErrorEnabled) Logger.Error("BeginAction() is called when this object is already in action; param = " + reportItemCtrl.GetType().ToString());
                return false;
            }
            else if (reportItemCtrl is IRdlReportItemControl)
            {
                IRdlReportItemControl rdlReportItemCtrl = (IRdlReportItemControl) reportItemCtrl;
                _reportItemCtrl = reportItemCtrl;
                // Later deltas must be in DI too, since they are applied straight to this
                // converted size.
                _startingSizeAndPos = LengthUnitConverter.ConvertInchToDi(ReportItemCtrlSizeUtils.RetrieveReportItemSize(rdlReportItemCtrl));

                // GroupingContainerBase is checked inside the IRdlReportItemControl branch because
                // such a container also passes that test, yet it needs the container result type.
                if (rdlReportItemCtrl is GroupingContainerBase)
                {
                    _resultFactory = ResultFactoryMethodForContainers;
                }
                else
                {
                    _resultFactory = ResultFactoryMethodForIRdlReportItemControl;
                }
            }
            else if (reportItemCtrl is ReportRegionBase)
            {
                // A region's size comes from its RDL report region rather than from the control.
                // Its result type later turns the change into report width and region height
                // commands.
                _reportItemCtrl = reportItemCtrl;
                _resultFactory = ResultFactoryMethodForRegionControl;

                _startingSizeAndPos = LengthUnitConverter.ConvertInchToDi(ReportItemCtrlSizeUtils.RetrieveReportRegionSize(((ReportRegionBase)reportItemCtrl).RDLReportRegion));
            }

            // Reached for null or for any unsupported type. The fields stay null, so the Calculate
            // methods will refuse to run.
            if (_reportItemCtrl == null)
            {
                if (Logger.IsErrorEnabled) Logger.Error("BeginAction() unsupported parameter: " + (reportItemCtrl==null ? "null" : "type = " + reportItemCtrl.GetType().ToString()));
            }

            return (null != _reportItemCtrl);
        }

        public IMutableReportItemCtrlResizeResult CalculateResizeTop(double deltaXInDi, double deltaYInDi)
        {
            // Guard shared by all eight Calculate methods. Without BeginAction there is no
            // factory, so the default invalid result is returned instead of calling a null
            // delegate.
            if (_reportItemCtrl == null)
            {
                Logger.Error("CalcluateResizeXXX is called when object is not in the action state");
                return MutableReportItemCtrlResizeResult.DefaultInvalidOperationResult;
            }

            // Top handle: deltaX is ignored, false marks the top edge as the one moving, and null
            // leaves the horizontal axis out.
            IMutableReportItemCtrlResizeResult result = _resultFactory(_reportItemCtrl, ReportItemCtrlResizeMath.ApplyVerticalDeltaFromTop(_startingSizeAndPos, deltaYInDi), false, null);

            return result;
        }

        public IMutableReportItemCtrlResizeResult CalculateResizeBottom(double deltaXInDi, double deltaYInDi)
        {
            if (_reportItemCtrl == null)
            {
                Logger.Error("CalcluateResizeXXX is called when object is not in the action state");
                return MutableReportItemCtrlResizeResult.DefaultInvalidOperationResult;
            }

            // Bottom handle: only deltaY is used, and true marks the bottom edge as moving.
            IMutableReportItemCtrlResizeResult result = _resultFactory(_reportItemCtrl, ReportItemCtrlResizeMath.ApplyVerticalDeltaFromBottom(_startingSizeAndPos, deltaYInDi), true, null);

            return result;
        }

        public IMutableReportItemCtrlResizeResult CalculateResizeLeft(double deltaXInDi, double deltaYInDi)
        {
            if (_reportItemCtrl == null)
            {
                Logger.Error("CalcluateResizeXXX is called when object is not in the action state");
                return MutableReportItemCtrlResizeResult.DefaultInvalidOperationResult;
            }

            // Left handle: only deltaX is used, the vertical flag is null, and false marks the
            // left edge.
            IMutableReportItemCtrlResizeResult result = _resultFactory(_reportItemCtrl, ReportItemCtrlResizeMath.ApplyHorizontalDeltaFromLeft(_startingSizeAndPos, deltaXInDi), null, false);

            return result;
        }

        public IMutableReportItemCtrlResizeResult CalculateResizeRight(double deltaXInDi, double deltaYInDi)
        {
            if (_reportItemCtrl == null)
            {
                Logger.Error("CalcluateResizeXXX is called when object is not in the action state");
                return MutableReportItemCtrlResizeResult.DefaultInvalidOperationResult;
            }

            // Right handle: only deltaX is used, and true marks the right edge.
            IMutableReportItemCtrlResizeResult result = _resultFactory(_reportItemCtrl, ReportItemCtrlResizeMath.ApplyHorizontalDeltaFromRight(_startingSizeAndPos, deltaXInDi), null, true);

            return result;
        }

        public IMutableReportItemCtrlResizeResult CalculateResizeBottomRight(double deltaXInDi, double deltaYInDi)
        {
            if (_reportItemCtrl == null)
            {
                Logger.Error("CalcluateResizeXXX is called when object is not in the action state");
                return MutableReportItemCtrlResizeResult.DefaultInvalidOperationResult;
            }

            // Corner handles combine the one-axis helpers. The horizontal change is applied to the
            // starting box first, and its output goes through the vertical helper, so both deltas
            // work from the same start.
            IMutableReportItemCtrlResizeResult result = _resultFactory
                                                            (
                                                                _reportItemCtrl, 
                                                                ReportItemCtrlResizeMath.ApplyVerticalDeltaFromBottom
                                                                (
                                                                    ReportItemCtrlResizeMath.ApplyHorizontalDeltaFromRight(_startingSizeAndPos, deltaXInDi), 
                                                                    deltaYInDi
                                                                ), 
                                                                true, 
                                                                true
                                                            );

            return result;
        }

        public IMutableReportItemCtrlResizeResult CalculateResizeBottomLeft(double deltaXInDi, double deltaYInDi)
        {
            if (_reportItemCtrl == null)
            {
                Logger.Error("CalcluateResizeXXX is called when object is not in the action state");
                return MutableReportItemCtrlResizeResult.DefaultInvalidOperationResult;
            }

            // Bottom-left: the box is widened or narrowed from the left, then changed from the
            // bottom. The flags are bottom=true and right=false.
            IMutableReportItemCtrlResizeResult result = _resultFactory
                                                            (
                                                                _reportItemCtrl,
                                                                ReportItemCtrlResizeMath.ApplyVerticalDeltaFromBottom
                                                                (
                                                                    ReportItemCtrlResizeMath.ApplyHorizontalDeltaFromLeft(_startingSizeAndPos, deltaXInDi),
                                                                    deltaYInDi
                                                                ),
                                                                true,
                                                                false
                                                            );

            return result;
        }
        public IMutableReportItemCtrlResizeResult CalculateResizeTopRight(double deltaXInDi, double deltaYInDi)
        {
            if (_reportItemCtrl == null)
            {
                Logger.Error("CalcluateResizeXXX is called when object is not in the action state");
                return MutableReportItemCtrlResizeResult.DefaultInvalidOperationResult;
            }

            // Top-right: the box is changed from the right, then from the top. The flags are
            // bottom=false and right=true.
            IMutableReportItemCtrlResizeResult result = _resultFactory
                                                            (
                                                                _reportItemCtrl,
                                                                ReportItemCtrlResizeMath.ApplyVerticalDeltaFromTop
                                                                (
                                                                    ReportItemCtrlResizeMath.ApplyHorizontalDeltaFromRight(_startingSizeAndPos, deltaXInDi),
                                                                    deltaYInDi
                                                                ),
                                                                false,
                                                                true
                                                            );

            return result;
        }
        public IMutableReportItemCtrlResizeResult CalculateResizeTopLeft(double deltaXInDi, double deltaYInDi)
        {
            if (_reportItemCtrl == null)
            {
                Logger.Error("CalcluateResizeXXX is called when object is not in the action state");
                return MutableReportItemCtrlResizeResult.DefaultInvalidOperationResult;
            }

            // Top-left: both moving edges are the near ones, so both flags are false.
            IMutableReportItemCtrlResizeResult result = _resultFactory
                                                            (
                                                                _reportItemCtrl,
                                                                ReportItemCtrlResizeMath.ApplyVerticalDeltaFromTop
                                                                (
                                                                    ReportItemCtrlResizeMath.ApplyHorizontalDeltaFromLeft(_startingSizeAndPos, deltaXInDi),
                                                                    deltaYInDi
                                                                ),
                                                                false,
                                                                false
                                                            );

            return result;
        }

        public void EndAction()
        {
            // Once these are cleared, later Calculate calls hit the guard and BeginAction can run
            // again. _startingSizeAndPos is not cleared; the next successful BeginAction
            // overwrites it.
            _reportItemCtrl = null;
            _resultFactory = null;
        }
        #endregion IReportItemCtrlResizeLogicImpl implementation

        #region private methods and properties

        /// <summary>
        /// Each factory casts with as, so the wrong control type would reach the result constructor
        /// as null. BeginAction only pairs each factory with the type it has just checked.
        /// </summary>
        private static IMutableReportItemCtrlResizeResult ResultFactoryMethodForIRdlReportItemControl(object reportItemCtrl, SizeAndPosition<double> sizeAndPosition, bool? isResizingOnBottomHalf, bool? isResizingOnRightHalf)
        {
            return new MutableReportItemCtrlResizeResult(reportItemCtrl as IRdlReportItemControl, sizeAndPosition, isResizingOnBottomHalf, isResizingOnRightHalf);
        }
        /// <summary>
        /// Makes the region result, which builds report-width and region-height commands.
        /// </summary>
        private static IMutableReportItemCtrlResizeResult ResultFactoryMethodForRegionControl(object reportItemCtrl, SizeAndPosition<double> sizeAndPosition, bool? isResizingOnBottomHalf, bool? isResizingOnRightHalf)
        {
            return new MutableRegionCtrlResizeResult(reportItemCtrl as ReportRegionBase, sizeAndPosition, isResizingOnBottomHalf, isResizingOnRightHalf);
        }
        /// <summary>
        /// Makes the result type used for grouping containers.
        /// </summary>
        private static IMutableReportItemCtrlResizeResult ResultFactoryMethodForContainers(object reportItemCtrl, SizeAndPosition<double> sizeAndPosition, bool? isResizingOnBottomHalf, bool? isResizingOnRightHalf)
        {
            return new MutableContainerCtrlResizeResult(reportItemCtrl as GroupingContainerBase, sizeAndPosition, isResizingOnBottomHalf, isResizingOnRightHalf);
        }

        private ILogger Logger
        {
            // Created on the first access and then cached in the static field. The type passed is
            // the runtime type of whichever instance logs first.
            get { return (s_logger ?? (s_logger = SDK.GetLogger(GetType()))); }
        }

        #endregion private methods and properties
    }
}
