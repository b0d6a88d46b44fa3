/*
 * Smoothing flags where All is 0x34, the sum of Lines, Fill and Text.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum SmoothFlags
	{
		None = 0,
		Lines = 4,
		Fill = 0x10,
		Text = 0x20,
		All = 0x34,
	}
}
