/*
 * Highlight speed setting; only Normal, value zero, is defined.
 */
using System;

namespace DravoTec.WinForms.Internal.Highlight
{
	public enum HighlightSpeed
	{
		Normal = 0,
	}
}
