/*
 * Builds a right-click menu for a report expression with two entries: a Summarize submenu and an
 * Expression item. Both entries get their header, and the Summarize entry also its visibility and
 * child items, through WPF bindings on the expression's SubType, so the menu's wording follows the
 * kind of expression. Clicks go back to the two delegates given to the constructor. The Expression
 * entry asks for a general edit of the expression. A summary child item asks for an aggregate with
 * a named function.
 */
namespace TorriRa.UI.ReportContextMenus
{
    using System;
    using System.Windows.Controls;

    using RDL = TorriRa.RDL;
    using ValueConverters = TorriRa.UI.ValueConverters;

    internal class ExpressionContextMenu: GenericContextMenuBase<RDL.Expression>
    {
        internal ExpressionContextMenu(
            RDL.Expression expression,
            EditExpressionDelegate editExpDelegate,
            EditExpressionAggregateDelegate editExpAggregateDelegate)
            : base(expression)
        {
            // All three arguments are required; the two delegates are later invoked on every click
            // without any further null check.
            if (expression == null) { throw new ArgumentNullException("expression"); }
            if (editExpDelegate == null) { throw new ArgumentNullException("editExpDelegate"); }
            if (editExpAggregateDelegate == null) { throw new ArgumentNullException("editExpDelegateAggregate"); }
            _editExpDelegate = editExpDelegate;
            _editExpAggregateDelegate = editExpAggregateDelegate;

            // Add "Summarize" menu
            var item = new System.Windows.Controls.MenuItem();
            {
                // Visibility and header are both derived from SubType, so whether the Summarize
                // entry appears and what it says depend only on the expression's kind.
                var binding = new System.Windows.Data.Binding("SubType");
                binding.Source = _OwnerItem;
                binding.Converter = ValueConverters.SummarizeVisibilityConverter.Instance;
                item.SetBinding(System.Windows.Controls.MenuItem.VisibilityProperty,
                    binding);
            }
            {
                var binding = new System.Windows.Data.Binding("SubType");
                binding.Source = _OwnerItem;
                binding.Converter = ValueConverters.SummarizeMenuItemHeaderConverter.Instance;
                item.SetBinding(System.Windows.Controls.HeaderedItemsControl.HeaderProperty,
                    binding);
            }
            // Add dynamic items (aggregate functions commonly used in Report Designer)
            {
                // The converter receives three values in this order: the expression itself (a
                // binding with no path yields its source object), its SubType, and the click
                // handler object, which the third binding passes through unchanged so the
                // converter has it for the items it produces.
                var binding = new System.Windows.Data.MultiBinding();
                binding.Bindings.Add(new System.Windows.Data.Binding() { Source = _OwnerItem });
                binding.Bindings.Add(new System.Windows.Data.Binding() { Source = _OwnerItem, Path = new System.Windows.PropertyPath("SubType") });
                binding.Bindings.Add(new System.Windows.Data.Binding() { Source = new System.Windows.RoutedEventHandler(HandleSummarizationClick) });
                binding.Converter = ValueConverters.SummaryFunctionConverter.Instance;
                item.SetBinding(System.Windows.Controls.MenuItem.ItemsSourceProperty,
                    binding);
            }
            this.Items.Add(item);

            // Add "Expression" menu
            item = new System.Windows.Controls.MenuItem();
            {
                var binding = new System.Windows.Data.Binding("SubType");
                binding.Source = _OwnerItem;
                binding.Converter = ValueConverters.ExpressionMenuItemHeaderConverter.Instance;
                item.SetBinding(System.Windows.Controls.HeaderedItemsControl.HeaderProperty,
                    binding);
            }
            // The Expression entry has no children, so its own Click runs
            // HandleChangeCalculationClick, which hands the whole expression to the edit delegate.
            item.Click += new System.Windows.RoutedEventHandler(HandleChangeCalculationClick);
            this.Items.Add(item);
        }

        private void HandleChangeCalculationClick(object sender, System.Windows.RoutedEventArgs e)
        {
            _editExpDelegate.Invoke(_OwnerItem);
        }

        private void HandleSummarizationClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // The sender must be a FrameworkElement whose Tag holds the aggregate function name;
            // an item with a missing or non-string Tag does nothing.
            var menuItem = (System.Windows.FrameworkElement)sender;
            var functionName = menuItem.Tag as string;
            if (functionName == null) { return; }

            _editExpAggregateDelegate.Invoke(_OwnerItem, functionName);
        }

        private readonly EditExpressionDelegate _editExpDelegate;
        private readonly EditExpressionAggregateDelegate _editExpAggregateDelegate;
    }
}
