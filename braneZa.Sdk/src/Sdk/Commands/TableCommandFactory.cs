/*
 * Picks the insert-row command for a row collection by finding which section of its grandparent
 * TableGroup or Table owns it. It also offers direct creators for each section, for column
 * insertion and for row and column removal. The section lookup returns null and logs an error when
 * it cannot match an owner, so callers of CreateInsertRowCommand must handle null.
 */
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.Logging;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
    public static class TableCommandFactory
    {
        #region Fields

        /// <summary>
        /// Used only to report collections whose owning section cannot be identified.
        /// </summary>
        private static ILogger Logger = SDK.GetLogger(typeof(TableCommandFactory));

        #endregion

        #region Methods

        /// <summary>
        /// Create custom command by creting actual command based on 
        /// the ITableRowSection object that the RDLRowCollection 
        /// belongs to.
        /// </summary>
        public static IUndoableCommand CreateInsertRowCommand(TableRows targetRowCollection, string size, int relativeIndex, Constants.InsertPosition insertPosition)
        {
            // A direct cast, so a parent that is not an ITableRowSection throws
            // InvalidCastException before any of the checks below run.
            ITableRowSection parentNode = (ITableRowSection)targetRowCollection.ParentElement;
            // The grandparent is tested as a TableGroup before it is tested as a Table.
            if (targetRowCollection.ParentElement.ParentElement is TableGroup tgParent)
            {
                // The casts to object force reference equality, so the match means this exact
                // section instance. HasHeader is tested first, so a missing header is never
                // compared.
                if (tgParent.HasHeader && (object)parentNode == (object)tgParent.Header)
                {
                    return CreateInsertGroupHeaderRowCommand(tgParent, size, relativeIndex, insertPosition);
                }

                if (tgParent.HasFooter && (object)parentNode == (object)tgParent.Footer)
                {
                    return CreateInsertGroupFooterRowCommand(tgParent, size, relativeIndex, insertPosition);
                }

                // Reached when the section is neither the group's header nor its footer; for
                // groups only those two are checked.
                Logger.Error("CreateInsertRowCommand() the parent row section does not belong to " +
                                      "either of the Header or Footer of the parent TableGroup!");
                return null;
            }
            else if (targetRowCollection.ParentElement.ParentElement is Table tParent)
            {
                if (tParent.HasHeader && (object)parentNode == (object)tParent.Header)
                {
                    return CreateInsertHeaderRowCommand(tParent, size, relativeIndex, insertPosition);
                }

                // Details rows exist only at table level, so this case appears only in the Table
                // branch.
                if (tParent.HasDetails && (object)parentNode == (object)tParent.Details)
                {
                    return CreateInsertDetailsRowCommand(tParent, size, relativeIndex, insertPosition);
                }

                if (tParent.HasFooter && (object)parentNode == (object)tParent.Footer)
                {
                    return CreateInsertFooterRowCommand(tParent, size, relativeIndex, insertPosition);
                }

                Logger.Error("CreateInsertRowCommand() the parent row section does not belong to " +
                                      "either of the Header, Details, or Footer of the parent Table!");
                return null;
            }
            else
            {
                // The grandparent is neither a TableGroup nor a Table, so no insert command can be
                // chosen.
                Logger.Error("CreateInsertRowCommand() target TableRows does not seem to have a " +
                                      "correct parent...");
                return null;
            }
        }

        /// <summary>
        /// The section creators pass size, relativeIndex and insertPosition through unchanged to
        /// the matching command's constructor.
        /// </summary>
        public static IUndoableCommand CreateInsertHeaderRowCommand(Table rdlTable, 
            string size, int relativeIndex, Constants.InsertPosition insertPosition)
        {
            return new TableInsertHeaderRowCommand(rdlTable, size, relativeIndex, insertPosition);
        }

        public static IUndoableCommand CreateInsertDetailsRowCommand(Table rdlTable, 
            string size, int relativeIndex, Constants.InsertPosition insertPosition)
        {
            return new TableInsertDetailsRowCommand(rdlTable, size, relativeIndex, insertPosition);
        }

        public static IUndoableCommand CreateInsertFooterRowCommand(Table rdlTable, 
            string size, int relativeIndex, Constants.InsertPosition insertPosition)
        {
            return new TableInsertFooterRowCommand(rdlTable, size, relativeIndex, insertPosition);
        }

        public static IUndoableCommand CreateInsertGroupHeaderRowCommand(TableGroup rdlTableGroup, 
            string size, int relativeIndex, Constants.InsertPosition insertPosition)
        {
            return new TableInsertGroupHeaderRowCommand(rdlTableGroup, size, relativeIndex, insertPosition);
        }

        public static IUndoableCommand CreateInsertGroupFooterRowCommand(TableGroup rdlTableGroup, 
            string size, int relativeIndex, Constants.InsertPosition insertPosition)
        {
            return new TableInsertGroupFooterRowCommand(rdlTableGroup, size, relativeIndex, insertPosition);
        }

        public static IUndoableCommand CreateInsertColumnCommand(Table table, string size, int relativeIndex, Constants.InsertPosition insertPosition)
        {
            return new TableInsertColumnCommand(table, size, relativeIndex, insertPosition);
        }

        /// <summary>
        /// Removal goes through the conditional remove command; this factory adds no checks of its
        /// own.
        /// </summary>
        public static IUndoableCommand CreateRemoveRowCommand(TableRow rdlRow)
        {
            return new TableConditionalRemoveRowCommand(rdlRow);
        }

        public static IUndoableCommand CreateRemoveColumnCommand(TableColumn column)
        {
            return new TableConditionalRemoveColumnCommand(column);
        }

        #endregion
    }
}
