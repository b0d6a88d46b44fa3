/*
 * Signature of handlers for a command the user chose, taking CommandUIEventArgs.
 */
using System;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	public delegate void CommandUIEventHandler(object sender, CommandUIEventArgs e);
}
