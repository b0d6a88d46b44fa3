/*
 * Builds undoable commands that change style and textbox settings of report items, picking the
 * target from what the caller passes in. Overloads that take an RDL Style go straight to a private
 * atomic builder. Overloads that take a DependencyObject first check for a GridControl and route
 * by its selection: a single selected chart goes to its selected sub-part's style, a single other
 * item gets one atomic command, and any other selection count gets a composite made by running the
 * atomic builder over each selected item. Atomic builders return null when the style has the
 * property disabled, when the item has no style, or, for most properties, when the value would not
 * change. Composite builders return null when no item yields a command, so every caller must
 * accept null.
 */
using System;
using System.Windows;
using TorriRa.BusinessLayer;
using TorriRa.Sdk;
using TorriRa.Sdk.Commands;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;
using TorriRa.UI.ReportControls.Primatives;
using TorriRa.UI.ReportControls;
using Color = System.Drawing.Color;
using Style = TorriRa.RDL.Style;
using FontStyle = TorriRa.BusinessLayer.Report.FontStyle;
using FontWeight = TorriRa.BusinessLayer.Report.FontWeight;
using TextDecoration = TorriRa.BusinessLayer.Report.TextDecoration;

namespace TorriRa.UI.ReportCommands
{
    /// <summary>
    /// Apart from the shared singleton and the lazily created logger it keeps no state. None of its
    /// methods call anything that runs the commands they build; each command is constructed, filled
    /// in and handed back to the caller.
    /// </summary>
    public class UICommandFactory
    {
        #region public properties
        /// <summary>
        /// Returns the single instance created by the static field initializer. Because the
        /// constructor is private, no other instance can be made outside this class.
        /// </summary>
        public static UICommandFactory Instance
        {
            get { return s_instance; }
        }
        #endregion

        #region public methods
        /// <summary>
        /// Converts the color to its RDL string form through CommonTools and delegates to the
        /// Style-level builder. The result is null when background color is disabled on the style.
        /// The current color is not compared, so choosing the color the style already has still
        /// yields a command.
        /// </summary>
        public IUndoableCommand CreateBackgroundColorChangeCommand(Style rdlStyle, Color backgroundColor)
        {
            IUndoableCommand command = null;
            string colorString = CommonTools.ConvertColorToColorString(backgroundColor);
            command = CreateAtomicBackgroundColorChangeCommand(rdlStyle, colorString);

            return command;
        }

        /// <summary>
        /// Converts the color the same way and delegates. The result is null only when ColorEnabled
        /// is false. As with background color, the current value is not compared, so reapplying the
        /// same color still produces a command.
        /// </summary>
        public IUndoableCommand CreateFontColorChangeCommand(Style rdlStyle, Color fontColor)
        {
            IUndoableCommand command = null;
            string fontColorString = CommonTools.ConvertColorToColorString(fontColor);
            command = CreateAtomicFontColorChangeCommand(rdlStyle, fontColorString);

            return command;
        }

        /// <summary>
        /// Pass-through to the atomic builder. It returns null when the style already holds exactly
        /// this family string or when the family property is disabled.
        /// </summary>
        public IUndoableCommand CreateFontFamilyChangeCommand(Style rdlStyle, string fontFamily)
        {
            return CreateAtomicFontFamilyChangeCommand(rdlStyle, fontFamily);
        }

        /// <summary>
        /// Pass-through. The size is kept as text, so the no-change check compares strings rather
        /// than measurements.
        /// </summary>
        public IUndoableCommand CreateFontSizeChangeCommand(Style rdlStyle, string fontSize)
        {
            return CreateAtomicFontSizeChangeCommand(rdlStyle, fontSize);
        }

        /// <summary>
        /// Pass-through. It returns null when the style's FontStyle value already equals the
        /// requested one or when font style is disabled.
        /// </summary>
        public IUndoableCommand CreateFontStyleChangeCommand(Style rdlStyle, FontStyle fontStyle)
        {
            return CreateAtomicFontStyleChangeCommand(rdlStyle, fontStyle);
        }

        /// <summary>
        /// Pass-through. It returns null when the weight is unchanged or disabled on this style.
        /// </summary>
        public IUndoableCommand CreateFontWeightChangeCommand(Style rdlStyle, FontWeight fontWeight)
        {
            return CreateAtomicFontWeightChangeCommand(rdlStyle, fontWeight);
        }
        /// <summary>
        /// Pass-through to the decoration builder. Despite the parameter name, the value is a
        /// TextDecoration, and it is used as a decoration.
        /// </summary>
        public IUndoableCommand CreateTextDecorationChangeCommand(Style rdlStyle, TextDecoration textAlign)
        {
            return CreateAtomicTextDecorationChangeCommand(rdlStyle, textAlign);
        }

        /// <summary>
        /// Pass-through. Format has no no-change check, so reapplying the current format still
        /// gives a command whenever FormatEnabled is true.
        /// </summary>
        public IUndoableCommand CreateTextboxFormatChangeCommand(Style rdlStyle, string textboxFormat)
        {
            return CreateAtomicTextboxFormatChangeCommand(rdlStyle, textboxFormat);
        }

        /// <summary>
        /// A GridControl is never styled itself; it stands for its current selection. Example: a
        /// grid with one chart selected changes the chart's selected sub-part style, and a grid
        /// with one textbox selected changes that textbox's style. A grid with zero or three items
        /// selected goes to the composite builder, which returns null for an empty selection. Any
        /// object that is not a grid is treated as a single item.
        /// </summary>
        public IUndoableCommand CreateBackgroundColorChangeCommand(DependencyObject reportItemObject, Color backgroundColor)
        {
            IUndoableCommand command = null;
            string colorString = CommonTools.ConvertColorToColorString(backgroundColor);

            if (reportItemObject is GridControl)
            {
                GridControl grid = reportItemObject as GridControl;
                // Only a count of exactly one takes the single-item path. Zero and counts above
                // one both fall through to the composite builder.
                if (grid.SelectedItems.Count == 1)
                {
                    // The as-cast gives null for items that are not charts, and those continue on
                    // the generic DependencyObject path.
                    ChartControl chartControl = grid.SelectedItems[0] as ChartControl;
                    if (chartControl != null)
                    {
                        // For a chart, only the sub-part currently selected inside it is restyled,
                        // not the chart control as a whole.
                        command = CreateAtomicBackgroundColorChangeCommand(chartControl.SelectedSubPart.RdlStyle, colorString);
                    }
                    else
                    {
                        command = CreateAtomicBackgroundColorChangeCommand(grid.SelectedItems[0], colorString);
                    }
                }
                else
                {
                    // The whole selection collection is passed on. Items without a usable style
                    // are dropped one by one inside the composite builder.
                    command = CreateCompositeBackgroundColorChangeCommand(grid.SelectedItems, colorString);
                }
            }
            else
            {
                // Objects that are not grids go to the generic builder, which returns null unless
                // the object implements IHasStyle.
                command = CreateAtomicBackgroundColorChangeCommand(reportItemObject, colorString);
            }

            return command;
        }

