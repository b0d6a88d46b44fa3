/*
 * Maintains an ordered list of dockable bars inside a frame, lays them out around a border
 * adornment, paints border, background and bars, and renders the whole frame to a bitmap or
 * metafile. LayoutFrame is the core of layout: the border shrinks the outside rectangle, each
 * visible bar lays out through one shared BarLayoutEventArgs, and the frame client is then told
 * the result through LayoutClient. Paint reads the rectangles and m_flags bits that layout leaves
 * behind, so a layout has to come before painting. Off-screen rendering calls BeginPaint, DoPaint
 * and EndPaint in that order: lay out, paint, then lay out again with reset flags.
 */
namespace DravoTec.WinForms.Internal {
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.Windows.Forms;
    using System.Collections;

    public abstract class DockableFrameCore : IPersistable, IFrame {
        IFrameClient m_frameClient;
        /// <summary>
        /// Per-side ExternalGap of the visible bars, rebuilt by RecalcGaps on each layout pass; a
        /// change from the previous pass sends the client a PreLayout call.
        /// </summary>
        RECT m_rGaps = new RECT();
        /// <summary>
        /// Set to the frame client cast as IAdornmentHost, so it is null when the client does not
        /// implement that interface.
        /// </summary>
        IAdornmentHost m_host;
        IAdornment m_adornment, m_adornmentBack;
        /// <summary>
        /// Rectangle the background adornment lays out into and the border is drawn into by Paint:
        /// the outside rectangle, or the first draw rectangle the bars report.
        /// </summary>
        Rectangle m_rcInside;
        /// <summary>
        /// Background rectangle filled in by the border adornment's layout and painted when no
        /// border is present.
        /// </summary>
        Rectangle m_rcBack;
        Point m_ptOrigin = new Point(0, 0);
        FrameFlags m_flags;
        /// <summary>
        /// Inside rectangle: a NoVisible layout copies all of e.m_rect, while a normal layout
        /// copies only its Size and keeps the location.
        /// </summary>
        Rectangle m_rect;
        /// <summary>
        /// Counter rather than a flag; any nonzero value makes LayoutFrame return at once.
        /// </summary>
        int m_nIgnoreLayout;

        /// <summary>
        /// Title registered by AddObjectToShow; painting clears its flags and, on
        /// ReleaseTitle(true), drops the reference.
        /// </summary>
        Title m_objectToShow;
        
        //members
        protected ArrayList m_bars = new ArrayList();

        public DockableFrameCore(IFrameClient frameClient) {
            m_frameClient = frameClient;
            m_host = frameClient as IAdornmentHost;
        }
        abstract public Rectangle OutsideRectangle { get; set; }

        public abstract void PostAdd(IDockableBar bar);
        
        #region IDisposable
        /// <summary>
        /// IgnoreLayout is raised before the adornments are disposed, so later layout requests do
        /// nothing instead of using them.
        /// </summary>
        public void Dispose() {
            IgnoreLayout++;
            if (m_adornment != null) {
                m_adornment.Dispose();
                m_adornment = null;
            }
            
            if (m_adornmentBack != null) {
                m_adornmentBack.Dispose();
                m_adornmentBack = null;
            }
        }
        #endregion
        

        public IAdornment Border {
            get {
                return m_adornment;
            }
            // Attaches the host, refreshes the DoesPartialBorder flag from the new border's flags,
            // then asks the host for a full relayout.
            set {
                m_adornment = value;
                if (m_adornment != null)
                    m_adornment.Host = m_host;
                GetAdornmentInfo(m_adornment);
                m_host.RecalcLayout(true);
            }
        }
        public IAdornment Background {
            get {
                return m_adornmentBack;
            }
            // Only lays the new background out into the current m_rcInside and m_rcBack; unlike
            // Border it sets no Host and requests no relayout.
            set {
                m_adornmentBack = value;
                if (m_adornmentBack != null)
                    m_adornmentBack.RecalcLayout(AdornmentItem.Background, ref m_rcInside, ref m_rcBack, 0);
            }
        }
        public IFrameAmbient Ambient{ get { return m_frameClient; } }
        public bool FullBorder { get { return (m_flags & FrameFlags.FullBorder) != 0; } }
        public bool HasSize { 
            get { return (m_flags & FrameFlags.HasSize) != 0; }
            // Until this is set, LayoutFrame does no layout and only remembers that a full layout
            // is pending.
            set {
                if (value)
                    m_flags |= FrameFlags.HasSize;
                else
                    m_flags &= ~FrameFlags.HasSize;
            }
        }
        public int IgnoreLayout { get { return m_nIgnoreLayout; } set { m_nIgnoreLayout = value; } }
        public Point Origin { get { return m_ptOrigin; } }
        public Rectangle InsideRectangle { get { return m_rect; } }
        public RECT Gaps { get { return m_rGaps; } }
        
