/*
 * Handler signature for PaintMarkerEventArgs, whose Handled flag a handler may set.
 */
using System;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	public delegate void PaintMarkerEventHandler(object sender, PaintMarkerEventArgs e);
}
