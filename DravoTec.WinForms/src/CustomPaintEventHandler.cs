/*
 * Signature of handlers that paint with the Graphics and area in CustomPaintEventArgs.
 */
using System;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	public delegate void CustomPaintEventHandler(object sender, CustomPaintEventArgs e);
}
