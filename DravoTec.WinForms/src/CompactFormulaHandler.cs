/*
 * Combines the values of one row over a point range into one value.
 */
using System;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	public delegate double CompactFormulaHandler(IDataArray array, int row, int from, int to);
}
