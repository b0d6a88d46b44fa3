/*
 * Paints the label side of an axis: it sizes the label band, chooses the text angle and alignment,
 * resolves highlight dimming, draws each tick label and the axis line, and draws a tag for a
 * highlighted value. The methods share one AxisPaintInfo passed by ref. Alignment, lineAlignment
 * and useTwoLevels set by ComputeLabelAngle, and lastLabelIndex set by PaintLabelText, carry over
 * to later calls in the same pass. LayoutLabelRect shrinks rects[info.nRectangleIndex] in place,
 * so later readers of that rectangle see only the space left after the labels.
 */
using System;
using System.Drawing;

using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms
{
	#region Axis

	public abstract partial class Axis : AxisSectionBase, IPersistable, ILegendItemCollection, IScrollBarContainer, IUIObjPaint, IUIObjectTrack, IHighlightObject, IRequiresAmbient, IRequiresIndex, IDisposable
	{
		#region Private Functions

		/// <summary>
		/// Draws a grid line at the axis value and, when not on the back pass, a boxed tag with its
		/// formatted value. It returns at once unless highlighting is on, the axis state is
		/// Highlighted and the AxisValue can be highlighted.
		/// </summary>
		private void PaintValueLabel (SeriesMarkPainter painter, ref AxisPaintInfo info, ref SectionAttributes attributes, int x, int y)
		{
			if ((painter.m_modeHighlight & HighlightModes.On) == 0)
				return;

			IGraphicsEx gx = painter.m_gx;
			AxisValue axisValue = new AxisValue (this);
			IHighlightResolver resolver = painter.m_highlightManager.Resolver;
			bool canHighlight = false;
			if (resolver.GetState (HighlightType.Axis, axisValue) == HighlightState.Highlighted)
				canHighlight = resolver.CanHighlight (HighlightType.AxisValue, axisValue) != Highlightable.No;
			if (!canHighlight)
				return;

			attributes.ReadLineInfo (painter, this.Grids.Major, this.Grids.Major.TickMark, true, HighlightState.Always);
			double value = axisValue.Value;
			int pixel = this.ValueToPixel (value + info.gridOffset);
			// Smoothing is switched off only for dashed lines, and the saved setting is restored
			// after the grid line so later drawing keeps it.
			SmoothFlags smooth = gx.Smooth;
			if (attributes.dashLine)
				gx.Smooth = SmoothFlags.None;

			// A horizontal axis marks the value with a vertical line at pixel x, and a vertical
			// axis marks it with a horizontal line at pixel y.
			if (info.bHorz)
			{
				x = pixel;
				this.PaintOppositeGridLines (painter, ref info, x, ref attributes, info.nTick);
			}
			else
			{
				y = pixel;
				this.PaintGridLines (painter, ref info, y, ref attributes, info.nTick);
			}

			if (attributes.dashLine)
				gx.Smooth = smooth;

			// On the back pass only the line is drawn; Grid and After are added to axisPaintRet,
			// and the tag is drawn only on a call where info.back is false.
			if (info.back)
			{
				info.axisPaintRet = info.axisPaintRet | (AxisPaint.Grid | AxisPaint.After);
				return;
			}

			double labelValue = value + info.labelOffset + info.dataOffset;
			string text = this.labelFormatter.FormatValue (labelValue, this.GetActiveFormat ());
			SizeF measured = info.gx.MeasureString (text, Font);
			Size size = measured.ToSize ();

			// The tag sits 6 pixels off the line. For a 40x12 tag at x=100, y=50 on a primary
			// horizontal axis, it lands at x=106, y=32, up and to the right of the line.
			if (info.bHorz)
			{
				if (info.bAxis2)
				{
					x -= size.Width + 6;
					y += 6;
				}
				else
				{
					x += 6;
					y -= size.Height + 6;
				}
			}
			else
			{
				if (info.bAxis2)
					x -= size.Width + 6;
				else
					x += 6;
				y += 4;
			}

			Rectangle rect = new Rectangle (new Point (x, y), size);
			// The rectangle is grown by 2 and 1 pixels for the fill and border, then shrunk back
			// so the text starts at the unpadded corner.
			rect.Inflate (2, 1);
			info.gx.FillRectangle (SystemBrushes.Info, rect);
			info.gx.DrawRectangle (Pens.Black, rect);
			rect.Inflate (-2, -1);
			info.gx.DrawString (text, Font, Brushes.Black, rect.X, rect.Y, StringFormat.GenericDefault);
		}

		/// <summary>
		/// Places and draws one tick label. Its text comes either from the fixed label array or
		/// from formatting the value. lastPosition and lastAlternatePosition persist across calls
		/// so each level checks overlap against the last label it drew.
		/// </summary>
		private void PaintLabelText (SeriesMarkPainter painter, ref AxisPaintInfo info, int x, int y, ref SectionAttributes attributes, double value, int labelNumber, int position, ref int lastPosition, ref int lastAlternatePosition, bool checkOverlap, double offset, double labelValue, bool checkUnclipped)
		{
			Point point;

			// When the label offset differs from the grid offset, the label moves to value plus
			// offset along the axis; otherwise the caller's x and y are kept.
			if (offset != info.gridOffset)
			{
				int pixel = this.ValueToPixel (value + offset);
				if (info.bHorz)
					x = pixel;
				else
					y = pixel;
			}

			x -= info.xGap;
			y += info.yGap;

			// In 3D the label sits at the axis z, pushed nWall steps in the m_zSig direction when
			// the axis lies on the wall, and is then projected to the screen.
			if (info.is3D)
			{
				Point3D point3D = default (Point3D);
				point3D.x = x;
				point3D.y = y;
				point3D.z = info.zAxis;
				ScaleInfoBase scaleInfo = painter.m_scaleInfo;
				if (info.zAxis == scaleInfo.m_zWall)
					point3D.z = point3D.z + scaleInfo.m_zSig * info.nWall;
				point = painter.m_engine3D.Project (ref point3D);
			}
			else
				point = new Point (x, y);

			// Labels whose number has the same parity as labelOffset go on the second level. With
			// labelOffset 0, labels 0, 2 and 4 shift by one label height (horizontal) or width
			// (vertical) in the iDir direction.
			bool alternate = info.useTwoLevels && (labelNumber & 1) == (info.labelOffset & 1);
			if (alternate)
			{
				if (info.bHorz)
					point.Y += info.iDir * info.szLabel.Height;
				else
					point.X -= info.iDir * info.szLabel.Width;
			}

			if (info.rightAligned && info.alignment == StringAlignment.Far)
				point.X += info.szLabel.Width;

			string text = string.Empty;
			// Set to -1 so this field holds an index only when this call takes new text from the
			// label array.
			this.lastLabelIndex = -1;
			// Rounds down the position in label steps, with 0.1 added so a value a hair below a
			// whole step still maps to that step's label. With paintMin 0, dataOffset 0 and
			// labelValueStep 2, a value of 3.98 gives 1.99 + 0.1 = 2.09, so label index 2.
			int labelIndex = (int) GeometryUtils.RoundDownWithTolerance ((value - info.paintMin + info.dataOffset) / this.labelValueStep + 0.1);

			if (info.hasLabels)
			{
				// Adjacent values that round to the same label index get empty text, so each array
				// label is drawn once.
				if (labelIndex != info.lastLabelIndex)
				{
					info.lastLabelIndex = labelIndex;
					this.lastLabelIndex = labelIndex;
					text = info.pLabel [labelIndex];
				}
			}
			else
			{
				text = this.labelFormatter.FormatValue (labelValue, this.valueFormat);
				// Formatted text is dropped when its size along the axis exceeds the gap to the
				// previous label on the same level. At position 120, previous 90 and width 35,
				// only 30 pixels are free, so the text is cleared and the previous position stays.
				if ((!info.clipped && checkUnclipped) || checkOverlap)
				{
					int previous = alternate ? lastAlternatePosition : lastPosition;
					int available = System.Math.Abs (position - previous);
					SizeF measured = info.gx.MeasureString (text, attributes.font);
					Size size = measured.ToSize ();
					if (this.labelAngle != 0)
						RotateSize (info.bHorz, ref size, this.labelAngle);

					bool tooLarge = info.bHorz ? size.Width > available : size.Height > available;
					if (tooLarge)
						text = string.Empty;
					else if (alternate)
						lastAlternatePosition = position;
					else
						lastPosition = position;
				}
			}

			Rectangle labelRect = new Rectangle (info.rcLabel.Left + point.X, info.rcLabel.Top + point.Y, info.rcLabel.Width, info.rcLabel.Height);

			// In detection mode the label rectangle is filled black in place of text, and the text
			// event is not raised.
			if (painter.m_bDetecting)
			{
				info.gx.FillRectangle (Brushes.Black, labelRect);
				return;
			}

			// The event may replace the text. Clipped labels are drawn inside labelRect, and the
			// others are drawn at the point.
			text = painter.GetAxisLabelFromEvent (this, text);
			if (info.clipped)
				attributes.drawText.DrawString (info.gx, attributes.font, text, ref labelRect);
			else
				attributes.drawText.DrawString (info.gx, attributes.font, text, point);
		}

		/// <summary>
		/// Cuts the label band out of rects[nRectangleIndex] into this.bounds and stores the
		/// smaller rectangle back. The band is capped at the rectangle's size and sits 8 pixels in
		/// when a scroll bar shows. For a primary horizontal axis with a 200-high rectangle and
		/// 20-high labels, the rectangle moves down 20 and keeps 180.
		/// </summary>
		private void LayoutLabelRect (Rectangle[] rects, ref AxisPaintInfo info)
		{
			int height = 0;
			int width = 0;
			Rectangle rect = rects [info.nRectangleIndex];
			int gap = info.scrollBarVisible ? 8 : 0;

			if (info.bHorz)
			{
				height = System.Math.Min (GetAdjustedSize (info.szLabel.Height, ref info, false), rect.Height);
				if (info.bAxis2)
					this.bounds = new Rectangle (rect.Left, rect.Bottom - height - gap, rect.Width, height);
				else
				{
					this.bounds = new Rectangle (rect.Left, rect.Top + gap, rect.Width, height);
					rect.Y += height;
				}
				rect.Height -= height;
				this.bounds.X += this.bottomMargin;
				this.bounds.Width -= this.bottomMargin + this.endOffset;
			}
			else
			{
				width = System.Math.Min (GetAdjustedSize (info.szLabel.Width, ref info, false), rect.Width);
				if (info.bAxis2)
				{
					this.bounds = new Rectangle (rect.Left + gap, rect.Top, width, rect.Height);
					rect.X += width;
				}
				else
					this.bounds = new Rectangle (rect.Right - width - gap, rect.Top, width, rect.Height);
				rect.Width -= width;
				this.bounds.Y += this.endOffset;
				this.bounds.Height -= this.bottomMargin + this.endOffset;
			}

			rects [info.nRectangleIndex] = rect;
		}

		private HighlightState GetHighlightState (SeriesMarkPainter painter, ref Color textColor, ref Color interlacedColor)
		{
			// Returns Never when highlighting is off and Normal when the axis cannot be
			// highlighted; otherwise it returns the resolver state. Only the Dimmed state dims
			// both ref colors.
			if ((painter.m_modeHighlight & HighlightModes.On) == 0)
				return HighlightState.Never;

			bool dimmed = false;
			AxisValue axisValue = new AxisValue (this);
			IHighlightResolver resolver = painter.m_highlightManager.Resolver;
			HighlightState state;

			if (resolver.CanHighlight (HighlightType.Axis, axisValue) == Highlightable.No)
				state = HighlightState.Normal;
			else
			{
				axisValue.Axis = this;
				state = resolver.GetState (HighlightType.Axis, axisValue);
				dimmed = state == HighlightState.Dimmed;
			}

			if (dimmed)
			{
				interlacedColor = painter.DimmedColor (interlacedColor);
				textColor = painter.DimmedColor (textColor);
			}

			return state;
		}

		/// <summary>
		/// Returns the text angle in tenths of a degree, so labelAngle 45 gives 450, and sets
		/// info.alignment and lineAlignment.
		/// </summary>
		private int ComputeLabelAngle (SeriesMarkPainter painter, Rectangle[] rects, ref AxisPaintInfo info, out DrawTextStyles styles)
		{
			int angle = this.labelAngle * 10;
			bool centerText = info.bHorz;

			// In a rotated view with RotateText on, the angle of the plot's horizontal midline
			// through rects[5], after 3D transform, is added. The direction is measured the other
			// way round when AngleY is strictly between 90 and 270.
			if (painter.m_rotatedView && info.bHorz && (this.axisStyles & AxisStyles.RotateText) != 0)
			{
				Point3D center = default (Point3D);
				Point3D right = default (Point3D);
				int centerX = (rects [5].Right + rects [5].Left) / 2;
				int centerY = (rects [5].Bottom + rects [5].Top) / 2;
				center.x = centerX;
				center.y = centerY;
				center.z = 0;
				painter.m_engine3D.Transform (ref center);
				right.x = rects [5].Right;
				right.y = centerY;
				right.z = 0;
				painter.m_engine3D.Transform (ref right);

				if (painter.m_engine3D.AngleY >= 270 || painter.m_engine3D.AngleY <= 90)
					angle += (int) (GeometryUtils.ToDegrees (System.Math.Atan2 ((double) center.y - right.y, (double) right.x - center.x)) * 10d);
				else
					angle += (int) (GeometryUtils.ToDegrees (System.Math.Atan2 ((double) right.y - center.y, (double) center.x - right.x)) * 10d);
			}
			else if (painter.m_rotatedView)
			{
				// In a rotated view without RotateText, text is not centered, and two-level labels
				// stay only on vertical axes.
				centerText = false;
				info.useTwoLevels = info.useTwoLevels && !info.bHorz;
			}

			StringAlignment secondaryAlignment = StringAlignment.Near;
			StringAlignment primaryAlignment = StringAlignment.Far;
			StringAlignment primaryLineAlignment = StringAlignment.Near;
			StringAlignment secondaryLineAlignment = StringAlignment.Far;
			StringAlignment verticalLineAlignment = StringAlignment.Center;

			// Any nonzero angle centers the line alignment. Vertical text on a vertical axis is
			// centered, with Near or Far chosen from the axis side and the angle half. Angles
			// above 180 on a horizontal axis swap Near and Far.
			if (this.labelAngle != 0 && !painter.m_bDetecting)
			{
				bool upperHalf = this.labelAngle <= 180;
				bool vertical = this.labelAngle == 90 || this.labelAngle == 270;
				centerText = false;
				primaryLineAlignment = StringAlignment.Center;
				secondaryLineAlignment = StringAlignment.Center;

				if (vertical && !info.bHorz)
				{
					primaryAlignment = StringAlignment.Center;
					secondaryAlignment = StringAlignment.Center;
					verticalLineAlignment = info.bAxis2 == upperHalf ? StringAlignment.Near : StringAlignment.Far;
				}
				else if (!upperHalf && info.bHorz)
				{
					primaryAlignment = StringAlignment.Near;
					secondaryAlignment = StringAlignment.Far;
				}
			}

			styles = DrawTextStyles.None;

			if (info.bHorz)
			{
				info.lineAlignment = info.bAxis2 ? secondaryLineAlignment : primaryLineAlignment;
				if (centerText)
				{
					info.alignment = StringAlignment.Center;
					return angle;
				}

				// The axis faces front when the z and x 3D signs match; this is inverted when
				// there is no floor, and the result picks primary or secondary alignment.
				bool facingFront = painter.m_scaleInfo.m_zSig == painter.m_scaleInfo.m_x3DSig;
				if (!painter.m_scaleInfo.HasFloor)
					facingFront = !facingFront;

				info.alignment = info.bAxis2 == facingFront ? primaryAlignment : secondaryAlignment;
				styles = styles | DrawTextStyles.SingleLine;
				return angle;
			}

			info.lineAlignment = verticalLineAlignment;
			// At angle 0 a vertical axis uses Near alignment with the LeftAligned style and Far
			// without it.
			if (this.labelAngle == 0)
				info.alignment = (this.axisStyles & AxisStyles.LeftAligned) != 0 ? secondaryAlignment : primaryAlignment;
			else
				info.alignment = info.bAxis2 ? secondaryAlignment : primaryAlignment;

			return angle;
		}

		/// <summary>
		/// Draws the axis line through the 3D engine across the rectangle, less bottomMargin and
		/// endOffset, one iDir pixel off xyAxis. The pen is disposed when done.
		/// </summary>
		private void DrawAxisLine (SeriesMarkPainter painter, Rectangle[] rects, ref AxisPaintInfo info)
		{
			using (Pen pen = painter.CreatePen (this.axisLine, ElementColor.Line))
			{
				Rectangle rect = rects [info.nRectangleIndex];
				if (info.bHorz)
					painter.m_engine3D.DrawLine (painter.m_gx, pen, rect.Left + this.bottomMargin, info.xyAxis - info.iDir, info.zAxis, rect.Right - this.endOffset - 1, info.xyAxis - info.iDir, info.zAxis);
				else
					painter.m_engine3D.DrawLine (painter.m_gx, pen, info.xyAxis + info.iDir, rect.Top + this.endOffset + 1, info.zAxis, info.xyAxis + info.iDir, rect.Bottom - this.bottomMargin, info.zAxis);
			}
		}

		#endregion
	}
	#endregion
}
