/*
 * Embeds a Windows Forms chart engine in a WPF report designer control and keeps it in step with
 * an RDL chart model. The constructor builds the engine and reads the whole model once through
 * RefreshChartFromRdl while IsInUpdate is true. It then clears that flag, so later PropertyChanged
 * and CollectionChanged handlers on the model redraw only what changed. Most redraws go through
 * UpdateChartSeriesLayout, which fills the engine with values from the PredefinedValues table
 * scaled to the value axis range, and through separate helpers for axes, legend, title and plot
 * area. Counters of series and dynamic groupings, kept in step with the handler subscriptions,
 * decide how many engine series are drawn. A ChartSubPartCollection mirrors which chart parts are
 * shown and is reported through ActiveSubPartsChanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Diagnostics;
using System.Windows.Forms.Integration;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

using System.ComponentModel;
using System.Text;
using System.Windows.Media.Imaging;
using System.Resources;
using System.Runtime.InteropServices;
using TorriRa.BusinessLayer;
using TorriRa.UI.Adorners;
using TorriRa.RDL;
using TorriRa.UI.ReportContextMenus;
using TorriRa.Common;
using TorriRa.Logging;
using static TorriRa.Sdk.Constants;

// Chart Engine usings
using DravoTec.WinForms;
using DravoTec.WinForms.Adornments;
using System.Drawing;
using Point=System.Drawing.Point;
using Color = System.Drawing.Color;
using DashStyle = System.Drawing.Drawing2D.DashStyle;
using FillMode = DravoTec.WinForms.FillMode;
using Chart = DravoTec.WinForms.Chart;
using Axis = DravoTec.WinForms.Axis;
using Title = DravoTec.WinForms.Title;
using Style = TorriRa.RDL.Style;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using Visibility = System.Windows.Visibility;

namespace TorriRa.UI.ReportControls
{
    /// <summary>
    /// Interaction logic for ChartControl.xaml
    /// </summary>
    public partial class ChartControl : System.Windows.Controls.UserControl, ICommandPerformer, IHasStyle, IDraggableReportItemControl,
        IRdlReportItemControl, IRdlReportChildControl, ISelectableControl
    {
        #region Data Structs
        /// <summary>
        /// Holds the fill and border settings derived from one RDL data point style and copies them
        /// onto an engine series or pie point. The fill fields matter for area-like galleries. For
        /// Lines and Curve, ApplyColor uses the border fields instead, and the border color becomes
        /// the line color.
        /// </summary>
        private class SeriesBackgroundBrush
        {
            private Color               _bgColor = new Color();
            private Color               _gradientColor = new Color();
            private bool                _gradient;

            private Color               _borderColor = new Color();
            /// <summary>
            /// Border style and width are nullable so ApplyColor can tell a border that was never
            /// given from one given with default values; a null style selects the embossed default
            /// border.
            /// </summary>
            private DashStyle?          _borderStyle = new Nullable<DashStyle>();
            private Int16?              _borderWidth = new Nullable<Int16>();

            /// <summary>
            /// True only when a constructor received a color other than Color.Empty. The coloring
            /// loops give a palette color to every brush where this is false. Color.Transparent
            /// counts as set.
            /// </summary>
            private bool                _initColorSet;

            /// <summary>
            /// Solid fill with no gradient. The gradient color passed on is Transparent, but it is
            /// ignored while Gradient stays false.
            /// </summary>
            public SeriesBackgroundBrush(Color bgColor)
                :this(bgColor, false, Color.Transparent)
            {
            }

            public SeriesBackgroundBrush(Color bgColor, bool gradient, Color gradientColor)
            {
                // Only Color.Empty counts as unset. Setting BackgroundColor or BorderColor later
                // never changes IsInitialColorSet, so a palette-colored brush takes a fresh
                // palette color again on every later pass of the coloring loops.
                if (bgColor != Color.Empty)
                {
                    _initColorSet = true;
                }
                else
                {
                    _initColorSet = false;
                }

                _bgColor = bgColor;
                _gradient = gradient;
                _gradientColor = gradientColor;
            }

            /// <summary>
            /// Border-only form used for line-like charts. The fill color stays at its default
            /// value, and the border color alone decides IsInitialColorSet.
            /// </summary>
            public SeriesBackgroundBrush(Color borderColor, DashStyle borderStyle, Int16 borderWidth)
            {
                if (borderColor != Color.Empty)
                {
                    _initColorSet = true;
                }
                else
                {
                    _initColorSet = false;
                }
                
                _borderColor = borderColor;
                _borderStyle = new Nullable<DashStyle>(borderStyle);
                _borderWidth = new Nullable<Int16>(borderWidth);
            }

            public bool IsInitialColorSet
            {
                get
                {
                    return _initColorSet;
                }
            }

            public Color BackgroundColor
            {
                get
                {
                    return _bgColor;
                }
                set
                {
                    _bgColor = value;
                }
            }

            public Color BackgroundEndColor
            {
                get
                {
                    return _gradientColor;
                }
                set
                {
                    _gradientColor = value;
                }
            }

            public bool Gradient
            {
                get
                {
                    return _gradient;
                }
                set
                {
                    _gradient = value;
                }
            }

            public Color BorderColor
            {
                get
                {
                    return _borderColor;
                }
                set
                {
                    _borderColor = value;
                }
            }

            public DashStyle? BorderStyle
            {
                get
                {
                    return _borderStyle;
                }
                set
                {
                    _borderStyle = value;
                }
            }

            public Int16? BorderWidth
            {
                get
                {
                    return _borderWidth;
                }
                set
                {
                    _borderWidth = value;
                }
            }

            /// <summary>
            /// Line and curve galleries draw no fill, so for them only the border settings apply,
            /// mapped to the series color, line style and line width. Every other gallery gets the
            /// fill, the optional gradient and the border. For example, a brush with no border
            /// style applied to a Bar series yields an embossed, solid, one-pixel border whatever
            /// the series had before.
            /// </summary>
            public void ApplyColor(SeriesAttributes series)
            {
                if (series.Gallery != Gallery.Lines && series.Gallery != Gallery.Curve)
                {
                    series.Color = _bgColor;
                    if (_gradient)
                    {
                        series.AlternateColor = _gradientColor;
                        series.FillMode = FillMode.Gradient;
                    }
                    else
                    {
                        series.FillMode = FillMode.Solid;
                    }

                    // A given border style switches off the emboss effect. Color and width are
                    // each written only when present, so an Empty border color keeps the engine's
                    // current border color.
                    if (_borderStyle != null)
                    {
                        series.Border.Effect = BorderEffect.None;
                        series.Border.Style = _borderStyle.Value;
                        if (_borderColor != Color.Empty)
                        {
                            series.Border.Color = _borderColor;
                        }
                        if (_borderWidth != null)
                        {
                            series.Border.Width = _borderWidth.Value;
                        }
                    }
                    else
                    {
                        // Without an explicit border style, any earlier border is replaced by the
                        // embossed one-pixel solid default.
                        series.Border.Effect = BorderEffect.Emboss;
                        series.Border.Width = 1;
                        series.Border.Style = DashStyle.Solid;
                    }
                }
                else
                {
                    // An Empty border color leaves the series color unchanged. Style and width are
                    // each applied only when present.
                    if (_borderColor != Color.Empty)
                    {
                        series.Color = _borderColor;
                    }
                    if (_borderStyle != null)
                    {
                        series.Line.Style = _borderStyle.Value;
                    }
                    if (_borderWidth != null)
                    {
                        series.Line.Width = _borderWidth.Value;
                    }
                }
                return;
            }

            /// <summary>
            /// Point form used for pie and doughnut slices. There is no line branch here, so the
            /// fill is always written, even when BackgroundColor still holds its default value.
            /// </summary>
            public void ApplyColor(PointAttributes point)
            {
                point.Color = _bgColor;
                if (_gradient)
                {
                    point.AlternateColor = _gradientColor;
                    point.FillMode = FillMode.Gradient;
                }
                else
                {
                    point.FillMode = FillMode.Solid;
                }
                if (_borderStyle != null)
                {
                    point.Border.Effect = BorderEffect.None;
                    point.Border.Style = _borderStyle.Value;
                    if (_borderColor != Color.Empty)
                    {
                        point.Border.Color = _borderColor;
                    }
                    if (_borderWidth != null)
                    {
                        point.Border.Width = _borderWidth.Value;
                    }
                }
                else
                {
                    point.Border.Effect = BorderEffect.Emboss;
                    point.Border.Width = 1;
                    point.Border.Style = DashStyle.Solid;
                }
                return;
            }
        }

        /// <summary>
        /// Holds the data label and marker settings derived from one RDL data point and copies them
        /// onto an engine series or point. Null, Empty and Point.Empty values mark settings that
        /// were not given. The apply methods skip those, so the engine keeps its own values for
        /// them.
        /// </summary>
        private class DataLabelMarkerStyle
        {
            #region Data Label Variables
            private Font                        _dlFont = null;
            private Color                       _dlColor = Color.Empty;
            private StringAlignment?            _dlVerticalAlignment = null;
            private StringAlignment?            _dlHorizontalAlignment = null;
            private Int16?                      _dlRotationAngle = null;
            private Point                       _dlOffset = Point.Empty;
            private bool                        _dlVisible;
            #endregion

            #region Marker Variables
            private Int16?                      _markerSize = null;
            private MarkerShape                 _markerShape;
            #endregion

            /// <summary>
            /// Only label visibility and marker shape are required here.
            /// ConvertToDataLabelMarkerStyle fills in the rest, and only when labels are visible or
            /// a marker type is set.
            /// </summary>
            public DataLabelMarkerStyle(bool dlVisible, MarkerShape markerShape)
            {
                _dlVisible = dlVisible;
                _markerShape = markerShape;
            }

            #region Public Properties

            public Int16? MarkerSize
            {
                get
                {
                    return _markerSize;
                }
                set
                {
                    _markerSize = value;
                }
            }

            public MarkerShape MarkerShape
            {
                get
                {
                    return _markerShape;
                }
                set
                {
                    _markerShape = value;
                }
            }

            public bool DataLabelVisible
            {
                get
                {
                    return _dlVisible;
                }
                set
                {
                    _dlVisible = value;
                }
            }

            public Font DataLabelFont
            {
                get 
                { 
                    return _dlFont;
                }
                set 
                {
                    _dlFont = value;
                }
            }

            public Color DataLabelColor
            {
                get
                {
                    return _dlColor;
                }
                set
                {
                    _dlColor = value;
                }
            }

            public StringAlignment? DataLabelHAlignment
            {
                get
                {
                    return _dlHorizontalAlignment;
                }
                set
                {
                    _dlHorizontalAlignment = value;
                }
            }

            public StringAlignment? DataLabelVAlignment
            {
                get
                {
                    return _dlVerticalAlignment;
                }
                set
                {
                    _dlVerticalAlignment = value;
                }
            }

            public Int16? DataLabelRotation
            {
                get
                {
                    return _dlRotationAngle;
                }
                set
                {
                    _dlRotationAngle = value;
                }
            }

            public Point DataLabelOffset
            {
                get
                {
                    return _dlOffset;
                }
                set
                {
                    _dlOffset = value;
                }
            }

            #endregion

            /// <summary>
            /// Label visibility is always written, so a hidden label switches off labels the engine
            /// may already show. The other label settings are written only when labels are visible
            /// and the value was given. For example, a style with rotation 0 and no offset writes
            /// angle 0 but leaves Offset alone, because Point.Empty means not given.
            /// </summary>
            public void ApplyDataLabelMarkerFormat(SeriesAttributes series)
            {
                series.PointLabels.Visible = _dlVisible;

                if (_dlVisible)
                {
                    if (_dlFont != null)
                    {
                        series.PointLabels.Font = _dlFont;
                    }
                    if (_dlColor != Color.Empty)
                    {
                        series.PointLabels.TextColor = _dlColor;
                    }
                    if (_dlRotationAngle != null)
                    {
                        series.PointLabels.Angle = _dlRotationAngle.Value;
                    }
                    if (_dlHorizontalAlignment != null)
                    {
                        series.PointLabels.Alignment = _dlHorizontalAlignment.Value;
                    }
                    if (_dlVerticalAlignment != null)
                    {
                        series.PointLabels.LineAlignment = _dlVerticalAlignment.Value;
                    }
                    if (_dlOffset != Point.Empty)
                    {
                        series.PointLabels.Offset = _dlOffset;
                    }
                }

                // A marker is written only when there is both a shape other than None and a size.
                // A None marker leaves the series' existing marker shape and size in place.
                if (_markerShape != MarkerShape.None && _markerSize != null)
                {
                    series.MarkerShape = _markerShape;
                    series.MarkerSize = _markerSize.Value;
                }
            }

            /// <summary>
            /// Pie and doughnut points take only visibility, font and text color. Rotation,
            /// alignment, offset and marker settings are not applied per point.
            /// </summary>
            public void ApplyDataLabelMarkerFormat(PointAttributes point)
            {
                point.PointLabels.Visible = _dlVisible;

                if (_dlVisible)
                {
                    if (_dlFont != null)
                    {
                        point.PointLabels.Font = _dlFont;
                    }
                    if (_dlColor != Color.Empty)
                    {
                        point.PointLabels.TextColor = _dlColor;
                    }
                }
            }
        }
        #endregion

        #region Event Args
        /// <summary>
        /// Raised whenever the set of shown sub parts changes, carrying the current selection and
        /// the whole collection.
        /// </summary>
        public event ChartSubPartsChangedEventHandler ActiveSubPartsChanged;

        /// <summary>
        /// Raised only by the SelectedSubPart setter, and only when the new value is a different
        /// reference.
        /// </summary>
        public event ChartSelectedSubPartChangedEventHandler SelectedSubPartChanged;

        /// <summary>
        /// Raised at the end of every UpdateChartType call, including the first one during
        /// construction, so listeners get it even when Type and Subtype did not change.
        /// </summary>
        public event EventHandler ChartTypeChanged;
        #endregion

        #region Private Variables
        /// <summary>
        /// The Windows Forms host that holds the engine as this control's Content. It is disposed
        /// and set to null on Unloaded and rebuilt on the next Loaded.
        /// </summary>
        private WindowsFormsHost            _ChartHost;
        
        /// <summary>
        /// The hosted engine. It is null between Unloaded and the next Loaded, so every helper that
        /// writes to it assumes the control is loaded.
        /// </summary>
        private DravoTec.WinForms.Chart      _ChartEngine;

        private readonly ReportControl      _ownerReportControl;   
        private ReportItemCtrlAdornerSelector _adornerSelector;
        private readonly TorriRa.RDL.Chart _RdlChart;                
        private bool                        _isSelected;
        /// <summary>
        /// Starts true, so every handler fired while the constructor reads the model skips engine
        /// redraws. The constructor clears it after RefreshChartFromRdl.
        /// </summary>
        private bool                        _IsInUpdate = true;
        /// <summary>
        /// Raised by one for each ChartSeries in UpdateChartSeries, and lowered on removal and on
        /// Unloaded. Despite the name it counts series, not data points, and it is the base of the
        /// number of engine series drawn.
        /// </summary>
        private int                         _NumDataPoint;
        /// <summary>
        /// Count of tracked category groupings that have DynamicCategories. Above 1,
        /// DrawAxisLabelsDefault adds a secondary X axis and letter labels.
        /// </summary>
        private int                         _NumDynamicCategoryGrouping;
        /// <summary>
        /// Count of tracked series groupings that have DynamicSeries. Any value above zero
        /// multiplies the logical series count by NumSeriesPerDynamicGrouping.
        /// </summary>
        private int                         _NumDynamicSeriesGrouping;
        private IChartSubPart               _SelectedChartSubPart;
        /// <summary>
        /// The sub parts currently shown. RefreshChartSubParts rebuilds it from the model, and the
        /// add and remove helpers keep it in step between rebuilds.
        /// </summary>
        private ChartSubPartCollection      _CurrentSubParts = new ChartSubPartCollection();

        private static string[]        chartBindingPaths = new string[] {
			"USDCurrentPrice",
			"CurrentPrice",
			"AUSCurrentPrice",
            "USDDiscountPrice",
            "DiscountPrice",
            "AUSDiscountPrice"};
        
        /// <summary>
        /// Static and created lazily by the Logger property, so every instance shares the first
        /// logger made.
        /// </summary>
        private static ILogger         _slogger = null;
        #endregion

        #region Constructors
        /// <summary>
        /// The hosted engine is built before the model is read, because RefreshChartFromRdl writes
        /// straight into it. The owner and chart fields are set before InitializeMembers, which
        /// registers the context menu with the owner and binds to the chart.
        /// </summary>
        public ChartControl(TorriRa.RDL.Chart chart, ReportControl ownerReportControl)
        {
			InitializeComponent();
            InitializeChartEngine();
            _ownerReportControl = ownerReportControl;
            _RdlChart = chart;
            InitializeMembers();
            RefreshChartFromRdl();
            // From here on, model change handlers redraw the engine directly.
            IsInUpdate = false;
            // Built last. GetSelectionStateAdorner depends on this selector.
            _adornerSelector = new ReportItemCtrlAdornerSelector(this); 
        }

        /// <summary>
        /// Runs once for the type, before any instance is built. It registers the engine license
        /// and replaces the Top and Left property metadata, so position changes go through
        /// ReportItemHelper's handlers specialised for this control type.
        /// </summary>
        static ChartControl()
        {

            DravoTec.WinForms.Chart.SetLicenseString(TorriRa.Sdk.Constants.ChartDeploymentLicenseKey);

            // Replacing the metadata for this type routes Top changes to UpdateTopHandler for
            // ChartControl. The next call does the same for Left.
            ReportItemHelper.UpdateFrameworkPropertyMetadata(ReportItemHelper.TopProperty,
                typeof(ChartControl),
                new FrameworkPropertyMetadata(new PropertyChangedCallback(ReportItemHelper.UpdateTopHandler<ChartControl>)));
            ReportItemHelper.UpdateFrameworkPropertyMetadata(ReportItemHelper.LeftProperty,
                typeof(ChartControl),
                new FrameworkPropertyMetadata(new PropertyChangedCallback(ReportItemHelper.UpdateLeftHandler<ChartControl>)));

        }

        /// <summary>
        /// Called from the constructor and again from Loaded after Unloaded has disposed the
        /// previous host. Each call makes a fresh host and engine with the same setup.
        /// </summary>
        private void InitializeChartEngine()
        {
            _ChartHost = new WindowsFormsHost();

            _ChartEngine = new Chart();
            _ChartHost.Child = _ChartEngine;
            _ChartHost.IsHitTestVisible = true;

            _ChartEngine.Border = new DravoTec.WinForms.Adornments.SimpleBorder(DravoTec.WinForms.Adornments.SimpleBorderType.None);
            // The engine's own context menus are switched off. Right clicks are handled in
            // _ChartEngine_MouseDown, which opens the WPF ChartCM menu instead.
            _ChartEngine.ContextMenus = false;

            // Selection and the context menu are driven from the engine's MouseDown event, because
            // the pointer is over the hosted Windows Forms control.
            _ChartEngine.MouseDown += new HitTestEventHandler(_ChartEngine_MouseDown);
            this.Content = _ChartHost;
        }

        /// <summary>
        /// Needs _ownerReportControl and _RdlChart to be set already. The context menu is
        /// registered with the owner, and the RDL chart becomes the DataContext and the source for
        /// the position and style bindings.
        /// </summary>
        private void InitializeMembers()
        {
            // Create and assign the context menu
            this.ContextMenu = new ChartCM(this);
            // Undone in Unloaded and repeated in Loaded when the engine is rebuilt.
            OwnerReportControl.RegisterContextMenuEventHandlers(this.ContextMenu);

            this.DataContext = _RdlChart;
            this.SizeChanged += new SizeChangedEventHandler(HandleChartControlSizeChanged);
            
            this.Loaded += new RoutedEventHandler(ChartControl_Loaded);
            this.Unloaded += new RoutedEventHandler(ChartControl_Unloaded);

            // These bindings tie position and style to the RDL report item, separately from the
            // change handlers added on Loaded.
            ReportItemHelper.AddReportItemBindings(RdlReportItem, this);
            ReportItemHelper.AddStyleBindings(RdlStyle, this);
        }

        /// <summary>
        /// Applies every RDL axis setting to one engine axis in a fixed order. xOrYAxis is true for
        /// the category axis, which goes to the engine's X axis, and false for the value axis,
        /// which goes to Y.
        /// </summary>
        private void UpdateAxis(Axis axis, TorriRa.RDL.Axis rdlAxis, bool xOrYAxis)
        {
            UpdateAxisVisible(axis, rdlAxis.Visible, xOrYAxis);
            UpdateAxisMargin(axis, rdlAxis.Margin);
            UpdateAxisTickMarks(axis.Grids.Major, rdlAxis.MajorTickMarks);
            UpdateAxisTickMarks(axis.Grids.Minor, rdlAxis.MinorTickMarks);
            UpdateAxisMajorInterval(axis, rdlAxis, xOrYAxis);
            UpdateAxisMinorInterval(axis, rdlAxis, xOrYAxis);
            UpdateAxisReverse(_ChartEngine, rdlAxis.Reverse, xOrYAxis);
            // For the value axis, both Max and Min end in PopulateChartEngineWithData, which reads
            // min and max from the model together. While IsInUpdate is true, neither does
            // anything.
            UpdateAxisMax(_ChartEngine, _RdlChart, rdlAxis, xOrYAxis);
            UpdateAxisMin(_ChartEngine, _RdlChart, rdlAxis, xOrYAxis);
            UpdateAxisLogScale(axis, rdlAxis.LogScale, xOrYAxis);
            UpdateAxisInterlaced(axis, rdlAxis.Interlaced);
            UpdateAxisTitleCaption(axis, rdlAxis.Title, xOrYAxis);
            // UpdateAxisTitleCaption runs first because it creates axis.Title when missing. The
            // style and position calls then write through that object.
            UpdateAxisTitleStyle(axis, rdlAxis.Title.Style);
            UpdateAxisTitlePosition(axis, rdlAxis.Title.Position);

            // Axis text uses the axis style color, with black when the color is missing or cannot
            // be parsed.
            axis.TextColor = ConvertRdlColor32(rdlAxis.Style.Color.Source, Color.Black);
            UpdateLabelFormat(axis.LabelsFormat, rdlAxis.Style);
            axis.Font = ConvertRdlFont32(rdlAxis.Style);

            // UpdateShowGridLines sets visibility and the sub part. UpdateGridLinesStyle then sets
            // visibility again and also hides a grid whose border style is None, so the style call
            // decides the final state.
            UpdateShowGridLines(axis.Grids.Major, rdlAxis, true, xOrYAxis, rdlAxis.MajorGridLines.ShowGridLines);
            UpdateGridLinesStyle(axis.Grids.Major, rdlAxis.MajorGridLines);
            UpdateShowGridLines(axis.Grids.Minor, rdlAxis, false, xOrYAxis, rdlAxis.MinorGridLines.ShowGridLines);
            UpdateGridLinesStyle(axis.Grids.Minor, rdlAxis.MinorGridLines);
        }

        /// <summary>
        /// Reads the whole model into the engine and is called from the constructor and from Loaded
        /// after a reload. The type is set first so later settings apply to the chosen gallery. The
        /// counters are built before UpdateChartSeriesLayout reads them. RefreshChartSubParts runs
        /// last and replaces the sub parts added along the way with a complete set.
        /// </summary>
        private void RefreshChartFromRdl()
        {
            UpdateChartType();

            UpdateChartBackground();

            UpdateChartSeries(_RdlChart.ChartData);

            // Update all SeriesGroupings with their affiliated changed event handlers
            // and update the number of dynamic series as well
            foreach (SeriesGrouping seriesGrouping in _RdlChart.SeriesGroupings)
            {
                // Handlers attached here are removed in ChartControl_Unloaded, which also lowers
                // the counters these calls raise, so a reload counts each grouping once.
                seriesGrouping.PropertyChanged += new PropertyChangedEventHandler(RdlChart_SeriesGroupingsPropertyChanged);

                if (seriesGrouping.DynamicSeries != null)
                {
                    UpdateDynamicSeriesGrouping(seriesGrouping, _RdlChart);
                }
                else if (seriesGrouping.StaticSeries != null)
                {
                    UpdateStaticSeriesGrouping(seriesGrouping, _RdlChart);
                    // Existing static members get their PropertyChanged handlers here, in addition
                    // to the collection handler added by UpdateStaticSeriesGrouping.
                    UpdateStaticSeries(seriesGrouping.StaticSeries);
                }
            }

            // Update all CategoryGroupings with their affiliated changed event handlers
            // and update the number of dynamic categories
            foreach (CategoryGrouping categoryGrouping in _RdlChart.CategoryGroupings)
            {
                categoryGrouping.PropertyChanged += new PropertyChangedEventHandler(RdlChart_CategoryGroupingsPropertyChanged);

                if (categoryGrouping.DynamicCategories != null)
                {
                    UpdateDynamicCategoryGrouping(categoryGrouping);
                }
                else if (categoryGrouping.DynamicCategories != null)
                {
                    UpdateStaticCategoryGrouping(categoryGrouping);
                }
            }

            // Legend and title are applied after the series so their sub parts are added to the
            // collection filled by UpdateChartSeries.
            UpdateChartLegendVisible();
            UpdateChartLegendPosition();
            UpdateChartLegendStyle();

            UpdateChartTitleCaption();
            UpdateChartTitleStyle();

            UpdatePlotAreaBorderStyle();
            UpdatePlotAreaBackground();
            // First full draw of the series. During construction the model handlers skip this step
            // because IsInUpdate is still true.
            UpdateChartSeriesLayout(_NumDataPoint, _NumDynamicSeriesGrouping, _NumDynamicCategoryGrouping);

            // Update axis
            UpdateAxis(_ChartEngine.AxisX, _RdlChart.CategoryAxis.Axis, true);
            UpdateAxis(_ChartEngine.AxisY, _RdlChart.ValueAxis.Axis, false);

            // Replaces every sub part added above with a full rebuild and selects the ChartArea
            // part.
            RefreshChartSubParts();
        }

        #endregion

        #region Properties
        /// <summary>
        /// Lazily creates the shared static logger, keyed by the runtime type of the first instance
        /// that asks.
        /// </summary>
        private ILogger Logger
        {
            get
            {
                if (_slogger == null)
                {
                    return _slogger = TorriRa.BusinessLayer.SDK.GetLogger(GetType());
                }
                else
                {
                    return _slogger;
                }
            }
        }

        public ReportControl OwnerReportControl
        {
            get { return _ownerReportControl; }
        }

        public TorriRa.RDL.Chart RdlChart
        {
            get { return _RdlChart; }
        }

        /// <summary>
        /// Setting a different reference raises SelectedSubPartChanged. Setting the same one does
        /// nothing.
        /// </summary>
        public IChartSubPart SelectedSubPart
        {
            get { return _SelectedChartSubPart; }
            set
            {
                if (value != _SelectedChartSubPart)
                {
                    _SelectedChartSubPart = value;
                    if (SelectedSubPartChanged != null)
                    {
                        SelectedSubPartChanged(this, 
                            new ChartSelectedSubPartChangedEventArgs(_SelectedChartSubPart));
                    }
                }
            }
        }

        public ChartSubPartCollection ActiveSubParts
        {
            get { return _CurrentSubParts; }
        }

        #region IDraggableReportItemControl Members

        /// <summary>
        /// Backed by the dependency property shared through ReportItemHelper, whose change handler
        /// for this type was set in the static constructor.
        /// </summary>
        public double Top
        {
            get { return (double)GetValue(ReportItemHelper.TopProperty); }
            set { SetValue(ReportItemHelper.TopProperty, value); }
        }

        public double Left
        {
            get { return (double)GetValue(ReportItemHelper.LeftProperty); }
            set { SetValue(ReportItemHelper.LeftProperty, value); }
        }

        #endregion

      
        #region IRdlReportItemControl Members

        /// <summary>
        /// While true, model handlers and several helpers skip engine redraws. A caller that sets
        /// it to batch changes can redraw afterwards with RefreshChartEngine.
        /// </summary>
        public bool IsInUpdate
        {
            get
            {
                return _IsInUpdate;
            }
            set
            {
                _IsInUpdate = value;
            }
        }

        /// <summary>
        /// Gets the underlying RDL ReportItem
        /// </summary>
        public ReportItem RdlReportItem
        {
            // The same object as RdlChart, exposed as its ReportItem base for the report item
            // interfaces.
            get { return _RdlChart; }
        }

        #endregion IRdlReportItemControl Members

        #region IRdlReportChildControl Members

        /// <summary>
        /// Gets the minimum allowed height for this control
        /// </summary>
        public double? MinHeightInDiUnits
        {
            get { return TorriRa.Sdk.Constants.ChartDefaults.MinChartHeight; }
        }

        /// <summary>
        /// Gets the minimum allowed width for this control
        /// </summary>
        public double? MinWidthInDiUnits
        {
            get { return TorriRa.Sdk.Constants.ChartDefaults.MinChartWidth; }
        }

        #endregion IRdlReportChildControl Members

        #region IHasStyle Members

        /// <summary>
        /// Gets the RDL style for this control
        /// </summary>
        public Style RdlStyle
        {
            // Read through RdlReportItem, so this is the RDL chart's own style.
            get { return RdlReportItem.Style; }
        }

        #endregion IHasStyle Members

        #region ISelectableControl Members

        /// <summary>
        /// Gets or sets the selection state of the control. True indicates selected. False indicates not selected.
        /// </summary>
        public bool SelectionState
        {
            get { return _isSelected; }
            set { _isSelected = value; }
        }

        /// <summary>
        /// Gets an IEnumerable of selection state adorners for this control
        /// </summary>
        /// <returns></returns>
        public IEnumerable<AdornerBase> GetSelectionStateAdorner()
        {
            // Delegates to the selector built at the end of the constructor.
            return _adornerSelector.SelectAdorners();
        }

        /// <summary>
        /// Gets an object which coveys information for drop-related UI hints in the Layout Screen
        /// </summary>
        /// <returns></returns>
        public IDropPreviewAdorner GetDropPreviewAdorner()
        {
            // Builds a new drop preview adorner on each call, tied to this control and its owner.
            return new DropPreviewAdorner(this, OwnerReportControl);
        }

        #endregion ISelectableControl Members

        #endregion

        #region Public Methods


        /// <summary>
        /// Redraws series, colors, labels and axis labels from the stored counters. Unlike
        /// RefreshChartFromRdl, it does not reapply axes, legend, title or sub parts.
        /// </summary>
        public void RefreshChartEngine()
        {
            UpdateChartSeriesLayout(_NumDataPoint, _NumDynamicSeriesGrouping, _NumDynamicCategoryGrouping);
        }

        #endregion

        #region Event Handlers
        /// <summary>
        /// Subscribes to the model's chart-wide, legend, series collection, axis, title and plot
        /// area notifications each time the control loads, and ChartControl_Unloaded removes them.
        /// On the first load the engine built by the constructor is still present, so nothing is
        /// rebuilt.
        /// </summary>
        private void ChartControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Set the properties events

            RdlChart.PropertyChanged += new PropertyChangedEventHandler(RdlChart_PropertyChanged);
            RdlChart.Style.PropertyChanged += new PropertyChangedEventHandler(RdlChart_StyleChanged);

            RdlChart.Legend.PropertyChanged += new PropertyChangedEventHandler(RdlChart_LegendChanged);
            RdlChart.Legend.Style.PropertyChanged += new PropertyChangedEventHandler(RdlChart_LegendStyleChanged);

            RdlChart.ChartData.CollectionChanged += new NotifyCollectionChangedEventHandler(RdlChart_ChartDataNumberChanged);

            RdlChart.SeriesGroupings.CollectionChanged += new NotifyCollectionChangedEventHandler(RdlChart_SeriesGroupingsNumberChanged);
            RdlChart.CategoryGroupings.CollectionChanged += new NotifyCollectionChangedEventHandler(RdlChart_CategoryGroupingsNumberChanged);

            RdlChart.CategoryAxis.Axis.PropertyChanged += new PropertyChangedEventHandler(RdlChart_CategoryAxisChanged);
            RdlChart.CategoryAxis.Axis.Title.PropertyChanged += new PropertyChangedEventHandler(RdlChart_CategoryAxisTitleChanged);
            RdlChart.CategoryAxis.Axis.Title.Style.PropertyChanged += new PropertyChangedEventHandler(RdlChart_CategoryAxisTitleStyleChanged);
            RdlChart.CategoryAxis.Axis.Title.Caption.PropertyChanged += new PropertyChangedEventHandler(RdlChart_CategoryAxisTitleCaptionChanged);
            RdlChart.CategoryAxis.Axis.Style.PropertyChanged += new PropertyChangedEventHandler(RdlChart_CategoryAxisStyleChanged);
            RdlChart.CategoryAxis.Axis.MajorGridLines.PropertyChanged += new PropertyChangedEventHandler(RdlChart_CategoryAxisMajorGridLinesChanged);
            RdlChart.CategoryAxis.Axis.MinorGridLines.PropertyChanged += new PropertyChangedEventHandler(RdlChart_CategoryAxisMinorGridLinesChanged);
            RdlChart.CategoryAxis.Axis.MajorGridLines.Style.PropertyChanged += new PropertyChangedEventHandler(RdlChart_CategoryAxisMajorGridLinesStyleChanged);
            RdlChart.CategoryAxis.Axis.MinorGridLines.Style.PropertyChanged += new PropertyChangedEventHandler(RdlChart_CategoryAxisMinorGridLinesStyleChanged);

            RdlChart.ValueAxis.Axis.PropertyChanged += new PropertyChangedEventHandler(RdlChart_ValueAxisChanged);
            RdlChart.ValueAxis.Axis.Title.PropertyChanged += new PropertyChangedEventHandler(RdlChart_ValueAxisTitleChanged);
            RdlChart.ValueAxis.Axis.Title.Style.PropertyChanged += new PropertyChangedEventHandler(RdlChart_ValueAxisTitleStyleChanged);
            RdlChart.ValueAxis.Axis.Title.Caption.PropertyChanged += new PropertyChangedEventHandler(RdlChart_ValueAxisTitleCaptionChanged);
            RdlChart.ValueAxis.Axis.Style.PropertyChanged += new PropertyChangedEventHandler(RdlChart_ValueAxisStyleChanged);
            RdlChart.ValueAxis.Axis.MajorGridLines.PropertyChanged += new PropertyChangedEventHandler(RdlChart_ValueAxisMajorGridLinesChanged);
            RdlChart.ValueAxis.Axis.MinorGridLines.PropertyChanged += new PropertyChangedEventHandler(RdlChart_ValueAxisMinorGridLinesChanged);
            RdlChart.ValueAxis.Axis.MajorGridLines.Style.PropertyChanged += new PropertyChangedEventHandler(RdlChart_ValueAxisMajorGridLinesStyleChanged);
            RdlChart.ValueAxis.Axis.MinorGridLines.Style.PropertyChanged += new PropertyChangedEventHandler(RdlChart_ValueAxisMinorGridLinesStyleChanged);

            RdlChart.Title.Caption.PropertyChanged += new PropertyChangedEventHandler(RdlChart_TitleChanged);
            RdlChart.Title.Style.PropertyChanged += new PropertyChangedEventHandler(RdlChart_TitleStyleChanged);

            RdlChart.PlotArea.Style.PropertyChanged += new PropertyChangedEventHandler(RdlChart_PlotAreaStyleChanged);

            // A null engine means Unloaded ran before. The context menu is registered again, then
            // the host and engine are rebuilt and the whole model is read back into them.
            if (_ChartEngine == null)
            {
                OwnerReportControl.RegisterContextMenuEventHandlers(this.ContextMenu);
                InitializeChartEngine();
                RefreshChartFromRdl();
            }
            return;
        }

        /// <summary>
        /// Tears down the host and engine and removes the model handlers, including those on
        /// series, data points and groupings. Counters are lowered in the same loops, so
        /// RefreshChartFromRdl, run again on the next Loaded, brings them back to the model's
        /// values instead of doubling them.
        /// </summary>
        private void ChartControl_Unloaded(object sender, RoutedEventArgs args)
        {
            /**** Unregister the delegate on the context menu *****/
            OwnerReportControl.UnregisterContextMenuEventHandlers(this.ContextMenu);

            /**** Remove the MouseDown event handler on ChartEngine ***/
            _ChartEngine.MouseDown -= new HitTestEventHandler(_ChartEngine_MouseDown);
            _ChartEngine = null;
            
            /***** Dispose of the host *****/
            _ChartHost.Dispose();   
            _ChartHost = null;
            // Content is cleared so the disposed host leaves the visual tree.
            // InitializeChartEngine sets it again.
            this.Content = null;

            /***** Unregister the Chart Events *****/
            RdlChart.PropertyChanged -= new PropertyChangedEventHandler(RdlChart_PropertyChanged);
            RdlChart.Style.PropertyChanged -= new PropertyChangedEventHandler(RdlChart_StyleChanged);
            
            RdlChart.Legend.PropertyChanged -= new PropertyChangedEventHandler(RdlChart_LegendChanged);
            RdlChart.Legend.Style.PropertyChanged -= new PropertyChangedEventHandler(RdlChart_LegendStyleChanged);
            
            RdlChart.ChartData.CollectionChanged -= new NotifyCollectionChangedEventHandler(RdlChart_ChartDataNumberChanged);

            RdlChart.SeriesGroupings.CollectionChanged -= new NotifyCollectionChangedEventHandler(RdlChart_SeriesGroupingsNumberChanged);
            RdlChart.CategoryGroupings.CollectionChanged -= new NotifyCollectionChangedEventHandler(RdlChart_CategoryGroupingsNumberChanged);

            RdlChart.CategoryAxis.Axis.PropertyChanged -= new PropertyChangedEventHandler(RdlChart_CategoryAxisChanged);
            RdlChart.CategoryAxis.Axis.Title.PropertyChanged -= new PropertyChangedEventHandler(RdlChart_CategoryAxisTitleChanged);
            RdlChart.CategoryAxis.Axis.Title.Style.PropertyChanged -= new PropertyChangedEventHandler(RdlChart_CategoryAxisTitleStyleChanged);
            RdlChart.CategoryAxis.Axis.Title.Caption.PropertyChanged -= new PropertyChangedEventHandler(RdlChart_CategoryAxisTitleCaptionChanged);
            RdlChart.CategoryAxis.Axis.Style.PropertyChanged -= new PropertyChangedEventHandler(RdlChart_CategoryAxisStyleChanged);
            RdlChart.CategoryAxis.Axis.MajorGridLines.PropertyChanged -= new PropertyChangedEventHandler(RdlChart_CategoryAxisMajorGridLinesChanged);
            RdlChart.CategoryAxis.Axis.MinorGridLines.PropertyChanged -= new PropertyChangedEventHandler(RdlChart_CategoryAxisMinorGridLinesChanged);
            RdlChart.CategoryAxis.Axis.MajorGridLines.Style.PropertyChanged -= new PropertyChangedEventHandler(RdlChart_CategoryAxisMajorGridLinesStyleChanged);
            RdlChart.CategoryAxis.Axis.MinorGridLines.Style.PropertyChanged -= new PropertyChangedEventHandler(RdlChart_CategoryAxisMinorGridLinesStyleChanged);

            RdlChart.ValueAxis.Axis.PropertyChanged -= new PropertyChangedEventHandler(RdlChart_ValueAxisChanged);
            RdlChart.ValueAxis.Axis.Title.PropertyChanged -= new PropertyChangedEventHandler(RdlChart_ValueAxisTitleChanged);
            RdlChart.ValueAxis.Axis.Title.Style.PropertyChanged -= new PropertyChangedEventHandler(RdlChart_ValueAxisTitleStyleChanged);
            RdlChart.ValueAxis.Axis.Title.Caption.PropertyChanged -= new PropertyChangedEventHandler(RdlChart_ValueAxisTitleCaptionChanged);
            RdlChart.ValueAxis.Axis.Style.PropertyChanged -= new PropertyChangedEventHandler(RdlChart_ValueAxisStyleChanged);
            RdlChart.ValueAxis.Axis.MajorGridLines.PropertyChanged -= new PropertyChangedEventHandler(RdlChart_ValueAxisMajorGridLinesChanged);
            RdlChart.ValueAxis.Axis.MinorGridLines.PropertyChanged -= new PropertyChangedEventHandler(RdlChart_ValueAxisMinorGridLinesChanged);
            RdlChart.ValueAxis.Axis.MajorGridLines.Style.PropertyChanged -= new PropertyChangedEventHandler(RdlChart_ValueAxisMajorGridLinesStyleChanged);
            RdlChart.ValueAxis.Axis.MinorGridLines.Style.PropertyChanged -= new PropertyChangedEventHandler(RdlChart_ValueAxisMinorGridLinesStyleChanged);

            RdlChart.Title.PropertyChanged -= new PropertyChangedEventHandler(RdlChart_TitleChanged);
            RdlChart.Title.Style.PropertyChanged -= new PropertyChangedEventHandler(RdlChart_TitleStyleChanged);
            RdlChart.Title.Caption.PropertyChanged -= new PropertyChangedEventHandler(RdlChart_TitleChanged);

            RdlChart.PlotArea.Style.PropertyChanged -= new PropertyChangedEventHandler(RdlChart_PlotAreaStyleChanged);

            // Unregistered the Chart Data Events
            foreach (ChartSeries chartSeries in RdlChart.ChartData)
            {
                // One decrement per series mirrors the one increment per series in
                // UpdateChartSeries.
                _NumDataPoint--;
                chartSeries.DataPoints.CollectionChanged -= new NotifyCollectionChangedEventHandler(RdlChart_DataPointsNumberChanged);
                
                foreach (DataPoint dataPoint in chartSeries.DataPoints)
                {
                    // Every point in the series is detached here, by the same handler set that
                    // UpdateNewDataPoint attaches.
                    RemoveDataPoint(dataPoint);
                }
            }

            // Unregistered the Grouping Events
            foreach (SeriesGrouping seriesGrouping in RdlChart.SeriesGroupings)
            {
                seriesGrouping.PropertyChanged -= new PropertyChangedEventHandler(RdlChart_SeriesGroupingsPropertyChanged);
                if (seriesGrouping.DynamicSeries != null)
                {
                    _NumDynamicSeriesGrouping--;
                    seriesGrouping.DynamicSeries.PropertyChanged -= new PropertyChangedEventHandler(RdlChart_DynamicSeriesPropertyChanged);
                }
                else if (seriesGrouping.StaticSeries != null)
                {
                    foreach (StaticMember staticMember in seriesGrouping.StaticSeries)
                    {
                        staticMember.PropertyChanged -= new PropertyChangedEventHandler(RdlChart_SeriesGroupingsStaticMemberPropertyChanged);
                    }
                    seriesGrouping.StaticSeries.CollectionChanged -= new NotifyCollectionChangedEventHandler(RdlChart_SeriesGroupingsStaticSeriesNumberChanged);
                }
            }

            foreach (CategoryGrouping categoryGrouping in RdlChart.CategoryGroupings)
            {
                categoryGrouping.PropertyChanged -= new PropertyChangedEventHandler(RdlChart_CategoryGroupingsPropertyChanged);
                if (categoryGrouping.DynamicCategories != null)
                {
                    _NumDynamicCategoryGrouping--;
                    categoryGrouping.DynamicCategories.PropertyChanged -= new PropertyChangedEventHandler(RdlChart_DynamicCategoriesPropertyChanged);
                }
            }

            return;
        }

        /// <summary>
        /// Reports the hit to the owner's selection manager with the current selection mode. For
        /// the right button it then opens the WPF context menu, since the engine's own menus are
        /// disabled.
        /// </summary>
        private void _ChartEngine_MouseDown(object sender, HitTestEventArgs e)
        {
            SelectionManager.Mode mode = SelectionManager.GetCurrentSelectionMode();
            OwnerReportControl.SelectionManager.ElementIsHit(this, mode);

            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                this.ContextMenu.IsOpen = true;
            }

            return;
        }

        /// <summary>
        /// Keeps the hosted engine the same size as this control. WPF sizes are turned into whole
        /// numbers by Convert.ToInt32, which rounds halves to even, so 100.5 becomes 100 and 101.5
        /// becomes 102.
        /// </summary>
        private void HandleChartControlSizeChanged(object sender, SizeChangedEventArgs e)
        {
            int height, width;
            height = Convert.ToInt32(e.NewSize.Height);
            width = Convert.ToInt32(e.NewSize.Width);
            // Resize the ChartEngine
            this._ChartEngine.Parent.Size = new System.Drawing.Size(width, height);
            // The engine takes the size of its Windows Forms parent, so both match the new WPF
            // size.
            this._ChartEngine.Size = this._ChartEngine.Parent.Size;
            
        }

        #region HitTest Override (Mouse Event trapping)
        // When performing hit testing, WPF walks backward through the render tree.
        // As the walk occurs, WPF checks for the specified hit test callback and
        // also checks whether the element is hit by using the default hit test behavior. 
        // Once both of these checks have returned true result, WPF returns the specific 
        // RenderData associated with that HitTestResult.

        protected override System.Windows.Media.HitTestResult HitTestCore(System.Windows.Media.PointHitTestParameters hitTestParameters)
        {
            // Every tested point is reported as a hit on this control, whatever was rendered
            // there, so WPF treats the control as hit wherever it tests.
            return new System.Windows.Media.PointHitTestResult(this, hitTestParameters.HitPoint);
        }	
		#endregion	

        #region RdlChart EventHandlers

        #region RdlChart Style Changed
        /// <summary>
        /// Only Type and Subtype changes reach the engine. ColorList, Palette and PointWidth
        /// changes are accepted here without any engine update.
        /// </summary>
        private void RdlChart_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Type":
                    UpdateChartType();
                    break;
                case "Subtype":
                    UpdateChartType();
                    break;
                case "ColorList":
                    break;
                case "Palette":
                    break;
                case "PointWidth":
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Maps the RDL type and subtype to a gallery. Outside construction, it then redraws the
        /// series and rebuilds the sub parts, because a gallery switch can reset engine settings
        /// and changes which parts exist, for instance pie charts have no axes.
        /// </summary>
        private void UpdateChartType()
        {
            SetChartType(_RdlChart.Type, _RdlChart.Subtype);
            // Update following details properties which most likely
            // might got reset due to Chart change
            if (!IsInUpdate)
            {
                RefreshChartEngine();
                RefreshChartSubParts();   
            }

            if (ChartTypeChanged != null)
            {
                ChartTypeChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// All three background properties lead to the same full background rebuild.
        /// </summary>
        private void RdlChart_StyleChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "BackgroundColor": UpdateChartBackground();
                    break;
                case "BackgroundGradientEndColor": UpdateChartBackground();
                    break;
                case "BackgroundGradientType": UpdateChartBackground();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// ConvertToBackgroundBrush returns null when the style has no background color, so the
        /// engine background then becomes null.
        /// </summary>
        private void UpdateChartBackground()
        {
            _ChartEngine.Background = ConvertToBackgroundBrush(_RdlChart.Style) as IBackgroundAdornment;
        }

        #endregion
        #endregion

        #region EntireChartData EventHandlers

#region ChartSeries EventHandlers

        /// <summary>
        /// Subscribes to one data point's values, properties, style, marker and data label.
        /// RemoveDataPoint must detach exactly the same set.
        /// </summary>
        private void UpdateNewDataPoint(DataPoint dataPoint)
        {
            dataPoint.DataValues.CollectionChanged += new NotifyCollectionChangedEventHandler(RdlChart_DataValuesNumberChanged);
            
            dataPoint.PropertyChanged += new PropertyChangedEventHandler(RdlChart_DataPointPropertyChanged);
            dataPoint.Style.PropertyChanged += new PropertyChangedEventHandler(RdlChart_DataPointStylePropertyChanged);
            dataPoint.Marker.PropertyChanged += new PropertyChangedEventHandler(RdlChart_MarkerPropertyChanged);
            dataPoint.DataLabel.PropertyChanged += new PropertyChangedEventHandler(RdlChart_DataLabelPropertyChanged);
            dataPoint.DataLabel.Style.PropertyChanged += new PropertyChangedEventHandler(RdlChart_DataLabelStylePropertyChanged);
        }

        private void RemoveDataPoint(DataPoint dataPoint)
        {
            dataPoint.DataValues.CollectionChanged -= new NotifyCollectionChangedEventHandler(RdlChart_DataValuesNumberChanged);

            dataPoint.PropertyChanged -= new PropertyChangedEventHandler(RdlChart_DataPointPropertyChanged);
            dataPoint.Style.PropertyChanged -= new PropertyChangedEventHandler(RdlChart_DataPointStylePropertyChanged);
            dataPoint.Marker.PropertyChanged -= new PropertyChangedEventHandler(RdlChart_MarkerPropertyChanged);
            dataPoint.DataLabel.PropertyChanged -= new PropertyChangedEventHandler(RdlChart_DataLabelPropertyChanged);
            dataPoint.DataLabel.Style.PropertyChanged -= new PropertyChangedEventHandler(RdlChart_DataLabelStylePropertyChanged);
        }

        /// <summary>
        /// Takes either the model's ChartData or the NewItems of an Add notification. For each
        /// series it raises _NumDataPoint, hooks the first data point and adds a series sub part. A
        /// visible label on that first point also adds a label sub part. Each series needs at least
        /// one data point, because DataPoints[0] is read without a check.
        /// </summary>
        private void UpdateChartSeries(IList chartSeriesCollection)
        {
            foreach (ChartSeries chartSeries in chartSeriesCollection)
            {
                _NumDataPoint++;
                
                UpdateNewDataPoint(chartSeries.DataPoints[0]);
                
                _CurrentSubParts.AddSeries(chartSeries);

                if (chartSeries.DataPoints[0].DataLabel.Visible)
                {
                    _CurrentSubParts.AddSeriesDataLabel(chartSeries);
                    // The label style also sets the value axis data format. With several series,
                    // the last series with a visible label decides it.
                    UpdateLabelFormat(_ChartEngine.AxisY.DataFormat, chartSeries.DataPoints[0].DataLabel.Style);
                }

                // Raised once per series, so adding three series notifies listeners three times.
                if (ActiveSubPartsChanged != null)
                {
                    ActiveSubPartsChanged(this, 
                        new ChartSubPartsChangedEventArgs(SelectedSubPart,
                                        ActiveSubParts));
                }
                // The DataPoints handler is added after the first point is hooked, so it only sees
                // later additions and removals.
                chartSeries.DataPoints.CollectionChanged += new NotifyCollectionChangedEventHandler(RdlChart_DataPointsNumberChanged);
            }
        }

        /// <summary>
        /// Add and Remove adjust the counter and the handlers. Other actions such as Reset or
        /// Replace change neither, though the layout is still redrawn when not in update.
        /// </summary>
        private void RdlChart_ChartDataNumberChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyCollectionChangedAction action = e.Action;
            switch (action)
            {
                case NotifyCollectionChangedAction.Add:
                    UpdateChartSeries(e.NewItems);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (ChartSeries chartSeries in e.OldItems)
                    {
                        _NumDataPoint--;
                        chartSeries.DataPoints.CollectionChanged -= new NotifyCollectionChangedEventHandler(RdlChart_DataPointsNumberChanged);
                        RemoveDataPoint(chartSeries.DataPoints[0]);
                        // The matching sub part is found by the style reference of the series'
                        // first data point.
                        RemoveChartSubType(chartSeries.DataPoints[0].Style);
                       
                    }
                    break;
            }

            if (!IsInUpdate)
            {
                // Redraws with the counter already adjusted above, so the engine series count
                // follows the model.
                UpdateChartSeriesLayout(_NumDataPoint, _NumDynamicSeriesGrouping, _NumDynamicCategoryGrouping);
            }
        }

        /// <summary>
        /// Keeps handlers in step with points added to or removed from a series. It changes no
        /// counter and does not redraw.
        /// </summary>
        private void RdlChart_DataPointsNumberChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyCollectionChangedAction action = e.Action;
            switch (action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (DataPoint dataPoint in e.NewItems)
                    {
                        UpdateNewDataPoint(dataPoint);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (DataPoint dataPoint in e.OldItems)
                    {
                        RemoveDataPoint(dataPoint);
                    }
                    break;
                default:
                    break;
        	}
        }

        private void RdlChart_DataValuesNumberChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }


        #endregion
