/*
 * Contract for a decoration that a frame draws and lays out. IFrame's Background and Border each
 * hold one, and it reaches its owner through Host.
 */
using System;
using System.Drawing;

namespace DravoTec.WinForms.Internal
{
	public interface IAdornment : IDisposable
	{
		Color Color { get; set; }
		AdornmentFlags Flags { get; }
		IAdornmentHost Host { get; set; }
		void Draw(Graphics gph, Rectangle boxRect, Color color);
		/// <summary>
		/// This Draw returns AdornmentFlags and may change the box, adornment info and paint info,
		/// all passed by ref.
		/// </summary>
		AdornmentFlags Draw(AdornmentItem item, IGraphicsEx paint, ref Rectangle rcBox, ref AdornmentInfo aid, ref PaintInfo pi);
		void GetInternalOffset(IAdornment mark, DockArea area, out int nOffsetX, out int nOffsetY);
		void RecalcLayout(AdornmentItem item, ref Rectangle rcBox, ref Rectangle rcPlot, int nLayoutFlag);
	}
}