        public IAdornment GetAdornmentInfo(ref AdornmentInfo info) {
            m_frameClient.GetAdornmentInfo(ref info);
            return m_adornment;
        }
        
        public void RecalcLayout(IGraphicsEx gx, LayoutFlag flags) {
            Rectangle rect = OutsideRectangle;
            LayoutFrame(gx, flags, ref rect);
        }

        /// <summary>
        /// Border, bars and client are laid out in that order because each step narrows the
        /// rectangle the next one sees: the border cuts rect, the bars adjust it through e, and the
        /// client receives the result.
        /// </summary>
        internal void LayoutFrame(IGraphicsEx gx, LayoutFlag flags, ref Rectangle rect) {
            if (m_nIgnoreLayout != 0) return;

            IAdornment adornment = m_adornment;
            // A FullLayout request made before the frame has a size is kept as LayoutPending, so
            // the first sized pass still refreshes the partial-border flag.
            if ((m_flags & FrameFlags.HasSize) == 0) {
                if ((flags & LayoutFlag.FullLayout) != 0)
                    m_flags |= FrameFlags.LayoutPending;
                return;
            }

            if (rect.Width == 0 || rect.Height == 0) return;

            // BuiltinBorder swaps in a temporary SimpleBorder for this pass only, leaving
            // m_adornment untouched, and forces a full layout so the partial-border flag is taken
            // from that border.
            if ((flags & LayoutFlag.BuiltinBorder) != 0) {
                adornment = CreateDefaultBorder();
                flags |= LayoutFlag.FullLayout;
            }

            if ((flags & LayoutFlag.FullLayout) != 0 || (m_flags & FrameFlags.LayoutPending) != 0) {
                m_flags &= ~FrameFlags.LayoutPending;
                GetAdornmentInfo(adornment);
            }

            // The old gaps are copied before RecalcGaps so the client gets PreLayout only when a
            // bar's gap actually changed.
            RECT rGaps = m_rGaps;
            RecalcGaps();
            bool bPartialBorder = (m_flags & FrameFlags.DoesPartialBorder) != 0;
            // With a partial border, bCalcDraw starts true, so no bar can replace m_rcInside.
            bool bCalcDraw = bPartialBorder;
            m_rcInside = rect;
            m_rcBack = rect;
            // Mode 0 shrinks rect to the area left for bars and fills m_rcBack.
            if (adornment != null)
                adornment.RecalcLayout(AdornmentItem.Border, ref rect, ref m_rcBack, 0);

            BarLayoutEventArgs e = new BarLayoutEventArgs(adornment, m_host, ref rect, gx, flags);
            e.m_rectBack = m_rcBack;
            if (bPartialBorder)
                e.m_bFixDraw = false;

            if (!m_rGaps.Equals(rGaps))
                m_frameClient.LayoutClient(e, LayoutClientState.PreLayout);

            if ((flags & LayoutFlag.IgnoreBars) == 0) {
                foreach (IDockableBar bar in m_bars) {
                    if (bar == null) continue;
                    if (!bar.Visible) continue;
                    if (!bar.PaintTest((PaintBar)flags)) continue;
                    bar.RecalcLayout(e);
                    // Only the first bar that leaves e.m_bCalcDraw false supplies m_rcInside from
                    // e.m_rectDraw; later bars cannot override it.
                    if (!bCalcDraw && !e.m_bCalcDraw) {
                        bCalcDraw = true;
                        m_rcInside = e.m_rectDraw;
                    }
                }
            }

            // If the bars left the draw rectangle still to be calculated, the event args compute
            // it and that becomes m_rcInside.
            if (!bPartialBorder && e.m_bCalcDraw) {
                e.RecalculateLayout();
                bCalcDraw = true;
                m_rcInside = e.m_rectDraw;
            }

            // For print-like passes with no draw rectangle, the inside is the bars' final
            // rectangle, and the border lays out again in mode 1 over it.
            if ((flags & LayoutFlag.PrintLike) != 0 && !bPartialBorder && !bCalcDraw) {
                Rectangle rInside = e.m_rect;
                m_rcInside = e.m_rect;
                if (adornment != null)
                    adornment.RecalcLayout(AdornmentItem.Border, ref e.m_rect, ref rInside, 1);
            }

            // FullBorder means the border is drawn by Paint over m_rcInside; when it is clear,
            // PaintInClient draws the border behind the client instead.
            if (bCalcDraw)
                m_flags |= FrameFlags.FullBorder;
            else
                m_flags &= ~FrameFlags.FullBorder;

            if (m_adornmentBack != null)
                m_adornmentBack.RecalcLayout(AdornmentItem.Background, ref m_rcInside, ref m_rcBack, 0);

            m_ptOrigin = e.m_rect.Location;
            // NoVisible passes, used by BeginPaint, report LayoutPaint without repainting; normal
            // passes report Layout and repaint.
            if ((flags & LayoutFlag.NoVisible) != 0) {
                m_frameClient.LayoutClient(e, LayoutClientState.LayoutPaint);
                m_rect = e.m_rect;
            }
            else {
                m_frameClient.LayoutClient(e, LayoutClientState.Layout);
                m_frameClient.Repaint();
                m_rect.Size = e.m_rect.Size;
            }
        }

