using System;

namespace DravoTec.WinForms.Internal
{
	public interface IEngine3D
	{
	}
}
