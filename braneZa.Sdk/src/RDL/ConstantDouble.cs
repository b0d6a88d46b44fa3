using System;
using System.Globalization;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds a floating point constant, such as 2.5 or 1E3. The literal text is kept
	/// for WriteSource, so 2.0 is written back as 2.0 and reads again as a double.
	/// </summary>
	[Serializable]
	internal sealed class ConstantDouble : Constant
	{
		double _Value;
		string _Source;

		public ConstantDouble(string value)
		{
			_Value = Double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
			_Source = value;
		}

		public override TypeCode TypeCode()
		{
			return System.TypeCode.Double;
		}

		public override string WriteSource()
		{
			return _Source;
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
