using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;

using TorriRa.UI.ReportControls;

namespace TorriRa.UI.Adorners {
    public class SimpleRectangleAdorner : AdornerBase {

        /// <summary>
        /// Draws the selection frame with handle dots around a report item. The frame, tooltip and
        /// hit-testing are set once here, from the arguments given at construction.
        /// </summary>
        public SimpleRectangleAdorner(FrameworkElement adornedElement, double borderLineThickness,
            double cornerCircleRadius, bool supportDragAndDrop)
            : base(adornedElement, supportDragAndDrop) {

            // The pens and sizes are fixed at construction, so every OnRender call draws with the
            // same values.
            _outerBorderPen = new Pen(Constants.AdornerBorderSolidLightBrush, Constants.SimpleRectangleAdornerOuterBorderThickness);
            _innerBorderPen = new Pen(Brushes.LightGray, 1.5);
            _dotPen = new Pen(Constants.AdornerBorderSolidBrush, 1.5);
            _cornerCircleRadius = cornerCircleRadius;
            _borderLineThickness = borderLineThickness;
            if (supportDragAndDrop) {
                // If an adorner supports drag and drop, then it is interractable and the 
                // mouse cursor is now the move cursor
                Cursor = Cursors.SizeAll;
            } else {
                // If it doesn't support drag and drop then keep the default mouse cursor as the 
                // arror indicating it is not a UI component that can be interacted with.
                // Also, should set IsHitTestVisible = false to make sure the UI container behind
                // the adorner receives the mouse events.
                IsHitTestVisible = false;
            }

            // Set the adorner tooltip.
            IRdlReportItemControl irdlReportItemControl = adornedElement as IRdlReportItemControl;
            // Only report item controls get a tooltip; any other adorned element gets no tooltip
            // binding.
            if (irdlReportItemControl != null) {
                SetBinding(FrameworkElement.ToolTipProperty, ReportItemHelper.CreateTooltipBinding(irdlReportItemControl.RdlReportItem));
            }
        }

        /// <summary>
        /// This adorner always reports itself as the active adorner.
        /// </summary>
        public override AdornerType AdornerType {
            get {
                return AdornerType.ActiveAdorner;
            }
        }

        /// <summary>
        /// Lays out three rectangles around the element's desired size. The outer frame grows by
        /// _borderLineThickness on each side. The white inner box grows by the inner pen's 1.5. The
        /// dots sit on a rectangle a further _borderLineThickness / 4 out. For example, with a
        /// thickness of 4 on an element 100 wide, the outer frame is 108 wide, the inner box 103,
        /// and the dot rectangle 105.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext) {
            // r: the distance between the 2 dots that form the inner, dotted rectangle.
            double r = 4;
            // i: the radius of each dot.
            double i = 0.5;

            // DesiredSize is used rather than the rendered size, so the frame follows what the
            // element asked for in its last measure pass.
            Rect rectDesired = new Rect(0, 0, AdornedElement.DesiredSize.Width, AdornedElement.DesiredSize.Height);

            Rect rectOuterBorder = rectDesired;
            rectOuterBorder.Inflate(new Size(_borderLineThickness, _borderLineThickness));

            Rect rectInnerBorder = rectDesired;
            rectInnerBorder.Inflate(new Size(_innerBorderPen.Thickness, _innerBorderPen.Thickness));

            Rect rect = rectInnerBorder;
            rect.Inflate(new Size(_borderLineThickness / 4, _borderLineThickness / 4));

            // The order matters: the gradient frame is drawn first, and the white inner box covers
            // its middle. The dots are drawn last so they stay on top of both.
            drawingContext.DrawRoundedRectangle(Constants.AdornerGradientBrushHorizontal, _outerBorderPen, rectOuterBorder, _cornerCircleRadius, _cornerCircleRadius);
            drawingContext.DrawRectangle(Brushes.White, _innerBorderPen, rectInnerBorder);

            // Each corner gets three dots: the corner itself, one r along the horizontal edge and
            // one r along the vertical edge, each offset inward. Each edge midpoint also gets
            // three dots, at the midpoint and r to either side.
            Point t = rect.TopLeft;
            drawingContext.DrawEllipse(Brushes.DarkSlateBlue, _dotPen, t, i, i);

            // Top left dot.
            t.Offset(r, 0);
            drawingContext.DrawEllipse(Brushes.DarkSlateBlue, _dotPen, t, i, i);

