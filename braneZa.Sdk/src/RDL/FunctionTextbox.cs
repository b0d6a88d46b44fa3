using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds a ReportItems!Name.Value reference. It evaluates the Value expression of the referred textbox, whose type it also reports.
	/// </summary>
	[Serializable]
	internal sealed class FunctionTextbox : IInternalExpression
	{
		Textbox _Textbox;
		Expression _parentExpression;

		public FunctionTextbox(Textbox textbox)
		{
			_Textbox = textbox;
		}

		public Textbox Textbox
		{
			get { return _Textbox; }
		}

		/// <summary>
		/// The type of the textbox's parsed value; Object while that value is not parsed.
		/// </summary>
		public TypeCode TypeCode()
		{
			if (_Textbox.Value.InternalExpression != null)
				return _Textbox.Value.InternalExpression.TypeCode();
			return System.TypeCode.Object;
		}

		public bool IsConstant()
		{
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
			return "ReportItems!" + _Textbox.Name + ".Value";
		}

		public object Evaluate()
		{
			return _Textbox.Value.Evaluate();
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
