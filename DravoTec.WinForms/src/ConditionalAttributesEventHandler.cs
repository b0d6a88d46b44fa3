/*
 * Signature of handlers that choose the conditional attributes of a series point.
 */
using System;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	public delegate void ConditionalAttributesEventHandler(object sender, ConditionalAttributesEventArgs e);
}
