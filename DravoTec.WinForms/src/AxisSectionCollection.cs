namespace DravoTec.WinForms
{
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// The sections of an axis.
	/// </summary>
	public sealed class AxisSectionCollection : RequiresAmbientCollection
	{
		readonly Axis axis;
		AxisSection current;
		SectionAttributes saved;
		bool hasSaved;

		internal AxisSectionCollection(Axis axis) : base(false, RepaintFlags.Background)
		{
			this.axis = axis;
		}

		protected override object NewItem()
		{
			return new AxisSection();
		}

		protected override void PrepareItemBeforeAdding(object item, int index)
		{
			((AxisSection) item).axis = axis;
			base.PrepareItemBeforeAdding(item, index);
		}

		public AxisSection this[int index]
		{
			get { return (AxisSection) base[index]; }
		}

		public void Add(AxisSection section)
		{
			base.Add(section);
		}

		public void Remove(AxisSection section)
		{
			base.Remove(section);
		}

		/// <summary>
		/// Starts a paint pass over the axis values. With <paramref name="keepSaved"/> the axis
		/// attributes saved by an earlier pass are kept.
		/// </summary>
		internal void Reset(bool keepSaved)
		{
			current = null;
			if (!keepSaved)
				hasSaved = false;
		}

		/// <summary>
		/// Puts back the attributes of the axis after a section changed them.
		/// </summary>
		internal void RestoreAttributes(ref SectionAttributes section)
		{
			if (current == null || !hasSaved)
				return;
			if (section.penGrid != null && section.penGrid != saved.penGrid)
				section.penGrid.Dispose();
			section.penGrid = saved.penGrid;
			section.showGrid = saved.showGrid;
			section.tickMark = saved.tickMark;
			section.dashLine = saved.dashLine;
			section.interlaced = saved.interlaced;
			section.colorInterlaced = saved.colorInterlaced;
			if (section.drawText != null)
				section.drawText.Color = axis.TextColor;
			current = null;
		}

		/// <summary>
		/// Finds the section that holds <paramref name="value"/> and paints the next label and grid
		/// line with its settings; outside every section the axis settings are used.
		/// </summary>
		internal AxisSection PaintSections(SeriesMarkPainter painter, AxisPaint axisPaint, Axis axis, bool major, double value, ref SectionAttributes section)
		{
			AxisSection found = null;
			for (int i = Count - 1; i >= 0; i--)
			{
				AxisSection item = this[i];
				if (value >= item.From && value <= item.To)
				{
					found = item;
					break;
				}
			}
			if (found == current)
				return found;
			RestoreAttributes(ref section);
			if (found != null)
			{
				if (!hasSaved)
				{
					saved = section;
					hasSaved = true;
				}
				else
				{
					saved.penGrid = section.penGrid;
				}
				found.ApplyTo(painter, major, ref section);
			}
			current = found;
			return found;
		}
	}
}