        /// <summary>
        /// Returns the input flags, minus BackgroundDone when PaintContents was requested, and
        /// leaves r set to m_rect; r holds the border rectangle only while the bars are painted.
        /// </summary>
        public PaintBar Paint(IGraphicsEx gx, ref Rectangle r, PaintBar paintBarBase) {
            PaintInfo paintInfo = new PaintInfo();
            paintInfo.gx = gx;
            paintInfo.rMain = m_rect;
            bool bPartialBorder = (m_flags & FrameFlags.DoesPartialBorder) != 0;
            IAdornment adornment = m_adornment;

            // When printing or exporting without KeepBorder, a border lacking the
            // TraditionalBorder flag is replaced for this call by a default SimpleBorder that is
            // treated as partial.
            if ((paintBarBase & PaintBar.KeepBorder) == 0 && (paintBarBase & (PaintBar.Print | PaintBar.Export)) != 0
                && adornment != null && (adornment.Flags & AdornmentFlags.TraditionalBorder) == 0) {
                adornment = CreateDefaultBorder();
                bPartialBorder = true;
            }

            // With PaintContents, BackgroundDone is added to the flags that reach the bars; it is
            // stripped again from the value returned.
            if ((paintBarBase & PaintBar.PaintContents) != 0)
                paintBarBase |= PaintBar.BackgroundDone;

            PaintBar paintBar = paintBarBase;
            paintInfo.adornment = adornment;
            m_frameClient.GetAdornmentInfo(ref paintInfo.adornmentInfo);
            Color clrBack = paintInfo.adornmentInfo.clrBack;
            IAdornment adornmentBack = paintInfo.adornmentInfo.adornmentBack;
            paintInfo.adornmentBack = adornmentBack;

            if ((paintBarBase & PaintBar.PaintContents) != 0) {
                paintBar &= ~PaintBar.BackgroundDone;
                paintInfo.paintBar = paintBarBase | PaintBar.Bars;
                if (m_objectToShow != null)
                    ReleaseTitle(true);
                // With no border, the background is painted straight into m_rcBack; with a partial
                // border, mode 1 layout over r yields the back rectangle and offset, painted
                // behind the client.
                if (adornment == null)
                    DrawingHelpers.PaintAdornment(ref paintInfo, ref m_rcBack, m_adornmentBack, clrBack);
                else if (bPartialBorder) {
                    paintInfo.adornmentInfo.rBack = r;
                    Rectangle rBorder = r;
                    adornment.RecalcLayout(AdornmentItem.Border, ref rBorder, ref paintInfo.adornmentInfo.rBack, 1);
                    paintInfo.adornmentInfo.ptOffset = paintInfo.adornmentInfo.rBack.Location;
                    paintInfo.paintBar |= PaintBar.BehindClient | PaintBar.PartialBorder;
                    DrawingHelpers.PaintAdornment(ref paintInfo, ref m_rcBack, m_adornmentBack, clrBack);
                    paintInfo.paintBar &= ~(PaintBar.BehindClient | PaintBar.Beginning);
                }
            }

            // The public DoPaint always passes Border, so the border is drawn whenever painting
            // goes through it; r then becomes m_rcInside.
            if ((m_flags & FrameFlags.FullBorder) != 0 || (paintBarBase & PaintBar.Border) != 0) {
                paintInfo.adornmentInfo.clrBack = clrBack;
                paintInfo.adornmentInfo.bNoBack = bPartialBorder;
                if (bPartialBorder)
                    paintInfo.adornmentInfo.adornmentBack = adornmentBack;
                paintInfo.adornmentInfo.dockBorder = 0;
                r = m_rcInside;
                if (adornment != null)
                    adornment.Draw(AdornmentItem.Border, paintInfo.gx, ref r, ref paintInfo.adornmentInfo, ref paintInfo);
            }

            // Here only ObjectInvalid is cleared and the title is kept, unlike the release during
            // background painting.
            if (m_objectToShow != null)
                ReleaseTitle(false);

            // Bars always receive KeepBorder, and PartialBorder as well when the border is
            // partial.
            paintInfo.paintBar = paintBarBase | PaintBar.Bars | PaintBar.KeepBorder;
            if (bPartialBorder)
                paintInfo.paintBar |= PaintBar.PartialBorder;

            paintInfo.r = r;
            DoPaint(paintBarBase, ref paintInfo);
            r = m_rect;
            return paintBar;
        }

