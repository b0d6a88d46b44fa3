using System;
using System.ComponentModel;
using TorriRa.UI.ReportControls;
using TorriRa.Common;
using System.Windows;
using System.Windows.Media.Imaging;
using System.IO;
using System.Drawing.Imaging;
using System.Windows.Controls;
using System.Drawing;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.UI.Controls
{
    /// <summary>
    /// Sorts by chart type, then subtype; equality treats compare items as matching any subtype of
    /// their type and header items as matching nothing.
    /// </summary>
    public class ChartTypeElement : IComparable<ChartTypeElement>, IEquatable<ChartTypeElement>
    {
        /// Type of the chart
        private ChartType _ChartType;
        /// Subtype of the chart
        private ChartSubtype _ChartSubType;
        /// Indicates that this is a Compare Type only
        private bool _CompareType;
        /// Indicates that this is a Header item only
        private bool _HeaderItem;
        /// Indicates that this chart type is disabled since it can't be
        /// supported in context of the current chart configuration
        private bool _ChartTypeEnabled;
        /// This is the graphic that will be displayed for this chart type
        private System.Drawing.Image _Graphic;

        /// <summary>
        /// Defaults to a plain, enabled item with no graphic, so Thumbnail must not be read on such
        /// an item.
        /// </summary>
        public ChartTypeElement(ChartType chartType, ChartSubtype chartSubType) :
this(chartType, chartSubType, false, false, null, true)
        {
        }

        /// <summary>
        /// Despite its name, fileName is the image itself and is kept by reference, not copied.
        /// </summary>
        public ChartTypeElement(ChartType chartType, ChartSubtype chartSubType,
bool compareType, bool headerItem, System.Drawing.Image fileName, bool enableChartType)
        {
            _ChartType = chartType;
            _ChartSubType = chartSubType;
            _CompareType = compareType;
            _HeaderItem = headerItem;
            _ChartTypeEnabled = enableChartType;
            _Graphic = fileName;
        }

        /// <summary>
        /// Property that grabs whether or not this ChartTypeElement represents a compare type
        /// </summary>
        public bool IsCompareType { get { return _CompareType; } }

        /// <summary>
        /// Property that grabs whether or not this ChartTypeElement represents a Header item
        /// </summary>
        public bool IsHeaderItem { get { return _HeaderItem; } }

        /// <summary>
        /// The chart type
        /// </summary>
        public ChartType Type { get { return _ChartType; } }

        /// <summary>
        /// The chart subtype
        /// </summary>
        public ChartSubtype Subtype { get { return _ChartSubType; } }

        /// <summary>
        /// Nicely formatted name
        /// </summary>
        public string DisplayName
        {
            get
            {
                // Compare and header items stand for a whole chart type, so the subtype is left
                // out of the name.
                if (_CompareType || _HeaderItem)
                {
                    return _ChartType.ToString();
                }
                else
                {
                    return _ChartType.ToString() + " " + _ChartSubType.ToString();
                }
            }
        }

        /// <summary>
        /// Tooltip that will be displayed when the mouse hovers over the chart type button
        /// </summary>
        public string Tooltip { get { return "Tooltip for: " + _ChartType.ToString() + " " + _ChartSubType.ToString(); } }

        /// <summary>
        /// The thumbnail that will be displayed
        /// </summary>
        public FrameworkElement Thumbnail
        {
            // Every read builds a new Image element, because one WPF element can have only one
            // parent.
            get
            {
                System.Windows.Controls.Image i = new System.Windows.Controls.Image();
                Stream s = new MemoryStream();
                BitmapImage bitmapImage = new BitmapImage();

                // The drawing image is saved as PNG into memory and rewound so WPF can decode it
                // from the start; a null graphic throws here.
                _Graphic.Save(s, ImageFormat.Png);
                s.Position = 0;
                
                bitmapImage.BeginInit();
                
                bitmapImage.StreamSource = s;

                bitmapImage.EndInit();

                i.Source = bitmapImage;
              
                return i;
            }
        }

        /// <summary>
        /// The actual image of the chart type
        /// </summary>
        public System.Drawing.Image TheGraphic { get { return _Graphic; } }
       
        /// <summary>
        /// Indicates whether or not this chart type is allowed given the current
        /// properties
        /// </summary>
        public bool IsChartTypeEnabled { get { return _ChartTypeEnabled; } }

        /// <summary>
        /// Compares enum values as ints. A compare item returns 0 against any element of the same
        /// type, but the other side may not, so ordering is asymmetric when only one is a compare
        /// item.
        /// </summary>
        public int CompareTo(ChartTypeElement other)
        {
            if ((int)this.Type > (int)other.Type)
            {
                return 1;
            }
            else if (other.Type == this.Type)
            {
                // Only this side's compare flag is checked.
                if (this.IsCompareType)
                {
                    return 0;
                }
                else if ((int)this.Subtype > (int)other.Subtype)
                {
                    return 1;
                }
                else if (other.Subtype == this.Subtype)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Header items never equal anything, not even themselves. A compare item equals any
        /// element of its type, so Equals can differ depending on which side calls it. A null other
        /// throws.
        /// </summary>
        public bool Equals(ChartTypeElement other)
        {
            bool retVal = false;

            if (!this.IsHeaderItem)
            {
                if (this.IsCompareType && other.Type == this.Type)
                {
                    retVal = true;
                }
                else if (other.Type == this.Type && other.Subtype == this.Subtype)
                {
                    retVal = true;
                }
            }

            return retVal;
        }
    }
}
