/*
 * Each named value is its own bit, so values combine with OR.
 */
using System;

namespace DravoTec.WinForms
{
	[Flags]
	public enum RealTimeFlags
	{
		None = 0,
		AddWithoutRemove = 1,
		BufferFull = 2,
		AddAndRemove = 4,
		FastScroll = 8,
	}
}
