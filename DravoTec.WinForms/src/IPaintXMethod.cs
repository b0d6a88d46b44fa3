/*
 * Two paint call kinds: PaintBackground (0) and PaintRecalc (1).
 */
using System;

namespace DravoTec.WinForms
{
	public enum IPaintXMethod
	{
		PaintBackground = 0,
		PaintRecalc = 1,
	}
}
