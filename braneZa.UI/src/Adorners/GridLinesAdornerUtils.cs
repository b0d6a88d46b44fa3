using System.Windows;
using System.Windows.Media;
using TorriRa.UI.ValueConverters;
using System.Windows.Controls;

namespace TorriRa.UI.Adorners
{
    /// <summary>
    /// Grid line helpers that keep thin lines easy to hit with the mouse.
    /// </summary>
    internal static class GridLinesAdornerUtils
    {
        /// <summary>
        /// One shared transparent pen, created on first use and reused for every line.
        /// </summary>
        private static Pen s_hitTestingLinePen;

        /// <summary>
        /// Gets the hit testing line pen.
        /// </summary>
        /// <value>The hit testing line pen.</value>
        private static Pen HitTestingLinePen
        {
            get
            {
                return (s_hitTestingLinePen != null)
                    ? s_hitTestingLinePen
                    : (s_hitTestingLinePen = new Pen(Brushes.Transparent, Constants.GridControlSplitterMinimumHitTestableThicknessInDi));
            }
        }

        /// <summary>
        /// Renders the continuous line.
        /// </summary>
        /// <param name="drawingContext">The drawing context.</param>
        /// <param name="gridLinePen">The grid line pen.</param>
        /// <param name="startPoint">The start point.</param>
        /// <param name="endPoint">The end point.</param>
        public static void RenderContinuousLine(DrawingContext drawingContext, Pen gridLinePen, Point startPoint, Point endPoint)
        {
            // A line thinner than the minimum hit-testable thickness also gets a wide transparent
            // stroke underneath. It is invisible, but WPF hit tests it, so the mouse can still
            // find the line. The visible line is drawn last so it sits on top.
            if (gridLinePen.Thickness < Constants.GridControlSplitterMinimumHitTestableThicknessInDi)
            {
                drawingContext.DrawLine(HitTestingLinePen, startPoint, endPoint);
            }
            drawingContext.DrawLine(gridLinePen, startPoint, endPoint);
        }

        /// <summary>
        /// Renders the continuous horizontal line.
        /// </summary>
        /// <param name="drawingContext">The drawing context.</param>
        /// <param name="gridLinePen">The grid line pen.</param>
        /// <param name="length">The length.</param>
        public static void RenderContinuousHorizontalLine(DrawingContext drawingContext, Pen gridLinePen, double length)
        {
            // Draws from the origin, so callers must position the drawing context first.
            RenderContinuousLine(drawingContext, gridLinePen, new Point(0, 0), new Point(length, 0));
        }

        /// <summary>
        /// Renders the continuous vertical line.
        /// </summary>
        /// <param name="drawingContext">The drawing context.</param>
        /// <param name="gridLinePen">The grid line pen.</param>
        /// <param name="length">The length.</param>
        public static void RenderContinuousVerticalLine(DrawingContext drawingContext, Pen gridLinePen, double length)
        {
            RenderContinuousLine(drawingContext, gridLinePen, new Point(0, 0), new Point(0, length));
        }

        /// <summary>
        /// Renders the whole horizontal line.
        /// </summary>
        /// <param name="renderingCtrl">The rendering ctrl.</param>
        /// <param name="drawingContext">The drawing context.</param>
        /// <param name="gridLinePen">The grid line pen.</param>
        public static void RenderWholeHorizontalLine(Control renderingCtrl, DrawingContext drawingContext, Pen gridLinePen)
        {
            RenderContinuousHorizontalLine(drawingContext, gridLinePen, renderingCtrl.ActualWidth);
        }

        /// <summary>
        /// Renders the whole vertical line.
        /// </summary>
        /// <param name="renderingCtrl">The rendering ctrl.</param>
        /// <param name="drawingContext">The drawing context.</param>
        /// <param name="gridLinePen">The grid line pen.</param>
        public static void RenderWholeVerticalLine(Control renderingCtrl, DrawingContext drawingContext, Pen gridLinePen)
        {
            RenderContinuousVerticalLine(drawingContext, gridLinePen, renderingCtrl.ActualHeight);
        }
    }
}
