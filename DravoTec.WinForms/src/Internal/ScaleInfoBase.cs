/*
 * Abstract base holding per-chart scaling and layout state in public fields, with bit-flag tests
 * and a logical-to-physical conversion that applies only while printing. Subclasses supply the
 * margins, data scrolling, series ranges and whether X data is used.
 */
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
    public abstract class ScaleInfoBase
    {
        public int m_visibleSeriesCount;
        public int m_seriesCount;
        public int m_pointCount;

        public bool m_multiStacked;
        public short m_ySign;
        public short m_xSign;
        public RECT m_rcControl;
        public RECT m_rcChart;
        public int m_zDesp;
        public bool m_bHorizontal;
        public int m_nDepth;
        public int m_nSideBySide;
        public PaneScaleInfo[] m_paneInfo;
        public short m_nRemainder;
        public int m_nScrollPos;
        public int m_nNumMark;
        public bool m_bUseXData;
        public int m_firstSeries;
        public int m_lastSeries;
        public short m_seriesSign;
        public int m_firstPoint;
        public int m_lastPoint;
        public short m_pointSign;
        public short m_x3DSig;
        public short m_zSig;
        public bool m_rotatedView;
        public IEngine3D m_engine3D;
        public short m_nLogX;
        public short m_nLogY;
        public GalleryProp m_dwTypeProp;
        public IData m_data;
        public IData m_dataRaw;
        public UsedMargins m_usedMargins;
        public ScaleFlags m_flags;
        public RepaintFlags m_pendingUpdates;
        public int m_minYPix;
        public int m_maxYPix;
        public int m_minXPix;
        public int m_maxXPix;
        public int m_zMax;
        public int m_xyDist;
        public int m_xWall;
        public int m_zWall;
        public AllowChanges m_chartAllowChanges;  // allows the user to change something
        public AttributesFlags m_attributesFlags;
        public ChartStyles m_chartStyleMask;

        /// <summary>
        /// Static, so every instance shares it; both LogicalToPhysical overloads divide by it.
        /// </summary>
        protected static int LogDivisor;
        protected static int reserved;
        public int m_wallWidth;

        public abstract bool UseXData
        {
            get;
        }

        public abstract Rectangle[] GetMarginsArray();
        public abstract void ScrollDataTo(int position);
        public abstract void GetSeriesRange(int seriesIndex, out int seriesStart, out int seriesCount);

        /// <summary>
        /// These three tests return true if any bit of the argument is set in the mask, so passing
        /// combined flags means "any of", not "all of".
        /// </summary>
        public bool IsFlag(AttributesFlags flag)
        {
            return ((m_attributesFlags & flag) != 0);
        }

        public bool IsStyle(ChartStyles style)
        {
            return ((m_chartStyleMask & style) != 0);
        }

        public bool IsChangeAllowed(AllowChanges chartStyle)
        {
            return ((m_chartAllowChanges & chartStyle) != 0);
        }

        /// <summary>
        /// Scaling applies only when m_nLogX is nonzero and the Print flag is set; otherwise n
        /// comes back unchanged. Example: n = 10, m_nLogX = 96 and LogDivisor = 100 give 960 / 100
        /// = 9, because integer division drops the 0.6.
        /// </summary>
        public int LogicalToPhysical(int n)
        {
            if (m_nLogX != 0)
            {
                if ((m_flags & ScaleFlags.Print) != 0)
                {
                    long scale = n * m_nLogX;
                    return (int)(scale / LogDivisor);
                }
            }
            return n;
        }

        /// <summary>
        /// Same rule as the integer overload but with no truncation, so 10 * 96 / 100 gives 9.6.
        /// </summary>
        public double LogicalToPhysical(double d)
        {
            if (m_nLogX != 0)
            {
                if ((m_flags & ScaleFlags.Print) != 0)
                {
                    double scale = d * m_nLogX;
                    return scale / LogDivisor;
                }
            }
            return d;
        }

        /// <summary>
        /// Same Print bit that gates LogicalToPhysical.
        /// </summary>
        public bool IsPrinting
        {
            get
            {
                return ((m_flags & ScaleFlags.Print) != 0);
            }
        }

        public bool HasFloor
        {
            get
            {
                return ((m_flags & ScaleFlags.Floor) != 0);
            }
        }
        /// <summary>
        /// HasFloor and EvenSpacing are plain bit tests on m_flags, like IsPrinting.
        /// </summary>
        public bool EvenSpacing
        {
            get
            {
                return ((m_flags & ScaleFlags.EvenSpacing) != 0);
            }
        }
    }
}
