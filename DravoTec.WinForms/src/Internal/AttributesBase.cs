/*
 * Holds one set of chart drawing attributes in public fields and lets code read or write any of
 * them by AttributeCode, so a caller can handle every attribute through one code instead of
 * through separate fields. The constructor supplies the starting values, and GetClone gives a
 * shallow copy to change. GetAttribute and SetAttribute map each code onto a field, a nested field
 * or a bit of flags. AttributeCodeToMultiFlag maps a code onto its MultiFlag bit, and GetReqSeries
 * asks the current gallery type how many series it needs.
 */
namespace DravoTec.WinForms.Internal
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using FillMode = DravoTec.WinForms.FillMode;

	/// <summary>
	/// The stored attribute values of a point, a series or of all series. The global attributes
	/// hold every value; painters work on clones that series and point attributes override.
	/// </summary>
	public class AttributesBase
	{
		public object source;
		/// <summary>
		/// Bits of AttributesFlags. The Visible, HideSeries, SegmentBorder and LineColor bits are
		/// reached through the Visible and Border_ codes below, because they have no fields of
		/// their own.
		/// </summary>
		public AttributesFlags flags;
		public MultiFlag multiMask;
		public Gallery gallery;
		/// <summary>
		/// GetReqSeries passes this to the gallery type as the sub-gallery number. SetAttribute for
		/// Gallery sets gallery alone and leaves this, galleryType and galleryTypeEx unchanged.
		/// </summary>
		public int galleryIndex;
		/// <summary>
		/// When null, GetReqSeries answers 1 without asking.
		/// </summary>
		public IGalleryType galleryType;
		public IGalleryTypeEx galleryTypeEx;
		public GalleryProp typeProp;
		public Stacked stacked;
		public Color color;
		public Color alternateColor;
		public HatchStyle pattern;
		public FillMode fillMode;
		public BorderEffect borderEffect;
		public LineInfo border;
		public LineInfo line;
		public PointLabelInfo pointLabels;
		public Font markerFont;
		public MarkerShape markerShape;
		/// <summary>
		/// markerSize, markerStep, volume and separateSlice are shorts: SetAttribute narrows
		/// incoming values with Convert.ToInt16, and GetAttribute hands them back boxed as short.
		/// </summary>
		public short markerSize;
		public short markerStep;
		public BarShape barShape;
		public short volume;
		public short separateSlice;
		public Image image;
		public Link link;
		public string text;
		public AxisX axisX;
		public AxisY axisY;
		public int seriesIndex;
		public int pointIndex;

		public AttributesBase()
		{
			// Visible is the bit that GetAttribute reports as Border_Visible, while series
			// visibility is the separate HideSeries bit, left clear here. So a new set reports
			// both Visible and Border_Visible as true.
			flags = AttributesFlags.Visible;
			gallery = Gallery.Lines;
			// Kept in step with gallery: this is the numeric value of Gallery.Lines, which is 1.
			galleryIndex = (int) Gallery.Lines;
			// -1 is not one of HatchStyle's named members.
			pattern = (HatchStyle) (-1);
			fillMode = FillMode.Solid;
			borderEffect = BorderEffect.Dark;
			border = new LineInfo(1);
			line = new LineInfo(2);
			pointLabels.borderWidth = 1;
			pointLabels.alignment = StringAlignment.Center;
			pointLabels.lineAlignment = StringAlignment.Far;
			markerShape = MarkerShape.Marble;
			markerSize = 3;
			markerStep = 1;
			barShape = BarShape.Rectangle;
			volume = 75;
			seriesIndex = -1;
			pointIndex = -1;
		}

		/// <summary>
		/// A copy that can be changed without touching these values. Fonts, images and links are
		/// shared with the original.
		/// </summary>
		public AttributesBase GetClone()
		{
			// MemberwiseClone copies value fields such as flags, color, alternateColor and
			// markerSize, so SetFlag or SetAttribute on those fields of the clone leaves this
			// object as it was.
			return (AttributesBase) MemberwiseClone();
		}

		public bool IsFlag(AttributesFlags flag)
		{
			// True when any bit of flag is set, not only when all are: with flags = Visible,
			// IsFlag(Visible | HideSeries) is true.
			return (flags & flag) != 0;
		}

		public void SetFlag(AttributesFlags flag, bool value)
		{
			// Sets or clears every bit of flag at once; all other bits stay as they are.
			if (value)
				flags |= flag;
			else
				flags &= ~flag;
		}

		/// <summary>
		/// Number of series the current gallery draws as one.
		/// </summary>
		public int GetReqSeries()
		{
			if (galleryType == null)
				return 1;
			// galleryIndex goes in as the sub-gallery. Math.Max keeps the answer at least 1, so a
			// type returning 0 still gives 1, while Scatter's 1 stays 1.
			return Math.Max(1, galleryType.GetNumSeries(galleryIndex));
		}

		/// <summary>
		/// The multi flag that records a per-series override of the attribute.
		/// </summary>
		public static MultiFlag AttributeCodeToMultiFlag(AttributeCode code)
		{
			// Codes with no per-series bit, such as AxisX, Text, MarkerStep, Volume or Link, reach
			// default and give 0.
			switch (code)
			{
				case AttributeCode.Gallery: return MultiFlag.Gallery;
				case AttributeCode.AxisY: return MultiFlag.AxisY;
				case AttributeCode.Stacked: return MultiFlag.Stacked;
				case AttributeCode.Visible: return MultiFlag.Visible;
				case AttributeCode.Color: return MultiFlag.Color;
				// AlternateColor is tracked by the BkColor bit.
				case AttributeCode.AlternateColor: return MultiFlag.BkColor;
				case AttributeCode.MarkerFont: return MultiFlag.MarkerFont;
				case AttributeCode.MarkerShape: return MultiFlag.MarkerShape;
				case AttributeCode.MarkerSize: return MultiFlag.MarkerSize;
				case AttributeCode.Pattern: return MultiFlag.Pattern;
				case AttributeCode.Image: return MultiFlag.Picture;
				case AttributeCode.FillMode: return MultiFlag.FillMode;
				case AttributeCode.BorderEffect: return MultiFlag.BorderEffect;
				case AttributeCode.Border_Color: return MultiFlag.BorderColor;
				case AttributeCode.Border_Width: return MultiFlag.BorderWidth;
				case AttributeCode.Border_Style: return MultiFlag.BorderStyle;
				// Both caps share the LineCap bit, so the mask cannot tell which cap was set.
				case AttributeCode.Line_StartCap:
				case AttributeCode.Line_EndCap: return MultiFlag.LineCap;
				case AttributeCode.PointLabels_Font: return MultiFlag.PointLabelFont;
				case AttributeCode.PointLabels_TextColor: return MultiFlag.PointLabelTextColor;
				case AttributeCode.PointLabels_BackColor: return MultiFlag.PointLabelBackColor;
				case AttributeCode.PointLabels_BorderColor: return MultiFlag.PointLabelBorderColor;
				case AttributeCode.PointLabels_BorderWidth: return MultiFlag.PointLabelBorderWidth;
				case AttributeCode.PointLabels_Angle: return MultiFlag.PointLabelAngle;
				// Both alignments share one bit, as the two caps do.
				case AttributeCode.PointLabels_Alignment:
				case AttributeCode.PointLabels_LineAlignment: return MultiFlag.PointLabelAlignment;
				default: return 0;
			}
		}

		public object GetAttribute(AttributeCode code)
		{
			// Codes not listed give null, and so does a field holding null, such as an unset
			// markerFont, so null alone does not show whether the code is known. Values come back
			// boxed in the field's own type.
			switch (code)
			{
				case AttributeCode.Gallery: return gallery;
				case AttributeCode.AxisY: return axisY;
				case AttributeCode.AxisX: return axisX;
				case AttributeCode.Text: return text;
				case AttributeCode.Stacked: return stacked;
				case AttributeCode.MarkerStep: return markerStep;
				// Visible reads inverted: a clear HideSeries bit means true.
				case AttributeCode.Visible: return !IsFlag(AttributesFlags.HideSeries);
				case AttributeCode.Color: return color;
				case AttributeCode.AlternateColor: return alternateColor;
				case AttributeCode.Pattern: return pattern;
				case AttributeCode.FillMode: return fillMode;
				case AttributeCode.BorderEffect: return borderEffect;
				case AttributeCode.MarkerFont: return markerFont;
				case AttributeCode.MarkerShape: return markerShape;
				case AttributeCode.MarkerSize: return markerSize;
				case AttributeCode.BarShape: return barShape;
				case AttributeCode.Volume: return volume;
				case AttributeCode.SeparateSlice: return separateSlice;
				case AttributeCode.Image: return image;
				case AttributeCode.Link: return link;
				// Border_Visible reads the Visible bit, not series visibility.
				case AttributeCode.Border_Visible: return IsFlag(AttributesFlags.Visible);
				case AttributeCode.Border_Color: return border.color;
				case AttributeCode.Border_Width: return border.width;
				case AttributeCode.Border_Style: return border.dashStyle;
				case AttributeCode.Border_BetweenSegments: return IsFlag(AttributesFlags.SegmentBorder);
				case AttributeCode.Border_UseForLines: return IsFlag(AttributesFlags.LineColor);
				case AttributeCode.Line_Width: return line.width;
				case AttributeCode.Line_Style: return line.dashStyle;
				case AttributeCode.Line_StartCap: return line.startCap;
				case AttributeCode.Line_EndCap: return line.endCap;
				case AttributeCode.PointLabels_Visible: return pointLabels.visible;
				case AttributeCode.PointLabels_Font: return pointLabels.font;
				case AttributeCode.PointLabels_TextColor: return pointLabels.textColor;
				case AttributeCode.PointLabels_BackColor: return pointLabels.backColor;
				case AttributeCode.PointLabels_BorderColor: return pointLabels.borderColor;
				case AttributeCode.PointLabels_BorderWidth: return pointLabels.borderWidth;
				case AttributeCode.PointLabels_Angle: return pointLabels.angle;
				case AttributeCode.PointLabels_Alignment: return pointLabels.alignment;
				case AttributeCode.PointLabels_LineAlignment: return pointLabels.lineAlignment;
				case AttributeCode.PointLabels_Offset: return pointLabels.offset;
				case AttributeCode.PointLabels_Format: return pointLabels.format;
				case AttributeCode.PointLabels_RichText: return pointLabels.richText;
				default: return null;
			}
		}

		public void SetAttribute(AttributeCode code, object value)
		{
			// Color codes take null as Color.Empty. Short fields go through Convert.ToInt16, so
			// 3.6 is stored as 4 and 40000 throws OverflowException. Every other code is cast
			// directly, so null for a bool or enum code throws NullReferenceException. A code with
			// no case is ignored.
			switch (code)
			{
				case AttributeCode.Gallery: gallery = (Gallery) value; break;
				case AttributeCode.AxisY: axisY = (AxisY) value; break;
				case AttributeCode.AxisX: axisX = (AxisX) value; break;
				case AttributeCode.Text: text = (string) value; break;
				case AttributeCode.Stacked: stacked = (Stacked) value; break;
				case AttributeCode.MarkerStep: markerStep = Convert.ToInt16(value); break;
				// true clears HideSeries and false sets it, the inverse of the code's name.
				case AttributeCode.Visible: SetFlag(AttributesFlags.HideSeries, !(bool) value); break;
				case AttributeCode.Color: color = value == null ? Color.Empty : (Color) value; break;
				case AttributeCode.AlternateColor: alternateColor = value == null ? Color.Empty : (Color) value; break;
				case AttributeCode.Pattern: pattern = (HatchStyle) value; break;
				case AttributeCode.FillMode: fillMode = (FillMode) value; break;
				case AttributeCode.BorderEffect: borderEffect = (BorderEffect) value; break;
				case AttributeCode.MarkerFont: markerFont = (Font) value; break;
				case AttributeCode.MarkerShape: markerShape = (MarkerShape) value; break;
				case AttributeCode.MarkerSize: markerSize = Convert.ToInt16(value); break;
				case AttributeCode.BarShape: barShape = (BarShape) value; break;
				case AttributeCode.Volume: volume = Convert.ToInt16(value); break;
				case AttributeCode.SeparateSlice: separateSlice = Convert.ToInt16(value); break;
				case AttributeCode.Image: image = (Image) value; break;
				case AttributeCode.Link: link = (Link) value; break;
				// Writes the Visible bit, which GetAttribute reads back as Border_Visible; series
				// visibility is unaffected.
				case AttributeCode.Border_Visible: SetFlag(AttributesFlags.Visible, (bool) value); break;
				case AttributeCode.Border_Color: border.color = value == null ? Color.Empty : (Color) value; break;
				case AttributeCode.Border_Width: border.width = Convert.ToInt16(value); break;
				case AttributeCode.Border_Style: border.dashStyle = (DashStyle) value; break;
				case AttributeCode.Border_BetweenSegments: SetFlag(AttributesFlags.SegmentBorder, (bool) value); break;
				case AttributeCode.Border_UseForLines: SetFlag(AttributesFlags.LineColor, (bool) value); break;
				case AttributeCode.Line_Width: line.width = Convert.ToInt16(value); break;
				case AttributeCode.Line_Style: line.dashStyle = (DashStyle) value; break;
				case AttributeCode.Line_StartCap: line.startCap = (LineCap) value; break;
				case AttributeCode.Line_EndCap: line.endCap = (LineCap) value; break;
				case AttributeCode.PointLabels_Visible: pointLabels.visible = (bool) value; break;
				case AttributeCode.PointLabels_Font: pointLabels.font = (Font) value; break;
				case AttributeCode.PointLabels_TextColor: pointLabels.textColor = value == null ? Color.Empty : (Color) value; break;
				case AttributeCode.PointLabels_BackColor: pointLabels.backColor = value == null ? Color.Empty : (Color) value; break;
				case AttributeCode.PointLabels_BorderColor: pointLabels.borderColor = value == null ? Color.Empty : (Color) value; break;
				case AttributeCode.PointLabels_BorderWidth: pointLabels.borderWidth = Convert.ToInt16(value); break;
				case AttributeCode.PointLabels_Angle: pointLabels.angle = Convert.ToInt16(value); break;
				case AttributeCode.PointLabels_Alignment: pointLabels.alignment = (StringAlignment) value; break;
				case AttributeCode.PointLabels_LineAlignment: pointLabels.lineAlignment = (StringAlignment) value; break;
				// A direct Point cast: a boxed PointF or Size is not converted and throws
				// InvalidCastException.
				case AttributeCode.PointLabels_Offset: pointLabels.offset = (Point) value; break;
				case AttributeCode.PointLabels_Format: pointLabels.format = (string) value; break;
				case AttributeCode.PointLabels_RichText: pointLabels.richText = (bool) value; break;
			}
		}
	}
}
