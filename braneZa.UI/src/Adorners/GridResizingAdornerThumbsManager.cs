/*
 * Supplies the resize handles for a grid control's resizing adorner: one styled corner thumb at
 * the bottom-right and four edge thumbs that each draw a full-length grid line. InitThumbs stores
 * the owning adorner, builds the thumbs, wires every drag event to the matching handler method and
 * adds the thumbs to the owner's visual children. ArrangeThumbs does nothing until InitThumbs has
 * run. Top and left lines sit at the grid origin. Bottom and right lines, and the line lengths,
 * follow an effective grid size that leaves out the current resizing delta while the corner thumb
 * is being dragged. All edge lines share one lazily created static pen.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using TorriRa.Sdk;
using TorriRa.UI.Appearance;
using TorriRa.UI.ReportControls.Primatives;


namespace TorriRa.UI.Adorners {

	/// <summary>
	/// Internal helper manager to more easily maintance the ReportSection / LayoutItem types of "ResizingAdorner" instances
	/// </summary>
	internal class GridResizingAdornerThumbsManager : IResizingAdornerThumbsManager {

		/// <summary>
		/// Created on first use by GridPen and then shared by every instance of this manager and by
		/// all its line thumbs.
		/// </summary>
		private static Pen s_gridPen = null;

		//=================================================================================

		private ResizingAdorner _ownerResizingAdorner;

		private Thumb _bottomRightThumb;

		private GridResizingHorizontalThumb _topThumb;

		private GridResizingHorizontalThumb _bottomThumb;

		private GridResizingVerticalThumb _leftThumb;

		private GridResizingVerticalThumb _rightThumb;

		//=================================================================================

		public GridResizingAdornerThumbsManager() {
		}

		//=================================================================================

		private double EffectiveGridHeightForBorderThumbs {
			// Uses the size without the current resizing delta while the corner thumb is being
			// dragged, and the size with it otherwise. Example: if the adorner reports 200 without
			// and 230 with the delta, the bottom line sits at y=200 during a corner drag and at
			// y=230 otherwise. The vertical lines are drawn with the same length.
			get {
				if(_bottomRightThumb.IsDragging) {
					return OwnerResizingAdorner.GetGridHeightWithoutCurrentResizingDelta();
				} else {
					return OwnerResizingAdorner.GetGridHeightWithCurrentResizingDelta();
				}
			}
		}

		//=================================================================================

		private double EffectiveGridWidthForBorderThumbs {
			// Makes the same choice as the height property; the result sets the right line's X
			// position and the length of the horizontal lines.
			get {
				if(_bottomRightThumb.IsDragging) {
					return OwnerResizingAdorner.GetGridWidthWithoutCurrentResizingDelta();
				} else {
					return OwnerResizingAdorner.GetGridWidthWithCurrentResizingDelta();
				}
			}
		}

		//=================================================================================

		private ResizingAdorner OwnerResizingAdorner {
			get { return _ownerResizingAdorner; }
		}

		//=================================================================================

		private GridControl OwnerGridCtrl {
			// The explicit cast throws InvalidCastException if the adorned element is not a
			// GridControl.
			get { return (GridControl)OwnerResizingAdorner.AdornedElement; }
		}

		//=================================================================================

		private Size BottomRightThumbSize {
			get { return Constants.ResizingAdornerDefaultThumbSize;  }
		}

		//=================================================================================

		private static Pen GridPen {
			// Builds the pen from the splitter colour and thickness constants on first access,
			// then returns the same instance.
			get { return s_gridPen ?? (s_gridPen = new Pen(new SolidColorBrush(Constants.GridControlSplitterDefaultColor), Constants.GridControlSplitterDefaultThicknessInDi)); }
		}

		//=================================================================================

		public void InitThumbs(ResizingAdorner ownerResizingAdorner, VisualCollection ownerAdornerVisualChildren, IResizingAdornerThumbsEventHandler eventHandler) {
			// Stored first because the edge thumbs and ArrangeThumbs read it; once it is non-null,
			// the thumbs count as built.
			this._ownerResizingAdorner = ownerResizingAdorner;

			// Only the corner uses the shared builder with a style. The edge thumbs are custom
			// line thumbs whose events are wired by hand below.
			_bottomRightThumb = ResizingAdornerUtils.BuildResizingThumb(Cursors.SizeNWSE,
				GridControlStyles.GridResizingAdornerThumbStyle, 
				eventHandler.HandleBottomRightDragStarted, eventHandler.HandleBottomRightDragDelta, eventHandler.HandleBottomRightDragCompleted);
			ownerAdornerVisualChildren.Add(_bottomRightThumb);

			// The thumb receives this manager so its line visual can read the effective grid size
			// when it renders.
			_topThumb = new GridResizingHorizontalThumb(OwnerResizingAdorner, this);
			_topThumb.DragStarted += eventHandler.HandleTopDragStarted;
			_topThumb.DragDelta += eventHandler.HandleTopDragDelta;
			_topThumb.DragCompleted += eventHandler.HandleTopDragCompleted;
			ownerAdornerVisualChildren.Add(_topThumb);

			_bottomThumb = new GridResizingHorizontalThumb(OwnerResizingAdorner, this);
			_bottomThumb.DragStarted += eventHandler.HandleBottomDragStarted;
			_bottomThumb.DragDelta += eventHandler.HandleBottomDragDelta;
			_bottomThumb.DragCompleted += eventHandler.HandleBottomDragCompleted;
			ownerAdornerVisualChildren.Add(_bottomThumb);

			_leftThumb = new GridResizingVerticalThumb(ownerResizingAdorner, this);
			_leftThumb.DragStarted += eventHandler.HandleLeftDragStarted;
			_leftThumb.DragDelta += eventHandler.HandleLeftDragDelta;
			_leftThumb.DragCompleted += eventHandler.HandleLeftDragCompleted;
			ownerAdornerVisualChildren.Add(_leftThumb);

			_rightThumb = new GridResizingVerticalThumb(ownerResizingAdorner, this);
			_rightThumb.DragStarted += eventHandler.HandleRightDragStarted;
			_rightThumb.DragDelta += eventHandler.HandleRightDragDelta;
			_rightThumb.DragCompleted += eventHandler.HandleRightDragCompleted;
			ownerAdornerVisualChildren.Add(_rightThumb);
		}

		public void ArrangeThumbs(double currentWidth, double currentHeight) {
			// Before InitThumbs the thumb fields are null, so layout is skipped rather than
			// failing.
			if(_ownerResizingAdorner == null) {
				return;
			}

			// The corner handle is placed with its top-left at (currentWidth, currentHeight), just
			// beyond the bottom-right corner. It uses the current size, not the effective size.
			_bottomRightThumb.Arrange(new Rect(currentWidth, currentHeight, BottomRightThumbSize.Width, BottomRightThumbSize.Height));

			// Edge thumbs cover the whole current area. Their lines draw at offset 0, so the top
			// and left lines land on the grid's top and left edges.
			_topThumb.Arrange(new Rect(0, 0, currentWidth, currentHeight));

			// The bottom and right thumbs are shifted by the effective size, which puts their
			// lines on the grid's bottom and right edges.
			_bottomThumb.Arrange(new Rect(0, EffectiveGridHeightForBorderThumbs, currentWidth, currentHeight));

			_leftThumb.Arrange(new Rect(0, 0, currentWidth, currentHeight));

			_rightThumb.Arrange(new Rect(EffectiveGridWidthForBorderThumbs, 0, currentWidth, currentHeight));
		}

		public Point GetCurrentPositionOfTopThumb(SizeAndPosition<double> currentSize) {
			return ResizingAdornerUtils.GetCurrentPositionOfDefaultTopThumb(currentSize);
		}

		public Point GetCurrentPositionOfBottomThumb(SizeAndPosition<double> currentSize) {
			return ResizingAdornerUtils.GetCurrentPositionOfDefaultBottomThumb(currentSize);
		}

		public Point GetCurrentPositionOfLeftThumb(SizeAndPosition<double> currentSize) {
			return ResizingAdornerUtils.GetCurrentPositionOfDefaultLeftThumb(currentSize);
		}

		public Point GetCurrentPositionOfRightThumb(SizeAndPosition<double> currentSize) {
			return ResizingAdornerUtils.GetCurrentPositionOfDefaultRightThumb(currentSize);
		}

		public Point GetCurrentPositionOfTopLeftThumb(SizeAndPosition<double> currentSize) {
			throw new System.NotImplementedException("GetCurrentPositionOfTopLeftThumb()");
		}

		public Point GetCurrentPositionOfTopRightThumb(SizeAndPosition<double> currentSize) {
			throw new System.NotImplementedException("GetCurrentPositionOfTopRightThumb()");
		}

		public Point GetCurrentPositionOfBottomLeftThumb(SizeAndPosition<double> currentSize) {
			throw new System.NotImplementedException("GetCurrentPositionOfBottomLeftThumb()");
		}

		public Point GetCurrentPositionOfBottomRightThumb(SizeAndPosition<double> currentSize) {
			return ResizingAdornerUtils.GetCurrentPositionOfDefaultBottomRightThumb(currentSize);
		}

		//=================================================================================

		private class GridResizingHorizontalThumb : GridLineHorizontalThumbBase {
			private ResizingAdorner _ownerResizingAdorner;

			private GridResizingAdornerThumbsManager _ownerThumbManager;

			/// <summary>
			/// The base constructor has already called CreateLineVisualCtrl before this body runs,
			/// so _ownerThumbManager is unset at that point. The visual only reads it later, in
			/// OnRender.
			/// </summary>
			public GridResizingHorizontalThumb(ResizingAdorner ownerResizingAdorner, GridResizingAdornerThumbsManager ownerThumbManager) {
				_ownerResizingAdorner = ownerResizingAdorner;
				_ownerThumbManager = ownerThumbManager;
			}

			public ResizingAdorner OwnerResizingAdorner {
				get { return _ownerResizingAdorner; }
			}

			public override GridControl OwnerGridCtrl {
				get { return (GridControl)OwnerResizingAdorner.AdornedElement;  }
			}

			public override Pen GridLinePen {
				get { return GridPen; }
			}

			protected override Control CreateLineVisualCtrl() {
				return new BasicHorizontalVisual(this);
			}

			/// <summary>
			/// Zero keeps the line at the top of the thumb, so the thumb's arrange rect alone
			/// decides where the line appears.
			/// </summary>
			protected override double GetLineHeightRelativeToGridWithCurrentResizingDeltaForArrange() {
				return 0;
			}

			private class BasicHorizontalVisual : Control {

				private GridResizingHorizontalThumb _ownerThumb;

				public BasicHorizontalVisual(GridResizingHorizontalThumb ownerThumb) {
					_ownerThumb = ownerThumb;
				}

				protected override void OnRender(DrawingContext drawingContext) {
					// Draws with the shared pen across the effective grid width, so the line
					// length follows the same corner-drag rule as the right line's position.
					GridLinesAdornerUtils.RenderContinuousHorizontalLine(drawingContext, _ownerThumb.GridLinePen, _ownerThumb._ownerThumbManager.EffectiveGridWidthForBorderThumbs);
				}
			}
		} // end class - GridResizingHorizontalThumb

		//=================================================================================

		private class GridResizingVerticalThumb : GridLineVerticalThumbBase {
			private ResizingAdorner _ownerResizingAdorner;
			
			private GridResizingAdornerThumbsManager _ownerThumbManager;
			
			public GridResizingVerticalThumb(ResizingAdorner ownerResizingAdorner, GridResizingAdornerThumbsManager ownerThumbManager) {
				_ownerResizingAdorner = ownerResizingAdorner;
				_ownerThumbManager = ownerThumbManager;
			}

			public ResizingAdorner OwnerResizingAdorner {
				get { return _ownerResizingAdorner; }
			}

			public override GridControl OwnerGridCtrl {
				get { return (GridControl)OwnerResizingAdorner.AdornedElement;  }
			}

			public override Pen GridLinePen {
				get { return GridPen; }
			}

			protected override Control CreateLineVisualCtrl() {
				return new SimpleVerticalVisual(this);
			}

			/// <summary>
			/// Zero keeps the line at the thumb's left edge; the Arrange rect set in ArrangeThumbs
			/// decides where it appears.
			/// </summary>
			protected override double GetLineWidthRelativeToGridWithCurrentResizingDeltaForArrange() {
				return 0;
			}

			private class SimpleVerticalVisual : Control {
				private GridResizingVerticalThumb _ownerThumb;
			
				public SimpleVerticalVisual(GridResizingVerticalThumb ownerThumb) {
					_ownerThumb = ownerThumb;
				}
			
				protected override void OnRender(DrawingContext drawingContext) {
					// The length is the effective grid height, the same value that positions the
					// bottom line.
					GridLinesAdornerUtils.RenderContinuousVerticalLine(drawingContext, _ownerThumb.GridLinePen, _ownerThumb._ownerThumbManager.EffectiveGridHeightForBorderThumbs);
				}

			}
		} // class - GridResizingVerticalThumb

	} // end class

} // end namespace
