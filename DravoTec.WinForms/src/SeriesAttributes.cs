using DravoTec.WinForms.Adornments;
using DravoTec.WinForms.Internal;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Runtime.InteropServices;

namespace DravoTec.WinForms {
	/// <summary>
	/// Utilized by the Chart class to customize the appearance, content, and behavior per series. This class has properties to configure various features such as gallery options, colors, fonts, axes, etc.
	/// </summary>
	/// <example>
	/// <code>chart.Series[0].AxisY = chart.AxesY[1];</code>
	/// <para>In the following example a generic series called <c>Series[0]</c> gets its vertical values from <c>AxesY[1]</c> defined in <c>Chart</c>. This way both this series and the underlying <c>AxisY[1]</c> can be manipulated in code.</para>
	/// </example>
	[TypeConverter(typeof(InstanceDescriptorConverter))]
	public class SeriesAttributes: PointAttributes, IRequiresIndex, IRequiresAmbient, ILabelStoreHost, IDisposable, ILegendBoxItem, IPersistable {
		IAttributesCollection owner;
		new IGalleryType galleryType;
		new IGalleryTypeEx galleryTypeEx;
		new int galleryIndex;
		int originalPosition;

		/// <summary>
		/// When this series has no gallery type of its own, the type, extended type and index are
		/// all read from the fallback attributes. This keeps the three values taken from the same
		/// source.
		/// </summary>
		internal IGalleryType GalleryType => null == this.galleryType ? FallBackAttributes.galleryType : this.galleryType;
		internal IGalleryTypeEx GalleryTypeEx => null == this.galleryType ? FallBackAttributes.galleryTypeEx : this.galleryTypeEx;
		internal GalleryProp TypeProp => GalleryType.GetProperties(GalleryIndex);
		internal int RequiredSeries => GalleryType.GetNumSeries(GalleryIndex);

		internal
		int GetPaintSeriesCount() {
			// The gallery can report its own paint count. Any result that is not a boxed int falls
			// back to the number of series the gallery requires.
			var priority = GalleryType.GetAttr(GalleryIndex, GalleryAttribute.NumSeriesPaint, null, null);
			return priority is int numSeries ? numSeries : RequiredSeries;
		}

		internal
		int GalleryIndex => null == this.galleryType ? FallBackAttributes.galleryIndex : this.galleryIndex;

		internal
		void SetGallery(Gallery gallery, int index, IGalleryType type, IGalleryTypeEx typeEx) {
			// A null type means only the gallery value is known. It is resolved through the global
			// attributes before the cached fields are filled.
			if (null == type) {
				var source = (GlobalAttributes) FallBackAttributes.source;
				source.ResolveGalleryType(gallery, out type, out typeEx);
			}
			// The cached type, extended type and index change only when the attribute store
			// accepts the gallery, so they never run ahead of the stored attribute.
			if (SetAttribute(AttributeCode.Gallery, gallery)) {
				this.galleryTypeEx = typeEx;
				this.galleryType = type;
				this.galleryIndex = index;
			}
		}

		/// <summary>
		/// Initializes a <c>SeriesAttributes</c> instance with default values.
		/// </summary>
		public SeriesAttributes() : base() {
			// -1 marks a series not yet placed. SetIndex fills originalPosition and Series the
			// first time an index is assigned.
			this.galleryIndex = -1;
			this.originalPosition = -1;
		}

		protected internal
		SeriesAttributes(IAmbient ambient, int index)
		: base(ambient) {
			this.galleryIndex = -1;
			Series = index;
			this.originalPosition = index;
		}

