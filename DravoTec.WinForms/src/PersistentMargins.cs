/*
 * Makes print margins persistable: a Margins subclass whose Serialize passes each edge to an
 * IPersistBase under its own name.
 */
using System.Drawing.Printing;
using Margins = System.Drawing.Printing.Margins;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
    class PersistentMargins : Margins, IPersistable
    {
        /// <summary>
        /// Arguments arrive as left, top, right, bottom, but the Margins constructor takes left,
        /// right, top, bottom, so the base call reorders them.
        /// </summary>
        public PersistentMargins(int left, int top, int right, int bottom)
            : base(left, right, top, bottom)
        {
        }
        public PersistentMargins(Margins margins)
            : base(margins.Left, margins.Right, margins.Top, margins.Bottom)
        {
        }

        #region IPersistable members
        void IPersistable.Serialize(bool read, IPersistBase persistBase)
        {
            // Properties can't be passed by ref, so each edge goes through a local that
            // persistBase may change and is then written back; 50 is given as each edge's default.
            int left = Left;
            persistBase.Serialize("Left", ref left, 50);
            Left = left;
            int right = Right;
            persistBase.Serialize("Right", ref right, 50);
            Right = right;
            int top = Top;
            persistBase.Serialize("Top", ref top, 50);
            Top = top;
            int bottom = Bottom;
            persistBase.Serialize("Bottom", ref bottom, 50);
            Bottom = bottom;
        }
        #endregion
    }
}
