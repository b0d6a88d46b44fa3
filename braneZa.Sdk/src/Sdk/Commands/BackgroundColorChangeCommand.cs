/*
 * Builds undoable commands that set a Style's background color, recording the color's previous
 * Source so it can be put back. CreateCommand returns the single command unless the style's parent
 * is a Table or Matrix. In those cases it returns a CompositeCommand holding the main command plus
 * one extra command per child cell that sets that cell's background color to null. This keeps
 * child cells from showing their own colors over the new container color. Each command reads the
 * old value when it is constructed, so it must be built before the style changes.
 */
using System;
using System.Collections.Generic;

using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.Logging;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
    public sealed class BackgroundColorChangeCommand : IUndoableCommand
    {
        #region Fields

        /// <summary>
        /// Shared by every instance; messages are only built when Info logging is enabled.
        /// </summary>
        private static ILogger LOGGER = SDK.GetLogger(typeof(BackgroundColorChangeCommand));

        private readonly Style _Style;
        private string _oldBackgroundColor;
        private string _newBackgroundColor;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor of BackgroundColorChangeCommand with specified Style object and new color.
        /// </summary>
        private BackgroundColorChangeCommand(Style item, string newBackgroundColor)
        {
            _Style = item;
            // This snapshot is what Unexecute writes back, so creating the command after another
            // change would make undo restore that later value.
            _oldBackgroundColor = _Style.BackgroundColor.Source;
            _newBackgroundColor = newBackgroundColor;
        }

        #endregion

        public static IUndoableCommand CreateCommand(Style style, string newColor)
        {
            // The main change is added to the composite before any cell resets.
            IUndoableCommand cmd = new BackgroundColorChangeCommand(style, newColor);

            IReportLink parent = style.ParentElement;
            // The parent is tested as a Table first, then as a Matrix; any other parent gets just
            // the single command.
            Table table = parent as Table;
            if (table != null)
            {
                CompositeCommand commands = new CompositeCommand();
                commands.Add(cmd);

                // For Table, we need to do more, we need to remove background colors
                // change in children cells to avoid override the Table style.
                ResetTableCellColors(table.Header, commands);
                ResetTableCellColors(table.Details, commands);
                ResetTableCellColors(table.Footer, commands);

                // Group headers and footers are cleared as well, so every row section of the table
                // is covered.
                foreach (TableGroup tableGroup in table.TableGroups)
                {
                    ResetTableCellColors(tableGroup.Header, commands);
                    ResetTableCellColors(tableGroup.Footer, commands);
                }
                return commands;
            }
            Matrix matrix = parent as Matrix;
            if (matrix != null)
            {
                CompositeCommand commands = new CompositeCommand();
                commands.Add(cmd);

                // For Matrix, we need to do more, we need to remove background colors
                // change in children cells to avoid override the Matrix style.
                ResetCellColor(commands, matrix.Corner);

                foreach (ColumnGrouping cg in matrix.ColumnGroupings)
                {
                    // A grouping with dynamic columns is reset through its one dynamic cell;
                    // otherwise each static column cell is reset.
                    if (cg.DynamicColumns != null)
                    {
                        ResetCellColor(commands, cg.DynamicColumns);
                    }
                    else
                    {
                        // static columns
                        ResetAllCellsColor(commands, cg.StaticColumns);
                    }
                }

                foreach (RowGrouping rg in matrix.RowGroupings)
                {
                    if (rg.DynamicRows != null)
                    {
                        ResetCellColor(commands, rg.DynamicRows);
                    }
                    else
                    {
                        // static rows
                        ResetAllCellsColor(commands, rg.StaticRows);
                    }
                }

                // the body
                foreach (MatrixRow row in matrix.MatrixRows)
                {
                    ResetAllCellsColor(commands, row.MatrixCells);
                }

                return commands;
            }
            return cmd;
        }

        private static void ResetTableCellColors(ITableRowSection trsec, CompositeCommand ccmd)
        {
            foreach (TableRow row in trsec.TableRows)
            {
                ResetAllCellsColor(ccmd, row.TableCells);
            }
        }

        private static void ResetAllCellsColor(CompositeCommand ccmd, System.Collections.IEnumerable coll)
        {
            // The foreach cast means every element of the collection must be an
            // RDLOneItemContainer, or an InvalidCastException is thrown at run time.
            foreach (RDLOneItemContainer cell in coll)
            {
                ResetCellColor(ccmd, cell);
            }
        }

        private static void ResetCellColor(CompositeCommand ccmd, RDLOneItemContainer cell)
        {
            // This tests the BackgroundColor object, not its Source, so a cell whose color Source
            // is already null still gets a reset command.
            if (cell.ReportItem.Style.BackgroundColor != null)
            {
                // With a null new color, Execute always writes. If the old value is "Red",
                // !"Red".Equals(null) is true; if the old value is null, the first test is true.
                ccmd.Add(new BackgroundColorChangeCommand(cell.ReportItem.Style, null));
            }
        }

        #region IUndoableCommand Implementation

        /// <summary>
        /// Undoes the command.
        /// </summary>
        public bool Unexecute()
        {
            // Writes the snapshot without checking whether Execute changed anything.
            _Style.BackgroundColor.SetSourceAndValidate(_oldBackgroundColor);

            if (LOGGER.IsInfoEnabled)
            {
                LOGGER.Info("On Unexecute: Style BackgroundColor is changed from " + _newBackgroundColor + " back to " + _oldBackgroundColor);
            }

            return true;
        }

        /// <summary>
        /// Execute the command.
        /// </summary>
        public bool Execute()
        {
            // With old "Red" and new "Red", nothing is written and false is returned. With old
            // null, the value is always written, even when the new value is also null.
            if (_oldBackgroundColor == null || !_oldBackgroundColor.Equals(_newBackgroundColor))
            {
                _Style.BackgroundColor.SetSourceAndValidate(_newBackgroundColor);

                if (LOGGER.IsInfoEnabled)
                {
                    LOGGER.Info("On Execute: Style BackgroundColor is changed from " + _oldBackgroundColor + " to " + _newBackgroundColor);
                }

                return true;
            }
            return false;
        }

        #endregion
    }
}
