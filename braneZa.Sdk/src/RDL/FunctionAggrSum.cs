/*
 * Sum aggregate node: derives its result type from the summed expression and writes itself back as
 * Sum(expr) or Sum(expr, scope) text.
 */
using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds aggregate sum function.
	/// </summary>
	[Serializable]
	internal sealed class FunctionAggrSum : FunctionAggr
	{
		TypeCode _TypeCode;
		public FunctionAggrSum(IInternalExpression expression, object scp) : 
			base(expression, scp)
		{
			// Only a Decimal expression keeps Decimal; Int32 and every other type become Double,
			// so summing integer fields reports Double.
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
			return "Sum";
		}
		public override string WriteSource()
		{
			string nameScope = string.Empty;
			if (Scope != null)
			{
				nameScope = GetScopeAsString();
				// A scope named "Nothing" (any case) is written bare; other names are quoted.
				if (nameScope.ToLower() != "nothing")
					nameScope = "\"" + nameScope + "\"";
				return "Sum(" + _Expr.WriteSource() + ", " + nameScope + ")";
			}
			else
				return "Sum(" + _Expr.WriteSource() + ")";
		}
	}
}
