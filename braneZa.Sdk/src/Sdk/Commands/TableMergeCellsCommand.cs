/*
 * Builds an undoable command that merges a contiguous range of cells in one table row. Execute
 * keeps the cells returned by MergeCells, and Unexecute passes them back with the start index to
 * restore the row.
 */
using System;
using TorriRa.BusinessLayer;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
  public class TableMergeCellsCommand : IUndoableCommand
	{
    readonly TableRow _Row;
    readonly int _StartIdx;
    readonly int _EndIdx;
    TableCell[] _MergedCells;
    
    public TableMergeCellsCommand(TableRow tableRow, int startIdx, int endIdx)
		{
      // The range must hold at least two cells and lie inside the row. For example, on a row of 4
      // cells, start 1 and end 3 are accepted, while start 1 and end 4 throw.
      if (endIdx <= startIdx)
      {
        throw new ArgumentException("The start index must be less than the end index.");
      }
      if (startIdx < 0 || tableRow.TableCells.Count <= startIdx)
      {
        throw new ArgumentException("The start index is out of range");
      }
      if (endIdx < 0 || tableRow.TableCells.Count <= endIdx)
      {
        throw new ArgumentException("The end index is out of range");
      }
			_Row = tableRow;
      _StartIdx = startIdx;
      _EndIdx = endIdx;
    }

    #region Implementation of IUndoableCommand

    public bool Unexecute()
    {
      _Row.UndoMergeCells(_StartIdx, _MergedCells);
      return true;
    }

    public bool Execute()
    {
      // The returned cells are the only record of what the merge replaced, and undo depends on
      // them.
      _MergedCells = _Row.MergeCells(_StartIdx, _EndIdx);
      return true;
    }
    #endregion
  }
}
