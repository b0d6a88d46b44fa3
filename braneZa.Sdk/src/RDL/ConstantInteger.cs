using System;
using System.Globalization;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds an integer constant. A literal beyond Int32 throws OverflowException, which
	/// the parser reports as an overflow.
	/// </summary>
	[Serializable]
	internal sealed class ConstantInteger : Constant
	{
		int _Value;

		public ConstantInteger(string value)
		{
			_Value = Int32.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture);
		}

		public override TypeCode TypeCode()
		{
			return System.TypeCode.Int32;
		}

		public override string WriteSource()
		{
			return _Value.ToString(CultureInfo.InvariantCulture);
		}

		public override object Evaluate()
		{
			return _Value;
		}

		public override double EvaluateDouble()
		{
			return _Value;
		}
	}
}