#region DataPoint EventHandlers

        private void RdlChart_DataPointPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Any marker change redraws the whole series layout, which reapplies marker shape and size
        /// through UpdateSeriesDataLabelFromRdlDataLabelStyle.
        /// </summary>
        private void RdlChart_MarkerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!IsInUpdate)
            {
                UpdateChartSeriesLayout(_NumDataPoint, _NumDynamicSeriesGrouping, _NumDynamicCategoryGrouping);
            }
        }

        /// <summary>
        /// Showing a label adds a label sub part for its parent series. Hiding it removes the sub
        /// part whose style is this label's style. The layout is then redrawn unless in update.
        /// </summary>
        private void RdlChart_DataLabelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            DataLabel dataLabel = sender as DataLabel;
            if (dataLabel == null)
            {
                return;
            }

            switch (e.PropertyName)
            {
                case "Visible":
                    if (dataLabel.Visible)
                    {
                        AddChartSeriesDataLabelSubType(dataLabel);
                    }
                    else
                    {
                        RemoveChartSubType(dataLabel.Style);
                    }
                    break;
            }

            if (!IsInUpdate)
            {
                UpdateChartSeriesLayout(_NumDataPoint, _NumDynamicSeriesGrouping, _NumDynamicCategoryGrouping);
            }
        }

        /// <summary>
        /// A Format change only updates the value axis data format, always from the first data
        /// point of the first series, whichever label changed. Every other style change redraws the
        /// layout. Nothing happens while in update.
        /// </summary>
        private void RdlChart_DataLabelStylePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!IsInUpdate)
            {
                switch (e.PropertyName)
                {
                    case "Format":
                        // Guards against a chart with no series, or a first series with no points.
                        if (RdlChart.ChartData.Count > 0 &&
                            RdlChart.ChartData[0].DataPoints.Count > 0)
                        {
                            UpdateLabelFormat(_ChartEngine.AxisY.DataFormat, RdlChart.ChartData[0].DataPoints[0].DataLabel.Style);
                        }
                        break;
                    default:
                        UpdateChartSeriesLayout(_NumDataPoint, _NumDynamicSeriesGrouping, _NumDynamicCategoryGrouping);
                        break;
                }
            }
            
        }

        /// <summary>
        /// Style changes only recolor the existing engine series or points, with the current
        /// counters, without rebuilding the layout.
        /// </summary>
        private void RdlChart_DataPointStylePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!IsInUpdate)
            {
                UpdateSeriesColorFromRdlSeriesStyle(_ChartEngine, RdlChart, _NumDataPoint, _NumDynamicSeriesGrouping);
            }
           
        }


