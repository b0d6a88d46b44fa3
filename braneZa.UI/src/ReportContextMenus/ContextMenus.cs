/*
 * Builds the right-click menus for report items placed in the designer, with one menu class per
 * kind of item. Each constructor hands its control, that control's RDL report item and the report
 * control that owns it to ContextMenuBase. Each class then overrides SetupSpecificMenuItems to add
 * its own entries and HasHyperlink to state whether hyperlinks apply. Menu clicks either open
 * dialogs through the parent report's UIEngine or run undoable commands through its command
 * manager. Textbox menus bind their headers, visibility and child items to the textbox's SubType
 * and Value through value converters, so the entries follow the model rather than being fixed when
 * the menu is built.
 */
using System.Collections.Generic;
using System;
using System.Windows.Controls;
using System.Windows.Media;
using TorriRa.BusinessLayer;
using TorriRa.UI.Controls;
using TorriRa.UI.ReportControls;
using TorriRa.UI.ReportControls.Primatives;
using TorriRa.UI.Templates;
using TorriRa.UI.ValueConverters;
using TorriRa.Common;
using System.Windows;
using TorriRa.RDL;
using TorriRa.UI.Properties;
using TorriRa.BusinessLayer.Report;
using TorriRa.Sdk.Commands;

using System.Windows.Data;
using System.Drawing.Imaging;
using Image = System.Windows.Controls.Image;



namespace TorriRa.UI.ReportContextMenus
{
    // A different ContextMenu for each of the objects that can be placed in the designer

    /// <summary>
    /// Chart right-click menu
    /// </summary>
    class ChartCM : ContextMenuBase
    {
        public ChartCM(TorriRa.UI.ReportControls.ChartControl chartControl) : base(chartControl, chartControl.RdlReportItem, chartControl.OwnerReportControl) { }

        /// <summary>
        /// Adds a separator, then two always-enabled entries. Each entry opens a chart dialog on
        /// the parent report's UIEngine.
        /// </summary>
        protected override List<object> SetupSpecificMenuItems()
        {
            var itemList = new List<object>();

            itemList.Add(new Separator());

            // Change Chart Type
            MenuItem changeChartTypeItem = new MenuItem();
            changeChartTypeItem.Header = CommonResources.GetString("Designer.Chart.ChangeChartType");
            changeChartTypeItem.IsEnabled = true;
            changeChartTypeItem.Click += new RoutedEventHandler(HandleChangeChartType);
            itemList.Add(changeChartTypeItem);


            // Change Chart Data
            MenuItem changeDataSourceItem = new MenuItem();
            changeDataSourceItem.Header = CommonResources.GetString("Designer.Chart.ChangeDataSource");
            changeDataSourceItem.IsEnabled = true;
            changeDataSourceItem.Click += new RoutedEventHandler(HandleChangeDataSource);
            itemList.Add(changeDataSourceItem);



            return itemList;
        }


        protected override bool HasHyperlink()
        {
            return false; // no hyperlinks on charts since they are just images
        }


        protected void HandleChangeChartType(object sender, RoutedEventArgs e)
        {
            // The dialog is launched on the report's UIEngine with no chart passed in, so it works
            // on whatever that engine treats as current.
            _parentReport.UIEngine.LaunchChangeChartTypeDialog();
        }

        protected void HandleChangeDataSource(object sender, RoutedEventArgs e)
        {
            _parentReport.UIEngine.LaunchChangeDataSourceDialog();
        }
    }

    /// <summary>
    /// The context menu for a line
    /// </summary>
    class LineCM : ContextMenuBase
    {
        public LineCM(TorriRa.UI.ReportControls.LineControl lineControl) : base(lineControl, lineControl.RdlReportItem, lineControl.OwnerReportControl) { }

        /// <summary>
        /// Returns null rather than an empty list. The Line, List and Rectangle menus all do this.
        /// </summary>
        protected override List<object> SetupSpecificMenuItems()
        {
            // none for a line
            return null;
        }


        protected override bool HasHyperlink()
        {
            return true;
        }
    }



    /// <summary>
    /// The context menu for a image
    /// </summary>
    class ImageCM : ContextMenuBase
    {
        public ImageCM(TorriRa.UI.ReportControls.ImageControl imageControl) : base(imageControl, imageControl.RdlReportItem, imageControl.OwnerReportControl) { }

