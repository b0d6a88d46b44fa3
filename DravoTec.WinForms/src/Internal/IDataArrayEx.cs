/*
 * Editable data array tied to an IDataEx: clearing, sizing, removing or reordering series, and
 * shifting data.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	public interface IDataArrayEx : IDataArray
	{
		void Clear();
		CompactFormulaHandler CompactFormula { get; set; }
		IDataEx Data { get; set; }
		void RemoveSeries(int series);
		void ReorderSeries(int[] order);
		void SetSize(int series, int points, bool initializeHidden);
		void ShiftData(int count);
	}
}
