namespace DravoTec.WinForms
{
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// The border of the bars, areas and slices of a series or point.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class BorderAttributes : PointAttributesPart
	{
		internal BorderAttributes(PointAttributes owner)
			: base(owner, RepaintFlags.RepaintSeriesLegend | RepaintFlags.WithoutAnimation)
		{
		}

		/// <summary>Whether the border is drawn.</summary>
		[NotifyParentProperty(true)]
		public bool Visible
		{
			get { return (bool) Get(AttributeCode.Border_Visible); }
			set { Set(AttributeCode.Border_Visible, value); }
		}

		/// <summary>Border color; empty derives it from the fill color through the effect.</summary>
		[NotifyParentProperty(true)]
		public Color Color
		{
			get { return (Color) Get(AttributeCode.Border_Color); }
			set { Set(AttributeCode.Border_Color, value.IsEmpty ? null : value); }
		}

		/// <summary>Border width in pixels.</summary>
		[NotifyParentProperty(true)]
		public int Width
		{
			get { return (short) Get(AttributeCode.Border_Width); }
			set { Set(AttributeCode.Border_Width, (short) value); }
		}

		/// <summary>Dash style of the border.</summary>
		[NotifyParentProperty(true)]
		public DashStyle Style
		{
			get { return (DashStyle) Get(AttributeCode.Border_Style); }
			set { Set(AttributeCode.Border_Style, value); }
		}

		/// <summary>How the border color is derived from the fill color.</summary>
		[NotifyParentProperty(true)]
		public BorderEffect Effect
		{
			get { return (BorderEffect) Get(AttributeCode.BorderEffect); }
			set { Set(AttributeCode.BorderEffect, value); }
		}

		/// <summary>Whether the border is also drawn between the segments of stacked areas.</summary>
		[NotifyParentProperty(true)]
		public bool BetweenSegments
		{
			get { return (bool) Get(AttributeCode.Border_BetweenSegments); }
			set { Set(AttributeCode.Border_BetweenSegments, value); }
		}

		/// <summary>Whether line galleries draw their lines with the border color.</summary>
		[NotifyParentProperty(true)]
		public bool UseForLines
		{
			get { return (bool) Get(AttributeCode.Border_UseForLines); }
			set { Set(AttributeCode.Border_UseForLines, value); }
		}
	}
}
