/*
 * Turns a chart type and a layout number into a fixed set of display choices, then builds one
 * composite undoable command that applies those choices to a given chart. The constructor picks
 * the choices once, through InitLayout and one per-type method, and stores them in protected
 * fields that the shown code does not change afterwards. CreateApplyQuickLayoutCommand only reads
 * those fields. It adds title, legend, grid line, tick mark and font commands in a fixed order
 * through the static helpers, so one instance can be applied to any number of charts.
 */
using System;
using System.Text;
using TorriRa.Logging;
using TorriRa.BusinessLayer;
using BL = TorriRa.BusinessLayer;
using TorriRa.Sdk.Commands;
using TorriRa.Sdk;
using TorriRa.UI.ReportCommands;
using TorriRa.Common;
using BusinessLayer = TorriRa.BusinessLayer;
using BLReport = TorriRa.BusinessLayer.Report;


namespace TorriRa.UI.ChartQuickStyleLayout
{
	/// <summary>
	/// Instances keep no reference to a chart; the chart is passed to CreateApplyQuickLayoutCommand
	/// on each call. This lets the factory share one instance per chart type and layout number.
	/// </summary>
	internal class ChartQuickLayout : IChartQuickLayout
	{
		private static ILogger LOGGER = SDK.GetLogger(typeof(ChartQuickLayout));

		/// <summary>
		/// These three title flags decide, in AddShowTitleCommand, whether a default caption is
		/// filled in or the existing caption is cleared.
		/// </summary>
		protected bool _ShowChartTitle;
		protected bool _ShowXAxisTitle;
		protected bool _ShowYAxisTitle;
		/// <summary>
		/// Sent to the legend as its new visibility on every apply, whether true or false.
		/// </summary>
		protected bool _ShowLegend;
		/// <summary>
		/// The grid line flags and tick mark fields act on the value axis only. The shown code
		/// gives the category axis no grid line or tick mark command.
		/// </summary>
		protected bool _ShowYAxisMajorGridLine;
		protected bool _ShowYAxisMinorGridLine;
		protected BLReport.TickMarks _YAxisMajorTickMarks;
		protected BLReport.TickMarks _YAxisMinorTickMarks;
		/// <summary>
		/// The font strings are passed on as they are, with the unit inside the text, such as
		/// "12pt". A null or empty value makes AddChangeTitleLabelStyleCommand skip that change.
		/// </summary>
		protected String _FontFamily;
		protected String _FontSize;
		/// <summary>
		/// Used only for the chart title style. _FontSize goes to both axis titles and to both axis
		/// label styles.
		/// </summary>
		protected String _ChartTitleFontSize;
		protected readonly TorriRa.BusinessLayer.Report.ChartType _ChartType;
		protected readonly int _QuickLayoutNumber;

		/// <summary>
		/// All style fields are filled by InitLayout before the constructor returns. There is no
		/// later setter, so the instance is complete once built.
		/// </summary>
		public ChartQuickLayout(TorriRa.BusinessLayer.Report.ChartType chartType, int layoutNumber)
		{
			this._ChartType = chartType;
			this._QuickLayoutNumber = layoutNumber;
			this.InitLayout(chartType, layoutNumber);
		}

		/// <summary>
		/// Only Area, Column and Line have tables. Any other chart type returns without setting a
		/// field, so the fields keep their defaults: every flag false, both tick mark fields at the
		/// enum's default value and all three font strings null. Applying such a layout clears all
		/// three captions, hides the legend and both value axis grid lines, sets both tick marks to
		/// that default value and adds no font commands.
		/// </summary>
		private void InitLayout(TorriRa.BusinessLayer.Report.ChartType chartType, int layoutNumber) 
		{
			switch (chartType) 
			{
				case TorriRa.BusinessLayer.Report.ChartType.Area:
					this.SetAreaLayout(layoutNumber);
					return;
				case TorriRa.BusinessLayer.Report.ChartType.Column:
					this.SetColumnLayout(layoutNumber);
					return;
				case TorriRa.BusinessLayer.Report.ChartType.Line:
					this.SetLineLayout(layoutNumber);
					return;
				default:
					return;
			}
		}