        protected override List<object> SetupSpecificMenuItems()
        {
            var itemList = new List<object>();

            itemList.Add(new Separator());

            MenuItem mi = new MenuItem();
            mi.Header = CommonResources.GetString("Designer.ChangePicture");
            // The entry is disabled and has no Click handler, so it shows in the menu but does
            // nothing.
            mi.IsEnabled = false;
            itemList.Add(mi);

            return itemList;
        }


        protected override bool HasHyperlink()
        {
            return true;
        }
    }

    /// <summary>
    /// The context menu for a List
    /// </summary>
    class ListCM : ContextMenuBase
    {
        public ListCM(TorriRa.UI.ReportControls.ListControl listControl) : base(listControl, listControl.RdlReportItem, listControl.OwnerReportControl) { }

        protected override List<object> SetupSpecificMenuItems()
        {
            // none for a List
            return null;
        }


        protected override bool HasHyperlink()
        {
            return false;
        }
    }


    /// <summary>
    /// Matrix right-click menu
    /// </summary>
    class MatrixCM : ContextMenuBase
    {
        public MatrixCM(TorriRa.UI.ReportControls.MatrixControl matrixControl) : base(matrixControl, matrixControl.RdlReportItem, matrixControl.OwnerReportControl) { }

        protected override List<object> SetupSpecificMenuItems()
        {
            var itemList = new List<object>();

            itemList.Add(new Separator());

            // Matrix Editor
            MenuItem editMatrixItem = new MenuItem();
            editMatrixItem.Header = CommonResources.GetString("Designer.Matrix.EditMatrix");
            editMatrixItem.Click += new RoutedEventHandler(ShowEditMatrixDialog);
            itemList.Add(editMatrixItem);

            return itemList;
        }

        /// <summary>
        /// Matrix and Table menus override copy, cut and delete to hand the whole control to
        /// ClipBoardManager with the flag set to false.
        /// </summary>
        protected override void DoCopy(Object sender, RoutedEventArgs e)
        {
            _parentReport.ClipBoardManager.Copy(_ownerUIElement, false);
        }

        protected override void DoCut(Object sender, RoutedEventArgs e)
        {
            _parentReport.ClipBoardManager.Cut(_ownerUIElement, false);
        }

        protected override void DoDelete(object sender, RoutedEventArgs e)
        {
            _parentReport.ClipBoardManager.Delete(_ownerUIElement, false);
        }

        protected override bool HasHyperlink()
        {
            return false;
        }

        private void ShowEditMatrixDialog(object sender, RoutedEventArgs e)
        {
            // The cast holds because the constructor only accepts a MatrixControl as the owner
            // element.
            MatrixControl matrix = (MatrixControl)_ownerUIElement;
            matrix.ShowEditMatrixDialog();
        }
    }

    /// <summary>
    /// The context menu for a rectangle
    /// </summary>
    class RectangleCM : ContextMenuBase
    {
        private readonly TorriRa.UI.ReportControls.ReportControl reportControl;
        MenuItem removeRectangle = new MenuItem();

        public RectangleCM(TorriRa.UI.ReportControls.RectangleControl rectangleControl)
            : base(rectangleControl, rectangleControl.RdlReportItem, rectangleControl.OwnerReportControl)
        {
            reportControl = rectangleControl.OwnerReportControl;

            // The remove entry is built here, not in SetupSpecificMenuItems, and is placed
            // straight into Items at a fixed position.
            removeRectangle.Header = CommonResources.GetString("Designer.RemoveRectangleMenuItem");
            removeRectangle.Click += new RoutedEventHandler(RemoveRectangle_Click);
            removeRectangle.IsEnabled = true;
            // Inserting at index 5 needs the base constructor to have already put at least five
            // entries into Items. With fewer entries, Insert throws.
            Items.Insert(5, removeRectangle);
        }

        private void RemoveRectangle_Click(object sender, RoutedEventArgs e)
        {
            // CreateCommand may return null. In that case the click does nothing and no undo entry
            // is recorded.
            var undoCommand = RemoveContainerCommand.CreateCommand(_reportItem);
            if (undoCommand != null)
            {
                _parentReport.GetCommandManager().DoCommand(undoCommand);
            }
        }

