namespace DravoTec.WinForms
{
	using System.ComponentModel;
	using System.Drawing.Drawing2D;
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// The pen of the lines drawn for a series or point by line galleries.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class LineAttributes : PointAttributesPart
	{
		internal LineAttributes(PointAttributes owner)
			: base(owner, RepaintFlags.RepaintSeriesLegend | RepaintFlags.WithoutAnimation)
		{
		}

		/// <summary>Line width in pixels.</summary>
		[NotifyParentProperty(true)]
		public int Width
		{
			get { return (short) Get(AttributeCode.Line_Width); }
			set { Set(AttributeCode.Line_Width, (short) value); }
		}

		/// <summary>Dash style of the line.</summary>
		[NotifyParentProperty(true)]
		public DashStyle Style
		{
			get { return (DashStyle) Get(AttributeCode.Line_Style); }
			set { Set(AttributeCode.Line_Style, value); }
		}

		/// <summary>Cap at the start of the line.</summary>
		[NotifyParentProperty(true)]
		public LineCap StartCap
		{
			get { return (LineCap) Get(AttributeCode.Line_StartCap); }
			set { Set(AttributeCode.Line_StartCap, value); }
		}

		/// <summary>Cap at the end of the line.</summary>
		[NotifyParentProperty(true)]
		public LineCap EndCap
		{
			get { return (LineCap) Get(AttributeCode.Line_EndCap); }
			set { Set(AttributeCode.Line_EndCap, value); }
		}
	}
}
