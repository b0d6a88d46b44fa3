using System;
using System.Drawing;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	public interface IToolTipSource
	{
		string GetToolTipText(Point position);
		bool IsToolTipEnabled();
		string PopupText(Point point);
		bool ShowPopup();
		string a(Point point);
		bool a();
	}
}