        /// <summary>
        /// Layouts 1 to 5 are fixed tables; any other number, such as 0, 6 or a negative value,
        /// falls to the default branch. For example, layout 4 shows the chart and X axis titles,
        /// puts the Y axis major tick marks inside, and uses 12pt axis text with a 14pt chart
        /// title.
        /// </summary>
        private void SetAreaLayout(int layoutNumber)
        {
			switch (layoutNumber) 
			{
				case 1:
					this._ShowChartTitle = true;
					this._ShowXAxisTitle = false;
					this._ShowYAxisTitle = false;
					this._ShowLegend = true;
					this._ShowYAxisMajorGridLine = true;
					this._ShowYAxisMinorGridLine = false;
					this._YAxisMajorTickMarks = BLReport.TickMarks.None;
					this._YAxisMinorTickMarks = BLReport.TickMarks.None;
					this._FontFamily = "Comic Sans MS";
					this._FontSize = "12pt";
					this._ChartTitleFontSize = "18pt";
					return;
				// Layout 2 hides the legend and every grid line, so the chart title is the only
				// title or legend element it shows.
				case 2:
					this._ShowChartTitle = true;
					this._ShowXAxisTitle = false;
					this._ShowYAxisTitle = false;
					this._ShowLegend = false;
					this._ShowYAxisMajorGridLine = false;
					this._ShowYAxisMinorGridLine = false;
					this._YAxisMajorTickMarks = BLReport.TickMarks.None;
					this._YAxisMinorTickMarks = BLReport.TickMarks.None;
					this._FontFamily = "Comic Sans MS";
					this._FontSize = "12pt";
					this._ChartTitleFontSize = "18pt";
					return;
				// Layouts 1 and 3 show and hide the same elements. They differ only in font family
				// and sizes: 12pt text with an 18pt title against 10pt text with a 14pt title.
				case 3:
					this._ShowChartTitle = true;
					this._ShowXAxisTitle = false;
					this._ShowYAxisTitle = false;
					this._ShowLegend = true;
					this._ShowYAxisMajorGridLine = true;
					this._ShowYAxisMinorGridLine = false;
					this._YAxisMajorTickMarks = BLReport.TickMarks.None;
					this._YAxisMinorTickMarks = BLReport.TickMarks.None;
					this._FontFamily = "Arial";
					this._FontSize = "10pt";
					this._ChartTitleFontSize = "14pt";
					return;
				case 4:
					this._ShowChartTitle = true;
					this._ShowXAxisTitle = true;
					this._ShowYAxisTitle = false;
					this._ShowLegend = false;
					this._ShowYAxisMajorGridLine = true;
					this._ShowYAxisMinorGridLine = false;
					this._YAxisMajorTickMarks = BLReport.TickMarks.Inside;
					this._YAxisMinorTickMarks = BLReport.TickMarks.None;
					this._FontFamily = "Arial";
					this._FontSize = "12pt";
					this._ChartTitleFontSize = "14pt";
					return;
				// Layout 5 is the only table that hides the chart title. It shows both axis titles
				// and sets minor, rather than major, tick marks inside.
				case 5:
					this._ShowChartTitle = false;
					this._ShowXAxisTitle = true;
					this._ShowYAxisTitle = true;
					this._ShowLegend = false;
					this._ShowYAxisMajorGridLine = false;
					this._ShowYAxisMinorGridLine = false;
					this._YAxisMajorTickMarks = BLReport.TickMarks.None;
					this._YAxisMinorTickMarks = BLReport.TickMarks.Inside;
					this._FontFamily = "Arial";
					this._FontSize = "12pt";
					this._ChartTitleFontSize = "14pt";
					return;
				// The default branch shows all three titles and the major grid line, and uses the
				// same font family and sizes as layouts 1 and 2.
				default:
					this._ShowChartTitle = true;
					this._ShowXAxisTitle = true;
					this._ShowYAxisTitle = true;
					this._ShowLegend = false;
					this._ShowYAxisMajorGridLine = true;
					this._ShowYAxisMinorGridLine = false;
					this._YAxisMajorTickMarks = BLReport.TickMarks.None;
					this._YAxisMinorTickMarks = BLReport.TickMarks.None;
					this._FontFamily = "Comic Sans MS";
					this._FontSize = "12pt";
					this._ChartTitleFontSize = "18pt";
					return;
			}
        }

