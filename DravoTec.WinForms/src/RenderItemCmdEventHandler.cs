/*
 * Handlers get the sender and a RenderItemCmdEventArgs for the item.
 */
using System;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	public delegate void RenderItemCmdEventHandler(object sender, RenderItemCmdEventArgs e);
}
