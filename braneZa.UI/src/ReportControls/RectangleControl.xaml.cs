/*
 * Shows an RDL Rectangle as a grouping container. The base class binds the item and its style and
 * hosts its children; this class adds a rectangle context menu, the adorner selector and the
 * minimum sizes. The menu is registered with the owning report control on Loaded and unregistered
 * on Unloaded.
 */
using System.Windows;
using System.Windows.Controls;
using TorriRa.RDL;
using static TorriRa.Sdk.Constants;
using TorriRa.UI.ReportContextMenus;

namespace TorriRa.UI.ReportControls
{
    /// <summary>
    /// Provides a control that allows users to draw rectangles on the report
    /// </summary>
    public class RectangleControl : GroupingContainerBase
    {
        public RectangleControl(Rectangle rect, ReportControl ownerReportControl)
            : base(rect, ownerReportControl)
        {
            ContextMenu = new RectangleCM(this);

            // Loaded and Unloaded only register and release the context menu; this control has no
            // drag preview handlers.
            this.Loaded += this.RectangleControl_Loaded;
            this.Unloaded += this.RectangleControl_Unloaded;

            // Created after the base constructor has run, and the base class's
            // GetSelectionStateAdorner reads it.
            _adornerSelector = new ReportItemCtrlAdornerSelector(this);
        }

        /// <summary>
        /// dependency property access handlers
        /// </summary>
        static RectangleControl()
        {
            // Top and Left changes on a RectangleControl go to the ReportItemHelper handlers typed
            // for RectangleControl.
            ReportItemHelper.UpdateFrameworkPropertyMetadata(ReportItemHelper.TopProperty, typeof(RectangleControl), new FrameworkPropertyMetadata(new PropertyChangedCallback(ReportItemHelper.UpdateTopHandler<RectangleControl>)));
            ReportItemHelper.UpdateFrameworkPropertyMetadata(ReportItemHelper.LeftProperty, typeof(RectangleControl), new FrameworkPropertyMetadata(new PropertyChangedCallback(ReportItemHelper.UpdateLeftHandler<RectangleControl>)));
        }

        public Rectangle RdlRectangle
        {
            // The cast succeeds for instances built by this class's constructor, which only
            // accepts a Rectangle.
            get { return (Rectangle)_rdlReportItem; }
        }

        public override double? MinHeightInDiUnits
        {
            get { return RectangleDefaults.MinHeight; }
        }

        public override double? MinWidthInDiUnits
        {
            get { return RectangleDefaults.MinWidth; }
        }

        private void RectangleControl_Loaded(object sender, RoutedEventArgs e)
        {
            OwnerReportControl.RegisterContextMenuEventHandlers(this.ContextMenu);
        }

        private void RectangleControl_Unloaded(object sender, RoutedEventArgs e)
        {
            OwnerReportControl.UnregisterContextMenuEventHandlers(this.ContextMenu);
        }
    }
}
