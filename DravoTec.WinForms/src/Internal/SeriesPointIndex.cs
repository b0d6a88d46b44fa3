/*
 * Value-equal key for one point of one series, usable in hashed collections.
 */
using System.Security.Permissions;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Drawing.Printing;
using System.Drawing.Drawing2D;
using System.Resources;
using System.Security;
using Microsoft.Win32;
namespace DravoTec.WinForms.Internal
{
    public sealed class SeriesPointIndex
    {
        public int series;
        public int point;
        
        public SeriesPointIndex(int series, int point)
        {
            this.series = series;
            this.point = point;
        }

        /// <summary>
        /// Returns false for null or any object that is not a SeriesPointIndex.
        /// </summary>
        public override bool Equals(object obj)
        {
            SeriesPointIndex other = obj as SeriesPointIndex;
            return other != null && other.series == series && other.point == point;
        }

        public override int GetHashCode()
        {
            // Example: series 1, point 2 hashes to 65537.
            return series * 65535 + point;
        }

        /// <summary>
        /// Returns a boxed value: InternalEnum.All for any negative series, otherwise the series
        /// number as an int, so callers must check the type.
        /// </summary>
        public object SeriesInternal
        {
            get
            {
                if (series < 0)
                    return InternalEnum.All;
                return series;
            }
        }

        public enum InternalEnum
        {
            All = 0
        }

    }
}
