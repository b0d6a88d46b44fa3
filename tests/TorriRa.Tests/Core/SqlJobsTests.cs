/*
 * Runs the core's SQL Server helpers against the fixture's server. Each test instance creates its
 * own table, with a random suffix and four rows, in the constructor and drops it in Dispose, so
 * tests never share rows. Data sources are added through AddDataSourceCommand as the designer
 * does. The SQLServerUtils tests first point the core's ConnectionString setting at the same
 * server. The Collection attribute keeps these tests from running in parallel with other classes
 * in that xUnit collection.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;
using TorriRa.Sdk;
using TorriRa.Sdk.Commands;
using Xunit;
using DataRow = System.Data.DataRow;

namespace TorriRa.Tests.Core
{
    /// <summary>
    /// The core's SQL Server jobs against the stand-in (stubs/SqlServer), joined the way the
    /// designer joins them.
    /// </summary>
    [Collection(SqlServerStandInCollection.Name)]
    public class SqlJobsTests : IDisposable
    {
        private readonly SqlServerStandInFixture _server;
        private readonly string _table = "Parts_" + Guid.NewGuid().ToString("N").Substring(0, 8);

        public SqlJobsTests(SqlServerStandInFixture server)
        {
            _server = server;
            using (SqlConnection c = _server.Integrated())
            {
                new SqlCommand("CREATE TABLE dbo.[" + _table + "] (Id int PRIMARY KEY, [Name] nvarchar(40), Price decimal(9,2))", c).ExecuteNonQuery();
                // The rows the later tests rely on: Ids 2 and 4 are the nuts priced below 1, and
                // Id 3 is the gear at 4.50.
                new SqlCommand("INSERT INTO dbo.[" + _table + "] VALUES (1, 'bolt', 0.25), (2, 'nut', 0.10), (3, 'gear', 4.50), (4, 'nut', 0.12)", c).ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            using (SqlConnection c = _server.Integrated())
                new SqlCommand("DROP TABLE dbo.[" + _table + "]", c).ExecuteNonQuery();
        }

        /// <summary>A report with one SQL data source on the stand-in, added through the core's command.</summary>
        private DataSource AddDataSource(Report report)
        {
            string connection = "Data Source=" + _server.DataSource + ";Initial Catalog=master;Integrated Security=True";
            DataSource source = ReportItemFactory.CreateDataSource("Stand-in", "StandIn", DataProviderType.SQL, connection);
            source.ConnectionProperties.IntegratedSecurity = true;
            new CommandManager().DoCommand(new AddDataSourceCommand(report, source));
            return source;
        }

        [Fact]
        public void DataSetFieldsAndSampleDataComeFromTheTable()
        {
            Report report = SDK.CreateReport();
            DataSource source = AddDataSource(report);
            TorriRa.RDL.DataSet parts = ReportItemFactory.CreateDataSet("Parts", "Parts", source.Name, "SELECT Id, Name, Price FROM " + _table + " ORDER BY Id", CommandType.Text);
            report.DataSets.Add(parts);

            // UpdateFields fills the fields from the query's result columns, one per column, each
            // with its .NET type name; here the decimal(9,2) Price becomes System.Decimal.
            parts.UpdateFields();

            Assert.Equal(new[] { "Id", "Name", "Price" }, parts.Fields.Cast<Field>().Select(f => f.DataField).ToArray());
            Assert.Equal(typeof(decimal).FullName, parts.Fields["Price"].TypeName);
            // Sample rows come back in the query's ORDER BY Id order, so both nuts appear.
            DataTable sample = parts.Fields["Name"].GetSampleData();
            Assert.Equal(new[] { "bolt", "nut", "gear", "nut" }, sample.Rows.Cast<DataRow>().Select(r => (string)r["Name"]).ToArray());
            Assert.Equal("SELECT Id, Name, Price FROM " + _table + " ORDER BY Id", parts.Query.CommandText.Source);
        }

        [Fact]
        public void SchemaProviderListsTablesAndColumns()
        {
            Report report = SDK.CreateReport();
            DataSource source = AddDataSource(report);

            var schema = source.DbDataProvider.GetSchemaProvider();

            // Single fails if the table is missing or listed twice.
            DataRow table = schema.GetTables().Rows.Cast<DataRow>().Single(r => _table.Equals(r["table_name"]));
            Assert.Equal("dbo", table["table_schema"]);
            DataTable columns = schema.GetTableSchema("dbo", _table);
            Assert.Equal(new[] { "Id", "Name", "Price" }, columns.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray());
            Assert.Equal(new[] { typeof(int), typeof(string), typeof(decimal) }, columns.Columns.Cast<DataColumn>().Select(c => c.DataType).ToArray());
        }

        [Fact]
        public void WindowsOnlyLoginModeIsSwitchedToMixedOnce()
        {
            const string Key = "N'HKEY_LOCAL_MACHINE', N'Software\\Microsoft\\MSSQLServer\\MSSQLServer', N'LoginMode'";
            // Writes 1 to LoginMode first, so the test starts in the Windows-only mode its name
            // refers to.
            using (SqlConnection c = _server.Integrated())
                new SqlCommand("EXEC xp_instance_regwrite " + Key + ", REG_DWORD, 1", c).ExecuteNonQuery();
            CoreSettingsNameTheStandIn();

            // The first call changes the mode and returns true; the second finds the mode already
            // changed and returns false.
            Assert.True(SQLServerUtils.UpdateSQLServerAuthenticationMode());
            Assert.False(SQLServerUtils.UpdateSQLServerAuthenticationMode());

            // the helper function the method leaves behind reads the mode it wrote
            using (SqlConnection c = _server.Integrated())
                Assert.Equal(2, SqlServerStandInFixture.Scalar(c, "SELECT dbo.fn_SQLServerAuthenCheck()"));
        }

        [Fact]
        public void SetupStepsRunInDoConfigurationsOrder()
        {
            CoreSettingsNameTheStandIn();

            // The results of these steps are not checked, only the grant they leave behind.
            SQLServerUtils.SetupPermissionsForBuiltInUsers();
            SQLServerUtils.CreateRemoteLoginUser();
            SQLServerUtils.UpdateSQLServerAuthenticationMode();

            // the grant went to the login with the BUILTIN\Users SID (S-1-5-32-545)
            using (SqlConnection c = _server.Integrated())
                Assert.Equal(true, SqlServerStandInFixture.Scalar(c, "SELECT rolcreatedb FROM pg_roles WHERE rolname = 'builtin\\users'"));
        }

        [Fact]
        public void RightsFilterHoldsForEveryBranchOfTheQuerysOwnConditions()
        {
            MethodInfo inject = typeof(SDK).Assembly.GetType("TorriRa.Repository.Repository").GetMethod("InjectSQLIntoWhere", BindingFlags.NonPublic | BindingFlags.Static);
            // Each call injects Price < 1 into the query's WHERE, runs the result on a new
            // connection and returns the first column of every row as an int.
            Func<string, int[]> idsOf = query =>
            {
                string sql = (string)inject.Invoke(null, new object[] { query, "Price < 1" });
                using (SqlConnection c = _server.Integrated())
                using (SqlDataReader reader = new SqlCommand(sql, c).ExecuteReader())
                    return reader.Cast<System.Data.IDataRecord>().Select(r => r.GetInt32(0)).ToArray();
            };

            // The name filter alone matches Ids 2, 3 and 4, and Price < 1 drops the gear at 4.50,
            // leaving 2 and 4.
            Assert.Equal(new[] { 2, 4 }, idsOf("SELECT Id FROM dbo.[" + _table + "] WHERE Name = 'nut' OR Name = 'gear' ORDER BY Id"));
            // The subquery has a WHERE of its own, and only a filter in the outer WHERE removes Id
            // 3, so the result 2, 4 shows where the filter went.
            Assert.Equal(new[] { 2, 4 }, idsOf("SELECT Id, (SELECT 1 WHERE 1 = 1) AS One FROM dbo.[" + _table + "] WHERE Name <> 'bolt' ORDER BY Id"));
        }

        /// <summary>The core's connection setting names the same server (TORRIRA_SQL_SERVER may name another than its default).</summary>
        private void CoreSettingsNameTheStandIn()
        {
            // Settings.Default is reached by reflection, and its string indexer, named Item, sets
            // the ConnectionString value that the later calls use.
            object settings = typeof(SQLServerUtils).Assembly.GetType("TorriRa.Sdk.Properties.Settings").GetProperty("Default").GetValue(null);
            settings.GetType().GetProperty("Item", new[] { typeof(string) }).SetValue(settings, "Data Source=" + _server.DataSource + ";Integrated Security=True", new object[] { "ConnectionString" });
        }
    }
}
