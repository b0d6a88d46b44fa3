/*
 * Chooses and runs the right undoable removal for a table column. On the first Execute,
 * ChooseCommand inspects the column's parent collection and picks one of two commands. If the
 * column is the last one, it deletes the whole table from its report. Otherwise it removes just
 * that column. Execute and Unexecute then forward to the chosen command. If nothing could be
 * chosen, both return false.
 */
using System;
using TorriRa.BusinessLayer;
using TorriRa.RDL;
using TorriRa.Logging;

namespace TorriRa.Sdk.Commands
{
  /// <summary>
  /// Provides 2 conditional removal commands depending on the number of table columns
  /// i.e. if all columns are going to be removed, then delete the table altogether
  /// if not, delete the tablecolumn only
  /// </summary>
  internal class TableConditionalRemoveColumnCommand : IUndoableCommand
  {
    static ILogger Logger = SDK.GetLogger(typeof(TableConditionalRemoveColumnCommand));
        
    /// <summary>
    /// Set on the first Execute and reused on every later Execute and Unexecute; stays null when no
    /// valid removal applies.
    /// </summary>
    private TableColumn _column;
    private IUndoableCommand _chosenCmd;
    /// <summary>
    /// Makes the choice happen once, so a redo reuses the first decision instead of re-inspecting a
    /// tree that the first execution already changed.
    /// </summary>
    bool _hasTriedToChooseCmd;

    public TableConditionalRemoveColumnCommand(TableColumn col)
    {
      _column = col;
    }

    #region Implementation of ICommand
    /// <summary>
    /// Returns false when Execute never ran or chose nothing, so there is nothing to undo.
    /// </summary>
    public bool Unexecute()
    {
      if (_chosenCmd == null)
      {
        Logger.Info("Unexecute() no chosen command, returning false");
        return false;
      }

      Logger.Debug("Unexecute() unexecuting " + _chosenCmd.GetType().Name);
      return _chosenCmd.Unexecute();
    }

    public bool Execute()
    {
      if (! _hasTriedToChooseCmd)
      {
        _chosenCmd = ChooseCommand(_column);
        _hasTriedToChooseCmd = true;
      }

      if (_chosenCmd == null)
      {
        Logger.Info("Execute() no chosen command, returning false");
        return false;
      }

      Logger.Debug("Execute() executing " + _chosenCmd.GetType().Name);
      return _chosenCmd.Execute();
    }
    #endregion


    /// <summary>
    /// Returns null for a detached column, for one its parent no longer contains, or for the last
    /// column of a table already detached from its report.
    /// </summary>
    private static IUndoableCommand ChooseCommand(TableColumn col)
    {
      if (col.ParentElement == null)
      {
        Logger.Info("ChooseCommand() column has no parent, returning null");
        return null;
      }

      // The cast assumes a column's parent is always a TableColumns collection; any other parent
      // type throws InvalidCastException.
      TableColumns tableColumns = (TableColumns)col.ParentElement;
      if (!tableColumns.Contains(col))
      {
        Logger.Info("ChooseCommand() column collection does not contain this column, returning null");
        return null;
      }
      
      if (tableColumns.Count == 1)
      {
        // With one column left, removing it would leave an empty table, so the table itself
        // becomes the removal target.
        Table table = (Table)tableColumns.ParentElement;
        if (table.ParentElement != null)
        {
          Logger.Debug("ChooseCommand() this is the last column, going to remove the table altogether");
          return new DeleteReportItemCommand(table);
        }

        Logger.Debug("ChooseCommand() this is the last column, and the table has already been removed from its report...");
        return null;
      }
      
      if (tableColumns.Count > 1)
      {
        Logger.Debug("ChooseCommand() going to remove a single column");
        return new TableRemoveColumnCommand(tableColumns, col);
      }

      // Reached only when Count is below one even though Contains succeeded.
      Logger.Warn("ChooseCommand() no expected condition is met, returning null");
      return null;
    }
  }
}
