/*
 * Event data for laying out one adornment inside a pane. The constructor seeds the working, full
 * and draw rectangles from one rectangle, and RecalculateLayout lets the adornment adjust the
 * working rectangle.
 */
using System;
using System.Security.Permissions;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Drawing.Printing;
using System.Drawing.Drawing2D;
using System.Resources;
using System.Security;
using Microsoft.Win32;
namespace DravoTec.WinForms.Internal
{
    public sealed class BarLayoutEventArgs : EventArgs
    {
        public IAdornment m_adornment;
        public IAdornmentHost m_host;

        // rect is the pane rectangle available for painting
        public Rectangle m_rect;

        public Rectangle m_rectBack;

        public Rectangle m_rectFull;

        // rectDraw is the envelope area for an adornment
        public Rectangle m_rectDraw;

        public IGraphicsEx m_gx;
        public Rectangle m_rectLastBar;
        public Rectangle m_rectLastBarClient;
        public bool m_bCalcDraw;
        public bool m_bFixDraw;
        public LayoutFlag m_flags;

        /// <summary>
        /// r is only read, never written back. m_rectBack and both last-bar rectangles start empty.
        /// </summary>
        public BarLayoutEventArgs(IAdornment adornment, IAdornmentHost host,
            ref Rectangle r, IGraphicsEx gx, LayoutFlag flags)
        {
            m_adornment = adornment;
            m_host = host;
            m_rectDraw = r;
            m_rect = r;
            m_rectFull = r;
            m_gx = gx;
            m_bFixDraw = true;
            m_bCalcDraw = true;
            m_flags = flags;
        }

        internal void RecalculateLayout()
        {
            // m_rectDraw is taken before the adornment call, so it keeps the rectangle as it was
            // before RecalcLayout adjusts m_rect.
            m_rectDraw = m_rect;
            m_bCalcDraw = false;
            if (m_bFixDraw)
            {
                if (m_adornment != null)
                {
                    // The second rectangle is a copy, so any change the adornment makes to it is
                    // dropped.
                    Rectangle rTemp = m_rect;
                    m_adornment.RecalcLayout(AdornmentItem.None, ref m_rect, ref rTemp, 1);
                }
            }
        }
    }
}
