using System;

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum PaintBar
	{
		None = 0,
		Dataload = 1,
		Licensing = 4,
		Designtime = 8,
		Print = 0x20,
		Export = 0x40,
		Chart = 0x80,
		Legends = 0x100,
		Background = 0x200,
		Border = 0x400,
		Printing = 0x800,
		EnableOffScreenBuffer = 0x1000,
		Interactive = 0x2000,
		ClientBasic = 0x4000,
		Client = 0x8000,
		Lines = 0x10000,
		Borders = 0x20000,
		ClientRect = 0x40000,
		WhiteBackground = 0x80000,
		KeepBorder = 0x100000,
		PaintContents = 0x200000,
		BackgroundDone = 0x400000,
		Bars = 0x800000,
		BehindClient = 0x1000000,
		PartialBorder = 0x2000000,
		Beginning = 0x4000000,
		NoBars = 0x8000000,
		CornerRound = 0x10000000,
		All = 0x1FFFFFED,
	}
}
