/*
 * Bit flags combined with |; no member is 0, so an empty set has no name.
 */
using System;

namespace DravoTec.WinForms
{
	[Flags]
	public enum DataSourceStyles
	{
		RewindBeforeReading = 1,
		Transpose = 2,
		KeepScale = 4,
		KeepLabels = 8,
		KeepSeriesLegend = 16,
		ReadXValues = 32,
		ReadYFromValues = 64,
		DatesAsLabels = 128,
	}
}
