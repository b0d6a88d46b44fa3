/*
 * Draws beveled borders made of one-pixel layers and shrinks the working rectangle by each layer
 * drawn. DrawEdge derives four shades from a single face colour, then draws the outer layer before
 * the inner one, or the inner before the outer when Swap is set. Each layer method chooses its
 * top-left and bottom-right colours, paints edge strips through FillBorderRects, and then deflates
 * the rectangle with CalcEdge so that the next layer lands inside it. Both layer methods accept a
 * null gx to compute sizes only, and the shrunk rectangle is copied back to the caller only under
 * the Adjust flag.
 */
using System;
using System.Drawing;

namespace DravoTec.WinForms.Internal
{
	public struct SimpleBorderCore
	{
		#region CalcEdge
		
		public static void CalcEdge(ref Rectangle r, BorderCoreType wEdge, BorderCoreFlag wFlags, bool bFlat)
		{ // adjusts given rectangle by deflating it with current edge flag
			// Counts one for each of the Outer and Inner groups present; for example, (0,0,10,10)
			// with both groups and all Rect sides becomes (2,2,6,6).
			int iBorder = 0;

			if ((wEdge & BorderCoreType.Outer) != 0)
				++iBorder;
			if ((wEdge & BorderCoreType.Inner) != 0)
				++iBorder;

			if ((wFlags & BorderCoreFlag.Rect)==BorderCoreFlag.Rect)
			{
				r.Inflate(-iBorder, -iBorder);
				return;
			}

			if ((wFlags & BorderCoreFlag.Left) != 0)
			{
				r.X += iBorder;
				r.Width -= iBorder;
			}
			if ((wFlags & BorderCoreFlag.Top) != 0)
			{
				r.Y += iBorder;
				r.Height -= iBorder;
			}
			// Flat edges occupy only the left and top sides, so the right and bottom sides are not
			// deflated.
			if ((wEdge & BorderCoreType.Flat) != 0)
				return;
			if ((wFlags & BorderCoreFlag.Right) != 0)
			{
				if (bFlat)
					r.X += iBorder;
				r.Width -= iBorder;
			}
			if ((wFlags & BorderCoreFlag.Bottom) != 0)
			{
				if (bFlat)
					r.Y += iBorder;
				r.Height -= iBorder;
			}
		}

		#endregion

		#region DrawOuterBorder
		internal static void DrawOuterBorder(IGraphicsEx gx, ref Rectangle r, BorderCoreType wEdge, BorderCoreFlag wFlags, Color cFace, Color c3Dshadow, Color c3Ddkshadow, Color c3Dlight, Color c3Dhilight)
		{ // draws the outer edge and deflates the rectangle by it
			Color cTopLeft, cBottomRight;

			// Raised uses light over dark shadow and sunken uses shadow over light; any other edge
			// draws all four sides in one colour: shadow for Dark, light for Light, otherwise the
			// face colour.
			if ((wEdge & BorderCoreType.RaisedOuter) == BorderCoreType.RaisedOuter)
			{
				cTopLeft = c3Dlight;
				cBottomRight = c3Ddkshadow;
			}
			else if ((wEdge & BorderCoreType.SunkenOuter) == BorderCoreType.SunkenOuter)
			{
				cTopLeft = c3Dshadow;
				cBottomRight = c3Dlight;
			}
			else
			{
				if ((wEdge & BorderCoreType.DarkOuter) == BorderCoreType.DarkOuter)
					cTopLeft = c3Dshadow;
				else if ((wEdge & BorderCoreType.LightOuter) == BorderCoreType.LightOuter)
					cTopLeft = c3Dlight;
				else
					cTopLeft = cFace;
				cBottomRight = cTopLeft;
			}

			if (gx != null)
				FillBorderRects(gx, r, cTopLeft, cBottomRight, wFlags, wEdge);

			CalcEdge(ref r, BorderCoreType.Outer, wFlags, false);
		}
		#endregion