            // Top left dot.
            t = rect.TopLeft;
            t.Offset(0, r);
            drawingContext.DrawEllipse(Brushes.DarkSlateBlue, _dotPen, t, i, i);

            // Top right dot.
            t = rect.TopRight;
            drawingContext.DrawEllipse(Brushes.DarkSlateBlue, _dotPen, t, i, i);

            // Top right dot.
            t.Offset(-r, 0);
            drawingContext.DrawEllipse(Brushes.DarkSlateBlue, _dotPen, t, i, i);

            // Top right dot.
            t = rect.TopRight;
            t.Offset(0, r);
            drawingContext.DrawEllipse(Brushes.DarkSlateBlue, _dotPen, t, i, i);

            // Bottom left dot.
            t = rect.BottomLeft;
            drawingContext.DrawEllipse(Brushes.DarkSlateBlue, _dotPen, t, i, i);

            // Bottom left dot.
            t.Offset(0, -r);
            drawingContext.DrawEllipse(Brushes.DarkSlateBlue, _dotPen, t, i, i);

            // Bottom left dot.
            t = rect.BottomLeft;
            t.Offset(r, 0);
            drawingContext.DrawEllipse(Brushes.DarkSlateBlue, _dotPen, t, i, i);

            // Bottom right dot.
            t = rect.BottomRight;
            drawingContext.DrawEllipse(Brushes.DarkSlateBlue, _dotPen, t, i, i);

            // Bottom right dot.
            t.Offset(-r, 0);
            drawingContext.DrawEllipse(Brushes.DarkSlateBlue, _dotPen, t, i, i);

            // Bottom right dot.
            t = rect.BottomRight;
            t.Offset(0, -r);
            drawingContext.DrawEllipse(Brushes.DarkSlateBlue, _dotPen, t, i, i);

            // Middle top dot.
            t = new Point(rect.Left + rect.Width / 2, rect.Top);
            // The point is moved -r and then +2r, so the three dots end up at midpoint - r,
            // midpoint and midpoint + r.
            drawingContext.DrawEllipse(Brushes.DarkSlateBlue, _dotPen, t, i, i);

            // Middle top left dot.
            t.Offset(-r, 0);
            drawingContext.DrawEllipse(Brushes.DarkSlateBlue, _dotPen, t, i, i);

            // Middle top right dot.
            t.Offset(r * 2, 0);
            drawingContext.DrawEllipse(Brushes.DarkSlateBlue, _dotPen, t, i, i);

            // Middle bottom dot.
            t = new Point(rect.Left + rect.Width / 2, rect.Bottom);
            drawingContext.DrawEllipse(Brushes.DarkSlateBlue, _dotPen, t, i, i);

            // Middle bottom left dot.
            t.Offset(-r, 0);
            drawingContext.DrawEllipse(Brushes.DarkSlateBlue, _dotPen, t, i, i);

            // Middle bottom right dot.
            t.Offset(r * 2, 0);
            drawingContext.DrawEllipse(Brushes.DarkSlateBlue, _dotPen, t, i, i);

            // Middle left dot.
            t = new Point(rect.Left, rect.Top + rect.Height / 2);
            drawingContext.DrawEllipse(Brushes.DarkSlateBlue, _dotPen, t, i, i);

            // Middle left top dot.
            t.Offset(0, -r);
            drawingContext.DrawEllipse(Brushes.DarkSlateBlue, _dotPen, t, i, i);

            // Middle left bottom dot.
            t.Offset(0, r * 2);
            drawingContext.DrawEllipse(Brushes.DarkSlateBlue, _dotPen, t, i, i);

            // Middle right dot.
            t = new Point(rect.Right, rect.Top + rect.Height / 2);
            drawingContext.DrawEllipse(Brushes.DarkSlateBlue, _dotPen, t, i, i);

            // Middle right top dot.
            t.Offset(0, -r);
            drawingContext.DrawEllipse(Brushes.DarkSlateBlue, _dotPen, t, i, i);

            // Middle right bottom dot.
            t.Offset(0, r * 2);
            drawingContext.DrawEllipse(Brushes.DarkSlateBlue, _dotPen, t, i, i);
        }

        private readonly Pen _outerBorderPen;
        private readonly Pen _innerBorderPen;
        private readonly Pen _dotPen;
        private readonly double _cornerCircleRadius;
        private readonly double _borderLineThickness;
    }
}
