/*
 * Display services shared by the chart and frame ambients: font, element colors,
 * logical-to-physical scaling, layout, repaint and context menu.
 */
using System;
using System.Drawing;

namespace DravoTec.WinForms.Internal
{
	public interface IAmbientDisplay
	{
		Font AmbientFont { get; }
		Color GetElementColor(ElementColor color);
		int LogicalToPhysical(int value);
		void RecalcLayout();
		void Repaint();
		void ShowContextMenu(Point mouse, IUIObject sender, bool element);
	}
}
