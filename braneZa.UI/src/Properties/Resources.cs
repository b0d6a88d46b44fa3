using System.Drawing;
using System.IO;

namespace TorriRa.UI.Properties
{
    /// <summary>
    /// The designer's images, embedded from Properties/Images under
    /// "TorriRa.UI.Properties.Images.&lt;name&gt;.png". The art is blank placeholders.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Must equal the assembly's resource naming for Properties/Images. A mismatch makes every
        /// getter below fail.
        /// </summary>
        private const string ResourcePrefix = "TorriRa.UI.Properties.Images.";

        /// <summary>
        /// A new bitmap each time, independent of the resource stream, so callers may dispose it.
        /// </summary>
        private static Bitmap GetBitmap(string name)
        {
            // The name is case-sensitive; for example, Area reads
            // "TorriRa.UI.Properties.Images.Area.png". A missing or misnamed resource yields no
            // stream, and creating the bitmap then throws instead of returning null.
            using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream(ResourcePrefix + name + ".png"))
            using (Bitmap bitmap = new Bitmap(stream))
            {
                // A GDI+ bitmap created from a stream needs that stream open for its whole
                // lifetime. Copying lets both the stream and the first bitmap be disposed here.
                return new Bitmap(bitmap);
            }
        }

        /// <summary>
        /// Every read decodes a new bitmap that the caller owns. A caller that uses one image
        /// repeatedly should keep a single copy and dispose it when done.
        /// </summary>
        internal static Bitmap Area
        {
            get { return GetBitmap("Area"); }
        }

        internal static Bitmap Area2
        {
            get { return GetBitmap("Area2"); }
        }

        internal static Bitmap Bar2
        {
            get { return GetBitmap("Bar2"); }
        }

        internal static Bitmap BlankDocument
        {
            get { return GetBitmap("BlankDocument"); }
        }

        internal static Bitmap BlankTemplate
        {
            get { return GetBitmap("BlankTemplate"); }
        }

        internal static Bitmap Bubble
        {
            get { return GetBitmap("Bubble"); }
        }

        internal static Bitmap Bubble2
        {
            get { return GetBitmap("Bubble2"); }
        }

        internal static Bitmap ClusteredBar
        {
            get { return GetBitmap("ClusteredBar"); }
        }

        internal static Bitmap ClusteredColumn
        {
            get { return GetBitmap("ClusteredColumn"); }
        }

        internal static Bitmap Column2
        {
            get { return GetBitmap("Column2"); }
        }

        /// <summary>
        /// Size suffixes such as 20x20 are part of the resource file name and must stay when a
        /// property is renamed.
        /// </summary>
        internal static Bitmap ContextMenuCheck20x20
        {
            get { return GetBitmap("ContextMenuCheck20x20"); }
        }

        internal static Bitmap Currency32x32
        {
            get { return GetBitmap("Currency32x32"); }
        }

        internal static Bitmap DataFieldFilter
        {
            get { return GetBitmap("DataFieldFilter"); }
        }

        internal static Bitmap Doughnut
        {
            get { return GetBitmap("Doughnut"); }
        }

        internal static Bitmap Doughnut2
        {
            get { return GetBitmap("Doughnut2"); }
        }

        internal static Bitmap ExplodedPie
        {
            get { return GetBitmap("ExplodedPie"); }
        }

        internal static Bitmap Expression32x32
        {
            get { return GetBitmap("Expression32x32"); }
        }

        internal static Bitmap General32x32
        {
            get { return GetBitmap("General32x32"); }
        }

        internal static Bitmap HiLowClose
        {
            get { return GetBitmap("HiLowClose"); }
        }

        internal static Bitmap IconPlaceholder16x16
        {
            get { return GetBitmap("IconPlaceholder16x16"); }
        }

        internal static Bitmap Line
        {
            get { return GetBitmap("Line"); }
        }

        internal static Bitmap Line2
        {
            get { return GetBitmap("Line2"); }
        }

        internal static Bitmap LongDate32x32
        {
            get { return GetBitmap("LongDate32x32"); }
        }

        internal static Bitmap MatrixSubtotal16x16
        {
            get { return GetBitmap("MatrixSubtotal16x16"); }
        }

        internal static Bitmap MatrixWizardDocument
        {
            get { return GetBitmap("MatrixWizardDocument"); }
        }

        internal static Bitmap NewDialogHeaderBackground
        {
            get { return GetBitmap("NewDialogHeaderBackground"); }
        }

        internal static Bitmap Number32x32
        {
            get { return GetBitmap("Number32x32"); }
        }

        internal static Bitmap OLEDBConnection32x32
        {
            get { return GetBitmap("OLEDBConnection32x32"); }
        }

        internal static Bitmap OpenHiLowClose
        {
            get { return GetBitmap("OpenHiLowClose"); }
        }

        internal static Bitmap Percentage32x32
        {
            get { return GetBitmap("Percentage32x32"); }
        }

        internal static Bitmap Pie
        {
            get { return GetBitmap("Pie"); }
        }

        internal static Bitmap Pie2
        {
            get { return GetBitmap("Pie2"); }
        }

        internal static Bitmap SQLConnection32x32
        {
            get { return GetBitmap("SQLConnection32x32"); }
        }

        internal static Bitmap Scatter2
        {
            get { return GetBitmap("Scatter2"); }
        }

        internal static Bitmap ScatterWithMarkersAndLines
        {
            get { return GetBitmap("ScatterWithMarkersAndLines"); }
        }

        internal static Bitmap ScatterWithSmoothLinesOnly
        {
            get { return GetBitmap("ScatterWithSmoothLinesOnly"); }
        }

        internal static Bitmap ScatterWithStraightLinesOnly
        {
            get { return GetBitmap("ScatterWithStraightLinesOnly"); }
        }

        internal static Bitmap Scientific32x32
        {
            get { return GetBitmap("Scientific32x32"); }
        }

        internal static Bitmap ShortDate32x32
        {
            get { return GetBitmap("ShortDate32x32"); }
        }

        internal static Bitmap StackedArea
        {
            get { return GetBitmap("StackedArea"); }
        }

        internal static Bitmap StackedBar
        {
            get { return GetBitmap("StackedBar"); }
        }

        internal static Bitmap StackedColumn
        {
            get { return GetBitmap("StackedColumn"); }
        }

        internal static Bitmap Stock2
        {
            get { return GetBitmap("Stock2"); }
        }

        internal static Bitmap StoredProcedures16x16
        {
            get { return GetBitmap("StoredProcedures16x16"); }
        }

        internal static Bitmap TableDetails
        {
            get { return GetBitmap("TableDetails"); }
        }

        internal static Bitmap TableFooter
        {
            get { return GetBitmap("TableFooter"); }
        }

        internal static Bitmap TableFunctions16x16
        {
            get { return GetBitmap("TableFunctions16x16"); }
        }

        internal static Bitmap TableHeader
        {
            get { return GetBitmap("TableHeader"); }
        }

        internal static Bitmap TableWizardDocument
        {
            get { return GetBitmap("TableWizardDocument"); }
        }

        internal static Bitmap Tables16x16
        {
            get { return GetBitmap("Tables16x16"); }
        }

        internal static Bitmap Time32x32
        {
            get { return GetBitmap("Time32x32"); }
        }

        internal static Bitmap Views16x16
        {
            get { return GetBitmap("Views16x16"); }
        }

        internal static Bitmap VolumeHiLowClose
        {
            get { return GetBitmap("VolumeHiLowClose"); }
        }

        /// <summary>
        /// C# identifiers cannot start with a digit, so these names carry a leading underscore. The
        /// embedded file keeps it too, for example "_100PercentArea.png".
        /// </summary>
        internal static Bitmap _100PercentArea
        {
            get { return GetBitmap("_100PercentArea"); }
        }

        internal static Bitmap _100PercentStackedBar
        {
            get { return GetBitmap("_100PercentStackedBar"); }
        }

        internal static Bitmap _100PercentStackedColumn
        {
            get { return GetBitmap("_100PercentStackedColumn"); }
        }

        internal static Bitmap _3DDoughnut
        {
            get { return GetBitmap("_3DDoughnut"); }
        }
    }
}
