/*
 * Describes the outcome of moving a report item control: the moved control, the container it lands
 * in, and its new position.
 */
namespace TorriRa.UI.InteractionLogic
{
    public interface IReportItemCtrlMoveResult : IReportItemCtrlInteractionResult
    {
        UI.ReportControls.IRdlReportItemControl MovedReportItemCtrl { get; }

        UI.ReportControls.IReportItemContainerControl TargetContainerCtrl { get; }
        double NewLeft { get; }
        double NewTop { get; }
    }
}
