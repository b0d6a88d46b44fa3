/*
 * Lets the chart host adornments and save or load its whole state through a persistence object.
 * SerializeContent handles both directions with one sequence of persist.Serialize calls, so
 * writing and reading visit the same keys in the same order. The FileContents bits choose which
 * sections are included, and template mode skips the build data, license, string table and data.
 * During the pass, layout is held back and extensions are detached. After a completed read,
 * OnDeserialization rebinds the child objects, adornments and extensions to this chart, then lays
 * out and repaints.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	public partial class Chart : IAdornmentHost, IPersistable, IDeserializationCallback
	{
		#region Constants...
			/// <summary>
			/// Newest format this code writes. A file whose "_Build" value is higher is rejected,
			/// and the "Zoom" entry is only read from files of version 2 or later.
			/// </summary>
			private const int CurrentFileVersion = 3;
			/// <summary>
			/// State-flag bits that carry version information. They are replaced before writing,
			/// and on reading they are copied into persist.Flags.
			/// </summary>
			private const int VersionFlagsMask = 0xE0;
			private const SmoothFlags DefaultSmoothFlags = (SmoothFlags)11;
			private const ObjFlags NoObjectFlags = 0;
			private const ObjFlags CollectionObjectFlags = (ObjFlags)4;
			private const ObjFlags InsideBackObjectFlags = (ObjFlags)64;
			private const ObjFlags MarginsObjectFlags = (ObjFlags)128;
			private const ObjFlags HighlightObjectFlags = (ObjFlags)256;
			/// <summary>
			/// Equals CollectionObjectFlags (4) combined with the 256 bit that HighlightObjectFlags
			/// also uses.
			/// </summary>
			private const ObjFlags AxisCollectionObjectFlags = (ObjFlags)260;
			private const PersFlags KeepGlobalAttributesFlag = (PersFlags)1;
			private const PersFlags TemplateModeFlag = (PersFlags)2;
			/// <summary>
			/// On read, the low 16 bits come from the file and bits 16 to 30 keep their runtime
			/// values. Bit 31 is in neither mask, so a read leaves it clear.
			/// </summary>
			private const ChartStateFlags PersistedFlagsMask = (ChartStateFlags)0xFFFF;
			private const ChartStateFlags RuntimeFlagsMask = (ChartStateFlags)0x7FFF0000;
			private const ChartStateFlags ExtensionsDetachedMask = (ChartStateFlags)0x800000;
			private const RepaintFlags RepaintAfterDeserialization = (RepaintFlags)0x5F10FF;
		#endregion

		#region IAdornment impl...

		/// <summary>
		/// Paints the top title when a graphics object is given and marks it bordered. With null
		/// graphics it only marks the title filled. Either way the title is handed to the frame to
		/// show, and nothing happens when there is no title.
		/// </summary>
		void IAdornmentHost.DrawElement(IGraphicsEx graphicsEx, AdornmentElement element, ref Rectangle rUsed)
		{
			Title title = GetTitle(element);
			if (title == null)
			{
				return;
			}
			if (graphicsEx != null)
			{
				SeriesMarkPainter painter = new SeriesMarkPainter(graphicsEx);
				title.Paint(painter, null, ref rUsed, true, HighlightState.Normal);
				title.Flags |= TitleFlags.Bordered;
			}
			else
			{
				title.Flags |= TitleFlags.Filled;
			}
			frame.AddObjectToShow(title);
		}

	    /// <summary>
	    /// Draws the frame background using the chart's BackColor, and does nothing until a frame
	    /// exists.
	    /// </summary>
	    void IAdornmentHost.PaintBackground(ref PaintInfo info, ref Rectangle total, DockBorder border)
		{
			if (frame != null)
			{
                DrawingHelpers.PaintAdornment(ref info, ref total, frame.Background, BackColor);
			}
		}

		IFrameAmbient IAdornmentHost.FrameAmbient
		{
			get
			{
				return this;
			}
		}

		/// <summary>
		/// Only the ChartTitle element maps to a title: the one docked at the top that carries
		/// Selected2. Any other element, or a chart with no titles yet, yields null.
		/// </summary>
		private Title GetTitle(AdornmentElement element)
		{
			// we dont yet have chart area
			if (titles == null)
				return null;

			if (element != AdornmentElement.ChartTitle)
				return null;

			DockArea area = DockArea.Top;

			return titles.FindByDockAndFlags(area, TitleFlags.Selected2);
		}
		#endregion

		#region Serialization impl...

		/// <summary>
		/// Runs after a read. Global attributes are bound first because the horizontal setting is
		/// computed from them. Child objects are then pointed back at this chart before adornments,
		/// extensions and layout use them. The repaint comes last so it sees the finished state.
		/// </summary>
		void IDeserializationCallback.OnDeserialization(object sender)
		{
			globalAttributes.BindChart(this);
			scaleInfo.m_bHorizontal = globalAttributes.ComputeHorizontal();
			((IAmbient)this).ReloadLegendBox();
			AmbientUtils.SetAmbient(titles, this);
			AmbientUtils.SetAmbient(dataValues, this);
			AmbientUtils.SetAmbient(series, this);
			AmbientUtils.SetAmbient(pointAttributes, this);
			AmbientUtils.SetAmbient(printer, this);
			AmbientUtils.SetAmbient(conditionalAttributes, this);
			AmbientUtils.SetAmbient(panes, this);
			AmbientUtils.SetAmbient(axesX, this);
			AmbientUtils.SetAmbient(dataGrid, this);
			AmbientUtils.SetAmbient(legendBox, this);
			AmbientUtils.SetAmbient(primaryToolBar, this);
			AmbientUtils.SetAmbient(bottomToolBar, this);
			AmbientUtils.SetAmbient(margins, this);
			AmbientUtils.SetAmbient(attributes3D, this);

			// Reapplies the compaction factor stored with the data. A value of zero means the data
			// was never compacted.
			if (dataValues.CompactedBy != 0d)
				dataValues.Compact(dataValues.CompactedBy);

			AttachAdornment(adornment);
			AttachAdornment(frame.Border);
			AttachAdornment(frame.Background);

			if (dataSourceSettings != null)
				dataSourceSettings.SetChart(this);

			if (personalizeAttributes != null)
				personalizeAttributes.SetChart(this);

			// Balances the DetachExtensions in SerializeContent, which leaves reattachment to this
			// callback after a successful read.
			AttachExtensions();
			SwitchToInteractiveMode(true);
			ApplyLayout();

			if (conditionalAttributes != null)
				conditionalAttributes.Recalculate();

			Repaint(RepaintAfterDeserialization);
		}

		private void AttachAdornment(IAdornment adornmentObject)
		{
			if (adornmentObject != null)
				adornmentObject.Host = this;
		}

		void IPersistable.Serialize(bool writing, IPersistBase persist)
		{
			SerializeContent(writing, persist, true);
		}

		private void SerializeContent(bool writing, IPersistBase persist, bool full)
		{
			int version = CurrentFileVersion;
			bool templateMode = (persist.Flags & TemplateModeFlag) != 0;

			// The stream must start with the "CFX7" signature. Otherwise the load fails with
			// FormatException before any state changes.
			if (!persist.Start(this, "CFX7", PersFlags.None))
				throw new FormatException(GetStringOverride("InvalidFile"));

			SerializeHeader(writing, persist);
			// IgnoreLayout works as a counter. The finally block undoes this increment even when
			// an exception escapes.
			frame.IgnoreLayout += 1;
			DetachExtensions();
			bool completed = false;
			try
			{
			FileContents contents = (FileContents)persist.FileContents;

			if (!templateMode)
			{
				// On write this stores CurrentFileVersion. On read, version takes the file's
				// value, so a file marked 4 throws here. In template mode version stays at
				// CurrentFileVersion.
				persist.Serialize("_Build", ref version, version);
				if (version > CurrentFileVersion)
					throw new FormatException(GetStringOverride("InvalidFile"));

				persist.Serialize("CodePage", ref codePage, 0);
				// On read, the file's own section mask replaces the caller's and is written back
				// to persist.FileContents.
				contents = (FileContents)persist.Serialize(null, contents, contents);
				if (!writing)
					persist.FileContents = (int)contents;

				if (writing)
				{
					// Stamps the current version into the flags before they are written.
					stateFlags &= ~(ChartStateFlags)VersionFlagsMask;
					stateFlags |= ChartStateFlags.CurrentVersion;
				}

				ChartStateFlags loadedFlags = (ChartStateFlags)persist.Serialize("InternalFlags", stateFlags, stateFlags);
				if (!writing)
				{
					persist.Flags |= (PersFlags)((int)loadedFlags & VersionFlagsMask);
					// Example: runtime flags 0x00030000 and loaded flags 0x0000002A give
					// 0x0003002A.
					stateFlags = loadedFlags & PersistedFlagsMask | stateFlags & RuntimeFlagsMask;
				}
			}

			// Published on persist, presumably so nested objects can branch on the file version,
			// as the Zoom check below does here.
			persist.FileVersion = version;

			if ((contents & FileContents.License) != 0 && !templateMode)
				SerializeLicense(writing, persist);

			if ((contents & FileContents.General) != 0)
			{
				smoothFlags = (SmoothFlags)persist.Serialize("Antialiasing", smoothFlags, DefaultSmoothFlags);
				fileContentsMask = (FileContents)persist.Serialize("TemplateMask", fileContentsMask, FileContents.Template);
				margins = (Margins)persist.Serialize("Margins", margins, "Margins", MarginsObjectFlags);
				attributes3D = (Attributes3D)persist.Serialize("View3D", attributes3D, "Attributes3D", NoObjectFlags);
				axesStyle = (AxesStyle)persist.Serialize("AxesStyle", axesStyle, AxesStyle.FlatFrame);
				SerializeStyles(writing, persist, templateMode);
				persist.Serialize("ToolTipFormat", ref templateName);
				personalizeAttributes = (PersonalizeAttributes)persist.Serialize("Personalize", personalizeAttributes, "PersonalizeAttributes", NoObjectFlags);
				if (!templateMode)
					SerializeStringTable(writing, persist);
				cultureAmbient.Serialize("Culture", writing, persist);
				highlightAttributes = (HighlightAttributes)persist.Serialize("Highlight", highlightAttributes, "HighlightAttributes", HighlightObjectFlags);
			}

			if ((contents & FileContents.ColorsAndStyles) != 0)
			{
				backColorAmbient.Serialize("BackColor", writing, persist);
				plotAreaColorAmbient.Serialize("PlotAreaColor", writing, persist);
				foreColorAmbient.Serialize("ForeColor", writing, persist);
				persist.Serialize("PageColor", ref defaultColor);
				adornment = (IAdornment)persist.Serialize("InsideBackObject", adornment, (string)null, InsideBackObjectFlags);
			}

			if ((contents & FileContents.Fonts) != 0)
				persist.Serialize("Font", ref font);

			// After a read, data points at the loaded values and any random-data generator is
			// rebound to them. Scale info is rebound in both directions.
			if ((contents & FileContents.Data) != 0 && !templateMode)
			{
				dataValues = (DataValues)persist.Serialize("Data", dataValues, "DataValues", NoObjectFlags);
				randomData = (RandomData)persist.Serialize("RandomData", randomData, "RandomData", NoObjectFlags);
				if (!writing)
				{
					data = dataValues;
					if (randomData != null)
						randomData.Bind(dataValues);
				}
				scaleInfo.BindData();
			}

			panes = (PaneCollection)persist.Serialize("Panes", panes, "PaneCollection", AxisCollectionObjectFlags);
			axesX = (AxisXCollection)persist.Serialize("AxesX", axesX, "AxisXCollection", AxisCollectionObjectFlags);

			// Version 1 files have no Zoom entry, so isInitialized keeps its current value.
			if ((contents & FileContents.ScrollZoomInfo) != 0 && version >= 2)
				persist.Serialize("Zoom", ref isInitialized, false);

			conditionalAttributes = (ConditionalAttributesCollection)persist.Serialize("ConditionalAttributes", conditionalAttributes, "ConditionalAttributesCollection", CollectionObjectFlags);

			// Unless the caller sets KeepGlobalAttributesFlag, the global attributes are reset and
			// rebound to this chart before "AllSeries" is read into them.
			if (!writing && (persist.Flags & KeepGlobalAttributesFlag) == 0)
			{
				DrawingHelpers.Ignore(globalAttributes);
				globalAttributes.InitializeAmbient(this);
			}
			globalAttributes = (GlobalAttributes)persist.Serialize("AllSeries", globalAttributes, "GlobalAttributes", NoObjectFlags);

			if ((contents & FileContents.SeriesAttributes) != 0)
			{
				// The collection is created and synced with the current data before loading, so
				// the stored series entries have something to fill.
				if (!writing && series == null && persist.CanSerialize("series"))
				{
					series = new SeriesAttributesCollection(this);
					series.SyncWithData(data);
				}
				series = (SeriesAttributesCollection)persist.Serialize("Series", series, "SeriesAttributesCollection", CollectionObjectFlags);
			}

			if ((contents & FileContents.PerPointAttributes) != 0)
			{
				// When conditional attributes exist, per-point attributes are neither written nor
				// kept. A read clears them.
				if (conditionalAttributes != null)
				{
					if (!writing)
						pointAttributes = null;
				}
				else
				{
					if (!writing && pointAttributes == null && persist.CanSerialize("Points"))
						pointAttributes = new PointAttributesCollection(this);
					pointAttributes = (PointAttributesCollection)persist.Serialize("Points", pointAttributes, "PointAttributesCollection", CollectionObjectFlags);
				}
			}

			if ((contents & FileContents.Titles) != 0)
				titles = (TitleCollection)persist.Serialize("Titles", titles, "TitleCollection", CollectionObjectFlags);

			if ((contents & FileContents.ColorsAndStyles) != 0)
				SerializeColors(writing, persist, templateMode);

			if ((contents & FileContents.PrinterInfo) != 0)
				printer = (Printer)persist.Serialize("Printer", printer, "Printer", NoObjectFlags);

			if ((contents & FileContents.Extensions) != 0)
				SerializeExtensions(writing, persist, (contents & FileContents.ReuseExtensions) != 0);

			if ((contents & FileContents.DockableBars) != 0)
				SerializeDockableBars(writing, persist, templateMode);

			if ((contents & FileContents.DataBind) != 0)
				dataSourceSettings = (DataSourceSettings)persist.Serialize("DataSourceSettings", dataSourceSettings, "DataSourceSettings", NoObjectFlags);

			if ((contents & FileContents.Internet) != 0)
				SerializeInternet(persist, writing);

			// Reached only when every section succeeded. An exception skips it.
			persist.Dispose();
			completed = true;
			}
			finally
			{
				frame.IgnoreLayout -= 1;

				// After a completed read, extensions are reattached by the deserialization callback
				// instead, after ambients and adornments are rebound; an unfinished read reattaches them here.
				if (writing || !completed)
					AttachExtensions();
			}
		}

		/// <summary>
		/// Marks the chart detached, turns the gallery off and unhooks extensions. AttachExtensions
		/// undoes these steps in reverse order.
		/// </summary>
		private void DetachExtensions()
		{
			stateFlags |= ChartStateFlags.ExtensionsDetached;
			globalAttributes.SetGalleryActive(false);
			if (extensions != null)
				extensions.SetChart(null);
		}

		private void AttachExtensions()
		{
			stateFlags &= ~ExtensionsDetachedMask;
			if (extensions != null)
				extensions.SetChart(this);
			globalAttributes.SetGalleryActive(true);
		}

		/// <summary>
		/// Reads or writes the license key and runtime flags as two consecutive entries. On read,
		/// both are applied together through ApplyLicense.
		/// </summary>
		private void SerializeLicense(bool writing, IPersistBase persist)
		{
			string key = license.LicenseKey;
			persist.Serialize("", ref key);
			LicenseFlags flags = license.GetRuntimeFlags();
			flags = (LicenseFlags)persist.Serialize("", flags, default(LicenseFlags));
			if (!writing)
				ApplyLicense(license, key, flags);
		}

		/// <summary>
		/// Outside template mode, AllowChanges and the style are each stored whole. Template files
		/// instead store single bits under readable keys. On read, the merged style takes effect
		/// through SetExtraStyle.
		/// </summary>
		private void SerializeStyles(bool writing, IPersistBase persist, bool templateMode)
		{
			ChartStyles style = chartStyles;
			if (!templateMode)
			{
				allowChanges = (AllowChanges)persist.Serialize("AllowChanges", allowChanges, AllowChanges.Default);
				style = (ChartStyles)persist.Serialize("ExtraStyle", chartStyles, ChartStyles.Default);
			}
			else
			{
				uint value = (uint)allowChanges;
				// Each call stores or restores only the given mask bit of value under its own key.
				// All other bits pass through unchanged.
				value = DrawingHelpers.SerializeFlags(persist, "AllowDrag", value, 1u, false, true);
				allowChanges = (AllowChanges)value;
				value = (uint)style;
				value = DrawingHelpers.SerializeFlags(persist, "CrossHairs", value, 0x10000u, false, true);
				value = DrawingHelpers.SerializeFlags(persist, "ContextMenus", value, 0x40000u, true, true);
				value = DrawingHelpers.SerializeFlags(persist, "ToolTips", value, 0x20000u, true, true);
				value = DrawingHelpers.SerializeFlags(persist, "Monochrome", value, 0x200u, false, true);
				style = (ChartStyles)value;
			}
			if (!writing)
				SetExtraStyle(style);
		}

		/// <summary>
		/// Layout is a presence flag, then Key/Value pairs, ended by an empty Key.
		/// </summary>
		private void SerializeStringTable(bool writing, IPersistBase persist)
		{
			bool hasTable = hashtable != null;
			persist.Serialize("StringTable", ref hasTable, false);
			if (!hasTable)
				return;

			if (writing)
			{
				string text;
				foreach (string key in hashtable.Keys)
				{
					text = key;
					persist.Serialize("Key", ref text);
					text = (string)hashtable[key];
					persist.Serialize("Value", ref text);
				}
				// The empty key written here is the end marker the reading loop stops at.
				text = string.Empty;
				persist.Serialize("Key", ref text);
				return;
			}

			string value = string.Empty;
			string messageKey = string.Empty;
			while (true)
			{
				persist.Serialize("Key", ref messageKey);
				// A null or empty key ends the table. Each pair is applied through SetMessageText
				// rather than copied directly into the hashtable.
				if (messageKey == null || messageKey.Length == 0)
					return;
				persist.Serialize("Value", ref value);
				SetMessageText(messageKey, value);
			}
		}
		#endregion
	}
}
