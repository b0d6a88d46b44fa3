/*
 * None is 0; the three other members are single-bit 3D options combined with |.
 */
using System;

namespace DravoTec.WinForms
{
	[Flags]
	public enum Flag3D
	{
		None = 0,
		CubeExactBorder = 1,
		Horizontal = 2,
		InternalBorder = 4,
	}
}
