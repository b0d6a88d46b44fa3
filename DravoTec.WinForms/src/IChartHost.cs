/*
 * Receives the chart's mouse clicks, double clicks, presses, moves and releases, each as
 * HitTestEventArgs.
 */
using System;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	public interface IChartHost
	{
		void OnMouseClick(HitTestEventArgs args);
		void OnMouseDoubleClick(HitTestEventArgs args);
		void OnMouseDown(HitTestEventArgs args);
		void OnMouseMove(HitTestEventArgs args);
		void OnMouseUp(HitTestEventArgs args);
	}
}
