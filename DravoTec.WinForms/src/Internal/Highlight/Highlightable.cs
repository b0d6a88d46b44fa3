/*
 * Answer of CanHighlight, with No, Unknown and Yes each a separate bit.
 */
using System;

namespace DravoTec.WinForms.Internal.Highlight
{
	[Flags]
	public enum Highlightable
	{
		No = 1,
		Unknown = 2,
		Yes = 4,
	}
}
