/*
 * Numbered event codes 0 through 9; no Flags attribute, so they are not combined.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	public enum BarEvent
	{
		Init = 0,
		ChangeClient = 1,
		SizeChanged = 2,
		BestSize = 3,
		PrepareGraphics = 4,
		VisibleChanged = 5,
		ChangeDock = 6,
		Repaint = 7,
		ParentVisible = 8,
		SetDoubleBuffer = 9,
	}
}
