namespace TorriRa.UI.Controls {
	using System.Collections;

	/// <summary>
	/// Handles a change of a filter.
	/// </summary>
	public delegate void FilterChangeHandler( object sender, FilterEventArgs args );

	/// <summary>
	/// Handles a change of a filter expression.
	/// </summary>
	public delegate void FilterExpressionChangeHandler( object sender, FilterExpressionChangeEventArgs args );

	/// <summary>
	/// Loads the values a filter may offer, optionally including sample data.
	/// </summary>
	public delegate void FilterLoadValuesHandler( TorriRa.RDL.Filter filter, bool includeSampleData, out IEnumerable potentialFilterValues );

	/// <summary>
	/// Handles moving a filter.
	/// </summary>
	public delegate void FilterMoveHandler( object sender, FilterMoveEventArgs args );

	/// <summary>
	/// Handles a change of a filter operator.
	/// </summary>
	public delegate void FilterOperatorChangeHandler( object sender, FilterOperatorChangeEventArgs args );

	/// <summary>
	/// Handles a change of a filter value.
	/// </summary>
	public delegate void FilterValueChangeHandler( object sender, FilterValueChangedEventArgs args );

	/// <summary>
	/// Returns whether the filter value at the given index is a report parameter.
	/// </summary>
	public delegate bool GetIsFilterValueReportParameterHandler( TorriRa.RDL.Filter filter, int fvIdx );
}
