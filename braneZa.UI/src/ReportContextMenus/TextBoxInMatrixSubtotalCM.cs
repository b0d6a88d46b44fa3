/*
 * Builds the right-click menu for a textbox inside a matrix subtotal. It takes the base textbox
 * items and, when the report item is found in a subtotal, appends a separator and a position
 * submenu with two entries. Each entry's icon is bound one-way to the subtotal's Position through
 * a converter that yields a check image only for the matching entry. Clicking an entry runs an
 * undoable position change through the report's command manager. The two entries are kept in a
 * field so that disposal can clear their bindings before the base cleanup runs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TorriRa.RDL;
using TorriRa.UI.ReportControls;
using TorriRa.Sdk.Commands;
using System.Windows.Controls;
using TorriRa.Common;
using System.Windows.Data;
using TorriRa.BusinessLayer.Report;
using TorriRa.BusinessLayer;
using TorriRa.UI.Properties;
using System.Windows;
using System.Windows.Media;
using System.Drawing.Imaging;
using System.Windows.Media.Animation;

namespace TorriRa.UI.ReportContextMenus
{
    /// <summary>
    /// This class handles the context menu for a textbox in a matrix subtotal.
    /// </summary>
    internal class TextBoxInMatrixSubtotalCM : TextBoxCM
    {
        /// <summary>
        /// Set only when SetupSpecificMenuItems found a subtotal. It stays null otherwise and is
        /// reset to null on disposal, so it doubles as the flag for whether there are bindings to
        /// clear.
        /// </summary>
        private List<MenuItem> _subMenuItems;

        /// <summary>
        /// Initializes a new instance of the <see cref="TextBoxInMatrixSubtotalCM"/> class.
        /// </summary>
        /// <param name="textboxControl">The textbox that we are generating a context menu for.</param>
        public TextBoxInMatrixSubtotalCM(TextboxControl textboxControl)
            : base(textboxControl)
        {
        }

        protected override List<object> SetupSpecificMenuItems()
        {
            List<object> menuItems = base.SetupSpecificMenuItems();

            Subtotal subtotal = null;
            // When the item is not in a subtotal, the base items are returned unchanged, with no
            // separator or position submenu.
            if (MatrixControl.IsItemInSubtotal(_reportItem, out subtotal))
            {
                menuItems.Add(new Separator());

                MenuItem moveSubtotal = new MenuItem();
                moveSubtotal.Header = CommonResources.GetString("Designer.Matrix.ContextMenu.SubtotalPosition");

                // True when the subtotal belongs to DynamicRows, which selects the Above/Below
                // labels. Any other parent gets Left/Right.
                bool isColumn = subtotal.ParentElement is DynamicRows;

                // if the parent of the subtotal is DynamicRows, then before means above, and after means below.  
                // If the parent of the subtotal is DynamicColumns, then before means left, and after means right.
                MenuItem beforeMenuItem = new MenuItem();
                beforeMenuItem.Header = isColumn ? CommonResources.GetString("Designer.Matrix.ContextMenu.SubtotalPosition.Above") : 
                    CommonResources.GetString("Designer.Matrix.ContextMenu.SubtotalPosition.Left");
                // The binding source is the subtotal itself rather than a copy of its position.
                // The icon is therefore recomputed from Position through the converter, not fixed
                // at the moment the menu is built.
                Binding beforeIconBinding = new Binding("Position");
                beforeIconBinding.Mode = BindingMode.OneWay;
                beforeIconBinding.Source = subtotal;
                beforeIconBinding.Converter = SubtotalPositionToIconConverter.InstanceForBefore;
                beforeMenuItem.SetBinding(MenuItem.IconProperty, beforeIconBinding);
                beforeMenuItem.Click += subtotalPositionBefore_Click;

                MenuItem afterMenuItem = new MenuItem();
                afterMenuItem.Header = isColumn ? CommonResources.GetString("Designer.Matrix.ContextMenu.SubtotalPosition.Below") :
                    CommonResources.GetString("Designer.Matrix.ContextMenu.SubtotalPosition.Right");
                Binding afterIconBinding = new Binding("Position");
                afterIconBinding.Mode = BindingMode.OneWay;
                afterIconBinding.Source = subtotal;
                afterIconBinding.Converter = SubtotalPositionToIconConverter.InstanceForAfter;
                afterMenuItem.SetBinding(MenuItem.IconProperty, afterIconBinding);
                afterMenuItem.Click += subtotalPositionAfter_Click;

                // Exactly two entries, before then after. The converters and click handlers above
                // are wired to match this order.
                _subMenuItems = new List<MenuItem>(2);
                _subMenuItems.Add(beforeMenuItem);
                _subMenuItems.Add(afterMenuItem);

                moveSubtotal.ItemsSource = _subMenuItems;

                menuItems.Add(moveSubtotal);
            }

            return menuItems;
        }

        protected override void DisposeManagedResourcesOverride()
        {
            // Skipped when the menu never had a subtotal section, so disposing such a menu only
            // runs the base cleanup.
            if (_subMenuItems != null)
            {
                foreach (MenuItem mi in _subMenuItems)
                {
                    // Clear all bindings to avoid memory leaks.
                    BindingOperations.ClearAllBindings(mi);
                }

                // Clearing the field makes a repeated dispose a no-op for this class.
                _subMenuItems = null;
            }

            // Runs after the submenu bindings are cleared, so this class's cleanup finishes before
            // the base class cleans up.
            base.DisposeManagedResourcesOverride();
        }

        /// <summary>
        /// Maps a SubtotalPosition to true only when it equals the position fixed at construction.
        /// For example, InstanceForBefore given After returns false. The mapping is one-way, since
        /// ConvertBack throws.
        /// </summary>
        private class SubtotalPositionToBoolConverter : IValueConverter
        {
            public static readonly IValueConverter InstanceForBefore = new SubtotalPositionToBoolConverter(SubtotalPosition.Before);
            public static readonly IValueConverter InstanceForAfter = new SubtotalPositionToBoolConverter(SubtotalPosition.After);

            private SubtotalPosition _position;

            private SubtotalPositionToBoolConverter(SubtotalPosition position)
            {
                _position = position;
            }

            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // The incoming value is unboxed directly, so the bound Position must be a
                // SubtotalPosition.
                return ((SubtotalPosition)value) == _position;
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Delegates the comparison to the bool converter for the same position and turns true into
        /// a check image and false into null. This way only the entry matching the current position
        /// shows an icon.
        /// </summary>
        private class SubtotalPositionToIconConverter : IValueConverter
        {
            public static readonly IValueConverter InstanceForBefore = new SubtotalPositionToIconConverter(SubtotalPosition.Before);
            public static readonly IValueConverter InstanceForAfter = new SubtotalPositionToIconConverter(SubtotalPosition.After);

            private IValueConverter _toBoolConverter;

            private SubtotalPositionToIconConverter(SubtotalPosition position)
            {
                // Reuses the shared bool converter instance for its position instead of creating a
                // new one.
                _toBoolConverter = position == SubtotalPosition.Before ? SubtotalPositionToBoolConverter.InstanceForBefore : SubtotalPositionToBoolConverter.InstanceForAfter;
            }

            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return ((bool)_toBoolConverter.Convert(value, targetType, parameter, culture)) ? GetImage() : null;
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }

            /// <summary>
            /// A fresh Image is created on each call because a WPF element can have only one visual
            /// parent. A single cached instance could not serve as the icon for more than one menu
            /// item.
            /// </summary>
            private System.Windows.Controls.Image GetImage()
            {
                return new System.Windows.Controls.Image
                {
                    Source = CommonTools.ConvertWin32ImageToWPF(Properties.Resources.ContextMenuCheck20x20, ImageFormat.Png),
                    Height = 16,
                    Width = 16,
                };
            }
        }

        /// <summary>
        /// Looks up the subtotal again at click time so the current model is used. Choosing the
        /// position the subtotal already has does nothing. If the factory returns no command, the
        /// click is ignored without logging.
        /// </summary>
        private void subtotalPositionBefore_Click(object sender, RoutedEventArgs e)
        {
            Subtotal subtotal = null;
            if (MatrixControl.IsItemInSubtotal(_reportItem, out subtotal) && subtotal.Position != SubtotalPosition.Before)
            {
                IUndoableCommand cmd = MatrixCommandFactory.CreateChangeSubtotalPositionCommand(subtotal, SubtotalPosition.Before);
                if (cmd != null)
                {
                    _parentReport.GetCommandManager().DoCommand(cmd);
                }
            }
        }

        /// <summary>
        /// Mirrors the Before handler with SubtotalPosition.After, including the re-lookup, the
        /// no-op for an unchanged position, and the skipped null command.
        /// </summary>
        private void subtotalPositionAfter_Click(object sender, RoutedEventArgs e)
        {
            Subtotal subtotal = null;
            if (MatrixControl.IsItemInSubtotal(_reportItem, out subtotal) && subtotal.Position != SubtotalPosition.After)
            {
                IUndoableCommand cmd = MatrixCommandFactory.CreateChangeSubtotalPositionCommand(subtotal, SubtotalPosition.After);
                if (cmd != null)
                {
                    _parentReport.GetCommandManager().DoCommand(cmd);
                }
            }
        }
    }
}
