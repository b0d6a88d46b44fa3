namespace TorriRa.UI.Adorners {
	using System.Windows;
	using System.Windows.Input;

	/// <summary>
	/// Describes a thumb used to move a grid line.
	/// </summary>
	internal interface IGridLineThumb {
		/// <summary>
		/// Cursor shown while the pointer is over the thumb.
		/// </summary>
		Cursor GridLineCursor { get; }

		Visibility Visibility { get; set; }

		/// <summary>
		/// Closes the thumb so it is no longer shown.
		/// </summary>
		void Close();
	}
}
