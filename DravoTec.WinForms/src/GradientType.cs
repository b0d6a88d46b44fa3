/*
 * Lists nine gradient kinds, numbered 0 to 8, from Linear to Diagonal.
 */
using System;

namespace DravoTec.WinForms
{
	public enum GradientType
	{
		Linear = 0,
		Vertical = 1,
		Horizontal = 2,
		BackwardDiagonal = 3,
		ForwardDiagonal = 4,
		Angled = 5,
		Radial = 6,
		Circular = 7,
		Diagonal = 8,
	}
}
