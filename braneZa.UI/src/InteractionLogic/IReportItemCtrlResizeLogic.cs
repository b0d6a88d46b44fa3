/*
 * Declares the public resize contract for report item controls. A resize action is bracketed by
 * BeginAction, which takes the control, and EndAction. In between, one of eight edge or corner
 * Calculate methods turns mouse deltas in device-independent units into a result that gives
 * position and size both in device-independent units and in inches. AdjustResizeResult instead
 * takes proposed sizes in inches.
 */
namespace TorriRa.UI.InteractionLogic
{
    /// <summary>
    /// Shares the signature of the eight Calculate methods, so a caller can store any one edge or
    /// corner handler and invoke it with the same deltas.
    /// </summary>
    public delegate TorriRa.UI.InteractionLogic.IReportItemCtrlResizeResult ReportItemCtrlResizeByDeltaLogicDelegate(double deltaXInDi, double deltaYInDi);

    public interface IResizeLogicBase
    {
        bool BeginAction(object reportItemCtrl);
        /// <summary>
        /// Both sizes are nullable, so a call can supply one dimension without the other.
        /// </summary>
        IReportItemCtrlResizeResult AdjustResizeResult(double? newWidthInInches, double? newHeightInInches);
        void EndAction();
    }
    public interface IReportItemCtrlResizeLogic : IResizeLogicBase
    {
        IReportItemCtrlResizeResult CalculateResizeTop(double deltaXInDi, double deltaYInDi);
        IReportItemCtrlResizeResult CalculateResizeBottom(double deltaXInDi, double deltaYInDi);
        IReportItemCtrlResizeResult CalculateResizeLeft(double deltaXInDi, double deltaYInDi);
        IReportItemCtrlResizeResult CalculateResizeRight(double deltaXInDi, double deltaYInDi);
        IReportItemCtrlResizeResult CalculateResizeBottomRight(double deltaXInDi, double deltaYInDi);
        IReportItemCtrlResizeResult CalculateResizeBottomLeft(double deltaXInDi, double deltaYInDi);
        IReportItemCtrlResizeResult CalculateResizeTopRight(double deltaXInDi, double deltaYInDi);
        IReportItemCtrlResizeResult CalculateResizeTopLeft(double deltaXInDi, double deltaYInDi);
    }

    public interface IReportItemCtrlResizeResult : IReportItemCtrlInteractionResult
    {
        object ResizedReportItemCtrl { get; }
        bool? IsResizingOnBottomHalf { get; }
        bool? IsResizingOnRightHalf { get; }
        double XInDi { get; }
        double XInInches { get; } 
        double YInDi { get; }
        double YInInches { get; }
        double WidthInDi { get; }
        double WidthInInches { get; }
        double HeightInDi { get; }
        double HeightInInches { get; }
    }
}
