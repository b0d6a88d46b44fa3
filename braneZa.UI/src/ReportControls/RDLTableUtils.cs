/*
 * Walks upward from a table cell, row, row section or group to the enclosing row, group or table.
 * Most steps read ParentElement twice, which skips one element in between, and then cast with as,
 * so a parent of an unexpected type gives null instead of throwing. The GetParentTable overloads
 * call one another in a chain: a cell leads to its row, a row to its row section, and a row
 * section leads to a table either directly or through a group.
 */
namespace TorriRa.UI.ReportControls
{
    internal static class RDLTableUtils
    {
        public static RDL.TableRow GetParentRow(RDL.RDLOneItemContainer rdlTableCell)
        {
            // Only the first parent level is checked; a null second level also ends as null,
            // because the as cast of a null reference gives null.
            if (rdlTableCell.ParentElement == null)
            {
                return null;
            }

            return rdlTableCell.ParentElement.ParentElement as RDL.TableRow;
        }

        public static RDL.TableGroup GetParentGroup(RDL.TableRow rdlTableRow)
        {
            BusinessLayer.Report.ITableRowSection tableRowSection = GetParentRowSection(rdlTableRow);

            if (tableRowSection == null)
            {
                return null;
            }
            return GetParentTableGroup(tableRowSection);
        }

        public static RDL.TableGroup GetParentTableGroup(BusinessLayer.Report.ITableRowSection rdlRowSection)
        {
            // Unlike its neighbours this reads a single parent level and does no null check, so
            // callers must pass a non-null section.
            return rdlRowSection.ParentElement as RDL.TableGroup;
        }

        public static BusinessLayer.Report.ITableRowSection GetParentRowSection(RDL.TableRow rdlTableRow)
        {
            if (rdlTableRow.ParentElement == null)
            {
                return null;
            }

            return rdlTableRow.ParentElement.ParentElement as BusinessLayer.Report.ITableRowSection;
        }

        public static RDL.Table GetParentTable(RDL.TableGroup rdlTableGroup)
        {
            if (rdlTableGroup.ParentElement == null)
            {
                return null;
            }

            return rdlTableGroup.ParentElement.ParentElement as RDL.Table;
        }

        public static RDL.Table GetParentTable(BusinessLayer.Report.ITableRowSection rdlRowSection)
        {
            // A row section can sit directly under the table; the route through a group is tried
            // only when it does not.
            RDL.Table parentTable = rdlRowSection.ParentElement as RDL.Table;

            if (parentTable != null)
            {
                return parentTable;
            }

            RDL.TableGroup parentTableGroup = GetParentTableGroup(rdlRowSection);

            if (parentTableGroup == null)
            {
                return null;
            }

            return GetParentTable(parentTableGroup);
        }

        public static RDL.Table GetParentTable(RDL.TableRow rdlTableRow)
        {
            BusinessLayer.Report.ITableRowSection tableRowSection = GetParentRowSection(rdlTableRow);

            if (tableRowSection == null)
            {
                return null;
            }

            return GetParentTable(tableRowSection);
        }

        public static RDL.Table GetParentTable(RDL.RDLOneItemContainer rdlTableCell)
        {
            RDL.TableRow tableRow = GetParentRow(rdlTableCell);

            if (tableRow == null)
            {
                return null;
            }

            return GetParentTable(tableRow);
        }
    }
}
