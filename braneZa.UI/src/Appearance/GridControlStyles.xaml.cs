/*
 * Exposes five grid styles defined in the companion XAML as static properties, each of which looks
 * up its key in one shared instance of this dictionary. The Instance field is built when the type
 * is first initialized, so the XAML is loaded before any property returns a style.
 */
using System.Windows;
using System.Windows.Controls;

namespace TorriRa.UI.Appearance {
    /// See comments above DataTemplates.xaml.cs for more details.
    public partial class GridControlStyles : ResourceDictionary {
        #region GridRowColumnSelectionButtonStyle
        /// <summary>
        /// Each getter indexes Instance by a literal key that must match the x:Key in the XAML; a
        /// missing key gives null, and a resource of another type makes the cast throw.
        /// </summary>
        public static Style GridRowColumnSelectionButtonStyle {
            get { return (Style)Instance["GridRowColumnSelectionButtonStyle"]; }
        }
        #endregion GridRowColumnSelectionButtonStyle

        #region GridSelectorCornerStyle
        public static Style GridSelectorCornerStyle {
            get { return (Style)Instance["GridSelectorCornerStyle"]; }
        }
        #endregion GridSelectorCornerStyle

        #region GridSelectedCellStyle
        public static Style GridSelectedCellStyle {
            get { return (Style)Instance["GridSelectedCellStyle"]; }
        }
        #endregion GridSelectedCellStyle

        #region GridUnselectedCellStyle
        public static Style GridUnselectedCellStyle {
            get { return (Style)Instance["GridUnselectedCellStyle"]; }
        }
        #endregion GridUnselectedCellStyle

        #region GridResizingAdornerThumbStyle
        public static Style GridResizingAdornerThumbStyle {
            get { return (Style)Instance["GridResizingAdornerThumbStyle"]; }
        }
        #endregion GridResizingAdornerThumbStyle

        #region Boiler Plate
        /// <summary>
        /// InitializeComponent fills this dictionary from the XAML; without it every key lookup
        /// would come back empty.
        /// </summary>
        public GridControlStyles() {
            InitializeComponent();
        }

        // Make the instance available as a field so people can ask for the instance and subsequently
        // ask for resources within the instance.
        public static readonly GridControlStyles Instance = new GridControlStyles();
        #endregion Boiler Plate
    }
}
