/*
 * Defines a closed set of four query data types, each a static instance with a private kind and a
 * display name, and dispatches on the kind to the matching method of an IQueryDataTypeVisitor. The
 * table list, schema loading and SQL building each pass their own visitor and data through
 * AcceptVisitor instead of testing the type themselves. GetAllTypes supplies the four instances in
 * a fixed order for a list, and ToString gives the text shown for each.
 */
using System.Collections.Generic;

namespace TorriRa.UI.WizardPanes.QueryBuilder
{
    /// <summary>
    /// The kinds of database object a query can read from. Only the four static instances exist,
    /// so callers compare them by reference.
    /// </summary>
    public sealed class QueryDataType
    {
        private enum Kind
        {
            Table,
            View,
            StoredProcedure,
            TableFunction
        }

        public static readonly QueryDataType Tables = new QueryDataType(Kind.Table, "Tables");
        public static readonly QueryDataType Views = new QueryDataType(Kind.View, "Views");
        public static readonly QueryDataType StoredProcedures = new QueryDataType(Kind.StoredProcedure, "Stored Procedures");
        public static readonly QueryDataType TableFunctions = new QueryDataType(Kind.TableFunction, "Table Functions");

        /// <summary>
        /// Must follow the four fields: static fields initialize in text order, so placed earlier
        /// it would hold nulls.
        /// </summary>
        private static readonly QueryDataType[] s_allTypes = new QueryDataType[] { Tables, Views, StoredProcedures, TableFunctions };

        private readonly Kind _kind;
        private readonly string _name;

        private QueryDataType(Kind kind, string name)
        {
            _kind = kind;
            _name = name;
        }

        public static IList<QueryDataType> GetAllTypes()
        {
            // A new list on each call, so a caller changing it leaves the shared array intact.
            return new List<QueryDataType>(s_allTypes);
        }

        /// <summary>
        /// Calls the visitor method for this kind and returns what it returns.
        /// </summary>
        public object AcceptVisitor(IQueryDataTypeVisitor visitor, object visitorSpecificData)
        {
            switch (_kind)
            {
                case Kind.View:
                    return visitor.VisitingViewType(this, visitorSpecificData);
                case Kind.StoredProcedure:
                    return visitor.VisitingStoredProcedureType(this, visitorSpecificData);
                case Kind.TableFunction:
                    return visitor.VisitingTableFunctionType(this, visitorSpecificData);
                // Kind.Table is handled here, so any kind not listed above is also treated as a
                // table.
                default:
                    return visitor.VisitingTableType(this, visitorSpecificData);
            }
        }

        public override string ToString()
        {
            return _name;
        }
    }
}
