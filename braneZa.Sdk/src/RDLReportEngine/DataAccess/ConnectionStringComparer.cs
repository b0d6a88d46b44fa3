using System;
using System.Data.Common;
using System.Data.SqlClient;

namespace TorriRa.RDLReportEngine.DataAccess
{
    /// <summary>
    /// The Base Class for Comparing the connection strings against their defaults
    /// </summary>
    class ConnectionStringComparer
    {
        /// <summary>
        /// Builder holding the default values that a new builder is compared against.
        /// </summary>
        private DbConnectionStringBuilder _defaultCSB;
        public DbConnectionStringBuilder GetdefaultCSB
        {
            get { return _defaultCSB; }
            protected set { _defaultCSB = value; }

        }
        /// <summary>
        /// Builder holding the values to test.
        /// </summary>
        private DbConnectionStringBuilder _newCSB;
        public DbConnectionStringBuilder GetnewCSB
        {
            get { return _newCSB; }
            protected set { _newCSB = value; }
        }
        /// <summary>
        /// initialize the two connections between the New and Default
        /// </summary>
        /// <param name="defaultValues"></param>
        /// <param name="newCSB"></param>
        public ConnectionStringComparer(DbConnectionStringBuilder defaultValues, DbConnectionStringBuilder newCSB)
        {
            _defaultCSB = defaultValues;
            _newCSB = newCSB;
        }
    }

    /// <summary>
    /// MSSQL concrete child class
    /// </summary>
    class SqlServerConnectionStringComparer : ConnectionStringComparer
    {
            /// <summary>
            /// A fresh SqlConnectionStringBuilder holds only SqlClient defaults, so it serves as
            /// the baseline.
            /// </summary>
            public SqlServerConnectionStringComparer(DbConnectionStringBuilder newCSB)
                : base(new SqlConnectionStringBuilder(), newCSB)
            {
            }
        /// <summary>
        /// if a value has been set then we need to return False
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
            public bool isDefault(string key)
            {
                // The indexer throws ArgumentException for a keyword SqlClient does not know.
                Object DefaultVal = GetdefaultCSB[key];
                Object newCSB = GetnewCSB[key];
                // return if they are both the same which means it is a default
                return Object.Equals(newCSB, DefaultVal);
            }
    }
}
