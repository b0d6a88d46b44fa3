namespace DravoTec.WinForms
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using DravoTec.WinForms.Adornments;
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// A border drawn around the chart by type. The only type is a solid line, one pixel wide, in
	/// the border's color, or in the frame color when no color is set.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class ImageBorder : IAdornment, IBorderAdornment, IPersistable
	{
		ImageBorderType type;
		Color color;
		IAdornmentHost host;

		public ImageBorder() : this(ImageBorderType.Solid)
		{
		}

		public ImageBorder(ImageBorderType type)
		{
			this.type = type;
		}

		void IPersistable.Serialize(bool saving, IPersistBase persist)
		{
			type = (ImageBorderType) persist.Serialize("Type", type, ImageBorderType.Solid);
			persist.Serialize("Color", ref color);
		}

		/// <summary>How the border is drawn.</summary>
		[DefaultValue(ImageBorderType.Solid)]
		public ImageBorderType Type
		{
			get { return type; }
			set
			{
				type = value;
				Invalidate();
			}
		}

		/// <summary>Color of the border; empty uses the frame color of the chart.</summary>
		public Color Color
		{
			get { return color; }
			set
			{
				color = value;
				Invalidate();
			}
		}

		public bool ShouldSerializeColor()
		{
			return !color.IsEmpty;
		}

		void Invalidate()
		{
			if (host != null)
				host.OnAdornmentDirty(false, true);
		}

		Color ResolveColor(Color external)
		{
			if (!color.IsEmpty)
				return color;
			if (host != null && host.FrameAmbient is IAmbientDisplay)
				return host.FrameAmbient.GetElementColor(ElementColor.Frame);
			return external.IsEmpty ? SystemColors.ControlDark : external;
		}

		AdornmentFlags IAdornment.Flags
		{
			get { return AdornmentFlags.Border | AdornmentFlags.StrongBorder; }
		}

		IAdornmentHost IAdornment.Host
		{
			get { return host; }
			set { host = value; }
		}

		/// <summary>Draws the border along the edges of <paramref name="r"/>.</summary>
		public void Draw(Graphics g, Rectangle r, Color clrExternal)
		{
			using (Pen pen = new Pen(ResolveColor(clrExternal)))
				g.DrawRectangle(pen, r.X, r.Y, r.Width - 1, r.Height - 1);
		}

		AdornmentFlags IAdornment.Draw(AdornmentItem item, IGraphicsEx gx, ref Rectangle r, ref AdornmentInfo info, ref PaintInfo paintInfo)
		{
			if (item == AdornmentItem.Body || item == AdornmentItem.Border)
			{
				using (Pen pen = new Pen(ResolveColor(info.clrExternal)))
					gx.DrawRectangle(pen, r.X, r.Y, r.Width - 1, r.Height - 1);
				r.Inflate(-1, -1);
			}
			BorderHelper.AdornmentFillBack(ref paintInfo, ref r, paintInfo.adornmentBack, info.clrBack);
			return AdornmentFlags.Handled;
		}

		void IAdornment.RecalcLayout(AdornmentItem item, ref Rectangle r0, ref Rectangle r1, int nParam)
		{
			if (item == AdornmentItem.Body || item == AdornmentItem.Border)
				r0.Inflate(-1, -1);
		}

		void IAdornment.GetInternalOffset(IAdornment adornment, DockArea docking, out int x, out int y)
		{
			x = y = 1;
		}

		void IDisposable.Dispose()
		{
			host = null;
		}

		public override string ToString()
		{
			return type.ToString();
		}
	}
}
