using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using TorriRa.UI.ReportControls;

namespace TorriRa.UI.Adorners
{
    /// <summary>
    /// Its default adorner, 
    /// they are responsible for Layout,
    /// </summary>
    public sealed class SimpleCircleAdorner : AdornerBase
    {
        /// <summary>
        /// These brushes and pens are static and shared by every instance. _borderSidePen is per
        /// instance, so ChangeBorderPen affects only this adorner.
        /// </summary>
        private static readonly GradientBrush CircleFillBrush = Constants.AdornerGradientBrushVertical;
        private static readonly Pen CornerCircleBorder = new Pen(Brushes.Gray, 0.5);
        private static readonly Pen BorderTransparentSidePen = new Pen(Brushes.Transparent, 5);

        private readonly Pen _borderSidePen;
        private readonly double _ellipseRadius;
        private readonly ArrangeModeType _itemPlacement;

        /// <summary>
        /// Instantiates a new instance of Simple Circle Adorner
        /// with adorned element and thickness,
        /// </summary>
        /// <param name="adornedElement">
        /// The adorned element.
        /// </param>
        /// <param name="borderThickness">
        /// The border thickness.
        /// </param>
        /// <param name="cornerCircleRadius">
        /// The corner circle radius.
        /// </param>
        /// <param name="supportDragAndDrop">
        /// The support drag and drop.
        /// </param>
        /// <param name="adornerItemPlacement">
        /// The adorner item placement.
        /// </param>
        internal SimpleCircleAdorner(FrameworkElement adornedElement, double borderThickness,
                                     double cornerCircleRadius, bool supportDragAndDrop,
                                     ArrangeModeType adornerItemPlacement)
            : base(adornedElement, supportDragAndDrop)
        {
            _ellipseRadius = cornerCircleRadius;
            _borderSidePen = new Pen(Constants.AdornerBorderSolidBrush, borderThickness);
            _itemPlacement = adornerItemPlacement;

            // With drag and drop, the SizeAll cursor marks the frame as movable.
            if (supportDragAndDrop)
            {
                // change the predefined cursor for contents alignment service
                Cursor = Cursors.SizeAll;
            }
            else
            {
                // Without drag and drop, the adorner ignores hit testing, so mouse input reaches
                // whatever lies beneath it.
                IsHitTestVisible = false;
            }

            // The tooltip is bound only when the adorned element is a report item control;
            // otherwise the adorner has none.
            IRdlReportItemControl reportItemControl = adornedElement as IRdlReportItemControl;


            if (reportItemControl != null)
            {
                SetBinding(ToolTipProperty, ReportItemHelper.CreateTooltipBinding(reportItemControl.RdlReportItem));
            }
        }

        /// <summary>
        /// Gets the type of Adorner.
        /// </summary>
        public override AdornerType AdornerType
        {
            get { return AdornerType.ActiveAdorner; }
        }

        /// <summary>
        /// Changes the border pen.
        /// </summary>
        /// <param name="dashBorder">
        /// True if dash, else false.
        /// </param>
        public void ChangeBorderPen(bool dashBorder)
        {
            // Only the dash style changes; colour and thickness keep the values set in the
            // constructor.
            if (dashBorder == true)
            {
                _borderSidePen.DashStyle = DashStyles.Dash;
            }
            else
            {
                _borderSidePen.DashStyle = DashStyles.Solid;
            }
        }

        /// <summary>
        /// Draws the layout.
        /// </summary>
        /// <param name="drawingContext">
        /// The drawing context.
        /// </param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            double cornerCircleDistanceFromElement;

            // set vlaues according to item placement
            switch (_itemPlacement)
            {
                // OutsideOfBorder pushes the frame out by one radius on every side, so the corner
                // circles sit just outside the element. For example, radius 4 on a 100×50 element
                // gives the frame (-4,-4,108,58).
                case ArrangeModeType.OutsideOfBorder:
                    cornerCircleDistanceFromElement = _ellipseRadius;
                    break;

                default:
                    // with OnBorder or default values
                    cornerCircleDistanceFromElement = 0;
                    break;
            }

