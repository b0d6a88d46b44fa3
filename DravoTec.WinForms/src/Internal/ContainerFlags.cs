/*
 * Container flags enum; its single member, Designer, has the value 0.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	public enum ContainerFlags
	{
		Designer = 0,
	}
}
