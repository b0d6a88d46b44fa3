/*
 * Connects RDL report item model objects to WPF designer controls through data bindings.
 * AddReportItemBindings binds an item's name, tooltip, position, size and visibility onto its
 * control. AddStyleBindings binds only the style properties the style marks as enabled, and defers
 * the border adorner until the control has loaded. The generic change handlers push a changed
 * property value either into the control's canvas position or back into the item's RDL
 * expressions. The remaining methods build localized type names and the tooltip multi-binding, and
 * BindingCollection records the expression of each binding it creates.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TorriRa.RDL;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interop;
using TorriRa.UI.ValueConverters;
using TorriRa.UI.Adorners;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Documents;
using TorriRa.Common;
using TorriRa.BusinessLayer.Report;
using Style = TorriRa.RDL.Style;
using Image = TorriRa.RDL.Image;
using Line = TorriRa.RDL.Line;
using Rectangle = TorriRa.RDL.Rectangle;
using Table = TorriRa.RDL.Table;
using Matrix = TorriRa.RDL.Matrix;
using List = TorriRa.RDL.List;

namespace TorriRa.UI.ReportControls
{
    /// <summary>
    /// The private constructor means no instance is ever made; the class is a static helper and the
    /// owner type of the Top and Left dependency properties.
    /// </summary>
    public class ReportItemHelper : DependencyObject
    {
        private static readonly TorriRa.Logging.ILogger LOGGER = TorriRa.BusinessLayer.SDK.GetLogger(typeof(ReportItemHelper));

        #region Fields

        private ReportItemHelper()
        {
        }

        #region Top Property

        /// <summary>
        /// Non-line elements get this property through a binding to the item's Top. Its NaN default
        /// is the same value Canvas uses for an unset offset.
        /// </summary>
        public static readonly DependencyProperty TopProperty = DependencyProperty.Register("Top",
                                                                     typeof(double),
                                                                     typeof(ReportItemHelper),
                                                                     new PropertyMetadata(Double.NaN));

        #endregion

        #region Left Property

        public static readonly DependencyProperty LeftProperty = DependencyProperty.Register("Left",
                                                                     typeof(double),
                                                                     typeof(ReportItemHelper),
                                                                     new PropertyMetadata(Double.NaN));

        #endregion

        #endregion

        /// <summary>
        /// Objects that are not of ControlType are ignored. The new value is converted to a double
        /// and set as the canvas left offset, with no further unit scaling here.
        /// </summary>
        internal static void UpdateLeftHandler<ControlType>(DependencyObject obj, DependencyPropertyChangedEventArgs e)
            where ControlType : UIElement
        {
            ControlType child = obj as ControlType;
            if (child == null)
            {
                return;
            }

            double inches = Convert.ToDouble(e.NewValue);
            Canvas.SetLeft(child, inches);
        }

        /// <summary>
        /// This is the vertical counterpart of UpdateLeftHandler and follows the same rules,
        /// setting Canvas.Top instead of Canvas.Left.
        /// </summary>
        internal static void UpdateTopHandler<ControlType>(DependencyObject obj, DependencyPropertyChangedEventArgs e)
            where ControlType : UIElement
        {
            ControlType child = obj as ControlType;
            if (child == null)
            {
                return;
            }

            double inches = Convert.ToDouble(e.NewValue);
            Canvas.SetTop(child, inches);
        }

        /// <summary>
        /// Writes the new value back, as text, into the RDL item's tooltip expression, which then
        /// runs its own validation.
        /// </summary>
        internal static void UpdateTooltipHandler<ControlType>(DependencyObject obj, DependencyPropertyChangedEventArgs e)
            where ControlType : UIElement, IRdlReportItemControl
        {
            ControlType child = obj as ControlType;
            if (child == null)
            {
                return;
            }

            child.RdlReportItem.ToolTip.SetSourceAndValidate(Convert.ToString(e.NewValue));
        }

        /// <summary>
        /// Writes the new value, as text, into the Hidden expression of the item's visibility, so
        /// changes on the control end up in the RDL model.
        /// </summary>
        internal static void UpdateVisibilityHandler<ControlType>(DependencyObject obj, DependencyPropertyChangedEventArgs e)
            where ControlType: UIElement, IRdlReportItemControl
        {
            ControlType child = obj as ControlType;
            if (child == null)
            {
                return;
            }
            child.RdlReportItem.Visibility.Hidden.SetSourceAndValidate(Convert.ToString(e.NewValue));
        }

        /// <summary>
        /// Every binding set here reads from the RDL item. Position and size values pass through
        /// LengthUnitConverter.
        /// </summary>
        internal static void AddReportItemBindings(ReportItem reportItem, FrameworkElement element)
        {
            BindingCollection bindings = new BindingCollection();
            bindings.Add(element.SetBinding(FrameworkElement.ToolTipProperty,
                                           CreateTooltipBinding(reportItem)));
            // The TwoWay mode means a Name change made on the control is written back to the
            // item's Name.
            bindings.Add(
                reportItem,
                "Name",
                element,
                FrameworkElement.NameProperty,
                null,
                BindingMode.TwoWay
                );

            // For a line, Top and Left map to the start point (Y1, X1) and Height and Width map to
            // the end point (Y2, X2) instead of to the control's own size.
            if (element is LineControl)
            {
                bindings.Add(reportItem, "Height", element,
                                LineHelper.Y2Property, LengthUnitConverter.Instance);

                bindings.Add(reportItem, "Width", element,
                                LineHelper.X2Property, LengthUnitConverter.Instance);

                bindings.Add(reportItem, "Top", element,
                    LineHelper.Y1Property, LengthUnitConverter.Instance);

                bindings.Add(reportItem, "Left", element,
                                LineHelper.X1Property, LengthUnitConverter.Instance);
            }
            else
            {
                bindings.Add(reportItem, "Top", element,
                    TopProperty, LengthUnitConverter.Instance);

                bindings.Add(reportItem, "Left", element,
                    LeftProperty, LengthUnitConverter.Instance);
                // Tables and matrices get position bindings only, so their control size is not
                // driven by the item's Width and Height.
                if (!(reportItem is Table || reportItem is Matrix))
                {
                    bindings.Add(reportItem, "Height", element,
                        FrameworkElement.HeightProperty, LengthUnitConverter.Instance);
                    bindings.Add(reportItem, "Width", element,
                                FrameworkElement.WidthProperty, LengthUnitConverter.Instance);
                }

            }
            // Visibility is expressed as opacity, so a hidden item keeps its place in the layout.
            AddVisibilityBinding(element, reportItem.Visibility);
        }

        /// <summary>
        /// Registers the control type as an extra owner of a framework property, then replaces that
        /// property's metadata for the control type. WPF rejects a metadata object that is already
        /// tied to another type, so each call needs a fresh instance.
        /// </summary>
        public static void UpdateFrameworkPropertyMetadata(DependencyProperty frameworkProperty, Type reportControlType, FrameworkPropertyMetadata metadata)
        {
            frameworkProperty.AddOwner(reportControlType);
            frameworkProperty.OverrideMetadata(reportControlType, metadata);
        }

        /// <summary>
        /// Each style property is bound only when its Enabled flag is set. Several are also skipped
        /// when the value is null, so the control keeps its own default.
        /// </summary>
        internal static void AddStyleBindings(Style style, FrameworkElement element)
        {
            BindingCollection bindings;
            bindings = new BindingCollection();

            // Chart controls never get a style background. For other elements, the background
            // property is chosen by whether the element is a Control or a Panel.
            if (style.BackgroundColorEnabled && !(element is ChartControl))
            {
                DependencyProperty property = null;
                if (element is Control)
                {
                    property = Control.BackgroundProperty;
                }
                else if (element is Panel)
                {
                    property = Panel.BackgroundProperty;
                }
                bindings.Add(style, "BackgroundColor", element, property,
                                        ColorStringToBrushConverter.Instance);
            }
            // Lines draw their border as the shape stroke: border colour, style and width become
            // stroke brush, dash array and thickness.
            if (element is LineControl)
            {
                bindings.Add(style, "BorderColor.Default", element, Shape.StrokeProperty,
                            LineColorStringToBrushConverter.Instance);
                bindings.Add(style, "BorderStyle.Default", element, Shape.StrokeDashArrayProperty,
                            ReportBorderStyleToLineStyle.Instance);
                bindings.Add(style, "BorderWidth.Default", element, Shape.StrokeThicknessProperty,
                                    LengthUnitConverter.Instance);
            }
            else
            {
                // An adorner layer only exists once the element is in the visual tree, so other
                // elements attach the border adorner from the Loaded event.
                element.Loaded += delegate(object sender, RoutedEventArgs e)
                {
                    AddAdornersAfterControlLoads(style, element);
                };
            }
            if (style.ColorEnabled)
            {
                if (style.Color != null)
                {
                    bindings.Add(style, "Color", element, Control.ForegroundProperty,
                                        ColorStringToBrushConverter.Instance);
                }
            }

            if (style.DirectionEnabled)
            {
                // Direction, line height and text alignment are bound on the document of a
                // RichTextBox rather than on the element itself.
                bindings.Add(style, "Direction", (element as RichTextBox).Document, FlowDocument.FlowDirectionProperty,
                                    ReportTextDirectionConverter.Instance);
            }

            if (style.FontFamilyEnabled)
            {
                if (style.FontFamily != null)
                {
                    bindings.Add(style, "FontFamily", element, Control.FontFamilyProperty,
                                  ReportFontFamilyConverter.Instance);
                }
            }

            if (style.FontSizeEnabled)
            {
                if (style.FontSize != null)
                {
                    bindings.Add(style, "FontSize", element, Control.FontSizeProperty,
                                      LengthUnitConverter.Instance);
                }
            }

            if (style.FontStyleEnabled)
            {
                bindings.Add(style, "FontStyle", element, Control.FontStyleProperty,
                                      ReportFontStyleConverter.Instance);
            }

            if (style.FontWeightEnabled)
            {
                bindings.Add(style, "FontWeight", element, Control.FontWeightProperty,
                                      ReportFontWeightConverter.Instance);
            }

            if (style.LineHeightEnabled)
            {
                if (style.LineHeight != null)
                {
                    bindings.Add(style, "LineHeight", (element as RichTextBox).Document, FlowDocument.LineHeightProperty,
                                      LengthUnitConverter.Instance);
                }
            }
            // The && operators bind tighter than ||, so each side is tested as an enabled-and-set
            // pair. One usable side is enough to bind padding.
            if (style.PaddingBottomEnabled && style.PaddingBottom != null ||
                style.PaddingLeftEnabled && style.PaddingLeft != null ||
                style.PaddingRightEnabled && style.PaddingRight != null ||
                style.PaddingTopEnabled && style.PaddingTop != null)
            {
                if (element is Control)
                {
                    // The binding's source is the element's own RdlStyle rather than a single
                    // padding value, so the converter sees all four sides and builds one Thickness
                    // from them.
                    bindings.Add(element, "RdlStyle", element, Control.PaddingProperty,
                                   ReportPaddingToMarginConverter.Instance);
                }
                else
                {
                    LOGGER.Error("AddStyleBindings() element is not a Control!  It is a " + (element != null ? element.GetType().ToString() : "null"));
                }
            }

            if (style.TextAlignEnabled)
            {
                bindings.Add(style, "TextAlign", (element as RichTextBox).Document, FlowDocument.TextAlignmentProperty,
                                      ReportTextAlignmentConverter.Instance);
            }
            if (style.TextDecorationEnabled)
            {
                // The text decoration binds to the TextboxControl-defined TextDecorations property
                // rather than a general framework property.
                bindings.Add(style, "TextDecoration", element,
                                      TextboxControl.TextDecorationsProperty,
                                      ReportTextDecorationConverter.Instance);
            }
            if (style.VerticalAlignEnabled)
            {
                bindings.Add(style, "VerticalAlign", element, FrameworkElement.VerticalAlignmentProperty,
                                      ReportVerticalAlignmentConverter.Instance);
            }
        }

        /// <summary>
        /// Combines the Source of the Hidden expression with the ToggleItem.
        /// VisibilityToOpacityConverter turns the pair into the control's Opacity, and a change to
        /// either one re-evaluates it.
        /// </summary>
        internal static void AddVisibilityBinding(FrameworkElement control, TorriRa.RDL.Visibility visibility)
        {
            MultiBinding multiBinding = new MultiBinding();
            Binding binding = new Binding("Source");
            binding.Source = visibility.Hidden;
            multiBinding.Bindings.Add(binding);

            binding = new Binding("ToggleItem");
            binding.Source = visibility;
            multiBinding.Bindings.Add(binding);

            multiBinding.Converter = VisibilityToOpacityConverter.Instance;
            control.SetBinding(FrameworkElement.OpacityProperty, multiBinding);
        }

        /// <summary>
        /// GetAdornerLayer returns null when no adorner decorator sits above the element. In that
        /// case nothing is attached and only an error is logged.
        /// </summary>
        private static void AddAdornersAfterControlLoads(Style style, FrameworkElement element)
        {
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(element);
            if (layer != null)
            {
                BorderAdorner borderAdorner = new BorderAdorner(element, style);
                layer.Add(borderAdorner);
                // The border adorner is added first, and then SelectionManager refreshes the
                // selection adorners on the same layer.
                SelectionManager.UpdateAdorners(element, layer);
            }
            else
            {
                // The IsErrorEnabled check avoids building the message string when error logging
                // is off.
                if (LOGGER.IsErrorEnabled)
                {
                    LOGGER.Error("Unable to attach border adorner for element: " + element.ToString());
                }
            }
        }

        /// <summary>
        /// Checks run in order and the first matching type wins. A textbox is named by its
        /// expression subtype rather than a fixed key. Any other item type passes a null key to
        /// CommonResources.GetString.
        /// </summary>
        internal static string ReportItemToLocalizedTypeString(ReportItem item)
        {
            string commonResourceKey = null;
            if (item is Chart)
            {
                commonResourceKey = "Designer.Chart";
            }
            else if (item is Image)
            {
                commonResourceKey = "Designer.Image";
            }
            else if (item is Line)
            {
                commonResourceKey = "Designer.Line";
            }
            else if (item is List)
            {
                commonResourceKey = "Designer.List";
            }
            else if (item is Matrix)
            {
                commonResourceKey = "Designer.Matrix";
            }
            else if (item is Rectangle)
            {
                commonResourceKey = "Designer.Rectangle";
            }
            else if (item is Table)
            {
                commonResourceKey = "Designer.Table";
            }
            else if (item is Textbox)
            {
                return GetLocalizedSubtypeName(((Textbox)item).SubType);
            }
            return CommonResources.GetString(commonResourceKey);
        }

        /// <summary>
        /// Each known subtype maps to a resource key under RDLEngine.ExpressionSubType; any other
        /// value leaves the key null.
        /// </summary>
        internal static string GetLocalizedSubtypeName(ExpressionSubType subType)
        {
            string expressionKey = null;

            switch (subType)
            {
                case ExpressionSubType.Calculation:
                    expressionKey = "RDLEngine.ExpressionSubType.Calculation";
                    break;
                case ExpressionSubType.Field:
                    expressionKey = "RDLEngine.ExpressionSubType.Field";
                    break;
                case ExpressionSubType.Global:
                    expressionKey = "RDLEngine.ExpressionSubType.Global";
                    break;
                case ExpressionSubType.Parameter:
                    expressionKey = "RDLEngine.ExpressionSubType.Parameter";
                    break;
                case ExpressionSubType.SummaryField:
                    expressionKey = "RDLEngine.ExpressionSubType.SummaryField";
                    break;
                case ExpressionSubType.Text:
                    expressionKey = "RDLEngine.ExpressionSubType.Text";
                    break;
                default:
                    break;
            }

            return CommonResources.GetString(expressionKey);
        }

        /// <summary>
        /// The converter receives values by position: DisplayName first, then SubType for a textbox
        /// or DataSetName for a data region, then Format last. Format is therefore at index 2 for
        /// textboxes and data regions and at index 1 for other items. The item itself also goes in
        /// as the converter parameter.
        /// </summary>
        internal static BindingBase CreateTooltipBinding(ReportItem reportItem)
        {

            MultiBinding binding = new MultiBinding();
            binding.Converter = RdlItemToTooltipConverter.Instance;
            binding.ConverterParameter = reportItem;
            Binding b = new Binding("DisplayName");
            b.Source = reportItem;
            binding.Bindings.Add(b);
            if (reportItem is Textbox)
            {
                b = new Binding("SubType");
                b.Source = reportItem;
                binding.Bindings.Add(b);
            }
            else if (reportItem is DataRegion)
            {
                b = new Binding("DataSetName");
                b.Source = reportItem;
                binding.Bindings.Add(b);
            }

            b = new Binding("Format");
            b.Source = reportItem.Style;
            binding.Bindings.Add(b);

            return binding;
        }
    }

    /// <summary>
    /// Holds the expression returned by each SetBinding call, so the bindings a helper created can
    /// later be refreshed together.
    /// </summary>
    internal class BindingCollection : List<BindingExpressionBase>
    {
        internal void Add(object source, string path, FrameworkElement target, DependencyProperty targetProperty, IValueConverter converter)
        {
            base.Add(target.SetBinding(targetProperty, CreateBindingHelper(source, path, targetProperty, converter, BindingMode.Default, null)));
        }

        internal void Add(object source, string path, FrameworkElement target, DependencyProperty targetProperty, IValueConverter converter, object converterParameter)
        {
            base.Add(target.SetBinding(targetProperty, CreateBindingHelper(source, path, targetProperty, converter, BindingMode.Default, converterParameter)));
        }
        internal void Add(object source, string path, FrameworkElement target, DependencyProperty targetProperty, IValueConverter converter, BindingMode mode)
        {
            base.Add(target.SetBinding(targetProperty, CreateBindingHelper(source, path, targetProperty, converter, mode, null)));
        }

        /// <summary>
        /// This overload targets content elements such as a FlowDocument, which AddStyleBindings
        /// uses for the document-level text properties.
        /// </summary>
        internal void Add(object source, string path, FrameworkContentElement target, DependencyProperty targetProperty, IValueConverter converter)
        {
            base.Add(target.SetBinding(targetProperty, CreateBindingHelper(source, path, targetProperty, converter, BindingMode.Default, null)));
        }

        private static Binding CreateBindingHelper(object source, string path, DependencyProperty targetProperty, IValueConverter converter, BindingMode mode, object converterParameter)
        {
            // BindingMode.Default lets the target property's metadata decide between one-way and
            // two-way. Callers that need a fixed direction pass a mode explicitly.
            return new Binding(path) { Converter = converter, ConverterParameter = converterParameter, Source = source, Mode = mode };
        }

        /// <summary>
        /// Pulls the current source value into every stored target, refreshing the controls when
        /// the source changed without raising a change notification.
        /// </summary>
        public void UpdateTargets()
        {
            foreach (BindingExpression expression in this)
            {
                expression.UpdateTarget();
            }
        }

    }
}
