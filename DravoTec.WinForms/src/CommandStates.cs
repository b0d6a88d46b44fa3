/*
 * Combinable state flags of a command, where Default means no flag is set.
 */
using System;

namespace DravoTec.WinForms
{
	[Flags]
	public enum CommandStates
	{
		Default = 0,
		Dirty = 1,
		SubCommand = 2,
		Selected = 4,
		Clear = 8,
		Invalidate = 0x10,
		Disabled = 0x20,
		Checked = 0x40,
		Selector = 0x80,
	}
}
