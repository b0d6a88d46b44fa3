using System;
using System.Globalization;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds a date literal written between '#' signs, read in the invariant (US) form
	/// as VB reads it: #12/31/2006# or #12/31/2006 10:30 PM#.
	/// </summary>
	[Serializable]
	internal sealed class ConstantDateTime : Constant
	{
		DateTime _Value;
		string _Source;

		public ConstantDateTime(string value)
		{
			_Value = DateTime.Parse(value, CultureInfo.InvariantCulture);
			_Source = value;
		}

		public override TypeCode TypeCode()
		{
			return System.TypeCode.DateTime;
		}

		public override string WriteSource()
		{
			return "#" + _Source + "#";
		}

		public override object Evaluate()
		{
			return _Value;
		}

		public override DateTime EvaluateDateTime()
		{
			return _Value;
		}
	}
}
