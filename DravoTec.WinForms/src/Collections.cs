using System;
using System.Drawing;
using DravoTec.WinForms.Adornments;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;
namespace DravoTec.WinForms
{
	/// <summary>
	/// Base implicit class for collection classes that require calculation of maximum label width, such as <see cref="LegendLabelCollection"/>, <see cref="LegendKeyCollection"/>, or <see cref="Axis.Labels"/>.
	/// </summary>
	public abstract class LabelAwareCollection: RequiresAmbientCollection, IRequiresAmbient, IPersistable, ILabelCollection, IAttributesCollection
	{
		bool sizeValid;
		bool countValid;
		int widestIndex;
		int tallestIndex;
		Size maxSize;
		int notEmptyCount;
		Font cachedFont;

		/// <summary>
		///		Initializes an instance of the <see cref="LabelAwareCollection"/> class.
		/// </summary>
		/// <param name="supportPosition">Specifies whether collection supports logical position of its labels within a time index, which is used for calculating axis domain weight allocation.</param>
		/// <param name="repaintFlags">Specifies the repaint flags.</param>
		protected LabelAwareCollection(bool supportPosition, RepaintFlags repaintFlags)
			: this(null, supportPosition, repaintFlags)
		{
		}

		/// <summary>
		///		Initializes an instance of the <see cref="LabelAwareCollection"/> class.
		/// </summary>
		/// <param name="ambient">The parent <see cref="IAmbient"/> of the collection.</param>
		/// <param name="supportPosition">Specifies whether collection supports logical position of its labels within a time index, which is used for calculating axis domain weight allocation.</param>
		/// <param name="repaintFlags">Specifies the repaint flags.</param>
		protected LabelAwareCollection(IAmbient ambient, bool supportPosition, RepaintFlags repaintFlags)
			: base(ambient, supportPosition, repaintFlags)
		{
			// Starts with empty caches so the first count or extent request computes from the
			// labels.
			this.ClearCount();
			if (ambient != null)
				ambient.ReloadLegendBox();
		}

		///	<see cref="IRequiresAmbient.SetAmbient"/>
		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			base.SetAmbient(ambient);
			// Under the fast-legends style the caches are cleared when re-parented, since the
			// measurement context can change.
			if (ambient.ScaleInfo.IsStyle(ChartStyles.FastLegends))
				this.InvalidateCache();
			ambient.ReloadLegendBox();
		}

		///	<see cref="IPersistable.Serialize"/>
		void IPersistable.Serialize(bool saving, IPersistBase persistence)
		{
			this.Serialize(saving, persistence);
		}

		///	<summary>
		///	Serializes the instance of the <see cref="LabelAwareCollection"/>.
		/// </summary>
		/// <param name="saving">Specifies whether this is a save (true), or load (false) action.</param>
		/// <param name="persistence">The persistence context.</param>
		protected void Serialize(bool saving, IPersistBase persistence)
		{
			if (saving)
				return;
			// Only loading clears the caches; saving leaves them untouched because the labels are
			// unchanged.
			this.InvalidateCache();
		}

		int ILabelCollection.CountNotEmpty
		{
			get
			{
				if (!countValid)
					CountNotEmptyLabels();
				return notEmptyCount;
			}
		}
		bool ILabelCollection.IsEmpty
		{
			get
			{
				return Count == 0;
			}
		}

		void ILabelCollection.Clear()
		{
			ClearCount();
		}
		Size ILabelCollection.GetTextExtent(IGraphicsEx gx, Font font, bool cache, out bool measured)
		{
			// With a valid cache, a different font or printing re-measures only the cached widest
			// and tallest labels rather than the whole collection; the indexes are assumed to
			// still pick the extremes under the new font.
			if (sizeValid && ((font != cachedFont) || Ambient.ScaleInfo.IsPrinting) && (gx != null))
			{
				ILabelCollection labels = this;
				string text = labels[widestIndex];
				SizeF widestSize = gx.MeasureString(text, font);
				int width = (int)widestSize.Width;
				text = labels[tallestIndex];
				SizeF tallestSize = gx.MeasureString(text, font);
				int height = (int)tallestSize.Height;
				measured = true;
				return new Size(width, height);
			}
			measured = false;
			if (!sizeValid)
			{
				MeasureAll(gx, font);
				measured = true;
				// Without caching, the maxima are still measured and stored but sizeValid stays
				// false, so every call measures again.
				if (cache)
				{
					sizeValid = true;
					cachedFont = font;
				}
			}
			return maxSize;
		}

