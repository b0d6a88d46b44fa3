using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;
using TorriRa.UI.ValueConverters;

namespace TorriRa.UI.Adorners
{
    /// <summary>
    /// Draws the RDL borders of a report item's style around the item: each side with its own
    /// style, colour and width where set, else the default ones. It redraws when the borders
    /// change and lets the mouse through.
    /// </summary>
    public class BorderAdorner : AdornerBase
    {
        private readonly RDL.Style _style;

        public BorderAdorner(FrameworkElement adornedElement, RDL.Style style)
            : base(adornedElement)
        {
            _style = style;
            IsHitTestVisible = false;
            // A change to any side's style, colour or width redraws all four sides.
            _style.BorderStyle.PropertyChanged += HandleBorderChanged;
            _style.BorderColor.PropertyChanged += HandleBorderChanged;
            _style.BorderWidth.PropertyChanged += HandleBorderChanged;
        }

        public override AdornerType AdornerType
        {
            get { return AdornerType.BorderAdorner; }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // Lines are drawn on the element's own edges, from 0 to Width and Height. A pen is
            // centred on its line, so half of each border's width falls outside the element.
            Size size = AdornedElement.RenderSize;
            DrawSide(drawingContext, Dock.Left, new Point(0, 0), new Point(0, size.Height));
            DrawSide(drawingContext, Dock.Top, new Point(0, 0), new Point(size.Width, 0));
            DrawSide(drawingContext, Dock.Right, new Point(size.Width, 0), new Point(size.Width, size.Height));
            DrawSide(drawingContext, Dock.Bottom, new Point(0, size.Height), new Point(size.Width, size.Height));
        }

        private void DrawSide(DrawingContext drawingContext, Dock side, Point from, Point to)
        {
            BorderType? borderType = ReportBorderStyleToLineStyle.ToBorderType(GetSide(_style.BorderStyle, side));
            // A side whose style is unknown or None draws nothing, whatever colour or width it
            // has.
            if (!borderType.HasValue || borderType.Value == BorderType.None)
            {
                return;
            }
            // A missing or unparsable colour falls back to black.
            Brush brush = ColorStringToBrushConverter.ToBrush(GetSide(_style.BorderColor, side)) ?? Brushes.Black;
            object width = LengthUnitConverter.Instance.Convert(GetSide(_style.BorderWidth, side), typeof(double), null, CultureInfo.CurrentCulture);
            // Any conversion result other than a double, such as a failed conversion, gives a pen
            // 1 unit wide.
            Pen pen = new Pen(brush, (width is double) ? (double)width : 1.0);
            // Offset 0 makes each side's dash pattern start at its from point.
            pen.DashStyle = new DashStyle(ReportBorderStyleToLineStyle.ToDashArray(borderType), 0);
            drawingContext.DrawLine(pen, from, to);
        }

        /// <summary>
        /// The side's own expression when it is set, else the default one.
        /// </summary>
        private static Expression<T> GetSide<T>(BaseBorder<T> border, Dock side)
        {
            switch (side)
            {
                case Dock.Left:
                    if (border.HasLeft) return border.Left;
                    break;
                case Dock.Top:
                    if (border.HasTop) return border.Top;
                    break;
                case Dock.Right:
                    if (border.HasRight) return border.Right;
                    break;
                case Dock.Bottom:
                    if (border.HasBottom) return border.Bottom;
                    break;
            }
            return border.Default;
        }

        private void HandleBorderChanged(object sender, PropertyChangedEventArgs e)
        {
            InvalidateVisual();
        }
    }
}
