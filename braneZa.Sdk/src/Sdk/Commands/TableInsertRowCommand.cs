/*
 * Builds undoable commands that insert a row into a table's header, details or footer, or into a
 * table group's header or footer. The generic base handles state and ordering. It owns the parent,
 * the new row, its size and the target index, and calls three abstract hooks that each subclass
 * binds to one section. The first Execute creates and inserts a new row. Later Executes reinsert
 * the same row instance at the same index, and Unexecute removes it. The _isExecuted flag makes
 * Execute and Unexecute strictly alternate.
 */
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;
using TorriRa.Logging;

namespace TorriRa.Sdk.Commands
{
  internal abstract class TableInsertRowCommandBase<T> : IUndoableCommand
  {
    static ILogger Logger = SDK.GetLogger(typeof(TableInsertRowCommandBase<T>));

    /// <summary>
    /// The Table or TableGroup the row is added to; held for the command's lifetime and passed to
    /// every hook.
    /// </summary>
    private T _rdlNonvolatileParent;
    /// <summary>
    /// Null until the first Execute; afterwards the same instance is reused on every redo.
    /// </summary>
    private TableRow _rdlRow;
    private string _size;
    /// <summary>
    /// Adjusted once at construction; both creation and reinsertion use this index.
    /// </summary>
    private int _targetRowIndex;
    private bool _isExecuted;

    /// <summary>
    /// Creates a row of the given size at the index in the subclass's section and returns it.
    /// </summary>
    protected abstract TableRow CreateAndInsertRow(T rdlNonvolatileParent, string size, int targetIndex);
    protected abstract void InsertRow(T rdlNonvolatileParent, TableRow rdlRow, int targetIndex);
    protected abstract void RemoveRow(T rdlNonvolatileParent, TableRow rdlRow);

    protected TableInsertRowCommandBase(T rdlNonvolatileParent, string size, int relativeIndex, Constants.InsertPosition insertPosition)
    {
      _rdlNonvolatileParent = rdlNonvolatileParent;
      _size = size;
      _targetRowIndex = TableCommandUtil.GetAdjustedIndex(relativeIndex, insertPosition);
    }

    #region Implementation of IUndoableCommand
    public bool Unexecute()
    {
      // Undo is refused unless the last successful call was Execute.
      if (!_isExecuted)
      {
        Logger.Error("Unexecute() is called when it's already executed");
        return false;
      }

      // Removes the row but keeps the reference so a later Execute can put the same instance back.
      RemoveRow(_rdlNonvolatileParent, _rdlRow);
      _isExecuted = false;
      return true;
    }

    public bool Execute()
    {
      // A second Execute without an undo in between is refused, so the row is never inserted
      // twice.
      if (_isExecuted)
      {
        Logger.Error("Execute() is called when it has not been executed or has been unexecuted");
        return false;
      }
      if (_rdlRow == null)
      {
        _rdlRow = CreateAndInsertRow(_rdlNonvolatileParent, _size, _targetRowIndex); 
      }
      else
      {
        InsertRow(_rdlNonvolatileParent, _rdlRow, _targetRowIndex); 
      }
      _isExecuted = true;

      return true;
    }
    #endregion
  }

  internal class TableInsertHeaderRowCommand : TableInsertRowCommandBase<Table>
  {
	  public TableInsertHeaderRowCommand(Table rdlTable, string size, int relativeIndex, Constants.InsertPosition insertPosition) : 
      base(rdlTable, size, relativeIndex, insertPosition)
    {}

    protected override TableRow CreateAndInsertRow(Table rdlTable, string size, int targetIndex)
    {
      return rdlTable.AddRow(TableSection.Header, targetIndex, size);
    }

    protected override void InsertRow(Table rdlTable, TableRow rdlRow, int targetIndex)
    {
      rdlTable.Header.TableRows.Insert(targetIndex, rdlRow);
    }

    protected override void RemoveRow(Table rdlTable, TableRow rdlRow)
    {
      rdlTable.RemoveRow(rdlRow);
    }
  }