		string ILabelCollection.this[int index]
		{
			get
			{
				// Items must implement ILabelStoreHost; any other item makes the cast yield null.
				object item = this[index];
				ILabelStoreHost label = item as ILabelStoreHost;
				return label.Text;
			}
			set
			{
				object item = this[index];
				ILabelStoreHost label = item as ILabelStoreHost;
				label.Text = value;
			}
		}

		void InvalidateCache()
		{
			sizeValid = false;
			countValid = false;
		}

		void MeasureAll(IGraphicsEx gx, Font font)
		{
			Size size = new Size();
			// The maxima restart from zero, so an empty collection yields an empty size with both
			// indexes left unchanged.
			maxSize = new Size(0, 0);
			ILabelCollection labels = this;
			int count = Count;
			for (int index = 0; index < count; index++)
			{
				SizeF sf = gx.MeasureString(labels[index], font);
				size = sf.ToSize();
				if (size.Width > maxSize.Width)
				{
					maxSize.Width = size.Width;
					widestIndex = index;
				}
				if (size.Height > maxSize.Height)
				{
					maxSize.Height = size.Height;
					tallestIndex = index;
				}
			}
		}

		void CountNotEmptyLabels()
		{
			notEmptyCount = 0;
			string text = null;
			ILabelCollection labels = this;
			// The count is marked valid before the loop, so the loop runs once per rebuild and
			// reads go through the label indexer.
			countValid = true;
			for (int index = 0; index < Count; index++)
			{
				text = labels[index];
				if (!string.IsNullOrEmpty(text))
					notEmptyCount++;
			}
		}

		///	<summary>
		///	Clears count.
		/// </summary>
		protected void ClearCount()
		{
			sizeValid = false;
			countValid = false;
			widestIndex = tallestIndex = 0;
			notEmptyCount = 0;
			maxSize = new Size(0, 0);
		}

		///	<summary>
		///	Updates the specified text at the specified index and repaints respective legend area.
		/// </summary>
		/// <param name="index">Position of the label in the collection.</param>
		/// <param name="text">Text that the label will contain.</param>
		protected void UpdateText(int index, string text)
		{
			int count = Count;
			ILabelCollection labels = this;
			// An out-of-range index, as during an add before the item is stored, is treated as
			// previously empty text.
			string oldText = ((index >= 0) && (index < count)) ? labels[index] : string.Empty;
			if (oldText == null)
				oldText = string.Empty;
			if (text == null)
				text = string.Empty;
			bool invalidate = false;
			// The non-empty count is adjusted incrementally only when it is already valid; a stale
			// count is rebuilt on next read.
			if (countValid)
			{
				bool oldEmpty = oldText.Length == 0;
				bool newEmpty = text.Length == 0;
				if (oldEmpty && !newEmpty)
				{
					invalidate = true;
					this.notEmptyCount++;
				}
				else if (!oldEmpty && newEmpty)
				{
					invalidate = true;
					this.notEmptyCount--;
				}
			}
			if (sizeValid)
			{
				Size oldSize = Size.Empty;
				Size newSize = Size.Empty;
				// A measuring failure clears sizeValid, and the check below then treats the cache
				// as stale; the screen graphics are disposed on both paths.
				IGraphicsEx gx = GraphicsEx.FromScreen();
				try
				{
					SizeF oldTextSize = gx.MeasureString(oldText, cachedFont);
					oldSize = oldTextSize.ToSize();
					SizeF newTextSize = gx.MeasureString(text, cachedFont);
					newSize = newTextSize.ToSize();
				}
				catch
				{
					sizeValid = false;
				}
				gx.Dispose();
				// If the old text was the widest and the new one is no wider, the true maximum is
				// no longer known without a full pass, so the size cache is dropped; for example,
				// with a maximum width of 80 set by this label, replacing it with text 50 wide
				// invalidates the cache.
				if (!sizeValid || ((newSize.Width <= oldSize.Width) && (oldSize.Width == maxSize.Width)))
				{
					sizeValid = false;
					invalidate = true;
				}
				else
				{
					// Otherwise the new text can only raise the maxima, so the cached size is
					// grown in place and the full measurement is skipped.
					if (newSize.Width > maxSize.Width)
					{
						maxSize.Width = newSize.Width;
						widestIndex = index;
						invalidate = true;
					}
					if (newSize.Height > maxSize.Height)
					{
						maxSize.Height = newSize.Height;
						tallestIndex = index;
						invalidate = true;
					}
				}
			}
			else
				invalidate = true;
			// With no ambient, or when legend invalidation is disabled by style, the cached counts
			// and sizes are still updated but no repaint is requested.
			if ((Ambient == null) || Ambient.ScaleInfo.IsStyle(ChartStyles.NoLegInvalidate))
				return;
			int repaintFlags = (int)RepaintFlags.Range;
			if (invalidate)
			{
				repaintFlags |= 4127;
				// Updating while the collection is still empty sets an extra repaint flag in
				// addition to the invalidation flags.
				if (count == 0)
					repaintFlags |= 65536;
			}
			Ambient.Repaint((RepaintFlags)repaintFlags);
		}
		void IAttributesCollection.SetName(int index, string text)
		{
			UpdateText(index, text);
		}

