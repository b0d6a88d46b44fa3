namespace DravoTec.WinForms
{
	using System;
	using System.Drawing;
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// The custom grid lines of an axis. Lines with <see cref="CustomGridLine.ShowInLegend"/> set
	/// have an entry in the legend.
	/// </summary>
	public sealed class CustomGridLineCollection : PointAttributesAwareCollection
	{
		readonly Axis axis;

		internal CustomGridLineCollection(Axis axis, IAmbient ambient) : base(ambient, RepaintFlags.Background | RepaintFlags.UpdateLegend)
		{
			this.axis = axis;
		}

		protected override object NewItem()
		{
			return new CustomGridLine();
		}

		protected override void PrepareItemBeforeAdding(object item, int index)
		{
			((CustomGridLine) item).axis = axis;
			base.PrepareItemBeforeAdding(item, index);
		}

		public new CustomGridLine this[int index]
		{
			get { return (CustomGridLine) base[index]; }
		}

		public void Add(CustomGridLine line)
		{
			base.Add(line);
		}

		public void Remove(CustomGridLine line)
		{
			base.Remove(line);
		}

		/// <summary>
		/// Whether any line has an entry in the legend.
		/// </summary>
		internal bool HasLegendItems
		{
			get
			{
				for (int i = 0; i < Count; i++)
					if (this[i].ShowInLegend && !string.IsNullOrEmpty(this[i].Text))
						return true;
				return false;
			}
		}

		/// <summary>
		/// Draws the lines in front of or behind the series.
		/// </summary>
		internal void Paint(SeriesMarkPainter painter, Axis axis, bool back)
		{
			if (back == ((axis.Style & AxisStyles.GridFront) != 0))
				return;
			for (int i = 0; i < Count; i++)
				this[i].Paint(painter, axis, back, true);
		}

		/// <summary>
		/// The line within two pixels of the detected point, or null.
		/// </summary>
		internal IUIObject HitTest(SeriesMarkPainter painter, Axis axis, bool back)
		{
			bool vertical = axis.IsHorizontal(painter.m_scaleInfo);
			int detect = vertical ? painter.m_xDetect : painter.m_yDetect;
			for (int i = Count - 1; i >= 0; i--)
			{
				int pos = this[i].Paint(painter, axis, back, false);
				if (pos != -1 && Math.Abs(pos - detect) <= 2)
					return this[i];
			}
			return null;
		}

		/// <summary>
		/// Reserves room, on the side of the axis margin being laid out, for a line wider than the
		/// axis.
		/// </summary>
		internal void AdjustMargins(ScaleInfoBase scaleInfo, Axis axis, RepaintFlags flags, ref Rectangle rect, IGraphicsEx graphics)
		{
			int width = 0;
			for (int i = 0; i < Count; i++)
				width = Math.Max(width, this[i].Width);
			int extra = width / 2 - axis.Line.Width / 2;
			if (extra > 0)
				DrawingHelpers.AdjustRectangleForRepaint(ref rect, flags & (RepaintFlags) 0xF, extra);
		}
	}
}
