using TorriRa.BusinessLayer;

namespace TorriRa.UI.InteractionLogic
{
    /// <summary>
    /// Specify basic methods to query the values.
    /// </summary>
    public interface IReportItemCtrlInteractionResult
    {
        /// <summary>
        /// Tells if the operation is currently invalid, and is not asked to add to the report.
        /// </summary>
        bool IsInvalidOperation { get;}

        /// <summary>
        /// Tells if the operation has been adjusted in order to fit suitable rule.
        /// </summary>
        bool IsAdjusted { get;}

        /// <summary>
        /// Reason for the adjustment
        /// </summary>
        string AdjustmentReason { get;}

        /// <summary>
        /// Builds the undoable command that applies this result; callers should check
        /// IsInvalidOperation first.
        /// </summary>
        IUndoableCommand CreateCommandFromResult();
    }
}
