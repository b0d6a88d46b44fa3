namespace DravoTec.WinForms
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Globalization;
	using System.IO;
	using System.Resources;
	using System.Text;
	using System.Windows.Forms;
	using DravoTec.WinForms.Adornments;
	using DravoTec.WinForms.Internal;
	using DravoTec.WinForms.Internal.Highlight;

	/// <summary>
	/// The chart's life cycle (building its parts, updating, painting the plot area, import and
	/// export) and the ambient services it gives its parts.
	/// </summary>
	public partial class Chart
	{
		const FileContents ExportContents = (FileContents) 0x7FFF & ~(FileContents.License | FileContents.Template | FileContents.ReuseExtensions);

		SeriesMarkPainter currentPainter;
		int updateCount;
		bool zoom;
		bool ignoreBackground;
		bool dirty;
		string toolTipFormat;

		#region Building

		/// <summary>
		/// Loads the process-wide resources once.
		/// </summary>
		static void initGlobals()
		{
			EnsureStaticResources();
		}

		void InitializeCollections()
		{
			series = new SeriesAttributesCollection(this);
			extensions = null;
		}

		void InitializeTitles()
		{
			titles = new TitleCollection(this);
		}

		void InitializeLegend()
		{
			legendBox = new LegendBox(this);
			AddBar(legendBox);
		}

		void AddDockableBar(IDockableBar bar)
		{
			AddBar(bar);
		}

		/// <summary>Whether the chart has series attributes to apply.</summary>
		internal bool HasSeriesAttributes
		{
			get { return series != null && series.Count > 0; }
		}

		/// <summary>Whether any series shows a gallery of its own.</summary>
		bool HasPerSeriesGalleries()
		{
			if (series == null)
				return false;
			foreach (SeriesAttributes attributes in series)
				if (attributes.ShouldSerializeGallery())
					return true;
			return false;
		}

		/// <summary>
		/// Removes the attribute from every series; true when every series had it.
		/// </summary>
		internal bool ClearSeriesAttribute(AttributeCode code)
		{
			return series != null && series.Count > 0 && series.RemoveAttributeFromAll(code);
		}

		/// <summary>Every axis: the X axes, then the Y axes of every pane.</summary>
		internal Axis[] GetAxes(bool includeX)
		{
			ArrayList axes = new ArrayList();
			if (includeX)
				foreach (Axis axis in AxesX)
					axes.Add(axis);
			foreach (Pane pane in Panes)
				foreach (Axis axis in pane.Axes)
					axes.Add(axis);
			return (Axis[]) axes.ToArray(typeof(Axis));
		}

		/// <summary>The current gallery type of all series.</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object GalleryAttributes
		{
			get { return globalAttributes.GalleryType; }
		}

		#endregion

		#region Properties

		/// <summary>Whether the user can zoom the plot area by dragging.</summary>
		[DefaultValue(false)]
		public bool Zoom
		{
			get { return zoom; }
			set
			{
				zoom = value;
				if (!value)
					foreach (Axis axis in GetAxes(true))
						axis.ResetScale();
				Repaint(RepaintFlags.UpdateToolBarButtons | RepaintFlags.Invalidate);
			}
		}

		/// <summary>Whether lines, fills and text are drawn antialiased.</summary>
		[DefaultValue(true)]
		public bool Antialiasing
		{
			get { return smoothFlags != 0; }
			set
			{
				smoothFlags = value ? DefaultSmoothFlags : 0;
				Repaint(RepaintFlags.ColorsStyles | RepaintFlags.Invalidate);
			}
		}

		/// <summary>Format of the tooltip shown for a point; null shows the default.</summary>
		[DefaultValue(null)]
		public string ToolTipFormat
		{
			get { return toolTipFormat; }
			set { toolTipFormat = value; }
		}

		/// <summary>The real-time settings of the data.</summary>
		[Browsable(false)]
		public RealTimeSettings RealTime
		{
			get { return data.RealTime; }
		}

		/// <summary>Whether the chart was changed by the user since it was loaded or saved.</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Dirty
		{
			get { return dirty; }
			set { dirty = value; }
		}

		/// <summary>While set, the background is not drawn, as when the chart is exported as a picture.</summary>
		internal bool IgnoreBackground
		{
			get { return ignoreBackground; }
			set { ignoreBackground = value; }
		}

		/// <summary>The data source of the chart's data.</summary>
		object DataSource
		{
			get { return dataSourceSettings == null ? null : dataSourceSettings.DataSource; }
			set { DataSourceSettings.DataSource = value; }
		}

		/// <summary>
		/// Height of the message the chart shows while its licence is not valid; 0 otherwise.
		/// </summary>
		internal int NagMessageHeight
		{
			get
			{
				if (license == null || license.GetRuntimeFlags() == 0)
					return 0;
				return Font.Height * 2;
			}
		}

		/// <summary>
		/// Marks the chart changed by the user.
		/// </summary>
		internal void MarkDirty()
		{
			dirty = true;
		}

		/// <summary>
		/// Replaces a text of the string table, such as a message, for this chart.
		/// </summary>
		void SetMessageText(string key, string text)
		{
			if (hashtable == null)
				hashtable = new Hashtable();
			hashtable[key] = text;
		}

		/// <summary>
		/// Puts a background back, without marking the chart changed when <paramref name="dirtyChart"/> is false.
		/// </summary>
		internal void SetBackground(IAdornment background, bool dirtyChart)
		{
			frame.Background = background;
			AttachAdornment(background);
			if (dirtyChart)
				dirty = true;
			Repaint(RepaintFlags.Background);
		}

		void ResetBorderAdornment()
		{
			frame.Border = new ImageBorder();
			AttachAdornment(frame.Border);
		}

		void ResetBackgroundAdornment()
		{
			frame.Background = new GradientBackground(GradientType.Linear);
			AttachAdornment(frame.Background);
		}

		void EnsurePaletteNames()
		{
			if (customProperties == null && paletteNames != null)
				customProperties = (string[]) paletteNames.Clone();
		}

		#endregion

		#region Resources

		internal static ResourceManager GetResourceManager(string name, Type usingResourceSet)
		{
			return CreateResourceManager(name, usingResourceSet);
		}

		internal ResourceSet LoadResources(string name, Type usingResourceSet)
		{
			return LoadResourceSet(name, usingResourceSet);
		}

		internal ResourceSet GetLayout(string name, Type usingResourceSet)
		{
			return LoadResourceSet(name, usingResourceSet);
		}

		/// <summary>An image of the chart's resources; null when there is none.</summary>
		internal static object LoadResourceOrNull(string name, bool decode)
		{
			// Only the resource set is needed here; EnsureStaticResources would build the
			// default palette, which itself loads its data through this method.
			if (resourceSet == null)
				EnsureStaticResources();
			try
			{
				return GetInvariantResource(name, decode);
			}
			catch (MissingManifestResourceException)
			{
				return null;
			}
		}

		internal static Image LoadBitmap(string name, bool decode)
		{
			return LoadResourceOrNull(name, decode) as Image;
		}

		/// <summary>
		/// The bytes of a resource of the chart, or of a file when no resource has the name.
		/// </summary>
		internal static object LoadFileData(string path, bool decode)
		{
			object data = LoadResourceOrNull(path, decode);
			if (data != null)
				return data;
			return File.Exists(path) ? File.ReadAllBytes(path) : null;
		}

		string GetStringFromTableCore(string key)
		{
			if (hashtable != null && hashtable[key] != null)
				return (string) hashtable[key];
			EnsureStringsResources();
			string text = resources == null ? null : resources.GetString(key);
			return text ?? key;
		}

		#endregion

		#region Updating

		/// <summary>Stops repainting and the frame's layout until <see cref="EndUpdate"/>.</summary>
		public void BeginUpdate()
		{
			if (updateCount++ == 0)
			{
				stateFlags |= ChartStateFlags.SuspendRepaint;
				// The printer lowers this again while it lays out and paints its pages.
				frame.IgnoreLayout++;
			}
		}

		/// <summary>Repaints what changed since <see cref="BeginUpdate"/>.</summary>
		public void EndUpdate()
		{
			if (updateCount == 0 || --updateCount != 0)
				return;
			frame.IgnoreLayout--;
			stateFlags &= ~ChartStateFlags.SuspendRepaint;
			ProcessRepaint(scaleInfo.m_pendingUpdates | RepaintChildren);
		}

		/// <summary>Ends an update without repainting.</summary>
		public void CancelUpdate()
		{
			if (updateCount != 0)
				frame.IgnoreLayout--;
			updateCount = 0;
			stateFlags &= ~ChartStateFlags.SuspendRepaint;
		}

		internal void SetRepaintFlags(RepaintFlags flags)
		{
			scaleInfo.m_pendingUpdates |= flags;
		}

		/// <summary>
		/// Records the parts to recalculate and repaints them, as <see cref="Repaint(RepaintFlags)"/>.
		/// </summary>
		internal void Invalidate(RepaintFlags flags)
		{
			Repaint(flags);
		}

		void UpdateChart(RepaintFlags flags)
		{
			Repaint(flags | RepaintFlags.InitScale);
		}

		/// <summary>
		/// Brings the scale up to date with the data before painting.
		/// </summary>
		void ProcessPendingUpdates(bool force)
		{
			if (force || (scaleInfo.m_pendingUpdates & RepaintChildren) != 0)
			{
				scaleInfo.RefreshScale();
				// On a shown chart the bit stays for the chart's own paint, which also lays the
				// bars out for the new data (the plot surface may paint first).
				if (force || Parent == null || !Visible)
					scaleInfo.m_pendingUpdates &= ~RepaintChildren;
				scaleInfo.m_pendingUpdates |= RepaintFlags.InitScale | RepaintSize;
			}
		}

		/// <summary>
		/// Applies pending changes and repaints now.
		/// </summary>
		internal void UpdateNow(bool force)
		{
			ProcessPendingUpdates(force);
			if (chartStateTracker != null)
			{
				chartStateTracker.Invalidate();
				chartStateTracker.Update();
			}
		}

		/// <summary>
		/// Some repaints imply others: a new scale needs the plot area and the image drawn again.
		/// </summary>
		void AlterCustomDCFlags(ref RepaintFlags flags)
		{
			if ((flags & (RepaintFlags.InitScale | RepaintFlags.RecalcScales | RepaintFlags.Layout)) != 0)
				flags |= RepaintPlot | RepaintFlags.Image;
		}

		/// <summary>
		/// Tells the bars whose areas changed to repaint.
		/// </summary>
		void NotifyAreaRepaint(RepaintFlags flags)
		{
			if (chartStateTracker != null)
				chartStateTracker.Invalidate(true);
			if (legendBox != null && (flags & RepaintLegendBox) != 0)
				((IDockableBar) legendBox).BarEvent(BarEvent.Repaint, null);
			if (dataGrid != null && (flags & RepaintDataGrid) != 0)
				((IDockableBar) dataGrid).BarEvent(BarEvent.Repaint, null);
		}

		/// <summary>
		/// Works out the scale for the graphics and the rectangle the chart is drawn in.
		/// </summary>
		void UpdateScale(IGraphicsEx gx, bool reset, ref Rectangle rect)
		{
			// Data changed since the last scale is taken in first, so the scale counts the same
			// series and points as the data it lays out.
			ProcessPendingUpdates(false);
			if (reset)
				scaleInfo.m_pendingUpdates |= RepaintFlags.InitScale;
			// PaintChart lends a graphics of the control when none is given (the legend lays
			// out without one); the series painter measures the point label font on it.
			PaintChart(gx, scaleInfo.IsPrinting, ref rect);
		}

		void UpdateScale(IGraphicsEx gx, bool reset)
		{
			Rectangle rect = GetChartRectangle();
			UpdateScale(gx, reset, ref rect);
		}

		/// <summary>The rectangle the plot is drawn in: the client area of the drawing surface.</summary>
		Rectangle GetChartRectangle()
		{
			return chartStateTracker != null ? chartStateTracker.ClientRectangle : ClientRectangle;
		}

		void OnAfterUserChange()
		{
			dirty = true;
			RaiseChangedByUser();
		}

		/// <summary>
		/// Fills the data with sample values while none was set.
		/// </summary>
		void PrepareRandomData()
		{
			((IDataEx) data).RandomIfNeeded(RandomFlags.None);
		}

		#endregion

		#region Painting

		/// <summary>
		/// The window is created without a caption: <see cref="Text"/> is always null, which some
		/// window systems (Mono's X11 driver) do not accept as a caption.
		/// </summary>
		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				if (cp.Caption == null)
					cp.Caption = string.Empty;
				return cp;
			}
		}

		/// <summary>
		/// Paints the plot area: the background, the panes and the axes behind the series, the
		/// series, then the axes in front of them.
		/// </summary>
		internal void PaintChartArea(PaintBar paintBar, IGraphicsEx gx, ref Rectangle rc)
		{
			gx.Smooth = smoothFlags;
			bool printing = (paintBar & (PaintBar.Print | PaintBar.Export)) != 0;
			if ((scaleInfo.m_pendingUpdates & RepaintFlags.InitScale) != 0 || rc != (Rectangle) scaleInfo.m_rcControl)
			{
				scaleInfo.m_pendingUpdates |= RepaintFlags.InitScale;
				scaleInfo.PaintScale(gx, printing, ref rc, 0);
			}
			Rectangle area = rc;
			SeriesMarkPainter painter = CreateMarkPainter(paintBar, gx, ref area);
			// A plot area collapsed by the margins gets no draw order from the scale: no series
			// are painted in it.
			bool hasSeries = painter.m_nValues > 0 && painter.HasLayout();
			try
			{
				if (!ignoreBackground)
					painter.PaintBarAdornment(paintBar, frame.Background, true, Point.Empty);
				bool axes = (scaleInfo.m_dwTypeProp & GalleryProp.Axis) != 0;
				Rectangle[] margins = scaleInfo.GetMarginsArray();
				const AxisPaint Parts = AxisPaint.Axis | AxisPaint.Grid | AxisPaint.Labels | AxisPaint.Title | AxisPaint.CustomGrid;
				// The back pass paints the axes behind the series and reports, with After set,
				// the parts (such as grids in front) that are painted again over the series.
				AxisPaint front = AxisPaint.None;
				if (axes)
				{
					panes.PaintAdornments(painter, plotAreaBackground, true);
					front |= panes.GetAxisPaint(painter, margins, Parts | AxisPaint.Before);
					front |= axesX.PaintAxes(painter, margins, Parts | AxisPaint.Before);
				}
				if (hasSeries)
					painter.PaintMarkers();
				if (axes && (front & AxisPaint.After) != 0)
				{
					front &= Parts;
					panes.GetAxisPaint(painter, margins, front | AxisPaint.After);
					axesX.PaintAxes(painter, margins, front | AxisPaint.After);
				}
				// The titles are drawn last, in the strips the layout left for them around the
				// plot area.
				if (titles != null)
					titles.ResetHighlight(painter, margins);
			}
			finally
			{
				painter.EndPaint();
				currentPainter = null;
			}
		}

		#endregion

		#region Import and export

		/// <summary>
		/// Reads the chart's settings (and, in binary, its data) written by <see cref="Export(FileFormat, Stream)"/>.
		/// </summary>
		public void Import(FileFormat format, Stream stream)
		{
			IPersistBase persist;
			switch (format)
			{
				case FileFormat.Xml:
					persist = new XmlPersistReader(stream, this, CultureInfo.InvariantCulture);
					break;
				case FileFormat.Binary:
				case FileFormat.BinaryTemplate:
				case FileFormat.Native:
					persist = new BinaryStateReader(stream);
					break;
				default:
					throw new NotSupportedException(format.ToString());
			}
			persist.FileContents = (int) ExportContents;
			SerializeContent(false, persist, true);
			((System.Runtime.Serialization.IDeserializationCallback) this).OnDeserialization(this);
		}

		void ExportToStream(FileFormat format, Stream stream)
		{
			switch (format)
			{
				case FileFormat.Xml:
				{
					XmlPersistWriter writer = new XmlPersistWriter(stream, CultureInfo.InvariantCulture);
					((IPersistBase) writer).FileContents = (int) ExportContents;
					SerializeContent(true, writer, true);
					break;
				}
				case FileFormat.Binary:
				case FileFormat.BinaryTemplate:
				case FileFormat.Native:
				{
					BinaryPersister writer = new BinaryPersister(stream);
					((IPersistBase) writer).FileContents = (int) ExportContents;
					SerializeContent(true, writer, true);
					break;
				}
				case FileFormat.Text:
					ExportText(stream, new UTF8Encoding(false));
					break;
				case FileFormat.Bitmap:
					using (Bitmap bitmap = ExportBitmap(null))
						bitmap.Save(stream, ImageFormat.Png);
					break;
				case FileFormat.Metafile:
					ExportMetafile(stream).Dispose();
					break;
			}
		}

		/// <summary>
		/// Writes the data as text: a line of series names, then one line per point with its
		/// label and its values, separated by tabs.
		/// </summary>
		void ExportText(Stream stream, Encoding encoding)
		{
			StreamWriter writer = new StreamWriter(stream, encoding);
			IData values = data;
			StringBuilder line = new StringBuilder();
			for (int s = 0; s < values.Series; s++)
			{
				line.Append('\t');
				line.Append(GetSeriesAttributes(s).Text ?? ("Series " + (s + 1).ToString(CultureInfo.InvariantCulture)));
			}
			writer.WriteLine(line.ToString());
			for (int p = 0; p < values.Points; p++)
			{
				line.Length = 0;
				line.Append(AxisX.Labels[p]);
				for (int s = 0; s < values.Series; s++)
				{
					line.Append('\t');
					double value = values.Y[s, p];
					if (!DataValues.IsHiddenValue(value))
						line.Append(value.ToString(CultureInfo.CurrentCulture));
				}
				writer.WriteLine(line.ToString());
			}
			writer.Flush();
		}

		Size ExportSize
		{
			get
			{
				if (!exportImageSize.IsEmpty)
					return exportImageSize;
				return Width > 0 && Height > 0 ? Size : new Size(400, 300);
			}
		}

		/// <summary>
		/// Draws the chart, with its bars, into a new bitmap of the export size; saved to
		/// <paramref name="fileName"/> when one is given.
		/// </summary>
		internal Bitmap ExportBitmap(string fileName)
		{
			Size size = ExportSize;
			Bitmap bitmap = new Bitmap(size.Width, size.Height);
			using (Graphics graphics = Graphics.FromImage(bitmap))
				DrawTo(graphics, new Rectangle(Point.Empty, size));
			if (fileName != null)
				bitmap.Save(fileName);
			return bitmap;
		}

		/// <summary>
		/// Draws the chart into a new metafile, written to <paramref name="stream"/> when given.
		/// </summary>
		internal Metafile ExportMetafile(object target)
		{
			Size size = ExportSize;
			using (Graphics reference = Graphics.FromImage(new Bitmap(1, 1)))
			{
				IntPtr hdc = reference.GetHdc();
				Metafile metafile = target is Stream
					? new Metafile((Stream) target, hdc, new Rectangle(Point.Empty, size), MetafileFrameUnit.Pixel)
					: new Metafile(hdc, new Rectangle(Point.Empty, size), MetafileFrameUnit.Pixel);
				reference.ReleaseHdc(hdc);
				using (Graphics graphics = Graphics.FromImage(metafile))
					DrawTo(graphics, new Rectangle(Point.Empty, size));
				return metafile;
			}
		}

		/// <summary>
		/// Draws the whole chart (frame, bars and plot) into <paramref name="bounds"/>.
		/// </summary>
		void DrawTo(Graphics graphics, Rectangle bounds)
		{
			// Pending data changes are committed first; then the frame lays its bars out for
			// the bounds, paints background, border and bars, and has the chart paint its area
			// (IFrameClient.PaintClient), the way the printer does a page.
			ProcessPendingUpdates(true);
			// A chart that was never sized (not on a form) takes the size of the image while it
			// draws, so its panes and axes are laid out for it.
			Size oldSize = Size;
			bool resized = Width <= 0 || Height <= 0;
			if (resized)
				Size = bounds.Size;
			// A chart never shown has not been resized yet, and its frame lays nothing out until
			// it knows it has a size.
			frame.HasSize = true;
			try
			{
				DrawFrame(graphics, bounds);
			}
			finally
			{
				if (resized)
					Size = oldSize;
			}
		}

		void DrawFrame(Graphics graphics, Rectangle bounds)
		{
			GraphicsEx gx = new GraphicsEx(graphics);
			Rectangle rect = bounds;
			// Client and Borders make the bars (legend, titles, tool bar) paint their contents
			// into the image too.
			const PaintBar paintBar = PaintBar.Export | PaintBar.Chart | PaintBar.Legends | PaintBar.Background
				| PaintBar.Border | PaintBar.PaintContents | PaintBar.Client | PaintBar.ClientBasic | PaintBar.Borders | PaintBar.BackSurface;
			LayoutFlag layoutPaint, layoutReset;
			frame.BeginPaint(gx, ref rect, paintBar, out layoutPaint, out layoutReset);
			scaleInfo.m_pendingUpdates |= RepaintFlags.InitScale;
			try
			{
				frame.DoPaint(gx, ref rect, paintBar, layoutPaint);
			}
			finally
			{
				// The layout goes back to the control's own size, and the scale is worked out
				// again for it on the next paint.
				frame.EndPaint(gx, layoutReset);
				scaleInfo.m_pendingUpdates |= RepaintFlags.InitScale;
			}
		}

		#endregion

		#region Serialization parts

		/// <summary>
		/// Writes the version of the library that wrote the file; reading skips it.
		/// </summary>
		void SerializeHeader(bool writing, IPersistBase persist)
		{
			string version = writing ? typeof(Chart).Assembly.GetName().Version.ToString() : null;
			persist.Serialize("Version", ref version);
		}

		/// <summary>
		/// The palette of the chart and its border and backgrounds (the colors themselves are
		/// stored with the styles, before this section).
		/// </summary>
		void SerializeColors(bool writing, IPersistBase persist, bool templateMode)
		{
			string paletteName = palette.Name;
			persist.Serialize("Palette", ref paletteName);
			if (!writing && paletteName != null && paletteName != palette.Name)
				palette = new Palette(paletteName);
			frame.Border = (IAdornment) persist.Serialize("Border", frame.Border, null, ObjFlags.AllowNull);
			frame.Background = (IAdornment) persist.Serialize("Background", frame.Background, null, ObjFlags.AllowNull);
			plotAreaBackground = (IAdornment) persist.Serialize("PlotAreaBackground", plotAreaBackground, null, ObjFlags.AllowNull);
			if (!writing)
			{
				AttachAdornment(frame.Border);
				AttachAdornment(frame.Background);
				AttachAdornment(plotAreaBackground);
				BackColor = backColorAmbient.Get(this);
			}
		}

		/// <summary>
		/// The extensions that can be saved. Reading with <paramref name="reuse"/> fills the
		/// extensions already there instead of adding new ones.
		/// </summary>
		void SerializeExtensions(bool writing, IPersistBase persist, bool reuse)
		{
			int count = extensions == null ? 0 : extensions.Count;
			persist.Serialize("ExtensionCount", ref count, 0);
			if (count == 0)
				return;
			ExtensionCollection collection = Extensions;
			for (int i = 0; i < count; i++)
			{
				string name = "Extension" + i.ToString(CultureInfo.InvariantCulture);
				object existing = (writing || reuse) && i < collection.Count ? collection[i] : null;
				object value = persist.Serialize(name, existing, null, ObjFlags.AllowNull);
				if (!writing && value != null && value != existing)
					collection.Add(value);
			}
		}

		/// <summary>
		/// The legend, data grid and toolbars; bars read from the file join the frame.
		/// </summary>
		void SerializeDockableBars(bool writing, IPersistBase persist, bool templateMode)
		{
			// Loaded bars join the frame without a layout pass: the rest of the chart is still
			// being read, and the layout follows once loading is done.
			LegendBox oldLegend = legendBox;
			legendBox = (LegendBox) persist.Serialize("LegendBox", legendBox, "LegendBox", ObjFlags.AllowNull);
			if (!writing && legendBox != null && legendBox != oldLegend)
				frame.Add(legendBox, IsDesignMode);
			DataGrid oldGrid = dataGrid;
			dataGrid = (DataGrid) persist.Serialize("DataGrid", dataGrid, "DataGrid", ObjFlags.AllowNull);
			if (!writing && dataGrid != null && dataGrid != oldGrid)
				frame.Add(dataGrid, IsDesignMode);
			ToolBar oldToolBar = primaryToolBar;
			primaryToolBar = (ToolBar) persist.Serialize("ToolBar", primaryToolBar, "ToolBar", ObjFlags.AllowNull);
			if (!writing && primaryToolBar != null && primaryToolBar != oldToolBar)
				frame.Add(primaryToolBar, IsDesignMode);
		}

		/// <summary>
		/// Whether the chart's items carry links.
		/// </summary>
		void SerializeInternet(IPersistBase persist, bool writing)
		{
			bool urls = (stateFlags & ChartStateFlags.Urls) != 0;
			persist.Serialize("Urls", ref urls, false);
			if (!writing && urls)
				stateFlags |= ChartStateFlags.Urls;
			if (!writing && highlightAttributes != null)
				highlightAttributes.Url = urls;
		}

		/// <summary>
		/// Puts the licence locks in force (or lifts them when <paramref name="clearLocks"/> is
		/// set by the licence code) and redraws.
		/// </summary>
		void ApplyLicenseOptions(bool clearLocks, bool setLocks, bool repaint)
		{
			if (clearLocks)
				license.ClearLockFlags();
			if (setLocks)
				license.SetLockFlags();
			if (repaint)
				Repaint(RepaintFlags.All);
		}

		#endregion

		#region Zoom

		/// <summary>
		/// Shows the part of the plot in the pixel rectangle: the axes take the values at its edges.
		/// </summary>
		internal void ZoomTo(int left, int top, int right, int bottom)
		{
			bool horizontal = scaleInfo.m_bHorizontal;
			Axis x = AxisX, y = AxisY;
			double x1 = x.PixelToValue(horizontal ? bottom : left), x2 = x.PixelToValue(horizontal ? top : right);
			double y1 = y.PixelToValue(horizontal ? left : bottom), y2 = y.PixelToValue(horizontal ? right : top);
			x.Min = Math.Min(x1, x2);
			x.Max = Math.Max(x1, x2);
			y.Min = Math.Min(y1, y2);
			y.Max = Math.Max(y1, y2);
			zoom = true;
			UpdateNow(true);
		}

		/// <summary>
		/// Shows the middle part of the data: at 200 percent, half of the range of every axis.
		/// </summary>
		public void ZoomToPercentage(int percentage)
		{
			foreach (Axis axis in GetAxes(true))
			{
				axis.ResetScale();
				if (percentage <= 100)
					continue;
				double min, max;
				axis.GetScaledRange(out min, out max, true);
				double half = (max - min) * 50.0 / percentage;
				double center = (min + max) / 2;
				axis.Min = center - half;
				axis.Max = center + half;
			}
			zoom = percentage > 100;
			Repaint(RepaintFlags.InitScale | RepaintFlags.Invalidate);
		}

		#endregion

		#region IAmbient

		ICommand IAmbient.GetCommand(CommandId id)
		{
			return Commands[(int) id];
		}

		Color IAmbient.GetDefaultSeriesColor(int index)
		{
			return palette.GetSeriesColor(index);
		}

		Color IAmbient.GetPaletteColor(int index)
		{
			Color[] colors = palette.Colors;
			return colors.Length == 0 ? Color.Empty : colors[index % colors.Length];
		}

		void IAmbient.GetSeriesAxes(int index, out AxisX axisX, out AxisY axisY)
		{
			SeriesAttributes attributes = index >= 0 && series != null && index < series.Count ? series[index] : null;
			axisX = attributes != null ? attributes.AxisX : AxisX;
			axisY = attributes != null ? attributes.AxisY : AxisY;
			if (axisX == null)
				axisX = AxisX;
			if (axisY == null)
				axisY = AxisY;
		}

		string IAmbient.GetStringFromTable(string key)
		{
			return GetStringFromTableCore(key);
		}

		AttributesBase IAmbient.GlobalAttributes
		{
			get { return globalAttributes == null ? null : globalAttributes.Attributes; }
		}

		HighlightAttributes IAmbient.HighlightManager
		{
			get { return highlightAttributes; }
		}

		bool IAmbient.IsSeriesVisible(int index)
		{
			return GetSeriesAttributes(index).Visible;
		}

		void IAmbient.PrepareGraphics(IGraphicsEx gx)
		{
			if (gx != null)
				gx.Smooth = smoothFlags;
		}

		void IAmbient.ReplaceAxis(Axis oldAxis, Axis newAxis)
		{
			if (series != null)
				foreach (SeriesAttributes attributes in series)
				{
					if (attributes.AxisY == oldAxis && newAxis is AxisY)
						attributes.AxisY = (AxisY) newAxis;
					if (attributes.AxisX == oldAxis && newAxis is AxisX)
						attributes.AxisX = (AxisX) newAxis;
				}
			Repaint(RepaintFlags.InitScale | RepaintFlags.AxisModified);
		}

		void IAmbient.Repaint(RepaintFlags flags)
		{
			Repaint(flags);
		}

		bool IAmbient.DesignMode
		{
			get { return IsDesignMode; }
		}

		bool IFrameAmbient.IsSerializing
		{
			get { return IsSerializing; }
		}

		ScaleInfoBase IAmbient.ScaleInfo
		{
			get { return scaleInfo; }
		}

		Font IAmbientDisplay.AmbientFont
		{
			get { return Font; }
		}

		Color IAmbientDisplay.GetElementColor(ElementColor element)
		{
			switch (element)
			{
				case ElementColor.Background:
				case ElementColor.BackgroundElement:
					return BackColor;
				case ElementColor.PlotArea:
					return PlotAreaColor;
				case ElementColor.Text:
				case ElementColor.Label:
				case ElementColor.LegendText:
					return ForeColor;
				default:
					return palette.GetElementColor(element);
			}
		}

		int IAmbientDisplay.LogicalToPhysical(int value)
		{
			return scaleInfo.LogicalToPhysical(value);
		}

		void IAmbientDisplay.RecalcLayout()
		{
			SwitchToInteractiveMode(false);
		}

		void IAmbientDisplay.Repaint()
		{
			Repaint(RepaintFlags.Invalidate);
		}

		bool IDataAmbient.IsSeriesStacked(int index)
		{
			SeriesAttributes attributes = GetSeriesAttributes(index);
			return attributes.Stacked && (attributes.TypeProp & GalleryProp.Stacked) != 0;
		}

		void IFrameAmbient.GetMargins(ref Size borderOut, ref Size borderExternal)
		{
			Size inside, outside;
			inside = outside = Size.Empty;
			scaleInfo.GetPlotMargins(ref inside, ref outside);
			borderOut = inside;
			borderExternal = outside;
		}

		void IFrameAmbient.UpdateMargin(RepaintFlags invalidateArea)
		{
			Repaint(invalidateArea | RepaintFlags.Layout | RepaintFlags.InitScale);
		}

		#endregion
	}
}
