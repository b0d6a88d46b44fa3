/*
 * Four values ordered Low, Open, Close, High, from 0 to 3.
 */
using System;

namespace DravoTec.WinForms.Galleries
{
	public enum OpenHighLowClose
	{
		Low = 0,
		Open = 1,
		Close = 2,
		High = 3,
	}
}