        /// <summary>
        /// Same routing as the background color overload: one selected chart targets its selected
        /// sub-part style, one other item gets an atomic command, and any other count gets a
        /// composite.
        /// </summary>
        public IUndoableCommand CreateFontColorChangeCommand(DependencyObject reportItemObject, Color fontColor)
        {
            IUndoableCommand command = null;
            string fontColorString = CommonTools.ConvertColorToColorString(fontColor);

            // The type test comes before everything else, so a GridControl is never treated as a
            // styled item itself.
            if (reportItemObject is GridControl)
            {
                GridControl grid = reportItemObject as GridControl;
                if (grid.SelectedItems.Count == 1)
                {
                    ChartControl chartControl = grid.SelectedItems[0] as ChartControl;
                    if (chartControl != null)
                    {
                        command = CreateAtomicFontColorChangeCommand(chartControl.SelectedSubPart.RdlStyle, fontColorString);
                    }
                    else
                    {
                        command = CreateAtomicFontColorChangeCommand(grid.SelectedItems[0], fontColorString);
                    }
                }
                else
                {
                    command = CreateCompositeFontColorChangeCommand(grid.SelectedItems, fontColorString);
                }
            }
            else
            {
                command = CreateAtomicFontColorChangeCommand(reportItemObject, fontColorString);
            }

            return command;
        }

        /// <summary>
        /// Same grid, chart and composite routing, with no color conversion. Within a composite,
        /// each item whose family already matches contributes nothing.
        /// </summary>
        public IUndoableCommand CreateFontFamilyChangeCommand(DependencyObject reportItemObject, string fontFamily)
        {
            IUndoableCommand command = null;

            if (reportItemObject is GridControl)
            {
                GridControl grid = reportItemObject as GridControl;
                if (grid.SelectedItems.Count == 1)
                {
                    ChartControl chartControl = grid.SelectedItems[0] as ChartControl;
                    if (chartControl != null)
                    {
                        command = CreateAtomicFontFamilyChangeCommand(chartControl.SelectedSubPart.RdlStyle, fontFamily);
                    }
                    else
                    {
                        command = CreateAtomicFontFamilyChangeCommand(grid.SelectedItems[0], fontFamily);
                    }
                }
                else
                {
                    command = CreateCompositeFontFamilyChangeCommand(grid.SelectedItems, fontFamily);
                }
            }
            else
            {
                command = CreateAtomicFontFamilyChangeCommand(reportItemObject, fontFamily);
            }

            return command;
        }

        /// <summary>
        /// Same routing for font size. Example: selecting two textboxes already at "10pt" and
        /// applying "10pt" leaves the composite builder with no children, so the method returns
        /// null.
        /// </summary>
        public IUndoableCommand CreateFontSizeChangeCommand(DependencyObject reportItemObject, string fontSize)
        {
            IUndoableCommand command = null;

            if (reportItemObject is GridControl)
            {
                GridControl grid = reportItemObject as GridControl;
                if (grid.SelectedItems.Count == 1)
                {
                    ChartControl chartControl = grid.SelectedItems[0] as ChartControl;
                    if (chartControl != null)
                    {
                        command = CreateAtomicFontSizeChangeCommand(chartControl.SelectedSubPart.RdlStyle, fontSize);
                    }
                    else
                    {
                        command = CreateAtomicFontSizeChangeCommand(grid.SelectedItems[0], fontSize);
                    }
                }
                else
                {
                    command = CreateCompositeFontSizeChangeCommand(grid.SelectedItems, fontSize);
                }
            }
            else
            {
                command = CreateAtomicFontSizeChangeCommand(reportItemObject, fontSize);
            }

            return command;
        }

        /// <summary>
        /// Same routing for font style. The selected chart sub-part is compared against its own
        /// current style, not the chart's.
        /// </summary>
        public IUndoableCommand CreateFontStyleChangeCommand(DependencyObject reportItemObject, FontStyle fontStyle)
        {
            IUndoableCommand command = null;

            if (reportItemObject is GridControl)
            {
                GridControl grid = reportItemObject as GridControl;
                if (grid.SelectedItems.Count == 1)
                {
                    ChartControl chartControl = grid.SelectedItems[0] as ChartControl;
                    if (chartControl != null)
                    {
                        command = CreateAtomicFontStyleChangeCommand(chartControl.SelectedSubPart.RdlStyle, fontStyle);
                    }
                    else
                    {
                        command = CreateAtomicFontStyleChangeCommand(grid.SelectedItems[0], fontStyle);
                    }
                }
                else
                {
                    command = CreateCompositeFontStyleChangeCommand(grid.SelectedItems, fontStyle);
                }
            }
            else
            {
                command = CreateAtomicFontStyleChangeCommand(reportItemObject, fontStyle);
            }

            return command;
        }

        /// <summary>
        /// Same routing for font weight, ending in the atomic or composite weight builders.
        /// </summary>
        public IUndoableCommand CreateFontWeightChangeCommand(DependencyObject reportItemObject, FontWeight fontWeight)
        {
            IUndoableCommand command = null;

            if (reportItemObject is GridControl)
            {
                GridControl grid = reportItemObject as GridControl;
                if (grid.SelectedItems.Count == 1)
                {
                    ChartControl chartControl = grid.SelectedItems[0] as ChartControl;
                    if (chartControl != null)
                    {
                        command = CreateAtomicFontWeightChangeCommand(chartControl.SelectedSubPart.RdlStyle, fontWeight);
                    }
                    else
                    {
                        command = CreateAtomicFontWeightChangeCommand(grid.SelectedItems[0], fontWeight);
                    }
                }
                else
                {
                    command = CreateCompositeFontWeightChangeCommand(grid.SelectedItems, fontWeight);
                }
            }
            else
            {
                command = CreateAtomicFontWeightChangeCommand(reportItemObject, fontWeight);
            }

            return command;
        }

