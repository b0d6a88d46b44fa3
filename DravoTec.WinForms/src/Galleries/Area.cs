/*
 * Paints an area chart one point at a time. Each Paint call takes the current point from
 * PaintMarkBase and compares it with the previous point kept in a PointState. It then draws the
 * trapezoid between the two points through the 3D engine. Stacked or multi-stacked charts keep one
 * state per series and return seriesStep 1, so the caller moves across series first. Other charts
 * share a single state and return pointStep 1. PaintSegment orders the two ends left to right,
 * splits a segment at the zero row when the Y axis breaks at zero, and then draws point markers
 * through Line.
 */
using System; using System.Data; using System.Drawing;
using DravoTec.WinForms.Internal;
using System.Drawing.Drawing2D;
namespace DravoTec.WinForms.Galleries
{
	public sealed class Area : IGalleryType
	{
		void IGalleryType.Reset()
		{
		}

		int IGalleryType.GetNumSeries(int subGallery)
		{
			return 1;
		}

		GalleryProp IGalleryType.GetProperties(int subGallery)
		{
            return GalleryProp.Connected | GalleryProp.MustCluster | GalleryProp.Stacked | GalleryProp.XY | GalleryProp.Centered | GalleryProp.Axis | GalleryProp.UseIniValues;
		}

		object IGalleryType.GetAttr(int subGallery, GalleryAttribute galleryAttribute, object objValue, PaintMarkBase pmb)
		{
			switch (galleryAttribute)
			{			
				case GalleryAttribute.Highlight:
					// Highlight attributes come from the Lines gallery; every other attribute
					// yields null.
					return Chart.GetPointAttributes(Gallery.Lines, objValue);
			}
			return null;
		}

		/// <summary>
		/// Previous-point memory. Paint rebuilds it whenever its length differs from the count it
		/// needs (the series count, or 1), which discards all earlier state.
		/// </summary>
		private PointState[] states;

		private void AllocateStates(int count)
		{
			states = new PointState[count];
			for(int index=0; index<count; index++)
				states[index] = new PointState();
		}

