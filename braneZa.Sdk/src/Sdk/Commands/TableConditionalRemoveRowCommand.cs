/*
 * Chooses and runs the right undoable removal for a table row. The row's section and owner are
 * found by walking up three parent links: row, TableRows, section, then a Table or TableGroup.
 * When the row is the only one in a table section and the table's other sections hold no rows, the
 * whole table is deleted. Otherwise a section-specific row removal command is built for the
 * header, details or footer of a table, or of a table group. Execute picks the command once and
 * forwards to it; Unexecute forwards to the same command.
 */
using System;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;
using TorriRa.Logging;

namespace TorriRa.Sdk.Commands
{
  ///<summary>
  ///Provides 2 conditional removal commands depending on the number of rows remain in a
  ///</summary>
  internal class TableConditionalRemoveRowCommand : IUndoableCommand
  {
    static ILogger Logger = SDK.GetLogger(typeof(TableConditionalRemoveRowCommand));

    private TableRow _row;

    private IUndoableCommand _chosenCmd;
    /// <summary>
    /// Makes the choice happen once, so a redo reuses the first decision instead of re-inspecting
    /// rows that the first execution already removed.
    /// </summary>
    bool _hasTriedToChooseCmd;

    public TableConditionalRemoveRowCommand(TableRow row)
    {
      _row = row;
    }

    #region Implementation of ICommand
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
        _chosenCmd = ChooseCommand(_row);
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
    /// Returns null when the row is detached, no longer in its collection, or its section matches
    /// no section of its owner.
    /// </summary>
    private static IUndoableCommand ChooseCommand(TableRow rdlRow)
    {
      if (rdlRow.ParentElement == null)
      {
        Logger.Info("ChooseCommand() parent link is null, returning null");
        return null;
      }
      TableRows parentRows = (TableRows)rdlRow.ParentElement;
      if (!parentRows.Contains(rdlRow))
      {
        Logger.Info("ChooseCommand() parent collection does not contain this row, returning null");
        return null;
      }


      // Two levels up is the section holding the rows; three levels up is either a Table or a
      // TableGroup, so the 'as' cast tells the two cases apart.
      ITableRowSection rowParentSection = (ITableRowSection)rdlRow.ParentElement.ParentElement;
      Table parentTable = rdlRow.ParentElement.ParentElement.ParentElement as Table;
      // Table deletion is considered only for a table-level section that is down to this single
      // row.
      if (parentTable != null && rowParentSection.TableRows.Count == 1)
      {
        //  nonnull section
        if (
          (parentTable.HasHeader && ReferenceEquals(rowParentSection, parentTable.Header))
          || (parentTable.HasDetails && ReferenceEquals(rowParentSection, parentTable.Details))
          || (parentTable.HasFooter && ReferenceEquals(rowParentSection, parentTable.Footer))
          )
        {
          // Counts the sections that are absent or empty. Our section still holds its one row, so
          // it is not counted, and the total reaches 2 only when both other sections are absent or
          // empty. Example: header with this one row, details with 0 rows, no footer gives 0 + 1 +
          // 1 = 2.
          int sectionCountWithNoRows = 0;

          if (!parentTable.HasHeader || parentTable.Header.TableRows.Count == 0)
          {
            sectionCountWithNoRows++;
          }

          if (!parentTable.HasDetails || parentTable.Details.TableRows.Count == 0)
          {
            sectionCountWithNoRows++;
          }

          if (!parentTable.HasFooter || parentTable.Footer.TableRows.Count == 0)
          {
            sectionCountWithNoRows++;
          }

          //  if at least 2 sections have 0 rows (including our section)
          if (sectionCountWithNoRows >= 2)
          {
            // A table that still has groups is kept, and the request falls through to a plain row
            // removal.
            if (parentTable.TableGroups == null || parentTable.TableGroups.Count == 0)
            {
              return new DeleteReportItemCommand(parentTable);
            }
          }
        }
      }


      // No Table three levels up means the row sits in a group's header or footer.
      if (parentTable == null)
      {
        TableGroup parentTableGrouping = rdlRow.ParentElement.ParentElement.ParentElement as TableGroup;
        if (parentTableGrouping == null)
        {
          Logger.Error("ChooseCommand() rdlRow does not belong to either a Table or a TableGroup...");
          return null;
        }

        if (parentTableGrouping.HasHeader && ReferenceEquals(rowParentSection, parentTableGrouping.Header))
        {
          return new TableRemoveGroupHeaderRowCommand(parentTableGrouping, rdlRow);
        }
        else if (parentTableGrouping.HasFooter && ReferenceEquals(rowParentSection, parentTableGrouping.Footer))
        {
          return new TableRemoveGroupFooterRowCommand(parentTableGrouping, rdlRow);
        }

        // Falls through to return null.
        Logger.Error("ChooseCommand() parent table section is not part of parent TableGroup...");
      }
      else //    parent of the parent row is the table
      {
        if (parentTable.HasHeader && ReferenceEquals(rowParentSection, parentTable.Header))
        {
          return new TableRemoveHeaderRowCommand(parentTable, rdlRow);
        }
        else if (parentTable.HasDetails && ReferenceEquals(rowParentSection, parentTable.Details))
        {
          return new TableRemoveDetailsRowCommand(parentTable, rdlRow);
        }
        else if (parentTable.HasFooter && ReferenceEquals(rowParentSection, parentTable.Footer))
        {
          return new TableRemoveFooterRowCommand(parentTable, rdlRow);
        }

        Logger.Error("ChooseCommand() parent table section is not part of parent Table...");
      }


      return null;
    }
  }
}
