/*
 * Declares something that paints itself into a rectangle of extended graphics.
 */
using System;
using System.Drawing;

namespace DravoTec.WinForms.Internal
{
	public interface IPainter
	{
		void Paint(IGraphicsEx gx, Rectangle r);
	}
}
