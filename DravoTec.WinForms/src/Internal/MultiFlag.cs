/*
 * Bit flags, one per attribute such as gallery, colours, point label, border and marker settings;
 * each member is a distinct single bit from 1 to 0x1000000, so any set of them combines without
 * overlap.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum MultiFlag
	{
		Gallery = 1,
		BorderColor = 2,
		Color = 4,
		Visible = 8,
		Stacked = 0x10,
		SeriesOrder = 0x20,
		MarkerShape = 0x40,
		PointLabelAlignment = 0x80,
		PointLabelAngle = 0x100,
		AxisY = 0x200,
		PointLabelTextColor = 0x400,
		PointLabelFont = 0x800,
		PointLabelBackColor = 0x1000,
		PointLabelBorderColor = 0x2000,
		PointLabelBorderWidth = 0x4000,
		Pattern = 0x8000,
		Picture = 0x10000,
		FillMode = 0x20000,
		BkColor = 0x40000,
		BorderWidth = 0x80000,
		BorderStyle = 0x100000,
		BorderEffect = 0x200000,
		LineCap = 0x400000,
		MarkerSize = 0x800000,
		MarkerFont = 0x1000000,
	}
}
