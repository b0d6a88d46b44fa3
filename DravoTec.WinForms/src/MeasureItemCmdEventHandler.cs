/*
 * Handler signature that takes a sender and a MeasureItemCmdEventArgs.
 */
using System;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	public delegate void MeasureItemCmdEventHandler(object sender, MeasureItemCmdEventArgs e);
}
