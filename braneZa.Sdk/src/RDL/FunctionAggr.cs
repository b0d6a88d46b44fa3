using System;
using System.Collections.Generic;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
	/// <summary>
	/// Base of the aggregate functions. _Expr is the aggregated expression (null for CountRows,
	/// RowNumber, Level and InScope) and _Scope what the parser resolved the scope argument to: a
	/// DataSet, DataRegion or Grouping, the string "Nothing", or null when none was given.
	/// An aggregate evaluates its expression for each row of the scope's data set, when that data
	/// has been loaded, restricted to the current group when the scope is a Grouping. With no
	/// data loaded the current row is the only row.
	/// </summary>
	[Serializable]
	internal abstract class FunctionAggr : IInternalExpression
	{
		internal IInternalExpression _Expr;
		internal object _Scope;
		bool _LevelCheck = true;
		Expression _parentExpression;

		protected FunctionAggr(IInternalExpression expression, object scp)
		{
			_Expr = expression;
			_Scope = scp;
		}

		public IInternalExpression Expr
		{
			get { return _Expr; }
		}

		public object Scope
		{
			get { return _Scope; }
			set { _Scope = value; }
		}

		/// <summary>
		/// False only when the Simple option follows the scope.
		/// </summary>
		public bool LevelCheck
		{
			get { return _LevelCheck; }
			set { _LevelCheck = value; }
		}

		/// <summary>
		/// The type of the aggregated expression, as First, Last, Max and Min give one of its
		/// values.
		/// </summary>
		public virtual TypeCode TypeCode()
		{
			return _Expr == null ? System.TypeCode.Object : _Expr.TypeCode();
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
				if (_Expr != null)
					_Expr.ParentExpression = value;
			}
			get
			{
				return this._parentExpression;
			}
		}

		public abstract string WriteSource();

		/// <summary>
		/// The function name shown to the user; by default the class name after FunctionAggr.
		/// </summary>
		internal virtual string DisplayText()
		{
			return GetType().Name.Substring("FunctionAggr".Length);
		}

		/// <summary>
		/// The scope's name as written in the source: the name of the data set, data region or
		/// grouping, or the scope string itself. Null when there is no scope.
		/// </summary>
		public string GetScopeAsString()
		{
			if (_Scope == null)
				return null;
			if (_Scope is IIdentifiable)
				return ((IIdentifiable) _Scope).Name == null ? string.Empty : ((IIdentifiable) _Scope).Name;
			return _Scope.ToString();
		}

		/// <summary>
		/// Like GetScopeAsString, but an empty string when there is no scope.
		/// </summary>
		public string GetScope()
		{
			string scope = GetScopeAsString();
			return scope == null ? string.Empty : scope;
		}

		public virtual object Evaluate()
		{
			return Aggregate(DisplayText(), ScopeValues(false));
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

		/// <summary>
		/// The data set the scope reads from: the scope itself, the data set of a data region or
		/// grouping, for Nothing the data set of the outermost data region around the expression,
		/// and with no scope the data set the expression is scoped to.
		/// </summary>
		internal DataSet ScopeDataSet
		{
			get
			{
				if (_Scope is DataSet)
					return (DataSet) _Scope;
				if (_parentExpression == null || _parentExpression.OwnerReport == null)
					return null;
				string name;
				if (_Scope is IReportLink)
					name = RDLUtil.GetDataSetNameFromScope(_Scope, _parentExpression);
				else if (_Scope != null)
					name = RDLUtil.GetDataSetNameFromScope(RDLUtil.outerMostDataRegion(_parentExpression.ParentElement), _parentExpression);
				else
					name = _parentExpression.GetScopesDataSet();
				foreach (DataSet ds in _parentExpression.OwnerReport.DataSets)
				{
					if (ds.Name == name)
						return ds;
				}
				return null;
			}
		}

		/// <summary>
		/// The values of the expression (or the rows themselves when there is no expression) over
		/// the rows in scope, in data order. With toCurrentRow the rows stop at the current row,
		/// as running values and Previous read them.
		/// </summary>
		internal List<object> ScopeValues(bool toCurrentRow)
		{
			List<object> values = new List<object>();
			DataSet ds = ScopeDataSet;
			System.Data.DataSet data = ds != null && ds.HasLatestData ? ds.GetData() : null;
			if (data == null || data.Tables.Count == 0)
			{
				values.Add(_Expr == null ? null : _Expr.Evaluate());
				return values;
			}
			System.Data.DataRow current = ds.DataRow;
			Grouping group = _Scope as Grouping;
			List<object> currentKey = group != null && current != null ? GroupKey(group, ds, current) : null;
			try
			{
				foreach (System.Data.DataRow row in data.Tables[0].Rows)
				{
					if (currentKey != null && !SameValues(currentKey, GroupKey(group, ds, row)))
						continue;
					ds.DataRow = row;
					values.Add(_Expr == null ? row : _Expr.Evaluate());
					if (toCurrentRow && row == current)
						break;
				}
			}
			finally
			{
				ds.DataRow = current;
			}
			return values;
		}

		/// <summary>
		/// The group expression values of a row.
		/// </summary>
		internal static List<object> GroupKey(Grouping group, DataSet ds, System.Data.DataRow row)
		{
			List<object> key = new List<object>();
			System.Data.DataRow current = ds.DataRow;
			ds.DataRow = row;
			try
			{
				for (int i = 0; i < group.GroupExpressions.Count; i++)
					key.Add(group.GroupExpressions[i].Evaluate());
			}
			finally
			{
				ds.DataRow = current;
			}
			return key;
		}

		internal static bool SameValues(List<object> x, List<object> y)
		{
			for (int i = 0; i < x.Count; i++)
			{
				if (RDLUtil.CompareObjects(x[i], y[i]) != 0)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Applies the named aggregate to the values. Nothing and DBNull values are skipped by all
		/// but First, Last, Previous, CountRows and RowNumber. Sum and Avg stay Decimal when every
		/// value is Decimal and are Double otherwise; an aggregate of no values is Nothing, a count
		/// of none is 0.
		/// </summary>
		internal static object Aggregate(string function, List<object> values)
		{
			List<object> present = values.FindAll(delegate(object v) { return v != null && !(v is DBNull); });
			switch (function.ToLower())
			{
				case "count":
					return present.Count;
				case "countdistinct":
				{
					List<object> distinct = new List<object>();
					foreach (object v in present)
						if (!distinct.Exists(delegate(object d) { return RDLUtil.CompareObjects(d, v) == 0; }))
							distinct.Add(v);
					return distinct.Count;
				}
				case "countrows":
				case "rownumber":
					return values.Count;
				case "first":
					return values.Count > 0 ? values[0] : null;
				case "last":
					return values.Count > 0 ? values[values.Count - 1] : null;
				case "previous":
					return values.Count > 1 ? values[values.Count - 2] : null;
			}
			if (present.Count == 0)
				return null;
			switch (function.ToLower())
			{
				case "max":
				case "min":
				{
					object result = present[0];
					foreach (object v in present)
					{
						int order = RDLUtil.CompareObjects(v, result);
						if (function.ToLower() == "max" ? order > 0 : order < 0)
							result = v;
					}
					return result;
				}
				case "sum":
				case "avg":
				{
					if (present.TrueForAll(delegate(object v) { return v is decimal; }))
					{
						decimal sum = 0;
						foreach (object v in present)
							sum += (decimal) v;
						return function.ToLower() == "sum" ? sum : sum / present.Count;
					}
					double total = 0;
					foreach (object v in present)
						total += RDLUtil.ConvertToDouble(v);
					return function.ToLower() == "sum" ? total : total / present.Count;
				}
				case "var":
				case "varp":
				case "stdev":
				case "stdevp":
				{
					bool sample = function.ToLower() == "var" || function.ToLower() == "stdev";
					if (sample && present.Count < 2)
						return null;
					double mean = 0;
					foreach (object v in present)
						mean += RDLUtil.ConvertToDouble(v);
					mean /= present.Count;
					double squares = 0;
					foreach (object v in present)
						squares += Math.Pow(RDLUtil.ConvertToDouble(v) - mean, 2);
					double variance = squares / (sample ? present.Count - 1 : present.Count);
					return function.ToLower().StartsWith("stdev") ? Math.Sqrt(variance) : variance;
				}
			}
			RDLExceptionHelper.WriteFunctionNotSupported("RunningValue Function", function, 0, 0);
			return null;
		}
	}
}
