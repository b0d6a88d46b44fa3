/*
 * Handlers get the sender and the UI object whose link is followed.
 */
using System;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	public delegate void ProcessUrlEventHandler(object sender, ProcessUrlEventArgs e);
}
