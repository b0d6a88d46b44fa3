using System;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// A command chosen by the user, with the element it was chosen on; a handler that sets
	/// Handled stops the chart's own processing.
	/// </summary>
	public class CommandUIEventArgs : EventArgs
	{
		int id;
		int subId;
		IHitTestElement element;
		bool handled;

		public CommandUIEventArgs(int id, int subId, IHitTestElement element)
		{
			this.id = id;
			this.subId = subId;
			this.element = element;
		}

		public int CommandId
		{
			get { return id; }
		}

		public int SubCommandId
		{
			get { return subId; }
		}

		public IHitTestElement Element
		{
			get { return element; }
		}

		public bool Handled
		{
			get { return handled; }
			set { handled = value; }
		}
	}
}
