/*
 * A drag thumb for a vertical grid line moved left and right, drawn only by a single line control
 * that a subclass creates. The constructor attaches that control as the thumb's one visual child
 * with the horizontal-resize cursor. Layout passes through to the line, shifted sideways by a
 * subclass-computed amount. While dragging, the mouse override cursor is forced to the line's
 * cursor and the earlier value is restored when the drag ends.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using TorriRa.UI.ReportControls.Primatives;

namespace TorriRa.UI.Adorners {

	internal abstract class GridLineVerticalThumbBase : Thumb, IGridLineThumb {
		//=================================================================================

		private Control _lineVisual;
		
		private Cursor _originalOverrideCursor;
		
		//=================================================================================

		public GridLineVerticalThumbBase() {
			// A virtual call made from the base constructor: the subclass override runs before the
			// subclass's own constructor body, so its fields are still unset here.
			_lineVisual = CreateLineVisualCtrl();
			_lineVisual.Cursor = GridLineCursor;

			// Passing this as the parent makes the line a visual child. The local collection is
			// discarded; the child is reported through GetVisualChild and VisualChildrenCount.
			VisualCollection lineVisualChildren = new VisualCollection(this);
			lineVisualChildren.Add(_lineVisual);

			DragStarted += GridLineVerticalThumb_DragStarted;
			DragCompleted += GridLineVerticalThumb_DragCompleted;
		}

		//=================================================================================

		public Cursor GridLineCursor {
			get { return Cursors.SizeWE; }
		}
		
		//=================================================================================

		public abstract GridControl OwnerGridCtrl {
			get;
		}

		//=================================================================================

		public abstract Pen GridLinePen {
			get;
		}

		//=================================================================================

		public virtual void Close() {
		}

		/// <summary>
		/// Returning null means the thumb's own area never registers a hit; pointer input reaches
		/// the thumb through its line child.
		/// </summary>
		protected override GeometryHitTestResult HitTestCore(GeometryHitTestParameters hitTestParameters) {
			return null;
		}

		protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters) {
			return null;
		}

		protected override Size MeasureOverride(Size constraint) {
			constraint = base.MeasureOverride(constraint);

			_lineVisual.InvalidateMeasure();
			_lineVisual.Measure(constraint);
			return constraint;
		}

		protected override Size ArrangeOverride(Size arrangeBounds) {
			arrangeBounds = base.ArrangeOverride(arrangeBounds);
			// The subclass value shifts the line right inside the thumb. With 0, the line sits at
			// the thumb's left edge and spans the full arrange bounds.
			double Width = GetLineWidthRelativeToGridWithCurrentResizingDeltaForArrange();
			_lineVisual.InvalidateArrange();
			_lineVisual.InvalidateVisual();
			_lineVisual.Arrange(new Rect(Width, 0, arrangeBounds.Width, arrangeBounds.Height)); 
			return arrangeBounds;
		}

		protected override Visual GetVisualChild(int index) {
			if(index != 0) {
				return null;
			}
			return _lineVisual;
		}

		protected override int VisualChildrenCount {
			get { return 1; }
		}

		protected override void OnRender(DrawingContext drawingContext) {
		}
		
		//=================================================================================
		
		private void GridLineVerticalThumb_DragCompleted(object sender, DragCompletedEventArgs e) {
			Mouse.OverrideCursor = _originalOverrideCursor;
		}
		
		private void GridLineVerticalThumb_DragStarted(object sender, DragStartedEventArgs e) {
			// Keeps the SizeWE cursor for the whole drag, even when the pointer drifts off the
			// thin line. DragCompleted restores the value stored here.
			_originalOverrideCursor = Mouse.OverrideCursor;		
			Mouse.OverrideCursor = _lineVisual.Cursor;
		}

		protected abstract double GetLineWidthRelativeToGridWithCurrentResizingDeltaForArrange();

		protected abstract Control CreateLineVisualCtrl();
		
		//=================================================================================
				
		System.Windows.Visibility IGridLineThumb.Visibility {
			get { return this.Visibility;  }
			set { this.Visibility = value; }
		}
		
		//=================================================================================

	} // end class

} // end namespace
