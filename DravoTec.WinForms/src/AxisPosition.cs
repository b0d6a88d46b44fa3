/*
 * Side of the plot that an axis sits on; the Axis constructor chooses Near for a main axis and Far
 * for any other.
 */
using System;

namespace DravoTec.WinForms
{
	public enum AxisPosition
	{
		Near = 0,
		Far = 1,
		Normal = 2,
		Before = 3,
	}
}
