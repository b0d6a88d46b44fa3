namespace TorriRa.UI.InteractionLogic
{
    /// <summary>
    /// Interface for phasing resize of Line control (with support for adjustment).
    /// </summary>
    public interface ILineCtrlResizeLogic : IResizeLogicBase
    {
        /// <summary>
        /// Moves only the origin end of the line by the given delta and returns the adjusted
        /// result.
        /// </summary>
        IReportItemCtrlResizeResult CalculateResizeOrigin(double deltaXInDi, double deltaYInDi);
        /// <summary>
        /// Same as CalculateResizeOrigin, for the tail end; the origin stays fixed.
        /// </summary>
        IReportItemCtrlResizeResult CalculateResizeTail(double deltaXInDi, double deltaYInDi);
    }
}
