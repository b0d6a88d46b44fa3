using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using TorriRa.BusinessLayer.DataAccess.Schema;

namespace TorriRa.BusinessLayer.DataAccess.Sql
{
    /// <summary>
    /// Per-provider source of the builder that writes SQL and the parser that reads it back.
    /// </summary>
    public abstract class SqlProvider
    {
        public abstract SqlBuilder GetSqlBuilder();
            
        public abstract SqlParser GetSqlParser();
    }

    /// <summary>
    /// Call Parse first and check IsValid; the clause getters read the statement last parsed.
    /// </summary>
    public abstract class SqlParser
    {
        public abstract void Parse(string sqlStmt);

        public abstract bool IsValid { get; }

        public abstract string GetSelectListClause();

        public abstract string GetFromClause();

        public abstract string GetWhereClause();

        public abstract string GetGroupByClause();

        public abstract string GetOrderByClause();
    }

    /// <summary>
    /// Holds the query model (tables, joins, where parameters) from which SQL text is built. Clear
    /// resets that model.
    /// </summary>
    public abstract class SqlBuilder
    {
        public abstract Tables Tables { get; }

        /// <summary>
        /// List of all defined links between tables
        /// </summary>
        public abstract TableRelations Relations { get; }



        /// <summary>
        /// Parameters used in where clause
        /// </summary>
        public abstract Parameters Parameters { get; }

        /// <summary>
        /// Use the current schema to figure out how to link all the tables together.  This method will create
        /// TableRelation objects and put them in the Relations collection.  It will use primary keys and
        /// forign keys from the schema to do the linking.
        /// 
        /// It will also set the alias of tables that are in more then one link.
        /// </summary>
        public abstract TableRelations AutoJoin(SchemaProvider provider);

        public abstract void Clear();
    }


    /// <summary>
    /// One where-clause condition comparing Field to a named value through Relation. DBName is the
    /// name as the database provider spells it, which may differ from Name.
    /// </summary>
    public abstract class Parameter
    {
        public abstract TableField Field { get; set; }

        public abstract RelationType Relation { get; set; }

        public abstract string Name { get; set; }

        public abstract string DBName { get; }

        public abstract Parameters Parameters { get; }
    }

    /// <summary>
    /// Parameters can be looked up either by field or by name, so a field and a name should each
    /// map to one entry.
    /// </summary>
    public abstract class Parameters : List<Parameter>
    {
        public abstract SqlBuilder SqlBuilder { get; }

        public abstract Parameter Add(TableField field, RelationType relation, string name);

        public abstract Parameter this[TableField field] { get; }

        public abstract Parameter this[string name] { get; }
    }


    /// <summary>
    /// One table, view, function or procedure in the from clause. Its fields, and the joins that
    /// start from or end at it, hang off this object.
    /// </summary>
    public abstract class Table
    {
        public abstract TableFields Fields { get; }

        public abstract string FullName { get; }

        public abstract bool HasSchema { get; }

        public abstract string Name { get; }

        // made the setter internal to enable deserialization to work when the tables are sorted
        public abstract string Schema { get; internal set; }

        public abstract string Alias { get; set; }

        public abstract bool HasAlias { get; }

        public abstract TableRelations FromRelations { get; }

        public abstract TableRelations ToRelations { get; }

        public abstract Tables Tables { get; }

        /// <summary>
        /// Text to write in the from clause, which may include the schema, alias or call syntax.
        /// </summary>
        public abstract string NameForFromClause { get;}
    }


    /// <summary>
    /// Table-valued functions and stored procedures carry database parameters that must be filled
    /// before the source can be queried.
    /// </summary>
    public abstract class TableValuedFunction : Table, IHasDbParameters
    {
        public abstract DbParameterCollection Parameters { get; set; }
    }

    public abstract class StoredProcedure : Table, IHasDbParameters
    {
        public abstract DbParameterCollection Parameters { get; set; }
    }

