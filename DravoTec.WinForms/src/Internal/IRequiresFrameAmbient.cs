/*
 * Declares an object that is handed a frame ambient.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	public interface IRequiresFrameAmbient
	{
		void SetAmbient(IFrameAmbient ambient);
	}
}
