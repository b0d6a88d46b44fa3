/*
 * Draws a dashed preview for resizing a line report item and handles drags of its origin and tail
 * thumbs. Each thumb's DragStarted, DragDelta and DragCompleted handler forwards to the base
 * class's drag handling, passing the matching origin or tail calculation from the line resize
 * logic. The base class holds the live ResizeLogicResult. While IsResizingState is set, arranging,
 * the desired transform and rendering read that result; otherwise they use the stored report
 * item's size. A negative stored width or height is offset by an extra translation of its
 * magnitude.
 */
namespace TorriRa.UI.Adorners
{
    using System.Windows;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;
    using TorriRa.Sdk;
    using TorriRa.UI.InteractionLogic;
    using TorriRa.UI.ReportControls;

    /// <summary>
    /// Unlike the rectangular adorner, it works from the line's two end points rather than from
    /// edges and corners.
    /// </summary>
    public class LineResizingAdorner : ResizingAdornerBase
    {
        /// <summary>
        /// Created in the constructor with the line thumb size; it both places the thumbs and
        /// computes their positions for the drag handlers.
        /// </summary>
        LineResizingAdornerThumbsManager _thumbManager;
        ILineCtrlResizeLogic _resizeLogic;
        /// <summary>
        /// Shared by every instance, so the dash pattern is built only once, in the static
        /// constructor.
        /// </summary>
        private static Pen _resizingBorderPen;

        static LineResizingAdorner()
        {
            _resizingBorderPen = new Pen(Brushes.Black, 1.0);
            // Dash lengths are multiples of the pen thickness, so with thickness 1.0 this gives 4
            // units drawn, then 4 units skipped.
            DoubleCollection collection = new DoubleCollection();
            collection.Add(4);
            collection.Add(4);

            DashStyle dashStyle = new DashStyle { Dashes = collection };

            _resizingBorderPen.DashStyle = dashStyle;
        }

        #region Constructors

        /// <summary>
        /// Asks the shared factory for the line-specific resize logic and then runs the full
        /// constructor.
        /// </summary>
        public LineResizingAdorner(LineControl lineControl)
            : this(lineControl, InteractionLogicFactory.Instance.CreateLineResizeLogic(lineControl)) { }

        public LineResizingAdorner(LineControl lineControl, ILineCtrlResizeLogic resizeLogic)
            : base(lineControl, resizeLogic)
        {
            // The thumbs become visual children of this adorner, so the base class's visual
            // handling has to include them.
            _thumbManager = new LineResizingAdornerThumbsManager(UI.Constants.ResizingAdornerThumbSizeForLine);
            _thumbManager.InitThumbs(this, this.VisualChildren);
            // The Origin and Tail handlers read this field to choose which calculation the base
            // drag handling runs.
            this._resizeLogic = resizeLogic;
        }

        #endregion

        private LineControl AdornedLineControl { get { return (LineControl)this.AdornedElement; } }

        /// <summary>
        /// Thumbs follow the live resize result during a drag and the stored report item size
        /// otherwise, so they move with the preview before anything is committed.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            base.ArrangeOverride(finalSize);

            // Width and height may be negative for a line, and both cases are passed to the thumb
            // manager unchanged.
            double widthRef = this.IsResizingState ? this.ResizeLogicResult.WidthInDi : ((IRdlReportItemControl)this.AdornedElement).RdlReportItem.Width.Pixels;
            double heightRef = this.IsResizingState ? this.ResizeLogicResult.HeightInDi : ((IRdlReportItemControl)this.AdornedElement).RdlReportItem.Height.Pixels;

            _thumbManager.ArrangeThumbs(widthRef, heightRef);

            return finalSize;
        }

        /// <summary>
        /// Starts from the base transform and adds at most one translation. During a resize it
        /// moves the adorner by the gap between the result's position and the item's stored
        /// top-left. Either way, a negative stored size is offset: with a stored width of -30, X
        /// grows by 30.
        /// </summary>
        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            GeneralTransformGroup transformGroup = new GeneralTransformGroup();
            transformGroup.Children.Add(base.GetDesiredTransform(transform));

            TorriRa.RDL.ReportItem thisReportCtrl = ((IRdlReportItemControl)this.AdornedElement).RdlReportItem;

