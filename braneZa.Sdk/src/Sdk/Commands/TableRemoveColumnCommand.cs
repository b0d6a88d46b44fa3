/*
 * Builds an undoable command that removes a column from a table's column collection and adds the
 * same instance back on undo.
 */
using TorriRa.BusinessLayer;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
  internal class TableRemoveColumnCommand : IUndoableCommand
  {
    private readonly TableColumns _TableCols; 
    private TableColumn _TableCol;

    public TableRemoveColumnCommand(TableColumns tableColumns, TableColumn column)
    {
      _TableCol = column;
      _TableCols = tableColumns;
    }

    #region Implementation of ICommand
    public bool Unexecute()
    {
      // Adds the instance back with Add and no index, so the collection decides where it goes.
      _TableCols.Add(_TableCol);

      return true;
    }

    public bool Execute()
    {
      _TableCols.Remove(_TableCol);

      return true;
    }
    #endregion
  }
}
