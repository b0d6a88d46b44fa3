/*
 * Declares a container told to update the position of an embedded scroll bar.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	public interface IScrollBarContainer
	{
		void UpdateScrollPosition(EmbeddedScrollBar sb);
	}
}
