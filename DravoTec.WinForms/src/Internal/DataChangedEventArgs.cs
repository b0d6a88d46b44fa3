/*
 * Event data with no fields, so handlers learn only that data changed, not what changed or where.
 */
using System;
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
    public class DataChangedEventArgs : EventArgs
    {
        public DataChangedEventArgs()
        {
        }
    }
}