        protected override List<object> SetupSpecificMenuItems()
        {
            // none for a rectangle
            return null;
        }


        protected override bool HasHyperlink()
        {
            return false;
        }
    }

    /// <summary>
    /// The context menu for a table
    /// </summary>
    class TableCM : ContextMenuBase
    {
        public TableCM(TorriRa.UI.ReportControls.TableControl tableControl) : base(tableControl, tableControl.RdlReportItem, tableControl.OwnerReportControl) { }

        protected override List<object> SetupSpecificMenuItems()
        {
            // Casting _ownerUIElement is valid because the constructor only accepts a
            // TableControl.
            var table = (TorriRa.UI.ReportControls.TableControl)_ownerUIElement;
            return new List<object>(2)
            {
                new Separator(),
                CreateTableInsertRowsMenuItem(table),
                CreateTableGroupDialogMenuItem(table),
            };
        }

        /// <summary>
        /// This helper is static and internal, so other code can build the same Insert submenu for
        /// any TableControl without a TableCM. Each of the three child entries calls that table
        /// control's own insert handler directly.
        /// </summary>
        internal static MenuItem CreateTableInsertRowsMenuItem(TorriRa.UI.ReportControls.TableControl tableCtrl)
        {
            MenuItem rootMenuItem = new MenuItem();
            rootMenuItem.Header = CommonResources.GetString("Designer.Insert");

            MenuItem tableHeaderMenu = new MenuItem();
            tableHeaderMenu.Header = CommonResources.GetString("Designer.TableHeaderRow");
            tableHeaderMenu.Click += tableCtrl.HandleInsertTableHeaderRow;
            rootMenuItem.Items.Add(tableHeaderMenu);

            tableHeaderMenu = new MenuItem();
            tableHeaderMenu.Header = CommonResources.GetString("Designer.TableDetailsRow");
            tableHeaderMenu.Click += tableCtrl.HandleInsertTableDetailsRow;
            rootMenuItem.Items.Add(tableHeaderMenu);

            tableHeaderMenu = new MenuItem();
            tableHeaderMenu.Header = CommonResources.GetString("Designer.TableFooterRow");
            tableHeaderMenu.Click += tableCtrl.HandleInsertTableFooterRow;
            rootMenuItem.Items.Add(tableHeaderMenu);

            return rootMenuItem;
        }

        internal static MenuItem CreateTableGroupDialogMenuItem(TorriRa.UI.ReportControls.TableControl tableCtrl)
        {
            MenuItem result = new MenuItem();
            result.Header = CommonResources.GetString("Designer.Table.EditGroups");
            // The lambda ignores the sender and event arguments and only opens the table's group
            // editor.
            result.Click += (_, __) => tableCtrl.ShowGroupEditorDialog();
            return result;
        }

        protected override void DoCopy(Object sender, RoutedEventArgs e)
        {
            _parentReport.ClipBoardManager.Copy(_ownerUIElement, false);
        }

        protected override void DoCut(Object sender, RoutedEventArgs e)
        {
            _parentReport.ClipBoardManager.Cut(_ownerUIElement, false);
        }

        protected override void DoDelete(object sender, RoutedEventArgs e)
        {
            _parentReport.ClipBoardManager.Delete(_ownerUIElement, false);
        }

        protected override bool HasHyperlink()
        {
            // don't want any hypers, 'cause it will mess up the text vs image determination.
            return false;
        }
    }

    /// <summary>
    /// TextBox right-click menu
    /// </summary>
    class TextBoxCM : ContextMenuBase
    {
        public TextBoxCM(TorriRa.UI.ReportControls.TextboxControl textboxControl) 
            : base(textboxControl, textboxControl.RdlReportItem, textboxControl.OwnerReportControl) { }

        protected override bool HasHyperlink()
        {
            return true;
        }


