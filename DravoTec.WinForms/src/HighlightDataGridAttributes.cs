namespace DravoTec.WinForms
{
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using DravoTec.WinForms.Internal;
	using DravoTec.WinForms.Internal.Highlight;

	/// <summary>
	/// Highlighting between the data grid and the chart: which cells highlight the chart, and how
	/// the cells of highlighted values are drawn.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class HighlightDataGridAttributes : HighlightLegendAttributes
	{
		DataGridHighlightStyle dataCells;
		bool immediate;
		bool dimmed;
		readonly CellAttributes style;
		int ignoredSeries;
		int ignoredPoint;

		internal HighlightDataGridAttributes(IHighlightSource target) : base(target)
		{
			dataCells = DataGridHighlightStyle.Auto;
			dimmed = true;
			style = new CellAttributes();
			style.BackColor = SystemColors.Highlight;
			style.TextColor = SystemColors.HighlightText;
			ignoredSeries = ignoredPoint = -1;
		}

		public HighlightDataGridAttributes() : this(null)
		{
		}

		protected override void Serialize(bool saving, IPersistBase persist)
		{
			base.Serialize(saving, persist);
			dataCells = (DataGridHighlightStyle) persist.Serialize("DataCells", dataCells, DataGridHighlightStyle.Auto);
			persist.Serialize("Immediate", ref immediate, false);
			persist.Serialize("Dimmed", ref dimmed, true);
		}

		/// <summary>What a data cell highlights: its point, its series, or nothing.</summary>
		[DefaultValue(DataGridHighlightStyle.Auto)]
		public DataGridHighlightStyle DataCells
		{
			get { return dataCells; }
			set { dataCells = value; }
		}

		/// <summary>Whether the cells highlight without waiting for the mouse to rest.</summary>
		[DefaultValue(false)]
		public bool Immediate
		{
			get { return immediate; }
			set { immediate = value; }
		}

		/// <summary>Whether the cells of values not highlighted are drawn dimmed.</summary>
		[DefaultValue(true)]
		public bool Dimmed
		{
			get { return dimmed; }
			set { dimmed = value; }
		}

		/// <summary>How the cells of highlighted values are drawn.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CellAttributes Style
		{
			get { return style; }
		}

		/// <summary>
		/// Keeps (a positive count) or releases (a negative one) the current highlight, while a
		/// cell is selected.
		/// </summary>
		internal void Mark(int count)
		{
			if (HighlightManager != null)
				HighlightManager.Lock(count);
		}

		/// <summary>
		/// The cell being edited: the mouse over it highlights nothing until it is cleared.
		/// </summary>
		internal void SetIgnoredCell(Chart chart, int series, int point)
		{
			ignoredSeries = series;
			ignoredPoint = point;
			if (HighlightManager != null)
				HighlightManager.ClearHighlight(Target);
		}

		internal void ClearIgnoredCell()
		{
			ignoredSeries = ignoredPoint = -1;
		}

		internal override void OnMouseMove(MouseEventArgs e, IHighlightSource source)
		{
			if (ignoredSeries == -1 && ignoredPoint == -1)
				base.OnMouseMove(e, source);
		}

		/// <summary>
		/// Fills the style the grid paints highlighted cells with.
		/// </summary>
		internal void ApplyStyle(CellStyle cellStyle)
		{
			cellStyle.TextColor = style.TextColor;
			cellStyle.Brush = style.BackColor.IsEmpty ? null : new SolidBrush(style.BackColor);
			cellStyle.Pen = style.BorderColor.IsEmpty ? null : new Pen(style.BorderColor, style.BorderWidth);
			if (style.FontStyle != FontStyle.Regular && cellStyle.Font != null)
				cellStyle.SetFont(new Font(cellStyle.Font, style.FontStyle));
			cellStyle.DimText = dimmed;
		}
	}
}
