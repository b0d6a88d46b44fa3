/*
 * Internal move contract. BeginAction takes the control, CalculateEffectiveDelta turns a raw drag
 * delta into the one to apply, and AdjustMoveResult yields a mutable result whose container and
 * position can still be rewritten.
 */
using System.Windows;
using TorriRa.UI.ReportControls;

namespace TorriRa.UI.InteractionLogic.MoveImpl
{
    internal interface IMutableReportItemCtrlMoveResult : IMutableReportItemCtrlInteractionResult, IReportItemCtrlMoveResult
    {
        new IReportItemContainerControl TargetContainerCtrl { get; set; }
        new double NewLeft { get; set; }
        new double NewTop { get; set; }
    }

    internal interface IReportItemCtrlMoveLogicImpl
    {
        bool BeginAction(IRdlReportItemControl reportItemCtrl);

        Point CalculateEffectiveDelta(double deltaX, double deltaY);

        /// <summary>
        /// Arguments come top before left, the reverse of the NewLeft, NewTop order on the result.
        /// </summary>
        IMutableReportItemCtrlMoveResult AdjustMoveResult(IReportItemContainerControl suggestedTargetContainer, double suggestedNewTop, double suggestedNewLeft);
        IMutableReportItemCtrlMoveResult AdjustMoveResult(double suggestedNewTop, double suggestedNewLeft);
        
        void EndAction();
    }
}
