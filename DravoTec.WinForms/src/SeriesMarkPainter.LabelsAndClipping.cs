/*
 * Paints the label of each data point, places markers along the X axis, and clips a line segment
 * against a rectangle into polygon points. PaintCurrentPointLabel reads the loop state (current
 * series and point, clipping flags, marker position, zero pixel) that the loop fills in before the
 * call. It picks a cached DrawText, moves the label off the marker and formats the value. It then
 * lets the axis Notify event change or suppress the text and passes it to PaintPointLabel, which
 * queues it on pointLabelPainter when one exists or else draws it at once. ClipSegmentToRect
 * builds its crossing points with the two edge-point helpers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using DravoTec.WinForms.Adornments;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	internal sealed partial class SeriesMarkPainter : DravoTec.WinForms.Internal.PaintMarkBase
	{
		#region Methods
		/// <summary>
		/// When bMoving is true the label belongs to the point just passed, so the clipping flags
		/// of that point and the point one step back along m_pointSign are used.
		/// </summary>
		public override void PaintCurrentPointLabel(Point xyLabel, bool bMoving)
		{
			if (!m_attributesThis.pointLabels.visible)
				return;

			if (bMoving && m_clippedFlagsLast != 0)
				return;

			if (!bMoving && m_clippedFlags != 0)
				return;

			if (m_bDetecting)
				return;

			int currentPoint = m_currentPoint;
			// m_currentPoint is moved back only for this call and is put back on every exit after
			// this line, so the loop state is unchanged when the method returns.
			if (bMoving)
				m_currentPoint -= m_pointSign;

			double val = m_scaleInfo.m_data.Y[m_currentSeries, m_currentPoint];
			if (DataValues.IsHiddenValue(val))
			{
				m_currentPoint = currentPoint;
				return;
			}

			Point labelOffset = m_labelOffset;
			string text;
			// Angles are kept in tenths of a degree from here on; an angle of 45 becomes 450 and
			// is divided by 10 again before the sine and cosine.
			int angle = m_attributesThis.pointLabels.angle * 10;
			DrawTextStyles flags = DrawTextStyles.NoClipping;
			StringAlignment alignment, lineAlignment;
			DrawText label;

			if(m_attributesThis.pointLabels.richText)
				flags |= DrawTextStyles.RichText;

			// Negative values measured from a zero baseline get a mirrored label. Both DrawText
			// objects are built once on first use and then reused, so later changes to colour,
			// flags or angle do not reach them.
			// An empty text colour takes the chart's text colour.
			if (val < 0 && m_fZero == 0)
			{
				if (m_udtLabelsInvert == null)
				{
					alignment = m_labelsAlignment;
					lineAlignment = m_labelsLineAlignment;

					// In a horizontal chart with angle 0, or a vertical chart with a rotated
					// label, the horizontal alignment is flipped (Near to Far); in the other cases
					// the line alignment is flipped.
					if(m_scaleInfo.m_bHorizontal == (angle == 0))
						alignment = ReverseAlignment(alignment);
					else
						lineAlignment = ReverseAlignment(lineAlignment);

					m_udtLabelsInvert = new DrawText(GetElementColor(ElementColor.Text, m_attributesThis.pointLabels.textColor), alignment, lineAlignment, flags, angle, angle);
				}
				label = m_udtLabelsInvert;
				labelOffset.X = -labelOffset.X;
			}
			else
			{
				if (m_udtLabels == null)
					m_udtLabels = new DrawText(GetElementColor(ElementColor.Text, m_attributesThis.pointLabels.textColor), m_labelsAlignment, m_labelsLineAlignment, flags, angle, angle);
				label = m_udtLabels;
			}

			// The label moves away from the marker by markerSize+1, rotated with the label; for
			// markerSize 5 at angle 0, Near line alignment adds 6 to Y, Far takes 6 off and Center
			// leaves the offset as it is.
			if(pointLabelPainter == null && (m_dwTypeProp & GalleryProp.Marker)!=0 && m_attributesThis.markerShape!=MarkerShape.None)
			{
				int markerLabelSignX=0;
				int markerLabelSignY=-(m_attributesThis.markerSize+1);

				if(angle!=0)
				{
					double angleRad = GeometryUtils.ToRadians(angle / 10d);
					markerLabelSignY = (int)(-(Math.Cos(angleRad) * (m_attributesThis.markerSize + 1)));
					markerLabelSignX = (int)(-(Math.Sin(angleRad) * (m_attributesThis.markerSize + 1)));
				}

				if (m_labelsLineAlignment == StringAlignment.Near)
				{
					labelOffset.Y-=markerLabelSignY;
					labelOffset.X-=markerLabelSignX;
				}
				else if (m_labelsLineAlignment == StringAlignment.Far)
				{
					labelOffset.Y+=markerLabelSignY;
					labelOffset.X+=markerLabelSignX;
				}
			}

			// Without a format the Y value is divided by the axis ScaleUnit and formatted by the
			// axis; a format string goes through the series info string for this point.
			text = m_attributesThis.pointLabels.format==null ?
				m_axisY.GetActiveFormat().FormatNumber(val/m_axisY.ScaleUnit) :
				dataSeries.GetInfoString(m_attributesThis.pointLabels.format,HitType.Point,m_currentSeries,m_currentPoint,GetInfoStringFlag.None);

			text = GetPointLabelFromEvent(m_axisY,text,m_currentSeries,m_currentPoint);

			labelOffset.Offset(m_labelOffsetUser.X,m_labelOffsetUser.Y);

			// Centered labels of unconnected galleries sit halfway between the point and the zero
			// baseline at the same depth; in a vertical chart a point at Y 100 over a baseline at
			// Y 300 puts the label at Y 200.
			if(!m_bConnected && (m_dwTypeProp & GalleryProp.UseIniValues) != 0 &&
				m_attributesThis.pointLabels.alignment==StringAlignment.Center && m_attributesThis.pointLabels.lineAlignment==StringAlignment.Center)
			{
				Point3D p3D = new Point3D();
				Point projected;
				p3D.z = m_p3DMarker.z;

				if(m_scaleInfo.m_bHorizontal)
				{
					p3D.y = m_p3DMarker.y;
					p3D.x = m_xyZero;
					projected = m_engine3D.Project(ref p3D);
					projected.X = (xyLabel.X + projected.X) / 2;
				}
				else
				{
					p3D.x = m_p3DMarker.x;
					p3D.y = m_xyZero;
					projected = m_engine3D.Project(ref p3D);
					projected.Y = (xyLabel.Y + projected.Y) / 2;
				}

				xyLabel.X = projected.X;
				xyLabel.Y = projected.Y;
			}

			// The marker and user offsets are added after the centering, so they shift the
			// centered position as well.
			xyLabel.Y += labelOffset.Y;
			xyLabel.X += labelOffset.X;

			if (text != null)
				PaintPointLabel(label,text,xyLabel);

			m_currentPoint = currentPoint;
		}

		public override void PaintPointLabel(DrawText label,string text,Point org)
		{
			if (pointLabelPainter != null)
			{
				int offsetBorder;
				// The queued painter gets the marker radius plus one as border so it can keep the
				// label off the marker; without markers this is 0.
				if ((m_dwTypeProp & GalleryProp.Marker) == 0 || m_attributesThis.markerShape == MarkerShape.None)
					offsetBorder=0;
				else
					offsetBorder=m_attributesThis.markerSize+1;
				pointLabelPainter.AddLabel(label, text, org, offsetBorder, m_labelFont, labelBackBrush, labelBorderPen);
				return;
			}

			// CurrentObject is cleared while the label is drawn and restored afterwards, so later
			// drawing for the point keeps the object it had.
			object old = m_gx.CurrentObject;
			m_gx.CurrentObject = null;

			if (labelBackBrush != null || labelBorderPen != null)
			{
				System.Drawing.Rectangle bounds;
				// The background and border follow the polygon when GetTextBounds returns one,
				// else the returned rectangle bounds.
				Point[] polygon = label.GetTextBounds(m_gx, m_labelFont,text, org,out bounds);
				if (polygon != null)
				{
					if (labelBackBrush != null)
						m_gx.FillPolygon(labelBackBrush, polygon);
					if (labelBorderPen != null)
						m_gx.DrawPolygon(labelBorderPen, polygon);
				}
				else
				{
					if (labelBackBrush != null)
						m_gx.FillRectangle(labelBackBrush, bounds);
					if (labelBorderPen != null)
						m_gx.DrawRectangle(labelBorderPen,bounds);
				}
			}

			label.DrawString(m_gx,m_labelFont,text,org);

			m_gx.CurrentObject = old;
		}

		public override string GetPointLabelFromEvent(Axis axis, string text, int series, int point)
		{
			// Only axes with the Notify style raise the event; if a handler marks it Handled, null
			// is returned and the caller draws no label.
			if( (axis.Style & AxisStyles.Notify) != 0 )
			{
				PointLabelEventArgs e = new PointLabelEventArgs(text, series, point, axis);
				dataSeries.OnGetPointLabel(e);
				if( e.TextChanged )
					text = e.Text;
				if( e.Handled )
					return null;
			}

			return text;
		}

		public override string GetAxisLabelFromEvent(DravoTec.WinForms.Axis axis, string text)
		{
			// Unlike the point label event, Handled is not checked here; only a changed text is
			// taken.
			if( (axis.Style & AxisStyles.Notify) != 0)
			{
				AxisLabelEventArgs e = new AxisLabelEventArgs(axis, text);
				dataSeries.OnGetAxisLabel(e);
				if( e.TextChanged )
					text = e.Text;
			}

			return text;
		}

		public override int GetMarkerPos(int series,int x,out double fx)
		{
			Axis axis = m_axisX;

			// With X data the X value is read directly; otherwise it comes from the point index,
			// e.g. ValidatedMin 0 and index 2 give 2, or 2.5 when the gallery is centered.
			if((m_flags & PaintMarkFlags.UseXData) != 0)
			{
				fx = m_scaleInfo.m_data.X[series,x];
			}
			else if((axis.Style & AxisStyles.Inverted)!=0)
			{
				fx = axis.ValidatedMax + x + 1;
				if((m_dwTypeProp & GalleryProp.Centered)!=0)
					fx = fx - 0.5;
			}
			else
			{
				fx = axis.ValidatedMin + x;
				if((m_dwTypeProp & GalleryProp.Centered)!=0)
					fx = fx + 0.5;
			}
			return axis.ValueToPixel(fx);
		}

		public override void GetPointPos()
		{
			// In a horizontal chart the value runs along x and the index along y, so the two are
			// swapped.
			if(m_scaleInfo.m_bHorizontal)
			{
				m_p3DMarker.x = m_xyValue;
				m_p3DMarker.y = m_xyIndex;
			}
			else
			{
				m_p3DMarker.x = m_xyIndex;
				m_p3DMarker.y = m_xyValue;
			}
		}
		#endregion

		#region Helpers

		/// <summary>
		/// Adds at most two crossing points: it finds the y where the segment from (left,top) to
		/// (right,bottom) reaches x = leftOld, e.g. (0,0)-(100,50) at 40 gives y 20, and keeps it
		/// only inside limits.
		/// </summary>
		void AddVerticalEdgePoint(ref RECT rectangle, ref RECT limits, ref System.Drawing.Point[] polygon, ref int points, int leftOld)
		{
			if(points >= 2)
				return;

			int y;
			
			// A vertical segment has no single crossing y and adds nothing.
			if(rectangle.right != rectangle.left)
			{
				y = rectangle.top + DrawingHelpers.MultiplyDivide(rectangle.bottom - rectangle.top,leftOld - rectangle.left,rectangle.right - rectangle.left);
				if(y >= limits.top && y <= limits.bottom)
					polygon[points++] = new Point(leftOld,y);
			}
		}

		/// <summary>
		/// Same as the vertical case with the axes swapped: x is interpolated where the segment
		/// reaches y = topOld.
		/// </summary>
		void AddHorizontalEdgePoint(ref RECT rectangle, ref RECT limits, ref System.Drawing.Point[] polygon, ref int points, int topOld)
		{
			if(points >= 2)
				return;
		
			int x;
			
			if(rectangle.top!=rectangle.bottom)
			{
				x = rectangle.left + DrawingHelpers.MultiplyDivide(rectangle.right - rectangle.left,topOld - rectangle.top,rectangle.bottom - rectangle.top);
				if(x >= limits.left && x <= limits.right)
					polygon[points++] = new Point(x,topOld);
			}
		}
	
		/// <summary>
		/// rectangle is the clip box and limits holds the segment ends; points are appended to
		/// polygon, at most three when points starts at 0. Both RECTs are passed by ref and stay
		/// multiplied by the signs on return.
		/// </summary>
		void ClipSegmentToRect(ref RECT rectangle, ref RECT limits, int signX, int signY, bool low, bool high, Outside lowOutside, Outside highOutside,
			ref Point[] polygon, ref int points)
		{
			int limitsTop,limitsBottom,x;
			RECT limitsX = new RECT();
			Outside outside = lowOutside | highOutside;

			// Multiplying by the signs makes left and top the smaller edges, so one set of min and
			// max tests works for any direction.
			rectangle.left = rectangle.left * signX;
			rectangle.top = rectangle.top * signY;
			rectangle.right = rectangle.right * signX;
			rectangle.bottom = rectangle.bottom * signY;
			limits.left = limits.left * signX;
			limits.top = limits.top * signY;
			limits.right = limits.right * signX;
			limits.bottom = limits.bottom * signY;

			if(low)
			{
				// A segment whose ends lie outside on the same side adds nothing, not even its end
				// point.
				if((outside & Outside.Horizontal) != 0 && (lowOutside & Outside.Horizontal) == (highOutside & Outside.Horizontal))
					return;

				if(lowOutside == highOutside && (outside & Outside.Vertical) == 0)
					return;

				limitsTop = System.Math.Min(limits.top,limits.bottom);
				limitsBottom = System.Math.Max(limits.top,limits.bottom);

				// The overlap of the segment's box with the clip box, widened by one so edge
				// values still count.
				limitsX.left = System.Math.Max(rectangle.left, System.Math.Min(limits.left, limits.right));
				limitsX.top = System.Math.Max(rectangle.top, limitsTop);
				limitsX.right = System.Math.Min(rectangle.right, System.Math.Max(limits.left, limits.right)) + 1;
				limitsX.bottom = System.Math.Min(rectangle.bottom, limitsBottom) + 1;

				if(!limitsX.IsEmpty())
				{
					if((outside & Outside.Up) != 0)
						AddHorizontalEdgePoint(ref limits,ref limitsX,ref polygon,ref points,rectangle.top);
					if((outside & Outside.Down) != 0)
						AddHorizontalEdgePoint(ref limits,ref limitsX,ref polygon,ref points,rectangle.bottom);
				}

				if(high)
				{
					if((outside & Outside.Vertical) != 0)
					{
						limitsX.top = limitsTop;
						limitsX.bottom = limitsBottom + 1;
					}
					if((outside & Outside.Left) != 0)
						AddVerticalEdgePoint(ref limits,ref limitsX,ref polygon,ref points,rectangle.left);
					if((outside & Outside.Right) != 0)
						AddVerticalEdgePoint(ref limits,ref limitsX,ref polygon,ref points,rectangle.right);
				}
			}

			// Two crossing points are ordered so the one nearer the segment start comes first.
			if(points == 2 && System.Math.Abs(polygon[0].X - limits.left)>System.Math.Abs(polygon[1].X - limits.left))
			{
				DrawingHelpers.SwapPoints(ref polygon[0],ref polygon[1]);
			}

			// The segment end is always appended, and every point is then clamped into the clip
			// box and turned back by the signs.
			polygon[points].X = limits.right;
			polygon[points].Y = limits.bottom;
			points++;

			for(x=0;x<points;x++)
			{
				if(polygon[x].X < rectangle.left)
					polygon[x].X = rectangle.left;
				else if(polygon[x].X > rectangle.right)
					polygon[x].X = rectangle.right;

				if(polygon[x].Y < rectangle.top)
					polygon[x].Y = rectangle.top;
				else if(polygon[x].Y > rectangle.bottom)
					polygon[x].Y = rectangle.bottom;

				polygon[x].X *= signX;
				polygon[x].Y *= signY;
			}
		}
		#endregion
	}
}
