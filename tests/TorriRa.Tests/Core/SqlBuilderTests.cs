/*
 * Builds SQL through the provider's SqlBuilder and checks the exact text it writes, and for one
 * statement reads the text back through the same provider's SqlParser. Each test instance gets its
 * provider from ProviderOf, which wraps a connect string for the fixture's server in a one-source
 * report. Every builder test calls Clear first, because the builder comes from the provider rather
 * than being built fresh, and the last test shows that Clear drops earlier joins and filters. Two
 * tests reach the private static EscapeParameterValue by reflection to check how parameter values
 * become SQL literals.
 */
using System;
using System.Data.SqlClient;
using System.Globalization;
using System.Reflection;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.DataAccess.Sql;
using TorriRa.RDL.DataAccess;
using Xunit;

namespace TorriRa.Tests.Core
{
    /// <summary>
    /// SQL built and read back through the SQL provider of a report's data source, the way the
    /// designer's query builder does it; name escaping asks the server (the stand-in) for its
    /// reserved words.
    /// </summary>
    public class SqlBuilderTests : IClassFixture<SqlServerStandInFixture>
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so every test gets its own provider,
        /// built from the fixture's server address.
        /// </summary>
        private readonly SqlProvider _provider;

        public SqlBuilderTests(SqlServerStandInFixture server)
        {
            _provider = ProviderOf("Data Source=" + server.DataSource + ";Integrated Security=True");
        }

        /// <summary>
        /// Builds the smallest report definition that holds one SQL data source named Sales with
        /// the given connect string, then returns the SQL provider of that source's data provider.
        /// </summary>
        internal static SqlProvider ProviderOf(string connectString)
        {
            var report = SDK.CreateReport(
                "<Report xmlns='http://schemas.microsoft.com/sqlserver/reporting/2005/01/reportdefinition'><DataSources>" +
                "<DataSource Name='Sales'><ConnectionProperties><DataProvider>SQL</DataProvider><ConnectString>" + connectString +
                "</ConnectString></ConnectionProperties></DataSource></DataSources><Body><Height>1in</Height></Body><Width>1in</Width></Report>", "Query");
            return report.DataSources["Sales"].DbDataProvider.GetSqlProvider();
        }

        [Fact]
        public void JoinedFilteredSelectIsBuiltAndParsedBackIntoItsClauses()
        {
            SqlBuilder builder = _provider.GetSqlBuilder();
            builder.Clear();
            Table orders = builder.Tables.Add("dbo", "Orders", null);
            TableField customerOfOrder = orders.Fields.Add("CustomerId", typeof(int));
            orders.Fields.Add("Order Date", typeof(DateTime));
            Table customers = builder.Tables.Add("dbo", "Customers", null);
            TableField customer = customers.Fields.Add("CustomerId", typeof(int));
            customers.Fields.Add("ValidFrom", typeof(DateTime));
            // Links Orders.CustomerId to Customers.CustomerId, which the expected text writes as
            // the ON condition of an INNER JOIN.
            builder.Relations.Add("join", customerOfOrder, customer, JoinType.InnerJoin);
            // An Equal filter on a field is written as IN over the named parameter, giving
            // (dbo.Orders.CustomerId IN (@Customer)).
            builder.Parameters.Add(customerOfOrder, RelationType.Equal, "Customer");

            string sql = builder.ToString();

            // The second CustomerId is aliased CustomerId_Expr1 so the two same-named columns stay
            // apart, and Order Date is bracketed because of its space.
            Assert.Equal("SELECT dbo.Orders.CustomerId, dbo.Orders.[Order Date], dbo.Customers.CustomerId as CustomerId_Expr1, dbo.Customers.ValidFrom " +
                "FROM dbo.Orders INNER JOIN dbo.Customers ON dbo.Orders.CustomerId = dbo.Customers.CustomerId  WHERE (dbo.Orders.CustomerId IN (@Customer))", sql);
            SqlParser parser = _provider.GetSqlParser();
            // Parse splits the statement into clauses that the getters return without their
            // keywords; with no ORDER BY, that getter yields an empty string.
            parser.Parse(sql);
            Assert.Equal("dbo.Orders.CustomerId, dbo.Orders.[Order Date], dbo.Customers.CustomerId as CustomerId_Expr1, dbo.Customers.ValidFrom", parser.GetSelectListClause());
            Assert.Equal("dbo.Orders INNER JOIN dbo.Customers ON dbo.Orders.CustomerId = dbo.Customers.CustomerId", parser.GetFromClause());
            Assert.Equal("(dbo.Orders.CustomerId IN (@Customer))", parser.GetWhereClause());
            Assert.Equal("", parser.GetOrderByClause());
        }

        [Fact]
        public void TablesAreAliasedEscapedAndCrossJoinedWhenUnrelated()
        {
            SqlBuilder builder = _provider.GetSqlBuilder();
            builder.Clear();
            // The same table is added twice. The first keeps its schema-qualified name, and the
            // second is aliased Order Details_1 with its field referenced through that alias.
            // Select is bracketed as a reserved word, and because the two tables have no relation
            // they are joined with CROSS JOIN.
            builder.Tables.Add("dbo", "Order Details").Fields.Add("Select", typeof(string));
            builder.Tables.Add("dbo", "Order Details").Fields.Add("Qty", typeof(int));

            Assert.Equal("SELECT dbo.[Order Details].[Select], [Order Details_1].Qty " +
                "FROM dbo.[Order Details] CROSS JOIN dbo.[Order Details] AS [Order Details_1]", builder.ToString());
            // a procedure is the only source of its query
            Assert.Throws<ArgumentException>(() => builder.Tables.AddStoredProcedure("dbo", "Totals"));
            // After Clear the procedure is accepted, and the builder writes only its qualified
            // name, with no SELECT.
            builder.Clear();
            builder.Tables.AddStoredProcedure("dbo", "Totals");
            Assert.Equal("dbo.Totals", builder.ToString());
        }