        /// <summary>
        /// Sets exactly the same values for each layout number as SetAreaLayout. A change to one
        /// table must be repeated in the other two if the three chart types are to keep matching
        /// layouts.
        /// </summary>
        private void SetColumnLayout(int layoutNumber)
        {
            switch (layoutNumber)
            {
                case 1:
                    this._ShowChartTitle = true;
                    this._ShowXAxisTitle = false;
                    this._ShowYAxisTitle = false;
                    this._ShowLegend = true;
                    this._ShowYAxisMajorGridLine = true;
                    this._ShowYAxisMinorGridLine = false;
                    this._YAxisMajorTickMarks = BLReport.TickMarks.None;
                    this._YAxisMinorTickMarks = BLReport.TickMarks.None;
                    this._FontFamily = "Comic Sans MS";
                    this._FontSize = "12pt";
                    this._ChartTitleFontSize = "18pt";
                    return;
                case 2:
                    this._ShowChartTitle = true;
                    this._ShowXAxisTitle = false;
                    this._ShowYAxisTitle = false;
                    this._ShowLegend = false;
                    this._ShowYAxisMajorGridLine = false;
                    this._ShowYAxisMinorGridLine = false;
                    this._YAxisMajorTickMarks = BLReport.TickMarks.None;
                    this._YAxisMinorTickMarks = BLReport.TickMarks.None;
                    this._FontFamily = "Comic Sans MS";
                    this._FontSize = "12pt";
                    this._ChartTitleFontSize = "18pt";
                    return;
                case 3:
                    this._ShowChartTitle = true;
                    this._ShowXAxisTitle = false;
                    this._ShowYAxisTitle = false;
                    this._ShowLegend = true;
                    this._ShowYAxisMajorGridLine = true;
                    this._ShowYAxisMinorGridLine = false;
                    this._YAxisMajorTickMarks = BLReport.TickMarks.None;
                    this._YAxisMinorTickMarks = BLReport.TickMarks.None;
                    this._FontFamily = "Arial";
                    this._FontSize = "10pt";
                    this._ChartTitleFontSize = "14pt";
                    return;
                case 4:
                    this._ShowChartTitle = true;
                    this._ShowXAxisTitle = true;
                    this._ShowYAxisTitle = false;
                    this._ShowLegend = false;
                    this._ShowYAxisMajorGridLine = true;
                    this._ShowYAxisMinorGridLine = false;
                    this._YAxisMajorTickMarks = BLReport.TickMarks.Inside;
                    this._YAxisMinorTickMarks = BLReport.TickMarks.None;
                    this._FontFamily = "Arial";
                    this._FontSize = "12pt";
                    this._ChartTitleFontSize = "14pt";
                    return;
                case 5:
                    this._ShowChartTitle = false;
                    this._ShowXAxisTitle = true;
                    this._ShowYAxisTitle = true;
                    this._ShowLegend = false;
                    this._ShowYAxisMajorGridLine = false;
                    this._ShowYAxisMinorGridLine = false;
                    this._YAxisMajorTickMarks = BLReport.TickMarks.None;
                    this._YAxisMinorTickMarks = BLReport.TickMarks.Inside;
                    this._FontFamily = "Arial";
                    this._FontSize = "12pt";
                    this._ChartTitleFontSize = "14pt";
                    return;
                default:
                    this._ShowChartTitle = true;
                    this._ShowXAxisTitle = true;
                    this._ShowYAxisTitle = true;
                    this._ShowLegend = false;
                    this._ShowYAxisMajorGridLine = true;
                    this._ShowYAxisMinorGridLine = false;
                    this._YAxisMajorTickMarks = BLReport.TickMarks.None;
                    this._YAxisMinorTickMarks = BLReport.TickMarks.None;
                    this._FontFamily = "Comic Sans MS";
                    this._FontSize = "12pt";
                    this._ChartTitleFontSize = "18pt";
                    return;
            }
        }

