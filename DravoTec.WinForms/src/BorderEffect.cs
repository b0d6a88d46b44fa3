/*
 * Not flags: one value holds at a time, and None (0) is a new field's default.
 */
using System;

namespace DravoTec.WinForms
{
	public enum BorderEffect
	{
		None = 0,
		Opposite = 1,
		Dark = 2,
		Raised = 3,
		Light = 4,
		Emboss = 5,
	}
}
