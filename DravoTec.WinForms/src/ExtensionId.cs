/*
 * Five ids numbered 0 to 4, passed with each extension call.
 */
using System;

namespace DravoTec.WinForms
{
	public enum ExtensionId
	{
		Keyboard = 0,
		Paint = 1,
		PaintX = 2,
		DataX = 3,
		Mouse = 4,
	}
}