        /// <summary>
        /// This method has no chart branch. A single selected item of any kind goes to the atomic
        /// builder, which only acts on a TextboxControl, so a selected chart or any other
        /// non-textbox yields null.
        /// </summary>
        public IUndoableCommand CreateTextBoxCanGrowChangeCommand(DependencyObject reportItemObject, bool canGrow)
        {
            IUndoableCommand command = null;

            if (reportItemObject is GridControl)
            {
                GridControl grid = reportItemObject as GridControl;
                if (grid.SelectedItems.Count == 1)
                {
                    command = CreateAtomicTextBoxCanGrowChangeCommand(grid.SelectedItems[0], canGrow);
                }
                else
                {
                    // In a mixed selection, only the textboxes contribute children to the
                    // composite.
                    command = CreateCompositeTextBoxCanGrowChangeChangeCommand(grid.SelectedItems, canGrow);
                }
            }
            else
            {
                command = CreateAtomicTextBoxCanGrowChangeCommand(reportItemObject, canGrow);
            }

            return command;
        }

        /// <summary>
        /// Mirrors the can-grow method: there is no chart branch, and only TextboxControl items
        /// produce commands.
        /// </summary>
        public IUndoableCommand CreateTextBoxCanShrinkChangeCommand(DependencyObject reportItemObject, bool canShrink)
        {
            IUndoableCommand command = null;

            if (reportItemObject is GridControl)
            {
                GridControl grid = reportItemObject as GridControl;
                if (grid.SelectedItems.Count == 1)
                {
                    command = CreateAtomicTextBoxCanShrinkChangeCommand(grid.SelectedItems[0], canShrink);
                }
                else
                {
                    command = CreateCompositeTextBoxCanShrinkChangeChangeCommand(grid.SelectedItems, canShrink);
                }
            }
            else
            {
                command = CreateAtomicTextBoxCanShrinkChangeCommand(reportItemObject, canShrink);
            }

            return command;
        }

        /// <summary>
        /// Routes like the font methods, including the chart sub-part branch, but it builds
        /// decoration commands.
        /// </summary>
        public IUndoableCommand CreateTextDecorationChangeCommand(DependencyObject reportItemObject, TextDecoration textAlign)
        {
            IUndoableCommand command = null;

            if (reportItemObject is GridControl)
            {
                GridControl grid = reportItemObject as GridControl;
                if (grid.SelectedItems.Count == 1)
                {
                    ChartControl chartControl = grid.SelectedItems[0] as ChartControl;
                    if (chartControl != null)
                    {
                        command = CreateAtomicTextDecorationChangeCommand(chartControl.SelectedSubPart.RdlStyle, textAlign);
                    }
                    else
                    {
                        command = CreateAtomicTextDecorationChangeCommand(grid.SelectedItems[0], textAlign);
                    }
                }
                else
                {
                    command = CreateCompositeTextDecorationChangeChangeCommand(grid.SelectedItems, textAlign);
                }
            }
            else
            {
                command = CreateAtomicTextDecorationChangeCommand(reportItemObject, textAlign);
            }

            return command;
        }

        /// <summary>
        /// This method has no chart branch either. A single selected chart is passed to the generic
        /// builder like any other item, not to its sub-part style.
        /// </summary>
        public IUndoableCommand CreateTextDirectionChangeCommand(DependencyObject reportItemObject, Direction direction)
        {
            IUndoableCommand command = null;

            if (reportItemObject is GridControl)
            {
                GridControl grid = reportItemObject as GridControl;
                if (grid.SelectedItems.Count == 1)
                {
                    command = CreateAtomicTextDirectionChangeCommand(grid.SelectedItems[0], direction);
                }
                else
                {
                    command = CreateCompositeTextDirectionChangeCommand(grid.SelectedItems, direction);
                }
            }
            else
            {
                command = CreateAtomicTextDirectionChangeCommand(reportItemObject, direction);
            }

            return command;
        }

        /// <summary>
        /// For a single selected chart, horizontal alignment is turned into a title position
        /// through CommonTools and applied to an axis title. The result is null unless the chart's
        /// selected sub-part is an X or Y axis title whose position actually changes.
        /// </summary>
        public IUndoableCommand CreateTextHorizontalAlignmentChangeCommand(DependencyObject reportItemObject, TextAlign horizontalAlignment)
        {
            IUndoableCommand command = null;

            if (reportItemObject is GridControl)
            {
                GridControl grid = reportItemObject as GridControl;
                if (grid.SelectedItems.Count == 1)
                {
                    ChartControl chartControl = grid.SelectedItems[0] as ChartControl;
                    if (chartControl != null)
                    {
                        // Uses the public title-alignment method, so the same Bar chart axis swap
                        // applies here.
                        command = CreateChartTitleAlignmentChangeCommand(chartControl, CommonTools.ConvertRdlTextAlignToTitlePosition(horizontalAlignment));
                    }
                    else
                    {
                        // A single item that is not a chart gets a TextAlign command on its own
                        // style.
                        command = CreateAtomicTextHorizontalAlignmentChangeCommand(grid.SelectedItems[0], horizontalAlignment);
                    }
                }
                else
                {
                    command = CreateCompositeTextHorizontalAlignmentChangeCommand(grid.SelectedItems, horizontalAlignment);
                }
            }
            else
            {
                command = CreateAtomicTextHorizontalAlignmentChangeCommand(reportItemObject, horizontalAlignment);
            }

            return command;
        }

        /// <summary>
        /// There is no chart branch. A single selected item of any kind goes to the generic
        /// vertical alignment builder.
        /// </summary>
        public IUndoableCommand CreateTextVerticalAlignmentChangeCommand(DependencyObject reportItemObject, VerticalAlign verticalAlignment)
        {
            IUndoableCommand command = null;

            if (reportItemObject is GridControl)
            {
                GridControl grid = reportItemObject as GridControl;
                if (grid.SelectedItems.Count == 1)
                {
                    command = CreateAtomicTextVerticalAlignmentChangeCommand(grid.SelectedItems[0], verticalAlignment);
                }
                else
                {
                    command = CreateCompositeTextVerticalAlignmentChangeCommand(grid.SelectedItems, verticalAlignment);
                }
            }
            else
            {
                command = CreateAtomicTextVerticalAlignmentChangeCommand(reportItemObject, verticalAlignment);
            }

            return command;
        }

