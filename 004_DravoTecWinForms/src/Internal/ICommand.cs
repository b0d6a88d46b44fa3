using System;

namespace DravoTec.WinForms.Internal
{
	public interface ICommand
	{
	}
}
