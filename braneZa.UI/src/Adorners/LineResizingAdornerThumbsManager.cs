using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using TorriRa.Sdk;

namespace TorriRa.UI.Adorners
{
    /// <summary>
    /// Manages the origin and tail thumbs of a line resizing adorner.
    /// </summary>
    internal class LineResizingAdornerThumbsManager
    {
        /// <summary>
        /// The constructor always assigns this, so the HasValue check in InitThumbs always passes.
        /// </summary>
        private Size? _thumbSize;
        private Thumb _originThumb;
        private Thumb _tailThumb;

        /// <summary>
        /// Creates a new instance of the line thumbs manager.
        /// </summary>
        /// <param name="thumbSize">
        /// The thumb size.
        /// </param>
        public LineResizingAdornerThumbsManager(Size thumbSize)
        {
            _thumbSize = thumbSize;
        }

        /// <summary>
        /// Builds the thumbs and adds them to the visual children of the owner adorner.
        /// </summary>
        /// <param name="resizingAdorner">
        /// The resizing adorner handling the drag events.
        /// </param>
        /// <param name="ownerAdornerVisualChildren">
        /// The visual children of the owner adorner.
        /// </param>
        public void InitThumbs(LineResizingAdorner resizingAdorner, VisualCollection ownerAdornerVisualChildren)
        {
            // Both thumbs get the same size, which ArrangeThumbs relies on when it reuses the
            // origin rectangle for the tail.
            if (_thumbSize.HasValue)
            {
                _originThumb = ResizingAdornerUtils.BuildDefaultResizingThumb(Cursors.Cross, _thumbSize.Value,
                                                                              resizingAdorner.HandleOriginDragStarted,
                                                                              resizingAdorner.HandleOriginDragDelta,
                                                                              resizingAdorner.HandleOriginDragCompleted);
                _tailThumb = ResizingAdornerUtils.BuildDefaultResizingThumb(Cursors.Cross, _thumbSize.Value,
                                                                            resizingAdorner.HandleTailDragStarted,
                                                                            resizingAdorner.HandleTailDragDelta,
                                                                            resizingAdorner.HandleTailDragCompleted);
            }

            // Order matters: the origin thumb becomes the earlier visual child, the tail thumb the
            // later one.
            ownerAdornerVisualChildren.Add(_originThumb);
            ownerAdornerVisualChildren.Add(_tailThumb);
        }

        /// <summary>
        /// Arranges the thumbs at the start and the end of the line.
        /// </summary>
        /// <param name="width">
        /// The width.
        /// </param>
        /// <param name="height">
        /// The height.
        /// </param>
        public void ArrangeThumbs(double width, double height)
        {
            // InitThumbs must run first; until then both thumbs are null.
            double thumbWidth = _originThumb.Width;
            double thumbHeight = _originThumb.Height;
            // Centres a thumb on each end of the line: the origin end sits at (0,0) and the tail
            // end at (width,height). For example, an 8×8 thumb with width 100 and height 40 gives
            // origin (-4,-4,8,8) and tail (96,36,8,8).
            Rect thumbRect = new Rect(-thumbWidth / 2, -thumbHeight / 2, thumbWidth, thumbHeight);
            _originThumb.Arrange(thumbRect);

            // Only the location changes and the size is kept, so the tail must be the same size as
            // the origin.
            thumbRect.X = width - thumbWidth / 2;
            thumbRect.Y = height - thumbHeight / 2;
            _tailThumb.Arrange(thumbRect);
        }

        /// <summary>
        /// Gets the current position of the origin thumb.
        /// </summary>
        /// <param name="currentSize">
        /// The size and pos.
        /// </param>
        /// <returns>
        /// The current position of the origin thumb.
        /// </returns>
        public Point GetCurrentPositionOfOriginThumb(SizeAndPosition<double> currentSize)
        {
            return new Point(currentSize.Left, currentSize.Top);
        }

        /// <summary>
        /// Gets the current position of the tail thumb.
        /// </summary>
        /// <param name="currentSize">
        /// The size and pos.
        /// </param>
        /// <returns>
        /// The current position of the tail thumb.
        /// </returns>
        public Point GetCurrentPositionOfTailThumb(SizeAndPosition<double> currentSize)
        {
            // The line runs from (Left,Top) to (Left+Width,Top+Height). For example, Left 10, Top
            // 20, Width 100, Height 50 puts the tail at (110,70).
            return new Point(currentSize.Left + currentSize.Width,
                  currentSize.Top + currentSize.Height);
        }
    }
}
