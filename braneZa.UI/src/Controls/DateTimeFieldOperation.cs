namespace TorriRa.UI.Controls {
	/// <summary>
	/// Defines the part of a date/time field that an operation works on.
	/// </summary>
	internal enum DateTimeFieldOperation {
		/// <summary>
		/// Part of a date that a filter works on. Weekday is taken from the date rather than stored
		/// in it.
		/// </summary>
		Month,
		Day,
		Year,
		Weekday
	}
}
