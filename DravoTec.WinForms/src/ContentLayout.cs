/*
 * Combinable flags for placing content: spread out, centered, or at the near or far side.
 */
using System;

namespace DravoTec.WinForms
{
	[Flags]
	public enum ContentLayout
	{
		Spread = 1,
		Center = 2,
		Near = 4,
		Far = 8,
	}
}
