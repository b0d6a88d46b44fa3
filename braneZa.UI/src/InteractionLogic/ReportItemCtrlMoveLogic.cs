/*
 * Forwards every move-logic call unchanged to the implementation given to the constructor, so all
 * control-specific move behaviour lives in that implementation. This class keeps no state of its
 * own, and calls reach the implementation in whatever order callers make them.
 */
namespace TorriRa.UI.InteractionLogic
{
    using System.Windows;
    using ReportControls;
    using InteractionLogic.MoveImpl;

    internal class ReportItemCtrlMoveLogic : IReportItemCtrlMoveLogic
    {
        #region Constructor
        /// <summary>
        /// The implementation is stored without a null check, so every member depends on a non-null
        /// one being supplied here.
        /// </summary>
        public ReportItemCtrlMoveLogic(IReportItemCtrlMoveLogicImpl impl)
        {
            _impl = impl;
        }
        #endregion

        #region IReportItemCtrlMoveLogic members
        public bool BeginAction(IRdlReportItemControl reportItemCtrl)
        {
            return _impl.BeginAction(reportItemCtrl);
        }

        public Point CalculateEffectiveDelta(double deltaX, double deltaY)
        {
            return _impl.CalculateEffectiveDelta(deltaX, deltaY);
        }

        public IReportItemCtrlMoveResult AdjustMoveResult(IReportItemContainerControl suggestedTargetContainer, double suggestedNewTop, double suggestedNewLeft)
        {
            return _impl.AdjustMoveResult(suggestedTargetContainer, suggestedNewTop, suggestedNewLeft);
        }

        public IReportItemCtrlMoveResult AdjustMoveResult(double suggestedNewTop, double suggestedNewLeft)
        {
            return _impl.AdjustMoveResult(suggestedNewTop, suggestedNewLeft);
        }

        public void EndAction()
        {
            _impl.EndAction();
        }
        #endregion

        #region Internal data members
        /// <summary>
        /// Set once in the constructor and never replaced, so one instance always drives the same
        /// implementation.
        /// </summary>
        private IReportItemCtrlMoveLogicImpl _impl;
        #endregion
    }
}
