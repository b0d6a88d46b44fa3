/*
 * Marks a selected line by drawing a small translucent circle with a solid outline at the line
 * control's start point and end point, and shows the report item's tooltip.
 */
#region Using directives
using System.Windows;
using System.Windows.Media;
using TorriRa.RDL;
using TorriRa.UI.ReportControls;
#endregion

namespace TorriRa.UI.Adorners
{
    internal class LineSelectionAdorner : AdornerBase
    {

        public LineSelectionAdorner(LineControl adornedElement) : base(adornedElement)
        {
            SetBinding(FrameworkElement.ToolTipProperty, ReportItemHelper.CreateTooltipBinding(adornedElement.RdlReportItem));
        }

        public override AdornerType AdornerType
        {
            get { return AdornerType.ActiveAdorner; }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            LineControl lineCtrl = this.AdornedElement as LineControl;
            // The fill uses the selection colour at 10% opacity, while the pen uses it at full
            // strength, so the outline stands out over a faint fill.
            SolidColorBrush brush = new SolidColorBrush(Appearance.Styles.SelectionAdornerBorderColor);
            brush.Opacity = 0.10;
            System.Windows.Media.Pen pen = new System.Windows.Media.Pen(new SolidColorBrush(Appearance.Styles.SelectionAdornerBorderColor), 1.5);
            // Serves as the radius on both axes, so each marker is a circle 9 DI across.
            double centerIndicatorSideLength = 4.5;
            drawingContext.DrawEllipse(brush, pen, lineCtrl.StartPoint,
                centerIndicatorSideLength, centerIndicatorSideLength);
            drawingContext.DrawEllipse(brush, pen, lineCtrl.EndPoint,
                centerIndicatorSideLength, centerIndicatorSideLength);
        }




    }
}
