using System;
using System.Collections.Generic;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds CreateDrillthroughContext(), the context handed to a drillthrough report: the field values of the current row of the data set the expression is scoped to, by field name. With no current row the context is empty.
	/// </summary>
	[Serializable]
	internal sealed class CreateDrillthroughContext : IInternalExpression
	{
		Expression _parentExpression;

		public CreateDrillthroughContext()
		{
		}

		public TypeCode TypeCode()
		{
			return System.TypeCode.Object;
		}

		public bool IsConstant()
		{
			return false;
		}

		public int PriorityCode
		{
			get
			{
				return 0;
			}
		}

		public Expression ParentExpression
		{
			set
			{
				if (this._parentExpression != value)
					this._parentExpression = value;
			}
			get
			{
				return this._parentExpression;
			}
		}

		public string WriteSource()
		{
			return "CreateDrillthroughContext()";
		}

		public object Evaluate()
		{
			Dictionary<string, object> context = new Dictionary<string, object>();
			if (_parentExpression == null || _parentExpression.OwnerReport == null)
				return context;
			string dataSetName = _parentExpression.GetScopesDataSet();
			foreach (DataSet ds in _parentExpression.OwnerReport.DataSets)
			{
				if (ds.Name != dataSetName || ds.DataRow == null)
					continue;
				for (int i = 0; i < ds.Fields.Count; i++)
					context[ds.Fields[i].Name] = new FunctionField(ds.Fields[i], null).Evaluate();
			}
			return context;
		}

		public string EvaluateString()
		{
			return Convert.ToString(this.Evaluate());
		}

		public double EvaluateDouble()
		{
			return RDLUtil.ConvertToDouble(this.Evaluate());
		}

		public decimal EvaluateDecimal()
		{
			return RDLUtil.ConvertToDecimal(this.Evaluate());
		}

		public DateTime EvaluateDateTime()
		{
			return RDLUtil.ConvertToDateTime(this.Evaluate());
		}

		public bool EvaluateBoolean()
		{
			return RDLUtil.ConvertToBoolean(this.Evaluate());
		}
	}
}
