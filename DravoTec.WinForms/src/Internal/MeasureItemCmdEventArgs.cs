/*
 * Event data for measuring one command item: the raiser supplies graphics, font and indexes, and a
 * handler reports the size by setting ItemWidth and ItemHeight.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;

namespace DravoTec.WinForms.Internal
{
    public sealed class MeasureItemCmdEventArgs : EventArgs
    {
        public MeasureItemCmdEventArgs(Graphics g, Font font, int nIndex, int nSubIndex)
        {
            m_graphics = g;
            m_nIndex = nIndex;
            this.font = font;
            m_nSubIndex = nSubIndex;
        }

        Graphics m_graphics;
        int m_nIndex;
        /// <summary>
        /// Both size fields start at zero, so if no handler sets them the raiser reads a zero size.
        /// </summary>
        int m_nItemWidth;
        int m_nItemHeight;
        /// <summary>
        /// Internal rather than private, so code in the same assembly can replace the font that
        /// Font returns after construction.
        /// </summary>
        internal Font font;
        int m_nSubIndex;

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

        public int ItemWidth
        {
            get
            {
                return m_nItemWidth;
            }
            set
            {
                m_nItemWidth = value;
            }
        }

        public int ItemHeight
        {
            get
            {
                return m_nItemHeight;
            }
            set
            {
                m_nItemHeight = value;
            }
        }

        public Font Font 
        {
            get
            {
                return font;
            }
        }

        public int SubIndex
        {
            get
            {
                return m_nSubIndex;
            }
        }
	}
}
