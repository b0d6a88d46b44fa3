/*
 * Keeps the control being moved between BeginAction and EndAction, and turns a suggested position
 * into a mutable move result without changing it. The delta passes through as given. The
 * two-argument AdjustMoveResult uses the control's current WPF parent as the target container, so
 * BeginAction must come first.
 */
using System.Windows;
using TorriRa.Logging;
using TorriRa.BusinessLayer;
using TorriRa.UI.ReportControls;

namespace TorriRa.UI.InteractionLogic.MoveImpl
{
    internal class BasicReportItemCtrlMoveLogicImpl : IReportItemCtrlMoveLogicImpl
    {
        private IRdlReportItemControl _reportItemCtrl;

        public BasicReportItemCtrlMoveLogicImpl() { }

        #region IReportItemCtrlMoveLogic implementation

        public bool BeginAction(IRdlReportItemControl reportItemCtrl)
        {
            _reportItemCtrl = reportItemCtrl;

            // A null control is still stored, but false tells the caller not to go on.
            return (null != _reportItemCtrl);
        }

        public Point CalculateEffectiveDelta(double deltaX, double deltaY)
        {
            return new Point(deltaX, deltaY);
        }

        public IMutableReportItemCtrlMoveResult AdjustMoveResult(IReportItemContainerControl suggestedTargetContainer, double suggestedNewTop, double suggestedNewLeft)
        {
            return new MutableReportItemCtrlMoveResult(_reportItemCtrl, suggestedTargetContainer, suggestedNewTop, suggestedNewLeft);
        }

        public IMutableReportItemCtrlMoveResult AdjustMoveResult(double suggestedNewTop, double suggestedNewLeft)
        {
            // The control must be a FrameworkElement whose Parent implements
            // IReportItemContainerControl, or the cast throws.
            return new MutableReportItemCtrlMoveResult(_reportItemCtrl, (IReportItemContainerControl)((FrameworkElement)_reportItemCtrl).Parent, suggestedNewTop, suggestedNewLeft);
        }

        public void EndAction()
        {
            // After this, a call to AdjustMoveResult passes a null control into the result.
            _reportItemCtrl = null;
        }
        #endregion IReportItemCtrlMoveLogic implementation
    }
}