            // The frame uses the element's DesiredSize, so it follows the measured size of the
            // element.
            Rect rect = new Rect(-(cornerCircleDistanceFromElement), -(cornerCircleDistanceFromElement),
                                  cornerCircleDistanceFromElement * 2 + AdornedElement.DesiredSize.Width,
                                  cornerCircleDistanceFromElement * 2 + AdornedElement.DesiredSize.Height);
            
            // draw drag '--' side borders(4)
            drawingContext.DrawLine(_borderSidePen, rect.TopLeft, rect.TopRight);
            // The frame is drawn edge by edge in clockwise order.
            drawingContext.DrawLine(_borderSidePen, rect.TopRight, rect.BottomRight);
            drawingContext.DrawLine(_borderSidePen, rect.BottomRight, rect.BottomLeft);
            drawingContext.DrawLine(_borderSidePen, rect.BottomLeft, rect.TopLeft);

            // draw transparent side borders(4)
            drawingContext.DrawLine(BorderTransparentSidePen, rect.TopLeft, rect.TopRight);
            // Drawn over the visible border, this 5-wide transparent pen widens the band that can
            // be hit along each edge. A Transparent brush is still hit-testable, unlike a null
            // one.
            drawingContext.DrawLine(BorderTransparentSidePen, rect.TopRight, rect.BottomRight);
            drawingContext.DrawLine(BorderTransparentSidePen, rect.BottomRight, rect.BottomLeft);
            drawingContext.DrawLine(BorderTransparentSidePen, rect.BottomLeft, rect.TopLeft);

            // The side handles are squares 1.5 times the corner radius wide. For example, radius 4
            // gives 6×6.
            Size middleCircleSize = new Size(_ellipseRadius * 1.5, _ellipseRadius * 1.5); // 1.5 just bigger a litle bit to make it look good

            // t circle
            Point circlePos = rect.TopLeft;
            // Centres the square on the midpoint of the top edge by moving half the frame width
            // right, then back half a square each way.
            circlePos.Offset(rect.Width / 2 - middleCircleSize.Width / 2, -(middleCircleSize.Height / 2));
            Rect circleRect = new Rect(circlePos, middleCircleSize);
            drawingContext.DrawRectangle(CircleFillBrush, CornerCircleBorder, circleRect);

            // l circle
            circlePos = rect.TopLeft;
            // Same centring, on the midpoint of the left edge.
            circlePos.Offset(-(middleCircleSize.Width / 2), rect.Height / 2 - middleCircleSize.Height / 2);
            circleRect = new Rect(circlePos, middleCircleSize);
            drawingContext.DrawRectangle(CircleFillBrush, CornerCircleBorder, circleRect);

            // b circle
            circlePos = rect.BottomRight;
            // Starts from the bottom-right corner and moves left half the frame width, landing on
            // the bottom edge's midpoint.
            circlePos.Offset(-(rect.Width / 2) - middleCircleSize.Width / 2, -(middleCircleSize.Height / 2));
            circleRect = new Rect(circlePos, middleCircleSize);
            drawingContext.DrawRectangle(CircleFillBrush, CornerCircleBorder, circleRect);

            // r circle
            circlePos = rect.BottomRight;
            // Starts from the bottom-right corner and moves up half the frame height, landing on
            // the right edge's midpoint.
            circlePos.Offset(-(middleCircleSize.Width / 2), -(rect.Height / 2) - middleCircleSize.Height / 2);
            circleRect = new Rect(circlePos, middleCircleSize);
            drawingContext.DrawRectangle(CircleFillBrush, CornerCircleBorder, circleRect);

            // draw corner circles(4 each corner, top right, bottom left, top left, bottom right)
            drawingContext.DrawEllipse(CircleFillBrush, CornerCircleBorder, rect.TopRight, _ellipseRadius, _ellipseRadius);

            // The corner circles are drawn last, so they cover the border lines and side squares
            // where they overlap.
            drawingContext.DrawEllipse(CircleFillBrush, CornerCircleBorder, rect.BottomLeft, _ellipseRadius, _ellipseRadius);

            drawingContext.DrawEllipse(CircleFillBrush, CornerCircleBorder, rect.TopLeft, _ellipseRadius, _ellipseRadius);

            drawingContext.DrawEllipse(CircleFillBrush, CornerCircleBorder, rect.BottomRight, _ellipseRadius, _ellipseRadius);
        }
    }
}