        /// <summary>
        /// There is no chart branch. Despite its name, the parameter is a WritingMode value and is
        /// used as one.
        /// </summary>
        public IUndoableCommand CreateTextWritingModeChangeCommand(DependencyObject reportItemObject, WritingMode direction)
        {
            IUndoableCommand command = null;

            if (reportItemObject is GridControl)
            {
                GridControl grid = reportItemObject as GridControl;
                if (grid.SelectedItems.Count == 1)
                {
                    command = CreateAtomicTextWritingModeChangeCommand(grid.SelectedItems[0], direction);
                }
                else
                {
                    command = CreateCompositeTextWritingModeChangeCommand(grid.SelectedItems, direction);
                }
            }
            else
            {
                command = CreateAtomicTextWritingModeChangeCommand(reportItemObject, direction);
            }

            return command;
        }

        /// <summary>
        /// This is the only DependencyObject overload that also accepts a ChartControl directly,
        /// outside a grid. In that case, and for a single chart selected in a grid, the chart's
        /// selected sub-part decides the target.
        /// </summary>
        public IUndoableCommand CreateTextboxFormatChangeCommand(DependencyObject reportItemObject, string textboxFormat)
        {
            IUndoableCommand command = null;

            if (reportItemObject is GridControl)
            {
                GridControl grid = reportItemObject as GridControl;
                if (grid.SelectedItems.Count == 1)
                {
                    ChartControl chartControl = grid.SelectedItems[0] as ChartControl;
                    if (chartControl != null)
                    {
                        // Data labels are not one style. When that sub-part is selected, the
                        // format goes to every series of the chart through the ChartData composite
                        // builder.
                        if (chartControl.SelectedSubPart.SubPartType == ChartSubPart.ChartSubPartType.DataLabel)
                        {
                            command = CreateCompositeTextboxFormatChangeCommand(chartControl.RdlChart.ChartData, textboxFormat);
                        }
                        else
                        {
                            // Any other chart sub-part gets a single format command on its own
                            // style.
                            command = CreateAtomicTextboxFormatChangeCommand(chartControl.SelectedSubPart.RdlStyle, textboxFormat);
                        }
                    }
                    else
                    {
                        command = CreateAtomicTextboxFormatChangeCommand(grid.SelectedItems[0], textboxFormat);
                    }
                }
                else
                {
                    // With zero or several grid items selected, the charts among them are
                    // formatted through the generic IHasStyle path, not through their data labels.
                    command = CreateCompositeTextboxFormatChangeCommand(grid.SelectedItems, textboxFormat);
                }
            }
            else if (reportItemObject is ChartControl)
            {
                ChartControl chartControl = reportItemObject as ChartControl;
                if (chartControl.SelectedSubPart.SubPartType == ChartSubPart.ChartSubPartType.DataLabel)
                {
                    command = CreateCompositeTextboxFormatChangeCommand(chartControl.RdlChart.ChartData, textboxFormat);
                }
                else
                {
                    command = CreateAtomicTextboxFormatChangeCommand(chartControl.SelectedSubPart.RdlStyle, textboxFormat);
                }
            }
            else
            {
                // Everything else falls back to the generic path, which needs IHasStyle.
                command = CreateAtomicTextboxFormatChangeCommand(reportItemObject, textboxFormat);
            }

            return command;
        }

        /// <summary>
        /// Never returns null, because the visibility command is always added. Example: with
        /// visible true and a default border style of None, the composite gets a Solid border
        /// command followed by the visibility command. With visible false it gets only the
        /// visibility command, and the border style is left alone. The current visibility is not
        /// compared, so an unchanged value still produces a command.
        /// </summary>
        public IUndoableCommand CreateChartGridLineVisibleCommand(BaseGridLines rdlGridLine, bool visible)
        {
            CompositeCommand command = new CompositeCommand();

            // The border check reads only the default border style value. Per-side border settings
            // are not consulted here.
            if ((visible == true) && (rdlGridLine.Style.BorderStyle.Default.Value == BorderType.None))
            {
                // Placed in the same composite, so the border change and the visibility change
                // travel together as one command and are added in that order.
                BorderStyleChangeCommand borderCommand = new BorderStyleChangeCommand(rdlGridLine.Style);
                // The new border style is stored as the enum member's name string, here "Solid".
                borderCommand.NewBorderStyle = BorderType.Solid.ToString();
                command.Add(borderCommand);
            }

            // Added in every case, after any border command.
            GridLinesVisibleChangeCommand visibleCommand = new GridLinesVisibleChangeCommand(rdlGridLine);
            visibleCommand.NewVisible = visible;
            command.Add(visibleCommand);

            return command;
        }


        /// <summary>
        /// Maps the chart's selected axis-title sub-part to an RDL Title. For a Bar chart the
        /// mapping is swapped: the X axis title sub-part uses the ValueAxis title and the Y axis
        /// title sub-part uses the CategoryAxis title. For every other chart type, X maps to
        /// CategoryAxis and Y to ValueAxis. Example: on a Bar chart with the X axis title selected,
        /// the value axis title gets the new position.
        /// </summary>
        public IUndoableCommand CreateChartTitleAlignmentChangeCommand(ChartControl chartControl, TitlePosition newPosition)
        {
            IUndoableCommand command = null;
            Title title = null;
            if (chartControl.SelectedSubPart.SubPartType == ChartSubPart.ChartSubPartType.XAxisTitle)
            {
                if (chartControl.RdlChart.Type == ChartType.Bar)
                {
                    title = chartControl.RdlChart.ValueAxis.Axis.Title;
                }
                else
                {
                    title = chartControl.RdlChart.CategoryAxis.Axis.Title;
                }
            }
            else if (chartControl.SelectedSubPart.SubPartType == ChartSubPart.ChartSubPartType.YAxisTitle)
            {
                if (chartControl.RdlChart.Type == ChartType.Bar)
                {
                    title = chartControl.RdlChart.CategoryAxis.Axis.Title;
                }
                else
                {
                    title = chartControl.RdlChart.ValueAxis.Axis.Title;
                }
            }

            // A title that already has this position gives null, so no command is built for a
            // change that does nothing.
            if ((title != null) && (newPosition != title.Position))
            {
                // Wraps the title in a position-change command and sets the target position
                // through an object initializer.
                command = new TitlePositionChangeCommand(title) { NewPosition = newPosition };
            }

            return command;
        }
        #endregion

        #region private methods
        /// <summary>
        /// The only gate is BackgroundColorEnabled. The command comes from
        /// BackgroundColorChangeCommand's static CreateCommand and is returned as it is, so any
        /// null from that factory also passes through.
        /// </summary>
        private IUndoableCommand CreateAtomicBackgroundColorChangeCommand(Style rdlStyle, string color)
        {
            IUndoableCommand command = null;
            if (rdlStyle.BackgroundColorEnabled == true)
            {
                command = BackgroundColorChangeCommand.CreateCommand(rdlStyle, color);
            }

            return command;
        }

