/*
 * Average aggregate node: fixes its result type from the inner expression and writes itself back
 * as Avg(expr) or Avg(expr, scope) source text.
 */
using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds aggregate average function.
	/// </summary>
	[Serializable]
	internal sealed class FunctionAggrAvg : FunctionAggr
	{
		TypeCode _TypeCode;
		public FunctionAggrAvg(IInternalExpression expression, object scp) : 
			base(expression, scp)
		{
			// Decimal input keeps Decimal; any other type, Int32 included, is reported as Double.
			_TypeCode = expression.TypeCode();
			if (_TypeCode != System.TypeCode.Decimal)
				_TypeCode = System.TypeCode.Double;
		}

		public override TypeCode TypeCode()
		{
			return _TypeCode;
		}

		internal override string DisplayText()
		{
			return "Avg";
		}

		public override string WriteSource()
		{
			string nameScope = string.Empty;
			if (Scope != null)
			{
				nameScope = GetScopeAsString();
				// Scope text is quoted unless it reads "nothing" in any letter case, e.g. Avg(x,
				// "Group1") but Avg(x, Nothing).
				if (nameScope.ToLower() != "nothing")
					nameScope = "\"" + nameScope + "\"";
				return "Avg(" + _Expr.WriteSource() + ", " + nameScope + ")";
			}
			else
				return "Avg(" + _Expr.WriteSource() + ")";
		}

	}

}
