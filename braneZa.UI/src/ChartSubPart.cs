/*
 * Models the selectable pieces of a chart (areas, title, legend, axes, grid lines, series and
 * their data labels) for a designer, pairing each sub-part kind with the RDL Style that holds its
 * formatting. The base class builds its display text from a resource key made from the kind's
 * name. The series subclass takes its style from the series' first data point and formats its text
 * with the series position and label. The data-label subclass takes its style from that point's
 * data label and wraps the owning series' text.
 */
using System;
using TorriRa.Common;
using TorriRa.RDL;

namespace TorriRa.UI
{
	public class ChartSubPart : IChartSubPart
	{
		#region Fields

		private readonly Style			_rdlStyle;
		private readonly ChartSubPartType _subPartType;
		private string _additionDesc;

		#endregion

		#region Constructors

		public ChartSubPart(ChartSubPartType subPartType, Style rdlStyle)
			: this(subPartType, rdlStyle, string.Empty)
		{
		}

		public ChartSubPart(ChartSubPartType subPartType, Style rdlStyle, string description)
		{
			_subPartType = subPartType;
			_rdlStyle = rdlStyle;
			_additionDesc = description;
		}

		#endregion

		#region IDisplayItemListDisplayName Members

		/// <summary>
		/// The display name comes straight from ToString, so each subclass's override also sets the
		/// name that is shown.
		/// </summary>
		public string DisplayName { get { return ToString(); } }

		#endregion

		#region Properties

		/// <summary>
		/// Gets the RDLStyle
		/// </summary>
		/// <value>The RDLStyle.</value>
		public Style RdlStyle { get { return _rdlStyle; } }

		/// <summary>
		/// Gets the type of the sub part.
		/// </summary>
		/// <value>The type of the sub part.</value>
		public ChartSubPartType SubPartType { get { return _subPartType; } }

		public string AdditionalDesc { get { return _additionDesc; } set { _additionDesc = value; } }

		#endregion

		#region Methods

		public override string ToString()
		{
			string resStringBase = "Designer.Chart.Subpart.";

			switch (SubPartType)
			{
				case ChartSubPartType.ChartArea:
					break;
				case ChartSubPartType.PlotArea:
					break;
				case ChartSubPartType.ChartTitle:
					break;
				case ChartSubPartType.Legend:
					break;
				case ChartSubPartType.XAxis:
					break;
				case ChartSubPartType.XAxisTitle:
					break;
				case ChartSubPartType.XAxisMajorGridLines:
					break;
				case ChartSubPartType.XAxisMinorGridLines:
					break;
				case ChartSubPartType.YAxis:
					break;
				case ChartSubPartType.YAxisTitle:
					break;
				case ChartSubPartType.YAxisMajorGridLines:
					break;
				case ChartSubPartType.YAxisMinorGridLines:
					break;
			}

			// The enum member's name is appended to the key, so ChartSubPartType.Legend looks up
			// "Designer.Chart.Subpart.Legend", and a new enum member is looked up under its own
			// name the same way.
			return CommonResources.GetString(resStringBase + SubPartType);
		}

		#endregion

		#region ChartSubPartType enumeration

		public enum ChartSubPartType
		{
			ChartArea,
			PlotArea,
			ChartTitle,
			Legend,
			XAxis,
			XAxisTitle,
			XAxisMajorGridLines,
			XAxisMinorGridLines,
			YAxis,
			YAxisTitle,
			YAxisMajorGridLines,
			YAxisMinorGridLines,
			Series,
			DataLabel,
		}

		#endregion
	}

	public class ChartSeriesSubPart : ChartSubPart
	{
		#region Fields

		private ChartSeries _rdlChartSeries;

		#endregion

		#region Constructors

		/// <summary>
		/// The series must have at least one data point, because the base style is read from
		/// DataPoints[0] before the series is stored, and that one point's style stands for the
		/// whole series.
		/// </summary>
		public ChartSeriesSubPart(ChartSubPartType subPartType, ChartSeries rdlChartSeries)
			: base(subPartType, rdlChartSeries.DataPoints[0].Style)
		{
			_rdlChartSeries = rdlChartSeries;
		}

		#endregion

		#region Properties

		/// <summary>
		/// One-based position of the series in its parent ChartData, so the first series gives 1;
		/// when the parent is not a ChartData the result is -1.
		/// </summary>
		internal int SeriesNum
		{
			get
			{
				ChartData parentChartData = _rdlChartSeries.ParentElement as ChartData;
				if (parentChartData != null)
				{
					return parentChartData.IndexOf(_rdlChartSeries) + 1;
				}
				return -1;
			}
		}

		internal ChartSeries ChartSeries { get { return _rdlChartSeries; } }

		#endregion

		#region Methods

		public override string ToString()
		{
			// The resource string receives the one-based series number as argument 0 and the
			// series label as argument 1.
			return string.Format(CommonResources.GetString("Designer.Chart.Subpart.Series"),
								 SeriesNum,
								 ChartSeries.Label);
		}

		public static DataLabel GetDataLabel(ChartSeriesSubPart seriesSubPart)
		{
			return seriesSubPart.ChartSeries.DataPoints[0].DataLabel;
		}

		#endregion
	}

	public class ChartSeriesDataLabelSubPart : ChartSubPart
	{
		#region Fields

		private ChartSeriesSubPart _parentSeries;

		#endregion

		#region Constructors

		/// <summary>
		/// Like the series sub-part, this reads only the first data point's DataLabel, both for the
		/// style passed here and for the DataLabel property.
		/// </summary>
		public ChartSeriesDataLabelSubPart(ChartSeriesSubPart parentSeries)
			: base(ChartSubPartType.DataLabel, parentSeries.ChartSeries.DataPoints[0].DataLabel.Style)
		{
			_parentSeries = parentSeries;
		}

		#endregion

		#region Properties

		internal ChartSeries ChartSeries { get { return _parentSeries.ChartSeries; } }

		internal DataLabel DataLabel { get { return _parentSeries.ChartSeries.DataPoints[0].DataLabel; } }
		#endregion

		#region Methods

		public override string ToString()
		{
			return string.Format(CommonResources.GetString("Designer.Chart.Subpart.DataLabel"), _parentSeries.ToString());
		}

		#endregion
	}
}
