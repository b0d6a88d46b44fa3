/*
 * Supplies tooltip text for a point and says whether its tooltips are enabled.
 */
using System;
using System.Drawing;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	public interface IToolTipSource
	{
		string GetToolTipText(Point point);
		bool IsToolTipEnabled();
	}
}
