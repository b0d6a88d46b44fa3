/*
 * Abstract contract for a per-data-source provider, plus the event arguments used when credentials
 * are needed. A DbDataProvider exposes an ADO.NET DbProviderFactory and hands out the schema and
 * SQL providers, name escaping and keyword checks, and server and provider enumeration. Subclasses
 * report through the CanEnumerate flags which enumerations they support. NeedCredentialsEventArgs
 * carries the data source and whether this is the first attempt, and inherits a Cancel flag from
 * CancelEventArgs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using TorriRa.Logging;
using TorriRa.BusinessLayer.DataAccess.Schema;
using TorriRa.BusinessLayer.DataAccess.Sql;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;

namespace TorriRa.BusinessLayer.DataAccess
{

    public class NeedCredentialsEventArgs : System.ComponentModel.CancelEventArgs
    {
        private DataSource _ds;
        /// <summary>
        /// Defaults to true, but the only constructor always overwrites it with the passed value.
        /// </summary>
        private bool _isFirstAttempt = true;

        /// <summary>
        /// Internal, so only code in this assembly can create these arguments.
        /// </summary>
        internal NeedCredentialsEventArgs(DataSource ds, bool isFirstAttempt)
        {
            _ds = ds;
            _isFirstAttempt = isFirstAttempt;
        }

        public DataSource DataSource
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _ds;  }
        }

        public bool IsFirstAttempt
        {
            get { return _isFirstAttempt; }
        }
    }

    public abstract class DbDataProvider : IDisposable
    {
        public abstract string ProviderNameFullyQualified { get; }

        public abstract DataProviderType ProviderName { get; }

        public abstract bool NameNeedsEscaping( string name );

        public abstract string EscapeName( string name );

        public abstract string UnEscapeName( string name );

        public abstract bool IsKeyword( string name );

        public abstract DataSource DataSource { get; }

        public abstract DbProviderFactory Factory { get; }

        public abstract ConnectionStringHelper ConnectionStringHelper { get; }

        public abstract bool CanEnumerateProviders { get; }

        public abstract bool CanEnumerateServers { get; }

        public abstract bool CanEnumerateDatabases { get; }

        public abstract DataTable GetProviderSources();

        public abstract string GetProvider( System.Data.DataRow providerSource );

        public abstract string GetProviderSourceDescription( string provider );

        public abstract int GetProviderIndex( string provider );

        public abstract List<string> GetServers();

        public abstract SchemaProvider GetSchemaProvider();

        public abstract SqlProvider GetSqlProvider();

        public abstract DbCommand ParameterizeQuery( DbCommand cmd, TorriRa.RDL.DataSet ds );

        public abstract void Dispose();
    }
}
