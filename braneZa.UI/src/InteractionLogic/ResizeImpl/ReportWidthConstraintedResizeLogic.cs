/*
 * Keeps a report region control from being resized horizontally narrower than the rightmost edge
 * of any item in the report's page header or footer. BeginAction only accepts a ReportRegionBase;
 * it computes that edge once per action and remembers which control produces it.
 * CalculateResizeLeft and CalculateResizeRight raise the width of the inner layer's result to the
 * limit and attach an adjustment reason, while vertical and corner resizes pass through. EndAction
 * clears the per-action state so the next BeginAction can be accepted, and every call is still
 * cascaded to the underlying layer.
 */
using TorriRa.UI.ReportControls;
using TorriRa.RDL;
using TorriRa.Logging;
using TorriRa.BusinessLayer;

namespace TorriRa.UI.InteractionLogic.ResizeImpl
{
    /// <summary>
    /// this logic layer guarantees that controls can not resize
    /// past a certain shrink width. the layer only starts performing
    /// operations if the object being resized is a ReportRegionBase. the object
    /// might be another object that has no meaning to this layer
    /// 
    /// it derives from the decorator which ensures that actions are passed 
    /// to the underlying layer before and after this layer processes them
    /// </summary>
    internal class ReportWidthConstraintedResizeLogic : ReportItemCtrlResizeLogicImplDecorator
    {       
        /// <summary>
        /// Static, so it is shared by all instances and created lazily by the Logger property.
        /// </summary>
        private static ILogger s_logger;
        /// <summary>
        /// Non-null means an action is in progress; set in BeginActionImpl and cleared in
        /// EndAction.
        /// </summary>
        private ReportRegionBase _regionCtrl;
        /// <summary>
        /// Control whose right edge defines the limit; while it is null no clamping happens in
        /// CalculateResizeLeft or CalculateResizeRight.
        /// </summary>
        private IRdlReportItemControl _worstCtrlFromRight;
        /// <summary>
        /// Not reset by EndAction but overwritten on every accepted BeginAction, and only read
        /// while _worstCtrlFromRight is non-null.
        /// </summary>
        private double _horizontalShrinkLimitInInches = 0d;
        /// <summary>
        /// Built from the limiting control and null whenever there is no limiting control.
        /// </summary>
        private ChildrenConstraintedAdjustmentReasons _constraintReason;

        public ReportWidthConstraintedResizeLogic(IReportItemCtrlResizeLogicImpl underlyingLogic)
            : base(underlyingLogic)
        {
        }

        public override bool BeginAction(object reportItemCtrl)
        {
            //cant let this object to have multiple calls to BeginAction without proper EndAction()'s in between
            bool accepted = false;
            
            // A second BeginAction before EndAction is logged and rejected, and the state from the
            // first action is kept.
            if (null != _regionCtrl)
            {
                if (Logger.IsErrorEnabled)
                {
                    Logger.Error("BeginActionImpl() the object is already initialized with a " + _regionCtrl.GetType().ToString());
                }
            }
            else
            {
                ReportRegionBase report = reportItemCtrl as ReportRegionBase;
                if (null == report)
                {
                    if (Logger.IsErrorEnabled)
                    {
                        //create string about the error
                        string strErrorReason;
                        if (null == reportItemCtrl)
                        {
                            strErrorReason = "null";
                        }
                        else
                        {
                            strErrorReason = "type = " + reportItemCtrl.GetType().ToString();
                        }
                        Logger.Error("BeginAction() unsupported parameter: " + strErrorReason);
                    }
                    // Clearing the limiting control makes the left and right calculations pass
                    // through for a control this layer does not handle.
                    _worstCtrlFromRight = null;
                }
                else
                {
                    accepted = BeginActionImpl(report);
                }
            }
            // The underlying layer is always called, even after a rejection here; the result is
            // true only if both layers accept.
            bool baseResult = UnderlyingLogic.BeginAction(reportItemCtrl);
            if (!baseResult)
            {
                return false;
            }
            return accepted;            
        }

        /// <summary>
        /// Vertical resizes are not affected by the width limit, so they pass straight through.
        /// </summary>
        public override IMutableReportItemCtrlResizeResult CalculateResizeTop(double deltaXInDi, double deltaYInDi)
        {
            return base.CalculateResizeTop(deltaXInDi, deltaYInDi);
        }

        public override IMutableReportItemCtrlResizeResult CalculateResizeBottom(double deltaXInDi, double deltaYInDi)
        {
            return base.CalculateResizeBottom(deltaXInDi, deltaYInDi);
        }      

        public override IMutableReportItemCtrlResizeResult CalculateResizeLeft(double deltaXInDi, double deltaYInDi)
        {
            // With a limit of 6.5 in, a proposed width of 5.0 becomes 6.5 and carries the
            // min-width reason, while 7.0 is left unchanged; only the width is touched, not X.
            IMutableReportItemCtrlResizeResult result = base.CalculateResizeLeft(deltaXInDi, deltaYInDi);
            if (null != _worstCtrlFromRight)
            {
                if (_horizontalShrinkLimitInInches > result.WidthInInches)
                {
                    result.WidthInInches = _horizontalShrinkLimitInInches;
                    result.AdjustmentReason = _constraintReason.ReasonStringForMinWidthViolation;
                }
            }
            return result;

        }