  internal class TableInsertDetailsRowCommand : TableInsertRowCommandBase<Table>
  {
	  public TableInsertDetailsRowCommand(Table rdlTable, string size, int relativeIndex, Constants.InsertPosition insertPosition) : 
      base(rdlTable, size, relativeIndex, insertPosition)
    {}

    protected override TableRow CreateAndInsertRow(Table rdlTable, string size, int targetIndex)
    {
      return rdlTable.AddRow(TableSection.Details, targetIndex, size);
    }

    protected override void InsertRow(Table rdlTable, TableRow rdlRow, int targetIndex)
    {
      rdlTable.Details.TableRows.Insert(targetIndex, rdlRow);
    }

    protected override void RemoveRow(Table rdlTable, TableRow rdlRow)
    {
      rdlTable.RemoveRow(rdlRow);
    }
  }

  internal class TableInsertFooterRowCommand : TableInsertRowCommandBase<Table>
  {
	  public TableInsertFooterRowCommand(Table rdlTable, string size, int relativeIndex, Constants.InsertPosition insertPosition) : 
      base(rdlTable, size, relativeIndex, insertPosition)
    {}

    protected override TableRow CreateAndInsertRow(Table rdlTable, string size, int targetIndex)
    {
      return rdlTable.AddRow(TableSection.Footer, targetIndex, size);
    }

    protected override void InsertRow(Table rdlTable, TableRow rdlRow, int targetIndex)
    {
      rdlTable.Footer.TableRows.Insert(targetIndex, rdlRow);
    }

    protected override void RemoveRow(Table rdlTable, TableRow rdlRow)
    {
      rdlTable.RemoveRow(rdlRow);
    }
  }

  internal class TableInsertGroupHeaderRowCommand : TableInsertRowCommandBase<TableGroup>
  {
    public TableInsertGroupHeaderRowCommand(TableGroup rdlTableGroup, string size, int relativeIndex, Constants.InsertPosition insertPosition) :
      base(rdlTableGroup, size, relativeIndex, insertPosition)
    {}

    protected override TableRow CreateAndInsertRow(TableGroup rdlTableGroup, string size, int targetIndex)
    {
      // Group rows are added through the table that owns the group, which is located by
      // TableCommandUtil.GetParentTable.
      return TableCommandUtil.GetParentTable(rdlTableGroup).AddTableGroupRow(rdlTableGroup, TableGroupSection.Header, targetIndex, size); 
    }

    protected override void InsertRow(TableGroup rdlTableGroup, TableRow rdlRow, int targetIndex)
    {
      // Redo inserts straight into the group header's rows rather than going through the table.
      rdlTableGroup.Header.TableRows.Insert(targetIndex, rdlRow);
    }

    protected override void RemoveRow(TableGroup rdlTableGroup, TableRow rdlRow)
    {
      // Removal goes through the owning table, while reinsertion goes through the group's section.
      TableCommandUtil.GetParentTable(rdlTableGroup).RemoveTableGroupRow(rdlRow); 
    }
  }

  internal class TableInsertGroupFooterRowCommand : TableInsertRowCommandBase<TableGroup>
  {
    public TableInsertGroupFooterRowCommand(TableGroup rdlTableGroup, string size, int relativeIndex, Constants.InsertPosition insertPosition) : 
      base(rdlTableGroup, size, relativeIndex, insertPosition)
    {}

    protected override TableRow CreateAndInsertRow(TableGroup rdlTableGroup, string size, int targetIndex)
    {
      // Same as the group header case, but it targets the group's footer section.
      return TableCommandUtil.GetParentTable(rdlTableGroup).AddTableGroupRow(rdlTableGroup, TableGroupSection.Footer, targetIndex, size); 
    }

    protected override void InsertRow(TableGroup rdlTableGroup, TableRow rdlRow, int targetIndex)
    {
      rdlTableGroup.Footer.TableRows.Insert(targetIndex, rdlRow);
    }

    protected override void RemoveRow(TableGroup rdlTableGroup, TableRow rdlRow)
    {
      TableCommandUtil.GetParentTable(rdlTableGroup).RemoveTableGroupRow(rdlRow); 
    }
  }
}
