/*
 * Draws a half-transparent copy of a dragged report item that follows the pointer over its owner
 * report control during drag and drop. OnDragStarted records the start point, begins the move
 * logic, adds the adorner to the layer, subscribes to the owner's preview drag events and captures
 * the adorned element in a visual brush. OnDragFinished undoes each of those steps, so the two
 * calls must come in pairs. In between, drag-over and drag-enter store the latest pointer position
 * and ask the layer to update, and GetDesiredTransform turns the offset from the start point into
 * a translation through the move logic. Drag-leave hides the preview but leaves it in the layer.
 */
#region Using directives
using System.Windows.Media;
using System.Windows;
using TorriRa.UI.ReportControls;
using TorriRa.UI.InteractionLogic;
using TorriRa.UI.ValueConverters;
#endregion

namespace TorriRa.UI.Adorners
{
    public class DropPreviewAdorner : AdornerBase, IDropPreviewAdorner
    {

        private ReportControl _ownerReportControl;
        /// <summary>
        /// Pointer position at drag start, relative to the owner report control; every offset is
        /// measured from this point.
        /// </summary>
        private Point _initialPositionWrtReportCtrl;
        /// <summary>
        /// Equals the initial position until the first drag-over or drag-enter, so the preview
        /// starts at zero offset.
        /// </summary>
        private Point _latestPositionWrtReportCtrl;
        private Pen _bodyPen;
        /// <summary>
        /// Paints the adorned element's own look; set in OnDragStarted and cleared in
        /// OnDragFinished.
        /// </summary>
        private VisualBrush _bodyBrush;
        private IReportItemCtrlMoveLogic _moveLogic;

        private Rect _bodyRect;
        /// <summary>
        /// False after the pointer leaves the owner control, so OnRender draws nothing while the
        /// adorner is still in the layer.
        /// </summary>
        private bool _shouldRender;
        #region Constructors
        public DropPreviewAdorner(FrameworkElement adornedElement, ReportControl ownerReportControl)
            : this(adornedElement, ownerReportControl, true)
        {
        }

        /// <summary>
        /// Supplies the drag-and-drop move logic from InteractionLogicFactory, so callers need not
        /// build one.
        /// </summary>
        public DropPreviewAdorner(FrameworkElement adornedElement, ReportControl ownerReportControl, bool hasBorder)
            : this(adornedElement, ownerReportControl, InteractionLogicFactory.Instance.CreateMoveLogicForDragAndDrop(), hasBorder)
        {
        }

        public DropPreviewAdorner(FrameworkElement adornedElement, ReportControl ownerReportControl,
            IReportItemCtrlMoveLogic moveLogic, bool hasBorder) : base(adornedElement, false)
        {
            this._moveLogic = moveLogic;
            this._ownerReportControl = ownerReportControl;
            // Half opacity lets the layout under the preview stay visible.
            this.Opacity = 0.5;
            // With no pen, the preview rectangle is drawn without an outline.
            this._bodyPen = hasBorder ? new Pen(Brushes.Black, 1) : null;
            this._shouldRender = true;


        }
        #endregion



        #region Properties
        public override AdornerType AdornerType
        {
            get { return AdornerType.DragAndDropAdorner; }
        }

        public IReportItemCtrlMoveLogic ReportItemCtrlMoveLogic
        {
            get { return _moveLogic; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// The base transform comes first and the translation is appended, so the preview is first
        /// placed over the adorned element and then shifted by the drag offset. The offset is
        /// converted from DI to inches for CalculateEffectiveDelta and its result back to DI.
        /// </summary>
        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            GeneralTransformGroup tf = new GeneralTransformGroup();
            tf.Children.Add(base.GetDesiredTransform(transform));          

            Point delta = LengthUnitConverter.ConvertInchToDi(_moveLogic.CalculateEffectiveDelta(
                LengthUnitConverter.ConvertDiToInch(_latestPositionWrtReportCtrl.X - _initialPositionWrtReportCtrl.X), 
                LengthUnitConverter.ConvertDiToInch(_latestPositionWrtReportCtrl.Y - _initialPositionWrtReportCtrl.Y)));
                
            tf.Children.Add(new TranslateTransform(delta.X, delta.Y));
            return tf;
        }

        public void OnDragStarted(Point initialPositionWrtOwnerReportCtrl)
        {
            this._initialPositionWrtReportCtrl = initialPositionWrtOwnerReportCtrl;
            this._latestPositionWrtReportCtrl = initialPositionWrtOwnerReportCtrl;
            // The move logic is started before any drag event can reach the handlers that are
            // subscribed below.
            this._moveLogic.BeginAction(this.AdornedElement as IRdlReportItemControl);
            this._AdornerLayer.Add(this);

            this._ownerReportControl.PreviewDragOver += this.OwnerReportControl_PreviewDragOver;
            this._ownerReportControl.PreviewDragEnter += this.OwnerReportControl_PreviewDragEnter;
            this._ownerReportControl.PreviewDragLeave += this.OwnerReportControl_PreviewDragLeave;

            // The brush and size are taken at drag start, so the preview keeps the element's size
            // for the whole drag.
            this._bodyBrush = new VisualBrush(AdornedElement);
            this._bodyRect.Size = AdornedElement.RenderSize;
            // Hit testing is turned off on the element for the drag; OnDragFinished turns it back
            // on.
            AdornedElement.IsHitTestVisible = false;
        }

        

        public void OnDragFinished()
        {
            // Unsubscribing mirrors OnDragStarted; left subscribed, later drags would keep moving
            // an adorner that is no longer in the layer.
            this._ownerReportControl.PreviewDragOver -= this.OwnerReportControl_PreviewDragOver;
            this._ownerReportControl.PreviewDragEnter -= this.OwnerReportControl_PreviewDragEnter;
            this._ownerReportControl.PreviewDragLeave -= this.OwnerReportControl_PreviewDragLeave;

            this._AdornerLayer.Remove(this);
            this._bodyBrush = null;
            this._moveLogic.EndAction();
            AdornedElement.IsHitTestVisible = true;
            // The layer is updated after removal so the preview disappears at once.
            this._AdornerLayer.Update();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (this._shouldRender)
            {
                base.OnRender(drawingContext);
                // The rectangle sits at the adorner's origin; its movement comes only from the
                // translation in GetDesiredTransform.
                drawingContext.DrawRectangle(this._bodyBrush, this._bodyPen, _bodyRect);
            }
        }

        


        /// <summary>
        /// Storing the new position and updating the layer for the adorned element makes the layer
        /// place the adorner again through GetDesiredTransform.
        /// </summary>
        protected virtual void OnDragPositionChanged(Point newPosition)
        {
            _latestPositionWrtReportCtrl = newPosition;
            _AdornerLayer.Update(this.AdornedElement);
        }
        #endregion

        #region EventHandlers
        private void OwnerReportControl_PreviewDragOver(object sender, DragEventArgs e)
        {
            // Drag-over turns rendering back on, because it can follow a drag-leave.
            this._shouldRender = true;
            OnDragPositionChanged(e.GetPosition(_ownerReportControl));
        }

        private void OwnerReportControl_PreviewDragLeave(object sender, DragEventArgs e)
        {
            this._shouldRender = false;
            // Invalidation forces OnRender to run with the flag now false, which clears the
            // preview.
            this.InvalidateVisual();
        }

        private void OwnerReportControl_PreviewDragEnter(object sender, DragEventArgs e)
        {
            this._shouldRender = true;
            this.OnDragPositionChanged(e.GetPosition(this._ownerReportControl));
        }

        #endregion
    }
}