		///	<summary>
		///	Prepares an item for addition.
		/// </summary>
		/// <param name="item">Item to prepare.</param>
		/// <param name="index">Index of the item.</param>
		protected override void PrepareItemBeforeAdding(object item, int index)
		{
			base.PrepareItemBeforeAdding(item, index);
			ILabelStoreHost aware = item as ILabelStoreHost;
			// The item is attached to this collection before its text is recorded, and it must
			// implement ILabelStoreHost or the cast yields null.
			aware.SetOwner(this);
			UpdateText(index, aware.Text);
		}
		///	<summary>
		///	Removes the item at the specified index.
		/// </summary>
		/// <param name="index">Index of the item to remove.</param>
		public override void RemoveAt(int index)
		{
			// The text is cleared before removal so the non-empty count and cached sizes see the
			// label leave while its index is still valid. The cached widest and tallest labels
			// then move up with the labels after the removed one; removing the tallest drops the
			// size cache as removing the widest does.
			UpdateText(index, string.Empty);
			base.RemoveAt(index);
			if (tallestIndex == index)
				sizeValid = false;
			if (widestIndex > index)
				widestIndex--;
			if (tallestIndex > index)
				tallestIndex--;
		}
		///	<summary>
		///	Clears the collection.
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			ClearCount();
		}
	}

	///	<summary>
	///	Represents a base implicit class for the point attributes aware collections, such as <see cref="LegendLabelCollection"/>, <see cref="LegendKeyCollection"/> and <see cref="ConditionalAttributesCollection"/>.
	/// </summary>
	public abstract class PointAttributesAwareCollection: LabelAwareCollection, ILegendItemCollection, IRequiresAmbient
	{
		///	<summary>
		///	Initializes an instance of the <see cref="PointAttributesAwareCollection"/> class.
		/// </summary>
		/// <param name="ambient">The parent <see cref="IAmbient"/> of the collection.</param>
		/// <param name="repaintFlags">Specifies the repaint flags.</param>
		protected PointAttributesAwareCollection(IAmbient ambient, RepaintFlags repaintFlags)
			: base(ambient, true, repaintFlags)
		{
		}

		///	<see cref="IRequiresAmbient.SetAmbient"/>
		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			base.SetAmbient(ambient);
		}

		bool ILegendItemCollection.ShowInLegend { get { return !(Count == 0); } }
		int ILegendItemCollection.CountVisible()
		{
			return Count;
		}
		/// <summary>
		/// Sets up iteration over all items, in reverse when requested; the current position starts
		/// one step before the first so NextItem's pre-increment lands on it.
		/// </summary>
		void ILegendItemCollection.BeforeLoop(PaintMarkBase paint, bool reverse, bool option, ref bool result)
		{
			paint.m_firstSeries = 0;
			paint.m_lastSeries = Count - 1;
			if (reverse)
				DrawingHelpers.SwapInts(ref paint.m_firstSeries, ref paint.m_lastSeries);
			paint.m_seriesSign = reverse ? -1 : 1;
			paint.m_currentSeries = paint.m_firstSeries - paint.m_seriesSign;
		}
		void ILegendItemCollection.AfterLoop(PaintMarkBase paint)
		{
		}
		bool ILegendItemCollection.NextItem(PaintMarkBase paint, bool option, out string key, out string text, out ILegendBoxItem legendItem, out int index)
		{
			string empty = null;
			ILegendItem item = null;
			Link link = null;
			text = null;
			key = empty;
			legendItem = null;
			index = -1;
			// Iteration stops once the last item in the chosen direction has been returned.
			if (paint.m_currentSeries == paint.m_lastSeries)
				return false;
			paint.m_currentSeries += paint.m_seriesSign;
			index = paint.m_currentSeries;
			// Each legend item starts from a copy of the global attributes, so applying one item's
			// attributes never alters the shared set.
			paint.m_attributesThis = Ambient.GlobalAttributes.GetClone();
			item = (ILegendItem)this[paint.m_currentSeries];
			item.Attributes.Apply(paint.m_attributesThis);
			text = paint.m_attributesThis.text;
			legendItem = item;
			if (paint.m_modeHighlight != HighlightModes.None)
			{
				HighlightState state = paint.m_highlightManager.GetState(HighlightType.Attributes, item.Attributes);
				paint.ApplyHighlight(state);
			}
			// Only items carrying a link attribute become the current object on the graphics, for
			// hit-testing purposes.
			link = (Link)item.Attributes.GetAttribute(AttributeCode.Link, false);
			if (link != null)
				paint.m_gx.CurrentObject = item.Attributes;
			paint.CreateGDIObjects(false);
			return true;
		}
		Size ILegendItemCollection.GetTextExtent(IGraphicsEx gx, Font font, out bool measured, out Size keySize)
		{
			keySize = Size.Empty;
			return (this as ILabelCollection).GetTextExtent(gx, font, false, out measured);
		}
		bool ILegendItemCollection.GetHighlightArgs(Chart chart, int index, HighlightEventArgs args)
		{
			args.Resolver = new PointAttributesResolver(chart, ((ILegendItem)this[index]).Attributes);
			return true;
		}

		bool ILegendItemCollection.HasKeyLegends { get { return false; } }
		bool ILegendItemCollection.DrawLine(PaintMarkBase paint)
		{
			return false;
		}
		ILabelCollection ILegendItemCollection.Labels { get { return this; } }
	}

	///	<summary>
	///	Represents a collection containing conditional point attributes.
	/// </summary>
	public class ConditionalAttributesCollection: PointAttributesAwareCollection, ILegendItemCollection, IRequiresAmbient, IPersistable
	{
		PointAttributesCollection points;
		int suspendCount;
		bool showInLegend;

		///	<summary>
		///	Initializes an instance of the <see cref="ConditionalAttributesCollection"/> class.
		/// </summary>
		public ConditionalAttributesCollection(): this(null, null)
		{
		}

		internal ConditionalAttributesCollection(IAmbient ambient, PointAttributesCollection points): base(ambient, RepaintFlags.PointAttributes)
		{
			showInLegend = true;
			this.points = points;
		}

		void IPersistable.Serialize(bool saving, IPersistBase persistence)
		{
			this.Serialize(saving, persistence);
			persistence.Serialize("ShowInLegend", ref showInLegend, true);
		}

		///	<see cref="IRequiresAmbient.SetAmbient"/>
		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			base.SetAmbient(ambient);
			BindPoints();
		}

		///	<summary>
		///	Creates a new instance of a <see cref="ConditionalAttributes"/> object that persists in the collection.
		/// </summary>
		/// <returns>A new instance of the <see cref="ConditionalAttributes"/> class.</returns>
		protected override object NewItem()
		{
			return new ConditionalAttributes();
		}
		bool ILegendItemCollection.ShowInLegend
		{
			get
			{
				return showInLegend;
			}
		}
		int ILegendItemCollection.CountVisible()
		{
			// Only items with non-empty text count as visible, and none when the collection is
			// hidden from the legend.
			if (!(this as ILegendItemCollection).ShowInLegend)
				return 0;
			return (this as ILabelCollection).CountNotEmpty;
		}

		bool ILegendItemCollection.DrawLine(PaintMarkBase paint)
		{
			if ((paint.m_attributesThis.typeProp & GalleryProp.NeedPen) != 0)
				return !paint.IsFlag(AttributesFlags.Show3D);
			return false;
		}

		bool Active
		{
			get
			{
				// Matching runs only with no outstanding SuspendUpdate calls and at least one
				// condition.
				return (suspendCount == 0) && (Count > 0);
			}
		}
		
		void FindMatchingAttributes(IData data, ConditionalAttributesEventArgs args)
		{
			ConditionalAttributes current;
			int series = args.Series;
			int point = args.Point;
			int index = 0;
			// The first matching condition in collection order wins; with no match,
			// args.Attributes keeps whatever the event args were created with.
			foreach (ConditionalAttributes item in this)
			{
				current = item;
				if (current.IsVisibleFor(data, series, point))
				{
					args.Attributes = index;
					return;
				}
				index++;
			}
		}

		internal void UpdatePointAttributes(IData data, int series, int point)
		{
			int index;
			if (!Active)
				return;

			ConditionalAttributesEventArgs args = new ConditionalAttributesEventArgs(series, point);
			FindMatchingAttributes(data, args);
			((Chart)Ambient).OnConditionalAttributes(args);
			index = args.Attributes;
			series = args.Series;
			point = data.GetPointIndex(args.Point);
			// An index outside the collection, whether from no match or from a handler, clears the
			// point's attributes.
			if ((index >= 0) && (index < Count))
				points[series, point] = this[index];
			else
				points[series, point] = null;
		}

		void RepaintLegend()
		{
			Repaint(RepaintFlags.Complete & ~RepaintFlags.WholeControl);
		}

		///	<summary>
		///	Returns the <see cref="ConditionalAttributes"/> object at a specified zero-based index.
		/// </summary>
		public ConditionalAttributes this[int index]
		{
			get
			{
				return (ConditionalAttributes)base[index];
			}
		}

		///	<summary>
		///	Gets or sets a value indicating whether the attributes in the collection should be drawn in the legend box.
		/// </summary>
		public bool ShowInLegend { get { return showInLegend; } set { showInLegend = value; RepaintLegend(); } }

		///	<summary>
		///	Recalculates the collection.
		/// </summary>
		public void Recalculate()
		{
			if (!Active)
				return;
			if (Ambient == null)
				return;
			if (Ambient.ScaleInfo.m_data == null)
				return;
			// Every stored point attribute is cleared and rebuilt, so points with no match end up
			// with no conditional attributes.
			points.Clear();
			IData data = Ambient.ScaleInfo.m_data;
			int series = data.Series;
			int pointCount = data.Points;
			for (int P = 0; P < pointCount; P++)
				for (int S = 0; S < series; S++)
					UpdatePointAttributes(data, S, P);
			if (showInLegend)
				RepaintLegend();
			Repaint(RepaintFlags.Data);
		}

		internal void BindPoints()
		{
			if (Ambient == null)
				return;
			points = ((Chart)Ambient).Points;
		}
		
		///	<summary>
		///	Indicates to the <see cref="ConditionalAttributesCollection"/> instance that the next operation doesn't need to be synchronized with the set of point attributes contained in the <see cref="ConditionalAttributesCollection"/>.
		/// </summary>
		public void SuspendUpdate()
		{
			suspendCount++;
		}
		///	<summary>
		///	Indicates to the <see cref="ConditionalAttributesCollection"/> instance that synchronization with the set of point attributes can be resumed.
		/// </summary>
		public void ResumeUpdate()
		{
			// Resuming does not recalculate; call Recalculate afterwards if points need syncing.
			// Calls must pair with SuspendUpdate, since an unmatched resume leaves the count
			// non-zero.
			suspendCount--;
		}
		///	<summary>
		///	Clears the collection.
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			Repaint(RepaintFlags.Collection);
			if (points != null)
				points.Clear();
		}

		///	<summary>
		///	Removes the item at the specified zero-based index.
		/// </summary>
		/// <param name="index">Index of the item to remove.</param>
		public override void RemoveAt(int index)
		{
			base.RemoveAt(index);
			Repaint(RepaintFlags.Collection);
			// With conditions left, every point is rematched; with none, Recalculate would return
			// early, so the point attributes are cleared directly.
			if (Count > 0)
				Recalculate();
			else if (points != null)
				points.Clear();
		}

		///	<summary>
		///	Removes an item from the collection.
		/// </summary>
		/// <param name="item">Item to remove.</param>
		public void Remove(ConditionalAttributes item)
		{
			base.Remove(item);
			Repaint(RepaintFlags.Collection);
			if (Count > 0)
				Recalculate();
			else if (points != null)
				points.Clear();
		}
		
		///	<summary>
		///	Adds a range of items to the collection.
		/// </summary>
		/// <param name="items">Items to add.</param>
		public void AddRange(ConditionalAttributes[] items)
		{
			base.AddRange(items);
			Repaint(RepaintFlags.Collection);
			Recalculate();
		}
			
		///	<summary>
		///	Adds an item to the collection.
		/// </summary>
		/// <param name="item">Item to add.</param>
		public void Add(ConditionalAttributes item)
		{
			base.Add(item);
			Repaint(RepaintFlags.Collection);
			Recalculate();
		}

		///	<summary>
		///	Inserts an item into the collection.
		/// </summary>
		/// <param name="index">Position in the collection where the item should be inserted.</param>
		/// <param name="item">Item to insert.</param>
		public void Insert(int index, ConditionalAttributes item)
		{
			base.Insert(index, item);
			Repaint(RepaintFlags.Collection);
			Recalculate();
		}

		///	<summary>
		///	Copies the entire collection to a compatible one-dimensional array, starting at the specified index of the target array.
		/// </summary>
		/// <param name="items">Array to receive the items.</param>
		/// <param name="index">Index of the array where the copying should start.</param>
		public void CopyTo(ConditionalAttributes[] items, int index)
		{
			base.CopyTo(items, index);
		}
	}
}
