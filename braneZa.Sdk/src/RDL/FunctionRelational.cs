using System;
using System.Globalization;

namespace TorriRa.RDL
{
	/// <summary>
	/// Base of the comparison operators. They bind looser than arithmetic, shifts and &amp;, and
	/// give a Boolean.
	/// </summary>
	[Serializable]
	internal abstract class FunctionRelational : FunctionBinary
	{
		public override TypeCode TypeCode()
		{
			return System.TypeCode.Boolean;
		}

		public override Object Evaluate()
		{
			return EvaluateBoolean();
		}

		public abstract override bool EvaluateBoolean();

		public override int PriorityCode
		{
			get
			{
				return 9;
			}
		}

		/// <summary>
		/// Compares the two operand values the way VB does with Option Compare Binary: strings
		/// ordinally, dates as dates, numbers as numbers (so "10" = 10 is true), and True below
		/// False, because VB's True is -1. Nothing or DBNull stands for the other side's empty
		/// value: "" for a string, 0 for a number.
		/// </summary>
		protected int CompareOperands()
		{
			object l = Lhs.Evaluate();
			object r = Rhs.Evaluate();
			if (l is DBNull)
				l = null;
			if (r is DBNull)
				r = null;
			if (l == null && r == null)
				return 0;
			if (l == null)
				l = EmptyValue(r);
			if (r == null)
				r = EmptyValue(l);

			if (l is string && r is string)
				return String.CompareOrdinal((string) l, (string) r);
			if (l is DateTime || r is DateTime)
				return RDLUtil.ConvertToDateTime(l).CompareTo(RDLUtil.ConvertToDateTime(r));
			if (l is decimal && r is decimal)
				return ((decimal) l).CompareTo((decimal) r);
			double dl, dr;
			if (ToNumber(l, out dl) && ToNumber(r, out dr))
				return dl.CompareTo(dr);
			return RDLUtil.CompareObjects(l, r);
		}

		private static object EmptyValue(object other)
		{
			if (other is string)
				return string.Empty;
			if (other is DateTime)
				return DateTime.MinValue;
			if (other is bool)
				return false;
			return 0;
		}

		private static bool ToNumber(object value, out double number)
		{
			number = 0;
			if (value is bool)
			{
				number = (bool) value ? -1 : 0;
				return true;
			}
			if (value is string)
				return Double.TryParse((string) value, NumberStyles.Any, CultureInfo.CurrentCulture, out number);
			if (value is IConvertible && !(value is char) && !(value is DateTime))
			{
				number = Convert.ToDouble(value, CultureInfo.CurrentCulture);
				return true;
			}
			return false;
		}
	}
}