        /// <summary>
        /// Items that do not implement IHasStyle have no RDL style to change and yield null. Both
        /// the single-item path and the composite loop use this method.
        /// </summary>
        private IUndoableCommand CreateAtomicBackgroundColorChangeCommand(DependencyObject reportItemObject, string color)
        {
            IUndoableCommand command = null;
            IHasStyle iHasStyle = reportItemObject as IHasStyle;
            if (iHasStyle != null)
            {
                command = CreateAtomicBackgroundColorChangeCommand(iHasStyle.RdlStyle, color);
            }

            return command;
        }

        /// <summary>
        /// Creates the composite lazily, on the first non-null child. An empty selection, or one
        /// where every item is unstyled or disabled, therefore returns null instead of an empty
        /// composite. Children are added in the collection's enumeration order. Example: three
        /// selected items where only two have background color enabled give a composite with two
        /// children.
        /// </summary>
        private CompositeCommand CreateCompositeBackgroundColorChangeCommand(ISelectedItemCollection<DependencyObject> iSelectedItemCollection, string color)
        {
            CompositeCommand command = null;
            IUndoableCommand newCommand = null;
            foreach (DependencyObject reportItem in iSelectedItemCollection)
            {
                newCommand = CreateAtomicBackgroundColorChangeCommand(reportItem, color);
                if (newCommand != null)
                {
                    if (command == null)
                    {
                        command = new CompositeCommand();
                    }
                    command.Add(newCommand);
                }
            }

            return command;
        }

        /// <summary>
        /// Checks only ColorEnabled. The command is constructed on the style, and then the new
        /// color string is set through NewColor.
        /// </summary>
        private ColorChangeCommand CreateAtomicFontColorChangeCommand(Style rdlStyle, string fontColor)
        {
            ColorChangeCommand command = null;
            if (rdlStyle.ColorEnabled == true)
            {
                command = new ColorChangeCommand(rdlStyle);
                command.NewColor = fontColor;
            }

            return command;
        }

        /// <summary>
        /// Returns the concrete ColorChangeCommand type, so the composite loop can hold it without
        /// a cast. The result is null for items that do not implement IHasStyle.
        /// </summary>
        private ColorChangeCommand CreateAtomicFontColorChangeCommand(DependencyObject reportItemObject, string fontColor)
        {
            ColorChangeCommand command = null;
            IHasStyle iHasStyle = reportItemObject as IHasStyle;
            if (iHasStyle != null)
            {
                command = CreateAtomicFontColorChangeCommand(iHasStyle.RdlStyle, fontColor);
            }

            return command;
        }
        /// <summary>
        /// Follows the same lazy-composite pattern. The result is null when no selected item yields
        /// a font color command.
        /// </summary>
        private CompositeCommand CreateCompositeFontColorChangeCommand(ISelectedItemCollection<DependencyObject> iSelectedItemCollection, string fontColor)
        {
            CompositeCommand command = null;
            ColorChangeCommand newCommand = null;
            foreach (DependencyObject reportItem in iSelectedItemCollection)
            {
                newCommand = CreateAtomicFontColorChangeCommand(reportItem, fontColor);
                if (newCommand != null)
                {
                    if (command == null)
                    {
                        command = new CompositeCommand();
                    }
                    command.Add(newCommand);
                }
            }

            return command;
        }

        /// <summary>
        /// There are two gates. The first is string.Equals, which is ordinal and case-sensitive, so
        /// "Arial" against "arial" counts as a change. The second is FontFamilyEnabled. The family
        /// is only set on the command after both checks pass.
        /// </summary>
        private FontFamilyChangeCommand CreateAtomicFontFamilyChangeCommand(Style rdlStyle, string fontFamily)
        {
            FontFamilyChangeCommand command = null;
            if (string.Equals(rdlStyle.FontFamily, fontFamily) == false)
            {
                if (rdlStyle.FontFamilyEnabled == true)
                {
                    command = new FontFamilyChangeCommand(rdlStyle);
                    command.NewFontFamily = fontFamily;
                }
            }

            return command;
        }

        /// <summary>
        /// Unwraps the item's style through IHasStyle. Items without it give null.
        /// </summary>
        private FontFamilyChangeCommand CreateAtomicFontFamilyChangeCommand(DependencyObject reportItemObject, string fontFamily)
        {
            FontFamilyChangeCommand command = null;
            IHasStyle iHasStyle = reportItemObject as IHasStyle;
            if (iHasStyle != null)
            {
                command = CreateAtomicFontFamilyChangeCommand(iHasStyle.RdlStyle, fontFamily);
            }

            return command;
        }
        /// <summary>
        /// Items whose family already matches are skipped, because their atomic call returns null.
        /// Example: two of three selected textboxes already on the requested family give a
        /// composite with one child.
        /// </summary>
        private CompositeCommand CreateCompositeFontFamilyChangeCommand(ISelectedItemCollection<DependencyObject> iSelectedItemCollection, string fontFamily)
        {
            CompositeCommand command = null;
            FontFamilyChangeCommand newCommand = null;
            foreach (DependencyObject reportItem in iSelectedItemCollection)
            {
                newCommand = CreateAtomicFontFamilyChangeCommand(reportItem, fontFamily);
                if (newCommand != null)
                {
                    if (command == null)
                    {
                        command = new CompositeCommand();
                    }
                    command.Add(newCommand);
                }
            }

            return command;
        }

        /// <summary>
        /// The size comparison is plain text, so "10pt" and "10.0pt" count as different and produce
        /// a command even though they describe the same size.
        /// </summary>
        private FontSizeChangeCommand CreateAtomicFontSizeChangeCommand(Style rdlStyle, string fontSize)
        {
            FontSizeChangeCommand command = null;
            if (string.Equals(rdlStyle.FontSize, fontSize) == false)
            {
                if (rdlStyle.FontSizeEnabled == true)
                {
                    command = new FontSizeChangeCommand(rdlStyle);
                    command.NewFontSize = fontSize;
                }
            }

            return command;
        }

