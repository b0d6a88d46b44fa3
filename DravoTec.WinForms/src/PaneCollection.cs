using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Represents a collection of Pane objects.
	/// </summary>
	/// <remarks>
	/// Collection of all Pane objects in a chart.
	/// </remarks>
	public sealed class PaneCollection: RequiresAmbientCollection, IListPersist, ICollectionEditable
	{
		/// <summary>
		/// singlePane adds one default pane at index 0. Clear, RemoveAt, Remove and Insert protect
		/// that position.
		/// </summary>
		internal PaneCollection( IAmbient ambient, bool singlePane ) : base(ambient, true, RepaintFlags.AXES_LABELSSCALEAREAS | RepaintFlags.DATALEGEND_ADORNMENTS | RepaintFlags.SERIES_LABEL_ADORNMENT | RepaintFlags.TITLE_ADORNMENTSHEIGHT)
		{
			if(singlePane)
				base.Add( NewItem() );
		}
		internal PaneCollection( IAmbient ambient ) : this( ambient, true ) {}
		#region IListPersist
		int IListPersist.GetIndexes(out string[] indexNames)
		{
			indexNames = new string[]{"index"};
			return 1;
		}
		void IListPersist.SetItem(int[] indexes, object item)
		{
			Add((Pane)item);
		}
		void IListPersist.EnumeratedItemToIndex(object item, out int[] indexes, out object itemData)
		{
			indexes = new int[1];
			itemData = item;
			if(item != null)
				indexes[0] = ((Pane)item).Index;
		}
		object IListPersist.ItemFromIndex(int[] indexes)
		{
			int index = indexes[0];
			// A loaded index past the end appends one new pane, so indexes are expected to arrive
			// in order. A gap of more than one makes this[index] throw.
			if(index >= Count)
				Add(new Pane());
			return this[index];
		}
		#endregion
		#region ICollectionEditable
		void ICollectionEditable.EndEdit()
		{
			// Series whose pane was removed during editing fall back to a null pane.
			foreach(SeriesAttributes sa in ((Chart)Ambient).Series)
				if(IndexOf(sa.Pane) == -1)
					sa.Pane = null;
		}
		#endregion
		#region overrides
		/// <summary>creates a new Pane</summary>
		/// <returns>a new Pane</returns>
		protected override object NewItem()
		{
			return new Pane(Ambient);
		}
		#endregion
		/// <summary>
		/// Calculates the combined rectangle of all panes
		/// </summary>
		internal void CalculateBounds(ScaleInfoBase scaleInfo, IGraphicsEx iGraphicsEx, RepaintFlags flags, ref Rectangle paneRect)
		{
            Rectangle rcPanesRect = paneRect;
            
            foreach (Pane pane in this)
            {
                Rectangle paneBounds = paneRect;
                pane.PaintAxes(scaleInfo, iGraphicsEx, flags, ref paneBounds);
                // Each coordinate is maximized on its own, so the result can combine values from
                // different panes.
                rcPanesRect.X = Math.Max(rcPanesRect.X, paneBounds.X);
                rcPanesRect.Y = Math.Max(rcPanesRect.Y, paneBounds.Y);
                rcPanesRect.Width = Math.Max(rcPanesRect.Width, paneBounds.Width);
                rcPanesRect.Height = Math.Max(rcPanesRect.Height, paneBounds.Height);
            }

			DrawingHelpers.CopyRectangle(out paneRect, ref rcPanesRect);
		}
		/// <summary>
		/// Calculate pane rectangles
		/// </summary>
		internal void LayoutPanes( ScaleInfoBase scaleInfo, IGraphicsEx iGraphicsEx, int width, int height )
		{
			int fixedSizes = 0, nfixedsizes = 0;
			double proportion = 0;
			bool first = true;
			foreach(Pane pane in this)
			{
				if( pane.Visible )
				{
					pane.UpdateTitleDock( scaleInfo );
					// Only the first visible pane is told it is first, since that affects how
					// ComputeSize measures it.
					fixedSizes += pane.ComputeSize( scaleInfo, iGraphicsEx, first );
					proportion += pane.Proportion;
					first = false;
				}
			}
			
			// Fixed sizes such as titles and axes are subtracted first, and the rest is shared by
			// proportion among visible panes.
			int available = height - fixedSizes;
			// With no height there is nothing to share, so the offsets of every pane are reset.
			if( height > 0 )
			{
				// relative proportions available
				double p = proportion;
				foreach(Pane pane in this)
					if( pane.Visible )
					{
						pane.ComputeOffsets( available, p, proportion, ref nfixedsizes, ref fixedSizes );
						p -= pane.Proportion;
					}
			}
			else
			{
				foreach(Pane pane in this)
					pane.ResetOffsets();
			}

			foreach(Pane pane in this)
				pane.DrawAxes( scaleInfo, iGraphicsEx, width, height );
		}
		internal AxisPaint GetAxisPaint( SeriesMarkPainter dim, Rectangle[] aaDim, AxisPaint axisPaint )
		{
			Rectangle[] dims = new Rectangle[aaDim.Length];
			aaDim.CopyTo(dims,0);
			Rectangle[] dimsCur = new Rectangle[aaDim.Length];
			AxisPaint axisPaintCur = AxisPaint.None;
            foreach (Pane pane in this)
            {
                // Each pane starts from the original dimensions, not from what the previous pane
                // changed.
                dims.CopyTo(dimsCur, 0);
                axisPaintCur |= pane.ResolveAxisPaint(dim, dimsCur, axisPaint);
                // The larger rectangles from each pane are merged back into aaDim.
                DrawingHelpers.CopyLargerRectangles(aaDim, dimsCur);
            }

			return axisPaintCur;
		}
		internal void PaintAdornments(SeriesMarkPainter em, IAdornment adornment, bool precedence)
		{
			foreach(Pane pane in this)
				pane.PaintBackground( em, adornment, precedence );
		}
		internal IUIObject FindUIObject( SeriesMarkPainter dim, Rectangle [] aaDim, int X, int Y, bool fTest )
		{
			IUIObject uiobject = null;
			IUIObject tuiobject = null;
			foreach(Pane pane in this)
            {
                // The first pane in collection order that reports a hit wins.
                if ((tuiobject = pane.HitTest(dim, aaDim, X, Y, fTest)) != null)
                {
                    uiobject = tuiobject;
                    break;
                }
            }

			return uiobject;
		}
		/// <summary>
		/// Gets the track object for the border between two panes at a given pixel
		/// </summary>
		/// <param name="x">pixel x</param>
		/// <param name="y">pixel y</param>
		/// <returns>a track object or null if none is found</returns>
		internal PaneSplitterTrack GetSplitterTrack(int x, int y)
		{
			if(!Ambient.ScaleInfo.m_rcChart.Contains(new Point(x,y)))
				return null;

			bool paneTracking = Ambient.ScaleInfo.m_bHorizontal;
			Pane paneFocus = null;
			
			foreach(Pane pane in this)
			{
				Rectangle rect = pane.BoundingRectangle;
				// A point inside any pane is not on a border, so no splitter is returned.
				if(rect.Contains(x,y))
					return null;
				if(paneFocus != null)
				{
					if(paneTracking)
					{
						// The first pane beyond the point in the tracking direction, with the
						// point inside its cross extent, makes the border with the previous pane.
						if(rect.X < x && y > rect.Y && y < rect.Bottom)
							return new PaneSplitterTrack(paneFocus, pane, paneTracking);
					}
					else if(rect.Y > y && x > rect.X && x < rect.Right)
						return new PaneSplitterTrack(paneFocus, pane, paneTracking);
				}
				paneFocus = pane;
			}
			
			return null;
		}
		/// <summary>
		/// Returns the type name.
		/// </summary>
		public override string ToString()
		{
			return "Panes";
		}
		/// <summary>
		/// Gets a Pane by index
		/// </summary>
		public new Pane this[int index]
		{
			get { return (Pane)base[index]; }
		}
		/// <summary>
		/// Finds a Pane object that supports the specified point
		/// </summary>
		public Pane HitTest(int x, int y)
		{
			Pane paneFocus = null;

            foreach (Pane pane in this)
            {
                Rectangle rect = pane.BoundingRectangle;
                // The first pane whose rectangle contains the point is returned; null if there is
                // none.
                if (rect.Contains(x, y))
                {
                    paneFocus = pane;
                    break;
                }
            }

			return paneFocus;
		}
		/// <summary>
		/// Removes all Pane objects from the collection
		/// </summary>
		public override void Clear()
		{
			// Pane 0 is kept across Clear, so the collection never becomes empty; this[0] throws
			// if it already is.
			Pane defaultPane = this[0];
			base.Clear ();
			base.Add(defaultPane);
		}
		/// <summary>
		/// Removes the Pane object at the specified index
		/// </summary>
		/// <param name="index">zero-based index</param>
		public override void RemoveAt(int index)
		{
			// Index 0 is never removed, so the default pane always stays.
			if(index != 0)
				base.RemoveAt (index);
		}
		/// <summary>
		/// Inserts one or more Pane objects at the end of the collection.
		/// </summary>
		/// <param name="items">one or more Pane objects</param>
		public void AddRange(Pane[] items)
		{
            foreach (Pane item in items)
                Add(item);
		}
		/// <summary>
		/// Inserts one Pane object at the end of the collection
		/// </summary>
		public void Add(Pane pane)
		{
			// A pane whose Index is 0 replaces the default pane instead of being appended.
			if(pane.Index == 0)
				base[0] = pane;
			else
				base.Add ( pane );
		}
		/// <summary>
		/// Inserts a Pane object at the specified position
		/// </summary>
		/// <param name="index">zero-based index position</param>
		/// <param name="pane">Pane to insert</param>
		public void Insert(int index, Pane pane)
		{
			// Nothing is inserted ahead of the default pane; index 0 is moved to 1.
			if(index == 0)
				index = 1;
			base.Insert ( index, pane );
		}
		/// <summary>
		/// Copies the entire collection to a one-dimensional array, starting at the specified target index
		/// </summary>
		public void CopyTo(Pane[] items, int index)
		{
			base.CopyTo (items,index);
		}
		/// <summary>
		/// Removes the specified Pane from the collection
		/// </summary>
		public void Remove(Pane pane)
		{
			if(pane.Index != 0)
				base.Remove (pane);
		}
	}
	/// <summary>
	/// Pane border track operation
	/// </summary>
	internal class PaneSplitterTrack: IUIObjectTrack
	{
		int xy;
		Pane m_paneUpper;
		Pane m_paneLower;
		Rectangle rcBounds;
		double sum;
		bool horizontal;

		internal PaneSplitterTrack( Pane upperPane, Pane lowerPane, bool horizontal)
		{
			m_paneUpper = upperPane;
			m_paneLower = lowerPane;

			// The combined proportion and the union rectangle are fixed at creation; dragging only
			// redistributes this total between the two panes.
			sum = m_paneUpper.Proportion+m_paneLower.Proportion;
			rcBounds = Rectangle.Union(upperPane.BoundingRectangle,lowerPane.BoundingRectangle);
			this.horizontal = horizontal;
		}

		#region IUIObjectTrack members
		public HitType HitType
		{ get { return HitType.None; } }
		public object ContextData
		{ get { return null; } }
		public string GetString(UIString nString)
		{
			return null;
		}
		public object GetValue(UIValue nValue)
		{
			return null;
		}
		public int GetCommandMenu()
		{
			return -1;
		}
		public void OnCommandEvent(object objSender, CommandsEventArgs command, ref bool changed)
		{
		}
		public bool MouseTrack(int x, int y)
		{
			return true;
		}
		public UITrackDirection BeginMouseTrack(int x, int y)
		{
			xy = y;
			return UITrackDirection.Down;
		}
		public void MouseTracking(int x, int y)
		{
			double relative;
			if (!horizontal)
			{
				if (y < rcBounds.Y)
					y = rcBounds.Y;
				else if (y > rcBounds.Bottom)
					y = rcBounds.Bottom;
				// Vertical layout maps the offset from the top of the union rectangle linearly
				// onto the sum. With sum 2, a height of 200 and y 50 below the top, the result is
				// 0.5.
				relative = (y - rcBounds.Y) * sum / rcBounds.Height;
			}
			else
			{
				if (x < rcBounds.X)
					x = rcBounds.X;
				else if (x > rcBounds.Right)
					x = rcBounds.Right;
				// Horizontal layout tracks along x and measures from the right edge, so the
				// pointer at the left edge gives the upper pane the whole sum. With sum 2 and a
				// width of 200, x at 50 past the left edge gives 2 - 50*2/200 = 1.5.
				relative = sum - (x - rcBounds.X) * sum / rcBounds.Width;
			}
			// Clamping to 1%..99% of the sum keeps either pane from collapsing to zero. With sum 2
			// the upper pane stays within 0.02..1.98.
			relative = Math.Min(Math.Max(relative, sum * 0.01), sum * 0.99);
			m_paneUpper.Proportion = relative;
			// The lower pane takes the remainder, so the two proportions always add up to the sum
			// captured when the drag began.
			m_paneLower.Proportion = sum - m_paneUpper.Proportion;
		}
		public void EndMouseTrack(int x, int y)
		{
		}
		#endregion
	}
}
