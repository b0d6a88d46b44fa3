namespace TorriRa.UI
{
    using System.Windows;
    using TorriRa.UI.ReportControls;
    using TorriRa.UI.Adorners;

    /// <summary>
    /// Provides the needed interface for IReportItemControl for use with DragInitiatorLogic and its injectable
    /// implementation DragCandidateInstantiationOnDragImplementation.
    /// </summary>
    public interface IDraggableReportItemControl : IRdlReportItemControl, IRdlReportChildControl {
        /// <summary>
        /// Returns the drop preview adorner for a control.  This is typically an adorner that moves along with the mouse with a static snapshot image
        /// of the control on it.
        /// </summary>
        IDropPreviewAdorner GetDropPreviewAdorner();
    }
}
