/*
 * Builds Expression objects for callers that have no report at hand. The first two overloads bind
 * the expression to Report.ReportForFactory with no parent.
 */
using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
	public sealed class ExpressionFactory
	{
		#region Public Section

		public static Expression CreateExpression(string expressionSource)
		{
			return new Expression(Report.ReportForFactory, null, expressionSource);
		}

		public static Expression CreateExpression(string expressionSource, ExpressionType expectedType)
		{
			return new Expression(Report.ReportForFactory, null, expressionSource, expectedType);
		}

		public static Expression CreateExpression(string expressionSource, IReportLink parent, ExpressionType expectedType)
		{
            // The parent's own report is used when one is available. Otherwise ReportForFactory is
            // used, and in both cases the parent link is kept.
            if (parent != null && parent.OwnerReport != null)
				return new Expression(parent.OwnerReport, parent, expressionSource, expectedType);
	
			return new Expression(Report.ReportForFactory, parent, expressionSource, expectedType);
		}
		#endregion
	}
}
