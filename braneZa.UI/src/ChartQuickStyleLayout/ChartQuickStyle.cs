/*
 * Builds one composite command that recolors a report chart according to a numbered quick style.
 * It recolors the chart's data points, chart background and border, plot area, chart and axis
 * titles, axis labels and grid lines. The keyed constructor stores the key and fills the protected
 * color fields from switch tables with cases 1 to 5 and a default. Derived classes turn the first
 * series colors into one color per data point through two abstract methods.
 * CreateApplyQuickStyleCommand reads those fields and passes each target Style to static helpers,
 * which append property-change commands to a single CompositeCommand that is returned to the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using BackgroundGradientType = TorriRa.BusinessLayer.Report.BackgroundGradientType;

using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.Logging;
using TorriRa.RDL;
using TorriRa.Sdk.Commands;
using TorriRa.UI.Controls;
using System.Collections;
namespace TorriRa.UI.ChartQuickStyleLayout
{
    /// <summary>
    /// Each instance is fixed to one key at construction, so the same object can produce commands
    /// for any number of charts.
    /// </summary>
    abstract class ChartQuickStyle : IChartQuickStyle
    {
        /// <summary>
        /// Constructor for empty quick style: no changes to original report
        /// </summary>
        internal ChartQuickStyle() { }

        /// <summary>
        /// The five setters write disjoint groups of fields, so their relative order does not
        /// matter, but all of them must finish before CreateApplyQuickStyleCommand reads the
        /// fields.
        /// </summary>
        protected ChartQuickStyle(int key)
        {
            _QuickStyleNumber = key;
            SetSeriesColoring(key);
            // This and the following setters are virtual and run from the base constructor, so an
            // override executes before the derived constructor body and cannot rely on fields that
            // body assigns.
            SetChartColoring(key);
            SetPlotAreaColoring(key);
            SetTitleLabelColoring(key);
            SetGridLineColoring(key);
        }

        /// <summary>
        /// Shared by every quick style; the static series helper reports count mismatches and
        /// failures through it.
        /// </summary>
        private static readonly ILogger LOGGER = SDK.GetLogger(typeof(ChartQuickStyle));

        #region Protected Fields

        /// <summary>
        /// Starting colors that derived classes expand into one color per data point; set only by
        /// SetSeriesColoring.
        /// </summary>
        protected Color _FirstSeriesColor;
        /// <summary>
        /// Both offsets are set to 20 for every key.
        /// </summary>
        protected int _SeriesColorOffset;
        protected Color _FirstSeriesGardientColor;
        protected int _SeriesGardientColorOffset;
        /// <summary>
        /// The one gradient type applied to every data point; it is None for every key.
        /// </summary>
        protected BackgroundGradientType _SeriesGardientType;

        /// <summary>
        /// Filled by SetChartColoring and applied to the chart's own Style.
        /// </summary>
        protected Color _ChartBackgroundColor;
        protected Color _ChartBackgroundGardientColor;
        protected BackgroundGradientType _ChartBackgroundGardientType;
        protected Color _ChartBorderColor;

        /// <summary>
        /// Filled by SetPlotAreaColoring and applied to the PlotArea Style.
        /// </summary>
        protected Color _PlotAreaBackgroundColor;
        protected Color _PlotAreaBackgroundGardientColor;
        protected BackgroundGradientType _PlotAreaBackgroundGardientType;

        /// <summary>
        /// A single color used for the chart title, both axis titles and both axis label styles.
        /// </summary>
        protected Color _TitleLabelColor;

        /// <summary>
        /// Written as border colors onto the grid line styles of both the category and value axes.
        /// </summary>
        protected Color _MajorGridLineColor;
        protected Color _MinorGridLineColor;

        /// <summary>
        /// Set only in the keyed constructor, so an instance made with the parameterless
        /// constructor keeps 0; it appears only in log messages.
        /// </summary>
        protected readonly int _QuickStyleNumber;

        #endregion

        #region Implementation of series, chart area, and plot area styling

        /// <summary>
        /// Implementations must return exactly seriesCount colors, or
        /// AddSeriesStyleColorChangeCommand skips all series styling and logs a warning.
        /// </summary>
        abstract protected Color[] GetSeriesColor(int seriesCount);
        abstract protected Color[] GetSeriesEndGradientColor(int seriesCount);

        /// <summary>
        /// Private, so derived classes cannot replace it, unlike the other setters; any key outside
        /// 1 to 5 falls to the default blue with a Transparent gradient color.
        /// </summary>
        private void SetSeriesColoring(int key)
        {
            switch (key)
            {
                case 1:
                    {
                        _FirstSeriesColor = Colors.Red;
                        _FirstSeriesGardientColor = Colors.Green;
                        _SeriesGardientType = BackgroundGradientType.None;
                        break;
                    }
                case 2:
                    {
                        _FirstSeriesColor = Colors.Blue;
                        _FirstSeriesGardientColor = Colors.Gold;
                        _SeriesGardientType = BackgroundGradientType.None;
                        break;
                    }
                case 3:
                    {
                        _FirstSeriesColor = Colors.Purple;
                        _FirstSeriesGardientColor = Colors.ForestGreen;
                        _SeriesGardientType = BackgroundGradientType.None;
                        break;
                    }
                case 4:
                    {
                        _FirstSeriesColor = Colors.Sienna;
                        _FirstSeriesGardientColor = Colors.DodgerBlue;
                        _SeriesGardientType = BackgroundGradientType.None;
                        break;
                    }
                case 5:
                    {
                        _FirstSeriesColor = Colors.Black;
                        _FirstSeriesGardientColor = Colors.Silver;
                        _SeriesGardientType = BackgroundGradientType.None;
                        break;
                    }
                default:
                    {
                        _FirstSeriesColor = Colors.Blue;
                        _FirstSeriesGardientColor = Colors.Transparent;
                        _SeriesGardientType = BackgroundGradientType.None;
                        break;
                    }
            }
            
            // Set after the switch, so the value is the same for every key.
            _SeriesColorOffset = 20;
            _SeriesGardientColorOffset = 20;
        }

        /// <summary>
        /// Only key 2 (PassThroughCenter) and key 5 (TopBottom) give the chart background a
        /// gradient; every case, including the default, leaves the border Transparent.
        /// </summary>
        virtual protected void SetChartColoring(int key)
        {
            switch (key)
            {
                case 1:
                    {
                        _ChartBackgroundColor = Colors.White;
                        _ChartBackgroundGardientColor = Colors.Transparent;
                        _ChartBackgroundGardientType = BackgroundGradientType.None;
                        _ChartBorderColor = Colors.Transparent;
                        break;
                    }
                case 2:
                    {
                        _ChartBackgroundColor = Colors.White;
                        _ChartBackgroundGardientColor = Colors.Yellow;
                        _ChartBackgroundGardientType = BackgroundGradientType.PassThroughCenter;
                        _ChartBorderColor = Colors.Transparent;
                        break;
                    }
                case 3:
                    {
                        _ChartBackgroundColor = Colors.White;
                        _ChartBackgroundGardientColor = Colors.Transparent;
                        _ChartBackgroundGardientType = BackgroundGradientType.None;
                        _ChartBorderColor = Colors.Transparent;
                        break;
                    }
                case 4:
                    {
                        _ChartBackgroundColor = Colors.PowderBlue;
                        _ChartBackgroundGardientColor = Colors.Transparent;
                        _ChartBackgroundGardientType = BackgroundGradientType.None;
                        _ChartBorderColor = Colors.Transparent;
                        break;
                    }
                case 5:
                    {
                        _ChartBackgroundColor = Colors.Purple;
                        _ChartBackgroundGardientColor = Colors.Pink;
                        _ChartBackgroundGardientType = BackgroundGradientType.TopBottom;
                        _ChartBorderColor = Colors.Transparent;
                        break;
                    }
                default:
                    {
                        _ChartBackgroundColor = Colors.White;
                        _ChartBackgroundGardientColor = Colors.Transparent;
                        _ChartBackgroundGardientType = BackgroundGradientType.None;
                        _ChartBorderColor = Colors.Transparent;
                        break;
                    }
            }
        }

        /// <summary>
        /// The gradient type is None for every key; keys 4 and 5 make the plot area Transparent,
        /// and any unknown key makes it Gray.
        /// </summary>
        virtual protected void SetPlotAreaColoring(int key)
        {
            switch (key)
            {
                case 1:
                    {
                        _PlotAreaBackgroundColor = Colors.White;
                        _PlotAreaBackgroundGardientColor = Colors.Transparent;
                        _PlotAreaBackgroundGardientType = BackgroundGradientType.None;
                        break;
                    }
                case 2:
                    {
                        _PlotAreaBackgroundColor = Colors.White;
                        _PlotAreaBackgroundGardientColor = Colors.Transparent;
                        _PlotAreaBackgroundGardientType = BackgroundGradientType.None;
                        break;
                    }
                case 3:
                    {
                        _PlotAreaBackgroundColor = Colors.LightSkyBlue;
                        _PlotAreaBackgroundGardientColor = Colors.WhiteSmoke;
                        _PlotAreaBackgroundGardientType = BackgroundGradientType.None;
                        break;
                    }
                case 4:
                    {
                        _PlotAreaBackgroundColor = Colors.Transparent;
                        _PlotAreaBackgroundGardientColor = Colors.Transparent;
                        _PlotAreaBackgroundGardientType = BackgroundGradientType.None;
                        break;
                    }
                case 5:
                    {
                        _PlotAreaBackgroundColor = Colors.Transparent;
                        _PlotAreaBackgroundGardientColor = Colors.Transparent;
                        _PlotAreaBackgroundGardientType = BackgroundGradientType.None;
                        break;
                    }
                default:
                    {
                        _PlotAreaBackgroundColor = Colors.Gray;
                        _PlotAreaBackgroundGardientColor = Colors.Transparent;
                        _PlotAreaBackgroundGardientType = BackgroundGradientType.None;
                        break;
                    }
            }
        }

        /// <summary>
        /// Keys 4 and 5 use White, which goes with the Purple chart background of key 5.
        /// </summary>
        virtual protected void SetTitleLabelColoring(int key)
        {
            switch (key)
            {
                case 1:
                    {
                        _TitleLabelColor = Colors.Black;
                        break;
                    }
                case 2:
                    {
                        _TitleLabelColor = Colors.Brown;
                        break;
                    }
                case 3:
                    {
                        _TitleLabelColor = Colors.Brown;
                        break;
                    }
                case 4:
                    {
                        _TitleLabelColor = Colors.White;
                        break;
                    }
                case 5:
                    {
                        _TitleLabelColor = Colors.White;
                        break;
                    }
                default:
                    {
                        _TitleLabelColor = Colors.Black;
                        break;
                    }
            }
        }

        /// <summary>
        /// For an unknown key, major and minor lines get different colors (Black and Brown), unlike
        /// keys 1 and 2.
        /// </summary>
        virtual protected void SetGridLineColoring(int key)
        {
            switch (key)
            {
                case 1:
                    {
                        _MajorGridLineColor = Colors.Black;
                        _MinorGridLineColor = Colors.Black;
                        break;
                    }
                case 2:
                    {
                        _MajorGridLineColor = Colors.Black;
                        _MinorGridLineColor = Colors.Black;
                        break;
                    }
                case 3:
                    {
                        _MajorGridLineColor = Colors.DarkBlue;
                        _MinorGridLineColor = Colors.SkyBlue;
                        break;
                    }
                case 4:
                    {
                        _MajorGridLineColor = Colors.CadetBlue;
                        _MinorGridLineColor = Colors.BurlyWood;
                        break;
                    }
                case 5:
                    {
                        _MajorGridLineColor = Colors.White;
                        _MinorGridLineColor = Colors.WhiteSmoke;
                        break;
                    }
                default:
                    {
                        _MajorGridLineColor = Colors.Black;
                        _MinorGridLineColor = Colors.Brown;
                        break;
                    }
            }
        }

        #endregion

        #region IChartQuickStyle Members

        /// <summary>
        /// Commands are appended in a fixed order: data points, chart background and border, plot
        /// area, title and axis text, then major and minor grid lines. The chart's PlotArea, Title
        /// and both axes are dereferenced directly, so each must be non-null or the call throws.
        /// </summary>
        public IUndoableCommand CreateApplyQuickStyleCommand(Chart rdlChart)
        {
            CompositeCommand applyQuickStyleCommand = new CompositeCommand();
            
            //prepare a list of all series' style
            IList<Style> seriesMemberStyles = new List<Style>();
            // Styles are gathered per data point, not per series. A chart with 2 series of 3
            // points yields 6 styles, so GetSeriesColor(6) is asked for six shades, in
            // series-then-point order.
            foreach (ChartSeries seriesMember in rdlChart.ChartData)
                foreach (DataPoint p in seriesMember.DataPoints)
                    seriesMemberStyles.Add(p.Style);

            // The counts passed to both color methods match the style list, which is what the
            // helper's length check requires.
            AddSeriesStyleColorChangeCommand(applyQuickStyleCommand, rdlChart.Type, rdlChart.Subtype, seriesMemberStyles,
                    GetSeriesColor(seriesMemberStyles.Count), GetSeriesEndGradientColor(seriesMemberStyles.Count),
            _SeriesGardientType, _QuickStyleNumber);
            // The chart Style receives both background commands and a border command; the plot
            // area below receives only background commands.
            AddBackgroundColorChangeCommand(applyQuickStyleCommand, rdlChart.Style, _ChartBackgroundColor, _ChartBackgroundGardientColor, _ChartBackgroundGardientType);
            AddBorderColorChangeCommand(applyQuickStyleCommand, rdlChart.Style, _ChartBorderColor);

            AddBackgroundColorChangeCommand(applyQuickStyleCommand, rdlChart.PlotArea.Style, _PlotAreaBackgroundColor, _PlotAreaBackgroundGardientColor, _PlotAreaBackgroundGardientType);
            
            //Regardless of chart type, update both axes' label + title styles
            AddTitleLabelColorChangeCommand(applyQuickStyleCommand, rdlChart.Title.Style, _TitleLabelColor);
            // Both axis title styles and both axis styles receive the same color, whatever the
            // chart type.
            AddTitleLabelColorChangeCommand(applyQuickStyleCommand, rdlChart.ValueAxis.Axis.Title.Style, _TitleLabelColor);
            AddTitleLabelColorChangeCommand(applyQuickStyleCommand, rdlChart.CategoryAxis.Axis.Title.Style, _TitleLabelColor);
            AddTitleLabelColorChangeCommand(applyQuickStyleCommand, rdlChart.ValueAxis.Axis.Style, _TitleLabelColor);
            AddTitleLabelColorChangeCommand(applyQuickStyleCommand, rdlChart.CategoryAxis.Axis.Style, _TitleLabelColor);

            // Grid line colors are written through the border-color command, once per axis for
            // major lines and again for minor lines.
            AddBorderColorChangeCommand(applyQuickStyleCommand, rdlChart.CategoryAxis.Axis.MajorGridLines.Style, _MajorGridLineColor);
            AddBorderColorChangeCommand(applyQuickStyleCommand, rdlChart.ValueAxis.Axis.MajorGridLines.Style, _MajorGridLineColor);

            AddBorderColorChangeCommand(applyQuickStyleCommand, rdlChart.CategoryAxis.Axis.MinorGridLines.Style, _MinorGridLineColor);
            AddBorderColorChangeCommand(applyQuickStyleCommand, rdlChart.ValueAxis.Axis.MinorGridLines.Style, _MinorGridLineColor);

            return applyQuickStyleCommand;
        }

        #endregion

        #region Protected section: Add quick styles to commands

        /// <summary>
        /// Adds nothing unless the styles and both color arrays have equal lengths. If one of the
        /// per-point commands throws, the error is logged and swallowed, and commands already
        /// appended stay in cmdToAdd.
        /// </summary>
        protected static void AddSeriesStyleColorChangeCommand(CompositeCommand cmdToAdd, ChartType rdlChartType, ChartSubtype rdlChartSubType, IList<Style> seriesStyles,
                    Color[] seriesColors, Color[] seriesEndGradientColors,
                    BackgroundGradientType allSeriesBgGradientType, int quickStyleNumber)
        {
            if (seriesStyles.Count == seriesColors.Length && seriesColors.Length == seriesEndGradientColors.Length)
            {
                //Every RDL 2005 chart type gets a background color for its series
                try
                {
                    for (int i = 0; i < seriesStyles.Count; i++)
                    {
                        AddBackgroundColorChangeCommand(cmdToAdd, seriesStyles[i], seriesColors[i], seriesEndGradientColors[i], allSeriesBgGradientType);
                    }
                }
                catch
                {
                    // The key in the message is the only clue to which style failed, because the
                    // caught exception itself is discarded.
                    LOGGER.Error("Error occurred while trying to create commands for quick style #: " + quickStyleNumber.ToString());
                }
            }
            else
                LOGGER.Warn("Quick style #: " + quickStyleNumber.ToString() + " have inconsistent series number and color, no series styling is applied.");
        }

        /// <summary>
        /// Always appends three commands per style, in order: background color, gradient end color
        /// and gradient type. All colors are converted to HTML strings through
        /// ConvertWPFColorToHtml.
        /// </summary>
        protected static void AddBackgroundColorChangeCommand(CompositeCommand cmdToAdd, Style rdlStyle, Color bgColor, Color bgGradientColor, BackgroundGradientType bgGradientType)
        {
            // The first command comes from a static CreateCommand factory, while the other two are
            // constructed directly and given their new value through a property.
            IUndoableCommand colorCommand = BackgroundColorChangeCommand.CreateCommand(rdlStyle, CommonTools.ConvertWPFColorToHtml(bgColor));
            cmdToAdd.Add(colorCommand);

            BackgroundGradientEndColorChangeCommand gradientEndColorCommand = new BackgroundGradientEndColorChangeCommand(rdlStyle);
            gradientEndColorCommand.NewBackgroundGradientEndColor = CommonTools.ConvertWPFColorToHtml(bgGradientColor);
            cmdToAdd.Add(gradientEndColorCommand);

            BackgroundGradientTypeChangeCommand gradientTypeCommand = new BackgroundGradientTypeChangeCommand(rdlStyle);
            gradientTypeCommand.NewBackgroundGradientType = bgGradientType;
            cmdToAdd.Add(gradientTypeCommand);
        }

        /// <summary>
        /// Used for both the chart border and the grid line colors; it appends exactly one command.
        /// </summary>
        protected static void AddBorderColorChangeCommand(CompositeCommand cmdToAdd, Style rdlStyle, Color borderColor)
        {
            BorderColorChangeCommand cmd = new BorderColorChangeCommand(rdlStyle);
            cmd.NewBorderColor = CommonTools.ConvertWPFColorToHtml(borderColor);
            cmdToAdd.Add(cmd);
        }

        /// <summary>
        /// Sets the Style's text color property rather than a background or border color.
        /// </summary>
        protected static void AddTitleLabelColorChangeCommand(CompositeCommand cmdToAdd, Style rdlStyle, Color color)
        {
            ColorChangeCommand cmd = new ColorChangeCommand(rdlStyle);
            cmd.NewColor = CommonTools.ConvertWPFColorToHtml(color);
            cmdToAdd.Add(cmd);
        }

        
        #endregion
    }
}
