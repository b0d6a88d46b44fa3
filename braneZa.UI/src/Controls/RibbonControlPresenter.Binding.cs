/*
 * Keeps the ribbon's controls in step with the selected report item and its RDL model.
 * BindSelectedItem runs when the selection changes: it stores the item and its style in
 * _selectedItem and _selectedItemStyle, hooks chart and textbox events, and then pushes sizes,
 * labels and style values onto _ribbonControl. Later edits reach the ribbon through the
 * PropertyChanged handlers. Each handler sorts the sender by type and updates only the ribbon
 * fields for the property that changed. The chart helpers refresh the chart ribbon bars and build
 * an undoable composite command that shows, hides or moves data labels.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Windows.Controls;
using System.Xml.Serialization;
using TorriRa.BusinessLayer;
using TorriRa.RDL;
using TorriRa.UI.ReportControls;
using TorriRa.BusinessLayer.Report;
using TorriRa.Sdk;
using TorriRa.UI.ValueConverters;
using TorriRa.Sdk.Commands;
using System.Collections.Generic;
using System.Windows;


namespace TorriRa.UI.Controls
{
    public partial class RibbonControlPresenter : ICommandPerformer
    {
        #region Private Methods

        /// <summary>
        /// Routes a model change to the ribbon by sender type. A ReportItem updates height, width,
        /// label or rename state, a Style updates one style control, and a DataSource or DataSet
        /// updates its display name. Any other sender, or a property name no case matches, changes
        /// nothing.
        /// </summary>
        private void notifyItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
           
            if (sender is ReportItem)
            {
                // By default the ribbon values are read from the selected item's control, not from
                // the sender itself.
                IRdlReportItemControl notifyItem = _selectedItem as IRdlReportItemControl;
                
                
                // A change on a Table or Matrix is read from _selectedItemContainer instead,
                // because the selected item may be something inside that container. If the
                // container is not an IRdlReportItemControl, notifyItem is null and nothing is
                // updated.
                if (sender is TorriRa.RDL.Table || sender is TorriRa.RDL.Matrix)
                {
                    notifyItem = _selectedItemContainer as IRdlReportItemControl;
                }

                if (notifyItem != null)
                {
                    switch (e.PropertyName.ToString())
                    {
                        // Table, Matrix and other items each have their own height and width
                        // fields on the ribbon, so the sender's type picks which field to write.
                        case "Height":
                            if (sender is TorriRa.RDL.Table)
                            {
                                // Both sides are rounded to Constants.UIDecimalAccuracy before
                                // they are compared, so tiny floating-point differences do not
                                // rewrite the ribbon. With an accuracy of 2, for example, 1.004
                                // and 1.001 both round to 1.00 and no assignment happens.
                                if (Math.Round(_ribbonControl.TableHeightProperty, Constants.UIDecimalAccuracy) != Math.Round(notifyItem.RdlReportItem.Height.Inches, Constants.UIDecimalAccuracy))
                                    _ribbonControl.TableHeightProperty = notifyItem.RdlReportItem.Height.Inches;
                            }
                            else if (sender is TorriRa.RDL.Matrix)
                            {
                                if (Math.Round(_ribbonControl.MatrixHeightProperty, Constants.UIDecimalAccuracy) != Math.Round(notifyItem.RdlReportItem.Height.Inches, Constants.UIDecimalAccuracy))
                                    _ribbonControl.MatrixHeightProperty = notifyItem.RdlReportItem.Height.Inches;
                            }
                            else
                            {
                                if (Math.Round(_ribbonControl.HeightProperty, Constants.UIDecimalAccuracy) != Math.Round(notifyItem.RdlReportItem.Height.Inches, Constants.UIDecimalAccuracy))
                                   _ribbonControl.HeightProperty = notifyItem.RdlReportItem.Height.Inches;
                            }
                            break;
                        case "Width":
                            if (sender is TorriRa.RDL.Table)
                            {
                                if (Math.Round(_ribbonControl.TableWidthProperty, Constants.UIDecimalAccuracy) != Math.Round(notifyItem.RdlReportItem.Width.Inches, Constants.UIDecimalAccuracy))
                                    _ribbonControl.TableWidthProperty = notifyItem.RdlReportItem.Width.Inches;
                            }
                            else if (sender is TorriRa.RDL.Matrix)
                            {
                                if (Math.Round(_ribbonControl.MatrixWidthProperty, Constants.UIDecimalAccuracy) != Math.Round(notifyItem.RdlReportItem.Width.Inches, Constants.UIDecimalAccuracy))
                                    _ribbonControl.MatrixWidthProperty = notifyItem.RdlReportItem.Width.Inches;
                            }
                            else
                            {
                                if (Math.Round(_ribbonControl.WidthProperty, Constants.UIDecimalAccuracy) != Math.Round(notifyItem.RdlReportItem.Width.Inches, Constants.UIDecimalAccuracy))
                                    _ribbonControl.WidthProperty = notifyItem.RdlReportItem.Width.Inches;
                            }
                            break;
                        case "DisplayName":
                            // A blank DisplayName falls back to the trimmed Name, so the label box
                            // is not left empty.
                            string label = notifyItem.RdlReportItem.DisplayName;
                            if (label.Equals(string.Empty))
                                label = notifyItem.RdlReportItem.Name.Trim();
                            
                            
                            if (sender is TorriRa.RDL.Table)
                            {
                                _ribbonControl.TableLabel = label;
                            }
                            else if (sender is TorriRa.RDL.Matrix)
                            {
                                _ribbonControl.MatrixLabel = label;
                            }
                            else
                                _ribbonControl.ReportItemLabel = label;

                            break;
                        case "SubType":
                            // A change of SubType can change whether the item may be renamed, so
                            // the label's enabled state is worked out again.
                            UpdateLabelEnabled(notifyItem);
                            break;
                    }
                 }
            }
            else if (sender is TorriRa.RDL.Style)
            {
                // Forwards the changed property name so that only the matching ribbon control is
                // refreshed.
                BindStylesToControls(sender as TorriRa.RDL.Style, e.PropertyName.ToString());
            }
            else if (sender is TorriRa.RDL.DataSource)
            {
                switch (e.PropertyName.ToString())
                {
                    case "DisplayName":
                        // Only DisplayName is mirrored for data sources. Other properties are
                        // ignored here.
                        UpdateDataSourceDisplayName((TorriRa.RDL.DataSource)sender);
                        break;
                   
                }
            }
            else if (sender is TorriRa.RDL.DataSet)
            {
                switch (e.PropertyName.ToString())
                {
                    case "DisplayName":
                        // Only DisplayName is mirrored for data sets. Other properties are ignored
                        // here.
                        UpdateDataSetDisplayName((TorriRa.RDL.DataSet)sender);
                        break;


                }
            }

        }

        /// <summary>
        /// Hooked up in BindSelectedItem when a textbox is selected. It keeps the wrap and shrink
        /// checkboxes and the format buttons in line with later edits to the textbox. A sender that
        /// is not a Textbox is ignored.
        /// </summary>
        private void RdlTextBox_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Textbox t = sender as Textbox;
            if (t != null)
            {
                switch (e.PropertyName.ToString())
                {
                    case "CanGrow":
                        // CanGrow is shown as the "wrap text" state and CanShrink as the "shrink
                        // to text" state.
                        _ribbonControl.WrapTextChecked = t.CanGrow;
                        break;
                    case "CanShrink":
                        _ribbonControl.ShrinkToTextChecked = t.CanShrink;
                        break;
                    case "SubType":
                        // Format buttons apply only to textboxes whose value is not plain text. Text
                        // disables them.
                        if (t.SubType == ExpressionSubType.Text)
                        {
                            _ribbonControl.DisableTextboxFormatButtons();
                        }
                        else
                            _ribbonControl.EnableTextboxFormatButtons();
                        break;                        
                }
            }
        }

        /// <summary>
        /// The sort buttons are enabled only when the newly selected grid row maps to an RDL table
        /// row that has a parent group. A null row, a failed lookup or a row with no group disables
        /// both buttons.
        /// </summary>
        private void tableCtrl_SelectedGridRowChanged(object sender, PropertyChangedEventArgs<TorriRa.UI.ReportControls.Primatives.GridRow> e)
        {
            bool enabled = false;
            if (e.NewValue != null)
            {                
                TableControl tableControl = (TableControl)sender;
                TableRow tableRow = null;
                if (tableControl.TryGetRdlTableRow(e.NewValue, out tableRow))
                {
                    if (null != RDLTableUtils.GetParentGroup(tableRow))
                    {
                        enabled = true;
                    }
                }
            }
            // Both buttons always get the same value, so they are enabled or disabled together.
            _ribbonControl.TableSortAscendingButtonEnabled = enabled;
            _ribbonControl.TableSortDescendingButtonEnabled = enabled;
        }


        /// <summary>
        /// Does nothing when the same element is selected again. Otherwise it sets the selection
        /// state and then binds in a set order. _selectedItemStyle must be set before
        /// BindPropertiesToControls, which reads its border values. The chart title alignment comes
        /// last so that it overrides the alignment taken from the style.
        /// </summary>
        private void BindSelectedItem(FrameworkElement element)
        {

            if (_selectedItem != element)
            {
                _selectedItem = element;

                if (_selectedItem is ChartControl)
                {
                    ChartControl cControl = _selectedItem as ChartControl;
                    // For a chart, the style used is that of the selected sub part, such as an
                    // axis or a data label, not the chart as a whole.
                    _selectedItemStyle = cControl.SelectedSubPart.RdlStyle;
                    

                    // These subscriptions let the ribbon follow changes to the chart's sub parts,
                    // its selected sub part and its chart type after the chart has been selected.
                    cControl.ActiveSubPartsChanged += new ChartSubPartsChangedEventHandler(HandleChartActiveSubPartsChanged);
                    cControl.SelectedSubPartChanged += new ChartSelectedSubPartChangedEventHandler(HandleChartSelectedSubPartChanged);

                    cControl.ChartTypeChanged += HandleChartTypeChanged;

                    // The active sub parts are sorted before they fill the element selection combo
                    // box, so the combo box lists them in sorted order.
                    cControl.ActiveSubParts.Sort(true);
                    _ribbonControl.UpdateChartElementSelectionComboBox(cControl.ActiveSubParts);

                    EnableSelectedChartElementRibbon(cControl.SelectedSubPart.SubPartType);
                    _ribbonControl.CurrentSelectedChartSubPart = cControl.SelectedSubPart;
                    UpdateChartQuickLayoutStyleRibonBar(cControl.RdlChart.Type.ToString());
                    // The layout ribbon is reset first. The pie and doughnut options are enabled
                    // only afterwards, for those chart types.
                    _ribbonControl.ResetToInitialChartLayoutRibbonLayout();

                    if (cControl.RdlChart.Type == ChartType.Pie || cControl.RdlChart.Type == ChartType.Doughnut)
                    {
                        _ribbonControl.EnablePieDoughnutChartLayoutRibbon();                        
                    }

                    // Only data labels and the X and Y axes carry number formats, so only they
                    // turn on the format buttons.
                    if (cControl.SelectedSubPart.SubPartType == ChartSubPart.ChartSubPartType.DataLabel || cControl.SelectedSubPart.SubPartType == ChartSubPart.ChartSubPartType.XAxis || cControl.SelectedSubPart.SubPartType == ChartSubPart.ChartSubPartType.YAxis)
                        _ribbonControl.EnableTextboxFormatButtons();
                    else
                        _ribbonControl.DisableTextboxFormatButtons();
                }
                else if (_selectedItem != null)
                {
                    // A non-chart item's style comes from its IHasStyle implementation.
                    _selectedItemStyle = (_selectedItem as IHasStyle).RdlStyle;

                    if (_selectedItem is TextboxControl)
                    {
                        TextboxControl t = _selectedItem as TextboxControl;
                        // Subscribing here lets later changes to CanGrow, CanShrink and SubType
                        // reach the ribbon through RdlTextBox_PropertyChanged.
                        t.RdlTextBox.PropertyChanged += new PropertyChangedEventHandler(RdlTextBox_PropertyChanged);
                        _ribbonControl.ShrinkToTextChecked = t.RdlTextBox.CanShrink;
                        _ribbonControl.WrapTextChecked = t.RdlTextBox.CanGrow;

                        // Textboxes whose SubType is plain Text get no format buttons. Every other
                        // sub type enables them.
                        if (t.RdlTextBox.SubType != ExpressionSubType.Text)
                        {
                            _ribbonControl.EnableTextboxFormatButtons();
                        }
                        else
                            _ribbonControl.DisableTextboxFormatButtons();

                    }
                    else
                    {
                        // Items that are neither charts nor textboxes never show the format
                        // buttons.
                        _ribbonControl.DisableTextboxFormatButtons();
                    }
                }

                // When the selection is cleared, BindProperties is skipped.
                // BindPropertiesToControls then gets null and does nothing.
                if (_selectedItem != null)
                    BindProperties((_selectedItem as IRdlReportItemControl).RdlReportItem);

                // Now Set the Style Controls on the Ribbon Bar to the Style Properties
                BindStyles(_selectedItemStyle);
                // Pushes every enabled style property onto the ribbon in one pass.
                BindStylesToControls(_selectedItemStyle);
                BindPropertiesToControls(_selectedItem as IRdlReportItemControl);
                
                if (_selectedItem is ChartControl)
                {                                        
                    // Runs after the style binding, because a selected axis title's position
                    // replaces the text alignment that the style set.
                    SetChartTitleAlignment(_selectedItem as ChartControl);
                }
            }
        }

        /// <summary>
        /// Pushes a whole style onto the ribbon. Each value is applied only when its Enabled flag
        /// is set, so disabled properties leave their controls as they are. A null style does
        /// nothing.
        /// </summary>
        private void BindStylesToControls(TorriRa.RDL.Style style)
        {
            if (style != null)
            {
                if (style.FontFamilyEnabled)
                {
                    if (!_ribbonControl.FontName.Equals(style.FontFamily))
                        _ribbonControl.FontName = style.FontFamily.Source;
                }

                if (style.FontSizeEnabled)
                {
                    // The font size's string form has its last two characters removed, such as a
                    // two-letter unit suffix, and the rest is parsed with the invariant culture.
                    // Convert.ToInt32 then rounds half to even. For example, "10.5pt" gives 10.5,
                    // which becomes 10, and "11.5pt" gives 12.
                    int fontSize = Convert.ToInt32(Convert.ToDouble(style.FontSize.ToString().Remove(style.FontSize.ToString().Length - 2), CultureInfo.InvariantCulture));
                    if (_ribbonControl.FontSize != fontSize)
                        _ribbonControl.FontSize = fontSize;
                }

                if (style.FontStyleEnabled)
                    _ribbonControl.ItalicChecked = (style.FontStyle.Value == TorriRa.BusinessLayer.Report.FontStyle.Italic);
                if (style.FontWeightEnabled)
                    SetFontBold(style.FontWeight.Value);
                if (style.TextDecorationEnabled)
                    SetTextDecoration(style.TextDecoration.Value);
                if (style.TextAlignEnabled)
                    SetTextAlignment(style.TextAlign.Value);
                if (style.VerticalAlignEnabled)
                    SetVerticalAlignment(style.VerticalAlign.Value);
                if (style.DirectionEnabled)
                    SetTextDirection(style.Direction.Value);
                if (style.WritingModeEnabled)
                    SetWritingMode(style.WritingMode.Value);
                if (style.BackgroundGradientEndColorEnabled)
                {
                    // A null gradient end colour is shown as white.
                    if (style.BackgroundGradientEndColor != null)
                        _ribbonControl.EndColor = System.Drawing.Color.FromName(style.BackgroundGradientEndColor.Source);
                    else
                        _ribbonControl.EndColor = System.Drawing.Color.White;
                }
                if (style.FormatEnabled)
                {
                    _ribbonControl.TextFormat = style.Format.Source;
                }
                
                // Border width and border style are not pushed to the ribbon when the style
                // belongs to a Table or Matrix.
                if (!(style.ParentElement is Table) && !(style.ParentElement is Matrix))
                {
                    _ribbonControl.BorderWidthProperty = style.BorderWidth;
                }

                if (!(style.ParentElement is Table) && !(style.ParentElement is Matrix))
                {
                    _ribbonControl.BorderStyleProperty = style.BorderStyle;
                }
            }
        }

        /// <summary>
        /// The single-property form of the style binding, called from notifyItem_PropertyChanged.
        /// It follows the same Enabled flags and the same Table and Matrix border rule as the full
        /// pass. Property names that are not listed are ignored.
        /// </summary>
        private void BindStylesToControls(TorriRa.RDL.Style style, string propertyName)
        {
            if (style != null)
            {
                switch (propertyName)
                {
                    case "FontFamily":
                        if (style.FontFamilyEnabled)
                        {
                            if (!_ribbonControl.FontName.Equals(style.FontFamily))
                                _ribbonControl.FontName = style.FontFamily.Source;
                        }

                        break;
                    case "FontSize":
                        if (style.FontSizeEnabled)
                        {
                            // Same parsing as the full pass: the last two characters are removed,
                            // the rest is parsed with the invariant culture and rounded to an int.
                            int fontSize = Convert.ToInt32(Convert.ToDouble(style.FontSize.ToString().Remove(style.FontSize.ToString().Length - 2), CultureInfo.InvariantCulture));
                            if (_ribbonControl.FontSize != fontSize)
                                _ribbonControl.FontSize = fontSize;
                        }

                        break;
                    case "FontStyle":
                        if (style.FontStyleEnabled)
                            _ribbonControl.ItalicChecked = (style.FontStyle.Value == TorriRa.BusinessLayer.Report.FontStyle.Italic);
                        break;
                    case "FontWeight":
                        if (style.FontWeightEnabled)
                            SetFontBold(style.FontWeight.Value);
                        break;
                    case "TextDecoration":
                        if (style.TextDecorationEnabled)
                            SetTextDecoration(style.TextDecoration.Value);
                        break;
                    case "TextAlign":
                        if (style.TextAlignEnabled)
                            SetTextAlignment(style.TextAlign.Value);
                        break;
                    case "VerticalAlign":
                        if (style.VerticalAlignEnabled)
                            SetVerticalAlignment(style.VerticalAlign.Value);
                        break;
                    case "Direction":
                        if (style.DirectionEnabled)
                            SetTextDirection(style.Direction.Value);
                        break;
                    case "WritingMode":
                        if (style.WritingModeEnabled)
                            SetWritingMode(style.WritingMode.Value);
                        break;
                    case "BackgroundGradientEndColor":
                        if (style.BackgroundGradientEndColorEnabled)
                        {
                            if (style.BackgroundGradientEndColor != null)
                            {
                                _ribbonControl.EndColor = System.Drawing.Color.FromName(style.BackgroundGradientEndColor.Source);
                            }
                            else
                            {
                                _ribbonControl.EndColor = System.Drawing.Color.White;
                            }
                        }
                        break;
                    case "BorderWidth":
                        if(!(style.ParentElement is Table) && !(style.ParentElement is Matrix))
                        { 
                            _ribbonControl.BorderWidthProperty = style.BorderWidth; 
                        }
                        break;
                    case "BorderStyle":
                        if(!(style.ParentElement is Table) && !(style.ParentElement is Matrix))
                        {
                            _ribbonControl.BorderStyleProperty = style.BorderStyle;
                        }
                        break;

                    case "Format":
                        if(style.FormatEnabled)
                        {
                            _ribbonControl.TextFormat = style.Format.Source;
                        }
                        break;
                }

               
            }
        }
        /// <summary>
        /// Writes height and width in inches and the display name into the table, matrix or general
        /// fields, depending on the control type. Only the general case also shows the border, read
        /// from _selectedItemStyle, so that field must already be set. The labels here use
        /// DisplayName as it is, with no fallback to Name. A null control does nothing.
        /// </summary>
        private void BindPropertiesToControls(IRdlReportItemControl property)
        {
            if (property != null)
            {
                if (property is TableControl)
                {
                    _ribbonControl.TableHeightProperty = property.RdlReportItem.Height.Inches;
                    _ribbonControl.TableWidthProperty = property.RdlReportItem.Width.Inches;
                    _ribbonControl.TableLabel = property.RdlReportItem.DisplayName;
                     
                }
                else if (property is MatrixControl)
                {
                    _ribbonControl.MatrixHeightProperty = property.RdlReportItem.Height.Inches;
                    _ribbonControl.MatrixWidthProperty = property.RdlReportItem.Width.Inches;
                    _ribbonControl.MatrixLabel = property.RdlReportItem.DisplayName;
                }
                else
                {
                    _ribbonControl.HeightProperty = property.RdlReportItem.Height.Inches;
                    _ribbonControl.WidthProperty = property.RdlReportItem.Width.Inches;
                    _ribbonControl.ReportItemLabel = property.RdlReportItem.DisplayName;
                    _ribbonControl.BorderStyleProperty = _selectedItemStyle.BorderStyle;
                    _ribbonControl.BorderWidthProperty = _selectedItemStyle.BorderWidth;

                }
                    // Runs for all three kinds of control, so the rename state is refreshed on
                    // every binding.
                    UpdateLabelEnabled(property);
                
            }

        }

        private void UpdateLabelEnabled(IRdlReportItemControl property)
        {
            // The label box's enabled state comes from the shared rename rule in
            // IsRenameReportItemEnabled.
            _ribbonControl.ReportItemLabelEnabled = IsRenameReportItemEnabled(property.RdlReportItem);
        }

        private void UpdateDataSourceDisplayName(TorriRa.RDL.DataSource dataSource)
        {
            // The third argument is true for a data source and false for a data set, since both go
            // through the same ribbon method.
            _ribbonControl.UpdateDataSourceSetDisplayName(dataSource.Name, dataSource.DisplayName, true);
        }

        private void UpdateDataSetDisplayName(TorriRa.RDL.DataSet dataSet)
        {
            _ribbonControl.UpdateDataSourceSetDisplayName(dataSet.Name, dataSet.DisplayName, false);
        }

        /// <summary>
        /// Internal and static so the rename rule can be shared. Every item that is not a Textbox
        /// may be renamed. A Textbox may be renamed only when its value's sub type is Text or
        /// Calculation.
        /// </summary>
        internal static bool IsRenameReportItemEnabled(TorriRa.RDL.ReportItem reportItem)
        {
            bool enabled = true;

            if (reportItem is Textbox)
            {
                ExpressionSubType subType = ((Textbox)reportItem).Value.SubType;
                // Only plain text or a calculation may be renamed; the other sub types name
                // the textbox after what it shows.
                enabled = (subType == ExpressionSubType.Text || subType == ExpressionSubType.Calculation);
            }

            return enabled;
        }

        #region Alignment 

        /// <summary>
        /// All four alignment buttons are cleared first, so exactly one ends up checked. General,
        /// and any value not listed, checks General.
        /// </summary>
        private void SetTextAlignment(TextAlign alignment)
        {
            _ribbonControl.AlignLeftChecked = false;
            _ribbonControl.AlignCenterChecked = false;
            _ribbonControl.AlignRightChecked = false;
            _ribbonControl.AlignGeneralChecked = false;
            switch (alignment)
            {
                case TextAlign.Center:
                    _ribbonControl.AlignCenterChecked = true;
                    break;
                case TextAlign.Left:
                    _ribbonControl.AlignLeftChecked = true;
                    break;
                case TextAlign.Right:
                    _ribbonControl.AlignRightChecked = true;
                    break;
                case TextAlign.General:
                default:
                    _ribbonControl.AlignGeneralChecked = true;
                    break;
            }
        }

        #endregion

        #region Fonts

        private void SetFontBold(TorriRa.BusinessLayer.Report.FontWeight rdlFontWeight)
        {
            // The RDL weight is converted to a WPF FontWeight first, so the check can compare it
            // against the standard FontWeights values.
            System.Windows.FontWeight fontWeight = ReportFontWeightConverter.ConvertToWindowFontWeight(rdlFontWeight);

            // Bold, DemiBold and Heavy count as bold. Any other converted weight leaves the button
            // unchecked.
            _ribbonControl.BoldChecked = (fontWeight == FontWeights.Bold || fontWeight == FontWeights.DemiBold || fontWeight == FontWeights.Heavy);
        }

        /// <summary>
        /// Shows the selected axis title's position as text alignment. On a Bar chart the axes are
        /// swapped: the X axis title belongs to the value axis and the Y axis title to the category
        /// axis. Other sub parts leave the alignment as it is.
        /// </summary>
        private void SetChartTitleAlignment(ChartControl chartControl)
        {
            if (chartControl != null)
            {

                TorriRa.RDL.Title title = null;

                if (chartControl.SelectedSubPart.SubPartType == ChartSubPart.ChartSubPartType.XAxisTitle)
                {
                    if (chartControl.RdlChart.Type == ChartType.Bar)
                        title = chartControl.RdlChart.ValueAxis.Axis.Title;
                    else
                        title = chartControl.RdlChart.CategoryAxis.Axis.Title;
                }
                else if (chartControl.SelectedSubPart.SubPartType == ChartSubPart.ChartSubPartType.YAxisTitle)
                {
                    if (chartControl.RdlChart.Type == ChartType.Bar)
                        title = chartControl.RdlChart.CategoryAxis.Axis.Title;
                    else
                        title = chartControl.RdlChart.ValueAxis.Axis.Title;
                }
                if (title != null)
                {
                    // The title's position is mapped to a TextAlign so the same alignment buttons
                    // can show it.
                    SetTextAlignment(CommonTools.ConvertRdlTitlePositionToTextAlign(title.Position));
                }
            }
        }

        /// <summary>
        /// All three decoration buttons are cleared first. None, or any value not listed, leaves
        /// them all unchecked.
        /// </summary>
        private void SetTextDecoration(TorriRa.BusinessLayer.Report.TextDecoration decoration)
        {
            _ribbonControl.UnderlineChecked = false;
            _ribbonControl.StrikethroughChecked = false;
            _ribbonControl.OverlineChecked = false;
            switch (decoration)
            {
                case TorriRa.BusinessLayer.Report.TextDecoration.Underline:
                    _ribbonControl.UnderlineChecked = true;
                    break;
                case TorriRa.BusinessLayer.Report.TextDecoration.LineThrough:
                    _ribbonControl.StrikethroughChecked = true;
                    break;
                case TorriRa.BusinessLayer.Report.TextDecoration.Overline:
                    _ribbonControl.OverlineChecked = true;
                    break;
            }
        }

        /// <summary>
        /// Exactly one direction button ends up checked. Any value other than RightToLeft checks
        /// LTR.
        /// </summary>
        private void SetTextDirection(TorriRa.BusinessLayer.Report.Direction direction)
        {
            _ribbonControl.LTRChecked = false;
            _ribbonControl.RTLChecked = false;
            switch (direction)
            {
                case TorriRa.BusinessLayer.Report.Direction.RightToLeft:
                    _ribbonControl.RTLChecked = true;
                    break;
                case TorriRa.BusinessLayer.Report.Direction.LeftToRight:
                default:
                    _ribbonControl.LTRChecked = true;
                    break;
            }
        }

        /// <summary>
        /// Exactly one vertical alignment button ends up checked. Top, and any value not listed,
        /// checks Top.
        /// </summary>
        private void SetVerticalAlignment(TorriRa.BusinessLayer.Report.VerticalAlign alignment)
        {
            _ribbonControl.AlignTopChecked = false;
            _ribbonControl.AlignMiddleChecked = false;
            _ribbonControl.AlignBottomChecked = false;
            switch (alignment)
            {
                case TorriRa.BusinessLayer.Report.VerticalAlign.Bottom:
                    _ribbonControl.AlignBottomChecked = true;
                    break;
                case TorriRa.BusinessLayer.Report.VerticalAlign.Middle:
                    _ribbonControl.AlignMiddleChecked = true;
                    break;
                case TorriRa.BusinessLayer.Report.VerticalAlign.Top:
                default:
                    _ribbonControl.AlignTopChecked = true;
                    break;
            }
        }

        /// <summary>
        /// Any mode other than top-bottom, right-left is shown as left-right, top-bottom.
        /// </summary>
        private void SetWritingMode(TorriRa.BusinessLayer.Report.WritingMode mode)
        {
            // Both buttons are cleared first so that only the matching one ends up checked.
            _ribbonControl.LRTBChecked = false;
            _ribbonControl.TBRLChecked = false;
            switch (mode)
            {
                case TorriRa.BusinessLayer.Report.WritingMode.TopToBottomAndRightToLeft:
                    _ribbonControl.TBRLChecked = true;
                    break;
                case TorriRa.BusinessLayer.Report.WritingMode.LeftToRightAndTopToBottom:
                default:
                    _ribbonControl.LRTBChecked = true;
                    break;
            }
        }

        #endregion

        #region Chart related Helpers

        /// <summary>
        /// The quick layout and quick style bars are both refreshed from the chart type's name, so
        /// the two stay matched to the chart type.
        /// </summary>
        void UpdateChartQuickLayoutStyleRibonBar(string chartType)
        {
            _ribbonControl.UpdateChartQuickLayoutRibbonBar(chartType);
            _ribbonControl.UpdateChartQuickStyleRibbonBar(chartType);
        }

        void HandleChartTypeChanged(object sender, EventArgs e)
        {
            // The sender is cast straight to ChartControl, so this handler expects only chart
            // controls, which is where BindSelectedItem subscribes it.
            UpdateChartQuickLayoutStyleRibonBar(((ChartControl)sender).RdlChart.Type.ToString());
        }

        /// <summary>
        /// Builds one undoable command that sets data label visibility and, when newPosition has a
        /// value, position. On charts other than pie or doughnut, with a Series or DataLabel sub
        /// part selected, it changes that one label. Otherwise it changes the label of every data
        /// point in every series. A sub command is added only for a value that actually differs, so
        /// the result can be empty. For example, 2 series of 3 points, all hidden, with
        /// newVisibility true and newPosition null, give 6 visibility commands.
        /// </summary>
        IUndoableCommand CreateDataLabelVisibilityPositionChangeCommand(ChartControl chartControl, bool newVisibility, DataLabelPosition? newPosition)
        {
            CompositeCommand result = new CompositeCommand();

            DataLabel dataLabel = null;
            if (chartControl.RdlChart.Type != ChartType.Pie && chartControl.RdlChart.Type != ChartType.Doughnut)
            {
                if (chartControl.SelectedSubPart.SubPartType == ChartSubPart.ChartSubPartType.Series)
                {
                    // If no data label is found for the series, dataLabel stays null and the code
                    // falls through to updating every data point.
                    dataLabel = ChartSeriesSubPart.GetDataLabel(chartControl.SelectedSubPart as ChartSeriesSubPart);
                }
                else if (chartControl.SelectedSubPart.SubPartType == ChartSubPart.ChartSubPartType.DataLabel)
                {
                    dataLabel = (chartControl.SelectedSubPart as ChartSeriesDataLabelSubPart).DataLabel;
                }
            }

            if (dataLabel != null)
            {
                if (dataLabel.Visible != newVisibility)
                {
                    //Modify the Data Label Visibility                   
                    DataLabelVisibilityChangeCommand dataLabelVisibilityChangeCommand = new DataLabelVisibilityChangeCommand(dataLabel, newVisibility);
                    result.Add(dataLabelVisibilityChangeCommand);
                }

                // A null newPosition leaves every position as it is and changes only visibility.
                if (newPosition.HasValue && dataLabel.Position != newPosition.Value)
                {
                    //Modify the Data Label Position
                    DataLabelPositionChangeCommand dataLabelPositionChangeCommand = new DataLabelPositionChangeCommand(dataLabel, newPosition.Value);
                    result.Add(dataLabelPositionChangeCommand);
                }
            }
            else
            {
                // Pie and doughnut charts always take this path, as do selections other than a
                // series or a data label.
                foreach (ChartSeries series in chartControl.RdlChart.ChartData)
                {
                    foreach (DataPoint dataPoint in series.DataPoints)
                    {
                        if (dataPoint.DataLabel.Visible != newVisibility)
                        {
                            //Modify the Data Label Visibility                   
                            DataLabelVisibilityChangeCommand dataLabelVisibilityChangeCommand = new DataLabelVisibilityChangeCommand(dataPoint.DataLabel, newVisibility);
                            result.Add(dataLabelVisibilityChangeCommand);
                        }

                        if (newPosition.HasValue && dataPoint.DataLabel.Position != newPosition.Value)
                        {
                            //Modify the Data Label Position
                            DataLabelPositionChangeCommand dataLabelPositionChangeCommand = new DataLabelPositionChangeCommand(dataPoint.DataLabel, newPosition.Value);
                            result.Add(dataLabelPositionChangeCommand);
                        }
                    }
                }
            }
            // The composite is returned without being run here. The caller runs it, which makes
            // all the label changes a single undoable step.
            return result;



        }

        #endregion

        #endregion
    }
}
