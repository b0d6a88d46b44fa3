/*
 * Tests how Expression handles expressions against a report: parsing, validating, evaluating, and
 * writing the source back in normal form. Each expression is built in the report body through
 * InBody. The report is either a new empty Report or one loaded by SDK.CreateReport from
 * TwoDataSets. The cases cover VB operator precedence and comparison rules, aggregate scope, and
 * results larger than Int32.
 */
using TorriRa.BusinessLayer;
using TorriRa.RDL;
using Xunit;

namespace TorriRa.Tests.Core
{
    /// <summary>
    /// Expressions as a report's textboxes hold them: parsed and validated by Expression against
    /// their report, evaluated, and written back in the parser's normal form.
    /// </summary>
    public class ExpressionTests
    {
        /// <summary>
        /// Both data sets define a field named Amount, so an aggregate over Fields!Amount without a
        /// scope cannot be tied to one data set.
        /// </summary>
        private const string TwoDataSets =
            "<Report xmlns=\"http://schemas.microsoft.com/sqlserver/reporting/2005/01/reportdefinition\">" +
            "<DataSources><DataSource Name=\"Db\"><ConnectionProperties><DataProvider>SQL</DataProvider>" +
            "<ConnectString>Data Source=localhost</ConnectString></ConnectionProperties></DataSource></DataSources>" +
            "<DataSets>" +
            "<DataSet Name=\"Sales\"><Fields><Field Name=\"Amount\"><DataField>Amount</DataField></Field></Fields>" +
            "<Query><DataSourceName>Db</DataSourceName><CommandText>SELECT Amount FROM Sales</CommandText></Query></DataSet>" +
            "<DataSet Name=\"Costs\"><Fields><Field Name=\"Amount\"><DataField>Amount</DataField></Field></Fields>" +
            "<Query><DataSourceName>Db</DataSourceName><CommandText>SELECT Amount FROM Costs</CommandText></Query></DataSet>" +
            "</DataSets><Body><Height>1in</Height></Body><Width>6in</Width></Report>";

        /// <summary>
        /// The report body is the context every expression here is parsed and validated in.
        /// </summary>
        private static Expression InBody(Report report, string source)
        {
            return new Expression(report, report.Body, source);
        }

        /// <summary>
        /// Source comes back with single spaces around binary operators and after commas, so
        /// "=1+2*3" evaluates to 7 and reads back as "=1 + 2 * 3".
        /// </summary>
        [Theory]
        [InlineData("=1+2*3", 7, "=1 + 2 * 3")]
        [InlineData("=\"a\" & \"b\"", "ab", "=\"a\" & \"b\"")]
        [InlineData("=IIf(1>2,\"x\",\"y\")", "y", "=IIf(1 > 2, \"x\", \"y\")")]
        public void ExpressionIsParsedEvaluatedAndWrittenBack(string source, object value, string written)
        {
            Expression expression = InBody(new Report(), source);

            Assert.Equal(value, expression.Evaluate());
            Assert.Equal(written, expression.Source);
        }

        [Fact]
        public void IncompleteExpressionFailsToValidate()
        {
            Expression expression = InBody(new Report(), "=1 +");

            Assert.Throws<ExpressionParserException>(() => expression.Validate());
        }

        /// <summary>
        /// Assert.Equal on objects also compares types. The ^ and Mod cases therefore expect a
        /// Double and the others an Int32: -2 ^ 2 is -(2 ^ 2) = -4.0, and 7 Mod (4 \ 2) = 7 Mod 2 =
        /// 1.0.
        /// </summary>
        [Theory]
        [InlineData("=(1 + 2) * 3", 9)]          // parentheses restart at the loosest level
        [InlineData("=10 - 4 - 3", 3)]           // binary operators associate left
        [InlineData("=-2 ^ 2", -4.0)]            // ^ binds tighter than a sign
        [InlineData("=7 Mod 4 \\ 2", 1.0)]       // \ binds tighter than Mod
        [InlineData("=\"a\" & 1 + 2", "a3")]     // & binds looser than +
        public void OperatorsFollowVbPrecedence(string source, object value)
        {
            Assert.Equal(value, InBody(new Report(), source).Evaluate());
        }

        [Theory]
        [InlineData("=\"10\" = 10", true)]       // a numeric string compares as a number
        [InlineData("=\"B\" < \"a\"", true)]     // strings compare ordinally
        [InlineData("=True < False", true)]      // VB's True is -1
        [InlineData("=Not 1 > 2 And \"ab\" Like \"a*\"", true)]
        public void ComparisonsFollowVbRules(string source, bool value)
        {
            Assert.Equal(value, InBody(new Report(), source).Evaluate());
        }

        /// <summary>
        /// Without a scope argument, Validate throws. Naming "Sales" lets it validate, and the
        /// scope stays in the written-back source.
        /// </summary>
        [Fact]
        public void AggregateNeedsScopeWhenReportHasSeveralDataSets()
        {
            Report report = SDK.CreateReport(TwoDataSets, "Aggregates");

            Assert.Throws<ExpressionParserException>(() => InBody(report, "=Sum(Fields!Amount.Value)").Validate());

            Expression scoped = InBody(report, "=Sum(Fields!Amount.Value, \"Sales\")");
            scoped.Validate();
            Assert.Equal("=Sum(Fields!Amount.Value, \"Sales\")", scoped.Source);
        }

        /// <summary>
        /// The field sits in an IIf nested inside Count, yet takes Count's "Sales" scope, so
        /// validation passes although Amount exists in both data sets.
        /// </summary>
        [Fact]
        public void FieldInACallWithinAnAggregateTakesTheAggregateScope()
        {
            Report report = SDK.CreateReport(TwoDataSets, "Aggregates");

            Expression counted = InBody(report, "=Count(IIf(Fields!Amount.Value > 0, 1, Nothing), \"Sales\")");
            counted.Validate();
            Assert.Equal("=Count(IIf(Fields!Amount.Value > 0, 1, Nothing), \"Sales\")", counted.Source);
        }

        [Theory]
        [InlineData("=50000 * 50000")]
        [InlineData("=CDec(50000 * 100000) / CDec(2)")]
        [InlineData("=2000000000 + 500000000")]
        [InlineData("=500000000 - (0 - 2000000000)")]
        public void ResultBeyondInt32KeepsItsValue(string source)
        {
            Assert.Equal(2500000000.0, System.Convert.ToDouble(InBody(new Report(), source).Evaluate()));
        }
    }
}
