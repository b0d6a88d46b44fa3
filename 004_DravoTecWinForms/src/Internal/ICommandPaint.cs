using System;
using System.Drawing;

namespace DravoTec.WinForms.Internal
{
	public interface ICommandPaint
	{
		Font Font { get; set; }
		CommandPaintStyle Style { get; set; }
	}
}
