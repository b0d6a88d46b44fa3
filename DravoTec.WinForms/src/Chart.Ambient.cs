/*
 * Implements the chart's side of several internal host interfaces so that the data layer, legend,
 * frame, links and docked bars can call back into the chart. Data notifications lead to series
 * sync, axis range growth, conditional attribute updates and repaint requests. A stacked chart
 * defers its scale work by setting a pending flag that RecalculateScaleIfNeeded later consumes.
 * The DualData setter switches between one shared data object and a cloned copy, keeping series,
 * point attributes, labels and the multi-mask in a ChartLayout while the copy is active. The
 * legend item list is built lazily and stays cached until ReloadLegendBox clears it.
 */
using System;
using System.Data;
using System.Collections;
using System.Globalization;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Windows.Forms;
using System.Runtime;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using DravoTec.WinForms.Adornments;
using DravoTec.WinForms.Internal;

//! -------------------------------------------------------------------------
namespace DravoTec.WinForms
{
	public partial class Chart: 
		System.Windows.Forms.Control,
		IDeserializationCallback,
		Internal.IFrameClient,
		Internal.IAdornmentHost,
		Internal.IContainerX,
		Internal.IDualData,
		Internal.IDataAmbient,
		Internal.IPaintDCHost,
		Internal.IPersistable,
		ISerializable,
		ISupportInitialize,
		IChartHost
	{
		/// <summary>
		/// Masks passed to Repaint. RecalculateScaleFlag is also the bit that
		/// RecalculateScaleIfNeeded tests and clears in scaleInfo.m_pendingUpdates.
		/// </summary>
		private const RepaintFlags DataSizeRepaintFlags = (RepaintFlags)0x9000;
		private const RepaintFlags DataSourceRepaintFlags = (RepaintFlags)0x1000;
		private const RepaintFlags RecalculateScaleFlag = (RepaintFlags)0x200000;
		private const RepaintFlags DualDataRepaintFlags = (RepaintFlags)0x10102F;
		/// <summary>
		/// Keys passed to IUIObject.GetValue in ExpandMacros to read the point index and the series
		/// index of a hit.
		/// </summary>
		private const UIValue PointUIValue = 0;
		private const UIValue SeriesUIValue = (UIValue)1;

		//! ------------------------------------------------------------------------
		Internal.ILegendItemCollection[] Internal.IAmbient.LegendBoxItems {
			// The array is built on first access and reused until ReloadLegendBox sets the field
			// to null. Its order follows the Add calls: series, conditional attributes, X axis,
			// axes with custom grid lines, custom legend items, then the gallery type.
			get {
				if (legendItemCollections == null)
				{
					ArrayList alist = new ArrayList();
					alist.Add(Series);
					if (conditionalAttributes != null) {
						alist.Add(conditionalAttributes);
					}

					alist.Add(AxisX);
					// Only axes whose custom grid lines would be serialized add an entry, so axes
					// without custom lines add nothing to the legend.
					foreach (Axis current in GetAxes(true))
					{
						if (current.ShouldSerializeCustomGridLines())
						{
							alist.Add(current.CustomGridLines);
						}
					}

					if (legendBox != null && legendBox.ShouldSerializeCustomItems())
					{
						alist.Add(legendBox.CustomItems);
					}

					// The gallery type is added only when it implements the legend collection
					// interface itself.
					if (globalAttributes.GalleryType is Internal.ILegendItemCollection)
					{
						alist.Add(globalAttributes.GalleryType as Internal.ILegendItemCollection);
					}
					legendItemCollections = new Internal.ILegendItemCollection[alist.Count];
					alist.CopyTo(legendItemCollections);
				}
				return legendItemCollections;
			}
		}

		//! ------------------------------------------------------------------------
		void Internal.IAmbient.ReloadLegendBox() {
			// Clearing the cache is enough; the next read of LegendBoxItems rebuilds the array
			// from the current state.
			this.legendItemCollections = null;
		}

		//! ------------------------------------------------------------------------
		void Internal.IAmbient.UpdateScaleInfo(Internal.IGraphicsEx g, bool reset, System.Drawing.Rectangle rg) {
			// The rectangle overload is used only when resetting with a non-empty rectangle. When
			// reset is false, rg is ignored.
			if (!rg.IsEmpty && reset) {
				UpdateScale(g, reset, ref rg);
			} else {
				UpdateScale(g, reset);
			}
		}

		//! ------------------------------------------------------------------------
		bool Internal.IAmbient.RightToLeft {
			get {
				// The direction comes from the chart's Culture, not from the control's RightToLeft
				// property.
				return DrawingHelpers.IsRightToLeftCulture(Culture);
			}
		}

		//! ------------------------------------------------------------------------
		void Internal.IAmbient.RemoveSeriesAttributes(int all) {
			// This does nothing while series is null, which is the case while dual data is on (see
			// the DualData setter).
			if (series != null) {
				series.RemoveAtAndRenumber(all);
			}
		}

		//! ------------------------------------------------------------------------
		void Internal.IAmbient.AfterUserChange() {
			OnAfterUserChange();
		}

		//! ------------------------------------------------------------------------
		bool Internal.IAmbient.HasEvent {
			get {
				return ((stateFlags & ChartStateFlags.Events) != 0);
			}
		}

		//! ------------------------------------------------------------------------
		bool IDataAmbient.FitNewValue(Axis ax, int ix, int series, double val) {
			// The axis is expanded first. The returned flag is only ExpandRange's result; the
			// conditional attribute update for point ix of the series does not affect it.
			bool rangeGrew = ax.ExpandRange(val);
			if (conditionalAttributes != null) {
				conditionalAttributes.UpdatePointAttributes(data, ix, series);
			}
			return rangeGrew;
		}

		//! ------------------------------------------------------------------------
		void IDataAmbient.DataSizeChanged(IData owner) {
			// While dual data is on, series is null, so only the repaint happens.
			if (series != null) {
				series.SyncWithData(data);
			}
			Repaint(DataSizeRepaintFlags);
		}

		//! ------------------------------------------------------------------------
		void IDataAmbient.DataChanged(IData owner) {
			// The extension notice and gallery conversion run only for changes to the raw
			// dataValues. The stacked check runs for every owner and only requests a deferred
			// scale recalculation.
			if (owner == dataValues) {
				if (extensions != null) {
					extensions.InvokeMethod(ExtensionId.DataX, Internal.IDataXMethod.DataChanged, new object[0]);
				}
				if (globalAttributes.GalleryTypeEx != null) {
					globalAttributes.GalleryTypeEx.ConvertData(globalAttributes.GalleryIndex);
				}
			}
			if (globalAttributes.Attributes.stacked != 0 || globalAttributes.HasMultiFlag(MultiFlag.Stacked))
			{
				Repaint(RecalculateScaleFlag);
			}
		}

		//! ------------------------------------------------------------------------
		void IDataAmbient.AdjustAxesScale() {
			// Only auto-scaling axes are adjusted; axes with a manual scale keep their bounds.
			// ResetAxesScale below uses the same filter.
			Axis[] arAx = GetAxes(true);
			Axis[] arAxis = arAx;
			for (int i = 0; i < arAxis.Length; i++)
			{
				Axis axis = arAxis[i];
				if (axis.AutoScale)
				{
					axis.AdjustScale();
				}
			}
		}

		//! ---------------------------------------------------------------------
		void IDataAmbient.ResetAxesScale() {
			Axis[] arAx = GetAxes(true);
			Axis[] arAxis = arAx;
			for (int i = 0; i < arAxis.Length; i++)
			{
				Axis axis = arAxis[i];
				if (axis.AutoScale)
				{
					axis.ResetScale();
				}
			}
		}

		//! ------------------------------------------------------------------------
		SeriesAttributesCollection IDataAmbient.GetSeriesAttributes(IData owner) {
			// The displayed data object maps to the chart's own Series. Any other owner gets the
			// collection kept in chartLayout.
			if (owner == data) {
				return Series;
			}
			return chartLayout.SeriesAttributes;
		}

		//! ------------------------------------------------------------------------
		ILabelCollection IDataAmbient.GetValuesLegend(IData owner, bool column) {
			// For the displayed data, column selects the X axis key labels and otherwise the plain
			// labels. For other owners the labels come from chartLayout instead.
			if (owner == data) {
				if (!column) {
					return AxisX.Labels;
				}
				return AxisX.KeyLabels;
			}
			if (column) {
				return chartLayout.OtherLabels;
			}
			return chartLayout.Labels;
		}

		//! ------------------------------------------------------------------------
		void IDataAmbient.ReadFromDataProvider(IDataProvider provider) {
			// The old source is captured before assignment so DataSourceSettings can be handed the
			// value it is replacing.
			object previousSource = DataSource;
			DataSource = provider;
			DataSourceSettings.AssignDataSource(previousSource);
		}

		//! ------------------------------------------------------------------------
		void IDataAmbient.SetData(DataValues data) {
			this.data = data;
			// Rebinding has to follow the assignment so the scale reads from the new data object.
			scaleInfo.BindData();
		}

		//! ------------------------------------------------------------------------
		ISite IDataAmbient.Site {
			get {
				return Site;
			}
		}

		//! ------------------------------------------------------------------------
		void IDataAmbient.ChangeDataSourceAtDesignTime() {
			// Outside the designer this returns without changes. In the designer it clears field
			// mappings and series text left over from the previous source.
			if (!IsDesignMode)
			{
				return;
			}
			FieldMapCollection fields = DataSourceSettings.Fields;
			if (fields != null) {
				fields.Clear();
			}
			Internal.IDataEx dataEx = dataValues;
			if (dataEx != null)
			{
				dataEx.GetSeriesAttributes().ClearText();
			}
			Repaint(DataSourceRepaintFlags);
		}

		//! ------------------------------------------------------------------------
		string Internal.ILinkHost.ExpandMacros(string url, Internal.IUIObject hit) {
			int series = (int)hit.GetValue(SeriesUIValue);
			int pointIndex = (int)hit.GetValue(PointUIValue);
			// The Url flag tells BuildLabelText that the template is a link address being expanded
			// for the clicked series and point.
			return BuildLabelText(url, hit.HitType, series, pointIndex, Internal.GetInfoStringFlag.Url, null);
		}

		//! ------------------------------------------------------------------------
		bool Internal.ILinkHost.HasUrls {
			get {
				return ((stateFlags & ChartStateFlags.Urls) != 0);
			}
			set {
				// The state bit and highlightAttributes.Url are always set together, so both
				// report the same value.
				if (value) {
					stateFlags |= ChartStateFlags.Urls;
				} else {
					stateFlags &= ~ChartStateFlags.Urls;
				}
				highlightAttributes.Url = value;
			}
		}

		//! ------------------------------------------------------------------------
		int Internal.ILinkHost.GetExtensionIndex(object ext) {
			if (extensions != null) {
				return extensions.IndexOf(ext);
			}
			// -1 is returned when no extension collection exists.
			return -1;
		}

		//! ------------------------------------------------------------------------
		void Internal.IFrameClient.GetAdornmentInfo(ref Internal.AdornmentInfo info) {
			info.clrBack = BackColor;
			info.adornmentBack = frame.Background;
			info.clrExternal = PageColor;
			info.host = this;
			// The client reports no dock border.
			info.dockBorder = 0;
		}

		//! ------------------------------------------------------------------------
		void Internal.IFrameClient.PaintClient(Internal.PaintBar pb, Internal.IGraphicsEx g, ref System.Drawing.Rectangle rc) {
			// The clip confines chart painting to rc. ResetClip afterwards removes clipping
			// entirely rather than restoring an earlier clip.
			g.Graphics.SetClip(rc);
			PaintChartArea(pb, g, ref rc);
			g.Graphics.ResetClip();
		}

		//! ------------------------------------------------------------------------
		Internal.IDataEx IDualData.Data {
			get {
				return data;
			}
		}

		//! ------------------------------------------------------------------------
		Internal.IDataEx IDualData.RawData {
			get {
				return dataValues;
			}
		}

		//! ------------------------------------------------------------------------
		bool IDualData.DualData {
			get {
				// True only when data is a separate object that is also not the raw data's
				// compacted view. For example, data == dataValues gives false, data ==
				// CompactedData gives false, and a clone gives true.
				if ((object)data != (object)dataValues)
				{
					return !((object)((Internal.IDataEx)dataValues).CompactedData == (object)data);
				}
				return false;
			}
			set {
				// Repeating the current state is a no-op. This keeps the setter from storing or
				// restoring the layout twice.
				if (value == ((Internal.IDualData)this).DualData) {
					return;
				}
				if (!value) {
					// Turning off restores the mask, series, point attributes and labels kept in
					// chartLayout. Calling ExchangeLabelCollections again swaps the labels back.
					data = dataValues;
					if (chartLayout != null)
					{
						globalAttributes.MultiMask = chartLayout.Flags;
						series = chartLayout.SeriesAttributes;
						pointAttributes = chartLayout.PointAttributes;
						this.AxisX.ExchangeLabelCollections(ref chartLayout.Labels, ref chartLayout.OtherLabels);
					}
					chartLayout = null;
				} else 
				{
					// Turning on first stores the current mask, attributes and labels, then clears
					// them on the chart. Only after that is data replaced by a clone of
					// dataValues.
					chartLayout = new Chart.ChartLayout();
					chartLayout.Flags = globalAttributes.MultiMask;
					chartLayout.SeriesAttributes = Series;
					chartLayout.PointAttributes = Points;
					this.AxisX.ExchangeLabelCollections(ref chartLayout.Labels, ref chartLayout.OtherLabels);
					series = null;
					pointAttributes = null;
					globalAttributes.MultiMask = 0;
					data = dataValues.Clone();
				}
				// Scale, conditional points and legend are rebound for either direction.
				// Conditional values are recalculated only when returning to the shared data.
				scaleInfo.BindData();
				if (conditionalAttributes != null)
				{
					conditionalAttributes.BindPoints();
					if (!value)
					{
						conditionalAttributes.Recalculate();
					}
				}
				((Internal.IAmbient)this).ReloadLegendBox();
				this.Repaint(DualDataRepaintFlags);
			}
		}

		//! ------------------------------------------------------------------------
		bool Internal.IDualData.RecalculateScaleIfNeeded() {
			// Consumes the flag requested by DataChanged for stacked charts. The flag is cleared
			// before RecalculateScale runs, so each request triggers at most one recalculation.
			// Returns true only when one happened.
			if ((scaleInfo.m_pendingUpdates & RecalculateScaleFlag) != 0)
			{
				PlotScaleInfo ctrl = scaleInfo;
				ctrl.m_pendingUpdates &= ~RecalculateScaleFlag;

				data.RecalculateScale();
				return true;
			}
			return false;
		}

		//! ------------------------------------------------------------------------
		void Internal.IDualData.PrepareRandomDataIfNeeded() {
			PrepareRandomData();
		}

		//! ------------------------------------------------------------------------
		Font Internal.IContainerX.DefaultFont() {
			return Font;
		}

		//! ------------------------------------------------------------------------
		System.Drawing.Color[] Internal.IContainerX.GetPaletteColors() {
			return palette.Colors;
		}

		//! ------------------------------------------------------------------------
		bool Internal.IContainerX.SolveAttach(Internal.AttachOperation op, ref int x, ref int y, ref double xV, ref double yV) {
			// Coordinate conversion is refused for galleries without axes.
			if ((scaleInfo.m_dwTypeProp & Internal.GalleryProp.Axis) == 0)
			{
				return false;
			}
			switch (op)
			{
				case Internal.AttachOperation.PhysicalToLogical:
					// In a horizontal chart the X axis runs along the vertical pixel direction, so
					// x and y are swapped in both directions of conversion.
					if (scaleInfo.m_bHorizontal)
					{
						xV = this.AxisX.PixelToValue(y);
						yV = this.AxisY.PixelToValue(x);
					} else
					{
						xV = this.AxisX.PixelToValue(x);
						yV = this.AxisY.PixelToValue(y);
					}
					return true;
				case Internal.AttachOperation.LogicalToPhysical:
					if (scaleInfo.m_bHorizontal)
					{
						y = this.AxisX.ValueToPixel(xV);
						x = this.AxisY.ValueToPixel(yV);
					} else
					{
						x = this.AxisX.ValueToPixel(xV);
						y = this.AxisY.ValueToPixel(yV);
					}
					return true;
			}
			// Any other operation leaves all four values untouched and reports failure.
			return false;
		}

		//! ------------------------------------------------------------------------
		void Internal.IContainerX.AddBar(Internal.IDockableBar bar, bool save) {
			// The save argument is not used.
			this.AddDockableBar(bar);
		}

		//! ------------------------------------------------------------------------
		void Internal.IContainerX.RemoveBar(Internal.IDockableBar dbar) {
			if (dbar != null) {
				frame.RemoveBar(dbar);
			}
		}

		//! ------------------------------------------------------------------------
		Internal.IFrame Internal.IContainerX.Frame {
			get {
				return frame;
			}
		}

		//! ------------------------------------------------------------------------
		Internal.ContainerFlags Internal.IContainerX.Flags {
			get {
				Internal.ContainerFlags ret = 0;
				if (IsDesignMode) {
					ret |= Internal.ContainerFlags.Designer;
				}
				return ret;
			}
		}

		//! ------------------------------------------------------------------------
		Internal.IPersistBase Internal.IContainerX.CreateBinaryReader(Stream b) {
			return new BinaryStateReader(b);
		}

		//! ------------------------------------------------------------------------
		Internal.IPersistBase Internal.IContainerX.CreateBinaryWriter(Stream b) {
			return new BinaryPersister(b);
		}

		//! ------------------------------------------------------------------------
		Internal.ILicense Internal.IContainerX.License {
			get {
				return license;
			}
		}

		//! ------------------------------------------------------------------------
		Internal.IGalleryType Internal.IContainerX.GetGalleryObj(Gallery gallery) {
			Internal.IGalleryType gt;
			Internal.IGalleryTypeEx gte;
			globalAttributes.ResolveGalleryType(gallery, out gt, out gte);
			return gt;
		}

		//! ------------------------------------------------------------------------
		System.Drawing.Rectangle Internal.IContainerX.PlotArea {
			get {
				// The area is widened and raised by the depth offset m_zDesp. Example: chart rect
				// (10,20,100,50) with depth 5 gives (10,15,105,55).
				System.Drawing.Rectangle r = new System.Drawing.Rectangle(scaleInfo.m_rcChart.left, scaleInfo.m_rcChart.top, scaleInfo.m_rcChart.Width, scaleInfo.m_rcChart.Height);
				r.Width += scaleInfo.m_zDesp;
				r.Height += scaleInfo.m_zDesp;
				r.Y -= scaleInfo.m_zDesp;
				return r;
			}
		}

		//! ------------------------------------------------------------------------
		Internal.LicenseTypes Internal.IContainerX.CheckExtension(string UniqueKey, out string errorMessage) {
			errorMessage = null;
			// A missing or empty field value for the key makes the extension invalid and sets an
			// error message.
			string info = this.license.GetFieldValue(UniqueKey);
			if (info == null || info.Length == 0)
			{
				errorMessage = String.Format(Culture, "Invalid {0} License", UniqueKey);
				return Internal.LicenseTypes.Invalid;
			}
			try
			{
				// The first character selects the type. For B and T, integers separated by commas
				// start at index 2, as in "T,100,30".
				char type = info[0];
				switch (type) {
					case 'B':
					case 'T':
					{
						int from = 2;
						int to = info.IndexOf(',', from);
						// If no comma follows, to is -1 and Substring throws
						// ArgumentOutOfRangeException, which is caught below and yields Invalid.
						int length = int.Parse(info.Substring(from, to - from), System.Globalization.CultureInfo.InvariantCulture);
						from = to + 1;
						to = info.IndexOf(',', from);
						// The second number may run to the end of the string.
						if (to == -1)
						{
							to = info.Length;
						}
						int dKey = int.Parse(info.Substring(from, to - from), System.Globalization.CultureInfo.InvariantCulture);
						// The first number plus a fixed offset gives a start day, compared with
						// today as an OLE Automation date. Tracing "T,100,30": Trial holds from
						// start through start + 30 inclusive.
						double start = length + 37622d;
						double today = DateTime.Now.ToOADate();
						if (today >= start && today <= start + dKey)
						{
							return Internal.LicenseTypes.Trial;
						}
						errorMessage = String.Format(Culture, "{0} License has expired", UniqueKey);
						// Past or before the window, the result combines Invalid, Trial and
						// Expired, and an error message is set.
						return Internal.LicenseTypes.Invalid | Internal.LicenseTypes.Trial | Internal.LicenseTypes.Expired;
					}
					case 'L':
						// L applies license options to the chart and then reports no restriction
						// flags.
						this.ApplyLicenseOptions(false, true, true);
						return 0;
					case 'I':
					case 'P':
					case 'R':
					case 'W':
						return 0;
				}
			}
			catch (System.FormatException)
			{
			}
			catch (System.ArgumentOutOfRangeException)
			{
			}
			// Unknown type letters and number parse failures end here with Invalid, leaving
			// errorMessage null.
			return Internal.LicenseTypes.Invalid;
		}
	}
}
