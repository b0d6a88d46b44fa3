using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Diagnostics;
using TorriRa.Logging;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.DataAccess;

namespace TorriRa.RDLReportEngine.DataAccess
{
    /// <summary>
    /// used to shortcut the setting or getting of certain values from a connection string.
    /// Typically used for when the user selects a different server, user, database, etc.  This class 
    /// saves you from knowing about the tag names or how to set up a proper connection string.
    /// </summary>
    abstract class ConnectionStringHelperImpl : ConnectionStringHelper
    {
        /// <summary>
        /// Shared by all subclasses; ProviderTag in the SQL Server helper logs through it.
        /// </summary>
        static internal readonly ILogger LOGGER = SDK.GetLogger(typeof(ConnectionStringHelperImpl));

        private DbDataProvider _dp;
        public DbDataProvider Getdp
        {
            get { return _dp; }
            protected set { _dp = value; }
        }
        /// <summary>
        /// Reused on every get and set. It is reloaded from the data source each time, so it never
        /// holds state between calls, but concurrent calls would clash.
        /// </summary>
        private DbConnectionStringBuilder _csb;

        /// <summary>
        /// internal constructor.  Users are expected to use factory method in DataProvider.CreateConnectionStringHelper
        /// </summary>
        /// <param name="dp"></param>
        internal ConnectionStringHelperImpl(DbDataProviderBaseImpl dp)
        {
            _dp = dp;
            // The builder comes from the provider's own factory, so keyword names and value types
            // follow that provider.
            _csb = _dp.Factory.CreateConnectionStringBuilder();
        }

        /// <summary>
        /// implement in children
        /// </summary>
        internal abstract bool IntegratedSecurity { get; set; }

        /// <summary>
        /// implement in children
        /// </summary>
        internal abstract string ProviderTag { get; }

        /// <summary>
        /// implement in children
        /// </summary>
        internal abstract string ServerTag { get; }

        /// <summary>
        /// implement in children
        /// </summary>
        internal abstract string DatabaseTag { get; }

        /// <summary>
        /// implement in children
        /// </summary>
        internal abstract string UserNameTag { get; }

        /// <summary>
        /// implement in children
        /// </summary>
        internal abstract string PasswordTag { get; }

        /// <summary>
        /// implement in children
        /// </summary>
        internal abstract string IntegratedSecurityTag { get; }

        /// <summary>
        /// Get or Set the Provider in the connection string. Returns empty string when value is not set.
        /// </summary>
        public override string Provider
        {
            [DebuggerStepThrough]
            get
            {
                // Getters return String.Empty for a missing key, a non-string value or a failed
                // evaluation, so an empty result does not mean the key is present.
                object val = getHelper(ProviderTag);
                if (val is string)
                    return (string)val;
                else
                    return String.Empty;
            }
            [DebuggerStepThrough]
            set
            {
                setHelper(ProviderTag, value);
            }
        }

        /// <summary>
        /// Get or Set the server in the connection string. Returns empty string when value is not set.
        /// </summary>
        public override string Server
        {
            [DebuggerStepThrough]
            get
            {
                object val = getHelper(ServerTag);
                if (val is string)
                    return (string)val;
                else
                    return String.Empty;
            }
            [DebuggerStepThrough]
            set
            {
                setHelper(ServerTag, value);
            }
        }

        /// <summary>
        /// Get or Set the Database in the connection string.  Returns empty string when value is not set.
        /// </summary>
        public override string Database
        {
            [DebuggerStepThrough]
            get
            {
                object val = getHelper(DatabaseTag);
                if (val is string)
                    return (string)val;
                else
                    return String.Empty;
            }
            [DebuggerStepThrough]
            set
            {
                setHelper(DatabaseTag, value);
            }
        }

        /// <summary>
        /// Get or Set the UserName in the connection string.  Returns empty string when value is not set.
        /// </summary>
        public override string UserName
        {
            [DebuggerStepThrough]
            get
            {
                object val = getHelper(UserNameTag);
                if (val is string)
                    return (string)val;
                else
                    return String.Empty;
            }
            [DebuggerStepThrough]
            set
            {
                setHelper(UserNameTag, value);
            }
        }