		void IGalleryType.Paint(int subGalleryType, PaintMarkBase pmb, out int seriesStep, out int pointStep)
		{
			bool stacked = pmb.m_attributesThis.stacked != Stacked.None;
			bool perSeries = stacked || pmb.m_scaleInfo.m_multiStacked;
			PointState state;
			if(perSeries)
			{
				if( states == null || states.Length != pmb.m_scaleInfo.m_seriesCount )
					this.AllocateStates(pmb.m_scaleInfo.m_seriesCount);
				state = states[pmb.m_currentSeries];
			}
			else
			{
				if( states == null || states.Length != 1 )
					this.AllocateStates(1);
				state = states[0];
			}
			int x = pmb.m_p3DMarker.x;
			int y = pmb.m_p3DMarker.y;
			int zeroY = pmb.m_xyZero;
			// A positive m_pointSign means points advance rightwards, so the area starts at its
			// left face; a negative sign swaps the start and end faces.
			Face startFace = pmb.m_pointSign > 0 
				? (Face.Left|Face.LeftBorder) 
				: (Face.Right|Face.RightBorder);
			Face endFace = pmb.m_pointSign > 0 
				? (Face.Right|Face.RightBorder)
				: (Face.Left|Face.LeftBorder);
			// The first point has no predecessor to connect to, so the state is reset and nothing
			// left over from an earlier pass carries into this one.
			if(pmb.m_currentPoint == pmb.m_firstPoint)
			{
				// A single-point series keeps painting enabled so its box is drawn below.
				if(pmb.m_firstPoint != pmb.m_lastPoint)
					pmb.m_bPaint = false;
				state.HasValue = state.Highlighted = false;
				state.Hidden = state.PrevHidden = false;
			}
			bool interpolateHidden = pmb.m_scaleInfo.m_data.InterpolateHidden;
			if(state.Hidden && !interpolateHidden)
				pmb.m_bPaint = false;
			// Highlighted is set whenever a point is hidden, so this closes the area left open
			// after the last visible point, or at a hidden final point.
			if(state.HasValue && (state.Highlighted || (pmb.m_hidden && pmb.m_currentPoint == pmb.m_lastPoint)))
			{
				// Close the area left open before a gap
				if((!pmb.m_hidden && !interpolateHidden) || pmb.m_currentPoint == pmb.m_lastPoint)
					PaintSegment(pmb, state.X, state.Y, state.X, state.Y, state.ZeroY, state.ZeroY, endFace | (Face)pmb.m_attributesThis.borderEffect);
			}
			// A segment is drawn only when painting is on and either the point moved from the
			// stored one, 3D is shown (even a zero-width step has depth), or the series has a
			// single point.
			if(pmb.m_bPaint && ((state.HasValue && (x != state.X || y != state.Y || pmb.IsFlag(AttributesFlags.Show3D))) || pmb.m_firstPoint == pmb.m_lastPoint))
			{
				if(pmb.m_currentPoint == pmb.m_firstPoint)
				{
					if(pmb.m_firstPoint == pmb.m_lastPoint)
						PaintSegment(pmb, x, y, x+1, y, zeroY, zeroY, Face.All);
				}
				else
				{
					Face face = Face.Front | Face.Back | (Face)pmb.m_attributesThis.borderEffect;
					if(pmb.IsFlag(AttributesFlags.InternalBorder))
					{
						// double.MaxValue marks a clip point. If the current point is one, side
						// borders stay off except the left border. If the previous point was one,
						// the start face also loses its borders.
						if(pmb.m_dValue == double.MaxValue)
							face |= Face.NoSideBorders|Face.LeftBorder;
						else if(state.Value == double.MaxValue)
						{
							face |= Face.NoSideBorders;
							startFace &= ~(Face.LeftBorder|Face.RightBorder);
						}
					}
					else
						face |= Face.NoSideBorders;
					// The start face is added at the first segment drawn, or after a hidden gap
					// when hidden points are not interpolated.
					if(pmb.m_currentPoint == pmb.m_firstPoint + pmb.m_pointSign || (state.PrevHidden && !interpolateHidden))
						face |= startFace;
					if(pmb.m_currentPoint == pmb.m_lastPoint)
						face |= endFace;
					if(!stacked)
						face |= Face.Top|Face.Bottom;
					else if(!pmb.m_bDetecting || pmb.m_currentSeries == pmb.m_lastSeries)
					{
						if(pmb.m_currentSeries == pmb.m_firstSeries)
							face |= Face.Top|Face.Bottom;
						else if( (pmb.m_dValue*pmb.m_axisY.PixelsPerUnit) >=0 )
							face |= Face.FullFrontEdge;
						else
							face |= Face.FullBackEdge;
					}
					PaintSegment(pmb, state.X, state.Y, x, y, state.ZeroY, zeroY, face);
				}
			}
			// Clip points (m_dValue is double.MaxValue) update the state too, so the next piece starts
			// where the line crosses the plot edge.
			if(pmb.m_hidden)
				state.Highlighted = true;
			else
			{
				state.X = x;
				state.Y = y;
				state.ZeroY = zeroY;
				state.Value = pmb.m_dValue;
				state.HasValue = true;
				state.Highlighted = false;
			}
			state.PrevHidden = state.Hidden;
			state.Hidden = pmb.m_hidden;
			// Per-series painting clears the clipped flags and asks for the next series at the
			// same point.
			if(perSeries)
			{
				pmb.m_clippedFlags = Outside.None;
				seriesStep = 1;
				pointStep = 0;
				return;
			}
			seriesStep = 0;
			pointStep = 1;
		}

