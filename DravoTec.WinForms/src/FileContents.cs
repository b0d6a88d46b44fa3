/*
 * Sixteen single-bit options combined with |; Default is 0, and the bits run from 0x1 to 0x8000.
 */
using System;

namespace DravoTec.WinForms
{
	[Flags]
	public enum FileContents
	{
		Default = 0,
		ColorsAndStyles = 1,
		Titles = 2,
		SeriesAttributes = 4,
		PerPointAttributes = 8,
		General = 0x10,
		License = 0x20,
		Template = 0x40,
		Fonts = 0x80,
		Data = 0x100,
		ScrollZoomInfo = 0x200,
		PrinterInfo = 0x400,
		Extensions = 0x800,
		ReuseExtensions = 0x1000,
		DockableBars = 0x2000,
		DataBind = 0x4000,
		Internet = 0x8000,
	}
}
