namespace TorriRa.UI.Controls
{
	using System;

	using TorriRa.BusinessLayer.Report;
	using TorriRa.RDL;

	#region Abstractions - interface required for the Parameter Editing Control
	/// <summary>
	/// Class to provide paramterization for the report class (ideally, we would just extend but that's not implementable at the time of writing)
	/// IRDLParameter is a wrapper for Parameter
	/// </summary>
	public interface IParameterEditorControl
	{
        // indirect attributes:
        string ParameterName { get; }
        /// <summary>
        /// Read-only views of the parameter settings shown in the editor.
        /// </summary>
        string Prompt { get; }
    	DataType DataType { get; }
    	bool AllowBlank { get; }
    	bool Hidden { get; }
    	bool MultiValue { get; }
    	bool Nullable { get; }
    	/// <summary>
    	/// Where the valid values come from; the dataset and field names below apply when they come
    	/// from a dataset.
    	/// </summary>
    	Constants.ParameterValuesSourceType ValidValuesSource { get; }
        string ValidValuesDataset { get; }
        string ValidValuesValueField { get; }
        string ValidValuesLabelField { get; }
        /// <summary>
        /// Where the default value comes from; the dataset and value field apply when it comes from
        /// a dataset.
        /// </summary>
        Constants.ParameterValuesSourceType DefaultValueSource { get; }
        string DefaultValueDataset { get; }
        string DefaultValueValueField { get; }
		
		/// <summary>
		/// This gives access to what the user inputs into the expression in the control
		/// </summary>
		RowValue DefaultValueExpression { get; set; }
		/// <summary>
		/// Raised when the user asks for the expression builder for the default value.
		/// </summary>
		event EventHandler BuildExpressionClick;

		/// <summary>
		/// ParameterValues and Values are separate row value lists exposed by the editor.
		/// </summary>
		RowValues ParameterValues { get; }
		RowValues Values { get; }
	}
	#endregion Abstractions - interface required for the Parameter Editing Control
}
