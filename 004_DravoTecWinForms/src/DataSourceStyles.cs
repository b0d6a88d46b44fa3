using System;

namespace DravoTec.WinForms
{
	public enum DataSourceStyles
	{
		RewindBeforeReading = 0,
		Transpose = 1,
		KeepScale = 2,
		KeepLabels = 3,
		KeepSeriesLegend = 4,
		ReadXValues = 5,
		ReadYFromValues = 6,
		DatesAsLabels = 7,
	}
}
