/*
 * Choices for how a data grid reflects chart highlighting.
 */
using System;

namespace DravoTec.WinForms.Internal.Highlight
{
	public enum DataGridHighlightStyle
	{
		None = 0,
		Auto = 1,
		Marker = 2,
		Series = 3,
	}
}