        public override IMutableReportItemCtrlResizeResult CalculateResizeRight(double deltaXInDi, double deltaYInDi)
        {
            // Same clamp as the left edge, so shrinking from either side stops at the same width.
            IMutableReportItemCtrlResizeResult result = base.CalculateResizeRight(deltaXInDi, deltaYInDi);
            if (null != _worstCtrlFromRight)
            {
                if (_horizontalShrinkLimitInInches > result.WidthInInches)
                {
                    result.WidthInInches = _horizontalShrinkLimitInInches;
                    result.AdjustmentReason = _constraintReason.ReasonStringForMinWidthViolation;
                }
            }
            return result;
        }

        /// <summary>
        /// Corner resizes are passed through without the width clamp.
        /// </summary>
        public override IMutableReportItemCtrlResizeResult CalculateResizeBottomRight(double deltaXInDi, double deltaYInDi)
        {
            return base.CalculateResizeBottomRight(deltaXInDi, deltaYInDi);
        }

        public override IMutableReportItemCtrlResizeResult CalculateResizeBottomLeft(double deltaXInDi, double deltaYInDi)
        {
            return base.CalculateResizeBottomLeft(deltaXInDi, deltaYInDi);
        }

        public override IMutableReportItemCtrlResizeResult CalculateResizeTopRight(double deltaXInDi, double deltaYInDi)
        {
            return base.CalculateResizeTopRight(deltaXInDi, deltaYInDi);
        }

        public override IMutableReportItemCtrlResizeResult CalculateResizeTopLeft(double deltaXInDi, double deltaYInDi)
        {
            return base.CalculateResizeTopLeft(deltaXInDi, deltaYInDi);
        }

        public override void EndAction()
        {
            // Clearing _regionCtrl is what allows the next BeginAction to be accepted.
            _regionCtrl = null;
            _worstCtrlFromRight = null;
            _constraintReason = null;
            //cascade this call to underlying layer
            this.UnderlyingLogic.EndAction();
        }

        /// <summary>
        /// Always accepts; state is reset before the limit is recomputed from the region's owning
        /// report control.
        /// </summary>
        private bool BeginActionImpl(ReportRegionBase reportItemCtrl)
        {
            _worstCtrlFromRight = null;
            _constraintReason = null;
            _regionCtrl = reportItemCtrl;
            FindShrinkingWidthLimitForReport(reportItemCtrl.OwnerReportControl, out _worstCtrlFromRight, out _horizontalShrinkLimitInInches);
            if (null != _worstCtrlFromRight)
            {
                // The same control is passed for both constructor arguments.
                _constraintReason = new ChildrenConstraintedAdjustmentReasons(_worstCtrlFromRight, _worstCtrlFromRight);
            }

            return true;
        }

        /// <summary>
        /// this only deals with page header, and page footer
        /// </summary>
        /// <param name="reportControl"></param>
        /// <param name="limitingChild"></param>
        /// <param name="horizontalShrinkLimitInInches"></param>
        private void FindShrinkingWidthLimitForReport(ReportControl reportControl, out IRdlReportItemControl limitingChild, out double horizontalShrinkLimitInInches)
        {
            // Starting at 0 means items whose right edge is at or left of 0 never become the
            // limit; with strict comparison a tie keeps the first item found, header before
            // footer.
            horizontalShrinkLimitInInches = 0d;
            limitingChild = null;
            if (null != reportControl.PageHeader)
            {
                foreach (ReportItem item in reportControl.PageHeader.ReportItemCollection)
                {
                    double xPlusWidthInInch = item.Left.Inches;
                    // A zero or negative width adds nothing, so an item at Left 2.0 with Width -1
                    // counts as ending at 2.0.
                    if (item.Width.Inches > 0d)
                    {
                        xPlusWidthInInch += item.Width.Inches;
                    }
                    //check against global limit
                    if (xPlusWidthInInch > horizontalShrinkLimitInInches)
                    {
                        horizontalShrinkLimitInInches = xPlusWidthInInch;
                        // If the mapped object is not an IRdlReportItemControl the limit still
                        // rises but limitingChild becomes null.
                        limitingChild = reportControl.PageHeader.ReportItemToControlMap[item] as IRdlReportItemControl;
                    }
                }
            }
            // The footer continues the same running maximum, so the result is the largest right
            // edge across both sections.
            if (null != reportControl.PageFooter)
            {
                foreach (ReportItem item in reportControl.PageFooter.ReportItemCollection)
                {
                    double xPlusWidthInInch = item.Left.Inches;
                    if (item.Width.Inches > 0d)
                    {
                        xPlusWidthInInch += item.Width.Inches;
                    }
                    //check against global limit
                    if (xPlusWidthInInch > horizontalShrinkLimitInInches)
                    {
                        horizontalShrinkLimitInInches = xPlusWidthInInch;
                        limitingChild = reportControl.PageFooter.ReportItemToControlMap[item] as IRdlReportItemControl;
                    }
                }
            }
        }

        #region Logging
        private ILogger Logger
        {
            get
            {
                // Created on first use with the runtime type of the instance that asks first, then
                // reused by every instance.
                if (null == s_logger)
                {
                    s_logger = SDK.GetLogger(this.GetType());
                }
                return s_logger;
            }
        }
        #endregion Logging
    }
}
