/*
 * Four layout states numbered 0 to 3; an unset value reads as Layout.
 */
using System;

namespace DravoTec.WinForms
{
	public enum LayoutClientState
	{
		Layout = 0,
		PreLayout = 1,
		PreLayoutPaint = 2,
		LayoutPaint = 3,
	}
}
