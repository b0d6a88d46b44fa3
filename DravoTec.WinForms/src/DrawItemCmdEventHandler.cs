/*
 * Signature of handlers that take a sender and a DrawItemCmdEventArgs.
 */
using System;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	public delegate void DrawItemCmdEventHandler(object sender, DrawItemCmdEventArgs e);
}
