/*
 * Kind of format for axis values: number, currency, scientific, percentage, or a date and time
 * form.
 */
using System;

namespace DravoTec.WinForms
{
	public enum AxisFormat
	{
		None = 0,
		Number = 1,
		Currency = 2,
		Scientific = 3,
		Percentage = 4,
		Date = 5,
		LongDate = 6,
		Time = 7,
		DateTime = 8,
	}
}
