/*
 * Signature of handlers for command events, taking the sender and CommandsEventArgs.
 */
using System;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	public delegate void CommandEventHandler(object sender, CommandsEventArgs e);
}
