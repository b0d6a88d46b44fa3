using System;

namespace DravoTec.WinForms
{
	public enum RealTimeMode
	{
		// Scroll is the settings' default (RealTimeSettings serializes Mode against it), so it is
		// the zero value a new RealTimeSettings starts with.
		Scroll = 0,
		Loop = 1,
	}
}
