/*
 * Represents the User!Language built-in inside a parsed expression. It writes back as the text
 * User!Language and evaluates to the name of the current culture. The typed Evaluate methods
 * convert that string through RDLUtil.
 */
using System;
using System.Globalization;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds the User!Language value: the culture name of the user running the designer, such as en-US.
	/// </summary>
	[Serializable]
	internal sealed class FunctionUserLanguage : IInternalExpression
	{
		Expression _parentExpression;

		public FunctionUserLanguage()
		{
		}

		public TypeCode TypeCode()
		{
			// The culture name is a string such as "en-US", so the expression is typed as String.
			return System.TypeCode.String;
		}

		public bool IsConstant()
		{
			// Not constant, because the culture is read again at each evaluation and can differ
			// between threads or runs.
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
			return "User!Language";
		}

		public object Evaluate()
		{
			// Read from CultureInfo.CurrentCulture on every call, with nothing cached, e.g.
			// "en-US".
			return CultureInfo.CurrentCulture.Name;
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
