using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds literal text: a value that does not start with '=' and so is not parsed,
	/// such as a textbox caption "Total". It is written back and evaluated exactly as given.
	/// </summary>
	[Serializable]
	internal sealed class ConstantNonExpression : Constant
	{
		string _Value;

		public ConstantNonExpression(string value)
		{
			_Value = value;
		}

		public override TypeCode TypeCode()
		{
			return System.TypeCode.String;
		}

		public override string WriteSource()
		{
			return _Value;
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
