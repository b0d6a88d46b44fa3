namespace DravoTec.WinForms
{
	using System.ComponentModel;
	using System.Drawing;
	using DravoTec.WinForms.Internal;
	using DravoTec.WinForms.Internal.Highlight;

	/// <summary>
	/// A range of an axis, from <see cref="From"/> to <see cref="To"/>, drawn with its own grid,
	/// text color and back color.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class AxisSection : AxisSectionBase, IPersistable, IRequiresAmbient, IUIObject
	{
		double from;
		double to;
		int series;
		AmbientColor backColor;
		internal Axis axis;

		/// <summary>When set, the section is drawn without asking the highlight manager for its state.</summary>
		internal bool skipHighlight;

		public AxisSection()
		{
			series = -1;
			backColor = new AmbientColor(ElementColor.Color1);
		}

		public AxisSection(double from, double to, Color backColor) : this()
		{
			this.from = from;
			this.to = to;
			this.backColor.Set(backColor);
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			SetAmbient(ambient);
		}

		void IPersistable.Serialize(bool saving, IPersistBase persist)
		{
			persist.Serialize("From", ref from, 0.0);
			persist.Serialize("To", ref to, 0.0);
			persist.Serialize("Series", ref series, -1);
			backColor.Serialize("BackColor", saving, persist);
			SerializeSection(saving, persist);
		}

		/// <summary>Axis value where the section starts.</summary>
		[NotifyParentProperty(true)]
		public double From
		{
			get { return from; }
			set
			{
				from = value;
				Repaint(RepaintFlags.Background);
			}
		}

		/// <summary>Axis value where the section ends.</summary>
		[NotifyParentProperty(true)]
		public double To
		{
			get { return to; }
			set
			{
				to = value;
				Repaint(RepaintFlags.Background);
			}
		}

		/// <summary>Series the section belongs to for highlighting; -1 for none.</summary>
		[DefaultValue(-1), NotifyParentProperty(true)]
		public int Series
		{
			get { return series; }
			set { series = value; }
		}

		/// <summary>Color of the band behind the section; empty draws no band.</summary>
		[NotifyParentProperty(true)]
		public Color BackColor
		{
			get { return backColor.IsFromAmbient ? Color.Empty : backColor.Get(Ambient); }
			set
			{
				backColor.Set(value);
				Repaint(RepaintFlags.Background);
			}
		}

		/// <summary>
		/// The highlight states of the band and of the section's labels.
		/// </summary>
		internal void GetHighlightStates(SeriesMarkPainter painter, out HighlightState state, out HighlightState textState)
		{
			state = textState = HighlightState.Normal;
			if (skipHighlight || painter.m_highlightManager == null || painter.m_modeHighlight == HighlightModes.None)
				return;
			AxisSectionTest test = new AxisSectionTest(axis, this);
			state = painter.m_highlightManager.GetState(HighlightType.AxisSection, test);
			textState = painter.m_highlightManager.GetState(HighlightType.AxisSectionText, test);
		}

		/// <summary>
		/// Fills the band of the section behind the plot.
		/// </summary>
		internal void DrawSection(SeriesMarkPainter painter, Axis axis, HighlightState state)
		{
			Color color = BackColor;
			if (color.IsEmpty)
				return;
			if (state == HighlightState.Dimmed)
				color = painter.DimmedColor(color);
			using (Brush brush = new SolidBrush(color))
				painter.FillAxisRange(brush, color, from, to, axis);
		}

		/// <summary>
		/// Writes the grid and text settings of the section into the attributes the axis paints with.
		/// </summary>
		internal void ApplyTo(SeriesMarkPainter painter, bool major, ref SectionAttributes section)
		{
			section.ReadGridInfo(painter, major ? Grids.Major : Grids.Minor, HighlightState.Normal);
			section.interlaced = Grids.Interlaced;
			section.colorInterlaced = Grids.InterlacedColor;
			if (section.drawText != null)
				section.drawText.Color = TextColor;
		}
		#region IUIObject
		HitType IHitTestElement.HitType
		{
			get { return HitType.Element; }
		}

		object IHitTestElement.ContextData
		{
			get { return axis; }
		}

		int IUIObject.GetCommandMenu()
		{
			return -1;
		}

		void IUIObject.OnCommandEvent(object source, CommandsEventArgs e, ref bool done)
		{
			e.bContinue = true;
		}

		string IUIObject.GetString(UIString key)
		{
			return null;
		}

		object IUIObject.GetValue(UIValue key)
		{
			return key == UIValue.BackColor ? BackColor : null;
		}

		bool IUIObject.MouseTrack(int x, int y)
		{
			return false;
		}
		#endregion
	}
}