		#region DrawInnerBorder
		internal static void DrawInnerBorder(IGraphicsEx gx, ref Rectangle r, BorderCoreType wEdge, BorderCoreFlag wFlags, Color cFace, Color c3Dshadow, Color c3Ddkshadow, Color c3Dlight, Color c3Dhilight)
		{ // draws the inner edge and deflates the rectangle by it
			Color cTopLeft, cBottomRight;

			// A raised inner layer brightens to hilight when the outer layer is also raised; a
			// sunken inner layer has a dark-shadow top-left and a hilight bottom-right under a
			// sunken outer layer.
			if ((wEdge & BorderCoreType.RaisedInner) == BorderCoreType.RaisedInner)
			{
				if ((wEdge & BorderCoreType.RaisedOuter) == BorderCoreType.RaisedOuter)
					cTopLeft = c3Dhilight;
				else
					cTopLeft = c3Dlight;
				cBottomRight = c3Dshadow;
			}
			else
			{
				cTopLeft = c3Ddkshadow;
				if ((wEdge & BorderCoreType.SunkenOuter) == BorderCoreType.SunkenOuter)
					cBottomRight = c3Dhilight;
				else
					cBottomRight = c3Dlight;
			}

			if (gx != null)
				FillBorderRects(gx, r, cTopLeft, cBottomRight, wFlags, wEdge);

			CalcEdge(ref r, BorderCoreType.Inner, wFlags, false);
		}
		#endregion
			
		#region DrawEdge
		public static void DrawEdge(IGraphicsEx gx, ref Rectangle rSrc, BorderCoreType wEdge, BorderCoreFlag wFlags, Color clr, bool bForceSystem)
		{ // draws a border and alters input rectangle to reflect the new size
			Color c3Dshadow, c3Ddkshadow, c3Dlight, c3Dhilight;
			Rectangle r;
			SimpleBorderCore.CalcEdgeColors(clr, out c3Dshadow, out c3Ddkshadow, out c3Dlight, out c3Dhilight);
			r = rSrc;

			if ((wFlags & BorderCoreFlag.Swap)==0)
			{
				if ((wEdge & BorderCoreType.Outer) != 0)
					DrawOuterBorder(gx, ref r, wEdge, wFlags, clr, c3Dshadow, c3Ddkshadow, c3Dlight, c3Dhilight);
				if ((wEdge & BorderCoreType.Inner) != 0)
					DrawInnerBorder(gx, ref r, wEdge, wFlags, clr, c3Dshadow, c3Ddkshadow, c3Dlight, c3Dhilight);
			}
			else
			{
				// With both layers present, the inner layer is drawn on a rectangle pulled in by
				// one pixel across the drawn side, which is restored afterwards; the outer layer
				// then paints the rectangle already deflated by the inner layer.
				if ((wEdge & BorderCoreType.Inner) != 0)
				{
					if ((wEdge & BorderCoreType.Outer) != 0)
					{
						if ((wFlags & BorderCoreFlag.Left) != 0)
							r.Inflate(0, -1);
						else
							r.Inflate(-1, 0);
					}
					DrawInnerBorder(gx, ref r, wEdge, wFlags, clr, c3Dshadow, c3Ddkshadow, c3Dlight, c3Dhilight);
					if ((wEdge & BorderCoreType.Outer) != 0)
					{
						if ((wFlags & BorderCoreFlag.Left) != 0)
							r.Inflate(0, 1);
						else
							r.Inflate(1, 0);
					}
				}
				if ((wEdge & BorderCoreType.Outer) != 0)
					DrawOuterBorder(gx, ref r, wEdge, wFlags, clr, c3Dshadow, c3Ddkshadow, c3Dlight, c3Dhilight);
			}

			// Fills the interior left after the layers are drawn, which requires a non-null gx.
			if ((wFlags & BorderCoreFlag.Middle) != 0)
			{
				SolidBrush brush = new SolidBrush(clr);
				gx.FillRectangle(brush,r);
				brush.Dispose();
			}
			// Without Adjust, the caller's rectangle is left unchanged.
			if ((wFlags & BorderCoreFlag.Adjust)!=0)
				rSrc = r;
		}
		#endregion

