/*
 * A shared fixture makes sure a server is listening on the configured port and starts
 * stubs/SqlServer/start.sh when nothing answers. It then points NTLM_USER_FILE at credentials and
 * offers helpers to open connections and run scalar queries. The xUnit collection gives all test
 * classes in it one fixture, so the script runs at most once per test run. The tests drive
 * SqlClient against that server: integrated and SQL logins, parameterised queries, stored
 * procedure calls backed by PostgreSQL functions, and GetSchema. Each test instance adds an
 * eight-character GUID suffix to the names of objects it creates, so reruns do not collide.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using Xunit;

namespace TorriRa.Tests
{
    /// <summary>
    /// Starts the SQL Server stand-in (stubs/SqlServer/start.sh) unless one already answers.
    /// TORRIRA_SQL_SERVER names its data source; by default the named instance the core's settings
    /// use, which the client finds through the stand-in's SQL Browser answer.
    /// </summary>
    public sealed class SqlServerStandInFixture
    {
        /// <summary>
        /// A named instance is found through the server's SQL Browser answer, not through the port
        /// probed below.
        /// </summary>
        public readonly string DataSource = Environment.GetEnvironmentVariable("TORRIRA_SQL_SERVER") ?? @"localhost\SQLEXPRESS";

        /// <summary>
        /// The public constructor chains to the private one so CallerFilePath fills in this source
        /// file's path at compile time.
        /// </summary>
        public SqlServerStandInFixture() : this(null) { }

        private SqlServerStandInFixture(string unused, [CallerFilePath] string source = "")
        {
            string run = Environment.GetEnvironmentVariable("TORRIRA_SQL_RUN") ?? "/tmp/torrira-sqlserver";
            // int.Parse throws when TORRIRA_SQL_PORT is set to a non-number.
            int port = int.Parse(Environment.GetEnvironmentVariable("TORRIRA_SQL_PORT") ?? "1433");
            if (!Answers(port))
            {
                // Two levels up from the test project's folder reaches the repository root, which
                // holds stubs/SqlServer.
                string script = Path.Combine(Path.GetDirectoryName(source), "..", "..", "stubs", "SqlServer", "start.sh");
                using (var p = Process.Start(new ProcessStartInfo("bash", "\"" + script + "\"") { UseShellExecute = false }))
                {
                    p.WaitForExit();
                    // A nonzero exit makes fixture construction fail, which fails every test in
                    // the collection.
                    Assert.Equal(0, p.ExitCode);
                }
            }
            // the credentials integrated security sends under Mono (NTLM through gss-ntlmssp)
            if (Environment.GetEnvironmentVariable("NTLM_USER_FILE") == null)
                Environment.SetEnvironmentVariable("NTLM_USER_FILE", Path.Combine(run, "ntlm_user"));
        }

        /// <summary>
        /// A successful TCP connect on loopback counts as a running server; SocketException means
        /// nothing is listening, and other exceptions propagate.
        /// </summary>
        private static bool Answers(int port)
        {
            try { using (new TcpClient("127.0.0.1", port)) return true; }
            catch (SocketException) { return false; }
        }

        public SqlConnection Integrated() => Open("Data Source=" + DataSource + ";Integrated Security=True");

        public SqlConnection Open(string connectionString)
        {
            // Pooling=false makes each Open create a new physical connection, so every login and
            // password is actually checked.
            var c = new SqlConnection(connectionString + ";Pooling=false");
            c.Open();
            return c;
        }

        /// <summary>
        /// ExecuteScalar returns the first column of the first row.
        /// </summary>
        public static object Scalar(SqlConnection c, string sql) => new SqlCommand(sql, c).ExecuteScalar();
    }

    /// <summary>One stand-in fixture for every test class that needs it, so only one starts it.</summary>
    [CollectionDefinition(Name)]
    public sealed class SqlServerStandInCollection : ICollectionFixture<SqlServerStandInFixture>
    {
        /// <summary>
        /// The collection attribute and the definition share this name, which ties the test class
        /// to the fixture.
        /// </summary>
        public const string Name = "SQL Server stand-in";
    }

    [Collection(SqlServerStandInCollection.Name)]
    public class SqlServerStandInTests
    {
        private readonly SqlServerStandInFixture _server;
        /// <summary>
        /// xUnit creates a new instance per test, so each test gets its own eight hex characters.
        /// </summary>
        private readonly string _suffix = Guid.NewGuid().ToString("N").Substring(0, 8);

        public SqlServerStandInTests(SqlServerStandInFixture server) { _server = server; }

        [Fact]
        public void IntegratedSecurityRunsParameterizedQueryInPostgreSql()
        {
            using (var c = _server.Integrated())
            {
                // version() reports PostgreSQL, showing the SQL Server client is served by a
                // PostgreSQL backend.
                Assert.StartsWith("PostgreSQL", (string)SqlServerStandInFixture.Scalar(c, "SELECT version()"));
                string table = "[Parts_" + _suffix + "]";
                new SqlCommand("CREATE TABLE " + table + " (Id int, [Name] nvarchar(40), Price decimal(9,2))", c).ExecuteNonQuery();
                var insert = new SqlCommand("INSERT INTO " + table + " VALUES (@id, @name, @price)", c);
                insert.Parameters.Add("@id", SqlDbType.Int);
                insert.Parameters.Add("@name", SqlDbType.NVarChar, 40);
                // Precision 9 matches the decimal(9,2) column.
                insert.Parameters.Add("@price", SqlDbType.Decimal).Precision = 9;
                // One command is reused with new parameter values for each row; each execution
                // must affect exactly one row.
                foreach (var row in new[] { (1, "bolt", 0.25m), (2, "nut", 0.10m), (3, "gear", 4.50m) })
                {
                    insert.Parameters["@id"].Value = row.Item1;
                    insert.Parameters["@name"].Value = row.Item2;
                    insert.Parameters["@price"].Value = row.Item3;
                    Assert.Equal(1, insert.ExecuteNonQuery());
                }
                // Rows under 1.00 are bolt 0.25 and nut 0.10. Ordered by price descending, TOP (1)
                // gives bolt, and Twice is 0.50. The bracketed column name must keep its case.
                var query = new SqlCommand("SELECT TOP (1) [Name], Price * 2 AS Twice FROM " + table + " WHERE Price < @max ORDER BY Price DESC", c);
                query.Parameters.AddWithValue("@max", 1m);
                using (var r = query.ExecuteReader())
                {
                    Assert.True(r.Read());
                    Assert.Equal("Name", r.GetName(0));
                    Assert.Equal("bolt", r.GetString(0));
                    Assert.Equal(0.50m, r.GetDecimal(1));
                    Assert.False(r.Read());
                }
            }
        }

        [Fact]
        public void SqlLoginConnectsWithItsPasswordOnly()
        {
            string login = "Reader_" + _suffix;
            using (var c = _server.Integrated())
                new SqlCommand("IF NOT EXISTS (SELECT 1 FROM SYS.SQL_LOGINS WHERE name = '" + login + "') CREATE LOGIN [" + login + "] WITH PASSWORD=N'pw-" + _suffix + "', CHECK_EXPIRATION=OFF, CHECK_POLICY=OFF", c).ExecuteNonQuery();
            string cs = "Data Source=" + _server.DataSource + ";User ID=" + login + ";Password=";
            using (var c = _server.Open(cs + "pw-" + _suffix))
                Assert.Equal(login.ToLowerInvariant(), SqlServerStandInFixture.Scalar(c, "SELECT current_user"));
            var e = Assert.Throws<SqlException>(() => _server.Open(cs + "wrong"));
            // 18456 is SQL Server's error number for a failed login.
            Assert.Equal(18456, e.Number);
        }

        [Fact]
        public void StoredProcedureCallReachesPostgreSqlFunction()
        {
            string fn = "parts_above_" + _suffix;
            using (var c = _server.Integrated())
            {
                // With min_id 4, generate_series gives 5, 6 and 7, whose squares are 25, 36 and
                // 49.
                new SqlCommand("CREATE FUNCTION dbo." + fn + "(min_id int) RETURNS TABLE (id int, square int) LANGUAGE sql AS " +
                    "'SELECT g, g * g FROM generate_series(min_id + 1, min_id + 3) AS g'", c).ExecuteNonQuery();
                var cmd = new SqlCommand("dbo." + fn, c) { CommandType = CommandType.StoredProcedure };
                // DeriveParameters asks the server for the procedure's parameters; exactly one
                // must be an input, named and typed after min_id.
                SqlCommandBuilder.DeriveParameters(cmd);
                var input = cmd.Parameters.Cast<SqlParameter>().Single(p => p.Direction == ParameterDirection.Input);
                Assert.Equal("@min_id", input.ParameterName);
                Assert.Equal(SqlDbType.Int, input.SqlDbType);
                input.Value = 4;
                using (var r = cmd.ExecuteReader())
                {
                    // Read is asserted for each of the three rows before its square is taken.
                    var squares = Enumerable.Range(0, 3).Select(_ => { Assert.True(r.Read()); return r.GetInt32(1); }).ToArray();
                    Assert.Equal(new[] { 25, 36, 49 }, squares);
                }
            }
        }

        [Fact]
        public void GetSchemaDatabasesListsCreatedDatabase()
        {
            string db = "Repo_" + _suffix;
            using (var c = _server.Integrated())
            {
                // The database is created only if absent, and dropped in finally even when the
                // assertions fail.
                new SqlCommand("IF NOT EXISTS (SELECT 1 FROM SYS.DATABASES WHERE name = '" + db + "') CREATE DATABASE [" + db + "]", c).ExecuteNonQuery();
                try
                {
                    DataTable dt = c.GetSchema("Databases");
                    // The created name is matched ignoring case because the server may change its
                    // case; master is matched exactly.
                    Assert.Contains(dt.Rows.Cast<DataRow>(), r => db.Equals((string)r["database_name"], StringComparison.OrdinalIgnoreCase));
                    Assert.Contains(dt.Rows.Cast<DataRow>(), r => "master".Equals(r["database_name"]));
                }
                finally
                {
                    new SqlCommand("DROP DATABASE [" + db + "]", c).ExecuteNonQuery();
                }
            }
        }
    }
}
