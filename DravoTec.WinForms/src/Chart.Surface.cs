namespace DravoTec.WinForms
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Globalization;
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// The chart's public properties over the parts that InitializeComponents builds.
	/// </summary>
	public partial class Chart
	{
		PlotScaleInfo scaleInfo;
		bool highlightLocked;
		IAdornment plotAreaBackground;

		/// <summary>
		/// The data values of the chart, one value per series and point.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public DataValues Data
		{
			get { return data; }
		}

		/// <summary>
		/// Type of chart used for all series that set no gallery of their own.
		/// </summary>
		public Gallery Gallery
		{
			get { return globalAttributes.Gallery; }
			set { globalAttributes.Gallery = value; }
		}

		/// <summary>
		/// Attributes shared by every series.
		/// </summary>
		public GlobalAttributes AllSeries
		{
			get { return globalAttributes; }
		}

		/// <summary>
		/// Per-series attributes.
		/// </summary>
		public SeriesAttributesCollection Series
		{
			get
			{
				if (series == null)
					series = new SeriesAttributesCollection(this);
				// Data.Series only flags a new count, so the collection follows it here too.
				series.SyncWithData(data);
				return series;
			}
		}

		/// <summary>
		/// Per-point attributes.
		/// </summary>
		public PointAttributesCollection Points
		{
			get
			{
				if (pointAttributes == null)
					pointAttributes = new PointAttributesCollection(this);
				return pointAttributes;
			}
		}

		public AxisX AxisX
		{
			get { return axesX[0]; }
		}

		public AxisY AxisY
		{
			get { return panes[0].Axes[0]; }
		}

		public AxisY AxisY2
		{
			get { return panes[0].Axes[1]; }
		}

		public AxisXCollection AxesX
		{
			get { return axesX; }
		}

		public PaneCollection Panes
		{
			get { return panes; }
		}

		public TitleCollection Titles
		{
			get { return titles; }
		}

		public LegendBox LegendBox
		{
			get { return legendBox; }
		}

		public DataGrid DataGrid
		{
			get
			{
				if (dataGrid == null)
				{
					dataGrid = new DataGrid(this);
					AddBar(dataGrid);
				}
				return dataGrid;
			}
		}

		public ToolBar ToolBar
		{
			get
			{
				if (primaryToolBar == null)
				{
					EnsureCommands(true, true, false);
					primaryToolBar = new ToolBar(this);
					// A new tool bar gets the standard buttons over the chart's commands.
					CommandHelper.ConfigureToolBar(commandCollection, primaryToolBar, false, false);
					AddBar(primaryToolBar);
				}
				return primaryToolBar;
			}
		}

		public ToolBar MenuBar
		{
			get
			{
				if (bottomToolBar == null)
				{
					EnsureCommands(true, false, true);
					bottomToolBar = new ToolBar(this);
					AddBar(bottomToolBar);
				}
				return bottomToolBar;
			}
		}

		public CommandCollection Commands
		{
			get
			{
				// Only creates (and then initializes) the collection when there is none yet;
				// initializing reads this property, so it must not initialize again.
				EnsureCommands(false, false, false);
				return commandCollection;
			}
		}

		public Printer Printer
		{
			get
			{
				if (printer == null)
				{
					printer = new Printer();
					AmbientUtils.SetAmbient(printer, this);
				}
				return printer;
			}
		}

		public DataSourceSettings DataSourceSettings
		{
			get
			{
				if (dataSourceSettings == null)
					dataSourceSettings = new DataSourceSettings(this);
				return dataSourceSettings;
			}
		}

		public Attributes3D View3D
		{
			get { return attributes3D; }
		}

		public ConditionalAttributesCollection ConditionalAttributes
		{
			get
			{
				if (conditionalAttributes == null)
					conditionalAttributes = new ConditionalAttributesCollection(this, Points);
				return conditionalAttributes;
			}
		}

		public HighlightAttributes Highlight
		{
			get { return highlightAttributes; }
		}

		public RandomData RandomData
		{
			get
			{
				if (randomData == null)
					randomData = new RandomData(dataValues);
				return randomData;
			}
		}

		public PersonalizeAttributes Personalize
		{
			get { return personalizeAttributes; }
		}

		public ExtensionCollection Extensions
		{
			get
			{
				if (extensions == null)
					extensions = new ExtensionCollection(this);
				return extensions;
			}
		}

		/// <summary>
		/// Margins between the plot area and the chart's edges.
		/// </summary>
		public Margins PlotAreaMargin
		{
			get { return margins; }
		}

		/// <summary>
		/// Border drawn around the whole chart.
		/// </summary>
		public IAdornment Border
		{
			get { return frame.Border; }
			set
			{
				frame.Border = value;
				AttachAdornment(value);
				((IAdornmentHost) this).OnAdornmentDirty(true, true);
			}
		}

		/// <summary>
		/// Background drawn behind the whole chart.
		/// </summary>
		public IAdornment Background
		{
			get { return frame.Background; }
			set
			{
				frame.Background = value;
				AttachAdornment(value);
				((IAdornmentHost) this).OnAdornmentDirty(true, true);
			}
		}

		/// <summary>
		/// Background drawn inside the plot area; null paints it with PlotAreaColor.
		/// </summary>
		public IAdornment PlotAreaBackground
		{
			get { return plotAreaBackground; }
			set
			{
				plotAreaBackground = value;
				AttachAdornment(value);
				Repaint(RepaintFlags.ColorsStyles);
			}
		}

		public Color PlotAreaColor
		{
			get { return plotAreaColorAmbient.Get(this); }
			set
			{
				plotAreaColorAmbient.Set(value);
				Repaint(RepaintFlags.ColorsStyles);
			}
		}

		/// <summary>
		/// Color of the page behind the chart; empty uses the parent's color.
		/// </summary>
		public Color PageColor
		{
			get { return defaultColor; }
			set
			{
				defaultColor = value;
				((IAdornmentHost) this).OnAdornmentDirty(true, false);
			}
		}

		public string Palette
		{
			get { return palette.Name; }
			set
			{
				palette = new Palette(value);
				Repaint(RepaintFlags.ColorsStyles);
			}
		}

		public AxesStyle AxesStyle
		{
			get { return axesStyle; }
			set
			{
				axesStyle = value;
				Repaint(RepaintFlags.ColorsStyles);
			}
		}

		public AllowChanges AllowChanges
		{
			get { return allowChanges; }
			set
			{
				allowChanges = value;
				scaleInfo.m_chartAllowChanges = value;
			}
		}

		public ChartStyles ExtraStyle
		{
			get { return chartStyles; }
			set { SetExtraStyle(value); }
		}

		public bool ContextMenus
		{
			get { return HasChartStyle(ChartStyles.ContextMenus); }
			set { SetChartStyle(ChartStyles.ContextMenus, value); }
		}

		public bool ToolTips
		{
			get { return HasChartStyle(ChartStyles.ToolTips); }
			set { SetChartStyle(ChartStyles.ToolTips, value); }
		}

		public bool Crosshairs
		{
			get { return HasChartStyle(ChartStyles.CrossHairs); }
			set
			{
				SetChartStyle(ChartStyles.CrossHairs, value);
				Repaint(RepaintFlags.ColorsStyles);
			}
		}

		public CultureInfo Culture
		{
			// The chart is the root of the ambient chain: without its own culture it uses the
			// thread's current culture.
			get { return cultureAmbient.Get(null); }
			set
			{
				cultureAmbient.Set(value);
				Repaint(RepaintFlags.ColorsStyles);
			}
		}

		internal ChartStateFlags InternalFlag
		{
			get { return stateFlags; }
			set { stateFlags = value; }
		}

		/// <summary>
		/// Applies a new style mask and repaints what the change touches.
		/// </summary>
		void SetExtraStyle(ChartStyles styles)
		{
			if (styles == chartStyles)
				return;
			SetChartStyles(styles);
			Repaint(RepaintFlags.ColorsStyles);
		}

		/// <summary>
		/// Records the parts to recalculate and repaints them.
		/// </summary>
		internal void Repaint(RepaintFlags flags)
		{
			scaleInfo.m_pendingUpdates |= flags;
			ProcessRepaint(flags);
		}
	}
}
