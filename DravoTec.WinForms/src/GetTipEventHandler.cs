/*
 * The handler signature for tooltip requests; the handler may change the Text of GetTipEventArgs.
 */
using System;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	public delegate void GetTipEventHandler(object sender, GetTipEventArgs e);
}
