/*
 * Builds undoable commands that remove a row from a table's header, details or footer section, or
 * from a table group's header or footer. The generic base records the row's index in its TableRows
 * when the command is constructed. It enforces that Execute and Unexecute strictly alternate. It
 * calls two hooks: one removes the row, and the other reinserts it at the recorded index.
 * Subclasses bind these hooks to a section. Table rows are removed through the table and group
 * rows through the table that owns the group, while reinsertion always goes directly into the
 * section's rows.
 */
using System;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;
using TorriRa.Logging;

namespace TorriRa.Sdk.Commands
{
  internal abstract class TableRemoveRowCommandBase<T> : IUndoableCommand
  {
    static ILogger Logger = SDK.GetLogger(typeof(TableRemoveRowCommandBase<T>));

    private T _rdlNonvolatileParent;
    private TableRow _rdlRow;
    private int _originalIndex;
    private bool _isExecuted;

    protected abstract void RemoveRow(T rdlNonvolatileParent, TableRow rdlRow);
    protected abstract void InsertRow(T rdlNonvolatileParent, TableRow rdlRow, int targetIndex);

    protected TableRemoveRowCommandBase(T rdlNonvolatileParent, TableRow rdlRow)
    {
      // A null row is rejected up front because its parent is needed immediately below.
      if (rdlRow == null)
      {
        throw new ArgumentNullException("rdlRow");
      }

      _rdlRow = rdlRow;
      _rdlNonvolatileParent = rdlNonvolatileParent;
      // The row must be attached to a TableRows collection at construction, or the cast fails.
      TableRows parentRows = (TableRows)_rdlRow.ParentElement;
      // Captured now, so undo restores the order as it was at construction, not at Execute.
      _originalIndex = parentRows.IndexOf(_rdlRow);
    }

    #region Implementation of IUndoableCommand
    public bool Unexecute()
    {
      // Undo is allowed only right after a successful Execute.
      if (! _isExecuted)
      {
        Logger.Error("Unexecute() is called when it's already executed");
        return false;
      }

      // The same row instance goes back at its recorded position in the subclass's section.
      InsertRow(_rdlNonvolatileParent, _rdlRow, _originalIndex);
      _isExecuted = false;
      return true;
    }

    public bool Execute()
    {
      // A second Execute without an undo in between is refused, so the row is not removed twice.
      if (_isExecuted)
      {
        Logger.Error("Execute() is called when it has not been executed or has been unexecuted");
        return false;
      }
      RemoveRow(_rdlNonvolatileParent, _rdlRow);
      _isExecuted = true;
      
      return true;
    }
    #endregion
  }

  internal class TableRemoveHeaderRowCommand : TableRemoveRowCommandBase<Table>
  {
	  public TableRemoveHeaderRowCommand(Table rdlNonvolatileParent, TableRow rdlRow) : base(rdlNonvolatileParent, rdlRow)
	  {}

    protected override void RemoveRow(Table rdlNonvolatileParent, TableRow rdlRow)
    {
      rdlNonvolatileParent.RemoveRow(rdlRow);
    }

    protected override void InsertRow(Table rdlNonvolatileParent, TableRow rdlRow, int targetIndex)
    {
      rdlNonvolatileParent.Header.TableRows.Insert(targetIndex, rdlRow);
    }
  }

  internal class TableRemoveDetailsRowCommand : TableRemoveRowCommandBase<Table>
  {
	  public TableRemoveDetailsRowCommand(Table rdlNonvolatileParent, TableRow rdlRow) : base(rdlNonvolatileParent, rdlRow)
	  {}

    protected override void RemoveRow(Table rdlNonvolatileParent, TableRow rdlRow)
    {
      rdlNonvolatileParent.RemoveRow(rdlRow);
    }

    protected override void InsertRow(Table rdlNonvolatileParent, TableRow rdlRow, int targetIndex)
    {
      rdlNonvolatileParent.Details.TableRows.Insert(targetIndex, rdlRow);
    }
  }

  internal class TableRemoveFooterRowCommand : TableRemoveRowCommandBase<Table>
  {
	  public TableRemoveFooterRowCommand(Table rdlNonvolatileParent, TableRow rdlRow) : base(rdlNonvolatileParent, rdlRow)
	  {}

    protected override void RemoveRow(Table rdlNonvolatileParent, TableRow rdlRow)
    {
      rdlNonvolatileParent.RemoveRow(rdlRow);
    }

    protected override void InsertRow(Table rdlNonvolatileParent, TableRow rdlRow, int targetIndex)
    {
      rdlNonvolatileParent.Footer.TableRows.Insert(targetIndex, rdlRow);
    }
  }


  internal class TableRemoveGroupHeaderRowCommand : TableRemoveRowCommandBase<TableGroup>
  {
	  public TableRemoveGroupHeaderRowCommand(TableGroup rdlNonvolatileParent, TableRow rdlRow) : base(rdlNonvolatileParent, rdlRow)
	  {}

    protected override void RemoveRow(TableGroup rdlNonvolatileParent, TableRow rdlRow)
    {
      // The row is removed through the table that owns the group, found by
      // TableCommandUtil.GetParentTable.
      TableCommandUtil.GetParentTable(rdlNonvolatileParent).RemoveTableGroupRow(rdlRow);
    }

    protected override void InsertRow(TableGroup rdlNonvolatileParent, TableRow rdlRow, int targetIndex)
    {
      // Undo inserts directly into the group header's rows.
      rdlNonvolatileParent.Header.TableRows.Insert(targetIndex, rdlRow);
    }
  }

  internal class TableRemoveGroupFooterRowCommand : TableRemoveRowCommandBase<TableGroup>
  {
	  public TableRemoveGroupFooterRowCommand(TableGroup rdlNonvolatileParent, TableRow rdlRow) : base(rdlNonvolatileParent, rdlRow)
	  {}

    protected override void RemoveRow(TableGroup rdlNonvolatileParent, TableRow rdlRow)
    {
      // Same removal path as the group header case, but this one is paired with a footer
      // reinsertion.
      TableCommandUtil.GetParentTable(rdlNonvolatileParent).RemoveTableGroupRow(rdlRow);
    }

    protected override void InsertRow(TableGroup rdlNonvolatileParent, TableRow rdlRow, int targetIndex)
    {
      rdlNonvolatileParent.Footer.TableRows.Insert(targetIndex, rdlRow);
    }
  }
}
