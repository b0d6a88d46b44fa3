/*
 * Two bits, Invalidate and Erase, that can be set together.
 */
using System;

namespace DravoTec.WinForms
{
	[Flags]
	public enum DrawMode2
	{
		Invalidate = 1,
		Erase = 2,
	}
}