        /// <summary>
        /// Unwraps IHasStyle and returns null when the item has none.
        /// </summary>
        private FontSizeChangeCommand CreateAtomicFontSizeChangeCommand(DependencyObject reportItemObject, string fontSize)
        {
            FontSizeChangeCommand command = null;
            IHasStyle iHasStyle = reportItemObject as IHasStyle;
            if (iHasStyle != null)
            {
                command = CreateAtomicFontSizeChangeCommand(iHasStyle.RdlStyle, fontSize);
            }

            return command;
        }
        /// <summary>
        /// Lazy composite. It returns null when every selected item is already at the requested
        /// size, is disabled, or has no style.
        /// </summary>
        private CompositeCommand CreateCompositeFontSizeChangeCommand(ISelectedItemCollection<DependencyObject> iSelectedItemCollection, string fontSize)
        {
            CompositeCommand command = null;
            FontSizeChangeCommand newCommand = null;
            foreach (DependencyObject reportItem in iSelectedItemCollection)
            {
                newCommand = CreateAtomicFontSizeChangeCommand(reportItem, fontSize);
                if (newCommand != null)
                {
                    if (command == null)
                    {
                        command = new CompositeCommand();
                    }
                    command.Add(newCommand);
                }
            }

            return command;
        }

        /// <summary>
        /// Compares the enum value held in the style's FontStyle. The command is built only for a
        /// real change on a style with font style enabled.
        /// </summary>
        private FontStyleChangeCommand CreateAtomicFontStyleChangeCommand(Style rdlStyle, FontStyle fontStyle)
        {
            FontStyleChangeCommand command = null;
            if (rdlStyle.FontStyle.Value != fontStyle)
            {
                if (rdlStyle.FontStyleEnabled == true)
                {
                    command = new FontStyleChangeCommand(rdlStyle);
                    command.NewFontStyle = fontStyle;
                }
            }

            return command;
        }

        /// <summary>
        /// Unwraps IHasStyle and returns null when the item has none.
        /// </summary>
        private FontStyleChangeCommand CreateAtomicFontStyleChangeCommand(DependencyObject reportItemObject, FontStyle fontStyle)
        {
            FontStyleChangeCommand command = null;
            IHasStyle iHasStyle = reportItemObject as IHasStyle;
            if (iHasStyle != null)
            {
                command = CreateAtomicFontStyleChangeCommand(iHasStyle.RdlStyle, fontStyle);
            }

            return command;
        }
        /// <summary>
        /// Lazy composite of font style commands. It is null if no item contributes one.
        /// </summary>
        private CompositeCommand CreateCompositeFontStyleChangeCommand(ISelectedItemCollection<DependencyObject> iSelectedItemCollection, FontStyle fontStyle)
        {
            CompositeCommand command = null;
            FontStyleChangeCommand newCommand = null;
            foreach (DependencyObject reportItem in iSelectedItemCollection)
            {
                newCommand = CreateAtomicFontStyleChangeCommand(reportItem, fontStyle);
                if (newCommand != null)
                {
                    if (command == null)
                    {
                        command = new CompositeCommand();
                    }
                    command.Add(newCommand);
                }
            }

            return command;
        }

        /// <summary>
        /// Compares the enum value held in the style's FontWeight before checking
        /// FontWeightEnabled. Either an equal value or a disabled property gives null.
        /// </summary>
        private FontWeightChangeCommand CreateAtomicFontWeightChangeCommand(Style rdlStyle, FontWeight fontWeight)
        {
            FontWeightChangeCommand command = null;
            if (rdlStyle.FontWeight.Value != fontWeight)
            {
                if (rdlStyle.FontWeightEnabled == true)
                {
                    command = new FontWeightChangeCommand(rdlStyle);
                    command.NewFontWeight = fontWeight;
                }

            }

            return command;
        }

        /// <summary>
        /// Unwraps IHasStyle and returns null when the item has none.
        /// </summary>
        private FontWeightChangeCommand CreateAtomicFontWeightChangeCommand(DependencyObject reportItemObject, FontWeight fontWeight)
        {
            FontWeightChangeCommand command = null;
            IHasStyle iHasStyle = reportItemObject as IHasStyle;
            if (iHasStyle != null)
            {
                command = CreateAtomicFontWeightChangeCommand(iHasStyle.RdlStyle, fontWeight);
            }

            return command;
        }
        /// <summary>
        /// Lazy composite. Example: turning on bold for a bold textbox and a normal one adds only
        /// the normal one's command.
        /// </summary>
        private CompositeCommand CreateCompositeFontWeightChangeCommand(ISelectedItemCollection<DependencyObject> iSelectedItemCollection, FontWeight fontWeight)
        {
            CompositeCommand command = null;
            FontWeightChangeCommand newCommand = null;
            foreach (DependencyObject reportItem in iSelectedItemCollection)
            {
                newCommand = CreateAtomicFontWeightChangeCommand(reportItem, fontWeight);
                if (newCommand != null)
                {
                    if (command == null)
                    {
                        command = new CompositeCommand();
                    }
                    command.Add(newCommand);
                }
            }

            return command;
        }

        /// <summary>
        /// Acts only on a TextboxControl, passing its RdlTextBox to the command's static
        /// CreateCommand. No enabled flag or current value is checked here, and anything else gives
        /// null.
        /// </summary>
        private CanGrowChangeCommand CreateAtomicTextBoxCanGrowChangeCommand(DependencyObject reportItemObject, bool canGrow)
        {
            CanGrowChangeCommand command = null;

            if (reportItemObject is TextboxControl)
            {
                command = CanGrowChangeCommand.CreateCommand((reportItemObject as TextboxControl).RdlTextBox, canGrow);
            }

            return command;
        }
        /// <summary>
        /// Lazy composite over the selection. Example: a textbox and an image selected together
        /// give a composite with one child, and two images give null.
        /// </summary>
        private CompositeCommand CreateCompositeTextBoxCanGrowChangeChangeCommand(ISelectedItemCollection<DependencyObject> iSelectedItemCollection, bool canGrow)
        {
            CompositeCommand command = null;
            CanGrowChangeCommand newCommand = null;
            foreach (DependencyObject reportItem in iSelectedItemCollection)
            {
                newCommand = CreateAtomicTextBoxCanGrowChangeCommand(reportItem, canGrow);
                if (newCommand != null)
                {
                    if (command == null)
                    {
                        command = new CompositeCommand();
                    }
                    command.Add(newCommand);
                }
            }

            return command;
        }

