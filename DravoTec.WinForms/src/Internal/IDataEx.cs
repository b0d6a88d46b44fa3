/*
 * IData with editing added: resizing arrays, fitting new values, reordering, shifting, clearing,
 * committing and rescaling, plus a compacted view.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	public interface IDataEx : IData
	{
		IDataEx CompactedData { get; }
		void AdjustSize(IDataArrayEx array, int seriesIndex, int pointIndex);
		void FitNewValue(int seriesIndex, int pointIndex, bool isX, double value);
		void RandomIfNeeded(RandomFlags requested);
		void ReorderSeries(int[] order);
		void ShiftData(int count);
		void Clear();
		bool CommitChanges();
		void RecalculateScale();
	}
}
