/*
 * Combinable style flags of a command; Selector or VirtualList make Command create a sub-command
 * list.
 */
using System;

namespace DravoTec.WinForms
{
	[Flags]
	public enum CommandStyles
	{
		None = 0,
		VirtualList = 1,
		Transposed = 2,
		PreferImage = 4,
		SmartList = 8,
		Selector = 0x10,
		Group = 0x20,
		GroupHead = 0x40,
		TwoState = 0x80,
		ChildImage = 0x100,
		OwnerDraw = 0x200,
		ShowTextOnly = 0x400,
	}
}