#endregion
#region DataGrouping EventHandlers

#region SeriesGrouping EventHandlers

        /// <summary>
        /// Mirrors the per-grouping setup of RefreshChartFromRdl for groupings added later, and
        /// undoes it for removed ones, so _NumDynamicSeriesGrouping stays equal to the number of
        /// tracked groupings with DynamicSeries. A grouping is handled as dynamic or as static,
        /// never both.
        /// </summary>
        private void RdlChart_SeriesGroupingsNumberChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
           
            NotifyCollectionChangedAction action = e.Action;
            switch (action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (SeriesGrouping seriesGrouping in e.NewItems)
                    {
                        seriesGrouping.PropertyChanged += new PropertyChangedEventHandler(RdlChart_SeriesGroupingsPropertyChanged);
                        if (seriesGrouping.DynamicSeries != null)
                        {
                            _NumDynamicSeriesGrouping++;
                            seriesGrouping.DynamicSeries.PropertyChanged += new PropertyChangedEventHandler(RdlChart_DynamicSeriesPropertyChanged);
                        }
                        else if (seriesGrouping.StaticSeries != null)
                        {
                            foreach (StaticMember staticMember in seriesGrouping.StaticSeries)
                            {
                                staticMember.PropertyChanged += new PropertyChangedEventHandler(RdlChart_SeriesGroupingsStaticMemberPropertyChanged);
                            }
                            seriesGrouping.StaticSeries.CollectionChanged += new NotifyCollectionChangedEventHandler(RdlChart_SeriesGroupingsStaticSeriesNumberChanged);
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (SeriesGrouping seriesGrouping in e.OldItems)
                    {
                        seriesGrouping.PropertyChanged -= new PropertyChangedEventHandler(RdlChart_SeriesGroupingsPropertyChanged);
                        if (seriesGrouping.DynamicSeries != null)
                        {
                            _NumDynamicSeriesGrouping--;
                            seriesGrouping.DynamicSeries.PropertyChanged -= new PropertyChangedEventHandler(RdlChart_DynamicSeriesPropertyChanged);
                        }
                        else if (seriesGrouping.StaticSeries != null)
                        {
                            foreach (StaticMember staticMember in seriesGrouping.StaticSeries)
                            {
                                staticMember.PropertyChanged -= new PropertyChangedEventHandler(RdlChart_SeriesGroupingsStaticMemberPropertyChanged);
                            }
                            seriesGrouping.StaticSeries.CollectionChanged -= new NotifyCollectionChangedEventHandler(RdlChart_SeriesGroupingsStaticSeriesNumberChanged);
                        }
                    }
                    break;
            }

            // Redraws once after the whole notification, not once per grouping.
            if (!IsInUpdate)
            {
                UpdateChartSeriesLayout(_NumDataPoint, _NumDynamicSeriesGrouping, _NumDynamicCategoryGrouping);
            }
        }

        /// <summary>
        /// Counts one dynamic grouping and listens to its DynamicSeries. Each call must be balanced
        /// by a decrement when that grouping goes away or loses its DynamicSeries.
        /// </summary>
        private void UpdateDynamicSeriesGrouping(SeriesGrouping seriesGrouping, TorriRa.RDL.Chart chart)
        {
            _NumDynamicSeriesGrouping++;
            seriesGrouping.DynamicSeries.PropertyChanged += new PropertyChangedEventHandler(RdlChart_DynamicSeriesPropertyChanged);
        }

        /// <summary>
        /// This handler is only attached to SeriesGrouping objects, so any other sender throws.
        /// </summary>
        private void RdlChart_SeriesGroupingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            SeriesGrouping seriesGrouping = sender as SeriesGrouping;
            if (seriesGrouping == null)
            {
                throw new Exception();
            }

            switch (e.PropertyName)
            {
                // Setting DynamicSeries to an object counts the grouping as dynamic. Setting it to
                // null lowers the count by one.
                case "DynamicSeries":
                    if (seriesGrouping.DynamicSeries != null)
                    {
                        UpdateDynamicSeriesGrouping(seriesGrouping, RdlChart);
                    }
                    else
                    {
                        _NumDynamicSeriesGrouping--;
                    }
                    if (!IsInUpdate)
                    {
                        UpdateChartSeriesLayout(_NumDataPoint, _NumDynamicSeriesGrouping, _NumDynamicCategoryGrouping);
                    }
                    break;
                case "StaticSeries":
                    if (seriesGrouping.StaticSeries != null)
                    {
                        UpdateStaticSeriesGrouping(seriesGrouping, RdlChart);
                    }
                    break;
                default:
                    break;
            }
        }

        private void RdlChart_DynamicSeriesPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            DynamicSeries dynamicSeries = sender as DynamicSeries;
            if (dynamicSeries == null)
            {
                throw new Exception();
            }

            switch (e.PropertyName)
            {
                case "Label":
                    break;
            }
        }

        #endregion
#region StaticSeries EventHandlers

        /// <summary>
        /// Attached to StaticSeries collections, so the sender must be StaticMembers. Added members
        /// get handlers, removed ones lose them, and nothing is redrawn.
        /// </summary>
        private void RdlChart_SeriesGroupingsStaticSeriesNumberChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            StaticMembers staticMembers = sender as StaticMembers;
            if (staticMembers == null)
            {
                throw new Exception();
            }

            NotifyCollectionChangedAction action = e.Action;
            switch (action)
            {
                case NotifyCollectionChangedAction.Add:
                    UpdateStaticSeries(e.NewItems);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (StaticMember staticMember in e.OldItems)
                    {
                        staticMember.PropertyChanged -= new PropertyChangedEventHandler(RdlChart_SeriesGroupingsStaticMemberPropertyChanged);
                    }
                    break;
            }
        }

        /// <summary>
        /// A change to a static member redraws the layout, which rebuilds the series labels, and
        /// tells listeners the sub parts may have changed.
        /// </summary>
        private void RdlChart_SeriesGroupingsStaticMemberPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            StaticMember staticMember = sender as StaticMember;
            if (staticMember == null)
            {
                throw new Exception();
            }

            if (!IsInUpdate)
            {
                UpdateChartSeriesLayout(_NumDataPoint, _NumDynamicSeriesGrouping, _NumDynamicCategoryGrouping);
                if (ActiveSubPartsChanged != null)
                {
                    ActiveSubPartsChanged(this, new ChartSubPartsChangedEventArgs(SelectedSubPart, ActiveSubParts));
                }
            }
        }

        /// <summary>
        /// Adds the member handler to each item. Called with a whole StaticSeries or with the
        /// NewItems of an Add notification.
        /// </summary>
        private void UpdateStaticSeries(IList staticSeries)
        {
            foreach (StaticMember staticMember in staticSeries)
            {
                staticMember.PropertyChanged += new PropertyChangedEventHandler(RdlChart_SeriesGroupingsStaticMemberPropertyChanged);
            }
        }

        /// <summary>
        /// Listens for members added to or removed from this grouping's StaticSeries.
        /// </summary>
        private void UpdateStaticSeriesGrouping(SeriesGrouping seriesGrouping, TorriRa.RDL.Chart rdlChart)
        {
            seriesGrouping.StaticSeries.CollectionChanged += new NotifyCollectionChangedEventHandler(RdlChart_SeriesGroupingsStaticSeriesNumberChanged);
        }

        #endregion
#region CategoryGrouping EventHandlers

        /// <summary>
        /// Same bookkeeping as for series groupings: _NumDynamicCategoryGrouping tracks groupings
        /// with DynamicCategories, and static categories get no handlers.
        /// </summary>
        private void RdlChart_CategoryGroupingsNumberChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyCollectionChangedAction action = e.Action;
            switch (action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (CategoryGrouping categoryGrouping in e.NewItems)
                    {
                        categoryGrouping.PropertyChanged += new PropertyChangedEventHandler(RdlChart_CategoryGroupingsPropertyChanged);

                        if (categoryGrouping.DynamicCategories != null)
                        {
                            _NumDynamicCategoryGrouping++;
                            categoryGrouping.DynamicCategories.PropertyChanged += new PropertyChangedEventHandler(RdlChart_DynamicCategoriesPropertyChanged);
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (CategoryGrouping categoryGrouping in e.OldItems)
                    {
                        categoryGrouping.PropertyChanged -= new PropertyChangedEventHandler(RdlChart_CategoryGroupingsPropertyChanged);

                        if (categoryGrouping.DynamicCategories != null)
                        {
                            _NumDynamicCategoryGrouping--;
                            categoryGrouping.DynamicCategories.PropertyChanged -= new PropertyChangedEventHandler(RdlChart_DynamicCategoriesPropertyChanged);
                        }
                    }
                    break;
            }

            if (!IsInUpdate)
            {
                UpdateChartSeriesLayout(_NumDataPoint, _NumDynamicSeriesGrouping, _NumDynamicCategoryGrouping);
            }
        }

        /// <summary>
        /// Counts one dynamic category grouping and listens to its DynamicCategories; balanced by
        /// the decrements on removal, on clearing and on Unloaded.
        /// </summary>
        private void UpdateDynamicCategoryGrouping(CategoryGrouping categoryGrouping)
        {
            _NumDynamicCategoryGrouping++;
            categoryGrouping.DynamicCategories.PropertyChanged += new PropertyChangedEventHandler(RdlChart_DynamicCategoriesPropertyChanged);
        }

        private void UpdateStaticCategoryGrouping(CategoryGrouping categoryGrouping)
        {

        }

        /// <summary>
        /// DynamicCategories being set or cleared moves the dynamic category count by one and
        /// redraws, which can add or remove the secondary X axis.
        /// </summary>
        private void RdlChart_CategoryGroupingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            CategoryGrouping categoryGrouping = sender as CategoryGrouping;
            if (categoryGrouping == null)
            {
                throw new Exception();
            }

            switch (e.PropertyName)
            {
                case "DynamicCategories":
                    if (categoryGrouping.DynamicCategories != null)
                    {
                        UpdateDynamicCategoryGrouping(categoryGrouping);
                    }
                    else
                    {
                        _NumDynamicCategoryGrouping--;
                    }
                    if (!IsInUpdate)
                    {
                        UpdateChartSeriesLayout(_NumDataPoint, _NumDynamicSeriesGrouping, _NumDynamicCategoryGrouping);
                    }
                    break;
                case "StaticCategories":
                    if (categoryGrouping.StaticCategories != null)
                    {
                        UpdateStaticCategoryGrouping(categoryGrouping);
                    }
                    break;
                default:
                    break;
            }
        }

        private void RdlChart_DynamicCategoriesPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            DynamicCategories dynamicCategories = sender as DynamicCategories;
            if (dynamicCategories == null)
            {
                throw new Exception();
            }

            switch (e.PropertyName)
            {
                case "Label":
                    break;
            }
        }

        #endregion

