namespace TorriRa.UI
{
    using System.Windows;
    using System.Windows.Input;
    using TorriRa.UI.ReportControls;

    /// <summary>
    /// Provides the implementation that is pluggable into <see cref="DragInitiatorLogic"/>.
    /// </summary>
    public interface IDragInitiatorImpl
    {
        /// <summary>
        /// Should select a candiate for DragInitiatorLogic, but should not initiate a drag.  a value should always be returned, but null indicates that no candidate was found.
        /// </summary>
        /// <param name="eventSender">The object that raised the mouse event.</param>
        /// <param name="eventArgs">The mouse event arguments.</param>
        object SelectDragCandidate( object eventSender, MouseEventArgs eventArgs );
        /// <summary>
        /// Returns whether the chosen candidate meets the conditions for a drag to start.
        /// </summary>
        bool CheckDragCandidateConditions( object eventSender, MouseEventArgs eventArgs, object dragCandidate );
        /// <summary>
        /// Called when a new candidate is picked. What it returns is passed back into
        /// OnDragConditionsSatisfied as onNewDragCandidateData.
        /// </summary>
        object OnNewDragCandidate( object eventSender, MouseEventArgs eventArgs, object newDragCandidate );
        /// <summary>
        /// Called once the conditions are met; the returned flag reports the result of starting the
        /// drag.
        /// </summary>
        bool OnDragConditionsSatisfied( object eventSender, MouseEventArgs eventArgs, object dragItem, object onNewDragCandidateData );
    }
}
