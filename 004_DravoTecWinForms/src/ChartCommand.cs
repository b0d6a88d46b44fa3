using System;

namespace DravoTec.WinForms
{
	public enum ChartCommand
	{
		None = 0,
	}
}
