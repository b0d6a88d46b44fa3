namespace DravoTec.WinForms
{
	using System.ComponentModel;
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// A grid line of an axis: its pen, whether it is drawn and the tick mark beside the axis.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class GridLine : Line
	{
		bool visible;
		TickMark tickMark;

		public GridLine()
		{
			tickMark = TickMark.Outside;
		}

		internal GridLine(IAmbient ambient, bool visible, TickMark tickMark) : base(ambient, ElementColor.Grid)
		{
			this.visible = visible;
			this.tickMark = tickMark;
		}

		/// <summary>Whether the grid line is drawn across the plot area.</summary>
		[NotifyParentProperty(true)]
		public bool Visible
		{
			get { return visible; }
			set
			{
				visible = value;
				Invalidate();
			}
		}

		/// <summary>Where the tick mark is drawn against the axis line.</summary>
		[NotifyParentProperty(true)]
		public TickMark TickMark
		{
			get { return tickMark; }
			set
			{
				tickMark = value;
				Invalidate();
			}
		}

		protected override void Serialize(bool saving, IPersistBase persist)
		{
			base.Serialize(saving, persist);
			persist.Serialize("Visible", ref visible, false);
			tickMark = (TickMark) persist.Serialize("TickMark", tickMark, TickMark.Outside);
		}
	}
}
