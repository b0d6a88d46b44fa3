/*
 * Exposes the rectangular and line insertion adorner styles from the companion XAML as static
 * properties. Both read from a private shared instance, so other code can reach these styles only
 * through the two properties.
 */
using System;
using System.Windows;
using System.Windows.Markup;

namespace TorriRa.UI.Appearance {
    // <summary>
    // Interaction logic for InsertionAdornerStyles.xaml
    // </summary>
    public partial class InsertionAdornerStyles : ResourceDictionary {
        #region RectangularInsertionAdornerStyle
        public static Style RectangularInsertionAdornerStyle {
            get { return (Style)InsertionAdornerStyles.s_instance["RectangularInsertionAdornerStyle"]; }
        }
        #endregion RectangularInsertionAdornerStyle

        #region LineInsertionAdornerStyle
        public static Style LineInsertionAdornerStyle {
            get { return (Style)InsertionAdornerStyles.s_instance["LineInsertionAdornerStyle"]; }
        }
        #endregion LineInsertionAdornerStyle

        #region Boiler Plate
        /// <summary>
        /// The private s_instance runs this once during type initialization, so the XAML is loaded
        /// before either getter reads from it.
        /// </summary>
        public InsertionAdornerStyles() {
            InitializeComponent();
        }

        // Single shared instance used to look up the styles.
        private static readonly InsertionAdornerStyles s_instance = new InsertionAdornerStyles();
        #endregion Boiler Plate
    }

}