        /// <summary>
        /// Get or Set the Password in the connection string.  Returns empty string when value is not set.
        /// </summary>
        public override string Password
        {
            [DebuggerStepThrough]
            get
            {
                object val = getHelper(PasswordTag);
                if (val is string)
                    return (string)val;
                else
                    return String.Empty;
            }
            [DebuggerStepThrough]
            set
            {
                setHelper(PasswordTag, value);
            }
        }

        /// <summary>
        /// Raw value of the integrated security key, or null when missing or unreadable. Subclasses
        /// convert it to bool.
        /// </summary>
        internal object IntegratedSecurityHelper
        {
            [DebuggerStepThrough]
            get
            {
                return getHelper(IntegratedSecurityTag);
            }
            [DebuggerStepThrough]
            set
            {
                setHelper(IntegratedSecurityTag, value);
            }
        }

        /// <summary>
        /// Re-evaluates the current connect string on every call, so the read always reflects the
        /// latest expression source. Errors are logged and turn into null rather than being raised.
        /// </summary>
        private object getHelper(string tag)
        {
            try
            {
                string connectionString = (string)Getdp.DataSource.CurrentConnectionProperties.ConnectString.Evaluate();
                try
                {
                    // Assigning the string makes the builder parse it; bad syntax raises
                    // ArgumentException, caught below.
                    _csb.ConnectionString = connectionString;
                    object result = null; 
                    if (_csb.TryGetValue(tag, out result) == true)
                        return result;

                }
                catch (ArgumentException e)
                {
                    LOGGER.Error("bad connection string syntax.", e);
                }
            }
            catch (Exception ex)
            {
                LOGGER.Error("Unable to evaluate connection string.", ex);
            }
            return null;
        }

        /// <summary>
        /// Reads the current string, changes one key, and writes it back. Failures are only logged,
        /// so a setter can silently leave the string unchanged.
        /// </summary>
        private void setHelper(string tag, object value)
        {
            try
            {
                string connectionString = (string)Getdp.DataSource.CurrentConnectionProperties.ConnectString.Evaluate();
                try
                {
                    _csb.ConnectionString = connectionString;
                    // The builder may normalize keyword names and spacing, so connectStr can
                    // differ in text from the source even when no value changes.
                    _csb[tag] = value;
                    string connectStr = _csb.ToString();
                    // Writes back only on a real change, ignoring case, so setting the same value
                    // does not trigger validation or mark the report changed.
                    if(!String.Equals(Getdp.DataSource.CurrentConnectionProperties.ConnectString.Source,connectStr,StringComparison.InvariantCultureIgnoreCase))
                        Getdp.DataSource.CurrentConnectionProperties.ConnectString.SetSourceAndValidate(connectStr);
                }
                catch (ArgumentException e)
                {
                    LOGGER.Error("bad connection string syntax.", e);
                }
            }
            catch (Exception ex)
            {
                LOGGER.Error("Unable to evaluate connection string.", ex);
            }
        }
    }

    /// <summary>
    /// The concrete class which must be overidden for each DBMS being used
    /// </summary>
    class SqlServerConnectionStringHelper : ConnectionStringHelperImpl
    {
        /// <summary>
        /// internal constructor.  Users are expected to use factory method in DataProvider.CreateConnectionStringHelper
        /// </summary>
        /// <param name="dp"></param>
        internal SqlServerConnectionStringHelper(DbDataProviderBaseImpl dp)
            : base(dp)
        {
        }


        /// <summary>
        /// Get or set whether to use Integrated Security in the connection string.
        /// </summary>
        internal override bool IntegratedSecurity
        {
            [DebuggerStepThrough]
            get
            {
                object val = IntegratedSecurityHelper;
                // Reads as false if the key is missing or the string cannot be read.
                return val is bool && (bool)val;
            }
            [DebuggerStepThrough]
            set
            {
                IntegratedSecurityHelper = value;
            }
        }

