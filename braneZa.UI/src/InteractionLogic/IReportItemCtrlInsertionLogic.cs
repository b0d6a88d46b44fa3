using TorriRa.BusinessLayer.Report;
using System.Windows;

namespace TorriRa.UI.InteractionLogic
{
    /// <summary>
    /// Insert sequence: BeginAction first, then AdjustInsertionResult any number of times, then
    /// EndAction once.
    /// </summary>
    public interface IReportItemCtrlInsertionLogic
    {
        /// <summary>
        /// Checks if it is allowed to insert the specified item type object on the report item container,
        /// and gets ready for following method calls for the specified type.
        /// </summary>
        /// <returns>True if the insertion of the specified item is allowed.</returns>
        bool BeginAction(IRdlReportRegion reportRegionToInsert);

        /// <summary>
        /// Makes adjustment to the insertion if needed in accordance with the interaction rules.
        /// </summary>
        /// <param name="originalContainer">Report item container on which to insert.</param>
        /// <returns>a wrapper class encapsulating the intermediate insertion result</returns>
        IReportItemCtrlInsertionResult AdjustInsertionResult(
            IReportItemContainer originalContainer,
            Point startPointWrtContainerInInch,
            Point endPointWrtContainerInInch);

        /// <summary>
        /// Calling this method after all calls of this interface has signal
        /// the end of usage of that interface for now.
        /// All clean up code can come afterwards.
        /// </summary>
        void EndAction();
    }
}
