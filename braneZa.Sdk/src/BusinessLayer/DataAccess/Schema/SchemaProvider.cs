/*
 * Abstract database schema reader that returns catalog lists as DataTables. For stored procedures
 * and table-valued functions, the parameter methods return a DbCommand for an owner and name, and
 * the matching schema methods take such a DbCommand.
 */
using System.Data;
using System.Data.Common;
using TorriRa.RDL;

namespace TorriRa.BusinessLayer.DataAccess.Schema
{
    public abstract class SchemaProvider
    {
        public abstract DataTable GetDatabases();

        public abstract DataTable GetTables();

        public abstract DataTable GetViews();

        public abstract DataTable GetProcedures();

        public abstract DataTable GetStoredProcedureSchema( DbCommand cmd );

        public abstract DbCommand GetStoredProcedureParameters( string spOwner, string spName );

        public abstract DataTable  GetTableValuedFunctions();

        public abstract DbCommand GetTableValuedFunctionParameters( string spOwner, string spName );

        public abstract DataTable GetTableValuedFunctionSchema( DbCommand cmd );

        public abstract DataTable GetTableSchema( string owner, string name );

        public abstract System.Data.DataSet GetDatabaseSchema();

        public abstract ForeignKeyInfoCollection getForeignKeys( DataTable dataTable );
    }
}