		void
		IRequiresAmbient.SetAmbient(IAmbient ambient) {
			SetAmbient(ambient);
			// Attributes stored before an ambient existed are applied again here, so the gallery
			// type is resolved against the new ambient.
			object prevGallery = GetAttribute(AttributeCode.Gallery, false);
			if (null != prevGallery)
				SetGallery((Gallery) prevGallery, (int) prevGallery, null, null);
			object prevAxisY = GetAttribute(AttributeCode.AxisY, false);
			// A stored Point is an axis location rather than an axis object. X is the pane index
			// and Y is the axis index within that pane, so (1,0) becomes Panes[1].Axes[0]. The
			// ambient must be a Chart.
			if (null != prevAxisY && prevAxisY is Point) {
				Point loc = (Point) prevAxisY;
				SetAttribute(AttributeCode.AxisY, ((Chart) ambient).Panes[loc.X].Axes[loc.Y]);
			}
			object prevAxisX = GetAttribute(AttributeCode.AxisX, false);
			if (null != prevAxisX && prevAxisX is Point) {
				// For the X axis only Y of the stored point is used, as an index into AxesX.
				Point loc = (Point) prevAxisX;
				SetAttribute(AttributeCode.AxisX, ((Chart) ambient).AxesX[loc.Y]);
			}
		}

		void
		IRequiresIndex.SetIndex(int index) {
			// Only the first index is kept. Later reordering leaves originalPosition alone, and
			// Series is set only while still unassigned.
			if (this.originalPosition == -1)
				this.originalPosition = index;
			if (Series == -1)
				Series = index;
		}

		void
		IOwnerAware.SetOwner(IAttributesCollection owner) {
			this.owner = owner;
		}

		protected override void
		Dispose() {
			// Only a gallery type held by this series is disposed; the fallback one is left to its
			// owner. Clearing the fields makes a second Dispose skip this step.
			if (null != this.galleryType) {
				var disposable = this.galleryType as IDisposable;
				if (null != disposable)
					disposable.Dispose();
				this.galleryType = null;
				this.galleryTypeEx = null;
			}
			base.Dispose();
		}

		void
		IDisposable.Dispose() {
			Dispose();
		}

		void
		IPersistable.Serialize(bool isWriting, IPersistBase persistBase) {
			// The original position is written or read before the other attributes, so reading
			// must follow the same order as writing.
			persistBase.Serialize("OriginalPosition", ref this.originalPosition, Series);
			SerializeAttributes(isWriting, persistBase);
		}

		internal
		bool ValidateGallery => Ambient.DesignMode && (Ambient as IContainerX).ValidateSeriesGallery;

		/// <summary>
		/// Sets the value of the specified attribute.
		/// </summary>
		/// <param name="attributeCode">Code of the attribute to set</param>
		/// <param name="attributeValue">The attribute value to set</param>
		protected internal override
		bool SetAttribute(AttributeCode attributeCode, object attributeValue) {
			switch (attributeCode) {
			case AttributeCode.Text:
				// Text changes are passed to the owning collection so its per-series text stays in
				// step. Without an owner the text is only stored here.
				if (null != owner)
					owner.SetName(Series, (string) attributeValue);
				break;
			}
			return base.SetAttribute(attributeCode, attributeValue);
		}

		/// <summary>
		/// Removes the specified attribute from the attributes collection associated with the object.
		/// </summary>
		/// <param name="attributeCode">Code of the attribute to be removed</param>
		protected internal override
		bool RemoveAttribute(AttributeCode attributeCode) {
			switch (attributeCode) {
			case AttributeCode.Gallery:
				// Clearing the cached type makes GalleryType, GalleryTypeEx and GalleryIndex fall
				// back again.
				this.galleryTypeEx = null;
				this.galleryType = null;
				this.galleryIndex = -1;
				break;
			case AttributeCode.Text:
				if (null != owner)
					owner.SetName(Series, string.Empty);
				break;
			}
			return base.RemoveAttribute(attributeCode);
		}

