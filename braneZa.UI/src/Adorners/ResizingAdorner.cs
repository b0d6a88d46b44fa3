/*
 * Resizes a rectangular report item through thumbs placed on its border, drawing a solid outline
 * of the size in progress. The thumb manager creates the thumbs and routes their drag events back
 * to the handlers here. There is one handler per edge and corner, for started, delta and
 * completed. Each handler sends the shared drag handling in the base class a calculation chosen
 * from the resize logic, which keeps ResizeLogicResult up to date. While IsResizingState is set,
 * the transform, rendering and thumb layout follow that result, so the preview moves and grows
 * before the change is committed.
 */
namespace TorriRa.UI.Adorners
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;
    using TorriRa.Sdk;
    using TorriRa.UI.InteractionLogic;
    using TorriRa.UI.ReportControls;

    /// <summary>
    /// It implements the thumbs event handler interface so that a thumb manager can call back into
    /// the eight-direction handlers below.
    /// </summary>
    public class ResizingAdorner : ResizingAdornerBase, IResizingAdornerThumbsEventHandler
    {
        /// <summary>
        /// This can be supplied from outside; the shorter constructors use the default manager,
        /// which arranges the thumbs on the border.
        /// </summary>
        IResizingAdornerThumbsManager _thumbManager;
        /// <summary>
        /// Each handler picks one Calculate method from this object and passes it to the base drag
        /// handling.
        /// </summary>
        IReportItemCtrlResizeLogic _resizeLogic;
        /// <summary>
        /// It is solid, unlike the dashed pen of the line adorner, and is shared across instances.
        /// </summary>
        private static Pen _resizingBorderPen = new Pen(new SolidColorBrush(Colors.Black), 1.0);

        #region Constructors

        /// <summary>
        /// Uses the default thumb manager in OnBorder mode with the default thumb size, then gets
        /// the resize logic from the factory.
        /// </summary>
        public ResizingAdorner(FrameworkElement adornedElement)
            : this(adornedElement, new DefaultResizingAdornerThumbsManager(ArrangeModeType.OnBorder, UI.Constants.ResizingAdornerDefaultThumbSize)) { }

        /// <summary>
        /// The resize logic comes from the shared factory for the given element, so only the thumb
        /// manager has to be provided.
        /// </summary>
        public ResizingAdorner(FrameworkElement adornedElement, IResizingAdornerThumbsManager thumbManager)
            : this(adornedElement, InteractionLogicFactory.Instance.CreateResizeLogic(adornedElement), thumbManager) { }

        public ResizingAdorner(FrameworkElement adornedElement, IReportItemCtrlResizeLogic resizeLogic, IResizingAdornerThumbsManager thumbManager)
            : base(adornedElement, resizeLogic)
        {
            // These fields must be assigned before InitThumbs, because the manager receives this
            // adorner as its handler and the handlers read both fields.
            this._resizeLogic = resizeLogic;
            this._thumbManager = thumbManager;
            // The thumbs are added to this adorner's visual children, and this instance is passed
            // a second time as the target of their drag events.
            this._thumbManager.InitThumbs(this, this.VisualChildren, this);
        }

        #endregion

        #region Override

        /// <summary>
        /// Outside a resize the base transform is returned unchanged. During a resize the preview
        /// moves by the result's position minus the stored top-left. For example, a stored top-left
        /// of (100, 50) and a result at (80, 50) after dragging the left edge give a translation of
        /// (-20, 0).
        /// </summary>
        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            if (this.IsResizingState == false)
            {
                return base.GetDesiredTransform(transform);
            }
            else
            {
                GeneralTransformGroup transformGroup = new GeneralTransformGroup();
                transformGroup.Children.Add(base.GetDesiredTransform(transform));
                transformGroup.Children.Add(new TranslateTransform(this.ResizeLogicResult.XInDi - RdlTopLeftInDI.X, this.ResizeLogicResult.YInDi - RdlTopLeftInDI.Y));

                return transformGroup;
            }
        }

        /// <summary>
        /// The outline is drawn in the adorner's local space starting at (0, 0), because
        /// GetDesiredTransform has already moved the adorner to the result's top-left.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            if (this.IsResizingState)
            {
                // WPF's Rect throws on a negative width or height, so a result dragged past the
                // opposite edge is clamped to 0. In that case the outline collapses to a line or a
                // point.
                Rect rectangle = new Rect(0, 0,
                    this.ResizeLogicResult.WidthInDi >= 0 ? this.ResizeLogicResult.WidthInDi : 0.0,
                    this.ResizeLogicResult.HeightInDi >= 0 ? this.ResizeLogicResult.HeightInDi : 0.0);

                // The four edges are drawn clockwise from the top-left, with one call for each
                // side of the clamped rectangle.
                drawingContext.DrawLine(_resizingBorderPen, rectangle.TopLeft, rectangle.TopRight);
                drawingContext.DrawLine(_resizingBorderPen, rectangle.TopRight, rectangle.BottomRight);
                drawingContext.DrawLine(_resizingBorderPen, rectangle.BottomRight, rectangle.BottomLeft);
                drawingContext.DrawLine(_resizingBorderPen, rectangle.BottomLeft, rectangle.TopLeft);
            }
        }

        /// <summary>
        /// The sizes for the thumbs come from the base class's width and height, including the
        /// current resizing delta, so the thumbs follow the outline during a drag.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            base.ArrangeOverride(finalSize);

            _thumbManager.ArrangeThumbs(this.GetGridWidthWithCurrentResizingDelta(), this.GetGridHeightWithCurrentResizingDelta());

            return finalSize;
        }

        #endregion

        #region Thumb Event Handlers

        #region DragStarted

        /// <summary>
        /// Every DragStarted handler works the same way. The base call starts the drag with the
        /// edge's calculation, then the thumb's position, worked out from the fresh result, is
        /// stored as the reference that later deltas are measured from.
        /// </summary>
        public void HandleTopDragStarted(object sender, DragStartedEventArgs e)
        {
            this.HandleDragStartedCore(sender, e, _resizeLogic.CalculateResizeTop);
            // SizeAndPosition takes Y, X, height, width in that order; every handler in this class
            // builds it from ResizeLogicResult in the same way.
            this.PreviousMouseDeltaReference = _thumbManager.GetCurrentPositionOfTopThumb(
                new SizeAndPosition<double>(this.ResizeLogicResult.YInDi, this.ResizeLogicResult.XInDi, this.ResizeLogicResult.HeightInDi, this.ResizeLogicResult.WidthInDi));
        }

        /// <summary>
        /// Moving only the bottom edge changes the height and leaves the top-left fixed.
        /// </summary>
        public void HandleBottomDragStarted(object sender, DragStartedEventArgs e)
        {
            this.HandleDragStartedCore(sender, e, _resizeLogic.CalculateResizeBottom);
            this.PreviousMouseDeltaReference = _thumbManager.GetCurrentPositionOfBottomThumb(
                new SizeAndPosition<double>(this.ResizeLogicResult.YInDi, this.ResizeLogicResult.XInDi, this.ResizeLogicResult.HeightInDi, this.ResizeLogicResult.WidthInDi));
        }

        /// <summary>
        /// The left thumb changes the X position together with the width, which is why
        /// GetDesiredTransform translates the preview.
        /// </summary>
        public void HandleLeftDragStarted(object sender, DragStartedEventArgs e)
        {
            this.HandleDragStartedCore(sender, e, _resizeLogic.CalculateResizeLeft);
            this.PreviousMouseDeltaReference = _thumbManager.GetCurrentPositionOfLeftThumb(
                new SizeAndPosition<double>(this.ResizeLogicResult.YInDi, this.ResizeLogicResult.XInDi, this.ResizeLogicResult.HeightInDi, this.ResizeLogicResult.WidthInDi));
        }

        public void HandleRightDragStarted(object sender, DragStartedEventArgs e)
        {
            this.HandleDragStartedCore(sender, e, _resizeLogic.CalculateResizeRight);
            this.PreviousMouseDeltaReference = _thumbManager.GetCurrentPositionOfRightThumb(
                new SizeAndPosition<double>(this.ResizeLogicResult.YInDi, this.ResizeLogicResult.XInDi, this.ResizeLogicResult.HeightInDi, this.ResizeLogicResult.WidthInDi));
        }

        /// <summary>
        /// Corner thumbs use their own combined calculation rather than running two edge
        /// calculations.
        /// </summary>
        public void HandleBottomRightDragStarted(object sender, DragStartedEventArgs e)
        {
            this.HandleDragStartedCore(sender, e, _resizeLogic.CalculateResizeBottomRight);
            this.PreviousMouseDeltaReference = _thumbManager.GetCurrentPositionOfBottomRightThumb(
                new SizeAndPosition<double>(this.ResizeLogicResult.YInDi, this.ResizeLogicResult.XInDi, this.ResizeLogicResult.HeightInDi, this.ResizeLogicResult.WidthInDi));
        }

        public void HandleBottomLeftDragStarted(object sender, DragStartedEventArgs e)
        {
            this.HandleDragStartedCore(sender, e, _resizeLogic.CalculateResizeBottomLeft);
            this.PreviousMouseDeltaReference = _thumbManager.GetCurrentPositionOfBottomLeftThumb(
                new SizeAndPosition<double>(this.ResizeLogicResult.YInDi, this.ResizeLogicResult.XInDi, this.ResizeLogicResult.HeightInDi, this.ResizeLogicResult.WidthInDi));
        }

        public void HandleTopRightDragStarted(object sender, DragStartedEventArgs e)
        {
            this.HandleDragStartedCore(sender, e, _resizeLogic.CalculateResizeTopRight);
            this.PreviousMouseDeltaReference = _thumbManager.GetCurrentPositionOfTopRightThumb(
                new SizeAndPosition<double>(this.ResizeLogicResult.YInDi, this.ResizeLogicResult.XInDi, this.ResizeLogicResult.HeightInDi, this.ResizeLogicResult.WidthInDi));
        }

        /// <summary>
        /// The top-left corner is the only thumb here whose drag changes both X and Y.
        /// </summary>
        public void HandleTopLeftDragStarted(object sender, DragStartedEventArgs e)
        {
            this.HandleDragStartedCore(sender, e, _resizeLogic.CalculateResizeTopLeft);
            this.PreviousMouseDeltaReference = _thumbManager.GetCurrentPositionOfTopLeftThumb(
                new SizeAndPosition<double>(this.ResizeLogicResult.YInDi, this.ResizeLogicResult.XInDi, this.ResizeLogicResult.HeightInDi, this.ResizeLogicResult.WidthInDi));
        }

        #endregion

        #region DragDelta

        /// <summary>
        /// Every DragDelta handler first works out its thumb's position from the result as it stood
        /// before this delta, then passes that position and the edge's calculation to the base drag
        /// handling.
        /// </summary>
        public void HandleTopDragDelta(object sender, DragDeltaEventArgs args)
        {
            // The base drag handling may replace ResizeLogicResult, so the position has to be read
            // here, before that call.
            Point toPointInScreenPosition = _thumbManager.GetCurrentPositionOfTopThumb(
                new SizeAndPosition<double>(this.ResizeLogicResult.YInDi, this.ResizeLogicResult.XInDi, this.ResizeLogicResult.HeightInDi, this.ResizeLogicResult.WidthInDi));

            this.HandleDragDeltaCore(sender, args, _resizeLogic.CalculateResizeTop, toPointInScreenPosition.X, toPointInScreenPosition.Y);
        }

        public void HandleBottomDragDelta(object sender, DragDeltaEventArgs args)
        {
            Point toPointInScreenPosition = _thumbManager.GetCurrentPositionOfBottomThumb(
                new SizeAndPosition<double>(this.ResizeLogicResult.YInDi, this.ResizeLogicResult.XInDi, this.ResizeLogicResult.HeightInDi, this.ResizeLogicResult.WidthInDi));

            this.HandleDragDeltaCore(sender, args, _resizeLogic.CalculateResizeBottom, toPointInScreenPosition.X, toPointInScreenPosition.Y);
        }

        public void HandleLeftDragDelta(object sender, DragDeltaEventArgs args)
        {
            Point toPointInScreenPosition = _thumbManager.GetCurrentPositionOfLeftThumb(
                new SizeAndPosition<double>(this.ResizeLogicResult.YInDi, this.ResizeLogicResult.XInDi, this.ResizeLogicResult.HeightInDi, this.ResizeLogicResult.WidthInDi));

            this.HandleDragDeltaCore(sender, args, _resizeLogic.CalculateResizeLeft, toPointInScreenPosition.X, toPointInScreenPosition.Y);
        }

        public void HandleRightDragDelta(object sender, DragDeltaEventArgs args)
        {
            Point toPointInScreenPosition = _thumbManager.GetCurrentPositionOfRightThumb(
                new SizeAndPosition<double>(this.ResizeLogicResult.YInDi, this.ResizeLogicResult.XInDi, this.ResizeLogicResult.HeightInDi, this.ResizeLogicResult.WidthInDi));

            this.HandleDragDeltaCore(sender, args, _resizeLogic.CalculateResizeRight, toPointInScreenPosition.X, toPointInScreenPosition.Y);
        }

        /// <summary>
        /// The bottom-right thumb's position depends on the width and the height at the same time.
        /// </summary>
        public void HandleBottomRightDragDelta(object sender, DragDeltaEventArgs args)
        {
            Point toPointInScreenPosition = _thumbManager.GetCurrentPositionOfBottomRightThumb(
                new SizeAndPosition<double>(this.ResizeLogicResult.YInDi, this.ResizeLogicResult.XInDi, this.ResizeLogicResult.HeightInDi, this.ResizeLogicResult.WidthInDi));

            this.HandleDragDeltaCore(sender, args, _resizeLogic.CalculateResizeBottomRight, toPointInScreenPosition.X, toPointInScreenPosition.Y);
        }

        public void HandleBottomLeftDragDelta(object sender, DragDeltaEventArgs args)
        {
            Point toPointInScreenPosition = _thumbManager.GetCurrentPositionOfBottomLeftThumb(
                new SizeAndPosition<double>(this.ResizeLogicResult.YInDi, this.ResizeLogicResult.XInDi, this.ResizeLogicResult.HeightInDi, this.ResizeLogicResult.WidthInDi));

            this.HandleDragDeltaCore(sender, args, _resizeLogic.CalculateResizeBottomLeft, toPointInScreenPosition.X, toPointInScreenPosition.Y);
        }

        public void HandleTopRightDragDelta(object sender, DragDeltaEventArgs args)
        {
            Point toPointInScreenPosition = _thumbManager.GetCurrentPositionOfTopRightThumb(
                new SizeAndPosition<double>(this.ResizeLogicResult.YInDi, this.ResizeLogicResult.XInDi, this.ResizeLogicResult.HeightInDi, this.ResizeLogicResult.WidthInDi));

            this.HandleDragDeltaCore(sender, args, _resizeLogic.CalculateResizeTopRight, toPointInScreenPosition.X, toPointInScreenPosition.Y);
        }

        public void HandleTopLeftDragDelta(object sender, DragDeltaEventArgs args)
        {
            Point toPointInScreenPosition = _thumbManager.GetCurrentPositionOfTopLeftThumb(
                new SizeAndPosition<double>(this.ResizeLogicResult.YInDi, this.ResizeLogicResult.XInDi, this.ResizeLogicResult.HeightInDi, this.ResizeLogicResult.WidthInDi));

            this.HandleDragDeltaCore(sender, args, _resizeLogic.CalculateResizeTopLeft, toPointInScreenPosition.X, toPointInScreenPosition.Y);
        }

        #endregion

        #region DragCompleted

        /// <summary>
        /// The two flags passed on completion follow a fixed pattern. The first is true for thumbs
        /// on the bottom edge, false for the top edge and null when the thumb is on neither. The
        /// second is true for the right edge, false for the left edge and null when on neither.
        /// </summary>
        public void HandleTopDragCompleted(object sender, DragCompletedEventArgs e)
        {
            this.HandleDragCompletedCore(sender, e, _resizeLogic.CalculateResizeTop, false, null);
        }

        public void HandleBottomDragCompleted(object sender, DragCompletedEventArgs e)
        {
            // The bottom edge is the only moved edge, so the first flag is true and the second
            // null.
            this.HandleDragCompletedCore(sender, e, _resizeLogic.CalculateResizeBottom, true, null);
        }

        public void HandleLeftDragCompleted(object sender, DragCompletedEventArgs e)
        {
            // The left edge touches no horizontal border, so the first flag is null and the second
            // false.
            this.HandleDragCompletedCore(sender, e, _resizeLogic.CalculateResizeLeft, null, false);
        }

        public void HandleRightDragCompleted(object sender, DragCompletedEventArgs e)
        {
            this.HandleDragCompletedCore(sender, e, _resizeLogic.CalculateResizeRight, null, true);
        }

        public void HandleBottomRightDragCompleted(object sender, DragCompletedEventArgs e)
        {
            // Both flags are true, one for the bottom edge and one for the right edge.
            this.HandleDragCompletedCore(sender, e, _resizeLogic.CalculateResizeBottomRight, true, true);
        }

        public void HandleBottomLeftDragCompleted(object sender, DragCompletedEventArgs e)
        {
            // This combines the bottom flag, true, with the left flag, false.
            this.HandleDragCompletedCore(sender, e, _resizeLogic.CalculateResizeBottomLeft, true, false);
        }

        public void HandleTopRightDragCompleted(object sender, DragCompletedEventArgs e)
        {
            this.HandleDragCompletedCore(sender, e, _resizeLogic.CalculateResizeTopRight, false, true);
        }

        public void HandleTopLeftDragCompleted(object sender, DragCompletedEventArgs e)
        {
            // Both flags are false, matching the top and left edges that this thumb moves.
            this.HandleDragCompletedCore(sender, e, _resizeLogic.CalculateResizeTopLeft, false, false);
        }

        #endregion

        #endregion
    }
}
