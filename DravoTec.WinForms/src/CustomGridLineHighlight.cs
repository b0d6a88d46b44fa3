namespace DravoTec.WinForms
{
	using System.ComponentModel;
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// How a custom grid line takes part in highlighting: the series it belongs to and the values
	/// it marks when it is highlighted.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class CustomGridLineHighlight : IPersistable
	{
		int series;
		HighlightCondition condition;

		public CustomGridLineHighlight()
		{
			series = -1;
		}

		void IPersistable.Serialize(bool saving, IPersistBase persist)
		{
			persist.Serialize("Series", ref series, -1);
			condition = (HighlightCondition) persist.Serialize("Condition", condition, default(HighlightCondition));
		}

		/// <summary>Series highlighted with the line; -1 for none, -3 to stay normal.</summary>
		[DefaultValue(-1), NotifyParentProperty(true)]
		public int Series
		{
			get { return series; }
			set { series = value; }
		}

		/// <summary>Which values are highlighted with the line, compared with its value.</summary>
		[NotifyParentProperty(true)]
		public HighlightCondition Condition
		{
			get { return condition; }
			set { condition = value; }
		}

		public override string ToString()
		{
			return string.Empty;
		}
	}
}
