using TorriRa.BusinessLayer.Report;
using System.Windows;

namespace TorriRa.UI.InteractionLogic
{
    /// <summary>
    /// This wrapper class is to interface and wrap the intermediate ReportItemCtrl insert result.
    /// </summary>
    public interface IReportItemCtrlInsertionResult : IReportItemCtrlInteractionResult
    {
        /// <summary>
        /// Kept so the command built from the result knows what to create.
        /// </summary>
        ReportItemType ItemTypeToInsert { get; }
        /// <summary>
        /// Container the user drew on, which may differ from ResultContainer after adjustment.
        /// </summary>
        IReportItemContainer OriginalContainer { get; }

        /// <summary>
        /// Start point of the adjustment, wrt original container.
        /// </summary>
        Point OriginalStartPointInInch { get; }

        /// <summary>
        /// End point of the adjustment, wrt original container.
        /// </summary>
        Point OriginalEndPointInInch { get; }


        /// <summary>
        /// Specify the container in which the insertion should take place.
        /// </summary>
        IReportItemContainer ResultContainer { get; }


        /// <summary>
        /// Specify the result coordinate wrt original container.
        /// </summary>
        /// <returns>Start point wrt original container.</returns>
        Point GetResultStartPointWrtOriginalContainerInInch();

        /// <summary>
        /// Specify the result coordinate wrt original container.
        /// </summary>
        /// <returns>End point wrt original container.</returns>
        Point GetResultEndPointWrtOriginalContainerInInch();
                
        /// <summary>
        /// Specify whether the result is using the original container.
        /// </summary>
        bool IsResultUsingOriginalContainer { get; }
        
        /// <summary>
        /// Coordinates in the result container; they match the original container coordinates when
        /// IsResultUsingOriginalContainer is true.
        /// </summary>
        Point GetResultStartPointWrtResultContainerInInch();

        Point GetResultEndPointWrtResultContainerInInch();
    }
}
