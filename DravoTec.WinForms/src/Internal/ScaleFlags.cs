/*
 * Bit flags for scaling; each member is a distinct single bit from 1 to 0x80.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum ScaleFlags
	{
		FastScroll = 1,
		Print = 2,
		InvalidGallery = 4,
		Floor = 8,
		EvenSpacing = 0x10,
		AutoLoaded = 0x20,
		PersLoading = 0x40,
		IgnoreInvalDraw = 0x80,
	}
}
