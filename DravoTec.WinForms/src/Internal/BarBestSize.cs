/*
 * Mutable bag of public fields used while sizing a bar; it has no logic, so callers read and write
 * every value, including the size results, directly.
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
    public sealed class BarBestSize
    {
        public Size size;
        public Size sizeAvail;
        public DockArea nDockPos;
        public DockArea nCurrDockPos;
        public Rectangle rTotal;
        public IGraphicsEx gx;
        public bool bPrint;
    }
}
