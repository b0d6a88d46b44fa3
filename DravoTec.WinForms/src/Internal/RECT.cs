/*
 * Win32-style rectangle stored as edges rather than as a size. It converts to a Rectangle and can
 * also serve as four margins that grow or shrink a Rectangle.
 */
using System.Security.Permissions;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Drawing.Printing;
using System.Drawing.Drawing2D;
using System.Resources;
using System.Globalization;
using System.Security;
using Microsoft.Win32;
namespace DravoTec.WinForms.Internal
{
    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;

        public RECT(int l, int t, int r, int b)
        {
            left = l;
            top = t;
            right = r;
            bottom = b;
        }

        /// <summary>
        /// Empty only when both width and height are zero; a rectangle with zero width but some
        /// height is not empty.
        /// </summary>
        public bool IsEmpty()
        {
            return (left == right && top == bottom);
        }

        public int Width
        {
            get
            {
                return right - left;
            }
        }

        public int Height
        {
            get
            {
                return bottom - top;
            }
        }

        public void Inflate(int nx, int ny)
        {
            left -= nx;
            right += nx;
            top -= ny;
            bottom += ny;
        }

        /// <summary>
        /// Example: RECT(10, 20, 110, 70) becomes Rectangle(10, 20, 100, 50).
        /// </summary>
        public static implicit operator Rectangle(RECT r)
        {
            return new Rectangle(r.left, r.top, r.right - r.left, r.bottom - r.top);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.CurrentCulture, "{0},{1},{2},{3}", left, top, right, bottom);
        }

        public void SetEmpty()
        {
            left = top = right = bottom = 0;
        }
       
        public void SetRect(int l, int t, int r, int b)
        {
            left = l;
            top = t;
            right = r;
            bottom = b;
        }

        /// <summary>
        /// Edges are inclusive, so a point on the right or bottom edge counts as inside.
        /// </summary>
        public bool Contains(Point p)
        {
            if (p.X < left || p.X > right)
                return false;
            if (p.Y < top || p.Y > bottom)
                return false;
            return true;
        }

        /// <summary>
        /// Here the fields are margins: RECT(1, 2, 3, 4) turns Rectangle(10, 10, 100, 50) into (9,
        /// 8, 104, 56).
        /// </summary>
        public void InflateRectangle(ref Rectangle r)
        {
            r.X -= left;
            r.Y -= top;
            r.Width += left + right;
            r.Height += top + bottom;
        }

        /// <summary>
        /// Reverses InflateRectangle; margins larger than the rectangle make the width or height
        /// negative.
        /// </summary>
        public void DeflateRectangle(ref Rectangle r)
        {
            r.X += left;
            r.Y += top;
            r.Width -= left + right;
            r.Height -= top + bottom ;
        }

        /// <summary>
        /// bHorz applies only the left and right margins, and bVert only the top and bottom.
        /// </summary>
        public void DeflateRectangle(ref Rectangle r, bool bHorz, bool bVert)
        {
            if (bHorz)
            {
                r.X += left;
                r.Width -= left + right;
            }
            if (bVert)
            {
                r.Y += top;
                r.Height -= top + bottom;
            }
        }

        /// <summary>
        /// Sum of the edges, so equal RECTs hash equally, and different RECTs with the same sum
        /// share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            return left + top + right + bottom;
        }

        /// <summary>
        /// Returns false for null and for any other type, Rectangle included.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || (this.GetType() != obj.GetType()))
                return false;
            RECT r = (RECT)obj;
            return ((left == r.left) && (top == r.top) &&
                    (right == r.right) && (bottom == r.bottom));
        }


    }

}
