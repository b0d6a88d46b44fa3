using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Diagnostics.CodeAnalysis;
using TorriRa.Sdk;

namespace TorriRa.UI.Adorners
{
    /// <summary>
    /// REsizingAdornerUtils för clas appropiate
    /// only worth for rectangular adorners not for lines;
    /// </summary>
    internal static class ResizingAdornerUtils
    {
        /// <summary>
        /// Gets the current position of default thumb top.
        /// </summary>
        /// <param name="sizeAndPos">
        /// The size and pos.
        /// </param>
        /// <returns>
        /// The current position of default thumb top.
        /// </returns>
        public static Point GetCurrentPositionOfDefaultTopThumb(SizeAndPosition<double> sizeAndPos)
        {
            // The eight handle positions below use the item's own bounds: corners, plus midpoints
            // of the sides. For example, with Left 10, Top 20, Width 100 and Height 50, this gives
            // top (60,20).
            return new Point(sizeAndPos.Left + sizeAndPos.Width / 2, sizeAndPos.Top);
        }

        /// <summary>
        /// Gets the current position of default thumb bottom.
        /// </summary>
        /// <param name="sizeAndPos">
        /// The size and pos.
        /// </param>
        /// <returns>
        /// The current position of default thumb bottom.
        /// </returns>
        public static Point GetCurrentPositionOfDefaultBottomThumb(SizeAndPosition<double> sizeAndPos)
        {
            // Same example: bottom (60,70).
            return new Point(sizeAndPos.Left + sizeAndPos.Width / 2,
                  sizeAndPos.Top + sizeAndPos.Height);
        }

        /// <summary>
        /// Gets the current position of default thumb left.
        /// </summary>
        /// <param name="sizeAndPos">
        /// The size and pos.
        /// </param>
        /// <returns>
        /// The current position of default thumb left.
        /// </returns>
        public static Point GetCurrentPositionOfDefaultLeftThumb(SizeAndPosition<double> sizeAndPos)
        {
            // Same example: left (10,45).
            return new Point(sizeAndPos.Left,
                  sizeAndPos.Top + sizeAndPos.Height / 2);
        }

        /// <summary>
        /// Gets the current position of default thumb right.
        /// </summary>
        /// <param name="sizeAndPos">
        /// The size and pos.
        /// </param>
        /// <returns>
        /// The current position of default thumb right.
        /// </returns>
        public static Point GetCurrentPositionOfDefaultRightThumb(SizeAndPosition<double> sizeAndPos)
        {
            // Same example: right (110,45).
            return new Point(sizeAndPos.Left + sizeAndPos.Width,
                  sizeAndPos.Top + sizeAndPos.Height / 2);
        }

        /// <summary>
        /// Gets the current position of default thumb bottom right.
        /// </summary>
        /// <param name="sizeAndPos">
        /// The size and pos.
        /// </param>
        /// <returns>
        /// The current position of default thumb bottom right.
        /// </returns>
        public static Point GetCurrentPositionOfDefaultBottomRightThumb(SizeAndPosition<double> sizeAndPos)
        {
            // Same example: bottom right (110,70), which is also where a line's tail thumb sits.
            return new Point(sizeAndPos.Left + sizeAndPos.Width,
                  sizeAndPos.Top + sizeAndPos.Height);
        }

        /// <summary>
        /// Gets the current position of default thumb bottom left.
        /// </summary>
        /// <param name="sizeAndPos">
        /// The size and pos.
        /// </param>
        /// <returns>
        /// The current position of default thumb bottom left.
        /// </returns>
        public static Point GetCurrentPositionOfDefaultBottomLeftThumb(SizeAndPosition<double> sizeAndPos)
        {
            // Same example: bottom left (10,70).
            return new Point(sizeAndPos.Left,
                  sizeAndPos.Top + sizeAndPos.Height);
        }

        /// <summary>
        /// Gets the current position of default thumb top right.
        /// </summary>
        /// <param name="sizeAndPos">
        /// The size and pos.
        /// </param>
        /// <returns>
        /// The current position of default thumb top right.
        /// </returns>
        public static Point GetCurrentPositionOfDefaultTopRightThumb(SizeAndPosition<double> sizeAndPos)
        {
            // Same example: top right (110,20).
            return new Point(sizeAndPos.Left + sizeAndPos.Width,
                  sizeAndPos.Top);
        }

        /// <summary>
        /// Gets the current position of default thumb top left.
        /// </summary>
        /// <param name="sizeAndPos">
        /// The size and pos.
        /// </param>
        /// <returns>
        /// The current position of default thumb top left.
        /// </returns>
        public static Point GetCurrentPositionOfDefaultTopLeftThumb(SizeAndPosition<double> sizeAndPos)
        {
            // Same example: top left (10,20), which is also where a line's origin thumb sits.
            return new Point(sizeAndPos.Left,
                  sizeAndPos.Top);
        }

