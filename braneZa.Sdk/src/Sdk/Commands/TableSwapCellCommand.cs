using TorriRa.BusinessLayer;
using TorriRa.RDL;



namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// This command allows user to swap two cell positions in TableRow.
	/// </summary>
	public class TableSwapCellCommand : IUndoableCommand
	{
		private TableRow _tableRow;

		// 2 cells need to be swapped
		private TableCell _cell1;
		private TableCell _cell2;

		// constructor
		public TableSwapCellCommand(TableRow tableRow, TableCell cell1, TableCell cell2)
		{
			_tableRow = tableRow;

			_cell1 = cell1;
			_cell2 = cell2;
		}

		#region IUndoableCommand Members

		/// <summary>
		/// Undo swaps the same two cells back, passing them in the reverse order of Execute.
		/// </summary>
		public bool Unexecute()
		{
			_tableRow.SwapCell(_cell2, _cell1);

			return true;
		}

		public bool Execute()
		{
			_tableRow.SwapCell(_cell1, _cell2);

			return true;
		}

		#endregion
	}
}
