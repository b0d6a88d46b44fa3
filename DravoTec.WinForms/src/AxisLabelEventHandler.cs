/*
 * Signature of the handlers that receive an AxisLabelEventArgs for one axis label.
 */
using System;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	public delegate void AxisLabelEventHandler(object sender, AxisLabelEventArgs e);
}
