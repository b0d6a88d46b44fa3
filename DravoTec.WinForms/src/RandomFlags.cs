/*
 * Two values: None is zero and Invalidate is one; not flags.
 */
using System;

namespace DravoTec.WinForms
{
	public enum RandomFlags
	{
		None = 0,
		Invalidate = 1,
	}
}
