/*
 * Frame state bit flags, with members listed out of value order.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum FrameFlags
	{
		FullBorder = 8,
		HasSize = 1,
		LayoutPending = 2,
		DoesPartialBorder = 4,
	}
}
