using System;
using System.Drawing;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Describes a command event: the command and sub-command ids, the positions of both in
	/// the collection, the control it came from and the object it applies to.
	/// </summary>
	public class CommandsEventArgs : EventArgs
	{
		public int nID;
		public int nID2;
		public int nPos;
		public int nPos2;
		public object control;
		public IUIObject uiObject;
		public CommandEventNotify nNotify;
		public bool bContinue;
		public Size size;

		public CommandsEventArgs(int id, int id2)
		{
			nID = id;
			nID2 = id2;
			nPos = -1;
			nPos2 = -1;
		}

		public CommandsEventArgs(object control, int pos, int id, int pos2, int id2)
		{
			this.control = control;
			nPos = pos;
			nID = id;
			nPos2 = pos2;
			nID2 = id2;
		}
	}
}
