/*
 * Implements core plumbing of a Windows Forms chart control: shared static resources and license
 * state, construction and teardown of the chart's component objects, command and gallery routing,
 * docking of bars, and painting through the scale-info object. Static resources and the default
 * palette are created lazily by EnsureStaticResources and must exist before InitializeComponents
 * copies the palette into a chart. InitializeComponents builds each chart's parts in an order
 * where later steps read earlier ones, and DisposeComponents marks the chart as disposing before
 * releasing them. The chart style bits are kept mirrored in the scale info's style mask, and
 * stateFlags records whether the font is custom and whether teardown has begun.
 */
namespace DravoTec.WinForms
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Collections;
	using System.ComponentModel;
	using System.Runtime.Serialization;
	using DravoTec.WinForms.Internal;
	using System.Resources;
	using System.Globalization;

	/// <summary>
	/// The main class representing a Chart and its elements.
	/// </summary>
	[Serializable]
	[Designer("DravoTec.Designer.WinFormsDesigner,DravoTec.Designer, Version=7.0.1500.0")]
	[ToolboxItem(typeof(DravoTec.WinForms.Internal.ChartToolBoxItem))]
	[DefaultProperty("AllSeries")]
	[LicenseProvider(typeof(DravoTec.WinForms.Internal.ChartLicenseProvider))]
	public partial class Chart : Control, IDeserializationCallback, IFrameClient, IAdornmentHost, IContainerX, IDualData, IDataAmbient, IPaintDCHost, IPersistable, ISerializable, ISupportInitialize, IChartHost
	{
		#region Design Constants

		internal const int BorderThickness = 3;
		const int DefaultPadding = 15;
		internal const int DefaultWidth = 375;
		internal const int DefaultHeight = 250;
		internal const Gallery StartupGallery = DravoTec.WinForms.Gallery.Gantt;

		#endregion

		#region Public Constants

		/// <summary>
		///	Represents a missing data point.
		/// </summary>
		public const double Hidden = 1e108;

		/// <summary>
		///	Gallery used when the chart is created.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public const Gallery DefaultGallery = DravoTec.WinForms.Gallery.Lines;

		#endregion

		#region Public Methods

		/// <summary>
		/// Creates a default frame for the given client.
		/// </summary>
		/// <param name="client">Client hosted by the frame.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static IFrame CreateFrame(IFrameClient client)
		{
			// Each call builds a new frame; InitializeComponents creates the chart's own frame the
			// same way.
			return new DockableFrame(client);
		}

		#endregion

		#region Internal Constants

		internal const ChartStateFlags DefaultPalette = ChartStateFlags.Default;

		internal const string DesignerAssemblyName = "DravoTec.Designer, Version=7.0.1500.0";

		#endregion

		#region Fields

		/// <summary>
		/// InitializeComponents assigns one DataValues instance to both this field and data.
		/// </summary>
		DataValues dataValues;
		DataValues data;
		DataSourceSettings dataSourceSettings;
		Margins margins;
		ChartStyles chartStyles;
		AllowChanges allowChanges;
		DravoTec.WinForms.Internal.SmoothFlags smoothFlags;
		bool isInitialized;
		AmbientColor backColorAmbient;
		AmbientColor plotAreaColorAmbient;
		AmbientColor foreColorAmbient;
		Color defaultColor;
		Palette palette;
		AxesStyle axesStyle;
		/// <summary>
		/// Bit set read and written here for custom font, disposing, releasing and serializing
		/// state.
		/// </summary>
		ChartStateFlags stateFlags;
		string templateName;
		FileContents defaultFileContents;
		FileContents fileContentsMask;
		AmbientCulture cultureAmbient;
		Attributes3D attributes3D;
		ChartLicense license;
		/// <summary>
		/// Shared by every chart and created once by EnsureStaticResources; resourceSet holds the
		/// invariant-culture resources.
		/// </summary>
		static ResourceManager resourceManager;
		static ResourceSet resourceSet;
		/// <summary>
		/// Per-chart, culture-specific strings loaded on demand by EnsureStringsResources and
		/// disposed in DisposeComponents.
		/// </summary>
		ResourceSet resources;
		IAdornment adornment;
		AxisXCollection axesX;
		GlobalAttributes globalAttributes;
		SeriesAttributesCollection series;
		PointAttributesCollection pointAttributes;
		TitleCollection titles;
		PaneCollection panes;
		HighlightAttributes highlightAttributes;
		ConditionalAttributesCollection conditionalAttributes;
		RandomData randomData;
		PersonalizeAttributes personalizeAttributes;
		ExtensionCollection extensions;
		Printer printer;
		Font font;
		LegendBox legendBox;
		DataGrid dataGrid;
		IFrame frame;
		CommandCollection commandCollection;
		ToolBar primaryToolBar;
		ToolBar bottomToolBar;
		ChartCommandHandler commandUi;
		string[] customProperties;
		Hashtable hashtable;
		int codePage;
		ChartLayout chartLayout;
		static Palette defaultPalette;
		static string[] paletteNames;
		ILegendItemCollection[] legendItemCollections;
		CustomPaintEventHandler customPaint;
		CustomPaintEventHandler customPaintAfter;
		AxisLabelEventHandler axisLabel;
		PointLabelEventHandler pointLabel;
		PaintMarkerEventHandler paintMarker;
		PaintMarkerEventHandler paintMarkerAfter;
		ConditionalAttributesEventHandler conditionalAttributesCallback;
		CommandUIEventHandler internalCommand;
		CommandUIEventHandler commandUiAfter;
		ChangedByUserEventHandler changedByUser;
		AxisEventHandler axis;
		EventHandler layoutChanged;
		UserZoomingEventHandler userZooming;
		EventHandler attributesChangedHandler;
		int designerInitState;
		ChartSurface chartStateTracker;
		Size exportImageSize;
		bool isLayouting;
		Control parentControl;
		EventHandler parentBackColorHandler;
		internal static PointAttributes defaultPointAttributes;
		internal static PointAttributes selectedPointAttributes;
		internal static PointAttributes hoverPointAttributes;
		internal static PointAttributes disabledPointAttributes;
		ProcessUrlEventHandler processUrl;
		HitTestEventHandler hitTest;
		HitTestEventHandler hitTestAfter;
		HitTestEventHandler mouseDownHandler;
		HitTestEventHandler mouseUpHandler;
		HitTestEventHandler mouseMoveHandler;
		GetTipEventHandler getTipHandler;
		PointLabelEventHandler dataChangedByUserHandler;

		#endregion

		#region Static Resources

		internal static void EnsureStaticResources()
		{
			// The manager and the invariant set are created together, so a non-null manager means
			// GetInvariantResource and LicenseHelper already have their set.
			if (resourceManager == null)
			{
				string ns = typeof(Chart).Namespace;
				// CreateResourceManager prefixes the namespace again, so the final name is
				// "<DataFlags namespace>.Res.<Chart namespace>".
				resourceManager = CreateResourceManager("Res." + ns, null);
				// Passing true, true loads the set if it is not cached yet and falls back to
				// parent cultures.
				resourceSet = resourceManager.GetResourceSet(CultureInfo.InvariantCulture, true, true);
				LicenseHelper.SetResourceSet(resourceSet);
			}

			// Checked separately so the default palette is created even when resources already
			// exist.
			if (defaultPalette == null)
				defaultPalette = new Palette("Default");
		}

		#endregion

		#region Methods

		internal static object GetInvariantResource(string name, bool decode)
		{
			// Reads from the shared invariant set, so EnsureStaticResources must have run first.
			return DrawingHelpers.GetResourceValue(resourceSet, name, decode);
		}

		/// <summary>
		/// Precondition: EnsureStaticResources has run, otherwise the palette copied below is null.
		/// </summary>
		internal void InitializeComponents()
		{
			margins = new Margins(this);
			frame = new DockableFrame(this);
			attributes3D = new Attributes3D(this);
			// Created early because SetChartStyles and BindData below write to and read from it.
			scaleInfo = new PlotScaleInfo(this);
			defaultFileContents = FileContents.Default;
			fileContentsMask = FileContents.Template;
			panes = new PaneCollection(this);
			axesX = new AxisXCollection(this);
			globalAttributes = new GlobalAttributes(this);
			globalAttributes.ActivateGalleryType(DravoTec.WinForms.Gallery.Lines, 1, null, null, true);
			// Every chart starts with the same shared static palette instance.
			palette = defaultPalette;
			allowChanges = AllowChanges.Default;
			this.SetChartStyles(ChartStyles.Default);
			smoothFlags = DefaultSmoothFlags;
			// BindData runs after this line because it binds the scale to the data just created.
			data = dataValues = new DataValues(this);
			scaleInfo.BindData();
			axesStyle = DravoTec.WinForms.AxesStyle.FlatFrame;
			font = null;
			highlightAttributes = new HighlightAttributes(this);
			personalizeAttributes = new PersonalizeAttributes(this);
			this.InitializeCollections();
			backColorAmbient = new AmbientColor(ElementColor.DataArea);
			plotAreaColorAmbient = new AmbientColor(ElementColor.FrameText);
			foreColorAmbient = new AmbientColor(ElementColor.Hi0);
			cultureAmbient = default(AmbientCulture);
			this.InitializeTitles();
			this.InitializeLegend();
			this.LegendBox.Visible = true;
		}

		internal void DisposeComponents()
		{
			// Set first so that AddBar, if called during teardown, skips frame.PostAdd.
			stateFlags |= ChartStateFlags.Disposing | ChartStateFlags.Releasing;

			if (resources != null)
			{
				resources.Dispose();
				resources = null;
			}

			// The second argument is true only when the current font is not a custom one set
			// through SetFont.
			DrawingHelpers.DisposeFont(ref font, (stateFlags & ChartStateFlags.CustomFont) == 0);

			if (globalAttributes != null)
				((IDisposable)globalAttributes).Dispose();

			if (frame != null)
				frame.Dispose();

			if (adornment != null)
			{
				adornment.Dispose();
				adornment = null;
			}

			this.HandleUIObject(null);

			// The 3D engine is released only when it holds something to release.
			IDisposable engine = scaleInfo.m_engine3D as IDisposable;
			if (engine != null)
				engine.Dispose();

			((IDisposable)axesX).Dispose();
			((IDisposable)panes).Dispose();
		}

		/// <summary>
		/// Sets or clears the license string shared by the charts.
		/// </summary>
		/// <param name="license">License string to use.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void SetLicenseString(string license)
		{
			EnsureStaticResources();

			// A null string clears the shared cached license.
			if (license == null)
			{
				ChartLicenseProvider.CachedLicense = null;
				return;
			}

			ChartLicense cached = ChartLicenseProvider.CachedLicense;
			// Once a license is cached, later non-null strings are ignored until it is cleared
			// with null.
			if (cached != null)
				return;

			cached = new ChartLicense(typeof(Chart));
			cached.SetLicenseKey(license);
			ChartLicenseProvider.CachedLicense = cached;
		}

		/// <summary>
		/// Sets the key, then ORs the given flags into the license's existing runtime flags.
		/// </summary>
		internal static void ApplyLicense(ChartLicense license, string key, LicenseFlags flags)
		{
			license.SetLicenseKey(key);
			license.SetRuntimeFlags(license.GetRuntimeFlags() | flags);

			// Only a runtime-locked license with skip-check turned on goes further: if runtime use
			// is allowed the skip-check is turned off, otherwise the lock flags are cleared.
			if (license.IsRuntimeLocked() && ChartLicense.GetSkipCheck())
			{
				if (license.CheckRuntimeAllowed())
				{
					ChartLicense.SetSkipCheck(false);
					return;
				}

				license.ClearLockFlags();
			}
		}

		internal ChartLicense License { get { return license; } }

		internal IFrame Frame
		{
			get
			{
				return frame;
			}
		}

		/// <summary>
		/// Replaces the font used by this chart; null restores the default font.
		/// </summary>
		/// <param name="value">New font or null.</param>
		internal void SetFont(Font value)
		{
			// The old font is handed to DisposeFont before being replaced, using the same
			// custom-font test as DisposeComponents.
			DrawingHelpers.DisposeFont(ref font, (stateFlags & ChartStateFlags.CustomFont) == 0);

			// The CustomFont bit tracks whether a caller-supplied font is in use; null returns to
			// the default.
			if (value == null)
			{
				font = null;
				stateFlags &= ~ChartStateFlags.CustomFont;
			}
			else
			{
				font = value;
				stateFlags |= ChartStateFlags.CustomFont;
			}

			// Any font change triggers a chart update with a fixed set of repaint flags.
			this.UpdateChart((RepaintFlags)1052719);
		}

		/// <summary>
		/// Creates the command handler if needed and attaches it to this chart.
		/// </summary>
		internal void EnsureCommandHandler(bool attach)
		{
			// A newly created handler is always attached, whatever the caller passed.
			if (commandUi == null)
			{
				commandUi = new ChartCommandHandler();
				attach = true;
			}

			if (attach)
				commandUi.Attach(this);
		}

		/// <summary>
		/// Creates the command collection if needed and initializes the commands.
		/// </summary>
		internal void EnsureCommands(bool initialize, bool includeToolBar, bool includeMenu)
		{
			// A new collection forces initialization and includes the toolbar commands;
			// includeMenu is kept as given.
			if (commandCollection == null)
			{
				commandCollection = new CommandCollection();
				initialize = true;
				includeToolBar = true;
			}

			if (initialize)
				CommandHelper.InitializeCommands(this, includeToolBar, includeMenu);
		}

		internal void UpdateCommandStates(RepaintFlags flags)
		{
			if (commandUi != null) commandUi.UpdateCommandStates(flags);
		}

		internal void OnCommandEvent(object sender, CommandsEventArgs e)
		{
			// Creates the handler if needed but does not re-attach one that already exists.
			this.EnsureCommandHandler(false);
			commandUi.OnCommandEvent(sender, e);
		}

		/// <summary>
		/// Changes the gallery of a series, or of all series when the index is -1, from a gallery command id.
		/// </summary>
		internal void ChangeGallery(int seriesIndex, int commandId)
		{
			Gallery gallery;
			// Ids from CommandId.Line through 29500 are offset so that CommandId.Line maps to
			// gallery 1 and CommandId.Line + 2 to gallery 3; ids outside that range are cast
			// straight to a gallery.
			if (commandId < (int)CommandId.Line || commandId > 29500)
				gallery = (Gallery)commandId;
			else
				gallery = (Gallery)(commandId - (int)CommandId.Line + 1);

			SeriesAttributes attr;
			// With -1 the change goes to the global attributes; otherwise the gallery is first set
			// on that series and the series is passed on.
			if (seriesIndex == -1)
			{
				attr = globalAttributes;
			}
			else
			{
				attr = Series[seriesIndex];
				attr.Gallery = gallery;
			}

			// When ApplyGalleryChange returns false, command states are refreshed and a system
			// beep plays; any exception from the sound is swallowed.
			if (globalAttributes.ApplyGalleryChange(attr, gallery, true))
				return;

			this.UpdateCommandStates(RepaintFlags.UpdateData);
			try
			{
				System.Media.SystemSounds.Beep.Play();
			}
			catch
			{ }
		}

		void AddBar(IDockableBar bar)
		{
			// The bar joins the frame with the design-mode flag.
			frame.Add(bar, IsDesignMode);

			// Bars are told to drop double buffering when the chart's DoubleBuffer style is off.
			if ((chartStyles & ChartStyles.DoubleBuffer) == 0)
				bar.BarEvent(BarEvent.SetDoubleBuffer, false);

			// Bars that follow the chart's highlight (legend, data grid) hear of its changes.
			if (bar is IDataGridHost)
				highlightAttributes.Highlighted += ((IDataGridHost)bar).OnHighlightChange;

			if ((stateFlags & ChartStateFlags.Disposing) == 0)
				frame.PostAdd(bar);
		}

		internal SeriesMarkPainter CreateMarkPainter(PaintBar paintBar, IGraphicsEx gx, ref Rectangle rc)
		{
			// When bit 2 of paintBar is set, extensions paint the background with the control
			// rectangle, printing flag and log scaling values; if bit 8 is also set and the frame
			// has a full border, WhiteBackground is added.
			if (((int)paintBar & 2) != 0)
			{
				if (extensions != null)
				{
					object[] args = new object[] { gx, (Rectangle)scaleInfo.m_rcControl, scaleInfo.IsPrinting, scaleInfo.m_nLogX, scaleInfo.m_nLogY };
					extensions.Invoke(ExtensionId.Paint, IPaintXMethod.PaintBackground, args);
				}

				if (((int)paintBar & 8) != 0 && frame.FullBorder)
					paintBar |= PaintBar.WhiteBackground;
			}

			int result;
			// The painter is also stored in currentPainter before Prepare sizes it against the
			// frame and rc.
			SeriesMarkPainter painter = new SeriesMarkPainter(this, false, true);
			painter.m_wPaintBar = paintBar;
			painter.m_gx = gx;
			currentPainter = painter;
			painter.Prepare(frame, ref rc, out result);

			return painter;
		}

		void PaintChart(IGraphicsEx gx, bool printing, ref Rectangle rc)
		{
			// Pending updates flagged by bit 4096 are processed first; painting then happens only
			// if bit 16 is set.
			if (((int)scaleInfo.m_pendingUpdates & 4096) != 0)
				this.ProcessPendingUpdates(false);

			if (((int)scaleInfo.m_pendingUpdates & 16) == 0)
				return;

			// An empty rectangle means the whole chart rectangle.
			if (rc.IsEmpty)
				rc = this.GetChartRectangle();

			bool dispose = false;
			// With no graphics supplied, one is created for this control and disposed after
			// painting.
			if (gx == null)
			{
				gx = DrawingHelpers.CreateGraphicsEx(this);
				dispose = true;
			}

			scaleInfo.PaintScale(gx, printing, ref rc, 0);

			if (dispose)
				gx.Dispose();
		}

		void RepaintAll()
		{
			// An empty rectangle and null graphics make PaintChart paint the full chart on its own
			// graphics, keeping the current printing state.
			Rectangle rc = Rectangle.Empty;
			PaintChart(null, scaleInfo.IsPrinting, ref rc);
		}

		void PaintChart(IGraphicsEx gx, bool printing)
		{
			Rectangle rc = Rectangle.Empty;
			PaintChart(gx, printing, ref rc);
		}

		/// <summary>
		/// Both style setters keep scaleInfo.m_chartStyleMask equal to chartStyles.
		/// </summary>
		void SetChartStyles(ChartStyles styles)
		{
			chartStyles = styles;
			scaleInfo.m_chartStyleMask = styles;
		}

		void SetChartStyle(ChartStyles style, bool on)
		{
			if (on)
				chartStyles |= style;
			else
				chartStyles &= ~style;

			scaleInfo.m_chartStyleMask = chartStyles;
		}

		internal bool HasChartStyle(ChartStyles style)
		{
			if ((chartStyles & style) == 0)
			{
				return false;
			}
			return true;
		}

		internal bool IsChangeAllowed(AllowChanges change)
		{
			if ((allowChanges & change) == 0)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// -1 means the global attributes; otherwise a per-series entry is preferred, falling back
		/// to globalAttributes.SelectSeries for that index.
		/// </summary>
		internal SeriesAttributes GetSeriesAttributes(int index)
		{
			if (index == -1)
				return globalAttributes;

			SeriesAttributes attr = null;
			if (series != null)
				attr = series.GetAttributesAt(index);

			if (attr == null)
				attr = globalAttributes.SelectSeries(index);

			return attr;
		}

		internal void GetSeriesGroup(int seriesIndex, out int first, out int count)
		{
			// When series galleries differ per series, groups are found by walking series in order
			// and adding the series count each gallery paints (its NumSeriesPaint attribute if it
			// is an int, else GetNumSeries). Example: galleries painting 2 series each and
			// seriesIndex 3 give start 0 (0+2 not above 3), then start 2 (2+2 above 3), so first 2
			// and count 2.
			if (!globalAttributes.HasMultiFlag(MultiFlag.Gallery) && HasPerSeriesGalleries())
			{
				// If the walk passes all series without a match, the result stays first -1 and
				// count 1.
				first = -1;
				count = 1;

				int start = 0;
				while (start < scaleInfo.m_seriesCount)
				{
					SeriesAttributes attr = Series[start];
					IGalleryType galleryType = attr.GalleryType;
					int galleryIndex = attr.GalleryIndex;
					object value = galleryType.GetAttr(galleryIndex, GalleryAttribute.NumSeriesPaint, null, null);

					int seriesCount;
					if (value is int)
						seriesCount = (int)value;
					else
						seriesCount = galleryType.GetNumSeries(galleryIndex);

					if (start + seriesCount > seriesIndex)
					{
						count = seriesCount;
						first = start;
						return;
					}

					start += seriesCount;
				}
				return;
			}

			SeriesAttributes attributes = globalAttributes;
			if (series != null)
				attributes = series.GetAttributesAt(seriesIndex);

			// Otherwise groups are fixed-size blocks: with a paint count of 3, series 7 gives
			// first 7 / 3 * 3 = 6.
			count = attributes.GetPaintSeriesCount();
			if (count != 1)
				first = seriesIndex / count * count;
			else
				first = seriesIndex;
		}

		/// <summary>
		/// Gets the full resource name, made of the assembly's namespace and <paramref name="name"/>.
		/// </summary>
		/// <param name="name">Name to append to the namespace.</param>
		internal static string GetFullResourceName(string name)
		{
			return typeof(DataFlags).Namespace + "." + name;
		}

		/// <summary>
		/// Create a ResourceManager for <paramref name="name"/>.
		/// </summary>
		/// <param name="name">Resource name to search. Will call GetFullResourceName.</param>
		/// <param name="usingResourceSet">Type of the resource set to use.</param>
		internal static ResourceManager CreateResourceManager(string name, Type usingResourceSet)
		{
			return new ResourceManager(GetFullResourceName(name), typeof(Chart).Assembly, usingResourceSet);
		}

		internal static string GetPersonalizationKey(string name)
		{
			// For example "Grid" gives "_Grid_pers".
			return string.Format(CultureInfo.InvariantCulture, "_{0}_pers", name);
		}

		internal CultureInfo CultureResource
		{
			get
			{
				// An explicitly set culture wins; otherwise the current UI culture is used.
				if (!cultureAmbient.IsFromAmbient)
					return cultureAmbient.Get(null);
				return CultureInfo.CurrentUICulture;
			}
		}

		internal ResourceSet LoadResourceSet(string name, Type usingResourceSet)
		{
			ResourceManager manager = CreateResourceManager(name, usingResourceSet);
			// Loads or creates the set for that culture, falling back to parent cultures.
			return manager.GetResourceSet(CultureResource, true, true);
		}

		internal void EnsureStringsResources()
		{
			if (resources == null)
				resources = this.LoadResourceSet("CfxStrings", null);
		}

		/// <summary>
		/// Any non-zero runtime flag on the chart's license counts as a license error.
		/// </summary>
		internal bool HasLicenseError { get { return !(license.GetRuntimeFlags() == 0); } }

		internal bool IsSerializing { get { return !((stateFlags & ChartStateFlags.Serializing) == 0); } }

		object IAdornmentHost.GetElementInfo(IGraphicsEx gx, AdornmentElement element)
		{
			// Only element 0 is answered, with its title's height; everything else, including a
			// missing title, yields null.
			if (element == 0)
			{
				Title title = this.GetTitle(element);
				if (title != null)
					return title.GetHeight(gx);
			}

			return null;
		}

		void IAdornmentHost.SetElementInfo(AdornmentElement element, object value)
		{
			// Only the background is settable: a Color sets an explicit back color, and any other
			// value must be a boxed ElementColor naming an element color.
			if (element != AdornmentElement.Background)
				return;

			if (value is Color)
				backColorAmbient.Set((Color)value);
			else
				backColorAmbient.Element = (ElementColor)value;
		}

		#endregion

	}

}
