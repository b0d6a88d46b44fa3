/*
 * Declares sizing and painting of an icon or image by index, with highlight and command state.
 */
using System;
using System.Drawing;

namespace DravoTec.WinForms.Internal
{
	public interface IUIPaint
	{
		Size CalcSize(int iIconOrImage);
		void PaintImage(IGraphicsEx gx, int iIconOrImage, HiliteFlags hilite, CommandStates state, ref Rectangle rect, ref CommandPaint cmdPaint);
	}
}
