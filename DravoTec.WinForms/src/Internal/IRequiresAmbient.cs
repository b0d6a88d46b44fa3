/*
 * Declares an object handed an ambient after creation; Margins keeps it to request repaints.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	public interface IRequiresAmbient
	{
		void SetAmbient(IAmbient ambient);
	}
}
