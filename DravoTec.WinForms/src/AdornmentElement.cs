/*
 * Names the two elements an adornment can be placed on: the chart title and the background.
 */
using System;

namespace DravoTec.WinForms
{
	public enum AdornmentElement
	{
		ChartTitle = 0,
		Background = 1,
	}
}
