/*
 * Single-bit shapes with no zero member, so default(BarShape) has no name.
 */
using System;

namespace DravoTec.WinForms
{
	[Flags]
	public enum BarShape
	{
		Rectangle = 1,
		Cone = 2,
		Pyramid = 4,
		Cylinder = 8,
	}
}
