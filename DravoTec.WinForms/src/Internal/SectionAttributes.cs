/*
 * Drawing attributes for one axis section: font, text drawer, grid pen and flags. They are filled
 * from a line description and released together by Dispose.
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
    public struct SectionAttributes : IDisposable
    {
        public Font font;
        public DrawText drawText;
        public Color colorInterlaced;
        public bool showGrid;
        public Pen penGrid;
        public TickMark tickMark;
        public bool major;
        public bool interlaced;
        public bool dashLine;

        public void ReadGridInfo(PaintMarkBase pms, GridLine gridLine, HighlightState highlightState)
        {
            // Uses the grid line's own tick mark and visibility.
            ReadLineInfo(pms, gridLine, gridLine.TickMark, gridLine.Visible, highlightState);
        }

        public void ReadLineInfo(PaintMarkBase pms, Line line, TickMark tickMark, bool visible, HighlightState highlightState)
        {
            this.tickMark = tickMark;
            showGrid = visible;
            // The pen comes from pms with dimming for the highlight state, and Dispose releases
            // it.
            penGrid = pms.CreatePenWithDimming(line, highlightState);
            // dashLine is true only in 3D mode with a pen that DrawingHelpers reports as not
            // solid; without the Show3D flag it is always false.
            dashLine = pms.IsFlag(AttributesFlags.Show3D) ? !DrawingHelpers.IsSolidPen(penGrid) : false;
        }

        /// <summary>
        /// As with any struct, only the instance Dispose runs on has its fields nulled.
        /// </summary>
        public void Dispose()
        {
            if (font != null)
            {
                font.Dispose();
                font = null;
            }
            if (drawText != null)
            {
                drawText.Dispose();
                drawText = null;
            }
            if (penGrid != null)
            {
                penGrid.Dispose();
                penGrid = null;
            }
        }
    }
}
