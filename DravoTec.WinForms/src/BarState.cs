/*
 * Single-bit states that combine into one value; no member is zero.
 */
using System;

namespace DravoTec.WinForms
{
	[Flags]
	public enum BarState
	{
		Capturing = 1,
		ResizeSuspended = 2,
		HiddenByParent = 4,
		DockChanged = 8,
		MarginsChanged = 0x10,
		LayoutPending = 0x20,
	}
}