#endregion

#region Legend EventHandlers

        /// <summary>
        /// Only Visible and Position are mapped to the engine. Afterwards both the WPF control and
        /// the host are invalidated and the engine is refreshed, so the hosted chart repaints.
        /// </summary>
        private void RdlChart_LegendChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Layout":
                    break;
                case "InsidePlotArea":
                    break;
                case "Visible":
                    UpdateChartLegendVisible();
                    break;
                case "Position":
                    UpdateChartLegendPosition();
                    break;
                default:
                    break;
            }

            this.InvalidateVisual();
            _ChartHost.InvalidateVisual();
            _ChartEngine.Refresh();
        }

        /// <summary>
        /// Keeps the engine legend and the Legend sub part in step with the model's Visible flag.
        /// </summary>
        private void UpdateChartLegendVisible()
        {
            _ChartEngine.LegendBox.Visible = RdlChart.Legend.Visible;
            
            if (RdlChart.Legend.Visible)
            {
                AddChartSubType(ChartSubPart.ChartSubPartType.Legend, RdlChart.Legend.Style);
            }
            else
            {
                RemoveChartSubType(ChartSubPart.ChartSubPartType.Legend);
            }
        }

        /// <summary>
        /// Splits each RDL legend position into a docking side and a layout along that side. For
        /// example LeftBottom docks left with Far layout and TopCenter docks top with Center
        /// layout. Any other value docks right with Near layout.
        /// </summary>
        private void UpdateChartLegendPosition()
        {
            DockArea legendDockArea;
            ContentLayout legendCenterLayout;
            switch (RdlChart.Legend.Position)
            {
                case TorriRa.BusinessLayer.Report.LegendPosition.BottomCenter:
                    legendDockArea = DockArea.Bottom;
                    legendCenterLayout = ContentLayout.Center;
                    break;
                case TorriRa.BusinessLayer.Report.LegendPosition.BottomLeft:
                    legendDockArea = DockArea.Bottom;
                    legendCenterLayout = ContentLayout.Near;
                    break;
                case TorriRa.BusinessLayer.Report.LegendPosition.BottomRight:
                    legendDockArea = DockArea.Bottom;
                    legendCenterLayout = ContentLayout.Far;
                    break;
                case TorriRa.BusinessLayer.Report.LegendPosition.LeftBottom:
                    legendDockArea = DockArea.Left;
                    legendCenterLayout = ContentLayout.Far;
                    break;
                case TorriRa.BusinessLayer.Report.LegendPosition.LeftCenter:
                    legendDockArea = DockArea.Left;
                    legendCenterLayout = ContentLayout.Center;
                    break;
                case TorriRa.BusinessLayer.Report.LegendPosition.LeftTop:
                    legendDockArea = DockArea.Left;
                    legendCenterLayout = ContentLayout.Near;
                    break;
                case TorriRa.BusinessLayer.Report.LegendPosition.RightBottom:
                    legendDockArea = DockArea.Right;
                    legendCenterLayout = ContentLayout.Far;
                    break;
                case TorriRa.BusinessLayer.Report.LegendPosition.RightCenter:
                    legendDockArea = DockArea.Right;
                    legendCenterLayout = ContentLayout.Center;
                    break;
                case TorriRa.BusinessLayer.Report.LegendPosition.RightTop:
                    legendDockArea = DockArea.Right;
                    legendCenterLayout = ContentLayout.Near;
                    break;
                case TorriRa.BusinessLayer.Report.LegendPosition.TopCenter:
                    legendDockArea = DockArea.Top;
                    legendCenterLayout = ContentLayout.Center;
                    break;
                case TorriRa.BusinessLayer.Report.LegendPosition.TopLeft:
                    legendDockArea = DockArea.Top;
                    legendCenterLayout = ContentLayout.Near;
                    break;
                case TorriRa.BusinessLayer.Report.LegendPosition.TopRight:
                    legendDockArea = DockArea.Top;
                    legendCenterLayout = ContentLayout.Far;
                    break;
                default:
                    legendDockArea = DockArea.Right;
                    legendCenterLayout = ContentLayout.Near;
                    break;
            }            
            _ChartEngine.LegendBox.Dock = legendDockArea;
            _ChartEngine.LegendBox.ContentLayout = legendCenterLayout;
        }

        /// <summary>
        /// Background falls back to transparent and text to black when the color is missing or
        /// cannot be parsed. Any of the five font properties rebuilds the whole font. The engine is
        /// refreshed after every call.
        /// </summary>
        private void RdlChart_LegendStyleChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "BackgroundColor":
                    _ChartEngine.LegendBox.BackColor = ConvertRdlColor32(RdlChart.Legend.Style.BackgroundColor.Source, Color.Transparent);
                    break;
                case "Color":
                    _ChartEngine.LegendBox.TextColor = ConvertRdlColor32(RdlChart.Legend.Style.Color.Source, Color.Black);
                    break;
                case "TextDecoration":
                case "FontStyle":
                case "FontFamily":
                case "FontWeight":
                case "FontSize":
                    _ChartEngine.LegendBox.Font = ConvertRdlFont32(RdlChart.Legend.Style);
                    break;
         }
            _ChartEngine.Refresh();
        }

        /// <summary>
        /// Applies all three legend style settings at once, with the same fallbacks as
        /// RdlChart_LegendStyleChanged.
        /// </summary>
        private void UpdateChartLegendStyle()
        {
            _ChartEngine.LegendBox.BackColor = ConvertRdlColor32(RdlChart.Legend.Style.BackgroundColor.Source, Color.Transparent);
            _ChartEngine.LegendBox.TextColor = ConvertRdlColor32(RdlChart.Legend.Style.Color.Source, Color.Black);
            _ChartEngine.LegendBox.Font = ConvertRdlFont32(RdlChart.Legend.Style);
        }
#endregion

#region Axis EventHandlers

#region Category Axis EventHandlers

        private void RdlChart_CategoryAxisChanged(object sender, PropertyChangedEventArgs e)
        {
            // Category axis notifications always target the engine's primary X axis.
            HandleAxisChange(_ChartEngine.AxisX, RdlChart.CategoryAxis.Axis, true, e.PropertyName);
        }

        private void RdlChart_CategoryAxisTitleChanged(object sender, PropertyChangedEventArgs e)
        {
            HandleAxisTitleChange(_ChartEngine.AxisX, RdlChart.CategoryAxis.Axis, true, e.PropertyName);
        }

        private void RdlChart_CategoryAxisTitleStyleChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateAxisTitleStyle(_ChartEngine.AxisX, RdlChart.CategoryAxis.Axis.Title.Style);
        }

        private void RdlChart_CategoryAxisTitleCaptionChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateAxisTitleCaption(_ChartEngine.AxisX, RdlChart.CategoryAxis.Axis.Title, true);
        }

        /// <summary>
        /// Style changes apply to every X axis, including a secondary category axis added by
        /// DrawAxisLabelsDefault, except Format, which only the primary X axis takes.
        /// </summary>
        private void RdlChart_CategoryAxisStyleChanged(object sender, PropertyChangedEventArgs e)
        {
            foreach (AxisX axisX in _ChartEngine.AxesX)
            {
                if (axisX == _ChartEngine.AxisX || 
                    (axisX != _ChartEngine.AxisX && !e.PropertyName.Equals("Format")))
                {
                    HandleAxisStyleChange(axisX, RdlChart.CategoryAxis.Axis, e.PropertyName);
                }
            }
        }

        private void RdlChart_CategoryAxisMajorGridLinesChanged(object sender, PropertyChangedEventArgs e)
        {
            HandleAxisGridLinePropertyChange(_ChartEngine.AxisX.Grids.Major, RdlChart.CategoryAxis.Axis,
                true, true, RdlChart.CategoryAxis.Axis.MajorGridLines.ShowGridLines, e.PropertyName);
        }

        private void RdlChart_CategoryAxisMinorGridLinesChanged(object sender, PropertyChangedEventArgs e)
        {
            HandleAxisGridLinePropertyChange(_ChartEngine.AxisX.Grids.Minor, RdlChart.CategoryAxis.Axis,
                false, true, RdlChart.CategoryAxis.Axis.MinorGridLines.ShowGridLines, e.PropertyName);
        }

        private void RdlChart_CategoryAxisMajorGridLinesStyleChanged(object sender, PropertyChangedEventArgs e)
        {
            HandleAxisGridLineStyleChange(_ChartEngine.AxisX.Grids.Major, RdlChart.CategoryAxis.Axis.MajorGridLines, e.PropertyName);
        }

        private void RdlChart_CategoryAxisMinorGridLinesStyleChanged(object sender, PropertyChangedEventArgs e)
        {
            HandleAxisGridLineStyleChange(_ChartEngine.AxisX.Grids.Minor, RdlChart.CategoryAxis.Axis.MinorGridLines, e.PropertyName);
        }

#endregion

#region Value Axis EventHandlers

        private void RdlChart_ValueAxisChanged(object sender, PropertyChangedEventArgs e)
        {
            // Value axis notifications always target the engine's Y axis.
            HandleAxisChange(_ChartEngine.AxisY, RdlChart.ValueAxis.Axis, false, e.PropertyName);
        }

        private void RdlChart_ValueAxisTitleChanged(object sender, PropertyChangedEventArgs e)
        {
            HandleAxisTitleChange(_ChartEngine.AxisY, RdlChart.ValueAxis.Axis, false, e.PropertyName);
        }

        private void RdlChart_ValueAxisTitleStyleChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateAxisTitleStyle(_ChartEngine.AxisY, RdlChart.ValueAxis.Axis.Title.Style);
        }

        private void RdlChart_ValueAxisTitleCaptionChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateAxisTitleCaption(_ChartEngine.AxisY, RdlChart.ValueAxis.Axis.Title, false);
        }

        private void RdlChart_ValueAxisStyleChanged(object sender, PropertyChangedEventArgs e)
        {
            HandleAxisStyleChange(_ChartEngine.AxisY, RdlChart.ValueAxis.Axis, e.PropertyName);
        }

        private void RdlChart_ValueAxisMajorGridLinesChanged(object sender, PropertyChangedEventArgs e)
        {
            HandleAxisGridLinePropertyChange(_ChartEngine.AxisY.Grids.Major, RdlChart.ValueAxis.Axis,
                true, false, RdlChart.ValueAxis.Axis.MajorGridLines.ShowGridLines, e.PropertyName);
        }

        private void RdlChart_ValueAxisMinorGridLinesChanged(object sender, PropertyChangedEventArgs e)
        {
            HandleAxisGridLinePropertyChange(_ChartEngine.AxisY.Grids.Minor, RdlChart.ValueAxis.Axis,
                false, false, RdlChart.ValueAxis.Axis.MinorGridLines.ShowGridLines, e.PropertyName);
        }

        private void RdlChart_ValueAxisMajorGridLinesStyleChanged(object sender, PropertyChangedEventArgs e)
        {
            HandleAxisGridLineStyleChange(_ChartEngine.AxisY.Grids.Major, RdlChart.ValueAxis.Axis.MajorGridLines, e.PropertyName);
        }

        private void RdlChart_ValueAxisMinorGridLinesStyleChanged(object sender, PropertyChangedEventArgs e)
        {
            HandleAxisGridLineStyleChange(_ChartEngine.AxisY.Grids.Minor, RdlChart.ValueAxis.Axis.MinorGridLines, e.PropertyName);
        }
        #endregion

        #region Generic Axis EventHandlers

        /// <summary>
        /// Routes one changed axis property to its update helper. CrossAt, Scalar and unknown names
        /// change nothing.
        /// </summary>
        private void HandleAxisChange(Axis axis, TorriRa.RDL.Axis rdlAxis, bool xOrYAxis, string propertyNameChanged)
        {
            switch (propertyNameChanged)
            {
                case "Visible":
                    UpdateAxisVisible(axis, rdlAxis.Visible, xOrYAxis);
                    break;
                case "Margin":
                    UpdateAxisMargin(axis, rdlAxis.Margin);
                    break;
                case "MajorTickMarks":
                    UpdateAxisTickMarks(axis.Grids.Major, rdlAxis.MajorTickMarks);
                    break;
                case "MinorTickMarks":
                    UpdateAxisTickMarks(axis.Grids.Minor, rdlAxis.MinorTickMarks);
                    break;
                case "MajorInterval":
                    UpdateAxisMajorInterval(axis, rdlAxis, xOrYAxis);
                    break;
                case "MinorInterval":
                    UpdateAxisMinorInterval(axis, rdlAxis, xOrYAxis);
                    break;
                case "Reverse":
                    UpdateAxisReverse(_ChartEngine, rdlAxis.Reverse, xOrYAxis);
                    break;
                case "CrossAt":
                    break;
                case "Scalar":
                    break;
                case "Min":
                    UpdateAxisMin(_ChartEngine, _RdlChart, rdlAxis, xOrYAxis);
                    break;
                case "Max":
                    UpdateAxisMax(_ChartEngine, _RdlChart, rdlAxis, xOrYAxis);
                    break;
                case "LogScale":
                    UpdateAxisLogScale(axis, rdlAxis.LogScale, xOrYAxis);
                    break;
                case "Interlaced":
                    UpdateAxisInterlaced(axis, rdlAxis.Interlaced);
                    break;
            }
        }

        /// <summary>
        /// Only Position is handled here. Caption and style changes arrive through their own
        /// handlers.
        /// </summary>
        private void HandleAxisTitleChange(Axis axis, TorriRa.RDL.Axis rdlAxis, bool xOrYAxis, string propertyNameChanged)
        {
            switch (propertyNameChanged)
            {
                case "Style":
                    break;
                case "Position":
                    UpdateAxisTitlePosition(axis, rdlAxis.Title.Position);
                    break;
            }
        }

        /// <summary>
        /// Color, format and the five font properties are mapped. Any other style property leaves
        /// the axis unchanged.
        /// </summary>
        private void HandleAxisStyleChange(Axis axis, TorriRa.RDL.Axis rdlAxis, string propertyNameChanged)
        {
            switch (propertyNameChanged)
            {
                case "Color":
                    axis.TextColor = ConvertRdlColor32(rdlAxis.Style.Color.Source, Color.Black);
                    break;
                case "Format":
                    UpdateLabelFormat(axis.LabelsFormat, rdlAxis.Style);
                    break;

                case "TextDecoration":
                case "FontStyle":
                case "FontFamily":
                case "FontWeight":
                case "FontSize":
                    axis.Font = ConvertRdlFont32(rdlAxis.Style);
                    break;
            }
        }

        /// <summary>
        /// Resets Format and CustomFormat first, so settings from a previous format type never
        /// carry over, then sets Decimals only for currency, number and percentage. For example, a
        /// number format with two decimals gives AxisFormat.Number with Decimals 2, while Custom
        /// and General fall back to None.
        /// </summary>
        private void UpdateLabelFormat(ValueFormat valueFormat, TorriRa.RDL.Style rdlStyle)
        {

            FormatUtils.FormatType formatType = FormatUtils.ConvertFormatToFormatType(rdlStyle.Format.Source);

            valueFormat.Format = AxisFormat.None;
            valueFormat.CustomFormat = null;
            switch (formatType)
            {
                case FormatUtils.FormatType.Currency:
                    valueFormat.Format = AxisFormat.Currency;
                    // The decimal count is read from the RDL format string.
                    valueFormat.Decimals = FormatUtils.getFormatDecimalPlaces(rdlStyle.Format.Source);
                    break;
                case FormatUtils.FormatType.LongDate:
                    valueFormat.Format = AxisFormat.LongDate;
                    break;
                case FormatUtils.FormatType.LongTime:
                    valueFormat.Format = AxisFormat.Time;
                    break;
                case FormatUtils.FormatType.Number:
                    valueFormat.Format = AxisFormat.Number;
                    valueFormat.Decimals = FormatUtils.getFormatDecimalPlaces(rdlStyle.Format.Source);
                    break;
                case FormatUtils.FormatType.Percentage:
                    valueFormat.Format = AxisFormat.Percentage;
                    valueFormat.Decimals = FormatUtils.getFormatDecimalPlaces(rdlStyle.Format.Source);
                    break;
                case FormatUtils.FormatType.Scientific:
                    valueFormat.Format = AxisFormat.Scientific;
                    break;
                case FormatUtils.FormatType.ShortDate:
                    valueFormat.Format = AxisFormat.Date;
                    break;
                case FormatUtils.FormatType.ShortTime:
                    valueFormat.Format = AxisFormat.Time;
                    // Short time uses a custom 12-hour pattern with an AM or PM designator.
                    valueFormat.CustomFormat = "hh:mm tt";
                    break;
                case FormatUtils.FormatType.General:
                case FormatUtils.FormatType.Custom:
                default:
                    valueFormat.Format = AxisFormat.None;
                    break;
            }

            // Apply the value only if we're not in update
            // The format is updated after all labels change
            if (!IsInUpdate)
            {
                // Repopulating recomputes the value axis range and steps and, for formats other
                // than percentage, currency and number, its decimal places.
                PopulateChartEngineWithData(_ChartEngine, _RdlChart);
            }

            
        }

        /// <summary>
        /// Only ShowGridLines acts. The showGridLine argument was read from the model by the
        /// caller.
        /// </summary>
        private void HandleAxisGridLinePropertyChange(GridLine grid, TorriRa.RDL.Axis rdlAxis,
            bool majorOrMinor, bool xOrYAxis, bool showGridLine, string propertyNameChanged)
        {
            switch (propertyNameChanged)
            {
                case "ShowGridLines":
                    UpdateShowGridLines(grid, rdlAxis, majorOrMinor, xOrYAxis, showGridLine);
                    break;
                case "Style":
                    break;
            }
        }

        private void HandleAxisGridLineStyleChange(GridLine grid, TorriRa.RDL.BaseGridLines rdlGridLines, string propertyNameChanged)
        {
            UpdateGridLinesStyle(grid, rdlGridLines);
        }
        #endregion

