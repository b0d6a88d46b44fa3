/*
 * Declares an object that is told its integer index.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	public interface IRequiresIndex
	{
		void SetIndex(int index);
	}
}