        /// <summary>
        /// Holds the same table again, case for case, as the Area and Column methods.
        /// </summary>
        private void SetLineLayout(int layoutNumber)
        {
            switch (layoutNumber)
            {
                case 1:
                    this._ShowChartTitle = true;
                    this._ShowXAxisTitle = false;
                    this._ShowYAxisTitle = false;
                    this._ShowLegend = true;
                    this._ShowYAxisMajorGridLine = true;
                    this._ShowYAxisMinorGridLine = false;
                    this._YAxisMajorTickMarks = BLReport.TickMarks.None;
                    this._YAxisMinorTickMarks = BLReport.TickMarks.None;
                    this._FontFamily = "Comic Sans MS";
                    this._FontSize = "12pt";
                    this._ChartTitleFontSize = "18pt";
                    return;
                case 2:
                    this._ShowChartTitle = true;
                    this._ShowXAxisTitle = false;
                    this._ShowYAxisTitle = false;
                    this._ShowLegend = false;
                    this._ShowYAxisMajorGridLine = false;
                    this._ShowYAxisMinorGridLine = false;
                    this._YAxisMajorTickMarks = BLReport.TickMarks.None;
                    this._YAxisMinorTickMarks = BLReport.TickMarks.None;
                    this._FontFamily = "Comic Sans MS";
                    this._FontSize = "12pt";
                    this._ChartTitleFontSize = "18pt";
                    return;
                case 3:
                    this._ShowChartTitle = true;
                    this._ShowXAxisTitle = false;
                    this._ShowYAxisTitle = false;
                    this._ShowLegend = true;
                    this._ShowYAxisMajorGridLine = true;
                    this._ShowYAxisMinorGridLine = false;
                    this._YAxisMajorTickMarks = BLReport.TickMarks.None;
                    this._YAxisMinorTickMarks = BLReport.TickMarks.None;
                    this._FontFamily = "Arial";
                    this._FontSize = "10pt";
                    this._ChartTitleFontSize = "14pt";
                    return;
                case 4:
                    this._ShowChartTitle = true;
                    this._ShowXAxisTitle = true;
                    this._ShowYAxisTitle = false;
                    this._ShowLegend = false;
                    this._ShowYAxisMajorGridLine = true;
                    this._ShowYAxisMinorGridLine = false;
                    this._YAxisMajorTickMarks = BLReport.TickMarks.Inside;
                    this._YAxisMinorTickMarks = BLReport.TickMarks.None;
                    this._FontFamily = "Arial";
                    this._FontSize = "12pt";
                    this._ChartTitleFontSize = "14pt";
                    return;
                case 5:
                    this._ShowChartTitle = false;
                    this._ShowXAxisTitle = true;
                    this._ShowYAxisTitle = true;
                    this._ShowLegend = false;
                    this._ShowYAxisMajorGridLine = false;
                    this._ShowYAxisMinorGridLine = false;
                    this._YAxisMajorTickMarks = BLReport.TickMarks.None;
                    this._YAxisMinorTickMarks = BLReport.TickMarks.Inside;
                    this._FontFamily = "Arial";
                    this._FontSize = "12pt";
                    this._ChartTitleFontSize = "14pt";
                    return;
                default:
                    this._ShowChartTitle = true;
                    this._ShowXAxisTitle = true;
                    this._ShowYAxisTitle = true;
                    this._ShowLegend = false;
                    this._ShowYAxisMajorGridLine = true;
                    this._ShowYAxisMinorGridLine = false;
                    this._YAxisMajorTickMarks = BLReport.TickMarks.None;
                    this._YAxisMinorTickMarks = BLReport.TickMarks.None;
                    this._FontFamily = "Comic Sans MS";
                    this._FontSize = "12pt";
                    this._ChartTitleFontSize = "18pt";
                    return;
            }

        }
		
