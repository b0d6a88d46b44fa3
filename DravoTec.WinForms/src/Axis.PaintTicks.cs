/*
 * Draws one axis's ticks, grid lines, interlaced bands and labels by stepping a value across the
 * axis range and turning each step into a pixel. PaintAxis first sets the gaps and the axis pixel
 * position in paintInfo. If the minor step differs from the major step, it runs a minor pass and
 * then a major pass; otherwise it runs only the major pass, and only the major pass draws labels
 * and bands. In each pass labelFormatter supplies the first step and each following step, sections
 * may override attributes per value, and every tick goes to the grid and label painters. With a
 * zero break the walk goes up from zero to the maximum, then turns and walks down toward the
 * minimum.
 */
namespace DravoTec.WinForms
{
	using System;
	using System.Drawing;
	using System.Drawing.Design;
	using System.ComponentModel.Design;
	using System.Windows.Forms;
	using DravoTec.WinForms;
	using DravoTec.WinForms.Internal;
	using DravoTec.WinForms.Adornments;
	using DravoTec.WinForms.Internal.Highlight;

	public abstract partial class Axis : AxisSectionBase, IPersistable, ILegendItemCollection, IScrollBarContainer, IUIObjPaint, IUIObjectTrack, IHighlightObject, IRequiresAmbient, IRequiresIndex, IDisposable
	{
		/// <summary>
		/// Expects pb to be a SeriesMarkPainter. On return paintInfo holds the gaps, the position
		/// of the last tick in xAct/yAct and, during hit detection, the Detected flag.
		/// </summary>
		private void PaintAxis(PaintMarkBase pb, Rectangle[] rcPaint, RepaintFlags flags, AxisPaint axisPaints, ref SectionAttributes section, ref AxisPaintInfo paintInfo, double minValue, double maxValue)
		{
			SeriesMarkPainter chartPaint = pb as SeriesMarkPainter;
			IGraphicsEx gx = chartPaint.m_gx;
			ScaleInfoBase scaleInfo = chartPaint.m_scaleInfo;
			bool wall = chartPaint.IsFlag(AttributesFlags.Show3D);
			SmoothFlags flagsPrev = gx.Smooth;
			// gridAtStart allows lines right at the start edge of the paint rectangle. It is also
			// set below when the matching edge is being repainted.
			bool gridAtStart = chartPaint.m_axesStyle == AxesStyle.None || (wall && chartPaint.m_axesStyle == AxesStyle.Math);
			int left = 0, top = 0;
			if (paintInfo.bHorz)
			{
				if (paintInfo.bAxis2)
				{
					if ((flags & RepaintFlags.Top) != 0)
						gridAtStart = true;
				}
				else if ((flags & RepaintFlags.Bottom) != 0)
					gridAtStart = true;

				top = paintInfo.xyAxis;
				paintInfo.yGap = paintInfo.nGap;
				// In 3D, the first axis of a group that is not on the wall plane is pushed off by
				// the wall depth instead of the tick length.
				if (wall && paintInfo.zAxis != scaleInfo.m_zWall && paintInfo.bFirstInGroup && paintInfo.nWall != 0)
					paintInfo.yGap += paintInfo.nWall;
				else
					paintInfo.yGap += paintInfo.nTick;
			}
			else
			{
				if (paintInfo.bAxis2)
				{
					if ((flags & RepaintFlags.Right) != 0)
						gridAtStart = true;
				}
				else
				{
					if ((flags & RepaintFlags.Left) != 0)
						gridAtStart = true;
				}

				left = paintInfo.xyAxis;
				paintInfo.xGap = paintInfo.nGap;
				// Horizontally the wall offset is signed by m_x3DSig, so it can go either way.
				if (wall && paintInfo.zAxis != scaleInfo.m_zWall && paintInfo.bFirstInGroup && paintInfo.nWall != 0)
					paintInfo.xGap -= (scaleInfo.m_x3DSig * paintInfo.nWall);
				else
					paintInfo.xGap += paintInfo.nTick;
			}

			// axis attribs
			bool gridAtEnd = gridAtStart || chartPaint.m_axesStyle == AxesStyle.Math;
			bool xData = ShouldMeasureRange(scaleInfo.m_bUseXData);
			double centerOffset = 0.0;
			// Data-index axes put ticks between points, so the range is shortened by half a unit
			// and values are shifted by 0.5.
			if (xData)
			{
				centerOffset = 0.5;
				maxValue -= centerOffset;
			}

			// A minor step equal to the major step, or zero, means a single major pass. Otherwise
			// the minor pass runs first and the loop end switches to major, so major lines are
			// drawn over minor ones.
			bool major = (autoStep == innerSpacing) || (autoStep == 0.0);
			bool repeat = true;
			while (repeat)
			{
				bool showLabels;
				int nBaseOfPower;
				double delta;
				GridLine grid;
				if (major)
				{
					showLabels = (axisStyles & AxisStyles.HideText) == 0 && (axisPaints & AxisPaint.Labels) != 0;
					nBaseOfPower = firstLabelValue;
					delta = innerSpacing;
					grid = Grids.Major;
					repeat = false;
				}
				else
				{
					showLabels = false;
					nBaseOfPower = 0;
					delta = autoStep;
					grid = Grids.Minor;
				}

				section.ReadGridInfo(chartPaint, grid, paintInfo.highlightGridState);
				section.major = major;

				if (chartPaint.m_bDetecting)
					section.showGrid = false;

				// Grid lines are drawn in the back pass unless GridFront is set, in which case
				// they are drawn only in the front pass.
				if (paintInfo.back ? (axisStyles & AxisStyles.GridFront) != 0 : (axisStyles & AxisStyles.GridFront) == 0)
					section.showGrid = false;

				paintInfo.lastLabelIndex = -1;
				paintInfo.labelOffset = 0;
				int offsetInt = 0;
				double offsetDouble = 0.0;
				if (xData)
				{
					offsetDouble = centerOffset;
					offsetInt = scaleInfo.m_data.RealTimeDataOffset;
					paintInfo.labelOffset = scaleInfo.m_data.RealTimeLabelOffset;
				}

				bool zeroBreak = HasZeroBreak();
				double value = zeroBreak ? 0.0 : minValue + centerOffset;
				bool centered = major && (axisStyles & AxisStyles.Centered) != 0;

				double logMin = ToLogValue(zeroBreak ? 0.0 : paintInfo.paintMin + centerOffset);
				// CalculateStep gives the first advance from the start value, clamped to
				// non-negative. It may also change centered.
				delta = Math.Max(labelFormatter.CalculateStep(ToLogValue(value), logMin, delta, ref centered), 0.0);

				bool showEnds = ((axisStyles & AxisStyles.ShowEnds) != 0) || centered;
				int tickSize = paintInfo.nTick;
				if (!major)
					tickSize /= 2;

				paintInfo.gridOffset = 0.0;
				if (centered)
				{
					if (xData)
						paintInfo.gridOffset = centerOffset;

					// Long ticks on centered axes reach across the label band, extended in the
					// direction of the tick's sign.
					if ((axisStyles & AxisStyles.LongTick) != 0 && major && !chartPaint.m_rotatedView)
					{
						if (paintInfo.nTick >= 0)
							tickSize += paintInfo.labelPixels;
						else
							tickSize -= paintInfo.labelPixels;
					}
				}

				// Without a log base, a first label value sets the first advance to
				// firstLabelValue times autoStep, one less on data-index axes.
				if (logBase == 0.0 && nBaseOfPower != 0)
				{
					double step = nBaseOfPower;
					if (autoStep > 0.0)
						step *= autoStep;
					delta = xData ? step - 1.0 : step;
				}

				paintInfo.dataOffset = 0.0;
				// A real-time offset shifts ticks so they stay on step multiples. For example,
				// offsetInt 7, labelOffset 0 and step 5, with RoundDownWithTolerance(1.4) = 1,
				// give dataOffset 2 and add 5 - 2 = 3 to delta.
				if (xData && offsetInt != 0)
				{
					double absDelta = Math.Abs(innerSpacing);
					paintInfo.dataOffset = offsetInt - paintInfo.labelOffset - GeometryUtils.RoundDownWithTolerance((offsetInt - paintInfo.labelOffset) / absDelta) * absDelta;
					int i = (int)(offsetInt - GeometryUtils.RoundDownWithTolerance(offsetInt / absDelta) * absDelta);
					if (i != 0)
						delta += absDelta - i;
				}

				value += delta;
				int labelIndex = (int)(minValue + centerOffset);
				if (sections != null)
					sections.Reset(false);

				int pixel = 0;
				// firstPixel and lastPixel are shared with PaintLabelText by reference; for
				// centered axes firstPixel starts at the minimum's pixel.
				int firstPixel = centered ? ValueToPixel(minValue) : 0;
				int lastPixel = firstPixel;
				bool minReached = false;
				bool maxReached = false;
				int indexSign = 1;
				bool bFirst = true;

				while (true)
				{
					// A thousandth of the step, signed with the walk direction, absorbs rounding
					// at the ends.
					double tolerance = indexSign * (delta / 1000.0);
					bool forceLabel = false;

					if (value > maxValue + tolerance)
					{
						// Past the maximum, the walk stops unless ShowEnds asks for a final tick
						// there that has not been drawn yet and the previous tick did not already
						// sit on it.
						if (!showEnds || maxReached || value == maxValue + delta)
						{
							// With a zero break the upward walk is done, so it restarts one step
							// below zero and walks down with label indexes counting from 1.
							if (!zeroBreak)
								break;

							value = -delta;
							delta = -delta;
							indexSign = -1;
							labelIndex = 1;
							if (sections != null)
							{
								sections.RestoreAttributes(ref section);
								sections.Reset(true);
							}
							continue;
						}

						// Clamp the overshooting tick to the maximum and shorten the step to
						// match. For example, a previous tick at 8 with step 3 and maximum 10
						// gives value 10 and delta 2.
						delta = maxValue - (value - delta);
						maxReached = true;
						value = maxValue;
						lastPixel = pixel;
						forceLabel = true;
					}

					// Mirror of the maximum case for the downward walk, except that passing the
					// minimum ends the walk instead of turning it.
					if (value < minValue - tolerance)
					{
						if (!showEnds || minReached || value == minValue + delta)
							break;

						value = minValue;
						minReached = true;
						lastPixel = pixel;
						forceLabel = true;
					}

					double textOffset = paintInfo.dataOffset;
					double labelValue = value + paintInfo.labelOffset + paintInfo.dataOffset;
					bool labelFlag;
					bool showLabel;
					// NextStep gives the step to the next tick and decides whether this tick is
					// labeled. The result is clamped to non-negative and signed with the walk
					// direction.
					double nextDelta = indexSign * Math.Max(labelFormatter.NextStep(value, maxValue, out labelFlag, out showLabel, ref labelValue), 0.0);
					labelValue = labelValue * labelValueStep / minorUnit;

					if (sections != null)
						paintInfo.axisSection = sections.PaintSections(chartPaint, axisPaints, this, major, labelValue, ref section);

					bool hasTicks = section.tickMark != TickMark.None;

					// interlaced bands
					bool interlace = major && section.interlaced && paintInfo.back && !chartPaint.m_bDetecting;
					// Bands fill every other step. Comparing parity with offsetInt keeps bands
					// tied to the data as the real-time offset moves; on the downward walk the
					// range is passed low end first.
					if (interlace && (labelIndex & 1) != (offsetInt & 1))
					{
						Brush brush = new SolidBrush(section.colorInterlaced);
						if (indexSign >= 0)
							chartPaint.FillAxisRange(brush, section.colorInterlaced, value + paintInfo.gridOffset, value + paintInfo.gridOffset + nextDelta, this);
						else
							chartPaint.FillAxisRange(brush, section.colorInterlaced, value + nextDelta + paintInfo.gridOffset, value + paintInfo.gridOffset, this);
						brush.Dispose();
					}

					// CurrentObject is cleared while ticks and grid lines are drawn, then restored
					// before the label.
					object tempObject = gx.CurrentObject;
					gx.CurrentObject = null;

					pixel = ValueToPixel(scaleInfo, value + paintInfo.gridOffset);
					// Dashed lines are drawn without smoothing, which is restored to the value
					// saved on entry.
					if (section.dashLine)
						gx.Smooth = SmoothFlags.None;

					if (paintInfo.bHorz)
					{
						left = pixel;
						// Lines within a pixel of the rectangle's start or end edge are skipped
						// unless that edge allows them.
						if ((hasTicks || section.showGrid)
							&& (gridAtEnd || left < rcPaint[paintInfo.nRectangleIndex].Right - 1)
							&& (gridAtStart || left > rcPaint[paintInfo.nRectangleIndex].Left + 1))
							PaintOppositeGridLines(chartPaint, ref paintInfo, left, ref section, tickSize);
					}
					else
					{
						top = pixel;
						// Vertically the top edge is moved in by endOffset and the bottom edge by
						// bottomMargin.
						if ((hasTicks || section.showGrid)
							&& (gridAtEnd || top > rcPaint[paintInfo.nRectangleIndex].Top + endOffset + 1)
							&& (gridAtStart || top < rcPaint[paintInfo.nRectangleIndex].Bottom - bottomMargin - 1))
							PaintGridLines(chartPaint, ref paintInfo, top, ref section, tickSize);
					}

					if (section.dashLine)
						gx.Smooth = flagsPrev;

					if (centered)
					{
						// Centered labels sit half a step back, between ticks. The first one also
						// drops the data-index half unit, or is forced on, or is hidden when the
						// step is zero.
						textOffset -= delta / 2.0 - offsetDouble;
						if (bFirst)
						{
							if (xData)
								textOffset -= centerOffset;
							else if (delta != 0.0)
								forceLabel = true;
							else
								showLabel = false;
						}
					}

					gx.CurrentObject = tempObject;

					if (showLabels && showLabel && (textOffset == 0.0 || value + textOffset <= maxValue || value + textOffset >= minValue))
					{
						// For custom steps on a clipped axis, the label box is resized for each
						// step's width.
						if (paintInfo.clipped && customSteps != null)
						{
							Size size = ComputeLabelSize(delta, paintInfo.clipped, paintInfo.bHorz, paintInfo.useTwoLevels, paintInfo.szLabel);
							paintInfo.rcLabel = GetTextBounds(paintInfo.alignment, paintInfo.lineAlignment, size);
						}

						PaintLabelText(chartPaint, ref paintInfo, left, top, ref section, value, labelIndex, pixel, ref lastPixel, ref firstPixel, forceLabel, textOffset, labelValue, labelFlag);

						// During hit testing the walk stops at the first label that hits.
						if (chartPaint.m_bDetecting && chartPaint.DetectCheck())
						{
							paintInfo.axisPaintRet |= AxisPaint.Detected;
							break;
						}
					}

					labelIndex++;
					delta = nextDelta;
					value += delta;
					bFirst = false;
				}

				if (sections != null)
					sections.RestoreAttributes(ref section);

				if (section.penGrid != null)
					section.penGrid.Dispose();

				major = true;
			}

			// Records the last tick's pixel along the axis and the axis line's position across it.
			paintInfo.xAct = left;
			paintInfo.yAct = top;
		}
	}
}
