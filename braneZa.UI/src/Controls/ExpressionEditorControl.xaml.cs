using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;

namespace TorriRa.UI.Controls
{
    /// <summary>
    /// Dialog that edits an RDL expression. The categories of a CategoryList are shown as a tree;
    /// double-clicking an entry inserts it at the caret. OK parses the expression in the context
    /// of the element it belongs to and closes only when it is valid; ExpressionString then holds
    /// the text.
    /// </summary>
    public partial class ExpressionEditorControl : Window
    {
        private readonly CategoryList _categories;
        private readonly IReportLink _context;

        /// <param name="expression">the expression to start from</param>
        /// <param name="categories">the categories to offer</param>
        /// <param name="context">the report element the expression belongs to; it decides the
        /// scope the expression is checked in</param>
        public ExpressionEditorControl(string expression, CategoryList categories, IReportLink context)
        {
            InitializeComponent();
            _categories = categories;
            _context = context;
            _txtExpression.Text = expression ?? string.Empty;

            if (_categories != null)
            {
                foreach (ICategory category in _categories)
                {
                    TreeViewItem categoryNode = new TreeViewItem { Header = category.Name };
                    _categoryTree.Items.Add(categoryNode);
                    AddCategoryEntries(categoryNode, category);
                }
            }

            _categoryTree.SelectedItemChanged += HandleSelectedItemChanged;
            _categoryTree.MouseDoubleClick += HandleTreeDoubleClick;
            _btnOk.Click += HandleOkBtn;
            Loaded += (s, e) => _txtExpression.Focus();
        }

        /// <summary>
        /// The expression as entered, once the dialog closed with OK.
        /// </summary>
        public string ExpressionString
        {
            get { return _txtExpression.Text; }
        }

        private void AddCategoryEntries(TreeViewItem categoryNode, ICategory category)
        {
            if (category is FunctionCategory)
            {
                foreach (CategoryItem group in ((FunctionCategory)category).CategoryItems)
                {
                    TreeViewItem groupNode = new TreeViewItem { Header = group.Name };
                    categoryNode.Items.Add(groupNode);
                    AddEntries(groupNode, group.SubItems, string.Empty, string.Empty);
                }
            }
            else if (category == _categories.Globals)
            {
                AddEntries(categoryNode, _categories.Globals.SubItems, "Globals!", string.Empty);
            }
            else if (category == _categories.Fields)
            {
                AddEntries(categoryNode, _categories.Fields.SubItems, "Fields!", ".Value");
            }
            else if (category == _categories.Parameters)
            {
                AddEntries(categoryNode, _categories.Parameters.Parameters, "Parameters!", ".Value");
            }
            else if (category == _categories.ReportItems)
            {
                AddEntries(categoryNode, _categories.ReportItems.SubItems, "ReportItems!", ".Value");
            }
            else if (category == _categories.DataSets)
            {
                AddEntries(categoryNode, _categories.DataSets.RDLDataSetItem, "\"", "\"");
            }
        }

        /// <summary>
        /// Each entry's node carries, in its Tag, the text it inserts. The "&lt;All&gt;"
        /// placeholders insert nothing.
        /// </summary>
        private static void AddEntries(TreeViewItem parent, IEnumerable entries, string prefix, string suffix)
        {
            foreach (NonFunctionItem entry in entries)
            {
                TreeViewItem node = new TreeViewItem { Header = entry.Name, DataContext = entry };
                if (entry.Name != "<All>")
                {
                    node.Tag = prefix + entry.Name + suffix;
                }
                parent.Items.Add(node);
            }
        }

        private void HandleSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeViewItem node = e.NewValue as TreeViewItem;
            FunctionItem function = node == null ? null : node.DataContext as FunctionItem;
            _txtDescription.Text = function == null ? string.Empty : function.Description;
        }

        private void HandleTreeDoubleClick(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem node = _categoryTree.SelectedItem as TreeViewItem;
            string text = node == null ? null : node.Tag as string;
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            // An expression starts with "=", which a new expression gets with its first entry.
            if (_txtExpression.Text.Length == 0)
            {
                text = "=" + text;
            }
            int caret = _txtExpression.CaretIndex;
            _txtExpression.Text = _txtExpression.Text.Insert(caret, text);
            _txtExpression.CaretIndex = caret + text.Length;
            _txtExpression.Focus();
            e.Handled = true;
        }

        private void HandleOkBtn(object sender, RoutedEventArgs e)
        {
            if (_context != null && _context.OwnerReport != null)
            {
                try
                {
                    TorriRa.RDL.Expression check = new TorriRa.RDL.Expression(_context.OwnerReport, _context, string.Empty);
                    check.Source = _txtExpression.Text;
                    check.Validate();
                }
                catch (ExpressionParserException ex)
                {
                    MessageBoxTools.ShowOKMessage(ex.Message, MessageBoxTools.MessageBoxType.Error);
                    return;
                }
            }
            DialogResult = true;
        }
    }
}
