/*
 * Read access and totals over the chart's series-by-point values, with hidden points, real-time
 * offsets and update suspension.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	public interface IData
	{
		int RealTimeDataOffset { get; }
		int RealTimeHeadPosition { get; }
		int RealTimeLabelOffset { get; }
		int GetPointIndex(int index);
		int GetPointIndexFromOffset(int offset);
		/// <summary>
		/// Returns the point total and also gives its positive and negative parts through out.
		/// </summary>
		double GetPointTotal(int pointIndex, out double positive, out double negative);
		SeriesAttributesCollection GetSeriesAttributes();
		double GetSeriesTotal(int seriesIndex, out double maxPositive, out double minNegative);
		ILabelCollection GetValuesLegend(bool create);
		bool IsHidden(int seriesIndex, int pointIndex);
		void ResumeUpdate();
		void SuspendUpdate();
		bool InterpolateHidden { get; set; }
		int Points { get; set; }
		int Series { get; set; }
		IDataArray X { get; }
		IDataArray Y { get; }
		IDataArray YFrom { get; }
		/// <summary>
		/// The indexer takes the series first, then the point.
		/// </summary>
		double this[int series, int point] { get; set; }
	}
}
