/*
 * Bit flags combined with |; Default is 0, and each other member is a single bit from 0x1 up to
 * 0x1000.
 */
using System;

namespace DravoTec.WinForms
{
	[Flags]
	public enum DataFlags
	{
		Default = 0,
		DataReady = 1,
		RandomPending = 2,
		RealData = 4,
		Options = 8,
		SizeChanged = 0x10,
		Modified = 0x20,
		Cleared = 0x40,
		SeriesChanged = 0x80,
		PointsChanged = 0x100,
		ScaleChanged = 0x200,
		InitializeHidden = 0x400,
		InterpolateHidden = 0x800,
		AggressiveAllocation = 0x1000,
	}
}