		/// <summary>
		/// Not utilized by the end user. For internal use only.
		/// </summary>
		/// <param name="attributes">Specifies which attributes to inherit</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override
		bool Apply(AttributesBase attributes) {
			// The gallery is captured before base.Apply so a copied gallery can be detected. Only
			// then are the cached type fields copied as well, keeping them matched to the gallery.
			var oldGallery = attributes.gallery;
			bool ret = base.Apply(attributes);
			if (oldGallery != attributes.gallery) {
				attributes.galleryTypeEx = this.GalleryTypeEx;
				attributes.galleryType =  this.GalleryType;
				attributes.typeProp = this.TypeProp;
				attributes.galleryIndex = GalleryIndex;
			}
			return ret;
		}

		/// <summary>
		/// Used by the property grid to display the attributes as text.
		/// </summary>
		public override
		string ToString() {
			// Series -1 means the series was never placed in a collection.
			if (Series == -1)
				return "New Series";
			string s = Text;
			if (!string.IsNullOrEmpty(s))
				return s;
			CultureInfo ci = null == Ambient ? null : Ambient.Culture;
			string format = null == Ambient ? "Series #{0}" : Ambient.GetStringFromTable("LegMask.Series");
			// The number shown is the 1-based original position, so the name survives reordering.
			// With the default format, originalPosition 0 shows "Series #1".
			return String.Format(ci, format, this.originalPosition + 1);
		}

		/// <summary>
		/// Defines the series type, each adopting a unique look and interactive behavior. 
		/// </summary>
		/// <example>
		/// <code>chart.Series[0].Gallery = Gallery.Lines;</code>
		/// </example>
		[NotifyParentProperty(true)]
		public
		Gallery Gallery {
			get {
				return (Gallery) GetAttribute(AttributeCode.Gallery, true);
			}
			set {
				// With an ambient, the change goes through the global attributes, which validate
				// the gallery in design mode. Without an ambient the value is only stored.
				if (null != Ambient) {
					var s = (GlobalAttributes)FallBackAttributes.source;
					s.ApplyGalleryChange(this, value, this.ValidateGallery);
				}
				else
					SetAttribute(AttributeCode.Gallery, value);
			}
		}

		/// <summary>
		/// Specifies which X-axis to use. 
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public AxisX AxisX {
			get {
				return (AxisX) GetAttribute(AttributeCode.AxisX, true);
			}
			set {
				SetAttribute(AttributeCode.AxisX, value);
				Invalidate(RepaintFlags.WithoutAnimation | RepaintFlags.RepaintChart);
			}
		}