		private void PaintSegment(PaintMarkBase pmb, int x1, int y1, int x2, int y2, int zero1, int zero2, Face face)
		{
            // The ends are swapped as whole pairs so that x1 <= x2 while each y and zero value
            // stays with its own x.
            if (x1 > x2)
            {
                DrawingHelpers.SwapInts(ref x1, ref x2);
                DrawingHelpers.SwapInts(ref y1, ref y2);
                DrawingHelpers.SwapInts(ref zero1, ref zero2);
            }
			Point3D from = new Point3D(), 
				to = new Point3D();
			from.z = pmb.m_p3DMarker.z;
			to.z = pmb.m_p3DMarker.z + pmb.m_zWidth;
			Brush clipBrush = ((pmb.m_clippedFlags != Outside.None) ? pmb.m_brushClipped: null);
			int zeroPixel = pmb.m_axisY.ValueToPixel(pmb.m_scaleInfo, pmb.m_fZero);
			// The segment is split only for a break-zero axis whose range spans 0, a non-vertical
			// segment, no YFrom data, and a top line that strictly crosses the zero row.
			if( (pmb.m_axisY.Style & AxisStyles.BreakZero)!=0
				&& pmb.m_minY <= 0 && pmb.m_maxY >= 0 && x2 != x1 && !pmb.m_scaleInfo.m_data.YFrom.HasData
				&& ((y1 > zeroPixel && y2 < zeroPixel) || (y1 < zeroPixel && y2 > zeroPixel)))
			{
				double k;
				double l;
				// The slope comes from the baseline when the baseline itself crosses the zero row,
				// and otherwise from the top line.
				if((zero1 > zeroPixel && zero2 < zeroPixel) || (zero1 < zeroPixel && zero2 > zeroPixel))
				{
					k = (double)(zero2 - zero1) / (x2 - x1);
					l = zero1 - k * x1;
				}
				else
				{
					k = (double)(y2 - y1) / (x2 - x1);
					l = y1 - k * x1;
				}
				// Intersection of the line y = k*x + l with the zero pixel row: x = (zeroPixel -
				// l) / k. For example, from (0,100) to (10,40) with zero at 70 gives k = -6, l =
				// 100, crossX = 5.
				int crossX = (int)((zeroPixel - l) / k);
				from.x = x1; from.y = y1; to.x = crossX; to.y = zeroPixel;
				// The left piece runs from (x1, y1) to the crossing. Its two height arguments
				// depend on which side of the zero row y1 lies.
				if(y1 < zeroPixel)
					pmb.m_engine3D.Trapezoid(pmb.m_gx, from, to, pmb.m_brushFill, pmb.m_penBorder, clipBrush, face, Flag3D.None, 
						zero1-zeroPixel, zeroPixel-y1);
				else
					pmb.m_engine3D.Trapezoid(pmb.m_gx, from, to, pmb.m_brushFill, pmb.m_penBorder, clipBrush, face, Flag3D.None, 
						zero1>zeroPixel ? zero1-zeroPixel : 0, zeroPixel-y1);
				from.x = crossX; from.y = zeroPixel; to.x = x2; to.y = y2;
				if(y2 > zeroPixel)
					pmb.m_engine3D.Trapezoid(pmb.m_gx, from, to, pmb.m_brushFill, pmb.m_penBorder, clipBrush, face, Flag3D.None, 
						zeroPixel-y2, zero2>zeroPixel ? zero2-zeroPixel : 0);
				else
					pmb.m_engine3D.Trapezoid(pmb.m_gx, from, to, pmb.m_brushFill, pmb.m_penBorder, clipBrush, face, Flag3D.None, 
						zeroPixel-y2, zero2-zeroPixel);
			}
			else
			{
				// Without a split, one trapezoid spans the ends; its extra arguments are the
				// baseline difference zero1 - zero2 and the top difference y2 - y1.
				from.x = x1; from.y = y1; to.x = x2; to.y = zero2;
				pmb.m_engine3D.Trapezoid(pmb.m_gx, from, to, pmb.m_brushFill, pmb.m_penBorder, clipBrush, face, Flag3D.CubeExactBorder, 
					zero1-zero2, y2-y1);
			}
			// Markers are painted after the fill so that it does not cover them.
			Line.PaintPointMarkers(pmb, x1, y1, x2, y2, false);
		}

		public override string ToString()
		{
			return "Area";
		}

		#region PointState
		/// <summary>
		/// Per-series memory of the last visible point's pixel position, baseline and value, plus
		/// flags for hidden points and for an area left open.
		/// </summary>
		private class PointState
		{
			public int X;
			public int Y;
			public int ZeroY;
			public bool Hidden;
			public bool PrevHidden;
			public double Value;
			public bool HasValue;
			public bool Highlighted;
		}
		#endregion
	}
}
