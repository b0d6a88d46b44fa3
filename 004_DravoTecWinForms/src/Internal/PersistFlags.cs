using System;

namespace DravoTec.WinForms.Internal
{
	public enum PersistFlags
	{
		Bool = 0,
	}
}
