/*
 * Pairs processed Data with RawData, with steps to prepare random data and rescale.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	public interface IDualData
	{
		IDataEx Data { get; }
		bool DualData { get; set; }
		IDataEx RawData { get; }
		void PrepareRandomDataIfNeeded();
		bool RecalculateScaleIfNeeded();
	}
}
