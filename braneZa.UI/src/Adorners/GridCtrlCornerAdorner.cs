#region Using directives
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;
using TorriRa.UI.ReportControls;
using TorriRa.UI.ReportControls.Primatives;
using TorriRa.UI.Appearance;
#endregion

namespace TorriRa.UI.Adorners
{
    // NOTE: this class is deliberately visible only within this assembly, to allow
    // integrity in the class hierarchy, refer to GridSelectionAdorner for details.
    internal class GridCtrlCornerAdorner : AdornerBase
    {
        private Control _corner;

        public GridCtrlCornerAdorner(GridControl ownerGridCtrl)
            : base(ownerGridCtrl, true)
        {
            _corner = CreateCornerCtrl();

            // Add Visual Children.
            VisualCollection visualChildren = new VisualCollection(this);
            visualChildren.Add(_corner);
            IRdlReportItemControl ownerIRdlItemCtrl = ownerGridCtrl as IRdlReportItemControl;
            if (null != ownerIRdlItemCtrl)
            {
                SetBinding(FrameworkElement.ToolTipProperty, ReportItemHelper.CreateTooltipBinding(ownerIRdlItemCtrl.RdlReportItem));
            }
        }

        public override AdornerType AdornerType
        {
            get { return AdornerType.ActiveAdorner; }
        }

        /// <summary>
        /// Must agree with GetVisualChild: a count of one means index 0 is the corner.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                if (null != _corner)
                    return 1;
                return 0;
            }
        }

        protected GridControl OwnerGridCtrl
        {
            get { return (GridControl)AdornedElement; }
        }

        protected Control CreateCornerCtrl()
        {
            Control corner = new Control();
            corner.Cursor = Cursors.SizeAll;
            corner.Style = GridControlStyles.GridSelectorCornerStyle;
            corner.MouseLeftButtonDown += corner_MouseLeftButtonDown;
            corner.MouseLeftButtonUp += corner_MouseLeftButtonUp;
            corner.PreviewMouseRightButtonDown += corner_PreviewMouseRightButtonDown;
            return corner;
        }

        protected override Visual GetVisualChild(int index)
        {
            switch (index)
            {
                case 0:
                    return _corner;
                default:
                    return null;
            }
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            base.ArrangeOverride(finalSize);
            // The size of the corner to adorn on the top-left of the GridControl.
            _corner.Arrange(new Rect(-_corner.Width, -_corner.Height, _corner.Width, _corner.Height));
            return finalSize;
        }

        private void corner_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // We need to mark the event as handled, so that the GridControl will NOT receive this mouse down message,
            // so that GridControl is not selected when we click on its corner.
            e.Handled = true;

            // We need to make a new (fake) event in order to re-fire (raise)
            // the mouse down event - so that OnMouseLeftButtonDown of DragAndDropAdornerBase and
            // MultipleSelectAdornerBase GO!.
            MouseButtonEventArgs newEventArgs = (null != e.StylusDevice) ?
                new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, e.ChangedButton, e.StylusDevice) :
                new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, e.ChangedButton);
            // Keeping the original routed event lets handlers for the mouse-down event pick up the
            // re-raised copy, now with this adorner as the source.
            newEventArgs.RoutedEvent = e.RoutedEvent;
            newEventArgs.Source = this;
            RaiseEvent(newEventArgs);
        }

        private void corner_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Support left-click = click all node, this would be much more intuitive.
            OwnerGridCtrl.SelectAllChildren();
        }

        /// <summary>
        /// A right click also selects all children, so the context menu applies to the whole grid.
        /// </summary>
        private void corner_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            OwnerGridCtrl.SelectAllChildren();
        }
    }
}