		/// <summary>
		/// Builds the command but does not run it; the caller executes or undoes it as one unit.
		/// rdlChart, its Title and Legend, and both axes with their titles and grid lines are used
		/// without a null check. The steps go in a fixed order: titles, then legend, then value
		/// axis grid lines and tick marks, then fonts.
		/// </summary>
		public TorriRa.BusinessLayer.IUndoableCommand CreateApplyQuickLayoutCommand(TorriRa.RDL.Chart rdlChart)
		{
			TorriRa.BusinessLayer.CompositeCommand undoCmd = new TorriRa.BusinessLayer.CompositeCommand();

			// A shown chart title with no caption gets its own resource string as default text.
			// Both axis titles share a second default resource string.
			ChartQuickLayout.AddShowTitleCommand(undoCmd, this._ShowChartTitle, rdlChart.Title, CommonResources.GetString("Designer.Chart.DefaultChartTitle"));
			ChartQuickLayout.AddShowTitleCommand(undoCmd, this._ShowXAxisTitle, rdlChart.CategoryAxis.Axis.Title, CommonResources.GetString("Designer.Chart.DefaultAxisTitle"));
			ChartQuickLayout.AddShowTitleCommand(undoCmd, this._ShowYAxisTitle, rdlChart.ValueAxis.Axis.Title, CommonResources.GetString("Designer.Chart.DefaultAxisTitle"));

			// A legend command is added on every call, even when the legend's visibility already
			// matches the layout.
			LegendVisibleChangeCommand modifyLegendCommand = new LegendVisibleChangeCommand(rdlChart.Legend);
			modifyLegendCommand.NewVisible = this._ShowLegend;
			undoCmd.Add(modifyLegendCommand);

			// The minor grid line flag is false in every table and in the field default, so
			// applying any layout hides the value axis minor grid lines.
			ChartQuickLayout.AddShowGridLineCommand(undoCmd, this._ShowYAxisMajorGridLine, rdlChart.ValueAxis.Axis.MajorGridLines);
			ChartQuickLayout.AddShowGridLineCommand(undoCmd, this._ShowYAxisMinorGridLine, rdlChart.ValueAxis.Axis.MinorGridLines);
			ChartQuickLayout.AddChangeMajorGridLineTickmarksCommand(undoCmd, rdlChart.ValueAxis.Axis, this._YAxisMajorTickMarks);
			ChartQuickLayout.AddChangeMinorGridLineTickmarksCommand(undoCmd, rdlChart.ValueAxis.Axis, this._YAxisMinorTickMarks);
			
			// The chart title gets its own size. Each axis gets the shared size on both its title
			// style and its own style, which makes five style targets in all, each receiving up to
			// two commands.
			ChartQuickLayout.AddChangeTitleLabelStyleCommand(undoCmd, rdlChart.Title.Style, this._ChartTitleFontSize, this._FontFamily);
			ChartQuickLayout.AddChangeTitleLabelStyleCommand(undoCmd, rdlChart.CategoryAxis.Axis.Title.Style, this._FontSize, this._FontFamily);
            ChartQuickLayout.AddChangeTitleLabelStyleCommand(undoCmd, rdlChart.CategoryAxis.Axis.Style, this._FontSize, this._FontFamily);
			ChartQuickLayout.AddChangeTitleLabelStyleCommand(undoCmd, rdlChart.ValueAxis.Axis.Title.Style, this._FontSize, this._FontFamily);
			ChartQuickLayout.AddChangeTitleLabelStyleCommand(undoCmd, rdlChart.ValueAxis.Axis.Style, this._FontSize, this._FontFamily);

			return undoCmd;
		}