        /// <summary>
        /// MSSQL doesnt require a provider tag by default
        /// </summary>
        internal override string ProviderTag
        {
            // SQL Server has no provider keyword. Provider therefore logs this error on each use
            // and looks up an empty key.
            get
            {
                LOGGER.Error("SqlServer does use a Provider" );
				return String.Empty;
            }
        }
        /// <summary>
        /// This would get the value of Server from the connection string.  Get and set the full connection string to get and set the server.
        /// </summary>
        internal override string ServerTag
        {
            [DebuggerStepThrough]
            get { return "Data Source"; }
        }

        /// <summary>
        ///  This would get the value of Database from the connection string.  Get and set the full connection string to get and set the database.
        /// </summary>
        internal override string DatabaseTag
        {
            [DebuggerStepThrough]
            get { return "Initial Catalog"; }
        }

        /// <summary>
        /// This would get the value of UserName from the connection string.  Get and set the full connection string to get and set the user name.
        /// </summary>
        internal override string UserNameTag
        {
            [DebuggerStepThrough]
            get { return "User ID"; }
        }

        /// <summary>
        /// This would get the value of Password from the connection string.  Get and set the full connection string to get and set the password.
        /// </summary>
        internal override string PasswordTag
        {
            [DebuggerStepThrough]
            get { return "Password"; }
        }

        /// <summary>
        /// This would get the value of IntegratedSecurity from the connection string.  Get and set the full connection string to get and set the integrated security.
        /// </summary>
        internal override string IntegratedSecurityTag
        {
            [DebuggerStepThrough]
            get { return "Integrated Security"; }
        }
    }

    /// <summary>
    /// The concrete class which must be overidden for each DBMS being used
    /// </summary>
    class OdbcAndOleDbConnectionStringHelper : ConnectionStringHelperImpl
    {
        /// <summary>
        /// internal constructor.  Users are expected to use factory method in DataProvider.CreateConnectionStringHelper
        /// </summary>
        /// <param name="dp"></param>
        internal OdbcAndOleDbConnectionStringHelper(DbDataProviderBaseImpl dp)
            : base(dp)
        {
        }


        /// <summary>
        /// Get or set whether to use Integrated Security in the connection string.
        /// </summary>
        internal override bool IntegratedSecurity
        {
            [DebuggerStepThrough]
            get
            {
                object val = IntegratedSecurityHelper;
                // Only "Yes", in any case, counts as true. Values such as "true" or "SSPI" read as
                // false, and a missing key gives false.
                return ( string.Compare((string)val, "Yes" , true) == 0 );
            }
            [DebuggerStepThrough]
            set
            {
                // Writes "Yes" or "No", the form the getter recognizes.
                object val = value ? "Yes" : "No";
                IntegratedSecurityHelper = val;
            }
        }

        /// <summary>
        /// This would get the value of Provider from the connection string.  Get and set the full connection string to get and set the provider.
        /// </summary>
        internal override string ProviderTag
        {
            [DebuggerStepThrough]
            get { return "Provider"; }
        }
        /// <summary>
        /// This would get the value of Server from the connection string.  Get and set the full connection string to get and set the server.
        /// </summary>
        internal override string ServerTag
        {
            [DebuggerStepThrough]
            get { return "Data Source"; }
        }

        /// <summary>
        /// This would get the value of Database from the connection string.  Get and set the full connection string to get and set the database.
        /// </summary>
        internal override string DatabaseTag
        {
            [DebuggerStepThrough]
            get { return "Database"; }
        }

        /// <summary>
        /// This would get the value of UserName from the connection string.  Get and set the full connection string to get and set the user name.
        /// </summary>
        internal override string UserNameTag
        {
            [DebuggerStepThrough]
            get { return "User ID"; }
        }

        /// <summary>
        /// This would get the value of Password from the connection string.  Get and set the full connection string to get and set the password.
        /// </summary>
        internal override string PasswordTag
        {
            [DebuggerStepThrough]
            get { return "Password"; }
        }

        /// <summary>
        /// This would get the value of IntegratedSecurity from the connection string.  Get and set the full connection string to get and set the integrated security.
        /// </summary>
        internal override string IntegratedSecurityTag
        {
            [DebuggerStepThrough]
            get { return "Trusted_Connection"; }
        }

    }
}