		/// <summary>Serves as the standard Y-axis for the series.</summary>
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(AxisSelectionConverter))]
		public
		AxisY AxisY {
			get {
				return (AxisY) GetAttribute(AttributeCode.AxisY, true);
			}
			set {
				SetAttribute(AttributeCode.AxisY, value);
				// A new Y axis changes scaling, so scales are recalculated. The X axis setter
				// above does not request this.
				Invalidate(RepaintFlags.WithoutAnimation | RepaintFlags.RecalcScales | RepaintFlags.RepaintChart);
			}
		}

		/// <summary>
		/// Specifies the Pane displayed by the parent series.
		/// </summary>
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(PanesSelectionConverter))]
		public
		Pane Pane {
			get {
				// The pane is not stored; it is always taken from the current Y axis.
				AxisY axisY = (AxisY) GetAttribute(AttributeCode.AxisY, true);
				return axisY.Pane;
			}
			set {
				// A null pane removes the Y axis attribute, so the series falls back to the
				// inherited axis.
				if (null == value) {
					RemoveAttribute(AttributeCode.AxisY);
					Invalidate(RepaintFlags.WithoutAnimation | RepaintFlags.RecalcScales | RepaintFlags.RepaintChart);
					return;
				}
				AxisY axisY = (AxisY) GetAttribute(AttributeCode.AxisY, false);
				// If the series is already on that pane, its current axis is kept rather than
				// reset to the pane's first axis.
				if (null != axisY && ReferenceEquals(axisY.Pane, value))
					return;
				// Moving to another pane always selects that pane's first axis.
				axisY = value.Axes[0];
				SetAttribute(AttributeCode.AxisY, axisY);
				Invalidate(RepaintFlags.WithoutAnimation | RepaintFlags.RecalcScales | RepaintFlags.RepaintChart);
			}
		}

		/// <summary>
		/// Specifies whether to accumulate values for the parent series.
		/// </summary>
		/// <example>
		/// <code>chart.Series[0].Stacked = true;</code>
		/// </example>
		[NotifyParentProperty(true)]
		public bool Stacked {
			get {
				var currentStacking = (Stacked)GetAttribute(AttributeCode.Stacked, true);
				// Any stacking mode other than No reads as true. Setting true always stores
				// Normal, so any other stacking mode is lost on a get/set round trip.
				return currentStacking != DravoTec.WinForms.Stacked.No;
			}
			set { SetAttribute(AttributeCode.Stacked, value ? DravoTec.WinForms.Stacked.Normal : DravoTec.WinForms.Stacked.No); Invalidate(RepaintFlags.RecalcData | RepaintFlags.WithoutAnimation | RepaintFlags.RepaintChart); }
		}

		/// <summary>Specifies how many values in the series will have markers.</summary>
		/// <example>
		/// <code>chart.Series[0].MarkerStep = 3;</code>
		/// </example>
		[NotifyParentProperty(true)]
		public
		short MarkerStep {
			get {
				return (short) GetAttribute(AttributeCode.MarkerStep, true);
			}
			set {
				SetAttribute(AttributeCode.MarkerStep, value);
				Invalidate(RepaintFlags.WithoutAnimation);
			}
		}

		/// <summary>
		/// Specifies whether to show the series.
		/// </summary>
		/// <example>
		/// <code>chart.Series[0].Visible = false;</code>
		/// </example>
		[DefaultValue(true)]
		[NotifyParentProperty(true)]
		public bool Visible {
			get {
				bool b = (bool) GetAttribute(AttributeCode.Visible, true);
				var lateral = this.Pane;
				// A hidden pane hides its series even when the series' own flag is true.
				return b && (null == lateral || lateral.Visible);
			}
			set { SetAttribute(AttributeCode.Visible, value); Invalidate(RepaintFlags.RecalcScales | RepaintFlags.RepaintSeriesLegend | RepaintFlags.RecalcLayout | RepaintFlags.WithoutAnimation | RepaintFlags.RepaintChart); }
		}

		/// <summary>Specifies the parent series color.</summary>
		/// <remarks>Setting a <c>Color.Empty</c> color value causes the attribute to become "unset" whereupon the color value will fallback to its default value or the value specified on lower-priority attribute scopes.</remarks>
		/// <example>
		/// <code>chart.Series[0].Color = Color.Aquamarine;</code>
		/// </example>
		[NotifyParentProperty(true)]
		public override
		Color Color {
			get {
				return (Color) GetAttribute(AttributeCode.Color, true);
			}
			// Color.Empty is stored as null, which unsets the attribute instead of storing an
			// empty color.
			set { SetAttribute(AttributeCode.Color, value.IsEmpty ? null : value); Invalidate(RepaintFlags.RepaintSeriesLegend | RepaintFlags.WithoutAnimation); }
		}

		/// <summary>Specifies the font used to display series labels.</summary>
		/// <example>
		/// <code>chart.Series[0].MarkerFont = new Font("Arial", 8);</code>
		/// </example>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public
		Font MarkerFont {
			get {
				return (Font) GetAttribute(AttributeCode.MarkerFont, true);
			}
			set {
				SetAttribute(AttributeCode.MarkerFont, value);
				Invalidate(RepaintFlags.WithoutAnimation);
			}
		}

		/// <summary>
		/// Brings the current series to the front of the series collection.
		/// </summary>
		public
		void BringToFront() {
			SeriesAttributesCollection attributesCollection = owner as SeriesAttributesCollection;
			if (null == attributesCollection)
				throw new InvalidOperationException(Chart.GetResourceString("ErrInvalidSeries"));
			// The series is removed first so it is never in the collection twice. Inserting at 0
			// places it at the front.
			attributesCollection.Remove(this);
			attributesCollection.Insert(0, this);
		}

		/// <summary>
		/// Sends the current series to the back in the series collection.
		/// </summary>
		public
		void SendToBack() {
			SeriesAttributesCollection attributesCollection = owner as SeriesAttributesCollection;
			if (null == attributesCollection)
				throw new InvalidOperationException(Chart.GetResourceString("ErrInvalidSeries"));
			attributesCollection.Remove(this);
			// Add appends, which places the series at the back.
			attributesCollection.Add(this);
		}

		/// <summary>
		/// Stores the original positon of the series.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int OriginalPosition {
			get { return this.originalPosition; }
			set {
				this.originalPosition = value;
				Invalidate(RepaintFlags.Modified);
			}
		}

		/// <summary>
		/// Draws a marker on the specified coordinates with the specified radius, optionally drawing cutoff lines from the corresponding axis coordinates to the specified location.
		/// </summary>
		/// <param name="g">Supplies the graphics pane.</param>
		/// <param name="pt">Specifies the <see cref='Point'/> where to draw the marker, specifying the center of the marker.</param>
		/// <param name="item">Specifies the point in the series for which to draw this marker. Drawing can be influenced by values of this point and the preceding one.</param>
		/// <param name="radius">Specifies the radius of the marker. The marker size (width/height) will be twice as much.</param>
		/// <param name="drawLine"><c>True</c> if you want to draw lines from the marker position to X and Y axis. Otherwise, pass <c>False</c>.</param>
		public
		void DrawMarker(Graphics g, Point pt, int item, int radius, bool drawLine) {
			// The painter is set up in order: graphics, then series, then point, before GDI
			// objects are created, since those depend on what is selected. An item of -1 draws
			// with series settings only.
			SeriesMarkPainter p = new SeriesMarkPainter((object) Ambient as Chart, false, true);
			p.m_gx = new DravoTec.WinForms.Internal.GraphicsEx(g);
			p.BeginPaint(false);
			p.m_currentSeries = Series;
			p.SelectSeries(p.m_currentSeries);
			if (item != -1) {
				p.m_currentPoint = item;
				p.SelectPoint(p.m_currentSeries, item, true);
			}
			// The radius is narrowed to short, so values outside the short range do not carry
			// over.
			p.m_attributesThis.markerSize = (short) radius;
			p.CreateGDIObjects(false);
			p.DrawMarkerAt(pt.X, pt.Y, radius, 0, drawLine);
			p.EndPaint();
		}

		#region Visual Designer Serializer ShouldSerialize Methods
		/// <summary>
		/// Do not remove - required for the User Interface Editor
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public
		bool ShouldSerializeStacked() {
			// A null local attribute means unset, so only values set explicitly are serialized.
			// The same rule applies to gallery and marker step.
			return null != GetAttribute(AttributeCode.Stacked, false);
		}
		/// <summary>
		/// Do not remove - required for the User Interface Editor
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public
		virtual bool ShouldSerializeGallery() {
			return null != GetAttribute(AttributeCode.Gallery, false);
		}
		/// <summary>
		/// Do not remove - required for the User Interface Editor
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public
		virtual bool ShouldSerializeMarkerStep() {
			return null != GetAttribute(AttributeCode.MarkerStep, false);
		}
		/// <summary>
		/// Do not remove - required for the User Interface Editor
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public
		virtual bool ShouldSerializeAxisY() {
			// Only an axis other than the first is serialized; the first axis is treated as the
			// default.
			return AxisY.Index != 0;
		}
		/// <summary>
		/// Do not remove - required for the User Interface Editor
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public
		virtual bool ShouldSerializePane() {
			return Pane.Index != 0;
		}

		#endregion
	}
}
