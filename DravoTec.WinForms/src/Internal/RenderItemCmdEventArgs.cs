/*
 * Mutable event data for one command item; every property has a setter, so either side may fill
 * Index, SubIndex, InnerHtml and ImageName.
 */
using System;
using System.Drawing.Printing;

namespace DravoTec.WinForms.Internal
{
    public sealed class RenderItemCmdEventArgs : EventArgs
    {
        /// <summary>
        /// The explicit null matches the default; every field starts at null or zero until it is
        /// set.
        /// </summary>
        public RenderItemCmdEventArgs()
        {
            m_strInnerHtml = null;
        }

        private string m_strInnerHtml;
        private int m_nIndex;
        private int m_nSubIndex;
        private string m_strImageName;

        /// <summary>
        /// Stays null unless someone sets it, so readers must handle null.
        /// </summary>
        public string InnerHtml 
        {
            get
            {
                return m_strInnerHtml;
            }
            set
            {
                m_strInnerHtml = value;
            }
        }

        public int Index
        {
            get
            {
                return m_nIndex;
            }
            set
            {
                m_nIndex = value;
            }
        }

        public int SubIndex
        {
            get
            {
                return m_nSubIndex;
            }
            set
            {
                m_nSubIndex = value;
            }
        }

        public string ImageName
        {
            get
            {
                return m_strImageName;
            }
            set
            {
                m_strImageName = value;
            }
        }

	}
}
