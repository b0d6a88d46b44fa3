/*
 * Supplies the User!UserID global. It writes back as a fixed token, never counts as constant, and
 * on each evaluation joins the process's domain name and user name with a backslash. The typed
 * results convert that string.
 */
using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds the User!UserID value: the Windows account running the designer, as DOMAIN\user.
	/// </summary>
	[Serializable]
	internal sealed class FunctionUserID : IInternalExpression
	{
		Expression _parentExpression;

		public FunctionUserID()
		{
		}

		public TypeCode TypeCode()
		{
			return System.TypeCode.String;
		}

		public bool IsConstant()
		{
			// The value comes from the running process, not from the expression, so it is never
			// folded as constant.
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
			return "User!UserID";
		}

		public object Evaluate()
		{
			// It is read anew on every call rather than cached, so it follows the account of the
			// current process.
			return Environment.UserDomainName + "\\" + Environment.UserName;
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
