/*
 * Paints a highlight rectangle over the adorned element, starting at its origin, using its desired
 * width and its desired height capped by an optional maximum. Hit testing is turned off so mouse
 * input passes to whatever lies below, and IsShowing switches drawing off.
 */
using System;

using System.Windows;
using System.Windows.Media;
using TorriRa.BusinessLayer.Report;
using TorriRa.UI.ReportControls;
using TorriRa.UI.ValueConverters;

namespace TorriRa.UI.Adorners
{
    public class ReportItemHighlightAdorner : AdornerBase
    {
        private double? _maxHighlightHeight;
        private bool _isShowing = true;

        public ReportItemHighlightAdorner(FrameworkElement adornedElement, double? maxHighlightHeight)
            : base(adornedElement, false)
        {
            _maxHighlightHeight = maxHighlightHeight;
            IsHitTestVisible = false;
        }

        public override AdornerType AdornerType
        {
            get
            {
                return TorriRa.UI.Adorners.AdornerType.ActiveAdorner;
            }
        }

        public bool IsShowing
        {
            get
            {
                return _isShowing;
            }
            set
            {
                _isShowing = value;
            }
        }

        /// <summary>
        /// The IsShowing setter only stores the flag and does not invalidate rendering, so a change
        /// shows on the next OnRender. Height example: a desired height of 80 with a maximum of 50
        /// draws 50 tall; with no maximum it draws 80 tall.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            if (!_isShowing)
            {
                return;
            }

            drawingContext.DrawRectangle(
                Constants.ReportItemHighlightAdornerBrush,
                Constants.ReportItemHighlightAdornerPen,
                new Rect(
                    0,
                    0,
                    this.AdornedElement.DesiredSize.Width,
                    _maxHighlightHeight.HasValue ? Math.Min(_maxHighlightHeight.Value, this.AdornedElement.DesiredSize.Height) : this.AdornedElement.DesiredSize.Height));
        }
    }
}
