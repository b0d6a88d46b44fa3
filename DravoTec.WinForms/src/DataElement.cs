/*
 * Three element kinds numbered 0 to 2: YValue, XValue and IniValue.
 */
using System;

namespace DravoTec.WinForms
{
	public enum DataElement
	{
		YValue = 0,
		XValue = 1,
		IniValue = 2,
	}
}
