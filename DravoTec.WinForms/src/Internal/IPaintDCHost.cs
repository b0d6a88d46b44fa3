/*
 * Declares a host that wraps any object into a UI object.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	public interface IPaintDCHost
	{
		IUIObject BuildUIObject(object obj);
	}
}
