/*
 * Handler signature for user zooming; handlers can set e.Cancel to true.
 */
using System;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	public delegate void UserZoomingEventHandler(object sender, UserZoomingEventArgs e);
}