        /// <summary>
        /// Same shape as the can-grow builder. Only a TextboxControl's RdlTextBox is passed to the
        /// static factory.
        /// </summary>
        private CanShrinkChangeCommand CreateAtomicTextBoxCanShrinkChangeCommand(DependencyObject reportItemObject, bool canShrink)
        {
            CanShrinkChangeCommand command = null;

            if (reportItemObject is TextboxControl)
            {
                command = CanShrinkChangeCommand.CreateCommand((reportItemObject as TextboxControl).RdlTextBox, canShrink);
            }

            return command;
        }
        /// <summary>
        /// Lazy composite. Non-textbox items contribute nothing.
        /// </summary>
        private CompositeCommand CreateCompositeTextBoxCanShrinkChangeChangeCommand(ISelectedItemCollection<DependencyObject> iSelectedItemCollection, bool canShrink)
        {
            CompositeCommand command = null;
            CanShrinkChangeCommand newCommand = null;
            foreach (DependencyObject reportItem in iSelectedItemCollection)
            {
                newCommand = CreateAtomicTextBoxCanShrinkChangeCommand(reportItem, canShrink);
                if (newCommand != null)
                {
                    if (command == null)
                    {
                        command = new CompositeCommand();
                    }
                    command.Add(newCommand);
                }
            }

            return command;
        }

        /// <summary>
        /// Compares the style's current decoration value and then checks TextDecorationEnabled. The
        /// command is built only when both checks allow it.
        /// </summary>
        private TextDecorationChangeCommand CreateAtomicTextDecorationChangeCommand(Style rdlStyle, TextDecoration textDecoration)
        {
            TextDecorationChangeCommand command = null;
            if (rdlStyle.TextDecoration.Value != textDecoration)
            {
                if (rdlStyle.TextDecorationEnabled == true)
                {
                    command = new TextDecorationChangeCommand(rdlStyle);
                    command.NewTextDecoration = textDecoration;
                }
            }

            return command;
        }

        /// <summary>
        /// Unwraps IHasStyle and returns null when the item has none.
        /// </summary>
        private TextDecorationChangeCommand CreateAtomicTextDecorationChangeCommand(DependencyObject reportItemObject, TextDecoration textDecoration)
        {
            TextDecorationChangeCommand command = null;
            IHasStyle iHasStyle = reportItemObject as IHasStyle;
            if (iHasStyle != null)
            {
                command = CreateAtomicTextDecorationChangeCommand(iHasStyle.RdlStyle, textDecoration);
            }

            return command;
        }
        /// <summary>
        /// Lazy composite of decoration commands. Despite the parameter name, the value passed
        /// through is a TextDecoration.
        /// </summary>
        private CompositeCommand CreateCompositeTextDecorationChangeChangeCommand(ISelectedItemCollection<DependencyObject> iSelectedItemCollection, TextDecoration fontWeight)
        {
            CompositeCommand command = null;
            TextDecorationChangeCommand newCommand = null;
            foreach (DependencyObject reportItem in iSelectedItemCollection)
            {
                newCommand = CreateAtomicTextDecorationChangeCommand(reportItem, fontWeight);
                if (newCommand != null)
                {
                    if (command == null)
                    {
                        command = new CompositeCommand();
                    }
                    command.Add(newCommand);
                }
            }

            return command;
        }

        /// <summary>
        /// Direction has no Style-level builder, so the IHasStyle unwrap, the no-change comparison
        /// and the DirectionEnabled check all happen here, in that order. Any failing check gives
        /// null.
        /// </summary>
        private DirectionChangeCommand CreateAtomicTextDirectionChangeCommand(DependencyObject reportItemObject, Direction direction)
        {
            DirectionChangeCommand command = null;
            IHasStyle iHasStyle = reportItemObject as IHasStyle;
            if (iHasStyle != null)
            {
                if (iHasStyle.RdlStyle.Direction.Value != direction)
                {
                    if (iHasStyle.RdlStyle.DirectionEnabled == true)
                    {
                        command = new DirectionChangeCommand(iHasStyle.RdlStyle);
                        command.NewDirection = direction;
                    }
                }
            }

            return command;
        }
        /// <summary>
        /// Lazy composite of direction commands. It is null when no selected item needs a change.
        /// </summary>
        private CompositeCommand CreateCompositeTextDirectionChangeCommand(ISelectedItemCollection<DependencyObject> iSelectedItemCollection, Direction direction)
        {
            CompositeCommand command = null;
            DirectionChangeCommand newCommand = null;
            foreach (DependencyObject reportItem in iSelectedItemCollection)
            {
                newCommand = CreateAtomicTextDirectionChangeCommand(reportItem, direction);
                if (newCommand != null)
                {
                    if (command == null)
                    {
                        command = new CompositeCommand();
                    }
                    command.Add(newCommand);
                }
            }

            return command;
        }

        /// <summary>
        /// The IHasStyle unwrap, the TextAlign comparison and the TextAlignEnabled check are done
        /// inline. A command is built only for a styled item whose alignment actually changes.
        /// </summary>
        private TextAlignChangeCommand CreateAtomicTextHorizontalAlignmentChangeCommand(DependencyObject reportItemObject, TextAlign textAlign)
        {
            TextAlignChangeCommand command = null;
            IHasStyle iHasStyle = reportItemObject as IHasStyle;
            if (iHasStyle != null)
            {
                if (iHasStyle.RdlStyle.TextAlign.Value != textAlign)
                {
                    if (iHasStyle.RdlStyle.TextAlignEnabled == true)
                    {
                        command = new TextAlignChangeCommand(iHasStyle.RdlStyle);
                        command.NewTextAlign = textAlign;
                    }
                }
            }

            return command;
        }
        /// <summary>
        /// Lazy composite. With several items selected, charts among them go through the generic
        /// alignment path, not the title mapping.
        /// </summary>
        private CompositeCommand CreateCompositeTextHorizontalAlignmentChangeCommand(ISelectedItemCollection<DependencyObject> iSelectedItemCollection, TextAlign textAlign)
        {
            CompositeCommand command = null;
            TextAlignChangeCommand newCommand = null;
            foreach (DependencyObject reportItem in iSelectedItemCollection)
            {
                newCommand = CreateAtomicTextHorizontalAlignmentChangeCommand(reportItem, textAlign);
                if (newCommand != null)
                {
                    if (command == null)
                    {
                        command = new CompositeCommand();
                    }
                    command.Add(newCommand);
                }
            }

            return command;
        }

