/*
 * Resize contract for line controls: instead of edges or corners, a drag delta moves either the
 * origin or the tail.
 */
namespace TorriRa.UI.InteractionLogic.ResizeImpl
{
    internal interface ILineCtrlResizeLogicImpl 
    {
        bool BeginAction(object reportItemCtrl);
        IMutableReportItemCtrlResizeResult CalculateResizeOrigin(double deltaXInDi, double deltaYInDi);
        IMutableReportItemCtrlResizeResult CalculateResizeTail(double deltaXInDi, double deltaYInDi);
        void EndAction();
    }
}
