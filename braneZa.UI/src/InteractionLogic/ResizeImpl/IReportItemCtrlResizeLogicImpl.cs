/*
 * Internal counterpart of IReportItemCtrlResizeLogic. It has the same eight edge and corner
 * calculations between BeginAction and EndAction, but each returns a mutable result whose position
 * and size can still be changed. Unlike the public interface, it declares no AdjustResizeResult.
 */
namespace TorriRa.UI.InteractionLogic.ResizeImpl
{
    internal interface IReportItemCtrlResizeLogicImpl
    {
        /// <summary>
        /// Takes object rather than a typed control, so each implementation decides which controls
        /// it accepts.
        /// </summary>
        bool BeginAction(object reportItemCtrl);
        IMutableReportItemCtrlResizeResult CalculateResizeTop(double deltaXInDi, double deltaYInDi);
        IMutableReportItemCtrlResizeResult CalculateResizeBottom(double deltaXInDi, double deltaYInDi);
        IMutableReportItemCtrlResizeResult CalculateResizeLeft(double deltaXInDi, double deltaYInDi);
        IMutableReportItemCtrlResizeResult CalculateResizeRight(double deltaXInDi, double deltaYInDi);
        IMutableReportItemCtrlResizeResult CalculateResizeBottomRight(double deltaXInDi, double deltaYInDi);
        IMutableReportItemCtrlResizeResult CalculateResizeBottomLeft(double deltaXInDi, double deltaYInDi);
        IMutableReportItemCtrlResizeResult CalculateResizeTopRight(double deltaXInDi, double deltaYInDi);
        IMutableReportItemCtrlResizeResult CalculateResizeTopLeft(double deltaXInDi, double deltaYInDi);
        void EndAction();
    }
}