        /// <summary>
        /// Same three inline checks as horizontal alignment, against VerticalAlign and
        /// VerticalAlignEnabled.
        /// </summary>
        private VerticalAlignChangeCommand CreateAtomicTextVerticalAlignmentChangeCommand(DependencyObject reportItemObject, VerticalAlign textAlign)
        {
            VerticalAlignChangeCommand command = null;
            IHasStyle iHasStyle = reportItemObject as IHasStyle;
            if (iHasStyle != null)
            {
                if (iHasStyle.RdlStyle.VerticalAlign.Value != textAlign)
                {
                    if (iHasStyle.RdlStyle.VerticalAlignEnabled == true)
                    {
                        command = new VerticalAlignChangeCommand(iHasStyle.RdlStyle);
                        command.NewVerticalAlign = textAlign;
                    }
                }
            }

            return command;
        }
        /// <summary>
        /// Lazy composite of vertical alignment commands. It is null when nothing needs to change.
        /// </summary>
        private CompositeCommand CreateCompositeTextVerticalAlignmentChangeCommand(ISelectedItemCollection<DependencyObject> iSelectedItemCollection, VerticalAlign textAlign)
        {
            CompositeCommand command = null;
            VerticalAlignChangeCommand newCommand = null;
            foreach (DependencyObject reportItem in iSelectedItemCollection)
            {
                newCommand = CreateAtomicTextVerticalAlignmentChangeCommand(reportItem, textAlign);
                if (newCommand != null)
                {
                    if (command == null)
                    {
                        command = new CompositeCommand();
                    }
                    command.Add(newCommand);
                }
            }

            return command;
        }

        /// <summary>
        /// The only gate is FormatEnabled. The current format is not compared, and the new format
        /// goes into the constructor instead of a property.
        /// </summary>
        private FormatChangeCommand CreateAtomicTextboxFormatChangeCommand(Style rdlStyle, string format)
        {
            FormatChangeCommand command = null;
            if (rdlStyle.FormatEnabled == true)
            {
                command = new FormatChangeCommand(rdlStyle, format);
            }

            return command;
        }

        /// <summary>
        /// Returns IUndoableCommand rather than FormatChangeCommand. The composite loops that use
        /// it hold their children as IUndoableCommand.
        /// </summary>
        private IUndoableCommand CreateAtomicTextboxFormatChangeCommand(DependencyObject reportItemObject, string format)
        {
            IUndoableCommand command = null;
            IHasStyle iHasStyle = reportItemObject as IHasStyle;
            if (iHasStyle != null)
            {
                command = CreateAtomicTextboxFormatChangeCommand(iHasStyle.RdlStyle, format);
            }

            return command;
        }
        /// <summary>
        /// Lazy composite of format commands across the selection. It is null if no item has format
        /// enabled.
        /// </summary>
        private CompositeCommand CreateCompositeTextboxFormatChangeCommand(ISelectedItemCollection<DependencyObject> iSelectedItemCollection, string format)
        {
            CompositeCommand command = null;
            IUndoableCommand newCommand = null;
            foreach (DependencyObject reportItem in iSelectedItemCollection)
            {
                newCommand = CreateAtomicTextboxFormatChangeCommand(reportItem, format);
                if (newCommand != null)
                {
                    if (command == null)
                    {
                        command = new CompositeCommand();
                    }
                    command.Add(newCommand);
                }
            }

            return command;
        }

        /// <summary>
        /// Walks every series in the chart data and changes only the label style of each series'
        /// first data point. Series with no data points are skipped, because they have no index 0.
        /// Example: three series with 5, 0 and 2 points yield at most two children, and null if
        /// neither label style has format enabled.
        /// </summary>
        private CompositeCommand CreateCompositeTextboxFormatChangeCommand(ChartData chartData, string format)
        {
            CompositeCommand command = null;
            IUndoableCommand newCommand = null;
            foreach (ChartSeries chartSeries in chartData)
            {
                if (chartSeries.DataPoints.Count > 0)
                {
                    newCommand = CreateAtomicTextboxFormatChangeCommand(chartSeries.DataPoints[0].DataLabel.Style, format);
                    if (newCommand != null)
                    {
                        if (command == null)
                        {
                            command = new CompositeCommand();
                        }
                        command.Add(newCommand);
                    }
                }
            }

            return command;
        }

        /// <summary>
        /// Inline IHasStyle unwrap, then the WritingMode comparison, then WritingModeEnabled. Any
        /// failing step gives null.
        /// </summary>
        private WritingModeChangeCommand CreateAtomicTextWritingModeChangeCommand(DependencyObject reportItemObject, WritingMode mode)
        {
            WritingModeChangeCommand command = null;
            IHasStyle iHasStyle = reportItemObject as IHasStyle;
            if (iHasStyle != null)
            {
                if (iHasStyle.RdlStyle.WritingMode.Value != mode)
                {
                    if (iHasStyle.RdlStyle.WritingModeEnabled == true)
                    {
                        command = new WritingModeChangeCommand(iHasStyle.RdlStyle);
                        command.NewWritingMode = mode;
                    }
                }
            }

            return command;
        }
        /// <summary>
        /// Lazy composite of writing mode commands. It is null when no selected item contributes.
        /// </summary>
        private CompositeCommand CreateCompositeTextWritingModeChangeCommand(ISelectedItemCollection<DependencyObject> iSelectedItemCollection, WritingMode mode)
        {
            CompositeCommand command = null;
            WritingModeChangeCommand newCommand = null;
            foreach (DependencyObject reportItem in iSelectedItemCollection)
            {
                newCommand = CreateAtomicTextWritingModeChangeCommand(reportItem, mode);
                if (newCommand != null)
                {
                    if (command == null)
                    {
                        command = new CompositeCommand();
                    }
                    command.Add(newCommand);
                }
            }

            return command;
        }

        #endregion

        #region private construction
        /// <summary>
        /// Private, so the static s_instance is the only instance.
        /// </summary>
        private UICommandFactory()
        {
        }
        #endregion

        #region private properties
        /// <summary>
        /// Creates the logger on first read and keeps it in a static field, so later reads reuse
        /// it. The logger is requested for this object's runtime type.
        /// </summary>
        private TorriRa.Logging.ILogger Logger
        {
            get
            {
                if (s_logger == null)
                {
                    s_logger = SDK.GetLogger(this.GetType());
                }
                return s_logger;
            }
        }
        #endregion

        #region private fields
        /// <summary>
        /// Starts null and is filled in by the Logger getter on its first use.
        /// </summary>
        static private TorriRa.Logging.ILogger s_logger = null;
        /// <summary>
        /// Created once, when the class is initialized. Instance returns this object.
        /// </summary>
        static private UICommandFactory s_instance = new UICommandFactory();
        #endregion
    }
}
