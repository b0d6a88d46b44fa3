using TorriRa.UI.ReportControls;

namespace TorriRa.UI.InteractionLogic
{
    /// <summary>
    /// Checks a size or position typed in by the user against the same logic that drag gestures
    /// use, so the result comes back adjusted (or marked invalid) with its reason.
    /// </summary>
    public static class InteractionLogicFacade
    {
        /// <summary>
        /// A null width or height keeps that dimension. Returns null for controls that have no
        /// resize logic.
        /// </summary>
        public static IReportItemCtrlResizeResult AdjustResizeResultUsingResizeLogic(object reportItemCtrl, double? newWidthInInches, double? newHeightInInches)
        {
            IResizeLogicBase resizeLogic = InteractionLogicFactory.Instance.CreateResizeLogicBase(reportItemCtrl);
            if (resizeLogic == null || !resizeLogic.BeginAction(reportItemCtrl))
            {
                return null;
            }
            try
            {
                return resizeLogic.AdjustResizeResult(newWidthInInches, newHeightInInches);
            }
            finally
            {
                resizeLogic.EndAction();
            }
        }

        public static IReportItemCtrlMoveResult AdjustMoveResultUsingMoveLogicForDirectInput(IRdlReportItemControl reportItemCtrl, double newTopInInches, double newLeftInInches)
        {
            IReportItemCtrlMoveLogic moveLogic = InteractionLogicFactory.Instance.CreateMoveLogicForDirectInput();
            if (!moveLogic.BeginAction(reportItemCtrl))
            {
                return null;
            }
            try
            {
                return moveLogic.AdjustMoveResult(newTopInInches, newLeftInInches);
            }
            finally
            {
                moveLogic.EndAction();
            }
        }
    }
}
