/*
 * Bit flags for painting commands, each a distinct power of two from 1 (IndentText) to 0x8000
 * (ForceOwnerDraw).
 */
using System;

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum CommandPaintFlags
	{
		IndentText = 1,
		Combo = 2,
		List = 4,
		NoSelector = 8,
		NoCheck = 0x10,
		Text = 0x20,
		ComboEdit = 0x40,
		NoListSel = 0x80,
		MenuBar = 0x100,
		NoImage = 0x200,
		MenuFixes = 0x400,
		MenuEnd = 0x800,
		Toolbar = 0x1000,
		Horz = 0x2000,
		ForceDisabled = 0x4000,
		ForceOwnerDraw = 0x8000,
	}
}
