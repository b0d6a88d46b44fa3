namespace TorriRa.UI.Adorners {
	using TorriRa.UI.ReportControls.Primatives;

	/// <summary>
	/// Provides grid line information for the rows and columns of a grid.
	/// </summary>
	internal interface IGridLineInfoProvider {
		/// <summary>
		/// Gives line information for one row or one column of the given grid control.
		/// </summary>
		GridLineInfo QueryGridRowLineInfo( GridControl gridCtrl, GridRow gridRow );
		GridLineInfo QueryGridColumnLineInfo( GridControl gridCtrl, GridColumn gridColumn );
	}
}
