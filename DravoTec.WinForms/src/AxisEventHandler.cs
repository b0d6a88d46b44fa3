/*
 * Signature of the handlers that receive an AxisEventArgs when an axis event is raised.
 */
using System;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	public delegate void AxisEventHandler(object sender, AxisEventArgs e);
}
