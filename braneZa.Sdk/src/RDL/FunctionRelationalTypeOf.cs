using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds TypeOf x Is T. It wraps the Is node that the parser built for "x Is T" and
	/// tests whether the value of x is an instance of the type named by T.
	/// </summary>
	[Serializable]
	internal sealed class FunctionRelationalTypeOf : FunctionUnary
	{
		public FunctionRelationalTypeOf(
			IInternalExpression isExpression)
		{
			this.Rhs = isExpression;
		}

		public override TypeCode TypeCode()
		{
			return System.TypeCode.Boolean;
		}

		public override string UnaryOperator()
		{
			return "TypeOf ";
		}

		public override Object Evaluate()
		{
			return EvaluateBoolean();
		}

		public override bool EvaluateBoolean()
		{
			FunctionBinary isExpression = (FunctionBinary) this.Rhs;
			object value = isExpression.Lhs.Evaluate();
			string typeName = isExpression.Rhs.WriteSource();
			Type type = RDLUtil.MatchClass(typeName);
			if (type == null)
				type = Type.GetType(typeName, false, true);
			return type != null && type.IsInstanceOfType(value);
		}

		public override int PriorityCode
		{
			get
			{
				return 9;
			}
		}
	}
}
