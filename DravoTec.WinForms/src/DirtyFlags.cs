/*
 * Two bits, Layout and DockChanged, that can be set together.
 */
using System;

namespace DravoTec.WinForms
{
	[Flags]
	public enum DirtyFlags
	{
		Layout = 1,
		DockChanged = 2,
	}
}
