/*
 * Holds the state for one pass of painting the grid's cells: the graphics, the mark painter,
 * padding scaled to device pixels, and the font and text colour that a styled cell may change.
 * When the grid's highlight manager has highlighting switched on, it also builds a highlight cell
 * style. The constructor runs first. BeginSection then starts each block of cells with its own
 * text painters, PaintHighlight is called per cell, and Shutdown releases everything at the end.
 * Because this is a struct, callers must keep using one variable, or the field changes made by
 * PaintHighlight are lost on a copy.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Adornments;
using DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms
{
    #region Standard controls
    /// <summary>
    /// Displays the plotted data in a tabular layout.
    /// </summary>
    public sealed partial class DataGrid : DockableBar, IRequiresAmbient, IPersistable, IUIObject, IScrollBarContainer, IDockableBarMouse, IHitTest, IHighlightSource, IDataGridHost
    {
        private struct DataGridPaintState
        {
            internal IGraphicsEx graphics;
            internal bool monochrome;
            internal Font font;
            /// <summary>
            /// Font to go back to after a styled cell has replaced font through PaintStyledCell or
            /// PaintCell.
            /// </summary>
            internal Font defaultFont;
            /// <summary>
            /// Color.Empty until a cell style or dimming sets it, and set back to Empty after each
            /// styled cell.
            /// </summary>
            internal Color textColor;
            internal DataGrid grid;
            internal SeriesMarkPainter painter;
            internal int verticalPadding;
            internal int horizontalPadding;
            internal SeriesPointInfo pointInfo;
            internal DrawText textPainter;
            internal DrawText alternateTextPainter;
            internal HighlightType highlightType;
            internal CellStyle highlightAttributes;

            public DataGridPaintState(DataGrid grid, SeriesMarkPainter painter, IGraphicsEx graphics)
            {
                this.painter = painter;
                this.graphics = graphics;
                this.font = grid.Font;
                this.defaultFont = this.font;
                this.textColor = Color.Empty;
                this.grid = grid;
                this.monochrome = painter.IsStyle(ChartStyles.Monochrome);
                // Logical padding of 2 units vertically and 1 horizontally, converted to physical
                // pixels; it shrinks the text rectangle and is passed on for marker placement.
                this.verticalPadding = painter.m_scaleInfo.LogicalToPhysical(2);
                this.horizontalPadding = painter.m_scaleInfo.LogicalToPhysical(1);

                // Mode stays None unless the grid has highlight attributes with a manager, so
                // highlightAttributes is left null and PaintHighlight skips the highlight query.
                HighlightModes mode = HighlightModes.None;
                if (grid.highlightAttributes != null && grid.highlightAttributes.HighlightManager != null)
                    mode = grid.highlightAttributes.HighlightManager.Mode;

                this.highlightAttributes = null;
                if ((mode & HighlightModes.On) != 0)
                {
                    // The style starts from the grid font, then the grid's highlight attributes
                    // are applied over it.
                    this.highlightAttributes = new CellStyle(grid.highlightAttributes.HighlightManager);
                    this.highlightAttributes.Font = this.font;

                    grid.highlightAttributes.ApplyStyle(this.highlightAttributes);
                }

                // One instance is reused for every state query; PaintHighlight overwrites Series
                // and Point for each cell.
                this.pointInfo = new SeriesPointInfo();

                this.alternateTextPainter = null;
                this.textPainter = null;
                this.highlightType = HighlightType.SeriesPoint;
            }

            internal bool IsMonochrome
            {
                get { return this.monochrome; }
            }

            /// <summary>
            /// Starts a block of cells (row labels, header or data): the kind of highlight they
            /// follow, and the text painters for their colour and the alternate (interlaced)
            /// colour. Without an alternate colour both painters are the same.
            /// </summary>
            internal void BeginSection(HighlightType type, Color textColor, Color alternateColor, StringAlignment alignment)
            {
                // The previous section's painters are released before new ones are created.
                this.DisposeOwnedObjects();
                this.highlightType = type;
                this.textPainter = new DrawText(textColor, alignment, StringAlignment.Center);
                // With an empty alternate colour, both fields refer to the same painter object.
                this.alternateTextPainter = alternateColor.IsEmpty ? this.textPainter : new DrawText(alternateColor, alignment, StringAlignment.Center);
            }

            /// <summary>
            /// Returns the cell's highlight state. A highlighted cell takes the highlight style,
            /// otherwise the grid's own cell styling applies. It then draws padded text and, if
            /// asked, a marker, and restores font and colour if any styling changed them.
            /// </summary>
            internal HighlightState PaintHighlight(bool showMarker, int series, int point, int column, int row, ref Rectangle bounds, string text, ref GridPosition position, bool useAlternateText, bool markerSelected)
            {
                bool styled = false, dimmed = false;
                HighlightState state = HighlightState.Normal;

                if (this.highlightAttributes != null)
                {
                    this.pointInfo.Series = series;
                    this.pointInfo.Point = point;

                    state = this.highlightAttributes.HighlightManager.GetState(this.highlightType, this.pointInfo);

                    if (state == HighlightState.Highlighted)
                    {
                        styled = true;
                        DataGrid.PaintStyledCell(this.graphics, series, point, bounds, ref this.font, ref this.textColor, this.highlightAttributes);
                    }
                    else if (state == HighlightState.Dimmed && this.highlightAttributes.DimText)
                    {
                        styled = true;
                        dimmed = true;
                    }
                }

                // Per-cell styling runs only when the cell is not highlighted, so the highlight
                // style takes precedence; its result is OR'ed into styled.
                if (state != HighlightState.Highlighted)
                {
                    styled |= this.grid.PaintCell(this.graphics, column, row, bounds, ref this.font, ref this.textColor);
                }

                if (text != null)
                {
                    // Series and Point sections set the painter's current UI object before
                    // drawing; other highlight types leave it as it is.
                    switch (this.highlightType)
                    {
                        case HighlightType.Series:
                            this.painter.SelectSeriesUIObject(series);
                            break;

                        case HighlightType.Point:
                            this.painter.SelectPointUIObject(point);
                            break;
                    }

                    // Kept so the marker is placed within the full cell bounds, not the padded
                    // text rectangle.
                    Rectangle savedBounds = bounds;
                    bounds.Inflate(-this.horizontalPadding, -this.verticalPadding);

                    if (showMarker)
                    {
                        // The text is shifted past the marker's reserved space, e.g. extraSpace 10
                        // moves X right by 9 and narrows the width by 10.
                        bounds.X += (position.extraSpace - 1);
                        bounds.Width -= (position.extraSpace);
                    }

                    if (useAlternateText)
                    {
                        if (dimmed)
                            this.textColor = this.painter.DimmedColor(this.alternateTextPainter.Color);

                        this.alternateTextPainter.DrawString(this.graphics, this.font, text, ref bounds, this.textColor);
                    }
                    else
                    {
                        if (dimmed)
                            this.textColor = this.painter.DimmedColor(this.textPainter.Color);

                        this.textPainter.DrawString(this.graphics, this.font, text, ref bounds, this.textColor);
                    }

                    bounds = savedBounds;

                    if (showMarker)
                    {
                        // A marker is drawn only when space was reserved for it.
                        if (position.extraSpace != 0)
                        {
                            this.grid.PaintMarkerAt(this.painter, bounds, this.horizontalPadding, markerSelected);
                        }

                        this.painter.m_gx.CurrentObject = null;
                    }
                }

                // Resetting here makes the next cell start from the default font and an empty
                // colour, which also clears a dimmed colour.
                if (styled)
                {
                    this.textColor = Color.Empty;
                    this.font = this.defaultFont;
                }

                return state;
            }

            private void DisposeOwnedObjects()
            {
                if (this.textPainter != null)
                {
                    this.textPainter.Dispose();
                    this.textPainter = null;
                }

                if (this.alternateTextPainter != null)
                {
                    if (this.alternateTextPainter != this.textPainter)
                    {
                        this.alternateTextPainter.Dispose();
                    }

                    this.alternateTextPainter = null;
                }
            }

            /// <summary>
            /// Called once painting ends, to release the highlight style (if one was built) and the
            /// current section's painters.
            /// </summary>
            public void Shutdown()
            {
                if (this.highlightAttributes != null)
                {
                    this.highlightAttributes.Release();
                }

                this.DisposeOwnedObjects();
            }
        }
    }
    #endregion
}
