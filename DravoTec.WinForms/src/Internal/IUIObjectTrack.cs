/*
 * Declares a UI object that adds begin, ongoing and end mouse tracking calls.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	public interface IUIObjectTrack : IUIObject
	{
		UITrackDirection BeginMouseTrack(int x, int y);
		void EndMouseTrack(int x, int y);
		void MouseTracking(int x, int y);
	}
}
