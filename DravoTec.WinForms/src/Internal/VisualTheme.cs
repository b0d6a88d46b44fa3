/*
 * Two visual themes stored as 0 and 1; FixWhite is the zero default.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	public enum VisualTheme
	{
		FixWhite = 0,
		Classic = 1,
	}
}
