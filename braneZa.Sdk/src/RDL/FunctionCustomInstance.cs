/*
 * Expression node for a call to an instance custom-code function: stores the function name,
 * argument nodes and a caller-given return type. Cls starts null and can be set later through its
 * property. Evaluation yields null and the typed evaluators return the Convert results for null,
 * so the declared return type does not affect the value produced here.
 */
using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Custom Code module being called from expression.
	/// </summary>
	[Serializable]
	internal sealed class FunctionCustomInstance : IInternalExpression
	{
		string		_Cls;
		string		_Func;
		IInternalExpression[] _Args;
		Expression _parentExpression;
		TypeCode _ReturnTypeCode;

		/// <summary>
		/// The ReportClass argument is not stored; only the function name, arguments and type are
		/// kept.
		/// </summary>
		public FunctionCustomInstance(ReportClass rc, string f, 
			IInternalExpression[] a, TypeCode type)
		{
			_Cls = null;
			_Func = f;
			_Args = a;
			_ReturnTypeCode = type;
		}
		public TypeCode TypeCode()
		{
			return _ReturnTypeCode;
		}
		public bool IsConstant()
		{
			return false;
		}
		/// <summary>
		/// 0, the same code the other leaf nodes here report.
		/// </summary>
		public int PriorityCode
		{
			get
			{
				return(0);
			}
		}
		public string Cls
		{
			get	{ return _Cls;}
			set {_Cls = value;}
		}
		public string Func
		{
			get	{ return _Func;}
			set {_Func = value;}
		}
		public IInternalExpression[] Args
		{
			get	{ return _Args;}
			set {_Args = value;}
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
			return "Not Implemented";
		}
		public object Evaluate()
		{
			return null;
		}
		public string EvaluateString()
		{
			return null;
		}
		public double EvaluateDouble()
		{
			return Convert.ToDouble(null);
		}
		public decimal EvaluateDecimal()
		{
			return Convert.ToDecimal(null);
		}
		public DateTime EvaluateDateTime()
		{
			return Convert.ToDateTime(null);
		}
		public bool EvaluateBoolean()
		{
			return Convert.ToBoolean(null);
		}
	}
}
