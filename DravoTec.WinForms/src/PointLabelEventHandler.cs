/*
 * Handlers get a point label's text, series, point and axis.
 */
using System;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	public delegate void PointLabelEventHandler(object sender, PointLabelEventArgs e);
}
