/*
 * Internal contract for inserting a report region. BeginAction takes the region,
 * AdjustInsertionResult maps a dragged start and end point, in inches relative to the original
 * container, to a mutable result, and EndAction finishes the action.
 */
using System.Windows.Media;
using TorriRa.BusinessLayer.Report;
using System.Windows;

namespace TorriRa.UI.InteractionLogic.InsertionImpl
{
    internal interface IInsertionLogicImpl
    {
        bool BeginAction(IRdlReportRegion reportRegionToInsert);
        IMutableReportItemCtrlInsertionResult AdjustInsertionResult(IReportItemContainer originalContainer, Point startPointWrtContainerInInch, Point endPointWrtContainerInInch);
        void EndAction();

    }

    internal interface IMutableReportItemCtrlInsertionResult : IReportItemCtrlInsertionResult, IMutableReportItemCtrlInteractionResult
    {
        void SetResultEndPointWrtResultContainerInInch(Point resultEndPointWrtResultContainer, string adjustmentReason);

        /// <summary>
        /// Also records the transform from the new container back to the original one, so points in
        /// the two frames can be related.
        /// </summary>
        void SetResultContainer(IReportItemContainer newResultContainer, GeneralTransform resultContainerToOriginalContainerTransform, string adjustmentReason);
    }
}
