/*
 * Bit flags chosen for a paint pass, from data loading and printing to borders, clipping and
 * scrolling.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum PaintBar
	{
		None = 0,
		Dataload = 1,
		BackSurface = 2,
		Licensing = 4,
		Designtime = 8,
		AcceptState = 0x10,
		Print = 0x20,
		/// <summary>
		/// Printing equals Print, so the two are the same bit.
		/// </summary>
		Printing = 0x20,
		Export = 0x40,
		Chart = 0x80,
		/// <summary>
		/// Legends also sets ClientBasic, Client and Borders: 0x100 | 0x2000 | 0x4000 | 0x10000 =
		/// 0x16100.
		/// </summary>
		Legends = 0x100 | ClientBasic | Client | Borders,
		Background = 0x200,
		Border = 0x400,
		EnableOffScreenBuffer = 0x800,
		Interactive = 0x1000,
		ClientBasic = 0x2000,
		Client = 0x4000,
		Lines = 0x8000,
		Borders = 0x10000,
		ClientRect = 0x20000,
		WhiteBackground = 0x40000,
		KeepBorder = 0x80000,
		PaintContents = 0x100000,
		BackgroundDone = 0x200000,
		Bars = 0x400000,
		BehindClient = 0x800000,
		PartialBorder = 0x1000000,
		Beginning = 0x2000000,
		NoBars = 0x4000000,
		CornerRound = 0x8000000,
		PseudoClipping = 0x10000000,
		Clipping = 0x20000000,
		NoScroll = 0x40000000,
		All = 0x7FFFFFFF,
	}
}
