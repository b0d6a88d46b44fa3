using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds the constant True or False, read in any letter case.
	/// </summary>
	[Serializable]
	internal sealed class ConstantBoolean : Constant
	{
		bool _Value;

		public ConstantBoolean(string value)
		{
			_Value = Boolean.Parse(value);
		}

		public override TypeCode TypeCode()
		{
			return System.TypeCode.Boolean;
		}

		public override string WriteSource()
		{
			return _Value ? "True" : "False";
		}

		public override object Evaluate()
		{
			return _Value;
		}

		public override bool EvaluateBoolean()
		{
			return _Value;
		}
	}
}
