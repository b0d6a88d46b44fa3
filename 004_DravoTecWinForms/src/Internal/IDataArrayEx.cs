using System;

namespace DravoTec.WinForms.Internal
{
	public interface IDataArrayEx
	{
	}
}
