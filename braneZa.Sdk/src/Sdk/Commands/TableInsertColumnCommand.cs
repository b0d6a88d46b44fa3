/*
 * Builds an undoable command that inserts a column into a table. The column is created at the
 * adjusted index on the first Execute. Later Executes re-add the same instance, and Unexecute
 * removes it.
 */
using TorriRa.BusinessLayer;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
  internal class TableInsertColumnCommand : IUndoableCommand
  {
    private readonly Table _Table;
    private readonly string _Size;
    private readonly int _InsertIndex;
    private TableColumn _NewColumn;

    public TableInsertColumnCommand(Table table, string size, int relativeIndex, Constants.InsertPosition insertPosition)
    {
      _Table = table;
      _Size = size;
      // Computed once here from the relative index and the insert position.
      _InsertIndex = TableCommandUtil.GetAdjustedIndex(relativeIndex, insertPosition);
    }

    #region Implementation of IUndoableCommand
    public bool Unexecute()
    {
      // An undo before any Execute has nothing to remove and still reports success.
      if (_NewColumn != null)
      {
        _Table.TableColumns.Remove(_NewColumn);
      }

      return true;
    }

    public bool Execute()
    {
      if (_NewColumn == null)
      {
        _NewColumn = _Table.TableColumns.Add(_InsertIndex, _Size);
      }
      else
      {
        // Redo re-adds the original instance instead of creating a new one, so existing references
        // to the column stay valid.
        _Table.TableColumns.Add(_NewColumn);
      }

      return true;
    }
    #endregion
  }
}
