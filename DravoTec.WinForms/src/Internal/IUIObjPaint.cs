/*
 * Declares an object that hands back an object and a rectangle for painting.
 */
using System;
using System.Drawing;

namespace DravoTec.WinForms.Internal
{
	public interface IUIObjPaint
	{
		void GetPaintLocation(out object obj, out Rectangle r);
	}
}