        protected override List<object> SetupSpecificMenuItems()
        {
            var itemList = new List<object>();

            // This assumes the report item behind a TextBoxCM is always a Textbox; any other type
            // would make the cast throw.
            var reportTextbox = ((Textbox)_reportItem);
            itemList.Add(new Separator());

            // Summariaztion
            MenuItem summarizeRoot = new MenuItem();
            // Visibility and header both track the textbox's SubType, so the summarize entry
            // shows, hides and renames itself whenever SubType changes while the menu exists.
            summarizeRoot.SetBinding(VisibilityProperty, new Binding("SubType") { Source = reportTextbox, Converter = SummarizeVisibilityConverter.Instance });
            summarizeRoot.SetBinding(HeaderedItemsControl.HeaderProperty, new Binding("SubType") { Source = reportTextbox, Converter = SummarizeMenuItemHeaderConverter.Instance });
            // The child items come from a MultiBinding over Value, SubType and the
            // HandleSummarization delegate. The delegate is passed as a binding source so the
            // converter has a click handler to give the summary items it generates.
            summarizeRoot.SetBinding(ItemsControl.ItemsSourceProperty, new MultiBinding()
            {
                Bindings = 
                {
                    new Binding("Value") { Source = reportTextbox },
                    new Binding("SubType") { Source = reportTextbox },                    
                    new Binding() { Source = new RoutedEventHandler(HandleSummarization) }
                },
                Converter = SummaryFunctionConverter.Instance
            });
            itemList.Add(summarizeRoot);

            // Expression Menu            
            var expressionMenu = new MenuItem();
            // The header text is derived from SubType. The click handler is attached directly, not
            // through the binding.
            expressionMenu.SetBinding(HeaderedItemsControl.HeaderProperty, new Binding("SubType") { Source = reportTextbox, Converter = ExpressionMenuItemHeaderConverter.Instance });
            expressionMenu.Click += new RoutedEventHandler(DoTextExpression);
            itemList.Add(expressionMenu);

            return itemList;
        }

        /// <summary>
        /// Works on the designer's current selection, not on this menu's own item. If a grid is
        /// selected, the prompt only appears when exactly one cell is selected, and that cell is
        /// assumed to be a TextboxControl.
        /// </summary>
        protected void DoTextExpression(object sender, RoutedEventArgs e)
        {
            // Handle dynamic windows a little differently
            if (_parentReport.SelectionManager.SelectedElement is TextboxControl)
            {
                PromptForExpression((TextboxControl)_parentReport.SelectionManager.SelectedElement);
            }
            else if (_parentReport.SelectionManager.SelectedElement is ReportControls.Primatives.GridControl)
            {
                GridControl grid = _parentReport.SelectionManager.SelectedElement as GridControl;

                if (grid.SelectedItems.Count == 1)
                {
                    PromptForExpression((TextboxControl)grid.SelectedItems[0]);
                }
            }
        }

        private void HandleSummarization(object s, RoutedEventArgs e)
        {
            // The chosen summary is read from the clicked element's Tag. If the Tag is missing or
            // is not a string, the click is ignored.
            var selectedSummary = ((FrameworkElement)s).Tag as string;
            if (selectedSummary != null)
            {
                var textBox = (Textbox)_reportItem;
                // The command is built from the textbox's Value and the selected summary name, and
                // runs through the command manager so it can be undone.
                var cmd = new UpdateAggregateTypeCommand(textBox.Value, selectedSummary);
                if (cmd != null)
                {
                    _parentReport.GetCommandManager().DoCommand(cmd);
                }
            }
        }

