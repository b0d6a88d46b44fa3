/*
 * Handler signature for the changed-by-user event; its arguments carry no data beyond EventArgs.
 */
using System;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	public delegate void ChangedByUserEventHandler(object sender, ChangedByUserEventArgs e);
}
