/*
 * Lays out one series before painting and then adjusts it for each point. SelectSeries prepares
 * the series attributes and may switch to a series that the gallery names. It then calls
 * LayoutMarks, which sets the axis ranges, the zero baseline, the marker shape and the slot
 * widths. SelectPoint swaps in a cloned attribute set when a point has its own attributes, when
 * highlighting applies or when the axis overrides them. Any multi-mask bits from these sets are
 * added to multiMaskCombined, which decides when LayoutPointLabels and CreateGDIObjects rebuild
 * fonts, brushes and pens.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	internal sealed partial class SeriesMarkPainter : PaintMarkBase
	{
		private void LayoutMarks(int series)
		{
			if (m_bAxis)
			{
				m_axisY.GetScaledRange(out m_minY, out m_maxY, true);
				m_axisX.GetScaledRange(out m_minX, out m_maxX, true);
				// Without BreakZero the baseline is the axis minimum. With it, the baseline is 0
				// when 0 lies in the range, else the end nearer zero: a range of 5..20 gives 5 and
				// -20..-5 gives -5.
				if ((m_axisY.Style & AxisStyles.BreakZero) == 0)
					m_fZero = m_minY;
				else if (m_minY <= 0 && m_maxY >= 0)
					m_fZero = 0;
				else if (m_maxY < 0)
					m_fZero = m_maxY;
				else
					m_fZero = m_minY;
			}

			// The marker is forced to None when the gallery lacks the Marker property; otherwise
			// the base shape is used unless marker shapes vary per point.
			if ((m_dwTypeProp & GalleryProp.Marker) == 0)
				m_attributesThis.markerShape = MarkerShape.None;
			else if (!IsMulti(MultiFlag.MarkerShape))
				m_attributesThis.markerShape = baseAttributes.markerShape;

			if (IsMulti(MultiFlag.Gallery))
				m_bFirst = true;

			// With m_zMax 100 and 4 depth slots each slot is 25 deep, and at volume 80 the mark
			// takes 20 of it; a single slot uses its full depth.
			m_zDist = m_scaleInfo.m_zMax / m_nDepth;
			if (m_nDepth <= 1)
				m_zWidth = m_zDist;
			else
				m_zWidth = m_zDist * m_attributesThis.volume / 100;

			// Each point gets the scale's slot width; its marker (a bar) takes the volume
			// percentage of it, e.g. a 60 px slot at volume 75 gives a 45 px bar.
			m_xyDist = m_scaleInfo.m_xyDist;
			m_xyWidth = m_xyDist * m_attributesThis.volume / 100;

			// When points carry no attributes of their own, labels are laid out once here;
			// otherwise SelectPoint lays them out per point.
			if (!dataSeries.ShouldSerializePoint())
				this.LayoutPointLabels(false);
		}

		public override int SelectSeries(int series)
		{
			this.PrepareSeriesAttributes(series);
			// When a current point is set, the gallery can name a different series; the main
			// gallery is asked only when both its type and its index differ from this series'
			// gallery.
			if (m_currentPoint != -1)
			{
				object dynamicSeries = m_attributesThis.galleryType.GetAttr(m_attributesThis.galleryIndex, GalleryAttribute.DynamicSeries, 0, this);
				if (dynamicSeries == null && m_attributesThis.galleryType != baseAttributes.galleryType && m_attributesThis.galleryIndex != baseAttributes.galleryIndex)
					dynamicSeries = baseAttributes.galleryType.GetAttr(baseAttributes.galleryIndex, GalleryAttribute.DynamicSeriesOnMainGallery, 0, this);
				// The series is switched only if it differs, so the returned value tells the
				// caller which series was actually prepared.
				if (dynamicSeries != null && (int)dynamicSeries != series)
				{
					series = (int)dynamicSeries;
					this.PrepareSeriesAttributes(series);
				}
			}

			this.LayoutMarks(series);
			m_nOriginalMarkerShape = m_attributesThis.markerShape;
			this.ResetAccumulators();
			return series;
		}

		public override bool SelectPoint(int series, int point, bool value)
		{
			// The mask is read before m_attributesThis is replaced, so the previous set's flags
			// still reach multiMaskCombined at the end.
			MultiFlag previousMask = (m_attributesThis != cloneAttributes) ? m_attributesThis.multiMask : 0;
			point = m_scaleInfo.m_data.GetPointIndex(point);
			bool eachPoint = ((m_dwTypeProp & GalleryProp.OneSeries) != 0) ? true : IsFlag(AttributesFlags.EachBar);
			bool highlight = false;
			// Attributes supplied by the axis for the previous point are dropped so they don't
			// carry over to this one.
			if (usingAxisAttributes)
				m_attributesThis = cloneAttributes;
			if (eachPoint)
			{
				// A fresh clone per point keeps per-point colours out of the shared
				// cloneAttributes.
				m_attributesThis = cloneAttributes.GetClone();
				this.ApplySeriesColors(m_attributesThis, m_currentPoint);
			}

			bool result = false;
			bool changed = false;
			// Stored point attributes are loaded into a clone, never into cloneAttributes itself.
			if (dataSeries.ShouldSerializePoint())
			{
				if (!eachPoint)
					m_attributesThis = cloneAttributes.GetClone();
				dataSeries.Points.LoadAttributes(series, point, m_attributesThis);
				changed = true;
				if (m_modeHighlight != 0)
					highlight = true;
			}
			else if (m_modeHighlight != 0)
			{
				// In highlight mode, only the HighlightPoint or HighlightMarker flags, or
				// per-point colouring, give this point its own clone.
				highlight = ((m_flags & (PaintMarkFlags.HighlightPoint | PaintMarkFlags.HighlightMarker)) != 0) | eachPoint;
				if (highlight)
				{
					if (!eachPoint)
						m_attributesThis = cloneAttributes.GetClone();
					changed = true;
				}
			}

			m_attributesThis.pointIndex = point;
			usingAxisAttributes = false;
			if (axisHasAttributes)
			{
				// A non-null result replaces the attributes; usingAxisAttributes makes the next
				// call reset to the clone.
				AttributesBase axisAttributes = m_axisX.ApplyAttributes(m_attributesThis);
				if (axisAttributes != null)
				{
					usingAxisAttributes = true;
					m_attributesThis = axisAttributes;
					changed = true;
				}
			}

			if (highlight)
				result |= DimOrHighlight(series, point, value);

			this.ApplyMonochrome(m_attributesThis);
			// The shared clone adds nothing to multiMaskCombined; only point-specific sets do.
			if (m_attributesThis != cloneAttributes)
				multiMaskCombined |= previousMask | m_attributesThis.multiMask;

			if (changed)
				this.LayoutPointLabels(false);
			return result;
		}

		private void LayoutPointLabels(bool force)
		{
			// Detection passes skip label layout unless forced, as do invisible labels when the
			// gallery doesn't force them.
			if (m_bDetecting && !force)
				return;
			if (!force && !m_attributesThis.pointLabels.visible && (m_dwTypeProp & GalleryProp.ForcePointLabel) == 0)
				return;

			const MultiFlag fontMask = MultiFlag.PointLabelAlignment | MultiFlag.PointLabelAngle | MultiFlag.AxisY
				| MultiFlag.PointLabelTextColor | MultiFlag.PointLabelFont;
			// Font and alignment are rebuilt on first use, or when any flag that changes them
			// varies per point.
			if (m_labelFont == null || (multiMaskCombined & fontMask) != 0)
			{
				Font font = m_attributesThis.pointLabels.font;
				if (font == null)
					font = ((IAmbientDisplay)dataSeries).AmbientFont;
				m_labelFont = font;
				m_labelsAlignment = m_attributesThis.pointLabels.alignment;
				m_labelsLineAlignment = m_attributesThis.pointLabels.lineAlignment;
				if (m_axisY.Inverted)
				{
					m_labelsAlignment = this.ReverseAlignment(m_labelsAlignment);
					m_labelsLineAlignment = this.ReverseAlignment(m_labelsLineAlignment);
				}

				m_cyLabel = (int)m_gx.GetFontHeight(m_labelFont);
				// Stacked marks flip the line alignment again and negate the label height, so
				// labels are offset the other way.
				if (baseAttributes.stacked != Stacked.No)
				{
					m_labelsLineAlignment = this.ReverseAlignment(m_labelsLineAlignment);
					m_cyLabel = -m_cyLabel;
				}

				// On horizontal charts the two alignments swap places, and each is reversed.
				if (m_scaleInfo.m_bHorizontal)
				{
					StringAlignment alignment = m_labelsAlignment;
					m_labelsAlignment = this.ReverseAlignment(m_labelsLineAlignment);
					m_labelsLineAlignment = this.ReverseAlignment(alignment);
				}

				// The user offset is rotated with the chart: offset (3,5) becomes (5,-3) when
				// horizontal and (3,-5) otherwise.
				if (m_scaleInfo.m_bHorizontal)
				{
					m_labelOffsetUser.X = m_attributesThis.pointLabels.offset.Y;
					m_labelOffsetUser.Y = -m_attributesThis.pointLabels.offset.X;
				}
				else
				{
					m_labelOffsetUser.X = m_attributesThis.pointLabels.offset.X;
					m_labelOffsetUser.Y = -m_attributesThis.pointLabels.offset.Y;
				}

				// The cached label objects are disposed so that they are rebuilt with the new font
				// and alignment.
				if (m_udtLabels != null)
				{
					m_udtLabels.Dispose();
					m_udtLabels = null;
				}
				if (m_udtLabelsInvert != null)
				{
					m_udtLabelsInvert.Dispose();
					m_udtLabelsInvert = null;
				}
			}

			if ((labelBackBrush == null && !m_attributesThis.pointLabels.backColor.IsEmpty) || (multiMaskCombined & MultiFlag.PointLabelBackColor) != 0)
			{
				// The old brush is disposed only while pointLabelPainter is null; a new brush is
				// made only for a non-empty colour.
				if (labelBackBrush != null && pointLabelPainter == null)
				{
					labelBackBrush.Dispose();
					labelBackBrush = null;
				}
				if (!m_attributesThis.pointLabels.backColor.IsEmpty)
					labelBackBrush = new SolidBrush(m_attributesThis.pointLabels.backColor);
			}

			if ((labelBorderPen == null && !m_attributesThis.pointLabels.borderColor.IsEmpty)
				|| (multiMaskCombined & (MultiFlag.PointLabelBorderColor | MultiFlag.PointLabelBorderWidth)) != 0)
			{
				// The same rule as for the back brush applies, and either border colour or border
				// width changing rebuilds the pen.
				if (labelBorderPen != null && pointLabelPainter == null)
				{
					labelBorderPen.Dispose();
					labelBorderPen = null;
				}
				if (!m_attributesThis.pointLabels.borderColor.IsEmpty)
					labelBorderPen = DrawingHelpers.CreatePen(m_attributesThis.pointLabels.borderColor, m_attributesThis.pointLabels.borderWidth);
			}
		}

		private void ApplySeriesColors(AttributesBase yenv, int index)
		{
			const MultiFlag mfSolid = MultiFlag.BorderColor | MultiFlag.Color | MultiFlag.Pattern;
			m_dwMultiMask |= mfSolid;
			yenv.multiMask |= mfSolid;
			// A pattern of -1 means the pattern is chosen from the index; an empty colour takes
			// the chart's default colour for that index.
			yenv.pattern = (baseAttributes.pattern == ((HatchStyle)(-1))) ? (HatchStyle)index : baseAttributes.pattern;
			yenv.color = ((baseAttributes.color.IsEmpty) ? m_chart.GetDefaultSeriesColor(index) : baseAttributes.color);
			// With no alternate colour set, the colour for the opposite border effect of the main
			// colour is used.
			yenv.alternateColor = (baseAttributes.alternateColor.IsEmpty) ? DrawingHelpers.GetBorderColor(BorderEffect.Opposite, yenv.color) : baseAttributes.alternateColor;
		}

		public void ApplyMonochrome(AttributesBase attributes)
		{
			// Monochrome overrides every colour after all other attributes, including axis
			// overrides, have been applied.
			if (IsStyle(ChartStyles.Monochrome))
			{
				attributes.alternateColor = Color.White;
				attributes.color = Color.Black;
				attributes.pointLabels.textColor = Color.Black;
				attributes.fillMode = FillMode.Monochrome;
			}
		}

		public override void CreateGDIObjects(bool onlyChanged)
		{
			if (m_bDetecting)
				return;
			m_flags &= ~(PaintMarkFlags)0x18;
			const MultiFlag brush = MultiFlag.Picture | MultiFlag.FillMode | MultiFlag.Color
				| MultiFlag.BkColor | MultiFlag.Pattern;
			// The fill brush is rebuilt on a full rebuild or when fill-related flags vary; its
			// bounds are the Y axis pane when panes exist, else the chart rectangle.
			if (!onlyChanged || (multiMaskCombined & brush) != 0)
			{
				Rectangle bounds;
				if (m_scaleInfo.m_paneInfo != null)
					bounds = m_scaleInfo.m_paneInfo[m_axisY.GetPane().Index].bounds;
				else
					bounds = m_rcChart;
				this.PrepareFillBrush(ref bounds, true);
			}

			const MultiFlag all = MultiFlag.BorderWidth | MultiFlag.BorderStyle | MultiFlag.BorderColor
				| MultiFlag.BorderEffect | MultiFlag.Color | MultiFlag.LineCap;
			if (!onlyChanged || (multiMaskCombined & all) != 0)
				this.RefreshPens();

			if ((m_dwTypeProp & GalleryProp.Marker) == 0)
				return;
			// Only negative marker shapes need the marker font built below.
			if (m_attributesThis.markerShape >= 0)
				return;
			if ((multiMaskCombined & (MultiFlag.MarkerSize | MultiFlag.MarkerFont)) != 0 || m_markerFont == null)
			{
				string name = m_attributesThis.markerFont.Name;
				FontStyle style = m_attributesThis.markerFont.Style;
				// The font size grows with the marker size: a marker size of 4 gives a 9-point
				// font.
				int size = m_attributesThis.markerSize * 2 + 1;
				if (m_markerFont != null)
					m_markerFont.Dispose();
				m_markerFont = new Font(name, size, style);
			}
		}
	}
}
