/*
 * Services the data side needs from the chart beyond IAmbient: data and size change notices, axis
 * scaling, data source columns, point invalidation and plot area scrolling.
 */
using System;
using System.ComponentModel;

namespace DravoTec.WinForms.Internal
{
	public interface IDataAmbient : IAmbient
	{
		ISite Site { get; }
		void AdjustAxesScale();
		void ChangeDataSourceAtDesignTime();
		/// <summary>
		/// DataChanged and DataSizeChanged name the IData that changed.
		/// </summary>
		void DataChanged(IData owner);
		void DataSizeChanged(IData owner);
		bool FitNewValue(Axis ax, int ix, int series, double val);
		PropertyDescriptorCollection GetCurrentDataSourceColumns();
		PropertyDescriptorCollection GetDataSourceColumns(object dataSource);
		/// <summary>
		/// These take the owning IData, while IData's own versions take no owner.
		/// </summary>
		SeriesAttributesCollection GetSeriesAttributes(IData owner);
		ILabelCollection GetValuesLegend(IData owner, bool column);
		void InvalidatePoint(int seriesIndex, GalleryProp propGallery, bool drawData, bool useDeclareExts, int item);
		void ReadFromDataProvider(IDataProvider provider);
		void ResetAxesScale();
		void ScrollPlotArea(int direction, bool repaint, bool installBars);
		void SetData(DataValues data);
		bool IsSeriesStacked(int series);
	}
}
