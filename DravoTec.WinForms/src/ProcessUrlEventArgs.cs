using System;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Names the object whose link is being followed.
	/// </summary>
	public class ProcessUrlEventArgs : EventArgs
	{
		IUIObject obj;

		public ProcessUrlEventArgs(IUIObject obj)
		{
			this.obj = obj;
		}

		public IUIObject Object
		{
			get { return obj; }
		}
	}
}
