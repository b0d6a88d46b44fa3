/*
 * Handler type for HighlightingEventArgs, whose handlers may replace the Resolver.
 */
using System;

namespace DravoTec.WinForms.Internal.Highlight
{
	public delegate void HighlightingEventHandler(object sender, HighlightingEventArgs e);
}