        /// <summary>
        /// Bars are filtered with the caller's flags, but each bar paints with paintInfo.paintBar.
        /// </summary>
        private void DoPaint(PaintBar paintBar, ref PaintInfo paintInfo) {
            if ((paintBar & PaintBar.NoBars) != 0) {
                return;
            }
            foreach (IDockableBar bar in m_bars) {
                if (bar == null) continue;
                if (!bar.Visible) continue;
                if (bar.PaintTest(paintBar)) {
                    bar.Paint(paintInfo.paintBar, ref paintInfo);
                }
            }
        }

        /// <summary>
        /// Unlike layout and paint, invisible bars get the event too; only null or non-bar entries
        /// are skipped.
        /// </summary>
        public void SendBarEvent(BarEvent barEvent, object objParam) {
            foreach (object obj in m_bars) {
                IDockableBar bar = obj as IDockableBar;
                if (bar == null) continue;
                bar.BarEvent(barEvent, objParam);
            }
        }
        /// <summary>
        /// The ambient is set before insertion and AddToFrame runs after it; no relayout is
        /// triggered here.
        /// </summary>
        public virtual void Add(IDockableBar bar, bool bDesignMode) {
            AmbientUtils.SetFrameAmbient(bar, m_frameClient);
            int position = GetBarPosition(bar);
            if (position == -1)
                m_bars.Add(bar);
            else
                m_bars.Insert(position, bar);
            bar.AddToFrame(this);
        }

        /// <summary>
        /// Relayout runs with no graphics object, as a full layout.
        /// </summary>
        public virtual void RemoveBar(IDockableBar bar) {
            m_bars.Remove(bar);
            RecalcLayout(null, LayoutFlag.FullLayout);
        }

        /// <summary>
        /// Both parameters are ignored; the list is emptied and the frame relaid out.
        /// </summary>
        public virtual void DeleteAll(bool disposing, object controlMain) {
            m_bars.Clear();
            RecalcLayout(null, LayoutFlag.FullLayout);
        }

        /// <summary>
        /// Draws the border behind the client into r only when the last layout did not flag
        /// FullBorder.
        /// </summary>
        public virtual PaintBar PaintInClient(IGraphicsEx gx, ref Rectangle r, PaintBar paint) {
            if ((m_flags & FrameFlags.FullBorder) == 0 && m_adornment != null) {
                PaintInfo paintInfo = new PaintInfo();
                paintInfo.gx = gx;
                paintInfo.paintBar = paint | PaintBar.BehindClient;
                GetAdornmentInfo(ref paintInfo.adornmentInfo);
                if (m_objectToShow != null)
                    ReleaseTitle(true);
                m_adornment.Draw(AdornmentItem.Border, gx, ref r, ref paintInfo.adornmentInfo, ref paintInfo);
            }
            return paint;
        }

        #region IPersistable Members

