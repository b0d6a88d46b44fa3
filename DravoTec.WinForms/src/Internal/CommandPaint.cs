/*
 * Holds the brushes, pens, font and spacing used to paint a command, and DrawBackground chooses
 * between a custom painter and a plain brush.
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
    public struct CommandPaint : IDisposable
    {
        public IPainter painterBack;
        public Brush brushBack;
        public Pen penSeparatorDark;
        public Pen penSeparatorLight;
        public Brush brushText;
        public SolidBrush brushTextDisabled;
        public Font fontText;
        public int xGapText;
        public CommandStyles cmdStyle;
        public int imageGap;

        public void DrawBackground(IGraphicsEx gx, Rectangle r)
        {
            // A non-null painterBack takes priority and brushBack is not used; when no painter is
            // set, brushBack must be non-null.
            if (painterBack == null)
                gx.FillRectangle(brushBack, r);
            else
                painterBack.Paint(gx, r);
        }
        #region IDisposable Members

        /// <summary>
        /// Disposes only the two separator pens, brushBack and brushTextDisabled; brushText,
        /// fontText and painterBack are not disposed here. Because this is a struct, only the
        /// instance Dispose runs on gets its fields nulled, and copies still point to the disposed
        /// objects.
        /// </summary>
        public void Dispose()
        {
            if (penSeparatorDark != null)
            {
                penSeparatorDark.Dispose();
                penSeparatorDark = null;
            }
            if (penSeparatorLight != null)
            {
                penSeparatorLight.Dispose();
                penSeparatorLight = null;
            }            
            if (brushBack != null)
            {
                brushBack.Dispose();
                brushBack = null;
            }            
            if (brushTextDisabled != null)
            {
                brushTextDisabled.Dispose();
                brushTextDisabled = null;
            }
        }
        #endregion
    }
}
