namespace TorriRa.UI.Controls {
	using System.Collections.Generic;
	using TorriRa.BusinessLayer.Report;
	using TorriRa.RDL;

	/// <summary>
	/// Defines the needed interface for access to the bits and pieces of the MatrixEditorControl. 
	/// </summary>
	public interface IMatrixEditorControl {
		/// <summary>
		/// Raised when a field is dropped on the report filter, column label, row label or value
		/// area.
		/// </summary>
		event MatrixEditorEventHandler<Field>			AddReportFilter;
		event MatrixEditorEventHandler<Field>			AddColumnLabel;
		event MatrixEditorEventHandler<Field>			AddRowLabel;
		event MatrixEditorEventHandler<Field>			AddValue;
		/// <summary>
		/// Raised when the user switches between the two intersection display modes.
		/// </summary>
		event MatrixEditorEventHandler<MatrixEditorIntersectionType>	ChangeIntersectionMode;

		/// <summary>
		/// Moves go from a filled slot to a different role; the comments name the source role.
		/// </summary>
		event MatrixEditorItemMoveEventHandler<ColumnGrouping>	MoveColumnLabel;					// column label to not-a-column-label
		event MatrixEditorItemMoveEventHandler<RowGrouping>		MoveRowLabel;						// row label to not-a-row-label
		event MatrixEditorItemMoveEventHandler<MatrixCell>		MoveValue;							// value to not-a-value

		/// <summary>
		/// Raised when a grouping or cell is taken out of the matrix.
		/// </summary>
		event MatrixEditorEventHandler<ColumnGrouping>	RemoveColumnLabel;
		event MatrixEditorEventHandler<RowGrouping>		RemoveRowLabel;
		event MatrixEditorEventHandler<MatrixCell>		RemoveValue;

		/// <summary>
		/// Gets/sets the items shown as column labels.
		/// </summary>
		System.Collections.IEnumerable ColumnLabelsItemsSource { get; set; }

		/// <summary>
		/// Gets/sets the items shown as row labels.
		/// </summary>
		System.Collections.IEnumerable RowLabelsItemsSource { get; set; }

		/// <summary>
		/// Gets/sets the items shown as values.
		/// </summary>
		System.Collections.IEnumerable ValuesItemsSource { get; set; }

		/// <summary>
		/// Returns the object as a dropable target (this control is a presentational influenced layout of several sets of containers (list and tree) that support dropping)
		/// </summary>
		FieldBrowserControl DataFieldPickerCtrl { get; }

		/// <summary>
		/// Returns the object (combobox control) to be bound to the <see cref="MatrixEditorControl.DataSetSelectedRowPattern"/> (but which isn't presently bound due to infrastructure chance when implemented).
		/// </summary>
		System.Windows.Controls.ComboBox DataSetPickerCtrl { get; }

		/// <summary>
		/// Gets/sets the <see cref="MatrixEditorIntersectionType"/> state of the editor.  The current value determines which of two different display intersection modes the matrix editor is using at a given time.
		/// </summary>
		MatrixEditorIntersectionType IntersectionMode { get; set; }

		/// <summary>
		/// While false, the user cannot switch IntersectionMode.
		/// </summary>
		bool IsIntersectonModeChangeEnabled { get; set; }
	}
}
