using System;

namespace DravoTec.WinForms
{
	[Flags]
	public enum AxisFormat
	{
		None = 0,
		Number = 1,
		Currency = 2,
		Scientific = 4,
		Percentage = 8,
		Date = 0x10,
		LongDate = 0x20,
		Time = 0x40,
		DateTime = 0x80,
	}
}