		#region FillBorderRects
		internal static void FillBorderRects(IGraphicsEx gx, Rectangle rSrc, Color cTopLeft, Color cBottomRight, BorderCoreFlag edgeFlags, BorderCoreType edgeType)
		{
			SolidBrush dL = new SolidBrush(cTopLeft), dDS = new SolidBrush(cBottomRight);
			int nL = rSrc.X, nT = rSrc.Y, nR = rSrc.Right - 1, nB = rSrc.Bottom - 1;
			int nDX = rSrc.Width - 1, nDY = rSrc.Height - 1;
			// For (0,0,4,4), the left and right strips cover rows 0 to 2 and the top strip covers
			// columns 0 to 2, while the bottom strip spans columns 0 to 3; together they reach all
			// twelve edge pixels.
			if ((edgeFlags & BorderCoreFlag.Rect) == BorderCoreFlag.Rect)
			{ // fill using faster rectangle drawing method
				gx.FillRectangle(dL, nL, nT, 1, nDY); // left
				gx.FillRectangle(dL, nL, nT, nDX, 1); // top

				gx.FillRectangle(dDS, nR, nT, 1, nDY); // right
				gx.FillRectangle(dDS, nL, nB, nDX + 1, 1); // bottom
			}
			else
			{ // do normal per edge drawing
				if ((edgeFlags & BorderCoreFlag.Left) != 0)
				{
					// Swap moves the top-left-coloured strip to the opposite side, and the swapped
					// coordinate stays in effect for the strips drawn after it.
					if ((edgeFlags & BorderCoreFlag.Swap) != 0)
					{
						int n = nL; nL = nR; nR = n;
					}
					
					gx.FillRectangle(dL, nL, nT, 1, nDY);	
				}
				if ((edgeFlags & BorderCoreFlag.Top) != 0)
				{
					if ((edgeFlags & BorderCoreFlag.Swap) != 0)
					{
						int n = nT; nT = nB; nB = n;
					}
					gx.FillRectangle(dL, nL, nT, nDX, 1);	
				}
				if ((edgeType & BorderCoreType.Flat) == 0)
				{
					if ((edgeFlags & BorderCoreFlag.Right) != 0)
					{
						gx.FillRectangle(dDS, nR, nT, 1, nDY);	
					}
					if ((edgeFlags & BorderCoreFlag.Bottom) != 0)
					{
						gx.FillRectangle(dDS, nL, nB, nDX + 1, 1);
					}
				}
			}

			dL.Dispose();
			dDS.Dispose();
		}
		#endregion

		#region CalcEdgeColors
		private static void CalcShadowColors(Color cFace, out Color c3Dshadow, out Color c3Ddkshadow)
		{
			// Shadow is (c+1)*3/4 and dark shadow is (c+1)/2; a face channel of 192 gives 144 and
			// 96. The results are opaque whatever the face's alpha.
			int r = cFace.R + 1;
			int g = cFace.G + 1;
			int b = cFace.B + 1;
			
			c3Dshadow = Color.FromArgb(r * 3 / 4, g * 3 / 4, b * 3 / 4);
			c3Ddkshadow = Color.FromArgb(r / 2, g / 2, b / 2);
		}

		private static void CalcLightColors(Color cFace, out Color c3Dlight, out Color c3Dhilight)
		{
			int r = cFace.R;
			int g = cFace.G;
			int b = cFace.B;
			// Light adds a third of each channel and hilight adds a seventh, both capped at 255; a
			// channel of 192 gives 255 and 219, while black stays black.
			c3Dlight = Color.FromArgb(Math.Min(255, r + r / 3), Math.Min(255, g + g / 3), Math.Min(255, b + b / 3));
			c3Dhilight = Color.FromArgb(Math.Min(255, r + r / 7), Math.Min(255, g + g / 7), Math.Min(255, b + b / 7));
		}

		private static void CalcEdgeColors(Color cFace, out Color c3Dshadow, out Color c3Ddkshadow, out Color c3Dlight, out Color c3Dhilight)
		{
			CalcShadowColors(cFace, out c3Dshadow, out c3Ddkshadow);
			CalcLightColors(cFace, out c3Dlight, out c3Dhilight);
		}
		#endregion
	}
}
