/*
 * Defines a title that docks to a chart edge, defaulting to the top, and the collection that holds
 * such titles. Setting Dock recomputes the margin, and toggling PlotAreaOnly flips a flag bit and
 * repaints. The collection keeps a frame ambient, passes it to every title it already holds when
 * it changes, and gives it to each title as it is added. Its internal helpers walk the titles in
 * order for layout, highlight reset, hit testing and lookup by dock.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using DravoTec.WinForms;
using DravoTec.WinForms.Adornments;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	[ DefaultProperty("Text"),
	  TypeConverter( typeof( InstanceDescriptorConverter ) )
	]
	public class TitleDockable : Title
	{
		public TitleDockable()
		{
		}

		public TitleDockable( string text ) : this()
		{
			Text = text;
		}

        protected override DockArea DefaultDock
        {
            get
            {
                return DockArea.Top;
            }
        }

		[ EldevexDescription("TitleDockable.DockArea"),
		DefaultValue(DockArea.Top),
		NotifyParentProperty(true)]
		public new DockArea Dock
		{
			set
			{
				base.Dock = value;
                // UpdateMargin runs after the base setter, so the margin is computed for the new
                // dock area rather than the old one.
                UpdateMargin();
			}
			get
			{
				return base.Dock;
			}
		}

        [ EldevexDescription("TitleDockable.PlotAreaOnly"),
		DefaultValue(true),
		NotifyParentProperty(true)]
        public bool PlotAreaOnly
        {
            set
            {
                // PlotAreaOnly is one bit in Flags, so setting or clearing it leaves the other
                // title flags untouched; Repaint runs on every set, even when the value did not
                // change.
                if (value)
                    Flags |= TitleFlags.PlotAreaOnly;
                else
                    Flags &= ~TitleFlags.PlotAreaOnly;
                Repaint();
            }
            get
            {
                return (Flags & TitleFlags.PlotAreaOnly) != 0;
            }
        }
    }

	public sealed class TitleCollection : RequiresAmbientCollection, IRequiresFrameAmbient
    {
        /// <summary>
        /// Frame ambient handed to titles; while it is null, added items receive none.
        /// </summary>
        IFrameAmbient adc;

        public TitleCollection() : this(null)
        {
        }

        public TitleCollection(IAmbient ambient) : base(ambient, true, (RepaintFlags)559)
        {
        }

        void IRequiresFrameAmbient.SetAmbient(IFrameAmbient value)
        {
            adc = value;
            foreach (object i in this)
                AmbientUtils.SetFrameAmbient(i, value);
        }

        protected override void SetAmbient(IAmbient ambient)
        {
            base.SetAmbient(ambient);
            // An ambient that does not implement IFrameAmbient clears adc, so titles added later
            // get no frame ambient until one is set again.
            adc = ambient as IFrameAmbient;
        }

        protected override void PrepareItemBeforeAdding(object item, int index)
        {
            if (adc != null)
                AmbientUtils.SetFrameAmbient(item, adc);
            base.PrepareItemBeforeAdding(item, index);
        }

        protected override object NewItem()
        {
            return new TitleDockable();
        }

        internal void ResetHighlight(SeriesMarkPainter context, Rectangle[] plotAreas)
        {
            if (Count == 0)
                return;
            foreach (TitleDockable td in this)
            {
                Rectangle rect = Rectangle.Empty;
                // Each title is repainted in the Normal highlight state, starting from an empty
                // rectangle.
                td.Paint(context, plotAreas, ref rect, false, HighlightState.Normal);
            }
        }

        internal int CountLayoutItems(IGraphicsEx gfx, RepaintFlags flags, ref Rectangle ca)
        {
            int repaintCount = 0;
            // ca is passed by reference to every Layout call, so each title receives the area as
            // the titles before it left it, and repaintCount adds up across all of them.
            foreach (TitleDockable i in this)
                if (i != null)
                    i.Layout(gfx, flags, ref ca, ref repaintCount);
            return repaintCount;
        }


        internal TitleDockable FindByDockAndFlags(DockArea Dock, TitleFlags Flags)
        {
            foreach (TitleDockable td in this)
            {
                if (td.Dock != Dock)
                    continue;
                // A title is skipped if it shares any bit with Flags; with Flags zero, the first
                // title on that dock is returned.
                if ((td.Flags & Flags) != 0)
                    continue;
                return td;
            }
            return null;
        }

        internal IUIObject HitTest(SeriesMarkPainter painter, Rectangle[] PlotAreas)
        {
            if (Count == 0)
                return null;
            foreach (TitleDockable i in this)
            {
                Rectangle rect = Rectangle.Empty;
                // Titles are tried in collection order, and the first one the painter reports as
                // detected is returned.
                i.Paint(painter, PlotAreas, ref rect, false, HighlightState.Normal);
                if (painter.DetectCheck())
                    return i;
            }
            return null;
        }

        new public TitleDockable this[int index]
        {
            get
            {
                return (TitleDockable)base[index];
            }
        }

		public void AddRange(TitleDockable[] items)
		{
			base.AddRange(items);
		}

		public void Add(TitleDockable title)
		{
			base.Add(title);
		}

		public void Insert(int index, TitleDockable title)
		{
			base.Insert(index, title);
		}

		public void CopyTo(TitleDockable[] items, int index)
		{
			base.CopyTo(items, index);
		}
	}
}
