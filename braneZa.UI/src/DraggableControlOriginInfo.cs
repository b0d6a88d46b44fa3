using System.Windows;
using TorriRa.RDL;
using TorriRa.UI.InteractionLogic;
using TorriRa.UI.ReportControls;

namespace TorriRa.UI
{
    /// <summary>
    /// Contains data about the origin of drag and drop: where it came from, how it was moved
    /// </summary>
    public class DraggableControlOriginInfo
    {
        /// <summary>
        /// All fields are readonly and are set once at construction, so the info describes the drag
        /// as it was when it began.
        /// </summary>
        private readonly Point _dragOrigin;
        private readonly ReportControl _initiatingReportControl;
        private readonly ReportRegionBase _initiatingRegionControl;
        private readonly IDraggableReportItemControl _draggedReportItemCtrl;
        private readonly Size _originalControlSize;
        private readonly IReportItemCtrlMoveLogic _moveLogic;

        /// <summary>
        /// Contains data about the origin of drag and drop: where it came from, how it was moved
        /// </summary>
        /// <param name="initiatingReportControl"></param>
        /// <param name="dragOrigin"></param>
        /// <param name="originalControlSize"></param>
        /// <param name="draggedReportItemCtrl"></param>
        /// <param name="moveLogic"></param>
        public DraggableControlOriginInfo(
            ReportControl initiatingReportControl,
            Point dragOrigin,
            Size originalControlSize,
            IDraggableReportItemControl draggedReportItemCtrl,
            IReportItemCtrlMoveLogic moveLogic)
        {
            _initiatingReportControl = initiatingReportControl;
            // The drag origin is stored in device-independent units; the drop logic converts it to
            // inches and subtracts it from the item's position.
            _dragOrigin = dragOrigin;
            _draggedReportItemCtrl = draggedReportItemCtrl;
            _originalControlSize = originalControlSize;
            _moveLogic = moveLogic;

            // The region is worked out once from the control's ancestors and then compared by
            // reference to the sender, to tell moves within a region from moves between regions.
            _initiatingRegionControl = InteractionLogicUtils.DetermineParentRegion(draggedReportItemCtrl as FrameworkElement);
        }

        /// <summary>
        /// Drag origin point
        /// </summary>
        public Point DragOrigin
        {
            get { return _dragOrigin; }
        }

        /// <summary>
        /// Gets the dragged report item ctrl.
        /// </summary>
        /// <value>The dragged report item ctrl.</value>
        public IDraggableReportItemControl DraggedReportItemCtrl
        {
            get { return _draggedReportItemCtrl; }
        }

        /// <summary>
        /// Dragged RDL item
        /// </summary>
        public ReportItem DraggedRdlItem
        {
            get
            {
                // Gives null when no control was given, and otherwise reads the control's current
                // RDL item at each call.
                if (_draggedReportItemCtrl == null)
                    return null;
                else
                    return _draggedReportItemCtrl.RdlReportItem;
            }
        }

        /// <summary>
        /// Dragged control size
        /// </summary>
        public Size OriginalControlSize
        {
            get { return _originalControlSize; }
        }

        /// <summary>
        /// Source report region the drag originated on
        /// </summary>
        public ReportRegionBase InitiatingRegion
        {
            get { return _initiatingRegionControl; }
        }

        /// <summary>
        /// Owner report control the drag originated on 
        /// </summary>
        public ReportControl InitiatingReportControl
        {
            get { return _initiatingReportControl; }
        }

        /// <summary>
        /// Move logic that should be used to determine the destination position/size of the control
        /// </summary>
        public IReportItemCtrlMoveLogic ReportItemCtrlMoveLogic
        {
            get { return _moveLogic; }
        }
    }
}
