/*
 * Builds undoable commands that insert a group into a table's group collection or remove one from
 * it. Both hand the table's TableGroups to their generic base through ItemList. The insert command
 * has two modes. One creates a new group from a grouping expression and a default name derived
 * from the owning report. The other puts an existing TableGroup instance back into the collection.
 */
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;
using TorriRa.Logging;

namespace TorriRa.Sdk.Commands
{
  public class TableInsertGroupingCommand : InsertItemCommand<TableGroup>
  {
    private readonly TableGroups _TableGroups;
    private readonly TableGroup _ExistingTableGroup;
    private readonly string _GroupingName;
    private readonly Expression _GroupingExpr;

    public TableInsertGroupingCommand(Table rdlTable, Expression groupingExpression, string groupingName, int relativeIndex, Constants.InsertPosition insertPosition, CustomItemUpdateCallback<TableGroup> cb) :
      base(relativeIndex, insertPosition, cb)
    {
      _TableGroups = rdlTable.TableGroups;
      // The name is resolved once at construction through the report, using the requested name and
      // the table's name.
      _GroupingName = rdlTable.OwnerReport.DefaultGroupingName(IdentifiableKeyType.Name, groupingName, rdlTable.Name);
      _GroupingExpr = groupingExpression;
    }

    /// <summary>
    /// Used to reinsert a group that already exists; no name, expression or callback is taken.
    /// </summary>
    public TableInsertGroupingCommand(Table rdlTable, TableGroup existingTableGroup, int relativeIndex, Constants.InsertPosition pos) : 
      base(relativeIndex, pos)
    {
      _TableGroups = rdlTable.TableGroups;
      _ExistingTableGroup = existingTableGroup;
    }

    protected override TableGroup CreateItem()
    {
      // An existing group is returned as is, so the collection gets that exact instance back.
      if (_ExistingTableGroup != null)
      {
        return _ExistingTableGroup;
      }
      return _TableGroups.Add(_GroupingName, _GroupingExpr);
    }

    protected override ReportLinkCollection<TableGroup> ItemList
    {
      get { return _TableGroups;}
    }
  }

  /// <summary>
  /// Removes the given group from the supplied collection through the RemoveItemCommand base, which
  /// receives the group and reads the collection via ItemList.
  /// </summary>
  public class TableRemoveGroupingCommand : RemoveItemCommand<TableGroup>
  {
    private readonly TableGroups _TableGroups;
	  public TableRemoveGroupingCommand(TableGroup tableGroup, TableGroups tableGroups) : 
      base(tableGroup)
    {
      _TableGroups = tableGroups;
    }

    protected override ReportLinkCollection<TableGroup> ItemList
    {
      get { return _TableGroups;}
    }
  }
}
