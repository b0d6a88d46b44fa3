using System;
using System.Data;
using System.Data.Common;
using TorriRa.BusinessLayer.DataAccess.Schema;
using TorriRa.RDL.DataAccess;

namespace TorriRa.UI.WizardPanes.QueryBuilder
{
    /// <summary>
    /// One table, view, stored procedure or table function picked in the wizard: the schema
    /// provider's row for it and its data type. Column 1 of that row is the schema (owner) and
    /// column 2 the name, for every kind of object.
    /// </summary>
    public class QueryBuilderTable
    {
        private QueryDataType _dataType;
        private DataRow _schemaRow;
        private DbCommand _dbCommand;

        public QueryBuilderTable(QueryDataType dataType, DataRow schemaRow)
        {
            _dataType = dataType;
            _schemaRow = schemaRow;
        }

        public QueryDataType DataType
        {
            get { return _dataType; }
        }

        public DataRow SchemaRow
        {
            get { return _schemaRow; }
        }

        public string Schema
        {
            get { return _schemaRow[1].ToString(); }
        }

        public string Name
        {
            get { return _schemaRow[2].ToString(); }
        }

        /// <summary>
        /// The command holding the parameters of a stored procedure or table function; set by
        /// GetSchema, null for tables and views.
        /// </summary>
        public DbCommand DbCommand
        {
            get { return _dbCommand; }
        }

        /// <summary>
        /// Asks the schema provider for the columns of this object. A database error is reported
        /// as a DataAccessException, which the wizard shows as a message.
        /// </summary>
        public DataTable GetSchema(SchemaProvider schemaProvider)
        {
            try
            {
                return (DataTable)_dataType.AcceptVisitor(new SchemaLoadingVisitor(schemaProvider), this);
            }
            catch (DbException ex)
            {
                throw new DataAccessException(ex, "UIControl.QueryBuilder.QueryBuilderTable.SQLErrorWhenGettingSchema");
            }
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(Schema) ? Name : string.Format("{0}.{1}", Schema, Name);
        }

        private sealed class SchemaLoadingVisitor : IQueryDataTypeVisitor
        {
            private SchemaProvider _schemaProvider;

            public SchemaLoadingVisitor(SchemaProvider schemaProvider)
            {
                _schemaProvider = schemaProvider;
            }

            public object VisitingTableType(QueryDataType dataType, object visitorSpecificData)
            {
                QueryBuilderTable table = (QueryBuilderTable)visitorSpecificData;
                return _schemaProvider.GetTableSchema(table.Schema, table.Name);
            }

            public object VisitingViewType(QueryDataType dataType, object visitorSpecificData)
            {
                return VisitingTableType(dataType, visitorSpecificData);
            }

            public object VisitingStoredProcedureType(QueryDataType dataType, object visitorSpecificData)
            {
                QueryBuilderTable table = (QueryBuilderTable)visitorSpecificData;
                table._dbCommand = _schemaProvider.GetStoredProcedureParameters(table.Schema, table.Name);
                return _schemaProvider.GetStoredProcedureSchema(table._dbCommand);
            }

            public object VisitingTableFunctionType(QueryDataType dataType, object visitorSpecificData)
            {
                QueryBuilderTable table = (QueryBuilderTable)visitorSpecificData;
                table._dbCommand = _schemaProvider.GetTableValuedFunctionParameters(table.Schema, table.Name);
                return _schemaProvider.GetTableValuedFunctionSchema(table._dbCommand);
            }
        }
    }
}
