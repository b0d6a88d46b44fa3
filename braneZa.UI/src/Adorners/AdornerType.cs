namespace TorriRa.UI.Adorners {
	/// <summary>
	/// Defines the kinds of adorners used on the design surface.
	/// </summary>
	public enum AdornerType {
		/// <summary>
		/// Adorner kinds used to tell adorners apart on the design surface; Others covers anything
		/// not listed.
		/// </summary>
		BorderAdorner,
		PassiveAdorner,
		ActiveAdorner,
		DragAndDropAdorner,
		Others
	}
}
