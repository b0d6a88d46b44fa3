using System;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Names the axis that the user scrolled or zoomed.
	/// </summary>
	public class AxisEventArgs : EventArgs
	{
		Axis axis;

		public AxisEventArgs(Axis axis)
		{
			this.axis = axis;
		}

		public Axis Axis
		{
			get { return axis; }
		}
	}
}
