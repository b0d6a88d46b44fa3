namespace DravoTec.WinForms
{
	using System.ComponentModel;
	using System.Drawing;
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// The labels drawn beside the points of a series or beside one point.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class PointLabelAttributes : PointAttributesPart
	{
		internal PointLabelAttributes(PointAttributes owner)
			: base(owner, RepaintFlags.LabelsChanged | RepaintFlags.WithoutAnimation)
		{
		}

		/// <summary>Whether the labels are shown.</summary>
		[NotifyParentProperty(true)]
		public bool Visible
		{
			get { return (bool) Get(AttributeCode.PointLabels_Visible); }
			set { Set(AttributeCode.PointLabels_Visible, value); }
		}

		/// <summary>Font of the labels.</summary>
		[NotifyParentProperty(true)]
		public Font Font
		{
			get { return (Font) Get(AttributeCode.PointLabels_Font); }
			set { Set(AttributeCode.PointLabels_Font, value); }
		}

		/// <summary>Color of the label text.</summary>
		[NotifyParentProperty(true)]
		public Color TextColor
		{
			get { return (Color) Get(AttributeCode.PointLabels_TextColor); }
			set { Set(AttributeCode.PointLabels_TextColor, value.IsEmpty ? null : value); }
		}

		/// <summary>Color behind the label text; empty draws no background.</summary>
		[NotifyParentProperty(true)]
		public Color BackColor
		{
			get { return (Color) Get(AttributeCode.PointLabels_BackColor); }
			set { Set(AttributeCode.PointLabels_BackColor, value.IsEmpty ? null : value); }
		}

		/// <summary>Color of the frame around the label; empty draws no frame.</summary>
		[NotifyParentProperty(true)]
		public Color BorderColor
		{
			get { return (Color) Get(AttributeCode.PointLabels_BorderColor); }
			set { Set(AttributeCode.PointLabels_BorderColor, value.IsEmpty ? null : value); }
		}

		/// <summary>Rotation of the labels in degrees.</summary>
		[NotifyParentProperty(true)]
		public short Angle
		{
			get { return (short) Get(AttributeCode.PointLabels_Angle); }
			set { Set(AttributeCode.PointLabels_Angle, value); }
		}

		/// <summary>Horizontal alignment of the label against its point.</summary>
		[NotifyParentProperty(true)]
		public StringAlignment Alignment
		{
			get { return (StringAlignment) Get(AttributeCode.PointLabels_Alignment); }
			set { Set(AttributeCode.PointLabels_Alignment, value); }
		}

		/// <summary>Vertical alignment of the label against its point.</summary>
		[NotifyParentProperty(true)]
		public StringAlignment LineAlignment
		{
			get { return (StringAlignment) Get(AttributeCode.PointLabels_LineAlignment); }
			set { Set(AttributeCode.PointLabels_LineAlignment, value); }
		}

		/// <summary>Offset of the label from its aligned place, in pixels.</summary>
		[NotifyParentProperty(true)]
		public Point Offset
		{
			get { return (Point) Get(AttributeCode.PointLabels_Offset); }
			set { Set(AttributeCode.PointLabels_Offset, value); }
		}

		/// <summary>Format of the label text, with %v for the value; null shows the value.</summary>
		[NotifyParentProperty(true), DefaultValue(null)]
		public string Format
		{
			get { return (string) Get(AttributeCode.PointLabels_Format); }
			set { Set(AttributeCode.PointLabels_Format, value); }
		}
	}
}
