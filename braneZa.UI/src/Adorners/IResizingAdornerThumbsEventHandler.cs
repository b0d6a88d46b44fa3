/*
 * Declares the callbacks that a resizing adorner's thumbs manager wires to its eight thumbs: four
 * edges and four corners. Each thumb has a started, delta and completed handler, all in one
 * implementer that InitThumbs receives. WPF thumbs raise these in order: DragStarted once, then
 * DragDelta any number of times, then DragCompleted once.
 */
namespace TorriRa.UI.Adorners {
	using System.Windows.Controls.Primitives;

	/// <summary>
	/// Receives the drag events of the thumbs created by a resizing adorner thumbs manager.
	/// </summary>
	public interface IResizingAdornerThumbsEventHandler {
		/// <summary>
		/// Started handlers run when the mouse is pressed on a thumb, before any delta arrives.
		/// </summary>
		void HandleTopDragStarted( object sender, DragStartedEventArgs e );
		void HandleBottomDragStarted( object sender, DragStartedEventArgs e );
		void HandleLeftDragStarted( object sender, DragStartedEventArgs e );
		void HandleRightDragStarted( object sender, DragStartedEventArgs e );
		void HandleBottomRightDragStarted( object sender, DragStartedEventArgs e );
		void HandleBottomLeftDragStarted( object sender, DragStartedEventArgs e );
		void HandleTopRightDragStarted( object sender, DragStartedEventArgs e );
		void HandleTopLeftDragStarted( object sender, DragStartedEventArgs e );

		/// <summary>
		/// Delta handlers receive the drag movement as HorizontalChange and VerticalChange, in the
		/// thumb's coordinates.
		/// </summary>
		void HandleTopDragDelta( object sender, DragDeltaEventArgs args );
		void HandleBottomDragDelta( object sender, DragDeltaEventArgs args );
		void HandleLeftDragDelta( object sender, DragDeltaEventArgs args );
		void HandleRightDragDelta( object sender, DragDeltaEventArgs args );
		void HandleBottomRightDragDelta( object sender, DragDeltaEventArgs args );
		void HandleBottomLeftDragDelta( object sender, DragDeltaEventArgs args );
		void HandleTopRightDragDelta( object sender, DragDeltaEventArgs args );
		void HandleTopLeftDragDelta( object sender, DragDeltaEventArgs args );

		/// <summary>
		/// Completed handlers also run when a drag is canceled; DragCompletedEventArgs.Canceled
		/// tells the two apart.
		/// </summary>
		void HandleTopDragCompleted( object sender, DragCompletedEventArgs e );
		void HandleBottomDragCompleted( object sender, DragCompletedEventArgs e );
		void HandleLeftDragCompleted( object sender, DragCompletedEventArgs e );
		void HandleRightDragCompleted( object sender, DragCompletedEventArgs e );
		void HandleBottomRightDragCompleted( object sender, DragCompletedEventArgs e );
		void HandleBottomLeftDragCompleted( object sender, DragCompletedEventArgs e );
		void HandleTopRightDragCompleted( object sender, DragCompletedEventArgs e );
		void HandleTopLeftDragCompleted( object sender, DragCompletedEventArgs e );
	}
}