#region Specific Axis Update

        /// <summary>
        /// Toggles only the Hidden flag and keeps every other axis style flag.
        /// </summary>
        private void UpdateAxisVisible(Axis axis, bool visible, bool xOrYAxis)
        {
            if (visible)
            {
                axis.Style = axis.Style & ~AxisStyles.Hidden;
            }
            else
            {
                axis.Style = axis.Style | AxisStyles.Hidden;
            }
        }

        private void UpdateAxisMargin(Axis axis, bool margin)
        {
        }

        /// <summary>
        /// Interlacing needs a plot area background color, because the band color is derived from
        /// it: each channel is multiplied by InterlacedColorRatio and rounded, with a fixed alpha.
        /// With a ratio of 0.5, a channel of 200 becomes 100. The ratio must keep every channel
        /// within 0 to 255, or Color.FromArgb throws.
        /// </summary>
        private void UpdateAxisInterlaced(Axis axis, bool visible)
        {
            if (visible &&
                !string.IsNullOrEmpty(RdlChart.PlotArea.Style.BackgroundColor.Source))
            {
                axis.Grids.Interlaced = visible;

                // Gray is the fallback when the WPF color converter cannot parse the background
                // string.
                System.Windows.Media.Color plotAreaColor = ConvertRdlFontColor(RdlChart.PlotArea.Style.BackgroundColor.Source, Colors.Gray);
                axis.Grids.InterlacedColor = Color.FromArgb((int)TorriRa.Sdk.Constants.ChartDefaults.InterlacedColorAlpha,
                    Convert.ToInt32(
                    Convert.ToInt32(plotAreaColor.R) * TorriRa.Sdk.Constants.ChartDefaults.InterlacedColorRatio),
                    Convert.ToInt32(
                    Convert.ToInt32(plotAreaColor.G) * TorriRa.Sdk.Constants.ChartDefaults.InterlacedColorRatio),
                    Convert.ToInt32(
                    Convert.ToInt32(plotAreaColor.B) * TorriRa.Sdk.Constants.ChartDefaults.InterlacedColorRatio));
            }
            else
            {
                axis.Grids.Interlaced = false;
            }
        }

        /// <summary>
        /// A numeric MajorInterval sets the step directly. Otherwise the X axis is reset to its
        /// defaults, while the Y axis step is recomputed by PopulateChartEngineWithData outside
        /// update.
        /// </summary>
        private void UpdateAxisMajorInterval(Axis axis, TorriRa.RDL.Axis rdlAxis, bool xOrYAxis)
        {
            
            try
            {
                axis.Step = Convert.ToDouble(rdlAxis.MajorInterval.Source);
            }
            catch
            {
                if (xOrYAxis)
                {
                    ResetChartEngineXAxis(axis, rdlAxis);
                }
                else if (!IsInUpdate)
                {
                    PopulateChartEngineWithData(_ChartEngine, _RdlChart);
                }
            }
        }

        /// <summary>
        /// Same pattern as the major interval, for the minor step.
        /// </summary>
        private void UpdateAxisMinorInterval(Axis axis, TorriRa.RDL.Axis rdlAxis, bool xOrYAxis)
        {
            try
            {
                axis.MinorStep = Convert.ToDouble(rdlAxis.MinorInterval.Source);
            }
            catch
            {
                if (xOrYAxis)
                {
                    ResetChartEngineXAxis(axis, rdlAxis);
                }
                else if (!IsInUpdate)
                {
                    PopulateChartEngineWithData(_ChartEngine, _RdlChart);
                }
            }
        }

        /// <summary>
        /// Reversing one axis inverts it and moves the other axis to the opposite side. A reversed
        /// category axis inverts every X axis and puts the Y axis Before. A reversed value axis
        /// inverts Y and moves every X axis.
        /// </summary>
        private void UpdateAxisReverse(Chart chartEngine, bool reverse, bool xOrYAxis)
        {
            AxisPosition axisPosition = AxisPosition.Normal;
            if (reverse)
            {
                axisPosition = AxisPosition.Before;
            }
            if (xOrYAxis)
            {
                chartEngine.AxisY.Position = axisPosition;
                foreach (AxisX axisX in chartEngine.AxesX)
                {
                    axisX.Inverted = reverse;
                }
            }
            else
            {
                foreach (AxisX axisX in chartEngine.AxesX)
                {
                    axisX.Position = axisPosition;
                }
                chartEngine.AxisY.Inverted = reverse;
            }
        }

        /// <summary>
        /// Only the X axis takes Min directly, resetting its scale when the value is not a number.
        /// The Y axis range comes from PopulateChartEngineWithData, which reads min and max
        /// together.
        /// </summary>
        private void UpdateAxisMin(Chart chartEngine, TorriRa.RDL.Chart rdlChart, TorriRa.RDL.Axis rdlAxis, bool xOrYAxis)
        {
            if (xOrYAxis)
            {
                try
                {
                    chartEngine.AxisX.Min = Convert.ToDouble(rdlAxis.Min.Source);
                }
                catch
                {
                    ResetChartEngineXAxis(chartEngine.AxisX, rdlAxis);
                }
            }
            else if (!IsInUpdate)
            {
                PopulateChartEngineWithData(chartEngine, rdlChart);
            }
        }

        /// <summary>
        /// The X axis maximum is not set here. For the Y axis, data and range are recomputed
        /// outside update.
        /// </summary>
        private void UpdateAxisMax(Chart chartEngine, TorriRa.RDL.Chart rdlChart, TorriRa.RDL.Axis rdlAxis, bool xOrYAxis)
        {
            if (!xOrYAxis && !IsInUpdate)
            {
                PopulateChartEngineWithData(chartEngine, rdlChart);
            }
            
        }

        /// <summary>
        /// Log scale applies to the value axis only: base 10 when on and 0 when off.
        /// </summary>
        private void UpdateAxisLogScale(Axis axis, bool logScale, bool xOrYAxis)
        {
            if (!xOrYAxis)
            {
                if (logScale)
                {
                    axis.LogBase = 10;
                }
                else
                {
                    axis.LogBase = 0;
                }
            }
        }

        private void UpdateAxisTickMarks(GridLine grid, TorriRa.BusinessLayer.Report.TickMarks rdlTickMarks)
        {
            switch (rdlTickMarks)
            {
                case TorriRa.BusinessLayer.Report.TickMarks.Inside:
                    grid.TickMark = TickMark.Inside;
                    break;
                case TorriRa.BusinessLayer.Report.TickMarks.Outside:
                    grid.TickMark = TickMark.Outside;
                    break;
                case TorriRa.BusinessLayer.Report.TickMarks.Cross:
                    grid.TickMark = TickMark.Cross;
                    break;
                case TorriRa.BusinessLayer.Report.TickMarks.None:
                    grid.TickMark = TickMark.None;
                    break;
            }
        }

        /// <summary>
        /// A null display text counts as empty. The title object is created on first use, so later
        /// style and position updates have a target. An empty caption removes the matching sub
        /// part, and a non-empty one adds it.
        /// </summary>
        private void UpdateAxisTitleCaption(Axis axis, TorriRa.RDL.Title rdlTitle, bool xOrYAxis)
        {
            string caption = rdlTitle.Caption.GetDisplayText();
            if (caption == null)
            {
                caption = string.Empty;
            }

            if (axis.Title == null)
            {
                axis.Title = new Title();
            }

            // Either add or update the title
            axis.Title.Text = caption;
           
            ChartSubPart.ChartSubPartType axisTitleType;
            TorriRa.RDL.Style axisTitleStyle = rdlTitle.Style;

            // For Bar charts the category axis title maps to the YAxisTitle sub part and the value
            // axis title to XAxisTitle, matching the swap in RefreshChartSubParts.
            if (xOrYAxis)
            {
                if (RdlChart.Type != TorriRa.BusinessLayer.Report.ChartType.Bar)
                {
                    axisTitleType = ChartSubPart.ChartSubPartType.XAxisTitle;
                    
                }
                else
                {
                    axisTitleType = ChartSubPart.ChartSubPartType.YAxisTitle;
                }
            }
            else
            {
                if (RdlChart.Type != TorriRa.BusinessLayer.Report.ChartType.Bar)
                {
                    axisTitleType = ChartSubPart.ChartSubPartType.YAxisTitle;
                }
                else
                {
                    axisTitleType = ChartSubPart.ChartSubPartType.XAxisTitle;
                }
            }

            if (!string.IsNullOrEmpty(caption))
            {
                AddChartSubType(axisTitleType, axisTitleStyle);
            }
            else
            {
                RemoveChartSubType(axisTitleType);
            }
        }

        /// <summary>
        /// Needs axis.Title, which UpdateAxisTitleCaption creates.
        /// </summary>
        private void UpdateAxisTitleStyle(Axis axis, TorriRa.RDL.Style style)
        {
            axis.Title.TextColor = ConvertRdlColor32(style.Color.Source, Color.Black);
            axis.Title.Font = ConvertRdlFont32(style);
        }

        /// <summary>
        /// Positions outside the three listed leave the current alignment.
        /// </summary>
        private void UpdateAxisTitlePosition(Axis axis, TorriRa.BusinessLayer.Report.TitlePosition position)
        {
            switch (position)
            {
                case TorriRa.BusinessLayer.Report.TitlePosition.Center:
                    axis.Title.Alignment = StringAlignment.Center;
                    break;
                case TorriRa.BusinessLayer.Report.TitlePosition.Far:
                    axis.Title.Alignment = StringAlignment.Far;
                    break;
                case TorriRa.BusinessLayer.Report.TitlePosition.Near:
                    axis.Title.Alignment = StringAlignment.Near;
                    break;
            }
        }

        /// <summary>
        /// Sets grid visibility and adds or removes the matching gridline sub part, chosen by major
        /// or minor and by X or Y.
        /// </summary>
        private void UpdateShowGridLines(GridLine grid, TorriRa.RDL.Axis rdlAxis, bool majorOrMinor, bool xOrYAxis, bool showGridLines)
        {
            grid.Visible = showGridLines;
            ChartSubPart.ChartSubPartType axisGridLinesType;
            TorriRa.RDL.Style axisGridLinesStyle;
            if (majorOrMinor)
            {
                if (xOrYAxis)
                {
                    axisGridLinesType = ChartSubPart.ChartSubPartType.XAxisMajorGridLines;
                }
                else
                {
                    axisGridLinesType = ChartSubPart.ChartSubPartType.YAxisMajorGridLines;
                }
                axisGridLinesStyle = rdlAxis.MajorGridLines.Style;
            }
            else
            {
                if (xOrYAxis)
                {
                    axisGridLinesType = ChartSubPart.ChartSubPartType.XAxisMinorGridLines;
                }
                else
                {
                    axisGridLinesType = ChartSubPart.ChartSubPartType.YAxisMinorGridLines;
                }
                axisGridLinesStyle = rdlAxis.MinorGridLines.Style;
            }

            if (showGridLines)
            {
                AddChartSubType(axisGridLinesType, axisGridLinesStyle);
            }
            else
            {
                RemoveChartSubType(axisGridLinesType);
            }
        }

        /// <summary>
        /// A grid shows only when ShowGridLines is on and its border style is not None. Width is
        /// the border width in pixels truncated to an int, so 2.7 pixels draws as 2. It falls back
        /// to 1 when the width cannot be read.
        /// </summary>
        private void UpdateGridLinesStyle(GridLine grid, TorriRa.RDL.BaseGridLines gridLines)
        {
            if (gridLines.ShowGridLines && gridLines.Style.BorderStyle.Default.Value != TorriRa.BusinessLayer.Report.BorderType.None)
            {
                grid.Visible = true;
            }
            else
            {
                grid.Visible = false;
            }
            // Color falls back to black, and the dash style maps through ConvertBorderType32.
            grid.Color = ConvertRdlColor32(gridLines.Style.BorderColor.Default.Source, Color.Black);
            grid.Style = ConvertBorderType32(gridLines.Style.BorderStyle.Default.Value);

            double width;
            try
            {
                width = gridLines.Style.BorderWidth.Default.Value.Pixels;
            }
            catch
            {
                width = 1;
            }

            grid.Width = (int)width;
        }
        #endregion
#endregion
#region Title EventHandlers

        /// <summary>
        /// Color and the five font properties are handled; both reach only the first engine title.
        /// </summary>
        private void RdlChart_TitleStyleChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Color":
                    UpdateTitleColor(RdlChart.Title.Style.Color.Source);
                    break;
                case "TextDecoration":
                case "FontStyle":
                case "FontFamily":
                case "FontWeight":
                case "FontSize":
                    UpdateTitleStyle32(RdlChart.Title.Style);
                    break;
            }
            
        }

        /// <summary>
        /// Does nothing until a title exists; UpdateChartTitleCaption adds one before styling it.
        /// </summary>
        private void UpdateTitleColor(string rdlColor)
        {
            if (_ChartEngine.Titles.Count > 0)
            {
                _ChartEngine.Titles[0].TextColor = ConvertRdlColor32(rdlColor, Color.Black);
            }
        }

        private void UpdateTitleStyle32(TorriRa.RDL.Style style)
        {
            if (_ChartEngine.Titles.Count > 0)
            {
                _ChartEngine.Titles[0].Font = ConvertRdlFont32(style);
            }
        }

        private void UpdateTitleTextDecoration(TorriRa.BusinessLayer.Report.TextDecoration textDecoration)
        {
        }

        private void UpdateTitleFontStyle(TorriRa.BusinessLayer.Report.FontStyle fontStyle)
        {
        }

        private void UpdateTitleFontFamily(string fontFamily)
        {

        }

        private void UpdateTitleFontWeight(TorriRa.BusinessLayer.Report.FontWeight fontWeight)
        {
        }

        private void UpdateTitleFontSize(int fontSize)
        {
        }

        /// <summary>
        /// Subscribed on the title caption, whose text property is Source.
        /// </summary>
        private void RdlChart_TitleChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Source":
                    UpdateChartTitleCaption();
                    break;
            }
        }

        /// <summary>
        /// An empty caption clears all engine titles and removes the title sub part. A non-empty
        /// one updates the first title or, if none exists, adds one and styles it. Styling comes
        /// after Add because the style helpers only touch an existing title.
        /// </summary>
        private void UpdateChartTitleCaption()
        {
            string chartTitle = RdlChart.Title.Caption.GetDisplayText();

            if (string.IsNullOrEmpty(chartTitle))
            {
                if (_ChartEngine.Titles.Count > 0)
                {
                    _ChartEngine.Titles[0].Text = string.Empty;
                }
                _ChartEngine.Titles.Clear();
                RemoveChartSubType(ChartSubPart.ChartSubPartType.ChartTitle);

            }
            else
            {
                if (_ChartEngine.Titles.Count > 0)
                {
                    _ChartEngine.Titles[0].Text = chartTitle;
                    AddChartSubType(ChartSubPart.ChartSubPartType.ChartTitle, RdlChart.Title.Style);
                }
                else
                {
                    TitleDockable title = new TitleDockable(chartTitle);
                    _ChartEngine.Titles.Add(title);
                    UpdateChartTitleStyle();
                    AddChartSubType(ChartSubPart.ChartSubPartType.ChartTitle, RdlChart.Title.Style);
                }
            }
        }

        private void UpdateChartTitleStyle()
        {
            UpdateTitleColor(RdlChart.Title.Style.Color.Source);
            UpdateTitleStyle32(RdlChart.Title.Style);
        }
#endregion

#region PlotArea EventHandlers

        /// <summary>
        /// Border properties redraw the plot area border, background properties its fill and
        /// interlacing.
        /// </summary>
        private void RdlChart_PlotAreaStyleChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "BorderStyle":
                case "BorderWidth":
                case "BorderColor":
                    UpdatePlotAreaBorderStyle();
                    break;
                case "BackgroundColor":
                case "BackgroundGradientEndColor":
                case "BackgroundGradientType":
                    UpdatePlotAreaBackground();
                    break;
            }
        }

        /// <summary>
        /// The plot area border is drawn with the X and Y axis lines. None gives width 0 with black
        /// solid lines. Otherwise the RDL border style, pixel width truncated to an int, and color
        /// are copied to both lines.
        /// </summary>
        private void UpdatePlotAreaBorderStyle()
        {
            if (RdlChart.PlotArea.Style.BorderStyle.Default.Value == TorriRa.BusinessLayer.Report.BorderType.None)
            {
                _ChartEngine.AxisX.Line.Width = 0;
                _ChartEngine.AxisY.Line.Width = 0;
                _ChartEngine.AxisX.Line.Style = DashStyle.Solid;
                _ChartEngine.AxisY.Line.Style = DashStyle.Solid;
                _ChartEngine.AxisX.Line.Color = Color.Black;
                _ChartEngine.AxisY.Line.Color = Color.Black;
            }
            else
            {
                _ChartEngine.AxisX.Line.Style = _ChartEngine.AxisY.Line.Style = ConvertBorderType32(RdlChart.PlotArea.Style.BorderStyle.Default.Value);
                _ChartEngine.AxisX.Line.Width = (int)RdlChart.PlotArea.Style.BorderWidth.Default.Value.Pixels;
                _ChartEngine.AxisY.Line.Width = (int)RdlChart.PlotArea.Style.BorderWidth.Default.Value.Pixels;
                _ChartEngine.AxisX.Line.Color = RdlChart.PlotArea.Style.BorderColor.Default.Value.DrawingColor;
                _ChartEngine.AxisY.Line.Color = RdlChart.PlotArea.Style.BorderColor.Default.Value.DrawingColor;
            }
        }

        /// <summary>
        /// Interlaced bands take their color from the plot area background, so without a background
        /// they are switched off. This step is skipped during update because UpdateAxis applies
        /// interlacing afterwards.
        /// </summary>
        private void UpdatePlotAreaBackground()
        {
            _ChartEngine.PlotAreaBackground = ConvertToBackgroundBrush(RdlChart.PlotArea.Style) as DravoTec.WinForms.Internal.IAdornment;

            if (!IsInUpdate)
            {
                if (string.IsNullOrEmpty(RdlChart.PlotArea.Style.BackgroundColor.Source))
                {
                    _ChartEngine.AxisX.Grids.Interlaced = false;
                    _ChartEngine.AxisY.Grids.Interlaced = false;
                }
                else
                {
                    UpdateAxisInterlaced(_ChartEngine.AxisX, RdlChart.CategoryAxis.Axis.Interlaced);
                    UpdateAxisInterlaced(_ChartEngine.AxisY, RdlChart.ValueAxis.Axis.Interlaced);
                }   
            }
        }