        /// <summary>
        /// Builds the default resizing thumb.
        /// </summary>
        /// <param name="customizedCursor">
        /// The customized cursor.
        /// </param>
        /// <param name="thumbSize">
        /// The thumb size.
        /// </param>
        /// <param name="dragStartHandler">
        /// The drag start handler.
        /// </param>
        /// <param name="dragDeltaHandler">
        /// The drag delta handler.
        /// </param>
        /// <param name="dragCompletedHandler">
        /// The drag completed handler.
        /// </param>
        /// <returns>
        /// The default resizing thumb.
        /// </returns>
        public static Thumb BuildDefaultResizingThumb(Cursor customizedCursor,Size thumbSize,
                                                DragStartedEventHandler dragStartHandler,
                                                DragDeltaEventHandler dragDeltaHandler,
                                                DragCompletedEventHandler dragCompletedHandler)
        {
            // Appearance comes from the shared Constants brush and opacity, so every default thumb
            // looks the same. Only the cursor, size and handlers vary per caller.
            return BuildDefaultResizingThumb(customizedCursor, thumbSize,
                                             Constants.ResizingAdornerDefaultThumbBrush,
                                             Constants.ResizingAdornerDefaultThumbOpacity,
                                             dragStartHandler,
                                             dragDeltaHandler,
                                             dragCompletedHandler);
        }

        /// <summary>
        /// Builds the default resizing thumb.
        /// </summary>
        /// <param name="customizedCursor">
        /// The customized cursor.
        /// </param>
        /// <param name="thumbSize">
        /// The thumb size.
        /// </param>
        /// <param name="thumbBackgroundBrush">
        /// The thumb background brush.
        /// </param>
        /// <param name="thumbOpacity">
        /// The thumb opacity.
        /// </param>
        /// <param name="dragStartHandler">
        /// The drag start handler.
        /// </param>
        /// <param name="dragDeltaHandler">
        /// The drag delta handler.
        /// </param>
        /// <param name="dragCompletedHandler">
        /// The drag completed handler.
        /// </param>
        /// <returns>
        /// The default resizing thumb.
        /// </returns>
        public static Thumb BuildDefaultResizingThumb(Cursor customizedCursor,Size thumbSize,
                                               Brush thumbBackgroundBrush,double thumbOpacity,
                                               DragStartedEventHandler dragStartHandler,
                                               DragDeltaEventHandler dragDeltaHandler,
                                               DragCompletedEventHandler dragCompletedHandler)
        {
            // Width, Height, Opacity and Background are set as local values, so any style later
            // applied to this thumb cannot override them.
            Thumb tmpThumb = new Thumb();
            tmpThumb.Cursor = customizedCursor;
            tmpThumb.Height = thumbSize.Height;
            tmpThumb.Width = thumbSize.Width;
            tmpThumb.Opacity = thumbOpacity;
            tmpThumb.Background = thumbBackgroundBrush;
            // The thumb keeps references to these handlers. Whatever object owns them stays
            // reachable as long as the thumb does.
            tmpThumb.DragStarted += dragStartHandler;
            tmpThumb.DragDelta += dragDeltaHandler;
            tmpThumb.DragCompleted += dragCompletedHandler;

            return tmpThumb;
        }

        /// <summary>
        /// Builds the resizing thumb.
        /// </summary>
        /// <param name="customizedCursor">
        /// The customized cursor.
        /// </param>
        /// <param name="thumbStyle">
        /// The thumb style.
        /// </param>
        /// <param name="dragStartHandler">
        /// The drag start handler.
        /// </param>
        /// <param name="dragDeltaHandler">
        /// The drag delta handler.
        /// </param>
        /// <param name="dragCompletedHandler">
        /// The drag completed handler.
        /// </param>
        /// <returns>
        /// The resizing thumb.
        /// </returns>
        public static Thumb BuildResizingThumb(Cursor customizedCursor,
                                        Style thumbStyle,
                                        DragStartedEventHandler dragStartHandler,
                                        DragDeltaEventHandler dragDeltaHandler,
                                        DragCompletedEventHandler dragCompletedHandler)
        {
            // Unlike the default builder, size and look come entirely from the style.
            Thumb tmpThumb = new Thumb();
            // Cursor is a local value, so it wins over any Cursor setter in the style.
            tmpThumb.Cursor = customizedCursor;
            tmpThumb.Style = thumbStyle;
            tmpThumb.DragStarted += dragStartHandler;
            tmpThumb.DragDelta += dragDeltaHandler;
            tmpThumb.DragCompleted += dragCompletedHandler;

            return tmpThumb;
        }


    } // End class
} // End namespace
