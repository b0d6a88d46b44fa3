using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds a quoted string constant. The value is kept without its quotes, and
	/// WriteSource puts them back, doubling any quote inside.
	/// </summary>
	[Serializable]
	internal sealed class ConstantString : Constant
	{
		string _Value;

		public ConstantString(string value)
		{
			_Value = value;
		}

		public override TypeCode TypeCode()
		{
			return System.TypeCode.String;
		}

		public override string WriteSource()
		{
			return "\"" + (_Value == null ? "" : _Value.Replace("\"", "\"\"")) + "\"";
		}

		public override object Evaluate()
		{
			return _Value;
		}

		public override string EvaluateString()
		{
			return _Value;
		}
	}
}
