/*
 * Prepares a SQL Server instance through T-SQL sent over connections built from
 * Properties.Settings.Default.ConnectionString, with each method opening and closing its own
 * connection. One part creates a SQL login from the static name and password fields if it is
 * missing. Another grants CREATE ANY DATABASE to the login that matches the local built-in Users
 * group SID. A third reads the instance LoginMode registry value through a temporary scalar
 * function and rewrites it when it equals 1. No call order is enforced, and the only shared state
 * is the two read-only credential fields.
 */
using System;
using System.Text;
using System.Security.Principal;
using System.Data.SqlClient;

namespace TorriRa.Sdk
{
    /// <summary>
    /// Various utilities that concerns SQL Server.
    /// </summary>
    public static class SQLServerUtils
    {
        /// <summary>
        /// These read the private read-only fields at the end of the class, so other code in the
        /// assembly sees the same values used to create the login.
        /// </summary>
        internal static String RemoteUserName { get { return _remoteUserName; } }
        internal static String RemotePassword { get { return _remotePassword; } } 
        
        public static void CreateRemoteLoginUser()
        {
            using (SqlConnection conn = new SqlConnection(Properties.Settings.Default.ConnectionString))
            {
                conn.Open();
                using (SqlCommand cmd = conn.CreateCommand())
                {
                    //create login....
                    cmd.CommandText =
                        "IF NOT EXISTS (" +
                            "SELECT 1 FROM SYS.SQL_LOGINS WHERE name = '" +
                            _remoteUserName.Replace("'", "''") + "') " +
                        "CREATE LOGIN [" + _remoteUserName.Replace("]", "]]") + "] " +
                        "WITH PASSWORD=N'" + _remotePassword.Replace("'", "''") + "', " +
                        "CHECK_EXPIRATION=OFF, CHECK_POLICY=OFF";
                    // IF NOT EXISTS makes repeat calls do nothing once the login exists. Quotes
                    // are doubled inside string literals and closing brackets inside the bracketed
                    // name, so each value stays a single token. With CHECK_EXPIRATION and
                    // CHECK_POLICY off, the password neither expires nor is checked against the
                    // Windows password policy.
                    cmd.ExecuteNonQuery();
                }
            }
        }

        public static void SetupPermissionsForBuiltInUsers()
        {
            using (SqlConnection conn = new SqlConnection(Properties.Settings.Default.ConnectionString))
            {
                conn.Open();
                using (SqlCommand cmd = conn.CreateCommand())
                {
                    // Cannot use parameterized query as follows:
                    // GRANT CREATE ANY DATABASE TO @builtinUsersName
                    //      : Error 102 : Incorrect syntax near '@builtinUsersName'.
                    cmd.CommandText = "GRANT CREATE ANY DATABASE TO [" + GetBuiltinUsersName().Replace("]", "]]") + "]";
                    // GetBuiltinUsersName opens a second connection while this one is still open.
                    // If it finds no matching login it throws InvalidOperationException, and the
                    // GRANT is never sent.
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Returns the name of the server login whose SID equals the local built-in Users group
        /// SID, which is the name under which SQL Server knows that group.
        /// </summary>
        internal static String GetBuiltinUsersName()
        {
            using (SqlConnection conn = new SqlConnection(Properties.Settings.Default.ConnectionString))
            {
                conn.Open();
                using (SqlCommand cmd = conn.CreateCommand())
                {
                    SecurityIdentifier builtinUsersSid = new SecurityIdentifier(
                            WellKnownSidType.BuiltinUsersSid, null);
                    byte[] data = new byte[builtinUsersSid.BinaryLength];
                    builtinUsersSid.GetBinaryForm(data, 0);

                    // Cannot use parameterized query as follows:
                    // select [sid],[name] from sys.syslogins where 
                    // sid = @builtinUsersSid
                    cmd.CommandText =
                        "select [sid],[name] from sys.syslogins where " +
                        "sid=0x" + Utils.ConvertToHexadecimalString(data);
                    // The SID bytes are written as a hexadecimal binary literal in the filter. For
                    // example, bytes {0x01, 0x02, 0x0A} become sid=0x01020A.
                    using (SqlDataReader dr = cmd.ExecuteReader())
                    {
                        // Only the first row is read, and column 1 is [name]. When there are no
                        // rows, an InvalidOperationException with no message is thrown.
                        if (dr.HasRows && dr.Read())
                        {
                            return dr.GetString(1);
                        }
                        else
                        {
                            throw new InvalidOperationException();
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Returns true only when LoginMode was read as 1 and has now been written as 2. Any other
        /// value leaves the registry untouched and returns false.
        /// </summary>
        public static bool UpdateSQLServerAuthenticationMode()
        {
            using (SqlConnection conn = new SqlConnection(Properties.Settings.Default.ConnectionString))
            {
                conn.Open();
                using (SqlCommand cmd = conn.CreateCommand())
                {
                    const int REG_DWORD_WINDOWS_AUTHENTICATION = 1;

                    // CREATE FUNCTION fails if the object already exists, so an earlier copy is
                    // dropped first to let the method run again. The function is created in the
                    // connection's database and stays there afterwards.
                    cmd.CommandText = "if object_id('dbo.fn_SQLServerAuthenCheck') is not null drop function dbo.fn_SQLServerAuthenCheck";
                    cmd.ExecuteNonQuery();

                    // The function wraps xp_instance_regread so that the registry value comes back
                    // as an int that a SELECT, and so ExecuteScalar, can return.
                    cmd.CommandText = "create function dbo.fn_SQLServerAuthenCheck() " +
                                    "returns int as " +
                                    "begin declare @mode int exec master.dbo.xp_instance_regread N'HKEY_LOCAL_MACHINE'," +
                                    "N'Software\\Microsoft\\MSSQLServer\\MSSQLServer',N'LoginMode', @mode output, 'no_output' return @mode end";
                    cmd.ExecuteNonQuery();

                    // Now check whether we are still in Windows authentication mode or not.

                    cmd.CommandText = "select fn_SQLServerAuthenCheck = dbo.fn_SQLServerAuthenCheck()";
                    // ExecuteScalar yields a boxed int, and Equals compares it with a boxed 1. A
                    // NULL function result comes back as DBNull, which never equals 1, so the
                    // method returns false.
                    if (cmd.ExecuteScalar().Equals(REG_DWORD_WINDOWS_AUTHENTICATION))
                    {
                        cmd.CommandText =
                            "EXEC xp_instance_regwrite N'HKEY_LOCAL_MACHINE', N'Software\\Microsoft\\MSSQLServer\\MSSQLServer', N'LoginMode', REG_DWORD, 2";
                        cmd.ExecuteNonQuery();
                        return true;
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// Static readonly fields are set before the class is first used, even though they are
        /// declared after the methods that read them.
        /// </summary>
        private static readonly String _remoteUserName = "RemoteUser";
        private static readonly String _remotePassword = "<REMOTE_USER_PASSWORD>";
    }
}