		#region Private methods for creating CompositeCommands

		/// <summary>
		/// When the title is to be shown, a command is added only if the title has no caption or
		/// its caption Source is null or empty, so an existing caption is kept. When it is to be
		/// hidden, a command always sets the caption to an empty string. For example, a Y axis
		/// title with its own caption keeps it under layout 5 but is cleared under layout 1.
		/// </summary>
		private static void AddShowTitleCommand(CompositeCommand cmdToAdd, bool showTitle, TorriRa.RDL.Title rdlTitle, string titleText)
		{
			if (showTitle)
			{
				if (rdlTitle.Caption == null || String.IsNullOrEmpty(rdlTitle.Caption.Source))
				{
					TitleCaptionChangeCommand changeTitleCmd = new TitleCaptionChangeCommand(rdlTitle);
					changeTitleCmd.NewCaption = titleText;
					cmdToAdd.Add(changeTitleCmd);
				}
			}
			else
			{
				TitleCaptionChangeCommand cmd = new TitleCaptionChangeCommand(rdlTitle);
				cmd.NewCaption = String.Empty;
				cmdToAdd.Add(cmd);
			}
		}

		/// <summary>
		/// The command itself comes from the shared UICommandFactory instance, so the grid line
		/// command type is chosen there.
		/// </summary>
		private static void AddShowGridLineCommand(CompositeCommand cmdToAdd, bool showGridLine,
			TorriRa.RDL.BaseGridLines gridLines)
		{
			cmdToAdd.Add(UICommandFactory.Instance.CreateChartGridLineVisibleCommand(gridLines, showGridLine));
		}

		/// <summary>
		/// Always adds a command, even when the value is None, so applying a layout overwrites
		/// whatever major tick mark setting the axis had.
		/// </summary>
		private static void AddChangeMajorGridLineTickmarksCommand(CompositeCommand cmdToAdd, TorriRa.RDL.Axis axis, BLReport.TickMarks tickmarks)
		{
			AxisMajorTickMarksChangeCommand changeCmd = new AxisMajorTickMarksChangeCommand(axis);
			changeCmd.NewTickMarks = tickmarks;
			cmdToAdd.Add(changeCmd);
		}

		/// <summary>
		/// Like the major variant, it adds a command for every value, None included.
		/// </summary>
		private static void AddChangeMinorGridLineTickmarksCommand(CompositeCommand cmdToAdd, TorriRa.RDL.Axis axis,
			BLReport.TickMarks tickmarks)
		{
			AxisMinorTickMarksChangeCommand changeCmd = new AxisMinorTickMarksChangeCommand(axis);
			changeCmd.NewTickMarks = tickmarks;
			cmdToAdd.Add(changeCmd);
		}

		/// <summary>
		/// Font size and font family are set independently, with size added before family. Either
		/// one is skipped when its string is null or empty; in the shown code that happens only
		/// when InitLayout found no table for the chart type.
		/// </summary>
		private static void AddChangeTitleLabelStyleCommand(TorriRa.BusinessLayer.CompositeCommand cmdToAdd, TorriRa.RDL.Style rdlStyle, string fontSize, string fontFamily)
		{
			if (!String.IsNullOrEmpty(fontSize))
			{
				FontSizeChangeCommand fontSizeCmd = new FontSizeChangeCommand(rdlStyle);
				fontSizeCmd.NewFontSize = fontSize;
				cmdToAdd.Add(fontSizeCmd);
			}

			if (!String.IsNullOrEmpty(fontFamily))
			{
				FontFamilyChangeCommand fontFamilyCmd = new FontFamilyChangeCommand(rdlStyle);
				fontFamilyCmd.NewFontFamily = fontFamily;
				cmdToAdd.Add(fontFamilyCmd);
			}
		}
		#endregion


	}
}
