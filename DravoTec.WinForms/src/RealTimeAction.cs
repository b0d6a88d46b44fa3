using System;

namespace DravoTec.WinForms
{
	public enum RealTimeAction
	{
		AddAndRemove = 0,
		// BeginAddData takes every other action as adding without removing.
		AddWithoutRemove = 1,
	}
}
