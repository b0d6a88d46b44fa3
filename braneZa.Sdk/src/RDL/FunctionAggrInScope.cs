using System;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds InScope(scope): true when the expression sits inside the named data
	/// region or grouping, or inside a data region that reads the named data set.
	/// </summary>
	[Serializable]
	internal sealed class FunctionAggrInScope : FunctionAggr
	{
		public FunctionAggrInScope(object scp) : 
			base(null, scp)
		{
		}

		public override TypeCode TypeCode()
		{
			return System.TypeCode.Boolean;
		}

		public override object Evaluate()
		{
			if (ParentExpression == null)
				return false;
			for (IReportLink link = ParentExpression.ParentElement; link != null; link = link.ParentElement)
			{
				if (link == Scope)
					return true;
				if (link is ISortable && ((ISortable) link).Grouping != null && ((ISortable) link).Grouping == Scope)
					return true;
				if (link is DataRegion && Scope is DataSet && ((DataRegion) link).DataSetName == ((DataSet) Scope).Name)
					return true;
			}
			return false;
		}

		public override string WriteSource()
		{
			return "InScope(\"" + GetScope() + "\")";
		}
	}
}
