/*
 * Paints a border from two image layers. For each border section, the trailing layer's frame is
 * drawn with the inherited color map, and the leading layer's frame, when it has an image, is
 * drawn over it without attributes. Draw stretches both frames into the target, DrawTiled either
 * stretches them or repeats them along one axis, and PaintCorners places the four corner frames at
 * the edges of a rectangle. GetCornerSize supplies frame sizes, which ShrinkContentRect uses to
 * inset the content rectangle when the base renderer does not handle it. The layers and flags are
 * copied from the source once, in the constructor.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Adornments
{
	internal sealed class ImageAdornmentPainter : BorderRenderer
	{
		private FileBorderSource source;
		internal ImageLayer leadingLayer;
		internal ImageLayer trailingLayer;
		internal PainterFlags painterFlags;

		public ImageAdornmentPainter(FileBorderSource source) : base(source)
		{
			this.source = source;
			this.leadingLayer = this.source.LeadingLayer;
			this.trailingLayer = this.source.TrailingLayer;
			this.painterFlags = this.source.Flags;
			// The border type is taken from the source only when the InternalRectObj flag is set;
			// otherwise SetBorderType is not called here.
			if ((this.painterFlags & PainterFlags.InternalRectObj) != 0)
				this.SetBorderType(this.source.BorderType);
		}

		// =============================================================

		public override void Draw(IGraphicsEx gx, BorderSection section, ref System.Drawing.Rectangle r)
		{
			ImageFrame leading = this.leadingLayer.GetFrame(section);
			ImageFrame trailing = this.trailingLayer.GetFrame(section);

			gx.DrawImage(trailing.Image, r, trailing.Bounds.X, trailing.Bounds.Y, trailing.Bounds.Width, trailing.Bounds.Height, GraphicsUnit.Pixel, colorMap);

			// The trailing frame is painted first so that the leading frame lands on top of it.
			if (leading.Image != null)
				gx.DrawImage(leading.Image, r, leading.Bounds.X, leading.Bounds.Y, leading.Bounds.Width, leading.Bounds.Height, GraphicsUnit.Pixel, null);
		}

		public override void DrawTiled(IGraphicsEx gx, BorderSection section, ref System.Drawing.Rectangle r, int orientation, bool horizontal)
		{
			ImageFrame leading = this.leadingLayer.GetFrame(section);
			ImageFrame trailing = this.trailingLayer.GetFrame(section);

			System.Drawing.Rectangle leadRect = leading.Bounds;
			System.Drawing.Rectangle trailRect = trailing.Bounds;

			int nTrailX = trailRect.X;
			int nTrailY = trailRect.Y;
			int nTrailW = trailRect.Width;
			int nTrailH = trailRect.Height;

			int nLeadX = leadRect.X;
			int nLeadY = leadRect.Y;
			int nLeadW = leadRect.Width;
			int nLeadH = leadRect.Height;

			bool bTileTrailing = false;

			// With MaskScale set and a nonzero orientation, the trailing frame is tiled further
			// down. Otherwise it is stretched once, with its source trimmed by one pixel at each
			// end of the run direction: top and bottom when vertical, left and right when
			// horizontal.
			if ((this.painterFlags & PainterFlags.MaskScale) != 0 && orientation != 0)
				bTileTrailing = true;
			else if (!horizontal)
				gx.DrawImage(trailing.Image, r, nTrailX, nTrailY + 1, nTrailW, nTrailH - 2, GraphicsUnit.Pixel, colorMap);
			else
				gx.DrawImage(trailing.Image, r, nTrailX + 1, nTrailY, nTrailW - 2, nTrailH, GraphicsUnit.Pixel, colorMap);

			// Orientation 0 means stretch only: the leading frame gets the same one-pixel trim and
			// nothing is tiled.
			if (orientation == 0)
			{
				if (leading.Image == null)
					return;

				if (!horizontal)
					gx.DrawImage(leading.Image, r, nLeadX, nLeadY + 1, nLeadW, nLeadH - 2, GraphicsUnit.Pixel, null);
				else
					gx.DrawImage(leading.Image, r, nLeadX + 1, nLeadY, nLeadW - 2, nLeadH, GraphicsUnit.Pixel, null);

				return;
			}

			// Tiles start at the target's top-left corner with the leading frame's size.
			System.Drawing.Rectangle rcDest = new System.Drawing.Rectangle(r.Left, r.Top, leadRect.Width, leadRect.Height);
			int nLimit;

			if (horizontal)
			{
				if (bTileTrailing)
				{
					// Whole tiles are drawn while one still fits. For example, a target from 0 to
					// 25 with 10-pixel tiles draws at 0 and 10, then a 5-pixel remainder at 20
					// that is cropped from the frame's left part rather than scaled.
					nLimit = r.Right - nTrailW;
					while (rcDest.X <= nLimit)
					{
						gx.DrawImage(trailing.Image, rcDest, nTrailX, nTrailY, nTrailW, nTrailH, GraphicsUnit.Pixel, colorMap);
						rcDest.X += nTrailW;
					}

					if (rcDest.X < r.Right)
					{
						rcDest.Width = r.Right - rcDest.X;
						gx.DrawImage(trailing.Image, rcDest, nTrailX, nTrailY, rcDest.Width, nTrailH, GraphicsUnit.Pixel, colorMap);
					}

					// Reset so that the leading tiles restart at the target's origin, over the
					// trailing ones.
					rcDest = new System.Drawing.Rectangle(r.Left, r.Top, leadRect.Width, leadRect.Height);
				}

				if (leading.Image == null)
					return;

				nLimit = r.Right - nLeadW;
				while (rcDest.X <= nLimit)
				{
					gx.DrawImage(leading.Image, rcDest, nLeadX, nLeadY, nLeadW, nLeadH, GraphicsUnit.Pixel, null);
					rcDest.X += nLeadW;
				}

				if (rcDest.X < r.Right)
				{
					rcDest.Width = r.Right - rcDest.X;
					gx.DrawImage(leading.Image, rcDest, nLeadX, nLeadY, rcDest.Width, nLeadH, GraphicsUnit.Pixel, null);
				}
			}
			else
			{
				if (bTileTrailing)
				{
					nLimit = r.Bottom - nTrailH;
					while (rcDest.Y <= nLimit)
					{
						gx.DrawImage(trailing.Image, rcDest, nTrailX, nTrailY, nTrailW, nTrailH, GraphicsUnit.Pixel, colorMap);
						rcDest.Y += nTrailH;
					}

					if (rcDest.Y < r.Bottom)
					{
						rcDest.Height = r.Bottom - rcDest.Y;
						gx.DrawImage(trailing.Image, rcDest, nTrailX, nTrailY, nTrailW, rcDest.Height, GraphicsUnit.Pixel, colorMap);
					}

					rcDest = new System.Drawing.Rectangle(r.Left, r.Top, leadRect.Width, leadRect.Height);
				}

				if (leading.Image == null)
					return;

				// Same tiling as the horizontal case, stepping down by the frame height and
				// cropping the last tile's height.
				nLimit = r.Bottom - nLeadH;
				while (rcDest.Y <= nLimit)
				{
					gx.DrawImage(leading.Image, rcDest, leadRect.X, leadRect.Y, leadRect.Width, leadRect.Height, GraphicsUnit.Pixel, null);
					rcDest.Y += nLeadH;
				}

				if (rcDest.Y < r.Bottom)
				{
					rcDest.Height = r.Bottom - rcDest.Y;
					gx.DrawImage(leading.Image, rcDest, leadRect.X, leadRect.Y, nLeadW, rcDest.Height, GraphicsUnit.Pixel, null);
				}
			}
		}

		// =================================================================
		private void DrawCorner(IGraphicsEx gx, BorderSection section, Point ptPt, ImageAttributes ClrAttr)
		{
			// Corners use only the trailing layer's frame.
			ImageFrame adSrc = this.trailingLayer.GetFrame(section);
			System.Drawing.Rectangle rcSrc = adSrc.Bounds;

			// Right and bottom corners are shifted back by the frame size so that their far edge
			// meets the given point; for example, r.Right 100 with an 8-pixel frame puts X at 92.
			if ((section & BorderSection.Right) != 0)
				ptPt.X -= rcSrc.Width;

			if ((section & BorderSection.Bottom) != 0)
				ptPt.Y -= rcSrc.Height;

			System.Drawing.Rectangle rcDest = new System.Drawing.Rectangle(ptPt, rcSrc.Size);

			gx.DrawImage(adSrc.Image, rcDest, rcSrc.X, rcSrc.Y, rcSrc.Width, rcSrc.Height, GraphicsUnit.Pixel, ClrAttr);
		} //DrawCorner

		public override void PaintCorners(ref PaintInfo pi, ref System.Drawing.Rectangle r)
		{
			// One color map is built from the external color, shared by all four corners and
			// disposed after them.
			ImageAttributes ClrAttr = BorderRenderer.CreateColorMap(pi.adornmentInfo.clrExternal);
			IGraphicsEx gx = pi.gx;

			// Corner points use 0 and r.Right or r.Bottom, so they are placed relative to the
			// surface origin, not to r.Left or r.Top.
			DrawCorner(gx, BorderSection.TopLeft, new Point(0, 0), ClrAttr);
			DrawCorner(gx, BorderSection.TopRight, new Point(r.Right, 0), ClrAttr);
			DrawCorner(gx, BorderSection.BottomLeft, new Point(0, r.Bottom), ClrAttr);
			DrawCorner(gx, BorderSection.BottomRight, new Point(r.Right, r.Bottom), ClrAttr);

			ClrAttr.Dispose();
		} //PaintCorners

		public override bool ShrinkContentRect(ref System.Drawing.Rectangle rcObj, bool bInside, AdornmentPainter painter)
		{
			// If the base renderer already adjusted the rectangle, its result stands and no frame
			// sizes are subtracted.
			if (base.ShrinkContentRect(ref rcObj, bInside, painter))
				return true;

			System.Drawing.Size szT = this.GetCornerSize(BorderSection.Top);
			System.Drawing.Size szB = this.GetCornerSize(BorderSection.Bottom);
			System.Drawing.Size szL = this.GetCornerSize(BorderSection.Left);
			System.Drawing.Size szR = this.GetCornerSize(BorderSection.Right);

			// Insets the rectangle by the frame sizes; for example, a top height of 4 and a bottom
			// height of 6 move Y down by 4 and reduce Height by 10.
			rcObj.Y += szT.Height;
			rcObj.Height -= szT.Height + szB.Height;
			rcObj.X += szL.Width;
			rcObj.Width -= szL.Width + szR.Width;

			return true;
		} //ShrinkContentRect

		public override System.Drawing.Size GetCornerSize(BorderSection section)
		{
			// When the leading layer has no images, sizes are taken from the trailing layer
			// instead.
			ImageLayer layer = this.leadingLayer.IsEmpty() ? this.trailingLayer : this.leadingLayer;

			// For any nonzero section the frame's own size is returned, falling back to the
			// trailing layer's frame when the chosen layer's frame has no image.
			if (section != 0)
			{
				ImageFrame frame = layer.GetFrame(section);
				if (frame.Image == null)
					return this.trailingLayer.GetFrame(section).Bounds.Size;

				return layer.GetFrame(section).Bounds.Size;
			}

			BorderSection firstSection;
			BorderSection secondSection;

			if ((int)section > 512)
			{
				if (section == BorderSection.Bottom)
				{
					firstSection = BorderSection.aq;
					secondSection = BorderSection.@as;
				}
				else if (section == BorderSection.Left)
				{
					firstSection = BorderSection.al;
					secondSection = BorderSection.aq;
				}
				else if (section == BorderSection.Right)
				{
					firstSection = BorderSection.an;
					secondSection = BorderSection.@as;
				}
				else
					return new System.Drawing.Size(0, 0);
			}
			else
			{
				if (section == BorderSection.Top)
				{
					firstSection = BorderSection.al;
					secondSection = BorderSection.an;
				}
				else if (section == BorderSection.b)
				{
					firstSection = BorderSection.ao;
					secondSection = BorderSection.ap;
				}
				else
					return new System.Drawing.Size(0, 0);
			}

			// Returns the larger width and the larger height of the two sections chosen above; for
			// example, 5x3 and 4x7 give 5x7.
			System.Drawing.Size szFirst = layer.GetFrame(firstSection).Bounds.Size;
			System.Drawing.Size szSecond = layer.GetFrame(secondSection).Bounds.Size;

			return new System.Drawing.Size(Math.Max(szFirst.Width, szSecond.Width),
				Math.Max(szFirst.Height, szSecond.Height));
		}
	}
}
