/*
 * Read-only event data for owner drawing of one command item: the constructor captures the
 * graphics surface, font, bounds, indexes, state and an extra parameter, and the properties only
 * return them.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;

namespace DravoTec.WinForms.Internal
{
    public class DrawItemCmdEventArgs : EventArgs
    {
        /// <summary>
        /// Nothing is validated, and the Graphics and Font references are stored as passed, so
        /// handlers draw with the raiser's own objects.
        /// </summary>
        public DrawItemCmdEventArgs(Graphics g, Font font, Rectangle r, int nIndex, 
            DrawItemCmdState nState, int nSubIndex, int nParam)
        {
            m_graphics = g;
            m_nIndex = nIndex;
            m_rect = r;
            m_nState = nState;
            m_nSubIndex = nSubIndex;
            m_nParam = nParam;
            m_font = font;
        }

        Graphics m_graphics;
        int m_nIndex;
        Rectangle m_rect;
        DrawItemCmdState m_nState;
        int m_nSubIndex;
        int m_nParam;
        Font m_font;

        public Graphics Graphics
        {
            get
            {
                return m_graphics;
            }
        }

        public int Index 
        {
            get
            {
                return m_nIndex;
            }
        }

        /// <summary>
        /// Rectangle is a struct, so a caller that changes the returned value leaves the stored
        /// bounds unchanged.
        /// </summary>
        public Rectangle Bounds
        {
            get
            {
                return m_rect;
            }
        }

        public DrawItemCmdState State
        {
            get
            {
                return m_nState;
            }
        }

        public int SubIndex
        {
            get
            {
                return m_nSubIndex;
            }
        }

        public int Param
        {
            get
            {
                return m_nParam;
            }
        }

        public Font Font 
        {
            get
            {
                return m_font;
            }
        }
	}
}