    /// <summary>
    /// Keyed by string; the two-part indexer finds a table by schema and name, and Add with an
    /// alias allows the same table more than once.
    /// </summary>
    public abstract class Tables : Dictionary<string, Table>
    {
        /// <summary>
        /// add a table (view)
        /// </summary>
        /// <param name="schema"></param>
        /// <param name="name"></param>
        public abstract Table Add(string schema, string name);
        public abstract Table Add(string schema, string name, string alias);

        /// <summary>
        /// add a table valued function
        /// </summary>
        /// <param name="schema"></param>
        /// <param name="name"></param>
        public abstract TableValuedFunction AddTableValuedFunction(string schema, string name);

        /// <summary>
        /// add a stored procedure
        /// </summary>
        /// <param name="schema"></param>
        /// <param name="name"></param>
        public abstract StoredProcedure AddStoredProcedure(string schema, string name);


        /// <summary>
        /// the SqlBuilder used to genearte
        /// </summary>
        public abstract SqlBuilder SqlBuilder { get; }

        public abstract Table this[string schema, string name] { get;}



        /// <summary>
        /// List of all defined links between tables
        /// </summary>
        public abstract TableRelations Relations { get; }
    }

    /// <summary>
    /// Joins between tables, also indexed by relation name, so names should be unique.
    /// </summary>
    public abstract class TableRelations : List<TableRelation>
    {
        public TableRelations(): base() {}

        /// <summary>
        /// Adding by fields both creates the join and its first link pair; adding by tables leaves
        /// Links empty for later pairs.
        /// </summary>
        public abstract TableRelation Add(string name, Table fromTable, Table toTable, JoinType joinType);
        public abstract TableRelation Add(string name, TableField fromField, TableField toField, JoinType joinType);

        public abstract TableRelation this[string name] { get;}
    }

    /// <summary>
    /// One column-equals-column condition inside a join.
    /// </summary>
    public abstract class LinkPair
    {
        public abstract TableField FromField { get; set; }

        public abstract TableField ToField { get; set; }
    }

    public abstract class LinkPairs : List<LinkPair>
    {
        public abstract LinkPair Add(TableField fromField, TableField twoField);
    }

    /// <summary>
    /// A named join from FromTable to ToTable; each link pair adds one condition to the ON clause.
    /// </summary>
    public abstract class TableRelation
    {
        public abstract string Name { get; set; }

        public abstract Table FromTable { get; set; }

        public abstract Table ToTable { get; set; }

        public abstract JoinType JoinType { get; set; }

        public abstract LinkPairs Links { get; }
    }


    /// <summary>
    /// A column of a Table; InSelectList decides whether it appears in the select list, and Alias
    /// is used only when HasAlias is set.
    /// </summary>
    public abstract class TableField
    {
        public abstract string Alias { get; set; }

        public abstract string FullName { get; }

        public abstract bool HasAlias { get; set; }

        public abstract string Name { get; }

        public abstract bool InSelectList { get; set; }

        public abstract System.Type FieldType { get; }

        public abstract Table Table { get; }
    }

    /// <summary>
    /// Field names compare case-insensitively with the invariant culture, so "ID" and "id" count as
    /// the same field and adding both clashes.
    /// </summary>
    public abstract class TableFields : Dictionary<string, TableField>
    {
        public TableFields() : base(System.StringComparer.InvariantCultureIgnoreCase){}

        public abstract TableField Add(DataColumn column);

        public abstract TableField Add(string name, System.Type fieldType);

        public abstract Table Table { get; }
    }

    /// <summary>
    /// Named filters of the form field, relation, literal value, unlike Parameters which bind a
    /// named value.
    /// </summary>
    public abstract class FieldFilters : Dictionary<string, FieldFilter>
    {
        public abstract FieldFilter Add(string name, RelationType relation, string value);
    }

    public abstract class FieldFilter
    {
        public abstract TableField Field { get;}

        public abstract string Name { get;}

        public abstract RelationType Relation { get;}

        public abstract string Value { get; }
    }
}
