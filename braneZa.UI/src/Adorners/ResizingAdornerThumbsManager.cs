namespace TorriRa.UI.Adorners {
	using System.Windows;
	using System.Windows.Media;
	using System.Windows.Controls.Primitives;
	using TorriRa.Logging;
    using TorriRa.Sdk;
	using TorriRa.UI.ReportControls;
	using TorriRa.UI.InteractionLogic;
	using TorriRa.UI.ReportControls.Primatives;

	#region Datatypes
	/// <summary>
	/// Defines the position of the border so that the code and looking at the border begins canonicalized.
	/// </summary>
	enum BorderPosition {
	    /// <summary>
	    /// A single side of the border, so side-specific code can work from one value.
	    /// </summary>
	    Left, Right, Top, Bottom
	}

	enum ArrangeModeType {
	    /// <summary>
	    /// Whether thumbs sit on the border line or are placed outside it.
	    /// </summary>
	    OnBorder, OutsideOfBorder
	}
	#endregion

	/// <summary>
	/// Interface for interacting with a concrete implementation of the ResizingAdornerThumbsManager.
	/// The ResizingAdorner uses this to act as the controller of sorts while the ResizingAdorner remains agnostic of the actual implementation of the thumbs manager.
	/// </summary>
	public interface IResizingAdornerThumbsManager {
		/// <summary>
		/// Calling code is required to intialize the manager and connect it to the calling code through this method.
		/// The ResizingAdorner passes itself as an argument to provide
		/// easy acccess to the element being manipulated with the design surface 
		/// </summary>
		/// <param name="ownerResizingAdorner">The resizing adorner that owns the thumbs.</param>
		/// <param name="eventHandler">The event handler the owner wishes to install for the ResizingAdornerThumbsManager.</param>
		void InitThumbs( ResizingAdorner ownerResizingAdorner, VisualCollection ownerAdornerVisualChildren, IResizingAdornerThumbsEventHandler eventHandler );

		/// <summary>
		/// Calling code is required to call this method and indicate to any live instance of a concrete thumbs manager that it needs to repose its thumbs.
		/// </summary>
		void ArrangeThumbs( double currentWidth, double currentHeight );

		/// <summary>
		/// Each method returns where the named thumb should be for the given size and position. The
		/// eight thumbs match the eight handlers in IResizingAdornerThumbsEventHandler.
		/// </summary>
		Point GetCurrentPositionOfTopThumb( SizeAndPosition<double> currentSize );
		Point GetCurrentPositionOfBottomThumb( SizeAndPosition<double> currentSize );
		Point GetCurrentPositionOfLeftThumb( SizeAndPosition<double> currentSize );
		Point GetCurrentPositionOfRightThumb( SizeAndPosition<double> currentSize );
		Point GetCurrentPositionOfTopLeftThumb( SizeAndPosition<double> currentSize );
		Point GetCurrentPositionOfTopRightThumb( SizeAndPosition<double> currentSize );
		Point GetCurrentPositionOfBottomLeftThumb( SizeAndPosition<double> currentSize );
		Point GetCurrentPositionOfBottomRightThumb( SizeAndPosition<double> currentSize );
	}
}
