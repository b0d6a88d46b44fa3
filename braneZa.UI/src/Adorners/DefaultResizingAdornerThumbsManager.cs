/*
 * Builds the eight resize handles of a resizing adorner, four on the edges and four on the
 * corners, and places them around the adorned item. InitThumbs creates each thumb at the shared
 * size, wires its three drag events to the matching handler methods and adds it to the owner's
 * visual children. InitThumbs must run before ArrangeThumbs, which uses the thumb fields.
 * ArrangeThumbs lays the handles out either centred on the item border or just outside it; the
 * arrange mode given to the constructor makes that choice once. The position queries defer to
 * ResizingAdornerUtils and do not read the arrange mode.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using TorriRa.Sdk;

namespace TorriRa.UI.Adorners {

	/// <summary>
	/// Internal helper manager to more easily maintance the ReportSection / LayoutItem types of "ResizingAdorner" instances
	/// </summary>
	internal class DefaultResizingAdornerThumbsManager : IResizingAdornerThumbsManager {

		/// <summary>
		/// Width and height used for every handle, both when the thumbs are built and for the
		/// layout offsets.
		/// </summary>
		private Size _thumbSize;

		private Thumb _topThumb;

		private Thumb _bottomThumb;

		private Thumb _leftThumb;

		private Thumb _rightThumb;

		private Thumb _topLeftThumb;

		private Thumb _topRightThumb;

		private Thumb _bottomLeftThumb;

		private Thumb _bottomRightThumb;

		/// <summary>
		/// Fixed at construction; it selects which layout ArrangeThumbs uses for the whole life of
		/// the manager.
		/// </summary>
		private ArrangeModeType _arrangeMode;

		//=================================================================================

		public DefaultResizingAdornerThumbsManager(ArrangeModeType arrangeMode, Size thumbSize) {
			_arrangeMode = arrangeMode;
			_thumbSize = thumbSize;
		}

		//=================================================================================

		public void InitThumbs(ResizingAdorner ownerResizingAdorner, VisualCollection ownerAdornerVisualChildren, IResizingAdornerThumbsEventHandler eventHandler) {
			// Edge handles get the vertical or horizontal resize cursor. Each corner gets the
			// diagonal cursor for its corner: top-left and bottom-right share NWSE, and the other
			// two share NESW.
			_topThumb = ResizingAdornerUtils.BuildDefaultResizingThumb(Cursors.SizeNS, _thumbSize, eventHandler.HandleTopDragStarted, eventHandler.HandleTopDragDelta, eventHandler.HandleTopDragCompleted);
			_bottomThumb = ResizingAdornerUtils.BuildDefaultResizingThumb(Cursors.SizeNS, _thumbSize, eventHandler.HandleBottomDragStarted, eventHandler.HandleBottomDragDelta, eventHandler.HandleBottomDragCompleted);
			_leftThumb = ResizingAdornerUtils.BuildDefaultResizingThumb(Cursors.SizeWE, _thumbSize, eventHandler.HandleLeftDragStarted, eventHandler.HandleLeftDragDelta, eventHandler.HandleLeftDragCompleted);
			_rightThumb = ResizingAdornerUtils.BuildDefaultResizingThumb(Cursors.SizeWE, _thumbSize, eventHandler.HandleRightDragStarted, eventHandler.HandleRightDragDelta, eventHandler.HandleRightDragCompleted);
			_topLeftThumb = ResizingAdornerUtils.BuildDefaultResizingThumb(Cursors.SizeNWSE, _thumbSize, eventHandler.HandleTopLeftDragStarted, eventHandler.HandleTopLeftDragDelta, eventHandler.HandleTopLeftDragCompleted);
			_topRightThumb = ResizingAdornerUtils.BuildDefaultResizingThumb(Cursors.SizeNESW, _thumbSize, eventHandler.HandleTopRightDragStarted, eventHandler.HandleTopRightDragDelta, eventHandler.HandleTopRightDragCompleted);
			_bottomLeftThumb = ResizingAdornerUtils.BuildDefaultResizingThumb(Cursors.SizeNESW, _thumbSize, eventHandler.HandleBottomLeftDragStarted, eventHandler.HandleBottomLeftDragDelta, eventHandler.HandleBottomLeftDragCompleted);
			_bottomRightThumb = ResizingAdornerUtils.BuildDefaultResizingThumb(Cursors.SizeNWSE, _thumbSize, eventHandler.HandleBottomRightDragStarted, eventHandler.HandleBottomRightDragDelta, eventHandler.HandleBottomRightDragCompleted);

			// Edges are added before corners, so in the collection's index order the four corner
			// handles follow the four edge handles.
			ownerAdornerVisualChildren.Add(_topThumb);
			ownerAdornerVisualChildren.Add(_bottomThumb);
			ownerAdornerVisualChildren.Add(_leftThumb);
			ownerAdornerVisualChildren.Add(_rightThumb);
			ownerAdornerVisualChildren.Add(_topLeftThumb);
			ownerAdornerVisualChildren.Add(_topRightThumb);
			ownerAdornerVisualChildren.Add(_bottomLeftThumb);
			ownerAdornerVisualChildren.Add(_bottomRightThumb);
		}

		public void ArrangeThumbs(double width, double height) {
			// Any arrange mode other than OutsideOfBorder, including values not named here, falls
			// back to the on-border layout.
			switch(_arrangeMode) {
			case ArrangeModeType.OnBorder:
				ArrangeThumbsOnItemBorder(width, height);
				break;
			case ArrangeModeType.OutsideOfBorder:
				ArrangeThumbsOutsideOfItemBorder(width, height);
				break;
			default:
				ArrangeThumbsOnItemBorder(width, height);
				break;
			}
		}

		/// <summary>
		/// Delegates to the shared default computation from the current size and position; the
		/// result does not depend on _arrangeMode.
		/// </summary>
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
			return ResizingAdornerUtils.GetCurrentPositionOfDefaultTopLeftThumb(currentSize);
		}

		public Point GetCurrentPositionOfTopRightThumb(SizeAndPosition<double> currentSize) {
			return ResizingAdornerUtils.GetCurrentPositionOfDefaultTopRightThumb(currentSize);
		}

		public Point GetCurrentPositionOfBottomLeftThumb(SizeAndPosition<double> currentSize) {
			return ResizingAdornerUtils.GetCurrentPositionOfDefaultBottomLeftThumb(currentSize);
		}

		public Point GetCurrentPositionOfBottomRightThumb(SizeAndPosition<double> currentSize) {
			return ResizingAdornerUtils.GetCurrentPositionOfDefaultBottomRightThumb(currentSize);
		}

		//=================================================================================

		private void ArrangeThumbsOnItemBorder(double width, double height) {
			// Centres each handle on the border line by shifting it back by half a thumb. Example
			// with an 8x8 thumb on a 100x50 item: top-left (-4,-4), top-right (96,-4),
			// bottom-right (96,46), bottom-left (-4,46), bottom (46,46), top (46,-4), left
			// (-4,21), right (96,21).
			double Wt = _thumbSize.Width;
			double Ht = _thumbSize.Height;

			double WtHalf = (Wt / 2);
			double HtHalf = (Ht / 2);

			// One Rect is reused, and only the coordinate that changes is updated before each
			// Arrange. Each handle inherits the X or Y set for the one before it, so the order of
			// these steps matters.
			var r = new Rect(-WtHalf, -HtHalf, Wt, Ht);
			_topLeftThumb.Arrange(r);

			r.X = width - WtHalf;
			_topRightThumb.Arrange(r);

			r.Y = height - HtHalf;
			_bottomRightThumb.Arrange(r);

			// -Wt + WtHalf equals -WtHalf, the same left offset the top-left handle uses.
			r.X = -Wt + WtHalf;
			_bottomLeftThumb.Arrange(r);

			r.X = width / 2 - WtHalf;
			_bottomThumb.Arrange(r);
			r.Y = -Ht + HtHalf;
			_topThumb.Arrange(r);

			r.X = -Wt + WtHalf;
			r.Y = height / 2 - HtHalf;
			_leftThumb.Arrange(r);
			r.X = width - WtHalf;
			_rightThumb.Arrange(r);
		}

		//=================================================================================

		private void ArrangeThumbsOutsideOfItemBorder(double width, double height) {
			// Places each handle fully outside the item, touching the border. Example with an 8x8
			// thumb on a 100x50 item: top-left (-8,-8), top-right (100,-8), bottom-right (100,50),
			// bottom-left (-8,50), bottom (46,50), top (46,-8), left (-8,21), right (100,21).
			double Wt = _thumbSize.Width;
			double Ht = _thumbSize.Height;

			// As in the on-border layout, the Rect is changed step by step, so reordering the
			// Arrange calls changes where the handles land.
			var r = new Rect(-Wt, -Ht, Wt, Ht);
			_topLeftThumb.Arrange(r);

			r.X = width;
			_topRightThumb.Arrange(r);

			r.Y = height;
			_bottomRightThumb.Arrange(r);

			r.X = -Wt;
			_bottomLeftThumb.Arrange(r);

			r.X = width / 2 - Wt / 2;
			_bottomThumb.Arrange(r);
			r.Y = -Ht;
			_topThumb.Arrange(r);

			r.X = -Wt;
			r.Y = height / 2 - Ht / 2;
			_leftThumb.Arrange(r);
			r.X = width;
			_rightThumb.Arrange(r);
		}


		//=================================================================================

	} // end class

} // end namespace
