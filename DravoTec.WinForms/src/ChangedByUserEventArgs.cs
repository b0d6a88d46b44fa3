using System;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Raised after the user changed the chart through its toolbar, menus or dialogs.
	/// </summary>
	public class ChangedByUserEventArgs : EventArgs
	{
	}
}