#endregion

        /// <summary>
        /// Series and data label parts are skipped here because they are added per series through
        /// AddSeries and AddSeriesDataLabel. Other types are added only once, and listeners hear
        /// about it only when something was added.
        /// </summary>
        private void AddChartSubType(ChartSubPart.ChartSubPartType subType, TorriRa.RDL.Style rdlStyle)
        {
            if (subType != ChartSubPart.ChartSubPartType.Series &&
                subType != ChartSubPart.ChartSubPartType.DataLabel)
            {
                if (!_CurrentSubParts.IsSubPartTypeExists(subType))
                {
                    _CurrentSubParts.Add(subType, rdlStyle);
                    if (ActiveSubPartsChanged != null)
                    {
                        ActiveSubPartsChanged(this, new ChartSubPartsChangedEventArgs(SelectedSubPart, ActiveSubParts));
                    }
                }
            }
        }

        /// <summary>
        /// Adds a series part and notifies listeners on every call.
        /// </summary>
        private void AddChartSeriesSubType(ChartSeries chartSeries)
        {
            _CurrentSubParts.AddSeries(chartSeries);
            if (ActiveSubPartsChanged != null)
            {
                ActiveSubPartsChanged(this, new ChartSubPartsChangedEventArgs(SelectedSubPart, ActiveSubParts));
            }   
        }

        /// <summary>
        /// Walks from the label to its data point, the point collection and the series. If any
        /// parent is missing or of another type, nothing is added.
        /// </summary>
        private void AddChartSeriesDataLabelSubType(DataLabel dataLabel)
        {
            DataPoint dataPoint = dataLabel.ParentElement as DataPoint;
            if (dataPoint != null)
            {
                DataPoints dataPoints = dataPoint.ParentElement as DataPoints;
                if (dataPoints != null)
                {
                    ChartSeries series = dataPoints.ParentElement as ChartSeries;
                    if (series != null)
                    {
                        _CurrentSubParts.AddSeriesDataLabel(series);

                        if (ActiveSubPartsChanged != null)
                        {
                            ActiveSubPartsChanged(this, new ChartSubPartsChangedEventArgs(SelectedSubPart, ActiveSubParts));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes parts of the given type. When the removed type was the selected one, selection
        /// falls back to the ChartArea part. Listeners hear only about actual removals.
        /// </summary>
        private void RemoveChartSubType(ChartSubPart.ChartSubPartType subType)
        {
            if (_CurrentSubParts.Remove(subType))
            {
                if (_SelectedChartSubPart.SubPartType == subType)
                {
                    SelectedSubPart = _CurrentSubParts.Find(ChartSubPart.ChartSubPartType.ChartArea);
                }

                if (ActiveSubPartsChanged != null)
                {
                    ActiveSubPartsChanged(this, new ChartSubPartsChangedEventArgs(SelectedSubPart, ActiveSubParts));
                }   
            }
        }

        /// <summary>
        /// Finds the first part whose RdlStyle is this exact style reference, removes it and stops.
        /// If that part was selected, selection moves to ChartArea first.
        /// </summary>
        private void RemoveChartSubType(TorriRa.RDL.Style rdlStyle)
        {
            bool subTypesRemoved = false;
            for (int i = 0; i < ActiveSubParts.Count && !subTypesRemoved; i++)
            {
                if (rdlStyle == ActiveSubParts[i].RdlStyle)
                {
                    if (ActiveSubParts[i] == _SelectedChartSubPart)
                    {
                        SelectedSubPart = _CurrentSubParts.Find(ChartSubPart.ChartSubPartType.ChartArea);
                    }
                    ActiveSubParts.Remove(ActiveSubParts[i]);
                    subTypesRemoved = true;
                }
            }

            if (subTypesRemoved)
            {
                if (ActiveSubPartsChanged != null)
                {
                    ActiveSubPartsChanged(this,
                        new ChartSubPartsChangedEventArgs(SelectedSubPart,
                                        ActiveSubParts));
                }  
            }
        }

        /// <summary>
        /// Rebuilds the sub parts from the model. Pie and doughnut charts get no plot area, axes,
        /// gridlines or axis titles. ChartArea is added last and becomes the selection, and
        /// listeners are notified once.
        /// </summary>
        private void RefreshChartSubParts()
        {
            _CurrentSubParts.Clear();

            foreach (ChartSeries chartSeries in RdlChart.ChartData)
            {
                _CurrentSubParts.AddSeries(chartSeries);

                if (chartSeries.DataPoints[0].DataLabel.Visible)
                {
                    _CurrentSubParts.AddSeriesDataLabel(chartSeries);
                }
            }

            if (RdlChart.Legend.Visible)
            {
                _CurrentSubParts.Add(ChartSubPart.ChartSubPartType.Legend, RdlChart.Legend.Style);
            }

            if (!string.IsNullOrEmpty(RdlChart.Title.Caption.Source))
            {
                _CurrentSubParts.Add(ChartSubPart.ChartSubPartType.ChartTitle, RdlChart.Title.Style);
            }

            if (RdlChart.Type != TorriRa.BusinessLayer.Report.ChartType.Pie &&
                RdlChart.Type != TorriRa.BusinessLayer.Report.ChartType.Doughnut)
            {
                _CurrentSubParts.Add(ChartSubPart.ChartSubPartType.PlotArea, RdlChart.PlotArea.Style);

                TorriRa.RDL.Axis xAxis, yAxis;
                // For Bar charts the value axis is treated as X and the category axis as Y, both
                // for the axis parts and for the axis titles below.
                if (RdlChart.Type != TorriRa.BusinessLayer.Report.ChartType.Bar)
                {
                    xAxis = RdlChart.CategoryAxis.Axis;
                    yAxis = RdlChart.ValueAxis.Axis;
                }
                else
                {
                    xAxis = RdlChart.ValueAxis.Axis;
                    yAxis = RdlChart.CategoryAxis.Axis;
                }
                _CurrentSubParts.Add(ChartSubPart.ChartSubPartType.XAxis, xAxis.Style);
                _CurrentSubParts.Add(ChartSubPart.ChartSubPartType.YAxis, yAxis.Style);

                // Gridline parts use the category axis for the X types and the value axis for the
                // Y types, whatever the chart type.
                if (RdlChart.CategoryAxis.Axis.MajorGridLines.ShowGridLines)
                {
                    _CurrentSubParts.Add(ChartSubPart.ChartSubPartType.XAxisMajorGridLines, RdlChart.CategoryAxis.Axis.MajorGridLines.Style);
                }
                if (RdlChart.CategoryAxis.Axis.MinorGridLines.ShowGridLines)
                {
                    _CurrentSubParts.Add(ChartSubPart.ChartSubPartType.XAxisMinorGridLines, RdlChart.CategoryAxis.Axis.MinorGridLines.Style);
                }

                if (RdlChart.ValueAxis.Axis.MajorGridLines.ShowGridLines)
                {
                    _CurrentSubParts.Add(ChartSubPart.ChartSubPartType.YAxisMajorGridLines, RdlChart.ValueAxis.Axis.MajorGridLines.Style);
                }
                if (RdlChart.ValueAxis.Axis.MinorGridLines.ShowGridLines)
                {
                    _CurrentSubParts.Add(ChartSubPart.ChartSubPartType.YAxisMinorGridLines, RdlChart.ValueAxis.Axis.MinorGridLines.Style);
                }

                if (!string.IsNullOrEmpty(xAxis.Title.Caption.Source))
                {
                    _CurrentSubParts.Add(ChartSubPart.ChartSubPartType.XAxisTitle, xAxis.Title.Style);
                }
                if (!string.IsNullOrEmpty(yAxis.Title.Caption.Source))
                {
                    _CurrentSubParts.Add(ChartSubPart.ChartSubPartType.YAxisTitle, yAxis.Title.Style);
                }
            }

            // The value returned by Add becomes the selection, which raises SelectedSubPartChanged
            // when it differs.
            SelectedSubPart = _CurrentSubParts.Add(ChartSubPart.ChartSubPartType.ChartArea, RdlChart.Style);
            if (ActiveSubPartsChanged != null)
            {
                ActiveSubPartsChanged(this, new ChartSubPartsChangedEventArgs(SelectedSubPart, ActiveSubParts));
            }
        }

        /// <summary>
        /// Clears the engine's scale, then reapplies the RDL min and intervals. An empty or
        /// unparsable minor interval becomes 0.5 and a major interval 1.0, while an unparsable min
        /// leaves the minimum unset.
        /// </summary>
        private void ResetChartEngineXAxis(Axis axis, TorriRa.RDL.Axis rdlAxis)
        {
            axis.ResetScale();

            if (!string.IsNullOrEmpty(rdlAxis.Min.Source))
            {
                try
                {
                    axis.Min = Convert.ToDouble(rdlAxis.Min.Source);
                }
                catch
                {
                }
            }

            if (!string.IsNullOrEmpty(rdlAxis.MinorInterval.Source))
            {
                try
                {
                    axis.MinorStep = Convert.ToDouble(rdlAxis.MinorInterval.Source);
                }
                catch
                {
                    axis.MinorStep = 0.5;
                } 
            }
            else
            {
                axis.MinorStep = 0.5;
            }

            if (!string.IsNullOrEmpty(rdlAxis.MajorInterval.Source))
            {
                try
                {
                    axis.Step = Convert.ToDouble(rdlAxis.MajorInterval.Source);
                }
                catch
                {
                    axis.Step = 1.0;
                }
            }
            else
            {
                axis.Step = 1.0;
            }
        }

        /// <summary>
        /// Maps RDL type and subtype to the engine gallery and stacking. Column uses the engine's
        /// Bar gallery and Bar uses Gantt. Exploded pies and doughnuts get the default slice
        /// separation and plain ones 0. Unknown types fall back to an unstacked Bar gallery.
        /// </summary>
        private void SetChartType(TorriRa.BusinessLayer.Report.ChartType mainType, TorriRa.BusinessLayer.Report.ChartSubtype subType)
        {
            switch (mainType)
            {
                case TorriRa.BusinessLayer.Report.ChartType.Area:
                    switch (subType)
                    {
                        case TorriRa.BusinessLayer.Report.ChartSubtype.Stacked:
                            _ChartEngine.Gallery = Gallery.Area;
                            _ChartEngine.AllSeries.Stacked = DravoTec.WinForms.Stacked.Normal;
                            break;
                        case TorriRa.BusinessLayer.Report.ChartSubtype.PercentStacked:
                            _ChartEngine.Gallery = Gallery.Area;
                            _ChartEngine.AllSeries.Stacked = DravoTec.WinForms.Stacked.Stacked100;
                            break;
                        case TorriRa.BusinessLayer.Report.ChartSubtype.Plain:
                        default:
                            _ChartEngine.Gallery = Gallery.Area;
                            _ChartEngine.AllSeries.Stacked = DravoTec.WinForms.Stacked.No;
                            break;
                    }
                    break;
                case TorriRa.BusinessLayer.Report.ChartType.Bar:
                    switch (subType)
                    {
                        case TorriRa.BusinessLayer.Report.ChartSubtype.Stacked:
                            _ChartEngine.Gallery = Gallery.Gantt;
                            _ChartEngine.AllSeries.Stacked = DravoTec.WinForms.Stacked.Normal;
                            break;
                        case TorriRa.BusinessLayer.Report.ChartSubtype.PercentStacked:
                            _ChartEngine.Gallery = Gallery.Gantt;
                            _ChartEngine.AllSeries.Stacked = DravoTec.WinForms.Stacked.Stacked100;
                            break;
                        case TorriRa.BusinessLayer.Report.ChartSubtype.Plain:
                        default:
                            _ChartEngine.Gallery = Gallery.Gantt;
                            _ChartEngine.AllSeries.Stacked = DravoTec.WinForms.Stacked.No;
                            break;
                    }
                    break;
                // Bubble sets only the gallery; stacking keeps its previous value.
                case TorriRa.BusinessLayer.Report.ChartType.Bubble:
                    _ChartEngine.Gallery = Gallery.Bubble;
                    break;
                case TorriRa.BusinessLayer.Report.ChartType.Column:
                    switch (subType)
                    {
                        case TorriRa.BusinessLayer.Report.ChartSubtype.Stacked:
                            _ChartEngine.Gallery = Gallery.Bar;
                            _ChartEngine.AllSeries.Stacked = DravoTec.WinForms.Stacked.Normal;
                            break;
                        case TorriRa.BusinessLayer.Report.ChartSubtype.PercentStacked:
                            _ChartEngine.Gallery = Gallery.Bar;
                            _ChartEngine.AllSeries.Stacked = DravoTec.WinForms.Stacked.Stacked100;
                            break;
                        case TorriRa.BusinessLayer.Report.ChartSubtype.Plain:
                        default:
                            _ChartEngine.Gallery = Gallery.Bar;
                            _ChartEngine.AllSeries.Stacked = DravoTec.WinForms.Stacked.No;
                            break;
                    }
                    break;
                case TorriRa.BusinessLayer.Report.ChartType.Doughnut:
                    switch (subType)
                    {
                        case TorriRa.BusinessLayer.Report.ChartSubtype.Exploded:
                            _ChartEngine.Gallery = Gallery.Doughnut;
                            _ChartEngine.AllSeries.SeparateSlice = TorriRa.Sdk.Constants.ChartDefaults.DefaultPieDoughnutSliceSize;
                            break;
                        case TorriRa.BusinessLayer.Report.ChartSubtype.Plain:
                        default:
                            _ChartEngine.Gallery = Gallery.Doughnut;
                            _ChartEngine.AllSeries.SeparateSlice = 0;
                            break;
                    }
                    break;
                case TorriRa.BusinessLayer.Report.ChartType.Line:
                    switch (subType)
                    {
                        // Line charts become curves only for Smooth; any other subtype gives
                        // straight lines.
                        case TorriRa.BusinessLayer.Report.ChartSubtype.Smooth:
                            _ChartEngine.Gallery = Gallery.Curve;
                            break;
                        default:
                            _ChartEngine.Gallery = Gallery.Lines;
                            break;
                    }
                    break;
                case TorriRa.BusinessLayer.Report.ChartType.Pie:
                    switch (subType)
                    {
                        case TorriRa.BusinessLayer.Report.ChartSubtype.Exploded:
                            _ChartEngine.Gallery = Gallery.Pie;
                            _ChartEngine.AllSeries.SeparateSlice = TorriRa.Sdk.Constants.ChartDefaults.DefaultPieDoughnutSliceSize;
                            break;
                        case TorriRa.BusinessLayer.Report.ChartSubtype.Plain:
                        default:
                            _ChartEngine.Gallery = Gallery.Pie;
                            _ChartEngine.AllSeries.SeparateSlice = 0;
                            break;
                    }
                    break;
                case TorriRa.BusinessLayer.Report.ChartType.Scatter:
                    switch (subType)
                    {
                        // Scatter charts with Line or SmoothLine subtypes share the line
                        // galleries, which is why the coloring code treats them as line-like.
                        case TorriRa.BusinessLayer.Report.ChartSubtype.Line:
                            _ChartEngine.Gallery = Gallery.Lines;
                            break;
                        case TorriRa.BusinessLayer.Report.ChartSubtype.SmoothLine:
                            _ChartEngine.Gallery = Gallery.Curve;
                            break;
                        case TorriRa.BusinessLayer.Report.ChartSubtype.Plain:
                        default:
                            _ChartEngine.Gallery = Gallery.Scatter;
                            break;
                    }
                    break;
                case TorriRa.BusinessLayer.Report.ChartType.Stock:
                    switch (subType)
                    {
                        // HighLowClose and any unlisted stock subtype use the HighLow gallery.
                        case TorriRa.BusinessLayer.Report.ChartSubtype.OpenHighLowClose:
                            _ChartEngine.Gallery = Gallery.OpenHighLowClose;
                            break;
                        case TorriRa.BusinessLayer.Report.ChartSubtype.Candlestick:
                            _ChartEngine.Gallery = Gallery.Candlestick;
                            break;
                        case TorriRa.BusinessLayer.Report.ChartSubtype.HighLowClose:
                        default:
                            _ChartEngine.Gallery = Gallery.HighLow;
                            break;
                    }
                    break;
                default:
                    _ChartEngine.Gallery = Gallery.Bar;
                    _ChartEngine.AllSeries.Stacked = DravoTec.WinForms.Stacked.No;
                    break;
            }
        }

        #endregion
        #endregion

        #region Helper Methods
        /// <summary>
        /// Counts the digits after the last '.' of the default ToString text. For example, 12.345
        /// gives 3 and 20 gives 0.
        /// </summary>
        private int NumberOfDecimalPlaces(double number)
        {
            string[] parts = number.ToString().Split('.');
            if (parts.Length > 1)
            {
                return parts[parts.Length-1].Length;
            }
            return 0;
        }

        /// <summary>
        /// Hidden keeps the element's layout space, unlike Collapsed.
        /// </summary>
        private Visibility ConvertToVisibility(bool visible)
        {
            if (visible)
            {
                return Visibility.Visible;
            }
            return Visibility.Hidden;
        }

        /// <summary>
        /// Falls back to Arial when the family name cannot be used.
        /// </summary>
        private System.Windows.Media.FontFamily ConvertRdlFontFamily(string rdlFontFamily)
        {
            try
            {
                return new System.Windows.Media.FontFamily(rdlFontFamily);
            }
            catch
            {
                return new System.Windows.Media.FontFamily("Arial");
            }
        }

        /// <summary>
        /// Parses with the WPF color converter and returns the fallback on any failure, null input
        /// included.
        /// </summary>
        private System.Windows.Media.Color ConvertRdlFontColor(string rdlFontColor, System.Windows.Media.Color fallBackColor)
        {
            try
            {
                return (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(rdlFontColor);
            }
            catch
            {
                return fallBackColor;
            }
        }

        /// <summary>
        /// Builds a System.Drawing font from an RDL style: regular or italic, plus underline or
        /// strikeout, plus bold for any weight at or above Bold. The size is the FontSize text with
        /// its last two characters removed, so a value written as 10pt gives 10. A failure gives
        /// 12. An unknown family gives Arial.
        /// </summary>
        private System.Drawing.Font ConvertRdlFont32(TorriRa.RDL.Style rdlFont)
        {
            // Font Style
            System.Drawing.FontStyle drawingFontStyle;

            switch (rdlFont.FontStyle.Value)
            {
                case TorriRa.BusinessLayer.Report.FontStyle.Normal:
                    drawingFontStyle = System.Drawing.FontStyle.Regular;
                    break;
                case TorriRa.BusinessLayer.Report.FontStyle.Italic:
                    drawingFontStyle = System.Drawing.FontStyle.Italic;
                    break;
                default:
                    drawingFontStyle = System.Drawing.FontStyle.Regular;
                    break;
            }

            // Text Decoration
            switch (rdlFont.TextDecoration.Value)
            {
                case TorriRa.BusinessLayer.Report.TextDecoration.Underline:
                    drawingFontStyle = drawingFontStyle | System.Drawing.FontStyle.Underline;
                    break;
                case TorriRa.BusinessLayer.Report.TextDecoration.LineThrough:
                    drawingFontStyle = drawingFontStyle | System.Drawing.FontStyle.Strikeout;
                    break;
            }

            // Font Weight
            if ((int)rdlFont.FontWeight.Value >= (int)TorriRa.BusinessLayer.Report.FontWeight.Bold)
            {
                drawingFontStyle = drawingFontStyle | System.Drawing.FontStyle.Bold;
            }

            float drawingFontSize;
            try
            {
                drawingFontSize = Convert.ToSingle(rdlFont.FontSize.ToString().Remove(rdlFont.FontSize.ToString().Length - 2));
            }
            catch
            {
                drawingFontSize = 12;
            }

            System.Drawing.FontFamily drawingFontFamily;
            try
            {
                drawingFontFamily = new System.Drawing.FontFamily(rdlFont.FontFamily.Source);
            }
            catch
            {
                drawingFontFamily = new System.Drawing.FontFamily("Arial");
            }
            
            return new Font(drawingFontFamily, drawingFontSize, drawingFontStyle);
        }

        private Color ConvertRdlColor32(string src, Color fallback)
        {
            if (string.IsNullOrEmpty(src))
            {
                return fallback;
            }

            try
            {
                // Null, empty and unparsable strings all return the fallback; FromHtml accepts hex
                // forms and known color names.
                return ColorTranslator.FromHtml(src);
            }
            catch
            {
                return fallback;
            }
        }

        /// <summary>
        /// Only Dotted and Dashed differ. Every other border type, None included, becomes a solid
        /// line.
        /// </summary>
        private DashStyle ConvertBorderType32(TorriRa.BusinessLayer.Report.BorderType borderType)
        {
            DashStyle dashStyle;
            switch (borderType)
            {
                case TorriRa.BusinessLayer.Report.BorderType.Dotted:
                    dashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                    break;
                case TorriRa.BusinessLayer.Report.BorderType.Dashed:
                    dashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                    break;
                case TorriRa.BusinessLayer.Report.BorderType.Solid:
                case TorriRa.BusinessLayer.Report.BorderType.Double:
                case TorriRa.BusinessLayer.Report.BorderType.WindowInset:
                case TorriRa.BusinessLayer.Report.BorderType.Outset:
                case TorriRa.BusinessLayer.Report.BorderType.Ridge:
                case TorriRa.BusinessLayer.Report.BorderType.Inset:
                case TorriRa.BusinessLayer.Report.BorderType.Groove:
                case TorriRa.BusinessLayer.Report.BorderType.None:
                default:
                    dashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                    break;
            }

            return dashStyle;
        }

        /// <summary>
        /// Circle and Auto both map to the engine's Ellipse shape.
        /// </summary>
        private MarkerShape ConvertRdlMarkerShape(TorriRa.BusinessLayer.Report.MarkerType rdlMarker)
        {
            MarkerShape markerShape;
            switch (rdlMarker)
            {
                case TorriRa.BusinessLayer.Report.MarkerType.Circle:
                    markerShape = MarkerShape.Ellipse;
                    break;
                case TorriRa.BusinessLayer.Report.MarkerType.Diamond:
                    markerShape = MarkerShape.Diamond;
                    break;
                case TorriRa.BusinessLayer.Report.MarkerType.Cross:
                    markerShape = MarkerShape.Cross;
                    break;
                case TorriRa.BusinessLayer.Report.MarkerType.Square:
                    markerShape = MarkerShape.Square;
                    break;
                case TorriRa.BusinessLayer.Report.MarkerType.Auto:
                    markerShape = MarkerShape.Ellipse;
                    break;
                case TorriRa.BusinessLayer.Report.MarkerType.Triangle:
                    markerShape = MarkerShape.Triangle;
                    break;
                case TorriRa.BusinessLayer.Report.MarkerType.None:
                default:
                    markerShape = MarkerShape.None;
                    break;
            }
            return markerShape;
        }

        /// <summary>
        /// Returns null when no background color is set. The None gradient type gives a plain fill
        /// by passing the same color twice. A missing, transparent or unparsable gradient end color
        /// becomes white. Any exception yields a fully transparent brush after a warning.
        /// </summary>
        private DravoTec.WinForms.Internal.IPersistable ConvertToBackgroundBrush(TorriRa.RDL.Style rdlStyle)
        {
            if (rdlStyle == null)
            {
                throw new ArgumentNullException("RDLStyle is null.");
            }

            try
            {
                if (!string.IsNullOrEmpty(rdlStyle.BackgroundColor.Source))
                {
                    // An unparsable start color becomes white.
                    Color backgroundColor = ConvertRdlColor32(rdlStyle.BackgroundColor.Source, Color.White);

                    if (rdlStyle.BackgroundGradientType.Value != TorriRa.BusinessLayer.Report.BackgroundGradientType.None)
                    {
                        Color backgroundColorEnd = Color.Empty;

                        if (!string.IsNullOrEmpty(rdlStyle.BackgroundGradientEndColor.Source))
                        {
                            backgroundColorEnd = ConvertRdlColor32(rdlStyle.BackgroundGradientEndColor.Source, Color.White);
                        }

                        if (backgroundColorEnd == Color.Empty || backgroundColorEnd == Color.Transparent)
                        {
                            backgroundColorEnd = Color.White;
                        }

                        return ConvertToGradientBrush(backgroundColor,
                            backgroundColorEnd,
                            rdlStyle.BackgroundGradientType.Value);
                    }
                    else
                    {
                        return ConvertToGradientBrush(backgroundColor,
                            backgroundColor, 
                            TorriRa.BusinessLayer.Report.BackgroundGradientType.None);
                    }
                }
                else
                {
                    return null;
                }
            }
            catch
            {
                if (Logger.IsWarnEnabled)
                {
                    Logger.Warn("Error while converting rdl chart backgroud to chart engine background.");
                }
                return ConvertToGradientBrush(Color.Transparent, Color.Transparent, 
                    TorriRa.BusinessLayer.Report.BackgroundGradientType.None);
            }
        }

        /// <summary>
        /// Converts an RDL style to the chart engine series background.
        /// Line-like charts take the border settings, all other charts take
        /// the background and border settings.
        /// </summary>
        /// <param name="chartType">
        /// The chart main type.
        /// </param>
        /// <param name="chartSubtype">
        /// The chart subtype.
        /// </param>
        /// <param name="rdlStyle">
        /// The RDL style formatting sturcture.
        /// </param>
        /// <returns>
        /// Returning SeriesBackgroundBrush which supports gradient filling too.
        /// </returns>
        private SeriesBackgroundBrush ConvertToSeriesBackgroundBrush(TorriRa.BusinessLayer.Report.ChartType chartType,
            TorriRa.BusinessLayer.Report.ChartSubtype chartSubtype, TorriRa.RDL.Style rdlStyle) 
        {
            // Line-like charts, meaning Line and Scatter with Line or SmoothLine, take a
            // border-only brush; an unset border color leaves it without an initial color. Other
            // types take the background color, an optional gradient whose missing or transparent
            // end becomes white, and the border only when its style is not None. Any exception
            // yields a white brush, which counts as colored and so gets no palette color.
            if (rdlStyle == null)
            {
                throw new ArgumentNullException("RDLStyle is null.");
            }
            try
            {
                SeriesBackgroundBrush series;
                if (chartType == TorriRa.BusinessLayer.Report.ChartType.Line ||
                    (chartType == TorriRa.BusinessLayer.Report.ChartType.Scatter &&
                     chartSubtype == TorriRa.BusinessLayer.Report.ChartSubtype.Line) ||
                    (chartType == TorriRa.BusinessLayer.Report.ChartType.Scatter &&
                     chartSubtype == TorriRa.BusinessLayer.Report.ChartSubtype.SmoothLine))
                {
                    Color borderColor = Color.Empty;
                    if (!string.IsNullOrEmpty(rdlStyle.BorderColor.Default.Source))
                    {
                        borderColor = ConvertRdlColor32(rdlStyle.BorderColor.Default.Source, Color.Black);
                    }
                    // Convert.ToInt16 rounds the pixel width to the nearest integer, halves to
                    // even, and throws on values outside the Int16 range, which the catch turns
                    // into the white brush.
                    return new SeriesBackgroundBrush(borderColor,
                        ConvertBorderType32(rdlStyle.BorderStyle.Default.Value),
                        Convert.ToInt16(rdlStyle.BorderWidth.Default.Value.Pixels));
                }
                else
                {
                    Color backgroundColor = Color.Empty;

                    if (!string.IsNullOrEmpty(rdlStyle.BackgroundColor.Source))
                    {
                        backgroundColor = ConvertRdlColor32(rdlStyle.BackgroundColor.Source, Color.White);
                    }

                    series = new SeriesBackgroundBrush(backgroundColor);
                    if (rdlStyle.BackgroundGradientType.Value != TorriRa.BusinessLayer.Report.BackgroundGradientType.None)
                    {
                        Color backgroundColorEnd = Color.Empty;

                        if (!string.IsNullOrEmpty(rdlStyle.BackgroundGradientEndColor.Source))
                        {
                            backgroundColorEnd = ConvertRdlColor32(rdlStyle.BackgroundGradientEndColor.Source, Color.White);
                        }

                        if (backgroundColorEnd == Color.Empty || backgroundColorEnd == Color.Transparent)
                        {
                            backgroundColorEnd = Color.White;
                        }

                        series.BackgroundEndColor = backgroundColorEnd;
                        series.Gradient = true;
                    }

                    if (rdlStyle.BorderStyle.Default.Value != TorriRa.BusinessLayer.Report.BorderType.None)
                    {
                        // The border color is read as a drawing color directly, not through
                        // ConvertRdlColor32, so it gets no fallback.
                        series.BorderColor = rdlStyle.BorderColor.Default.Value.DrawingColor;
                        series.BorderStyle = ConvertBorderType32(rdlStyle.BorderStyle.Default.Value);
                        series.BorderWidth = Convert.ToInt16(rdlStyle.BorderWidth.Default.Value.Pixels);
                    }

                    return series;
                }

            }
            catch
            {
                if (Logger.IsWarnEnabled)
                {
                    Logger.Warn("Error while converting rdl chart backgroud to chart engine background.");
                }
                return new SeriesBackgroundBrush(Color.White);
            }
        }

        /// <summary>
        /// Each RDL gradient type picks an engine gradient type and colors. The two center types
        /// use three colors, start, end, start, so the end color sits in the middle. All set
        /// Factor[0] to 0.5. None draws a horizontal gradient between the two given colors, which
        /// is a flat fill when both are equal.
        /// </summary>
        private GradientBackground ConvertToGradientBrush(Color startColor, Color endColor, 
			TorriRa.BusinessLayer.Report.BackgroundGradientType rdlGradientType)
        {
            GradientBackground gradientBackground = new GradientBackground();

            switch (rdlGradientType)
            {
                case TorriRa.BusinessLayer.Report.BackgroundGradientType.DiagonalLeft:
                    gradientBackground.Type = GradientType.Circular;
                    gradientBackground.ColorFrom = startColor;
                    gradientBackground.ColorTo = endColor;
                    gradientBackground.Factor[0] = 0.5f;
                    break;
                case TorriRa.BusinessLayer.Report.BackgroundGradientType.DiagonalRight:
                    gradientBackground.Type = GradientType.Diagonal;
                    gradientBackground.ColorFrom = startColor;
                    gradientBackground.ColorTo = endColor;
                    gradientBackground.Factor[0] = 0.5f;
                    break;
                case TorriRa.BusinessLayer.Report.BackgroundGradientType.HorizontalCenter:
                    gradientBackground.Type = GradientType.Vertical;
                    gradientBackground.Colors[0] = startColor;
                    gradientBackground.Colors[1] = endColor;
                    gradientBackground.Colors[2] = startColor;
                    gradientBackground.Factor[0] = 0.5f;
                    break;
                case TorriRa.BusinessLayer.Report.BackgroundGradientType.LeftRight:
                    gradientBackground.Type = GradientType.Horizontal;
                    gradientBackground.Colors[0] = startColor;
                    gradientBackground.Colors[1] = endColor;
                    gradientBackground.Factor[0] = 0.5f;
                    break;
                case TorriRa.BusinessLayer.Report.BackgroundGradientType.TopBottom:
                    gradientBackground.Type = GradientType.Vertical;
                    gradientBackground.Colors[0] = startColor;
                    gradientBackground.Colors[1] = endColor;
                    gradientBackground.Factor[0] = 0.5f;
                    break;
                case TorriRa.BusinessLayer.Report.BackgroundGradientType.VerticalCenter:
                    gradientBackground.Type = GradientType.Horizontal;
                    gradientBackground.Colors[0] = startColor;
                    gradientBackground.Colors[1] = endColor;
                    gradientBackground.Colors[2] = startColor;
                    gradientBackground.Factor[0] = 0.5f;
                    break;
                case TorriRa.BusinessLayer.Report.BackgroundGradientType.None:
                default:
                    gradientBackground.Type = GradientType.Horizontal;
                    gradientBackground.ColorFrom = startColor;
                    gradientBackground.ColorTo = endColor;
                    gradientBackground.Factor[0] = 0.5f;
                    break;
            }

            return gradientBackground;
        }

        /// <summary>
        /// Builds the label and marker settings for one data point. Each label position picks
        /// horizontal and vertical alignments relative to the point, for example Left gives Far and
        /// Center and Top gives Center and Far. Center also adds a fixed offset, and Auto resets
        /// the rotation to 0. A marker size is taken only when a marker type is set.
        /// </summary>
        private DataLabelMarkerStyle ConvertToDataLabelMarkerStyle(TorriRa.RDL.DataPoint dataPoint) 
        {
            DataLabelMarkerStyle dataLabelMarkerStyle = 
                new DataLabelMarkerStyle(dataPoint.DataLabel.Visible, ConvertRdlMarkerShape(dataPoint.Marker.Type));
            if (dataPoint.DataLabel.Visible)
            {
                // Rotation is set before the position switch so that the Auto case can override it
                // with 0.
                dataLabelMarkerStyle.DataLabelRotation = ConvertRdlDataLabelRotation(dataPoint.DataLabel.Rotation);
                switch (dataPoint.DataLabel.Position)
                {
                    case TorriRa.BusinessLayer.Report.DataLabelPosition.Bottom:
                        dataLabelMarkerStyle.DataLabelHAlignment = StringAlignment.Center;
                        dataLabelMarkerStyle.DataLabelVAlignment = StringAlignment.Near;
                        break;
                    case TorriRa.BusinessLayer.Report.DataLabelPosition.BottomLeft:
                        dataLabelMarkerStyle.DataLabelHAlignment = StringAlignment.Far;
                        dataLabelMarkerStyle.DataLabelVAlignment = StringAlignment.Near;
                        break;
                    case TorriRa.BusinessLayer.Report.DataLabelPosition.BottomRight:
                        dataLabelMarkerStyle.DataLabelHAlignment = StringAlignment.Near;
                        dataLabelMarkerStyle.DataLabelVAlignment = StringAlignment.Near;
                        break;
                    case TorriRa.BusinessLayer.Report.DataLabelPosition.Left:
                        dataLabelMarkerStyle.DataLabelHAlignment = StringAlignment.Far;
                        dataLabelMarkerStyle.DataLabelVAlignment = StringAlignment.Center;
                        break;
                    case TorriRa.BusinessLayer.Report.DataLabelPosition.Right:
                        dataLabelMarkerStyle.DataLabelHAlignment = StringAlignment.Near;
                        dataLabelMarkerStyle.DataLabelVAlignment = StringAlignment.Center;
                        break;
                    case TorriRa.BusinessLayer.Report.DataLabelPosition.Top:
                        dataLabelMarkerStyle.DataLabelHAlignment = StringAlignment.Center;
                        dataLabelMarkerStyle.DataLabelVAlignment = StringAlignment.Far;
                        break;
                    case TorriRa.BusinessLayer.Report.DataLabelPosition.TopLeft:
                        dataLabelMarkerStyle.DataLabelHAlignment = StringAlignment.Far;
                        dataLabelMarkerStyle.DataLabelVAlignment = StringAlignment.Far;
                        break;
                    case TorriRa.BusinessLayer.Report.DataLabelPosition.TopRight:
                        dataLabelMarkerStyle.DataLabelHAlignment = StringAlignment.Near;
                        dataLabelMarkerStyle.DataLabelVAlignment = StringAlignment.Far;
                        break;
                    case TorriRa.BusinessLayer.Report.DataLabelPosition.Center:
                        dataLabelMarkerStyle.DataLabelHAlignment = StringAlignment.Center;
                        dataLabelMarkerStyle.DataLabelVAlignment = StringAlignment.Far;
                        dataLabelMarkerStyle.DataLabelOffset = new Point(TorriRa.Sdk.Constants.ChartDefaults.DataLabelCenterXOffset,
                            TorriRa.Sdk.Constants.ChartDefaults.DataLabelCenterYOffset);
                        break;
                    case TorriRa.BusinessLayer.Report.DataLabelPosition.Auto:
                    default:
                        dataLabelMarkerStyle.DataLabelHAlignment = StringAlignment.Center;
                        dataLabelMarkerStyle.DataLabelVAlignment = StringAlignment.Far;
                        dataLabelMarkerStyle.DataLabelRotation = 0;
                        break;
                }
                // Label text falls back to black when the style color is missing or unparsable.
                dataLabelMarkerStyle.DataLabelColor = ConvertRdlColor32(dataPoint.DataLabel.Style.Color.Source, Color.Black);
                dataLabelMarkerStyle.DataLabelFont = ConvertRdlFont32(dataPoint.DataLabel.Style);
            }
            if (dataPoint.Marker.Type != TorriRa.BusinessLayer.Report.MarkerType.None)
            {
                // Convert.ToInt16 rounds halves to even and throws OverflowException past 32767.
                dataLabelMarkerStyle.MarkerSize = Convert.ToInt16(dataPoint.Marker.Size.Points);
            }
            return dataLabelMarkerStyle;
        }

        /// <summary>
        /// Negates the angle, so an RDL rotation of 45 becomes -45 for the engine. Results outside
        /// the Int16 range throw.
        /// </summary>
        private Int16 ConvertRdlDataLabelRotation(Int32 rotation)
        {
            return Convert.ToInt16(rotation * -1);
        }

        /// <summary>
        /// Picks one of eight fixed opaque colors by colorNumber modulo 8, so color 9 repeats color
        /// 1. The default case is reached only for negative numbers, since C# keeps the sign in the
        /// remainder.
        /// </summary>
        private Color GetNextSeriesColorByPalette(TorriRa.BusinessLayer.Report.Palette palette, int colorNumber)
        {
            Color output;
            switch (colorNumber % 8)
            {
                case 0:
                    output = Color.FromArgb(255, 0, 128, 0);
                    break;
                case 1:
                    output = Color.FromArgb(255, 0, 0, 255);
                    break;
                case 2:
                    output = Color.FromArgb(255, 128, 0, 128);
                    break;
                case 3:
                    output = Color.FromArgb(255, 0, 255, 0);
                    break;
                case 4:
                    output = Color.FromArgb(255, 255, 0, 255);
                    break;
                case 5:
                    output = Color.FromArgb(255, 0, 128, 128);
                    break;
                case 6:
                    output = Color.FromArgb(255, 255, 255, 0);
                    break;
                case 7:
                    output = Color.FromArgb(255, 128, 128, 128);
                    break;
                default:
                    output = Color.FromArgb(255, 0, 128, 0);
                    break;
            }
            return output;
        }

        /// <summary>
        /// Updating the series color to be suited with RDL chart type. 
        /// Considering the number of series per group and number of dynamic series, 
        /// the drawing background colors are applied to the chart engine series
        /// by the more detailed overload (UpdateSeriesColorFromRdlSeriesStyle).
        /// For pie and doughnut charts the colors are applied to the points directly.
        /// Nothing is done while the control is in update.
        /// </summary>
        /// <param name="chartEngine"></param>
        /// <param name="rdlChart"></param>
        /// <param name="numDataPoint"></param>
        /// <param name="numDynamicSeries"></param>
        private void UpdateSeriesColorFromRdlSeriesStyle(DravoTec.WinForms.Chart chartEngine, TorriRa.RDL.Chart rdlChart, int numDataPoint, int numDynamicSeries)
        {
            // Stock and bubble galleries draw each logical series as several engine series: four
            // for Candlestick and OpenHighLowClose, three for HighLow, two for Bubble, one
            // otherwise. Pie and doughnut charts are colored per point instead. Nothing happens
            // while IsInUpdate is true.
            int numSeriesPerGroup = 1;
            switch (chartEngine.Gallery)
            {
                case Gallery.Candlestick:
                    numSeriesPerGroup = 4;
                    break;
                case Gallery.HighLow:
                    numSeriesPerGroup = 3;
                    break;
                case Gallery.OpenHighLowClose:
                    numSeriesPerGroup = 4;
                    break;
                case Gallery.Bubble:
                    numSeriesPerGroup = 2;
                    break;
            }


            if (!IsInUpdate)
            {
                if (chartEngine.Gallery == Gallery.Pie || chartEngine.Gallery == Gallery.Doughnut)
                {
                    UpdateSeriesStyleFromRdlSeriesStyle(chartEngine, rdlChart);
                }
                else
                {
                    UpdateSeriesColorFromRdlSeriesStyle(chartEngine, rdlChart, numDataPoint, numDynamicSeries,
                        numSeriesPerGroup);
                }
            }
        }

        /// <summary>
        /// Updates the chart engine series colors.
        /// For galleries that render several series per logical series,
        /// numSeriesPerGroup is taken into consideration.
        /// The background and gradient color of the serie will be rearranged in a round-robin fashion,
        /// and a serie without an initial color gets the next palette color.
        /// In addition, user's specified border color of the serie is applied too.
        /// </summary>
        /// <param name="chartEngine"></param>
        /// <param name="rdlChart"></param>
        /// <param name="numDataPoint"></param>
        /// <param name="numDynamicSeries"></param>
        /// <param name="numSeriesPerGroup"></param>
        private void UpdateSeriesColorFromRdlSeriesStyle(DravoTec.WinForms.Chart chartEngine, 
            TorriRa.RDL.Chart rdlChart,
            int numDataPoint, int numDynamicSeries, int numSeriesPerGroup)
        {
            // Builds one brush per RDL data point, then deals them out in order, each brush to
            // numSeriesPerGroup consecutive engine series, starting over at the first brush until
            // every engine series is covered. For example, two brushes and a HighLow gallery with
            // six engine series give series 0 to 2 the first brush and 3 to 5 the second.
            int numDynamicSeriesValue = numDynamicSeries > 0 ? TorriRa.Sdk.Constants.ChartDefaults.NumSeriesPerDynamicGrouping : 1;

            int maxNumOfSeriesToBeCreated =
                Convert.ToInt32(numDataPoint * numDynamicSeriesValue);

            List<SeriesBackgroundBrush> originalSeries = new List<SeriesBackgroundBrush>();

            // Ordering the series, including the dynamics series will be uncounted until this point.
            foreach (ChartSeries chartSeries in rdlChart.ChartData)
            {
                foreach (DataPoint dataPoint in chartSeries.DataPoints)
                {
                    originalSeries.Add(ConvertToSeriesBackgroundBrush(rdlChart.Type,
                        rdlChart.Subtype, dataPoint.Style));
                }
            }

            // Coloring based on the number of datapoint and the number of dynamic series
            // NOTE: If there are bugs of setting the colors of series, 
            // please take a look at numSeriesPerGroup calculation.
            if (Logger.IsWarnEnabled)
            {
                // The expected count is the logical series count times the group size. A mismatch
                // is only logged, and the loop below still runs until the engine's own count is
                // reached.
                if (chartEngine.Data.Series != Convert.ToInt32(maxNumOfSeriesToBeCreated * numSeriesPerGroup))
                {
                    Logger.Warn("Chart drawing: Number of series in chart is not consistent.");
                }
            }

            int overallSeries = 0;
            int colorCounter = 0;
            int subSeries;
            // An empty brush list skips coloring entirely, so the loop cannot spin without
            // progress.
            while (overallSeries < chartEngine.Data.Series && originalSeries.Count > 0)
            {
                foreach (SeriesBackgroundBrush series in originalSeries)
                {
                    // A brush without its own color gets the next palette color on every pass, so
                    // two uncolored brushes over four single engine series use palette colors 0,
                    // 1, 2 and 3. Line-like charts take it as the border color, because ApplyColor
                    // draws lines in that color.
                    if (!series.IsInitialColorSet) 
                    {
                        if (rdlChart.Type != TorriRa.BusinessLayer.Report.ChartType.Line &&
                            ((rdlChart.Type != TorriRa.BusinessLayer.Report.ChartType.Scatter) ||
                             ((rdlChart.Type == TorriRa.BusinessLayer.Report.ChartType.Scatter) &&
                              rdlChart.Subtype != TorriRa.BusinessLayer.Report.ChartSubtype.Line &&
                              rdlChart.Subtype != TorriRa.BusinessLayer.Report.ChartSubtype.SmoothLine)))
                        {
                            series.BackgroundColor = GetNextSeriesColorByPalette(rdlChart.Palette, colorCounter);
                        }
                        else
                        {
                            series.BorderColor = GetNextSeriesColorByPalette(rdlChart.Palette, colorCounter);
                        }
                        colorCounter++;
                    }
                    for (subSeries = 0; subSeries < numSeriesPerGroup; subSeries++)
                    {
                        series.ApplyColor(chartEngine.Series[overallSeries]);
                        if (Logger.IsDebugEnabled)
                        {
                            Logger.Debug("Chart coloring: series - " + overallSeries +
                                " color - " + chartEngine.Series[overallSeries].Color.ToString());
                        }
                        overallSeries++;
                    }
                }
            }
        }

        /// <summary>
        /// Pie and doughnut only. Brushes and label styles are built per RDL data point and applied
        /// to engine points in order, wrapping around, so three brushes over five points give 0, 1,
        /// 2, 0, 1. Uncolored brushes take palette colors in the same order. Each engine series
        /// repeats the walk over all points, continuing from where the index stopped.
        /// </summary>
        private void UpdateSeriesStyleFromRdlSeriesStyle(DravoTec.WinForms.Chart chartEngine, TorriRa.RDL.Chart rdlChart) 
        {

            if (rdlChart.Type == TorriRa.BusinessLayer.Report.ChartType.Pie ||
                rdlChart.Type == TorriRa.BusinessLayer.Report.ChartType.Doughnut)
            {
                List<SeriesBackgroundBrush> seriesBackgroundBrushes =
                    new List<SeriesBackgroundBrush>();
                List<DataLabelMarkerStyle> dataLabelMarkerStyles = 
                    new List<DataLabelMarkerStyle>();
                foreach (ChartSeries chartSeries in rdlChart.ChartData)
                {
                    foreach (DataPoint dataPoint in chartSeries.DataPoints)
                    {
                        seriesBackgroundBrushes.Add(ConvertToSeriesBackgroundBrush(
                            rdlChart.Type, rdlChart.Subtype, dataPoint.Style));
                        dataLabelMarkerStyles.Add(ConvertToDataLabelMarkerStyle(dataPoint));
                    }
                }

                int overallSeries = 0;
                int colorCounter = 0;

                int xSeriesIndex;
                int ySeriesIndex;
                for (xSeriesIndex = 0; xSeriesIndex < chartEngine.Data.Series && seriesBackgroundBrushes.Count > 0; xSeriesIndex++)
                {
                    for (ySeriesIndex = 0; ySeriesIndex < chartEngine.Data.Points; ySeriesIndex++)
                    {
                        if (!seriesBackgroundBrushes[overallSeries].IsInitialColorSet)
                        {
                            seriesBackgroundBrushes[overallSeries].BackgroundColor = GetNextSeriesColorByPalette(rdlChart.Palette, colorCounter);
                            colorCounter++;
                        }
                        seriesBackgroundBrushes[overallSeries].ApplyColor(chartEngine.Points[ySeriesIndex]);
                        dataLabelMarkerStyles[overallSeries].ApplyDataLabelMarkerFormat(chartEngine.Points[ySeriesIndex]);
                        if (Logger.IsDebugEnabled)
                        {
                            Logger.Debug("Chart coloring: series - " + xSeriesIndex +
                                " color - " + chartEngine.Points[ySeriesIndex].Color.ToString());
                        }
                        overallSeries++;
                        // Wrapping keeps overallSeries a valid index into both lists, which have
                        // the same length.
                        if (overallSeries >= seriesBackgroundBrushes.Count)
                        {
                            overallSeries %= seriesBackgroundBrushes.Count;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the data label and marker formatting of the RDL data points
        /// to the chart engine series. The formatting is applied to the first
        /// rendering series of each group of numSeriesPerGroup series, in a round-robin fashion.
        /// </summary>
        /// <param name="chartEngine"></param>
        /// <param name="rdlChart"></param>
        /// <param name="numDataPoint"></param>
        /// <param name="numDynamicSeries"></param>
        /// <param name="numSeriesPerGroup"></param>
        private void UpdateSeriesDataLabelFromRdlDataLabelStyle(DravoTec.WinForms.Chart chartEngine, 
            TorriRa.RDL.Chart rdlChart, int numDataPoint, int numDynamicSeries, int numSeriesPerGroup)
        {
            // Deals one label and marker style per RDL data point onto the engine series, in the
            // same order as the coloring loop, but writes it only to the first engine series of
            // each group. For Candlestick, with four engine series per group, only series 0, 4, 8
            // and so on get labels and markers.
            List<DataLabelMarkerStyle> originalDataLabelMarkerStyles = new List<DataLabelMarkerStyle>();

            // Ordering the series, including the dynamics series will be uncounted until this point.
            foreach (ChartSeries chartSeries in rdlChart.ChartData)
            {
                foreach (DataPoint dataPoint in chartSeries.DataPoints)
                {
                    originalDataLabelMarkerStyles.Add(ConvertToDataLabelMarkerStyle(dataPoint));
                }
            }

            int overallSeries = 0;
            int subSeries;
            while (overallSeries < chartEngine.Data.Series && originalDataLabelMarkerStyles.Count > 0)
            {
                foreach (DataLabelMarkerStyle dataLabelMarkerStyle in originalDataLabelMarkerStyles)
                {
                    
                    for (subSeries = 0; subSeries < numSeriesPerGroup; subSeries++)
                    {
                        if (subSeries == 0)
                        {
                            dataLabelMarkerStyle.ApplyDataLabelMarkerFormat(chartEngine.Series[overallSeries]);
                        }
                        if (Logger.IsDebugEnabled)
                        {
                            Logger.Debug("Chart data label is changed for : series - " + overallSeries);
                        }
                        overallSeries++;
                    }
                }
            }   
        }

        /// <summary>
        /// Derives the value axis range for the sample data from the RDL Min and Max. With neither
        /// set the range is 0 to 100 and the result is true. Only Min gives Max = Min × 2, or Min /
        /// 2 when negative, so 10 gives 10 to 20 and -10 gives -10 to -5. Only Max gives Min = Max
        /// / 2. An empty or inverted range becomes 0 to 100. A percentage axis format divides
        /// everything by 100.
        /// </summary>
        private bool DetermineAxisMinMaxDifference(TorriRa.RDL.Chart rdlChart,  
            out Double resultMin, out Double resultMax, out Double resultDiff)
        {
            bool autoGenerated = false;
            double? rdlAxisMin = null;
            double? rdlAxisMax = null;

            try
            {
                // Both values are parsed in one try block, so a non-numeric Min stops before Max
                // is read and both count as unset, giving the generated 0 to 100 range.
                if (!string.IsNullOrEmpty(rdlChart.ValueAxis.Axis.Min.Source)) {
                    rdlAxisMin = double.Parse(rdlChart.ValueAxis.Axis.Min.Source);
                }
                if (!string.IsNullOrEmpty(rdlChart.ValueAxis.Axis.Max.Source)) {
                    rdlAxisMax = double.Parse(rdlChart.ValueAxis.Axis.Max.Source);
                }
            }
            catch
            {
            }

            if (rdlAxisMin == null && rdlAxisMax == null) {
                rdlAxisMin = 0;
                rdlAxisMax = 100;
                autoGenerated = true;
            } else if (rdlAxisMin != null && rdlAxisMax == null) {
                if (rdlAxisMin < 0) {
                    rdlAxisMax = rdlAxisMin / 2;
                } else {
                    rdlAxisMax = rdlAxisMin * 2;
                }
            } else if (rdlAxisMin == null && rdlAxisMax != null) {
                rdlAxisMin = rdlAxisMax / 2;
            }

            // If enlisted min and max are not enough for displaying y axis like a outlet line,
            // we should overload our lovely default min and max.
            if (rdlAxisMax != null && rdlAxisMin != null &&
                rdlAxisMax <= rdlAxisMin) {
                // For example, Max alone set to -10 first gives Min -5, which is above Max, so the
                // range falls back to 0 to 100.
                rdlAxisMin = 0;
                rdlAxisMax = 100;
            }

            double axisDiff;
            if (rdlAxisMax != null && rdlAxisMin != null &&
                rdlAxisMax <= rdlAxisMin) {
                axisDiff = 100;
            } else {
                axisDiff = (double)(rdlAxisMax - rdlAxisMin);
            }
            
            // Percentage format axis and data format should be converted from 100%
            FormatUtils.FormatType yAxisFormatType = FormatUtils.ConvertFormatToFormatType(rdlChart.ValueAxis.Axis.Style.Format.Source);
            // The axis and data are scaled down by 100 for percentage formats, so 0 to 100 becomes
            // 0 to 1 with a difference of 1.
            if (yAxisFormatType == FormatUtils.FormatType.Percentage)
            {
                rdlAxisMin /= 100;
                rdlAxisMax /= 100;
                axisDiff = (double) (rdlAxisMax - rdlAxisMin);   
            }
            resultMin = (double)rdlAxisMin;
            resultMax = (double)rdlAxisMax;
            resultDiff = (double)axisDiff;
            return autoGenerated;
        }

        /// <summary>
        /// Fills the engine's Y values from the PredefinedValues table scaled to the range from
        /// DetermineAxisMinMaxDifference: each value is entry × diff + min. With min 20 and diff
        /// 40, an entry of 0.25 gives 30. The Y axis is then set to that range, or, for a stacked
        /// chart with a generated range, from min up to the largest column total.
        /// </summary>
        private void PopulateChartEngineWithData(Chart chartEngine, TorriRa.RDL.Chart rdlChart)
        {
            double axisMin, axisMax, axisDiff;
            // Deriving the min, max, diff between min, min range.
            bool autoGenerated = DetermineAxisMinMaxDifference(rdlChart, out axisMin, out axisMax, out axisDiff);
            
            // However we need to chop up to number of decimal place as many as axis format says.

            int rowUseIndex = 0;
            int colUseIndex = 0;
            // One running total per point, summed over all engine series, used for the stacked
            // maximum.
            double[] totals = new double[chartEngine.Data.Points];
            int i,j;
            for (i = 0; i < chartEngine.Data.Series; i++) 
            {
                // Row and column indexes wrap when the engine has more series or points than the
                // table has rows or columns, so the table pattern repeats.
                rowUseIndex = i >= TorriRa.Sdk.Constants.ChartDefaults.PredefinedValues.GetLength(0)
                                  ? i % TorriRa.Sdk.Constants.ChartDefaults.PredefinedValues.GetLength(0)
                                  : i;
                for (j = 0; j < chartEngine.Data.Points; j++)
                {
                    colUseIndex = j >= TorriRa.Sdk.Constants.ChartDefaults.PredefinedValues.GetLength(1)
                                      ? j%TorriRa.Sdk.Constants.ChartDefaults.PredefinedValues.GetLength(1)
                                      : j;
                    chartEngine.Data.Y[i, j] =
                        TorriRa.Sdk.Constants.ChartDefaults.PredefinedValues[rowUseIndex, colUseIndex] * axisDiff + axisMin;
                    totals[j] += chartEngine.Data.Y[i, j];
                }
            }

            // Updating the capped y axis.
            if (rdlChart.Subtype == TorriRa.BusinessLayer.Report.ChartSubtype.Stacked &&
                autoGenerated) 
            {
                chartEngine.AxisY.Min = axisMin;
                double tempMaxValue = 0;
                for (i = 0; i < totals.Length; i++) 
                {
                    if (tempMaxValue < totals[i])
                    {
                        tempMaxValue = totals[i];
                    }
                }
                // Stacked values sum per point, so the largest total is the top of the tallest
                // stack.
                chartEngine.AxisY.Max = tempMaxValue;
            }
            else
            {
                chartEngine.AxisY.Min = axisMin;
                chartEngine.AxisY.Max = axisMax;
            }
            
            // In percentage data format width decimal place = 0 , its axis is always 20%,40%, 60%, 80%, 100%.
            FormatUtils.FormatType yAxisFormatType = FormatUtils.ConvertFormatToFormatType(rdlChart.ValueAxis.Axis.Style.Format.Source);
            if (yAxisFormatType != FormatUtils.FormatType.Percentage &&
                yAxisFormatType != FormatUtils.FormatType.Currency &&
                yAxisFormatType != FormatUtils.FormatType.Number)
            {
                // For formats other than percentage, currency and number, labels get one more
                // decimal place than the longer of min and max, so 0 to 100 gives 1 decimal and
                // 0.5 to 1 gives 2.
                int decPlaces = Math.Max(NumberOfDecimalPlaces(axisMin), NumberOfDecimalPlaces(axisMax)) + 1;
                chartEngine.AxisY.LabelsFormat.Decimals = decPlaces;   
            }

            try
            {
                chartEngine.AxisY.Step = Convert.ToDouble(rdlChart.ValueAxis.Axis.MajorInterval.Source);
            }
            catch
            {
                // Without a numeric MajorInterval the step is a fifth of the range, so 0 to 100
                // steps by 20.
                chartEngine.AxisY.Step = (chartEngine.AxisY.Max - chartEngine.AxisY.Min) / 5;
            }

            try
            {
                chartEngine.AxisY.MinorStep =
                    Convert.ToDouble(rdlChart.ValueAxis.Axis.MinorInterval.Source);
            }
            catch
            {
                // The minor step falls back to a twenty-fifth of the range, so 0 to 100 gives 4.
                chartEngine.AxisY.MinorStep = (chartEngine.AxisY.Max - chartEngine.AxisY.Min) / 25;
            }
        }

        /// <summary>
        /// Pie and doughnut charts draw one engine series whose points stand for the logical
        /// series, taking the table values unscaled. Point labels are set only when there are at
        /// least as many static labels as points. Colors and label styles are then applied per
        /// point.
        /// </summary>
        private void DrawSeriesPie(DravoTec.WinForms.Chart chartEngine, TorriRa.RDL.Chart rdlChart,
                   int seriesToBeCreated, StringCollection staticLabels)
        {
                chartEngine.Series.Clear();
                chartEngine.Data.Series = 1;
                chartEngine.Data.Points = seriesToBeCreated;

                int rowUseIndex = 0;
                int colUseIndex = 0;

                int i, j;
                for (i = 0; i < chartEngine.Data.Series; i++) 
                {
                    rowUseIndex = i >= TorriRa.Sdk.Constants.ChartDefaults.PredefinedValues.GetLength(0)
                                      ? i % TorriRa.Sdk.Constants.ChartDefaults.PredefinedValues.GetLength(0)
                                      : i;
                    for (j = 0; j < chartEngine.Data.Points; j++)
                    {
                        colUseIndex = j >= TorriRa.Sdk.Constants.ChartDefaults.PredefinedValues.GetLength(1)
                                          ? j%TorriRa.Sdk.Constants.ChartDefaults.PredefinedValues.GetLength(1)
                                          : j;
                        chartEngine.Data.Y[i, j] = TorriRa.Sdk.Constants.ChartDefaults.PredefinedValues[
                            rowUseIndex,
                            colUseIndex];
                        if (staticLabels.Count >= seriesToBeCreated)
                        {
                            chartEngine.Data.Labels[j] = staticLabels[j];
                        }
                    }
                }
                UpdateSeriesStyleFromRdlSeriesStyle(chartEngine, rdlChart);
        }

        /// <summary>
        /// Clears the engine, sizes it to seriesToBeCreated × numSeriesPerGroup series with
        /// NumPointsPerSeries points, and fills the values. It then names, colors and labels the
        /// series and draws the X axis labels. The X axis steps default to 1 and 0.5 when the RDL
        /// intervals are empty.
        /// </summary>
        private void DrawSeriesDefault(DravoTec.WinForms.Chart chartEngine, TorriRa.RDL.Chart rdlChart,
                            int seriesToBeCreated, int numDataPoint, int numDynamicSeries, int numDynamicCategory, 
                            StringCollection staticLabels, int numSeriesPerGroup)
        {
            chartEngine.Series.Clear();
            chartEngine.Points.Clear();

            // For example, two logical series in a Candlestick gallery give eight engine series.
            chartEngine.Data.Series = seriesToBeCreated * numSeriesPerGroup;
            chartEngine.Data.Points = TorriRa.Sdk.Constants.ChartDefaults.NumPointsPerSeries;

            PopulateChartEngineWithData(chartEngine, rdlChart);
            
            if (string.IsNullOrEmpty(RdlChart.CategoryAxis.Axis.MajorInterval.Source))
            {
                chartEngine.AxisX.Step = 1;
            }

            if (string.IsNullOrEmpty(RdlChart.CategoryAxis.Axis.MinorInterval.Source))
            {
                chartEngine.AxisX.MinorStep = 0.5;
            }

            int labelCounter;
            // Each static label names the first engine series of its group, so with three series
            // per group the labels go to series 0, 3 and 6.
            for (labelCounter = 0; labelCounter < staticLabels.Count; labelCounter++)
            {
                chartEngine.Series[labelCounter * numSeriesPerGroup].Text = staticLabels[labelCounter];
            }
            
            // Following code will automatically generate the data labels
            // when it's not explicitly specified.
            chartEngine.Data.Labels.Clear();

            // Changing the legend visibility as Y data points are little
            LegendItemAttributes legendItemAttributesFalse = new LegendItemAttributes();
            // For grouped galleries only the first engine series of each group keeps a legend
            // entry, so each logical series appears once. Otherwise every engine series is shown
            // in the legend.
            if (numSeriesPerGroup > 1)
            {
                legendItemAttributesFalse.Visible = false;

                LegendItemAttributes legendItemAttributesTrue = new LegendItemAttributes();
                legendItemAttributesTrue.Visible = true;

                int seriesPointAttributesIndex = 0;
                for (int seriesNumber = 0; seriesNumber < chartEngine.Data.Series; seriesNumber++)
                {
                    if (seriesNumber !=
                        Convert.ToInt32(seriesPointAttributesIndex*numSeriesPerGroup))
                    {
                        chartEngine.LegendBox.ItemAttributes[chartEngine.Series, seriesNumber] = legendItemAttributesFalse;
                    }
                    else
                    {
                        chartEngine.LegendBox.ItemAttributes[chartEngine.Series, seriesNumber]
                            = legendItemAttributesTrue;
                        seriesPointAttributesIndex++;
                    }
                }
            }
            else
            {
                legendItemAttributesFalse.Visible = true;
                for (int seriesNumber = 0; seriesNumber < chartEngine.Data.Series; seriesNumber++)
                {
                    chartEngine.LegendBox.ItemAttributes[chartEngine.Series, seriesNumber] = legendItemAttributesFalse;
                }
            }
            // Coloring runs before the label and marker pass, and both before the X axis labels,
            // all on the series just rebuilt above.
            UpdateSeriesColorFromRdlSeriesStyle(chartEngine, rdlChart, numDataPoint, numDynamicSeries, numSeriesPerGroup);
            UpdateSeriesDataLabelFromRdlDataLabelStyle(chartEngine, rdlChart, numDataPoint, numDynamicSeries, numSeriesPerGroup);
            DrawAxisLabelsDefault(chartEngine, rdlChart, numDynamicCategory);
        }

        /// <summary>
        /// With more than one dynamic category grouping, a secondary X axis is added once, with
        /// resource labels at the middle and end point positions, and the primary axis labels run
        /// in letters. With one grouping or none, every X axis except the primary is removed.
        /// </summary>
        private void DrawAxisLabelsDefault(DravoTec.WinForms.Chart chartEngine, TorriRa.RDL.Chart rdlChart, int numDynamicCategory)
        {
            // When there are more than one dynamic category then create an 
            // another secondary axis to show the category labels
            if (numDynamicCategory > 1 && chartEngine.AxesX.Count <= 1)
            {
                AxisX axisXDynamicCategory = new AxisX();
                axisXDynamicCategory.Min = 0;
                axisXDynamicCategory.Max = chartEngine.Data.Points;
                axisXDynamicCategory.Step = chartEngine.Data.Points/2;
                axisXDynamicCategory.Grids.Major.Visible = false;
                axisXDynamicCategory.Labels[Convert.ToInt32(axisXDynamicCategory.Step)] =
                    CommonResources.GetString("Designer.Chart.CategoryGroup1Label");
                axisXDynamicCategory.Labels[chartEngine.Data.Points] = 
                    CommonResources.GetString("Designer.Chart.CategoryGroup2Label");
                // The secondary axis takes the primary axis position and the category axis color
                // and font, so it lines up with the primary axis.
                axisXDynamicCategory.Position = chartEngine.AxisX.Position;
                axisXDynamicCategory.Style = axisXDynamicCategory.Style | AxisStyles.DataLabelLines;
                chartEngine.AxesX.Add(axisXDynamicCategory);

                axisXDynamicCategory.TextColor = ConvertRdlColor32(rdlChart.CategoryAxis.Axis.Style.Color.Source, Color.Black);
                axisXDynamicCategory.Font = ConvertRdlFont32(rdlChart.CategoryAxis.Axis.Style);
            }
            else if ((numDynamicCategory <= 1) && (chartEngine.AxesX.Count > 1))
            {
                // The index moves only past the primary axis, so RemoveAt(i) keeps removing until
                // only the primary remains.
                int i = 0;
                while (chartEngine.AxesX.Count > 1)
                {
                    if (chartEngine.AxesX[i] == chartEngine.AxisX)
                    {
                        i++;
                    }
                    else
                    {
                        chartEngine.AxesX.RemoveAt(i);
                    }
                }
            }

            // Work around when there are no static nor dynamic series but
            // the dynamic categories more than one, we still need to
            // label the axis as A, A, B, B, if A and B are separate dynamic categories
            // and there are 4 separate data entries.
            if (numDynamicCategory >= 2)
            {
                // Labels cycle through Points / 2 letters starting at character 65, 'A'. With 4
                // points the labels are A, B, A, B, and with 10 points they run A to E twice.
                int charBegin = 65;
                int dynamicCategoryLabeling = 0;
                int i;
                for (i = 0; i < chartEngine.Data.Points; i++)
                {
                    chartEngine.AxisX.Labels[i] = Convert.ToChar(charBegin + dynamicCategoryLabeling).ToString();
                    if (Convert.ToInt32(chartEngine.Data.Points / 2) == (dynamicCategoryLabeling + 1))
                    {
                        dynamicCategoryLabeling = 0;
                    }
                    else
                    {
                        dynamicCategoryLabeling++;
                    }
                }
            }
        }

        /// <summary>
        /// Chooses how many engine series each logical series needs for the current gallery, and
        /// sends pie and doughnut to the single-series drawing.
        /// </summary>
        private void DrawChartSeriesByChartType(Chart chartEngine, TorriRa.RDL.Chart rdlChart,
            int seriesToBeCreated, int numDataPoint, int numDynamicSeries, int numDynamicCategory,
            StringCollection staticLabels)
        {
            switch (chartEngine.Gallery)
            {
                case Gallery.OpenHighLowClose:
                    DrawSeriesDefault(chartEngine, rdlChart,
                        seriesToBeCreated, numDataPoint, numDynamicSeries, numDynamicCategory,
                        staticLabels, 4);
                    break;
                case Gallery.HighLow:
                    DrawSeriesDefault(chartEngine, rdlChart,
                        seriesToBeCreated, numDataPoint, numDynamicSeries, numDynamicCategory,
                        staticLabels, 3);
                    break;
                case Gallery.Candlestick:
                    DrawSeriesDefault(chartEngine, rdlChart,
                        seriesToBeCreated, numDataPoint, numDynamicSeries, numDynamicCategory,
                        staticLabels, 4);
                    break;
                case Gallery.Pie:
                case Gallery.Doughnut:
                    DrawSeriesPie(chartEngine, rdlChart,
                        seriesToBeCreated, staticLabels);
                    break;
                case Gallery.Bubble:
                    DrawSeriesDefault(chartEngine, rdlChart,
                        seriesToBeCreated, numDataPoint, numDynamicSeries, numDynamicCategory,
                        staticLabels, 2);
                    break;
                default:
                    DrawSeriesDefault(chartEngine, rdlChart,
                        seriesToBeCreated, numDataPoint, numDynamicSeries, numDynamicCategory,
                        staticLabels, 1);
                    break;
            }
        }

        /// <summary>
        /// Computes the number of logical series, which is the series count times
        /// NumSeriesPerDynamicGrouping when any dynamic series grouping exists, builds their legend
        /// labels and redraws. With dynamic series the labels are ordered by copy number first,
        /// then by series: copy 1 of every series, then copy 2. A count of zero or less becomes 2,
        /// so an empty chart still shows two series.
        /// </summary>
        private void UpdateChartSeriesLayout(int numDataPoint, int numDynamicSeries, int numDynamicCategory)
        {
            StringCollection staticLabels = new StringCollection();

            // Updating the static lables considering the numDynamicSeries
            int numDynamicSeriesValue = numDynamicSeries > 0 ? TorriRa.Sdk.Constants.ChartDefaults.NumSeriesPerDynamicGrouping : 1;
            int maxNumOfSeriesToBeCreated =
                Convert.ToInt32(numDataPoint * numDynamicSeriesValue);

            if (RdlChart.ChartData.Count > 0)
            {
                if (numDynamicSeries > 0)
                {
                    StringBuilder text = new StringBuilder();
                    for (int i = 1; i <= TorriRa.Sdk.Constants.ChartDefaults.NumSeriesPerDynamicGrouping; i++)
                    {
                        foreach (ChartSeries chartSeries in RdlChart.ChartData)
                        {
                            // The default series name is followed by the copy number and, when the
                            // series has a label, by a dash and that label.
                            text.Append(CommonResources.GetString("Designer.Chart.DefaultSeriesName"));
                            text.Append(" ");
                            text.Append(i);
                            if (!string.IsNullOrEmpty(chartSeries.Label))
                            {
                                text.Append(" - ");
                                text.Append(chartSeries.Label);
                            }
                            staticLabels.Add(text.ToString());
                            // The builder is emptied after each label so the next one starts
                            // fresh.
                            text.Remove(0, text.Length);
                        }
                    }
                }
                else
                {
                    foreach (ChartSeries chartSeries in RdlChart.ChartData)
                    {
                        // Without dynamic series each label is the series' own label, which may be
                        // null or empty.
                        staticLabels.Add(chartSeries.Label);
                    }
                }
            }
            else
            {
                // With no RDL series the labels are numbered default names.
                for (int i = 1; i <= maxNumOfSeriesToBeCreated; i++)
                {
                    staticLabels.Add(CommonResources.GetString("Designer.Chart.DefaultSeriesName") + " " + i);
                }
            }

            if (maxNumOfSeriesToBeCreated <= 0) 
            {
                maxNumOfSeriesToBeCreated = 2;  
            }

            DrawChartSeriesByChartType(_ChartEngine, RdlChart,
                maxNumOfSeriesToBeCreated,
                numDataPoint, numDynamicSeries, numDynamicCategory, staticLabels);

            // Refresh makes the engine repaint after its data and series were replaced.
            _ChartEngine.Refresh();

            return;
        }

        /// <summary>
        /// Commands run through the owning report control's command manager.
        /// </summary>
        public ICommandManager GetCommandManager()
        {
            return _ownerReportControl.GetCommandManager();
        }
      
        #endregion
}
}