        /// <summary>
        /// Runs two modal dialogs in order: first the textbox name dialog, then the expression
        /// editor. Both results are committed together only when the editor returns true.
        /// </summary>
        private void PromptForExpression(TextboxControl tbControl)
        {
            if (tbControl != null)
            {
                //use the modal dialog host to display the TextBox Name dialog prior to the expression builder
                ModalDialogHost modalDialogHost = new ModalDialogHost(true, TextboxNameControlPresenter.CreateInstance(tbControl));
                _parentReport.UIEngine.AssociateDialogToParentWindow(modalDialogHost);
                var result = modalDialogHost.ShowDialog();
                // Only an explicit false stops here. A null dialog result goes on to the
                // expression editor.
                if (result == false)
                {
                    return;
                }

                // The editor is seeded with the textbox's current expression source and the
                // report's expression list.
                ExpressionEditorControl expressionEditor = new ExpressionEditorControl(tbControl.RdlTextBox.Value.Source, _parentReport.ExpressionList, tbControl.RdlTextBox);
                _parentReport.UIEngine.AssociateDialogToParentWindow(expressionEditor);
                bool? ret = expressionEditor.ShowDialog();
                // A null or false result from the editor discards both the expression and the name
                // entered in the first dialog.
                if ((ret.HasValue) && (ret.Value))
                {
                    // The current text is stored in OldText before the change command is built and
                    // run.
                    tbControl.OldText = tbControl.Text;

                    var textChangeCommand = TextChangeCommand.CreateCommand(tbControl.RdlTextBox, expressionEditor.ExpressionString, ExpressionSubType.Calculation);

                    // The text change and the rename go into one composite command, so a single
                    // undo reverts both. The text command is skipped if CreateCommand returns
                    // null, but the rename is always added.
                    var wholeCommand = new CompositeCommand(2);
                    if (textChangeCommand != null)
                    {
                        wholeCommand.Add(textChangeCommand);
                    }
                    // The name presenter's ObjectToBeReturned is assumed to be an
                    // IUndoableCommand; anything else makes this cast throw.
                    wholeCommand.Add((IUndoableCommand)modalDialogHost.Presenter.ObjectToBeReturned); //set the new name value for textbox

                    _parentReport.GetCommandManager().DoCommand(wholeCommand);
                }
            }
        }
    }

    /// <summary>
    /// The menu item to toggle subtotal on/off in a textbox cell that is in
    /// dynamic rows or columns of a matrix
    /// </summary>
    class TextBoxInMatrixDynamicGroupingsCM : TextBoxCM
    {
        public TextBoxInMatrixDynamicGroupingsCM(TorriRa.UI.ReportControls.TextboxControl textboxControl)
            : base(textboxControl) { }

        protected override List<object> SetupSpecificMenuItems()
        {
            // The base TextBoxCM always returns a non-null list, so adding to it here is valid.
            var itemList = base.SetupSpecificMenuItems();

            BaseRowsColumnsGrouping matrixGroup; // Matrix rows/columns group the textbox is in (if any)
            // The subtotal entry and its separator are only added when the textbox sits in a
            // matrix's dynamic rows or columns. The group found here is used as the binding source
            // for the header.
            if (MatrixControl.IsItemInDynamicRowsOrColumns(_reportItem, out matrixGroup))
            {
                itemList.Add(new Separator());

                // Matrix subtotalling
                var subMenu = new MenuItem();
                subMenu.SetBinding(HeaderedItemsControl.HeaderProperty,
                    new Binding("Subtotal") { Source = matrixGroup, Converter = SubtotalHeaderConverter.Instance });
                subMenu.Click += this.subtotal_Click;

                var icon = new Image();
                // The icon is converted from a resource bitmap to a WPF image source as PNG and
                // shown at 16 by 16.
                icon.Source = CommonTools.ConvertWin32ImageToWPF(TorriRa.UI.Properties.Resources.MatrixSubtotal16x16, ImageFormat.Png);
                icon.Height = icon.Width = 16;
                subMenu.Icon = icon;

                itemList.Add(subMenu);
            }

            return itemList;
        }

        private void subtotal_Click(object sender, RoutedEventArgs e)
        {
            BaseRowsColumnsGrouping matrixGroup;
            // The group is looked up again at click time rather than kept from menu setup. If the
            // textbox is no longer in a dynamic grouping, the click does nothing.
            if (MatrixControl.IsItemInDynamicRowsOrColumns(_reportItem, out matrixGroup))
            {
                var cmd = MatrixCommandFactory.CreateToggleSubtotalCommand(matrixGroup);
                if (cmd != null) _parentReport.GetCommandManager().DoCommand(cmd);
            }
        }

        class SubtotalHeaderConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Any non-null Subtotal counts as enabled, so the header offers to disable it. For
                // example, null gives the "EnableSubtotal" text and any object gives
                // "DisableSubtotal".
                var subtotal = value != null;
                if (!subtotal) return CommonResources.GetString("Designer.Matrix.EnableSubtotal");
                else return CommonResources.GetString("Designer.Matrix.DisableSubtotal");
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // The header binding only ever reads from the group, so nothing ever calls
                // ConvertBack.
                throw new NotImplementedException();
            }

            /// <summary>
            /// A single shared instance is enough because the converter holds no state.
            /// </summary>
            public static readonly IValueConverter Instance = new SubtotalHeaderConverter();
        }
    }



}
