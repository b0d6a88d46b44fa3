/*
 * Four combinable flags, one bit each, from ReplacePercentage (1) to Accumulate (8).
 */
using System;

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum ACCUMFLAG
	{
		ReplacePercentage = 1,
		PerSeries = 2,
		PerValue = 4,
		Accumulate = 8,
	}
}
