/*
 * Shows an RDL List as a grouping container on the report canvas and adds drag preview handling to
 * the base container. The preview handlers are attached only while the control is loaded. The
 * enter handler records through an out argument whether the dragged data is a valid field drop,
 * and the over handler reads that flag, so enter has to run before over.
 */
using System.Windows;
using System.Windows.Controls;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;
using static TorriRa.Sdk.Constants;
using TorriRa.UI.ReportContextMenus;


namespace TorriRa.UI.ReportControls
{
    /// <summary>
    /// A ListControl provides a list or bulleted list with reports items inside of that list - instead of text runs.
    /// </summary>
    public class ListControl : GroupingContainerBase
    {
        /// <summary>
        /// The context menu made here is registered in ListControl_Loaded and unregistered in
        /// ListControl_Unloaded.
        /// </summary>
        public ListControl(List list, ReportControl ownerReportControl)
            : base(list, ownerReportControl)
        {
            ContextMenu = new ListCM(this);

            this.Loaded += this.ListControl_Loaded;
            this.Unloaded += this.ListControl_Unloaded;

            _adornerSelector = new ReportItemCtrlAdornerSelector(this);
        }

        static ListControl()
        {
            // Changes to the shared Top and Left properties on a ListControl call the generic
            // ReportItemHelper handlers typed for ListControl.
            ReportItemHelper.UpdateFrameworkPropertyMetadata(ReportItemHelper.TopProperty, typeof(ListControl), new FrameworkPropertyMetadata(new PropertyChangedCallback(ReportItemHelper.UpdateTopHandler<ListControl>)));
            ReportItemHelper.UpdateFrameworkPropertyMetadata(ReportItemHelper.LeftProperty, typeof(ListControl), new FrameworkPropertyMetadata(new PropertyChangedCallback(ReportItemHelper.UpdateLeftHandler<ListControl>)));
        }

        private void ListControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Attaching on Loaded and detaching on Unloaded pairs each subscription with a
            // removal, just as the owner's context menu registration is paired.
            this.PreviewDragEnter += this.HandlePreviewDragEnter;
            this.PreviewDragOver += this.HandlePreviewDragOver;
            OwnerReportControl.RegisterContextMenuEventHandlers(this.ContextMenu);
        }

        private void ListControl_Unloaded(object sender, RoutedEventArgs e)
        {
            this.PreviewDragEnter -= this.HandlePreviewDragEnter;
            this.PreviewDragOver -= this.HandlePreviewDragOver;
            OwnerReportControl.UnregisterContextMenuEventHandlers(this.ContextMenu);
        }

        private void HandlePreviewDragEnter(object dragSender, DragEventArgs dragEvent)
        {
            DragAndDropUtils.Instance.HandlePreviewDragEnterForDataRegions(dragSender, dragEvent, out _ValidFieldDropFlag);
        }

        private void HandlePreviewDragOver(object dragSender, DragEventArgs dragEvent)
        {
            DragAndDropUtils.Instance.HandlePreviewDragOverForDataRegions(dragEvent, _ValidFieldDropFlag);
        }

        /// <summary>
        /// Written only by HandlePreviewDragEnter and read by HandlePreviewDragOver. It starts
        /// false, so a drag-over with no earlier enter on this control passes false.
        /// </summary>
        private bool _ValidFieldDropFlag = false;

        public List RdlList
        {
            get { return (List)_rdlReportItem; }
        }

        public override double? MinHeightInDiUnits
        {
            get { return ListDefaults.MinHeight; }
        }

        public override double? MinWidthInDiUnits
        {
            get { return ListDefaults.MinWidth; }
        }
    }
}
