/*
 * Keeps one `SeriesAttributes` per chart series and feeds them to the legend and the label code.
 * `SyncWithData` resizes the list to match the data's series count. The legend walks the items in
 * a fixed order: `BeforeLoop` sets the first series, last series and step on the paint mark, and
 * each `NextItem` call steps on through `GetNextLegendText`. Inserts, removals and reordering ask
 * for a `SeriesLayout` repaint. For saving and loading, each item is keyed by its `Series` number
 * under the single index "index".
 */
using DravoTec.WinForms.Internal;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DravoTec.WinForms
{
	[TypeConverter(typeof(InstanceDescriptorConverter))]
	public sealed class SeriesAttributesCollection : LabelAwareCollection, IListPersist, ICollectionEditable, ILegendItemCollection, ILabelCollection
	{
		public SeriesAttributesCollection() : this(null)
		{
		}
		
		internal SeriesAttributesCollection(IAmbient ambient) : base(ambient, true, RepaintFlags.SeriesInfo | RepaintFlags.Main)
		{
		}

		protected override object NewItem()
		{
			return new SeriesAttributes();
		}

		/// <summary>
		/// An index at or past `Count` returns false and changes nothing; negative indexes are not
		/// checked here.
		/// </summary>
		internal bool ApplyAttributeAt(int index, AttributesBase attributes)
		{
			if (index >= Count)
			{
				return false;
			}
			return this[index].Apply(attributes);
		}

		/// <summary>
		/// Returns null, rather than throwing, for an index past the end.
		/// </summary>
		internal SeriesAttributes GetAttributesAt(int index)
		{
			if (index < Count)
			{
				return this[index];
			}
			return null;
		}

		/// <summary>
		/// Returns true only when every item actually had the attribute. On an empty collection
		/// this is 0 == 0, which is true.
		/// </summary>
		internal bool RemoveAttributeFromAll(Internal.AttributeCode code)
		{
			int removedCount = 0;
			foreach (SeriesAttributes seriesAttributes in this)
			{
				if (seriesAttributes.RemoveAttribute(code))
				{
					removedCount++;
				}
			}
			return removedCount == Count;
		}

		protected override void PrepareItemBeforeAdding(object item, int n)
		{
			// -1 means append, so it is replaced by the real position before the base class
			// prepares the item.
			if (n == -1)
			{
				n = Count;
			}
			base.PrepareItemBeforeAdding(item, n);
			if (item is SeriesAttributes)
			{
				((SeriesAttributes)item).RegisterMultiFlags();
			}
		}

		/// <summary>
		/// Grows with new items or trims from the end until the count equals `data.Series`.
		/// Example: with 5 items and 3 series, the loop runs twice, and each `RemoveAt(3)` deletes
		/// whatever item is now at index 3, leaving 3. Each removal goes through the overridden
		/// `RemoveAt` and so requests a repaint.
		/// </summary>
		internal void SyncWithData(IData data)
		{
			int count = data.Series;
			int current = Count;
			if (count == current)
			{
				return;
			}
			if (current <= count)
			{
				for (int i = current; i < count; i++)
				{
					base.Add(this.NewItem());
				}
			}
			else
			{
				for (int i = count; i < current; i++)
				{
					RemoveAt(count);
				}
			}
		}

		/// <summary>
		/// After the removal, each later item moves up one place, so its `OriginalPosition` and
		/// `Series` are lowered by one. Example: removing index 1 of 4 turns the old items 2 and 3
		/// into 1 and 2.
		/// </summary>
		internal void RemoveAtAndRenumber(int index)
		{
			RemoveAt(index);
			int i = index;
			while (i < Count)
			{
				this[i].OriginalPosition--;
				this[i].Series--;
				i++;
			}
		}

		void ICollectionEditable.EndEdit()
		{
			// In design mode, the chart's random data is given as many series as there are items
			// after an edit.
			if (Ambient.DesignMode)
			{
				((Chart)Ambient).RandomData.Series = Count;
			}
		}

		public void AddRange(SeriesAttributes[] array)
		{
			base.AddRange(array);
		}

		public void Add(SeriesAttributes series)
		{
			base.Add(series);
		}

		public new void Insert(int index, SeriesAttributes item)
		{
			base.Insert(index, item);
			// The labels from the insertion point on move down one place, and the new one was
			// recorded at the end, so the cached widest and tallest labels are measured again.
			ClearCount();
			base.Repaint(RepaintFlags.SeriesLayout);
		}

		/// <summary>
		/// Every removal, including those from `SyncWithData` and `RemoveAtAndRenumber`, requests a
		/// `SeriesLayout` repaint.
		/// </summary>
		public override void RemoveAt(int index)
		{
			base.RemoveAt(index);
			Repaint(RepaintFlags.SeriesLayout);
		}

		public new void Remove(SeriesAttributes item)
		{
			base.Remove(item);
			Repaint(RepaintFlags.SeriesLayout);
		}

		public new void CopyTo(SeriesAttributes[] items, int index)
		{
			base.CopyTo(items, index);
		}

		/// <summary>
		/// Sorts by `Series` number in ascending order.
		/// </summary>
		public void ResetOrder()
		{
			Sort(new SeriesComparer());
			Repaint(RepaintFlags.SeriesLayout);
		}

		int IListPersist.GetIndexes(out string[] names)
		{
			names = new string[]
			{
				"index"
			};
			return 1;
		}

		/// <summary>
		/// Ignores the indexes and appends, so items are loaded in the order they are read.
		/// </summary>
		void IListPersist.SetItem(int[] indexes, object item)
		{
			base.Add(item);
		}

		void IListPersist.EnumeratedItemToIndex(object item, out int[] indexes, out object value)
		{
			indexes = new int[1];
			value = item;
			if (item != null)
			{
				// A null item keeps index 0 and passes null as the value.
				indexes[0] = ((SeriesAttributes)item).Series;
			}
		}

		object IListPersist.ItemFromIndex(int[] indexes)
		{
			// At or past the end, only one new item is added before the indexer is used.
			if (indexes[0] >= Count)
			{
				Add(new SeriesAttributes());
			}
			return this[indexes[0]];
		}

		bool ILegendItemCollection.ShowInLegend
		{
			get
			{
				// Series appear in the legend only when the gallery has neither `OneSeries` nor
				// `CustomLegend` and the `EachBar` flag is off.
				return (Ambient.GlobalAttributes.typeProp & (GalleryProp.OneSeries | GalleryProp.CustomLegend)) == 0 && !Ambient.GlobalAttributes.IsFlag(AttributesFlags.EachBar);
			}
		}

		/// <summary>
		/// With no label texts, all visible series count. If some texts are empty and the visible
		/// series are a subset, or the counts differ, the walk from the first series toward the
		/// last subtracts each series with empty text. The loop stops on reaching `m_lastSeries`,
		/// so that series is not checked. Otherwise the result is the number of non-empty texts.
		/// </summary>
		int ILegendItemCollection.CountVisible()
		{
			ScaleInfoBase scaleInfo = Ambient.ScaleInfo;
			if (!HasLegends)
			{
				return scaleInfo.m_visibleSeriesCount;
			}
			int nonEmpty = ((ILabelCollection)this).CountNotEmpty;
			bool someEmpty = nonEmpty != Count;
			if (someEmpty && (scaleInfo.m_visibleSeriesCount != scaleInfo.m_seriesCount || Count != scaleInfo.m_seriesCount))
			{
				int visible = scaleInfo.m_visibleSeriesCount;
				int series = scaleInfo.m_firstSeries;
				while (series != scaleInfo.m_lastSeries)
				{
					if (string.IsNullOrEmpty(this[series].Text))
					{
						visible--;
					}
					series += scaleInfo.m_seriesSign;
				}
				return visible;
			}
			if (someEmpty)
			{
				return nonEmpty;
			}
			return scaleInfo.m_visibleSeriesCount;
		}

		bool ILegendItemCollection.HasKeyLegends
		{
			get
			{
				return false;
			}
		}

		bool ILegendItemCollection.DrawLine(PaintMarkBase paintMark)
		{
			return (paintMark.m_dwTypeProp & GalleryProp.NeedPen) != 0 && !paintMark.IsFlag(AttributesFlags.Show3D);
		}

		void ILegendItemCollection.BeforeLoop(PaintMarkBase paintMark, bool reverse, bool checkLayout, ref bool state)
		{
			// The length is synced first, so indexing by series number in `NextItem` stays within
			// the list.
			this.SyncWithData(Ambient.ScaleInfo.m_data);
			if (checkLayout && (paintMark.m_attributesThis.stacked != 0 || paintMark.m_scaleInfo.m_bHorizontal))
			{
				// With `checkLayout`, stacked or horizontal charts flip the requested order.
				reverse = !reverse;
			}
			if (reverse)
			{
				paintMark.m_firstSeries = paintMark.m_scaleInfo.m_seriesCount - 1;
				paintMark.m_lastSeries = 0;
				paintMark.m_seriesSign = -1;
			}
			else
			{
				paintMark.m_firstSeries = 0;
				paintMark.m_lastSeries = paintMark.m_scaleInfo.m_seriesCount - 1;
				paintMark.m_seriesSign = 1;
			}
			// The current series is set one step before the first, so the first step in
			// `GetNextLegendText` lands on the first series. Example: with 4 series in reverse,
			// first is 3, last is 0, the step is -1 and current is 4.
			paintMark.m_currentSeries = paintMark.m_firstSeries - paintMark.m_seriesSign;
			paintMark.m_currentPoint = -1;
		}

		void ILegendItemCollection.AfterLoop(PaintMarkBase paintMark)
		{
		}

		bool ILegendItemCollection.NextItem(PaintMarkBase paintMark, bool includeHidden, out string key, out string text, out ILegendBoxItem item, out int index)
		{
			key = null;
			text = null;
			item = null;
			index = -1;
			if (paintMark.m_currentSeries == paintMark.m_lastSeries)
			{
				return false;
			}
			bool finished;
			text = this.GetNextLegendText(ref paintMark.m_currentSeries, paintMark.m_seriesSign < 0, includeHidden, paintMark.m_lastSeries, out finished);
			if (finished)
			{
				return false;
			}
			index = paintMark.m_currentSeries;
			item = this[paintMark.m_currentSeries];
			// In detection mode, only the key, text, item and index are returned; no series is
			// selected and no GDI objects are created.
			if (paintMark.m_bDetecting)
			{
				return true;
			}
			paintMark.SelectSeries(paintMark.m_currentSeries);
			// Galleries without markers, and 3D galleries other than scatter, get a rectangle as
			// their legend mark.
			if ((paintMark.m_dwTypeProp & GalleryProp.Marker) == 0 || (paintMark.IsFlag(AttributesFlags.Show3D) && paintMark.m_attributesThis.gallery != Gallery.Scatter))
			{
				paintMark.m_attributesThis.markerShape = MarkerShape.Rect;
			}
			paintMark.SelectSeriesUIObject(paintMark.m_currentSeries);
			paintMark.CreateGDIObjects(false);
			return true;
		}

		Size ILegendItemCollection.GetTextExtent(IGraphicsEx graphics, Font font, out bool uniform, out Size extra)
		{
			extra = Size.Empty;
			// With texts, the measuring is passed to the label collection, so `uniform` comes from
			// there.
			if (this.HasLegends)
			{
				return ((ILabelCollection)this).GetTextExtent(graphics, font, true, out uniform);
			}
			uniform = true;
			// With no texts, the series mask is formatted with `Count`, the largest number it will
			// show, to get a sample width.
			string text = Ambient.GetStringFromTable("LegMask.Series");
			string sampleText = string.Format(Ambient.Culture, text, new object[]
			{
				Count
			});
			return graphics.MeasureString(sampleText, font).ToSize();
		}

		bool ILegendItemCollection.GetHighlightArgs(Chart chart, int index, Internal.Highlight.HighlightEventArgs args)
		{
			// The resolver points at this series with point index -1.
			args.Resolver = new Internal.Highlight.SeriesPointResolver(chart, index, -1, false);
			return true;
		}

		ILabelCollection ILegendItemCollection.Labels
		{
			get
			{
				return this;
			}
		}

		private bool HasLegends
		{
			get
			{
				return ((ILabelCollection)this).CountNotEmpty != 0;
			}
		}

		void ILabelCollection.Clear()
		{
			ClearText();
		}

		/// <summary>
		/// Steps from `series` in the given direction, skipping hidden series unless
		/// `includeHidden` is set. It reports `finished` when it reaches `lastSeries` before
		/// finding one. When no item has text, the result is the series mask formatted with the
		/// one-based `OriginalPosition`.
		/// </summary>
		private string GetNextLegendText(ref int series, bool reverse, bool includeHidden, int lastSeries, out bool finished)
		{
			int step;
			if (reverse)
			{
				step = -1;
			}
			else
			{
				step = 1;
			}
			finished = false;
			string result;
			for (;;)
			{
				if (series == lastSeries)
				{
					finished = true;
					return null;
				}
				series += step;
				result = this[series].Text;
				if (includeHidden || this[series].Visible)
				{
					break;
				}
			}
			if (!this.HasLegends)
			{
				string stringFromTable = Ambient.GetStringFromTable("LegMask.Series");
				result = string.Format(Ambient.Culture, stringFromTable, new object[]
				{
					this[series].OriginalPosition + 1
				});
			}
			return result;
		}

		/// <summary>
		/// Any two instances are equal whatever their contents, and the hash depends only on the
		/// type, so the two agree.
		/// </summary>
		public override bool Equals(object obj)
		{
			return obj != null && GetType().Equals(obj.GetType());
		}

		public override int GetHashCode()
		{
			return GetType().GetHashCode();
		}

		public override string ToString()
		{
			return "Series Attributes";
		}

		public SeriesAttributes this[int index]
		{
			get
			{
				return (SeriesAttributes)base[index];
			}
		}

		/// <summary>
		/// Removes the `Text` attribute from every item, then resets the cached label count.
		/// </summary>
		public void ClearText()
		{
			this.RemoveAttributeFromAll(AttributeCode.Text);
			ClearCount();
		}

		private class SeriesComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				SeriesAttributes first = (SeriesAttributes)x;
				SeriesAttributes second = (SeriesAttributes)y;
				// Subtracting the `Series` numbers gives ascending order.
				return first.Series - second.Series;
			}
		}
	}
}