            if (this.IsResizingState)
            {
                Point toTranslate = new Point(this.ResizeLogicResult.XInDi - RdlTopLeftInDI.X, this.ResizeLogicResult.YInDi - RdlTopLeftInDI.Y);

                // This checks the stored width, not the width in the live result.
                if (thisReportCtrl.Width.Pixels < 0.0)
                    toTranslate.X -= thisReportCtrl.Width.Pixels;

                if (thisReportCtrl.Height.Pixels < 0.0)
                    toTranslate.Y -= thisReportCtrl.Height.Pixels;

                transformGroup.Children.Add(new TranslateTransform(toTranslate.X, toTranslate.Y));
            }
            else if (thisReportCtrl.Width.Pixels < 0.0 || thisReportCtrl.Height.Pixels < 0.0)
            {
                Point toTranslate = new Point();
                if (thisReportCtrl.Width.Pixels < 0.0)
                    toTranslate.X -= thisReportCtrl.Width.Pixels;

                if (thisReportCtrl.Height.Pixels < 0.0)
                    toTranslate.Y -= thisReportCtrl.Height.Pixels;

                transformGroup.Children.Add(new TranslateTransform(toTranslate.X, toTranslate.Y));
            }

            return transformGroup;
        }

        /// <summary>
        /// The preview runs from the adorner's origin to the result's width and height. A negative
        /// value makes the line point left or up instead of being clamped.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            if (this.IsResizingState)
            {
                Point from = new Point(0.0, 0.0);
                Point to = new Point(this.ResizeLogicResult.WidthInDi, this.ResizeLogicResult.HeightInDi);

                drawingContext.DrawLine(_resizingBorderPen, from, to);
            }
        }

        #region Thumb Event Handlers

        #region DragStarted

        /// <summary>
        /// The reference point is computed from the result just set up by the base call, so the
        /// first delta is measured from the origin thumb's real position.
        /// </summary>
        public void HandleOriginDragStarted(object sender, DragStartedEventArgs e)
        {
            this.HandleDragStartedCore(sender, e, _resizeLogic.CalculateResizeOrigin);
            // SizeAndPosition takes its values in the order Y, X, height, width; passing them as
            // X, Y would swap the axes.
            this.PreviousMouseDeltaReference = _thumbManager.GetCurrentPositionOfOriginThumb(
                new SizeAndPosition<double>(this.ResizeLogicResult.YInDi, this.ResizeLogicResult.XInDi, this.ResizeLogicResult.HeightInDi, this.ResizeLogicResult.WidthInDi));
        }

        #endregion

        #region DragDelta

        public void HandleOriginDragDelta(object sender, DragDeltaEventArgs args)
        {
            // This position comes from the result as it stands before this delta is applied, and
            // it is what the base drag handling compares the new mouse position against.
            Point toPointInScreenPosition = _thumbManager.GetCurrentPositionOfOriginThumb(
                new SizeAndPosition<double>(this.ResizeLogicResult.YInDi, this.ResizeLogicResult.XInDi, this.ResizeLogicResult.HeightInDi, this.ResizeLogicResult.WidthInDi));

            this.HandleDragDeltaCore(sender, args, _resizeLogic.CalculateResizeOrigin, toPointInScreenPosition.X, toPointInScreenPosition.Y);
        }

        #endregion

        #region DragCompleted

        public void HandleOriginDragCompleted(object sender, DragCompletedEventArgs e)
        {
            // The final two arguments, false and null, match what the rectangular adorner passes
            // for its top thumb.
            this.HandleDragCompletedCore(sender, e, _resizeLogic.CalculateResizeOrigin, false, null);
        }

        #endregion

        /// <summary>
        /// Same flow as the origin handler, but the tail calculation and the tail thumb position
        /// are used.
        /// </summary>
        public void HandleTailDragStarted(object sender, DragStartedEventArgs e)
        {
            this.HandleDragStartedCore(sender, e, _resizeLogic.CalculateResizeTail);
            this.PreviousMouseDeltaReference = _thumbManager.GetCurrentPositionOfTailThumb(
                new SizeAndPosition<double>(this.ResizeLogicResult.YInDi, this.ResizeLogicResult.XInDi, this.ResizeLogicResult.HeightInDi, this.ResizeLogicResult.WidthInDi));
        }

        public void HandleTailDragDelta(object sender, DragDeltaEventArgs args)
        {
            Point toPointInScreenPosition = _thumbManager.GetCurrentPositionOfTailThumb(
                new SizeAndPosition<double>(this.ResizeLogicResult.YInDi, this.ResizeLogicResult.XInDi, this.ResizeLogicResult.HeightInDi, this.ResizeLogicResult.WidthInDi));

            this.HandleDragDeltaCore(sender, args, _resizeLogic.CalculateResizeTail, toPointInScreenPosition.X, toPointInScreenPosition.Y);
        }

        public void HandleTailDragCompleted(object sender, DragCompletedEventArgs e)
        {
            // Passes the same flags as the origin handler, so the two ends differ only in their
            // calculation delegate.
            this.HandleDragCompletedCore(sender, e, _resizeLogic.CalculateResizeTail, false, null);
        }

        #endregion
    }
}
