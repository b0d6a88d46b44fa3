/*
 * None is 0; the four other members are single-bit border options combined with |.
 */
using System;

namespace DravoTec.WinForms
{
	[Flags]
	public enum DockBorder
	{
		None = 0,
		Autohide3D = 1,
		Internal = 2,
		External = 4,
		Top = 8,
	}
}
