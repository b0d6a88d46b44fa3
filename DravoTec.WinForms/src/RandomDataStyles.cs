/*
 * Two styles: None is zero and Disabled is one; not flags.
 */
using System;

namespace DravoTec.WinForms
{
	public enum RandomDataStyles
	{
		None = 0,
		Disabled = 1,
	}
}
