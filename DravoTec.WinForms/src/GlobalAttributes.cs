/*
 * Keeps the chart-wide default series attributes in one AttributesBase record and manages which
 * gallery object is active for the whole chart. A gallery change goes from the Gallery setter
 * through SetAttribute into ApplyGalleryChange. That method resolves a gallery object from the
 * extensions, the active one, a per-gallery cache or a new built-in instance, and applies it
 * globally or to a group of series. It then recomputes orientation and requests a repaint.
 * SetAttribute shares the internalUpdateCount guard with deserialization and internal activations.
 * Serialize persists the record in a named-element or a compact layout and, on load, reactivates
 * the stored gallery without activation callbacks.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Galleries;

namespace DravoTec.WinForms
{
	[SuppressMessage("Microsoft.Usage", "CA2214"), SuppressMessage("Microsoft.Maintainability", "CA1506", Justification="Class is a bit over the 100 limit after fixes")]
	public sealed class GlobalAttributes : SeriesAttributes, IDisposable, IPersistable
	{
		/// <summary>
		/// Gallery values above this are extension galleries resolved through chart.Extensions.
		/// Values up to it are built in and fit the twenty-slot cache that StoreGalleryType
		/// allocates.
		/// </summary>
		private const int LastBuiltInGallery = 20;
		private const int NamedElementsFlag = 2;
		/// <summary>
		/// Raw enum masks passed to persistence, compared against gallery properties, or handed to
		/// Ambient.Repaint and Invalidate. Each is used only by the member named after it.
		/// </summary>
		private const ObjFlags GalleryArrayObjFlags = (ObjFlags) 0x220;
		private const ObjFlags GalleryAttributesObjFlags = (ObjFlags) 0x40;
		private const GalleryProp MultiCompatibleProps = (GalleryProp) 0x1000;
		private const GalleryProp PointLabelProps = (GalleryProp) 0x10001000;
		private const GalleryProp StackingProps = (GalleryProp) 0x10;
		private const RepaintFlags GalleryChangeRepaint = (RepaintFlags) 0x1F0070;
		private const RepaintFlags PointLabelRepaint = (RepaintFlags) 0x100F;
		private const RepaintFlags OrientationRepaint = (RepaintFlags) 0x80000;
		private const RepaintFlags SingleSeriesRepaint = (RepaintFlags) 0x8000;
		private const RepaintFlags StackingRepaint = (RepaintFlags) 0x200000;
		private const RepaintFlags HorizontalRepaint = (RepaintFlags) 0x1F003F;
		private const RepaintFlags StackedRepaint = (RepaintFlags) 0x200020;
		private const RepaintFlags MultipleColorsRepaint = (RepaintFlags) 0x1330;

		private AttributesBase attributes;
		private SeriesAttributes seriesView;
		private Chart chart;
		/// <summary>
		/// Cache of gallery objects indexed by gallery value minus one, allocated on first store.
		/// Serialize persists it as "GalleryArray".
		/// </summary>
		private IGalleryType [] galleryTypes;
		/// <summary>
		/// Nesting counter. While it is above zero, SetAttribute stores values without the
		/// design-time prompt and without clearing per-series values.
		/// </summary>
		private int internalUpdateCount;
		/// <summary>
		/// Enables the design-mode confirmation in SetAttribute. It starts true and is exposed
		/// through WarnOfGalleryChange.
		/// </summary>
		private bool warnOfGalleryChange;
		private PointLabelOrganizer pointLabelOrganizer;

		internal GlobalAttributes( Chart owner) : base( owner, -1)
		{
			// InitializeAmbient must run first because BindChart writes the chart axes into the
			// record it creates.
			InitializeAmbient(owner);
			BindChart(owner);
		}

		internal void InitializeAmbient(IAmbient ambient)
		{
			// A fresh record replaces any earlier one, so calling this again resets every global
			// attribute to its initial value.
			attributes = new AttributesBase();
			attributes.source = this;
			seriesView = new SeriesAttributes(ambient, -1);
			attributes.markerFont = new Font( "Wingdings", 8.0f);
			attributes.pointLabels.borderWidth = 1;
			attributes.link = new Link( this, (ILinkHost) Ambient, Ambient.HasEvent);
			// This is the enum's zero value, which differs from the Gallery.Lines default that
			// Serialize and ShouldSerializeGallery assume.
			attributes.gallery = default(Gallery);
			warnOfGalleryChange = true;
		}

		internal void BindChart(Chart owner)
		{
			chart = owner;
			attributes.axisX = chart.AxisX;
			attributes.axisY = chart.AxisY;
			// The organizer field may still be unset here. The PointLabelOrganizer getter creates
			// it lazily and binds it to the chart itself.
			AmbientUtils.SetAmbient( pointLabelOrganizer, owner);
		}

		internal AttributesBase Attributes
		{
			get
			{
				return attributes;
			}
		}

		void IDisposable.Dispose()
		{
			base.Dispose();
			if (seriesView != null)
				((IDisposable) seriesView).Dispose();
			// The two fonts are released with different flag arguments. The cache is dropped so
			// the gallery objects are no longer held here.
			DrawingHelpers.DisposeFont(ref attributes.pointLabels.font, false);
			DrawingHelpers.DisposeFont(ref attributes.markerFont, true);
			galleryTypes = null;
		}

		void IPersistable.Serialize( bool saving, IPersistBase persist)
		{
			uint bits;
			FileContents flags;
			Gallery gallery;
			IGalleryType galleryType, arrayType;
			IGalleryType[] galleryArray;
			int i;

			// The FileContents bits choose which groups are read or written: colors and styles,
			// point labels (always), and general gallery settings.
			flags = (FileContents) persist.FileContents;
			if ((flags & FileContents.ColorsAndStyles) != 0)
			{
				// Named-element layout. Individual flag bits are written as separate booleans,
				// partly nested under "Border", and gathered in bits, which is stored back only
				// after both elements are processed.
				if (((int) persist.Flags & NamedElementsFlag) != 0)
				{
					bits = (uint) attributes.flags;
					bits = DrawingHelpers.SerializeFlags( persist, "Horizontal", bits, (uint) AttributesFlags.Horizontal, false, true);
					bits = DrawingHelpers.SerializeFlags( persist, "MultipleColors", bits, (uint) AttributesFlags.EachBar, false, true);
					if (persist.OpenElement( "Border"))
					{
						persist.Serialize( "Width", ref attributes.border.width, 1);
						persist.Serialize( "Color", ref attributes.border.color);
						attributes.border.dashStyle = (DashStyle) persist.Serialize( "Style", attributes.border.dashStyle, DashStyle.Solid);
						attributes.borderEffect = (BorderEffect) persist.Serialize( "Effect", attributes.borderEffect, BorderEffect.Dark);
						bits = DrawingHelpers.SerializeFlags( persist, "Visible", bits, (uint) AttributesFlags.Visible, true, false);
						bits = DrawingHelpers.SerializeFlags( persist, "UseForLines", bits, (uint) AttributesFlags.LineColor, false, true);
						bits = DrawingHelpers.SerializeFlags( persist, "BetweenSegments", bits, (uint) AttributesFlags.SegmentBorder, false, true);
						persist.CloseElement();
					}
					if (persist.OpenElement( "Line"))
					{
						persist.Serialize( "Width", ref attributes.line.width, 2);
						attributes.line.dashStyle = (DashStyle) persist.Serialize( "Style", attributes.line.dashStyle, DashStyle.Solid);
						attributes.line.startCap = (LineCap) persist.Serialize( "StartCap", attributes.line.startCap, LineCap.Flat);
						attributes.line.endCap = (LineCap) persist.Serialize( "EndCap", attributes.line.endCap, LineCap.Flat);
						persist.CloseElement();
					}
					attributes.flags = (AttributesFlags) bits;
				}
				else
				{
					// Compact layout. The whole flag set is one value, and the multi-mask is
					// included only when series or per-point attributes are part of the content.
					// Border and line serialize themselves.
					attributes.flags = (AttributesFlags) persist.Serialize( null, attributes.flags, AttributesFlags.Default);
					if ((flags & (FileContents.SeriesAttributes | FileContents.PerPointAttributes)) != 0)
					{
						attributes.multiMask = (MultiFlag) persist.Serialize( null, attributes.multiMask, default(MultiFlag));
					}
					attributes.border.Serialize( saving, persist);
					attributes.borderEffect = (BorderEffect) persist.Serialize( null, attributes.borderEffect, BorderEffect.Dark);
					attributes.line.Serialize( saving, persist);
				}
				persist.Serialize( "Color", ref attributes.color);
				attributes.fillMode = (FillMode) persist.Serialize( "FillMode", attributes.fillMode, FillMode.Solid);
			}
			if (persist.OpenElement( "PointLabels"))
			{
				attributes.pointLabels.Serialize( saving, persist);
				persist.CloseElement();
			}
			if ((flags & FileContents.General) != 0)
			{
				// Defaults given here (volume 75, marker size 3, marker step 1, Lines gallery)
				// match the ShouldSerialize methods at the end of the class.
				galleryTypes = (IGalleryType[]) persist.Serialize( "GalleryArray", galleryTypes, null, GalleryArrayObjFlags);
				persist.Serialize( "Volume", ref attributes.volume, 75);
				persist.Serialize( "MarkerSize", ref attributes.markerSize, 3);
				attributes.markerShape = (MarkerShape) persist.Serialize( "MarkerShape", attributes.markerShape, MarkerShape.Marble);
				attributes.barShape = (BarShape) persist.Serialize( "BarShape", attributes.barShape, BarShape.Rectangle);
				persist.Serialize( "Picture", ref attributes.image);
				attributes.link = Link.Deserialize( saving, persist, attributes.link);
				attributes.stacked = (Stacked) persist.Serialize( "Stacked", attributes.stacked, Stacked.No);
				persist.Serialize( "MarkerStep", ref attributes.markerStep, 1);
				// The gallery is read into a local and not straight into the record, so that
				// ActivateGalleryType below can install it together with its gallery object.
				gallery = (Gallery) persist.Serialize( "Gallery", attributes.gallery, Gallery.Lines);
				pointLabelOrganizer = (PointLabelOrganizer) persist.Serialize( "PointLabelOrganizer", pointLabelOrganizer, "PointLabelOrganizer", default(ObjFlags));
				galleryType = null;
				// Only extension galleries carry an explicit gallery object. In the compact layout
				// its index and attributes object are persisted; otherwise the object already held
				// in the record is used.
				if ((int) gallery > LastBuiltInGallery)
				{
					if (((int) persist.Flags & NamedElementsFlag) == 0)
					{
						persist.Serialize( "GalleryIndex", ref attributes.galleryIndex, 0);
						attributes.galleryType = (IGalleryType) persist.Serialize( "GalleryAttributes", attributes.galleryType, null, GalleryAttributesObjFlags);
					}
					galleryType = attributes.galleryType;
				}
				// On load, the counter is raised around activation, and skipActivation is true so
				// no Activate callbacks run while the chart is still being restored.
				if (!saving)
				{
					internalUpdateCount++;
					ActivateGalleryType( gallery, (int) gallery, galleryType, galleryType as IGalleryTypeEx, true);
					AmbientUtils.SetAmbient( attributes.galleryType, Ambient);
					internalUpdateCount--;
					// Each cached gallery object is rebound to the ambient. The active one was
					// bound just above and is skipped.
					galleryArray = galleryTypes;
					for (i = 0; galleryArray != null && i < galleryArray.Length; i++)
					{
						arrayType = galleryArray[i];
						if (arrayType != attributes.galleryType)
							AmbientUtils.SetAmbient( arrayType, Ambient);
					}
				}
			}
		}

		internal MultiFlag MultiMask
		{
			get
			{
				return attributes.multiMask;
			}
			set
			{
				attributes.multiMask = value;
			}
		}

		/// <summary>
		/// Gets the value of an attribute.  When fallback is true, the value is resolved through the inherited attribute lookup;
		/// otherwise the value stored in the global attributes is returned.
		/// </summary>
		/// <param name="attributeCode">The attribute code.</param>
		/// <param name="fallback">Whether to resolve the value through the inherited lookup.</param>
		/// <returns>The attribute value.</returns>
		[SuppressMessage("Microsoft.Design", "CA1062", Justification="Precondition")]
		protected internal override Object GetAttribute(AttributeCode attributeCode, bool fallback)
		{
			// The inherited lookup is asked with both indexes set to -1 and this object as the
			// source.
			if (fallback)
				return GetInheritedAttribute( attributeCode, -1, -1, this);
			return attributes.GetAttribute(attributeCode);
		}

		/// <summary>
		/// Sets the value of an attribute.  In design mode the user is asked for confirmation before a value that was
		/// changed per series is overridden; declining leaves the attribute unchanged.
		/// </summary>
		/// <param name="attributeCode">The attribute code.</param>
		/// <param name="attributeValue">The attribute value.</param>
		protected internal override bool SetAttribute(AttributeCode attributeCode, Object attributeValue)
		{
			string msg, caption;

			// Both internal updates and loading from designer output skip the prompt and the
			// clearing of per-series values, storing the value directly.
			if (internalUpdateCount == 0 && !chart.IsInitializingFromDesignerOutput)
			{
				// The prompt appears only when some series has its own value for this attribute,
				// that is, when the attribute's multi-flag is set in MultiMask. Declining returns
				// false and leaves the record untouched.
				if (Ambient.DesignMode && warnOfGalleryChange && HasMultiFlag( AttributesBase.AttributeCodeToMultiFlag( attributeCode)))
				{
					msg = string.Format( Ambient.Culture, Ambient.GetStringFromTable( "ChangeGlobalProp"), attributeCode);
					caption = Ambient.GetStringFromTable( "Warning");
					if (MessageBox.Show( msg, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, chart.GetMessageBoxOptions()) != DialogResult.Yes)
					{
						return false;
					}
				}
				// When the chart reports that it removed per-series values for this code, the
				// whole multi-mask is reset. No series is then treated as having its own
				// attributes.
				if (chart.ClearSeriesAttribute( attributeCode))
				{
					MultiMask = 0;
				}
			}
			attributes.SetAttribute( attributeCode, attributeValue);
			return true;
		}

		/// <summary>
		/// Order matters. The old extended gallery is deactivated, the new one is installed and
		/// copied into the record, and then the now-current extended gallery is activated. With
		/// skipActivation true, only the switch and the copy happen.
		/// </summary>
		internal void ActivateGalleryType( Gallery gallery, int index, IGalleryType galleryType, IGalleryTypeEx galleryTypeEx, bool skipActivation)
		{
			if (!skipActivation && GalleryTypeEx != null)
				GalleryTypeEx.Activate( index, false, -1, chart);
			SetGallery( gallery, index, galleryType, galleryTypeEx);
			SyncGalleryInfo();
			if (!skipActivation && GalleryTypeEx != null)
				GalleryTypeEx.Activate( index, true, -1, chart);
		}

		/// <summary>
		/// The slot is the gallery value minus one, so gallery 1 goes to slot 0. The object is
		/// bound to the ambient before storing. With apply false it is only cached and not made
		/// active.
		/// </summary>
		internal void StoreGalleryType( Gallery gallery, IGalleryType galleryType, bool apply)
		{
			if (galleryTypes == null)
			{
				galleryTypes = new IGalleryType [20];
			}
			AmbientUtils.SetAmbient( galleryType, Ambient);
			galleryTypes[(int) gallery - 1] = galleryType;
			if (apply)
			{
				SetGallery( gallery, (int) gallery, galleryType, galleryType as IGalleryTypeEx);
				SyncGalleryInfo();
			}
		}

		/// <summary>
		/// Copies the active gallery state from the base class into the record, so attribute
		/// lookups and persistence see the same gallery, index and property set.
		/// </summary>
		private void SyncGalleryInfo()
		{
			attributes.galleryType = GalleryType;
			attributes.galleryTypeEx = GalleryTypeEx;
			attributes.galleryIndex = (int) Gallery;
			attributes.typeProp = TypeProp;
		}

		/// <summary>
		/// Resolution goes in three steps: the active object if the gallery matches, then the
		/// cache, and then a new built-in instance that is cached without being applied. Several
		/// gallery values share one class, and any value without a case gets a Bar.
		/// </summary>
		internal void ResolveGalleryType( Gallery gallery, out IGalleryType galleryType, out IGalleryTypeEx galleryTypeEx)
		{
			if (gallery == attributes.gallery && GalleryType != null)
			{
				galleryType = GalleryType;
				galleryTypeEx = GalleryTypeEx;
				return;
			}

			if (galleryTypes != null)
			{
				galleryType = GetGalleryType( gallery);
				if (galleryType != null)
				{
					galleryTypeEx = galleryType as IGalleryTypeEx;
					return;
				}
			}

			switch (gallery)
			{
				case Gallery.Area:
					galleryType = new Area();
					break;

				case Gallery.Bubble:
					galleryType = new Bubble();
					break;

				case Gallery.Candlestick:
				case Gallery.HighLowClose:
				case Gallery.OpenHighLowClose:
					galleryType = new HighLow();
					break;

				case Gallery.Contour:
				case Gallery.Surface:
					galleryType = new Surface();
					break;

				case Gallery.Curve:
				case Gallery.CurveArea:
					galleryType = new Curve();
					break;

				case Gallery.Doughnut:
				case Gallery.Pie:
					galleryType = new Pie();
					break;

				case Gallery.Lines:
				case Gallery.Step:
					galleryType = new Galleries.Line();
					break;

				case Gallery.Pareto:
					galleryType = new Pareto();
					break;

				case Gallery.Pyramid:
					galleryType = new Pyramid();
					break;

				case Gallery.Radar:
					galleryType = new Radar();
					break;

				case Gallery.Scatter:
					galleryType = new Scatter();
					break;

				default:
					galleryType = new Bar();
					break;
			}
			StoreGalleryType( gallery, galleryType, false);
			galleryTypeEx = galleryType as IGalleryTypeEx;
		}

		/// <summary>
		/// Returns false, changing nothing, when the new gallery cannot be placed. A series of -1
		/// in target, or a change forced global below, replaces the global gallery; otherwise only
		/// target or its group of series is changed.
		/// </summary>
		internal bool ApplyGalleryChange( SeriesAttributes target, Gallery gallery, bool multiSeries)
		{
			int i, first, current, series, index, numSeries, oldNumSeries, dataSeries;
			IGalleryType galleryType, oldGalleryType;
			IGalleryTypeEx galleryTypeEx;
			GalleryProp prop, oldProp;
			RepaintFlags reFlags;
			bool horz;
			Gallery oldGallery;

			galleryType = null;
			// During designer-output loading a change is always applied as a single, non-group
			// change.
			if (chart.IsInitializingFromDesignerOutput)
				multiSeries = false;
			if ((int) gallery > LastBuiltInGallery)
				galleryType = chart.Extensions.ResolveGallery( (int) gallery, out index);
			else
				index = (int) gallery;
			dataSeries = 1;
			if (galleryType != null)
				galleryTypeEx = galleryType as IGalleryTypeEx;
			else
				ResolveGalleryType( gallery, out galleryType, out galleryTypeEx);

			// numSeries is how many data series the new gallery consumes per group.
			numSeries = galleryType.GetNumSeries( (int) gallery);
			prop = galleryType.GetProperties( (int) gallery);
			series = target.Series;
			if (multiSeries)
			{
				if (galleryTypeEx != null && !galleryTypeEx.CanActivate( (int) target.Gallery, series))
					return false;
				if (series != -1)
					dataSeries = ((IDualData) chart).Data.Series;
				else
					dataSeries = ((IDualData) chart).RawData.Series;
				if (numSeries > dataSeries)
					return false;
				// A global change needs the series count to divide evenly into groups. For
				// example, with 6 series and a 4-series gallery, 6 % 4 is 2, so the change is
				// refused.
				if (series == -1 && dataSeries % numSeries != 0)
					return false;
				// The change is forced global when the gallery forbids per-series use, or when it
				// uses every series and no extended gallery is active. It is also forced when its
				// multi-compatible property bit differs from the current global property set.
				if ((prop & GalleryProp.NoMulti) != 0 || (numSeries == dataSeries && GalleryTypeEx == null) || (prop & MultiCompatibleProps) != (TypeProp & MultiCompatibleProps))
					series = -1;
			}

			oldGallery = target.Gallery;
			oldGalleryType = target.GalleryType;
			oldProp = oldGalleryType.GetProperties( (int) oldGallery);
			reFlags = GalleryChangeRepaint;
			if (series == -1)
			{
				multiSeries = false;
				if ((oldProp & PointLabelProps) != (prop & PointLabelProps))
					reFlags |= PointLabelRepaint;
				ActivateGalleryType( gallery, index, galleryType, galleryTypeEx, false);
			}

			if (multiSeries)
			{
				oldNumSeries = oldGalleryType.GetNumSeries( (int) oldGallery);
				first = series;
				// Walks back over at most oldNumSeries - 1 preceding series that still show the
				// old gallery, to find the first series of the group containing target.
				for (i = 1; i < oldNumSeries && i <= series && chart.GetSeriesAttributes( series - i).Gallery == oldGallery; i++)
					first--;
				if (first + numSeries > dataSeries)
					return false;
				// Shrinking or equal: the whole old group is rewritten in multiples of the new
				// size. For example, old 3 and new 2 gives 3 - 1 = 2 series set to the new
				// gallery, and the loop at the end resets the third to Lines with index 1.
				if (numSeries <= oldNumSeries)
				{
					numSeries = oldNumSeries - oldNumSeries % numSeries;
				}
				else
				{
					// Growing: every series the new group would cover must still show the old
					// gallery, or the change is refused.
					current = first;
					for (i = 0; i < numSeries; i++)
					{
						if (chart.GetSeriesAttributes( current).Gallery != oldGallery)
							return false;
						current++;
					}
				}
				for (i = 0; i < numSeries; i++)
				{
					chart.GetSeriesAttributes( first).SetGallery( gallery, index, galleryType, galleryTypeEx);
					first++;
				}
				// Starts where the previous loop stopped, so only the leftover series of the old
				// group are reset to Lines.
				for (; i < oldNumSeries; i++)
				{
					chart.GetSeriesAttributes( first).SetGallery( Gallery.Lines, 1, null, null);
					first++;
				}
			}
			else if (series != -1)
			{
				target.SetGallery( gallery, index, galleryType, galleryTypeEx);
			}

			// When series have X data and the global gallery is XY, a per-series non-XY change
			// also switches the global gallery. The counter is raised around the call, the same
			// guard SetAttribute checks.
			if (multiSeries && chart.Data.X.HasData && (prop & GalleryProp.XY) == 0 && (TypeProp & GalleryProp.XY) != 0)
			{
				internalUpdateCount++;
				ActivateGalleryType( gallery, index, galleryType, galleryTypeEx, false);
				internalUpdateCount--;
			}

			// Orientation is recomputed after the gallery changed. An extra repaint flag is added
			// only when it actually flipped.
			horz = Ambient.ScaleInfo.m_bHorizontal;
			Ambient.ScaleInfo.m_bHorizontal = ComputeHorizontal();
			if (horz != Ambient.ScaleInfo.m_bHorizontal)
				reFlags |= OrientationRepaint;
			if (!multiSeries)
				reFlags |= SingleSeriesRepaint;
			// The stacking repaint applies only to a global change with stacking on whose stacking
			// property differs from the old gallery's.
			if (series == -1 && attributes.stacked != Stacked.No && (oldProp & StackingProps) != (GalleryType.GetProperties( (int) gallery) & StackingProps))
				reFlags |= StackingRepaint;
			Ambient.Repaint( reFlags);
			Ambient.ReloadLegendBox();
			return true;
		}

		internal IGalleryType GetGalleryType(Gallery gallery)
		{
			// Indexes the cache as gallery minus one, the same layout StoreGalleryType writes.
			return galleryTypes[ ((int) gallery) - 1];
		}

		internal bool ComputeHorizontal()
		{
			// An explicit Horizontal flag wins. Otherwise an always-horizontal gallery is
			// horizontal only while no series has its own gallery in the multi-mask.
			if (attributes.IsFlag( AttributesFlags.Horizontal))
				return true;
			if ((attributes.typeProp & GalleryProp.AlwaysHorz) == 0)
				return false;
			return !HasMultiFlag( MultiFlag.Gallery);
		}

		internal bool HasMultiFlag( MultiFlag flag)
		{
			return (MultiMask & flag) != 0;
		}

		internal SeriesAttributes SelectSeries( int series)
		{
			// One shared view object is retargeted on each call, so a previously returned view
			// follows the most recent series number.
			seriesView.Series = series;
			return seriesView;
		}

		internal void SetGalleryActive( bool isActivating)
		{
			// Activates or deactivates the current extended gallery at the index it was installed
			// with. Without an extended gallery nothing happens.
			if (GalleryTypeEx != null)
			{
				GalleryTypeEx.Activate( GalleryIndex, isActivating, -1, chart);
			}
		}

		internal bool WarnOfGalleryChange
		{
			get
			{
				return warnOfGalleryChange;
			}
			set
			{
				warnOfGalleryChange = value;
			}
		}

		/// <summary>
		/// Returns the text for GlobalAttributes.  Primarily for debugging and general-knowledge.
		/// </summary>
		/// <returns>A string describing the object.</returns>
		public override string ToString()
		{
			return "Global Attributes";
		}

		/// <summary>
		/// Determines whether the gallery is horizontally oriented.
		/// </summary>
		[Browsable( false), DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden)]
		public bool Horizontal
		{
			get
			{
				return attributes.IsFlag( AttributesFlags.Horizontal);
			}
			set
			{
				// Only a real change updates the flag, refreshes the scale orientation and
				// invalidates.
				if (Horizontal != value)
				{
					attributes.SetFlag( AttributesFlags.Horizontal, value);
					Ambient.ScaleInfo.m_bHorizontal = ComputeHorizontal();
					Invalidate(HorizontalRepaint);
				}
			}
		}

		/// <summary>
		/// Determines if the values between each series are stacked.
		/// </summary>
		/// <remarks>
		/// If this property is set to <b>Stacked.Yes</b>, then all series must have a positive value, otherwise undefined results may occur.
		/// </remarks>
		[EldevexDescription("GlobalAttributes.Stacked"), DefaultValue( Stacked.No), NotifyParentProperty( true)]
		public Stacked Stacked
		{
			get
			{
				return attributes.stacked;
			}
			set
			{
				if (attributes.stacked != value)
				{
					// Goes through SetAttribute, so the design-time prompt and the clearing of
					// per-series values apply to Stacked as well.
					SetAttribute( AttributeCode.Stacked, value);
					Invalidate(StackedRepaint);
				}
			}
		}

		/// <summary>
		/// Determines the type of gallery.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), EldevexDescription("GlobalAttributes.Gallery"), NotifyParentProperty( true)]
		public Gallery Gallery
		{
			get
			{
				return attributes.gallery;
			}
			set
			{
				Gallery val;

				// SetAttribute stores the new value, which is then overwritten with the old one.
				// ApplyGalleryChange reads this object's Gallery as the previous gallery, so it
				// must still see the old value.
				val = attributes.gallery;
				if (SetAttribute( AttributeCode.Gallery, value))
				{
					attributes.gallery = val;
					ApplyGalleryChange( this, value, false);
					if (Ambient.DesignMode)
						chart.RandomData.Update();
				}
			}
		}

		/// <summary>
		/// Determines whether each point is painted with its own color.
		/// </summary>
		[EldevexDescription("GlobalAttributes.MultipleColors"), DefaultValue( false), NotifyParentProperty( true)]
		public bool MultipleColors
		{
			get
			{
				return attributes.IsFlag( AttributesFlags.EachBar);
			}
			set
			{
				// The flag is set directly, without SetAttribute, and the legend and repaint are
				// requested even when the value is unchanged.
				attributes.SetFlag( AttributesFlags.EachBar, value);
				Ambient.ReloadLegendBox();
				Invalidate(MultipleColorsRepaint);
			}
		}

		[Browsable( false), DesignerSerializationVisibility( DesignerSerializationVisibility.Content)]
		public PointLabelOrganizer PointLabelOrganizer
		{
			get
			{
				// Created on first access and bound to the chart, so callers never receive null.
				if (pointLabelOrganizer == null)
				{
					pointLabelOrganizer = new PointLabelOrganizer();
					AmbientUtils.SetAmbient( pointLabelOrganizer, chart);
				}
				return pointLabelOrganizer;
			}
		}

		#region Browsable(false) overrides

		/// <summary>
		/// These re-declarations only hide inherited properties from the property grid and designer
		/// serialization. Each accessor forwards to the base.
		/// </summary>
		[Browsable( false), EditorBrowsable( EditorBrowsableState.Never), DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden)]
		public new string Text
		{
			get
			{
				return base.Text;
			}
			set
			{
				base.Text = value;
			}
		}

		[Browsable( false), DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden)]
		public new Color Color
		{
			get
			{
				return base.Color;
			}
			set
			{
				base.Color = value;
			}
		}

		[Browsable( false), DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden)]
		public new Color AlternateColor
		{
			get
			{
				return base.AlternateColor;
			}
			set
			{
				base.AlternateColor = value;
			}
		}

		[Browsable( false), DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden)]
		public new HatchStyle Pattern
		{
			get
			{
				return base.Pattern;
			}
			set
			{
				base.Pattern = value;
			}
		}

		[Browsable( false), DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden)]
		public new AxisX AxisX
		{
			get
			{
				return base.AxisX;
			}
			set
			{
				base.AxisX = value;
			}
		}

		[Browsable( false), DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden)]
		public new AxisY AxisY
		{
			get
			{
				return base.AxisY;
			}
			set
			{
				base.AxisY = value;
			}
		}

		[Browsable( false), DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden)]
		public new Pane Pane
		{
			get
			{
				return base.Pane;
			}
			set
			{
				base.Pane = value;
			}
		}

		[Browsable( false), DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden)]
		public new bool Visible
		{
			get
			{
				return base.Visible;
			}
			set
			{
				base.Visible = value;
			}
		}

		#endregion Browsable(false) overrides

		#region Legacy ShouldSerializeXXX functions.
		/// <exclude/>
		[EditorBrowsable( EditorBrowsableState.Never)]
		[SuppressMessage("Microsoft.Naming", "CA1720", Justification="Name is the same as the property in order to emulate the accessors convention.")]
		public override bool ShouldSerializeGallery()
		{
			Gallery gal = attributes.gallery;

			// Extension galleries (above the built-in range) are not emitted by the designer, nor
			// is the Lines default.
			return gal != Gallery.Lines && !((int) gal > LastBuiltInGallery);
		}
		/// <exclude/>
		[EditorBrowsable( EditorBrowsableState.Never)]
		public override bool ShouldSerializeMarkerStep()
		{
			// Each of these compares against the same default Serialize uses, so only non-default
			// values are emitted.
			return attributes.markerStep != 1;
		}
		/// <exclude/>
		[EditorBrowsable( EditorBrowsableState.Never)]
		public override bool ShouldSerializeBarShape()
		{
			return attributes.barShape != BarShape.Rectangle;
		}
		/// <exclude/>
		[EditorBrowsable( EditorBrowsableState.Never)]
		public override bool ShouldSerializeMarkerShape()
		{
			return attributes.markerShape != MarkerShape.Marble;
		}
		/// <exclude/>
		[EditorBrowsable( EditorBrowsableState.Never)]
		public override bool ShouldSerializeMarkerSize()
		{
			return attributes.markerSize != 3;
		}
		/// <exclude/>
		[EditorBrowsable( EditorBrowsableState.Never)]
		public override bool ShouldSerializePattern()
		{
			// Serialized whenever the pattern differs from (HatchStyle)(-1).
			return attributes.pattern != (HatchStyle) (-1);
		}
		/// <exclude/>
		[EditorBrowsable( EditorBrowsableState.Never)]
		public override bool ShouldSerializeFillMode()
		{
			return attributes.fillMode != FillMode.Solid;
		}
		/// <exclude/>
		[EditorBrowsable( EditorBrowsableState.Never)]
		public override bool ShouldSerializeVolume()
		{
			return attributes.volume != 75;
		}
		/// <exclude/>
		[EditorBrowsable( EditorBrowsableState.Never)]
		public override bool ShouldSerializeAlternateColor()
		{
			// Both colors are serialized only when they are not the empty color.
			return !attributes.alternateColor.IsEmpty;
		}
		/// <exclude/>
		[EditorBrowsable( EditorBrowsableState.Never)]
		public override bool ShouldSerializeColor()
		{
			return !attributes.color.IsEmpty;
		}
		#endregion Legacy ShouldSerializeXXX functions.
	}
}
