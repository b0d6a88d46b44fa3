/*
 * Two glyph kinds as plain values: Arrow is 0 and Check is 1.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	public enum GlyphKind
	{
		Arrow = 0,
		Check = 1,
	}
}
