using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds a member of a .NET or VB enumeration, such as DateInterval.Day, read in any
	/// letter case. Throws NotSupportedException when the enumeration has no such member.
	/// </summary>
	[Serializable]
	internal sealed class EnumSystem : IInternalExpression
	{
		Type _Type;
		object _Value;
		Expression _parentExpression;

		public EnumSystem(Type type, string name)
		{
			foreach (string member in Enum.GetNames(type))
			{
				if (String.Equals(member, name, StringComparison.OrdinalIgnoreCase))
				{
					_Type = type;
					_Value = Enum.Parse(type, member);
					return;
				}
			}
			throw new NotSupportedException(name);
		}

		/// <summary>
		/// The type code of the enumeration's underlying type, usually Int32.
		/// </summary>
		public TypeCode TypeCode()
		{
			return Type.GetTypeCode(_Type);
		}

		public bool IsConstant()
		{
			return true;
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
			return FunctionSystem.SourceTypeName(_Type, _parentExpression == null ? null : _parentExpression.OwnerReport) + "." + _Value;
		}

		public object Evaluate()
		{
			return _Value;
		}

		public string EvaluateString()
		{
			return Convert.ToString(this.Evaluate());
		}

		public double EvaluateDouble()
		{
			return Convert.ToDouble(this.Evaluate());
		}

		public decimal EvaluateDecimal()
		{
			return Convert.ToDecimal(this.Evaluate());
		}

		public DateTime EvaluateDateTime()
		{
			return Convert.ToDateTime(this.Evaluate());
		}

		public bool EvaluateBoolean()
		{
			return Convert.ToBoolean(this.Evaluate());
		}
	}
}