        [Fact]
        public void TableValuedFunctionAddedTwiceIsAliasedInTheFromClause()
        {
            SqlBuilder builder = _provider.GetSqlBuilder();
            builder.Clear();
            builder.Tables.AddTableValuedFunction("dbo", "Sales").Fields.Add("Total", typeof(int));
            TableValuedFunction sales = builder.Tables.AddTableValuedFunction("dbo", "Sales");
            sales.Fields.Add("Qty", typeof(int));
            // The parameter collection is taken from a throwaway SqlCommand. Only the second
            // instance is written with an argument list, dbo.Sales(@Year); the first instance has
            // none.
            sales.Parameters = new SqlCommand { Parameters = { new SqlParameter("@Year", 2026) } }.Parameters;

            Assert.Equal("SELECT dbo.Sales.Total, Sales_1.Qty FROM dbo.Sales CROSS JOIN dbo.Sales(@Year) AS Sales_1", builder.ToString());
        }

        [Fact]
        public void BinaryParameterValueIsWrittenAsHexLiteral()
        {
            // EscapeParameterValue is private and static, so it is found by reflection and invoked
            // with a null target; a renamed type or method makes the lookup return null and the
            // test fail.
            MethodInfo escape = typeof(SDK).Assembly.GetType("TorriRa.RDLReportEngine.DataAccess.SqlBuilderImpl").GetMethod("EscapeParameterValue", BindingFlags.NonPublic | BindingFlags.Static);

            // Each byte becomes two uppercase hex digits after 0x, so 0x0A and 0xFF give 0x0AFF.
            Assert.Equal("0x0AFF", escape.Invoke(null, new object[] { new SqlParameter("@Image", new byte[] { 0x0A, 0xFF }) }));
        }

        [Fact]
        public void DecimalParameterValueIsWrittenWithAPointWhateverTheCulture()
        {
            MethodInfo escape = typeof(SDK).Assembly.GetType("TorriRa.RDLReportEngine.DataAccess.SqlBuilderImpl").GetMethod("EscapeParameterValue", BindingFlags.NonPublic | BindingFlags.Static);
            CultureInfo culture = CultureInfo.CurrentCulture;
            // de-DE uses a comma as its decimal separator, so a culture-bound conversion would
            // give 1,5. The finally block restores the thread's culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal("1.5", escape.Invoke(null, new object[] { new SqlParameter("@Price", 1.5m) }));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void JoinsMustLinkTheirOwnTablesAndNotGoRoundInACircle()
        {
            SqlBuilder builder = _provider.GetSqlBuilder();
            builder.Clear();
            TableField a = builder.Tables.Add("dbo", "A").Fields.Add("Id", typeof(int));
            TableField b = builder.Tables.Add("dbo", "B").Fields.Add("AId", typeof(int));
            TableField c = builder.Tables.Add("dbo", "C").Fields.Add("BId", typeof(int));
            TableRelation ab = builder.Relations.Add("ab", a, b, JoinType.LeftOuter);

            // A link may only join fields of its relation's own two tables, and c belongs to
            // neither A nor B, so Add rejects it at once.
            Assert.Throws<ArgumentException>(() => ab.Links.Add(a, c));
            // The reverse relation is accepted when added; the circle it closes is only reported
            // when the SQL is written.
            builder.Relations.Add("ba", b, a, JoinType.InnerJoin);
            Assert.Throws<DataAccessException>(() => builder.ToString());
        }

        [Fact]
        public void TwoSeparateJoinsWriteAllFourTables()
        {
            SqlBuilder builder = _provider.GetSqlBuilder();
            builder.Clear();
            TableField a = builder.Tables.Add("dbo", "A").Fields.Add("Id", typeof(int));
            TableField b = builder.Tables.Add("dbo", "B").Fields.Add("AId", typeof(int));
            TableField c = builder.Tables.Add("dbo", "C").Fields.Add("Code", typeof(int));
            TableField d = builder.Tables.Add("dbo", "D").Fields.Add("CCode", typeof(int));
            builder.Relations.Add("ab", a, b, JoinType.InnerJoin);
            builder.Relations.Add("cd", c, d, JoinType.InnerJoin);

            // Each related pair forms its own join chain, and the two chains are put together with
            // CROSS JOIN.
            Assert.Equal("SELECT dbo.A.Id, dbo.B.AId, dbo.C.Code, dbo.D.CCode " +
                "FROM dbo.A INNER JOIN dbo.B ON dbo.A.Id = dbo.B.AId CROSS JOIN dbo.C INNER JOIN dbo.D ON dbo.C.Code = dbo.D.CCode", builder.ToString());
        }

        [Fact]
        public void ClearedBuilderKeepsNoJoinOrFilterOfTheLastStatement()
        {
            SqlBuilder builder = _provider.GetSqlBuilder();
            builder.Clear();
            TableField a = builder.Tables.Add("dbo", "A").Fields.Add("Id", typeof(int));
            TableField b = builder.Tables.Add("dbo", "B").Fields.Add("AId", typeof(int));
            builder.Relations.Add("ab", a, b, JoinType.InnerJoin);
            builder.Parameters.Add(a, RelationType.Equal, "Id");
            builder.ToString();

            builder.Clear();
            builder.Tables.Add("dbo", "C").Fields.Add("Name", typeof(string));

            // With one table and no joins, the field is written unqualified, and nothing of A, B,
            // the relation or the Id filter remains.
            Assert.Equal("SELECT Name FROM dbo.C", builder.ToString());
        }
    }
}
