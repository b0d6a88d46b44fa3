using System;

namespace DravoTec.WinForms
{
	public enum RealTimeAction
	{
		AddAndRemove = 0,
	}
}