        /// <summary>
        /// Stream format: a _Pos value of 1 followed by _Contents for each non-null bar, a
        /// terminating _Pos of 0, then _Adornment and _AdornmentBack.
        /// </summary>
        void IPersistable.Serialize(bool bStoring, IPersistBase persistBase) {
            short sPos = 1;
            if (bStoring) {
                foreach (IDockableBar bar in m_bars) {
                    if (bar == null) continue;
                    persistBase.Serialize("_Pos", ref sPos, 0);
                    persistBase.Serialize("_Contents", bar, null, ObjFlags.STOREFULLTAGS);
                }
                sPos = 0;
                persistBase.Serialize("_Pos", ref sPos, 0);
            }else {
                // Bars are read until a _Pos of 0 and re-added through Add, so ZOrder placement is
                // applied again on load.
                while (true) {
                    persistBase.Serialize("_Pos", ref sPos, 0);
                    if (sPos == 0)
                        break;
                    IDockableBar bar = (IDockableBar)persistBase.Serialize("_Contents", null, null, ObjFlags.STOREFULLTAGS);
                    Add(bar, false);
                }
            }

            m_adornment = (IAdornment)persistBase.Serialize("_Adornment", m_adornment, null, ObjFlags.STOREFULLTAGS);
            m_adornmentBack = (IAdornment)persistBase.Serialize("_AdornmentBack", m_adornmentBack, null, ObjFlags.STOREFULLTAGS);
            // After loading, the border is reattached to the host and the partial-border flag
            // refreshed; no layout is requested.
            if (!bStoring) {
                if (m_adornment != null)
                    m_adornment.Host = m_host;
                GetAdornmentInfo(m_adornment);
            }
        }

        #endregion

        /// <summary>
        /// Lays the frame out for painting into r without changing the caller's rectangle, and
        /// returns the flags EndPaint must relay out with to restore normal layout.
        /// </summary>
        public void BeginPaint(IGraphicsEx gx, ref Rectangle r, PaintBar paintBar, out LayoutFlag layoutPaint, out LayoutFlag layoutReset) {
            layoutPaint = LayoutFlag.NoVisible | LayoutFlag.ClientImage | LayoutFlag.PrintLike;
            layoutReset = LayoutFlag.NoVisible;

            if ((paintBar & PaintBar.Print) != 0)
                layoutPaint |= LayoutFlag.Print;

            // Print or export without KeepBorder adds FullLayout to the reset flags, so EndPaint
            // re-reads the real border's info after the temporary SimpleBorder pass.
            if ((paintBar & PaintBar.KeepBorder) == 0 && (paintBar & (PaintBar.Print | PaintBar.Export)) != 0) {
                if ((m_adornment != null) && ((m_adornment.Flags & AdornmentFlags.TraditionalBorder) == 0))
                    layoutPaint |= LayoutFlag.BuiltinBorder;
                layoutReset |= LayoutFlag.FullLayout;
            }

            Rectangle rVoid = r;
            LayoutFrame(gx, layoutPaint, ref rVoid);

            // The client's PreLayoutPaint call receives m_rect by reference.
            BarLayoutEventArgs e = new BarLayoutEventArgs(m_adornment, m_host, ref m_rect, gx, layoutPaint);
            m_frameClient.LayoutClient(e, LayoutClientState.PreLayoutPaint);
        }
        /// <summary>
        /// Beginning and Border are always added, so the border is drawn; the client then paints
        /// into m_rect.
        /// </summary>
        public void DoPaint(IGraphicsEx gx, ref Rectangle r, PaintBar paintBar, LayoutFlag layoutPaint) {
            PaintBar pb = Paint(gx, ref r, paintBar | PaintBar.Beginning | PaintBar.Border);
            m_frameClient.PaintClient(pb, gx, ref m_rect);
        }
        
        public void EndPaint(IGraphicsEx gx, LayoutFlag layoutReset) {
            RecalcLayout(gx, layoutReset);
        }

        /// <summary>
        /// Anything that is not a Title clears the stored title.
        /// </summary>
        public void AddObjectToShow(object objToShow) {
            m_objectToShow = objToShow as Title;
        }

        public IEnumerable Bars { get { return m_bars; } }

        #region RecalcLayout
        internal IAdornment CreateDefaultBorder() {
            IAdornment adornment = new DravoTec.WinForms.Adornments.SimpleBorder();
            adornment.Host = m_host;
            return adornment;
        }

        /// <summary>
        /// true clears both ObjectInvalid and ShowPending and forgets the title; false clears only
        /// ObjectInvalid.
        /// </summary>
        internal void ReleaseTitle(bool release) {
            if (release) {
                m_objectToShow.Flags &= ~(TitleFlags.ObjectInvalid | TitleFlags.ShowPending);
                m_objectToShow = null;
                return;
            }
            m_objectToShow.Flags &= ~TitleFlags.ObjectInvalid;
        }

