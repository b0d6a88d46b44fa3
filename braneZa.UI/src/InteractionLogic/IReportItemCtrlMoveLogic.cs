using System;
using System.Windows;
using TorriRa.UI.ReportControls;

namespace TorriRa.UI.InteractionLogic
{
    /// <summary>
    /// Move sequence: BeginAction first, then delta and move adjustments while dragging, then
    /// EndAction once.
    /// </summary>
    public interface IReportItemCtrlMoveLogic
    {
        /// <summary>
        /// Checks if it is allowed to move the given report item control,
        /// and gets ready for following method calls for the specified type.
        /// </summary>
        /// <returns>True if the move of the specified item is allowed.</returns>
        bool BeginAction(IRdlReportItemControl reportItemCtrl);

        /// <summary>
        /// Gets start point after adjustment.
        /// Supports arbitrary transformation 
        /// (does not enforce parent container, but instead do the hit testing)
        /// </summary>
        /// <param name="deltaX">gesture movement in x direction, in inch(es).</param>
        /// <param name="deltaY">gesture movement in y direction, in inch(es).</param>
        /// <returns>start point after the adjustment.</returns>
        /// <remarks>
        /// Precondition: no grouping has happened in-between.
        /// </remarks>
        /// <exception cref="InvalidOperationException">If called after group has happened since beginAction()</exception>
        Point CalculateEffectiveDelta(double deltaX, double deltaY);

        /// <summary>
        /// Get MoveResult according to the given newTop and newLeft
        /// considering arbitrary transformation 
        /// (does not enforce parent container, but instead do the hit testing)
        /// </summary>
        /// <param name="suggestedNewTop">suggested new Top measurement (units are in inches)</param>
        /// <param name="suggestedNewLeft">suggested new Left measurement (units are in inches)</param>
        IReportItemCtrlMoveResult AdjustMoveResult(
            IReportItemContainerControl suggestedTargetContainer, double suggestedNewTop, double suggestedNewLeft);
        
        /// <summary>
        /// Get MoveResult according to the given newTop and newLeft
        /// respecting the parent containment structure.
        /// (it does group/ungroup do take place if the new location is outside the current container).
        /// </summary>
        /// <param name="suggestedNewTop">suggested new Top measurement (units are in inches)</param>
        /// <param name="suggestedNewLeft">suggested new Left measurement (units are in inches)</param>
        IReportItemCtrlMoveResult AdjustMoveResult(
                           double suggestedNewTop, double suggestedNewLeft);            

        /// <summary>
        /// Calling this method after all calls of this interface has signal
        /// the end of usage of that interface for now.
        /// All clean up code can come afterwards.
        /// </summary>
        void EndAction();
    }
}
