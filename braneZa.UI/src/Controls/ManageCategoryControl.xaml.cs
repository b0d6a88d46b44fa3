/*
 * Code-behind for a WPF user control that builds its layout from markup and exposes its category
 * list, new-category text box and add button as read-only properties for outside code.
 */
using System.Windows;
using System.Windows.Controls;

namespace TorriRa.UI.Controls
{
    /// <summary>
    /// Interaction logic for ManageCategoryControl.xaml
    /// </summary>
    public partial class ManageCategoryControl : UserControl
    {
        public ManageCategoryControl()
        {
            // Loads the markup and fills the named element fields that the properties below
            // return; before this runs, those fields are null.
            InitializeComponent();
        }

        public ListView CategoryList
        {
            get { return _categoryList;}
        }

        public TextBox NewCategoryTextBox
        {
            get { return this._newCategoryTextBox; }
        }

        public Button AddButton
        {
            get { return this._addButton; }
        }
    }
}