        /// <summary>
        /// A later visible bar on the same side overwrites an earlier one: left bars with gaps 4
        /// then 2 leave left = 2. Dock values other than the four sides are ignored.
        /// </summary>
        protected void RecalcGaps() {
            m_rGaps.left = m_rGaps.top = m_rGaps.right = m_rGaps.bottom = 0;

            foreach (IDockableBar bar in m_bars ) {
                if (bar == null) continue;
                if (!bar.Visible) continue;
                switch (bar.Dock) {
                    case DockArea.Left:
                        m_rGaps.left = bar.ExternalGap;
                        break;
                    case DockArea.Top:
                        m_rGaps.top = bar.ExternalGap;
                        break;
                    case DockArea.Right:
                        m_rGaps.right = bar.ExternalGap;
                        break;
                    case DockArea.Bottom:
                        m_rGaps.bottom = bar.ExternalGap;
                        break;
                    
                }
            }
        }

        /// <summary>
        /// DoesPartialBorder is set only for a non-null adornment flagged Has3DEnvironment.
        /// </summary>
        protected void GetAdornmentInfo(IAdornment adornment) {
            if ((adornment != null) && ((adornment.Flags & AdornmentFlags.Has3DEnvironment) != 0))
                m_flags |= FrameFlags.DoesPartialBorder;
            else
                m_flags &= ~FrameFlags.DoesPartialBorder;
        }

        /// <summary>
        /// Gives the index before the first bar with a higher ZOrder: with ZOrders 1, 3, 5 a new
        /// bar of 4 gets index 2, a bar of 9 gets 3 (the end), and a ZOrder of 0 returns -1 to
        /// append.
        /// </summary>
        protected int GetBarPosition(IDockableBar barNew) {
            int nZOrder = barNew.ZOrder;
            if (nZOrder == 0) // from 0
                return -1;
            int nBar = 0;
            foreach (IDockableBar bar in m_bars) {
                // A null entry ends the scan, so the new bar goes at that entry's index.
                if (bar == null) break;
                if (bar.ZOrder > nZOrder)
                    return nBar;
                nBar++;
            }
            return nBar;
        }
        #endregion

        #region IDockableFrame Members

        /// <summary>
        /// HasSize is set first so the layout passes in BeginPaint and EndPaint are not skipped.
        /// </summary>
        public void PaintToGraphics(IGraphicsEx gx, ref Rectangle r, PaintBar paintBar) {
            HasSize = true;

            LayoutFlag layoutPaint, layoutReset;
            BeginPaint(gx, ref r, paintBar, out layoutPaint, out layoutReset);
            DoPaint(gx, ref r, paintBar, layoutPaint);
            EndPaint(gx, layoutReset);
        }
        #endregion

        #region saving part
        /// <summary>
        /// The frame is painted into a buffer of the requested size, the bitmap taken from it, and
        /// the wrapper and buffer disposed.
        /// </summary>
        public Bitmap PaintToBitmap(Size size, PaintBar paintBar) {
            GraphicsBuffer buffer = new BitmapGraphicsBuffer();
            Rectangle rect = new Rectangle(0, 0, size.Width, size.Height);
            Graphics gBuffer = buffer.RequestBuffer(null, size.Width, size.Height);
            GraphicsEx ex = new GraphicsEx(gBuffer);
            PaintToGraphics(ex, ref rect, paintBar);
            Bitmap bitmap = buffer.PaintBuffer(true);
            ex.Dispose();
            buffer.Dispose();
            return bitmap;
        }
        
        /// <summary>
        /// The metafile is cleared transparent one unit past the size, then painted with
        /// KeepBorder, so the frame's own border is kept.
        /// </summary>
        public void PaintToMetafile(Metafile mf, Size size) {
            Graphics gx = Graphics.FromImage(mf);
            GraphicsEx ex = new GraphicsEx(gx);
            Rectangle r = new Rectangle(0, 0, size.Width, size.Height);
            ex.FillRectangle(Brushes.Transparent, 0, 0, size.Width + 1, size.Height + 1);
            PaintToGraphics(ex, ref r, PaintBar.Export | PaintBar.CornerRound | PaintBar.KeepBorder | PaintBar.PaintContents);
            ex.Dispose();
        }

        #endregion
    }
}
