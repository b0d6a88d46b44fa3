/*
 * Kinds of event passed to IHighlightManager.GenerateEvent; only Url is defined.
 */
using System;

namespace DravoTec.WinForms.Internal.Highlight
{
	public enum HighlightEvent
	{
		Url = 0,
	}
}
