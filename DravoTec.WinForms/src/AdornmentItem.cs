/*
 * Names the part of an adornment that a Draw call paints; BorderHelper passes Background when it
 * fills a border.
 */
using System;

namespace DravoTec.WinForms
{
	public enum AdornmentItem
	{
		None = 0,
		AdornmentDrawLine = 1,
		AdornmentMeasureLine = 2,
		Background = 3,
		Item = 4,
		Border = 5,
		Frame = 6,
		Body = 7,
		Face = 8,
	}
}
