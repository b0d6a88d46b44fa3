/*
 * Implements a dockable toolbar that lays out a row or column of command items, paints them
 * through the command collection's painter and turns mouse clicks into command pushes. The items
 * array is set by Init, Insert, RemoveAt, the indexer or Serialize; Commit then gives each item a
 * hilite rectangle along the bar's axis, and Draw paints every laid-out rectangle with hover and
 * pushed flags. Mouse handlers share mouseHoverItem, mouseDownItem and mouseDownHilite, repaint
 * the old and new item through Hilite, and OnMouseUp pushes the command. The command collection
 * must be assigned before Commit or Draw run, because both read commands.Painter.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using Internal = DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
    [ToolboxItem(false)]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public sealed class ToolBar : DockableBar, Internal.IPersistable, Internal.IDockableBarMouse, Internal.IToolBar, Internal.IHitTest, IEnumerable, Internal.IPainter, IToolTipSource
    {
        /// <summary>
        /// OR-ed into the base Flags by the constructor and never removed here.
        /// </summary>
        const Internal.BarFlags barFlags = Internal.BarFlags.PaintBackground | Internal.BarFlags.AdornmentGrabber | Internal.BarFlags.InteractiveOnly;

        // Operations
        public ToolBar()
            : base(Internal.ElementColor.MenuText)
        {
            // -1 means "no item" for all three indices, and every mouse and paint path compares
            // against it.
            mouseHoverItem = -1; mouseHiliteItem = -1; mouseDownItem = -1;
            Flags |= barFlags;
            Border = DockBorder.None;
            ZOrder = 10;
            AutoSize = true;
        }

        /// <summary>
        /// Runs the public constructor first so the flags and defaults are in place before the
        /// ambient is handed over.
        /// </summary>
        internal ToolBar(Internal.IFrameAmbient ambient)
            : this()
        {
            ((Internal.IRequiresFrameAmbient)this).SetAmbient(ambient);
        }

        public override string ToString()
        {
            return "ToolBar";
        }

        /// <summary>
        /// The value OnBarEvent returns for ChangeDock; every other event returns 0.
        /// </summary>
        private const int DefaultHeight = 28;

        // Attributes
        private Internal.ICommandCollection commands;
        /// <summary>
        /// Null means the bar has no items. Commit fills each item's hilite rectangle, and Draw
        /// skips items whose rectangle is still empty.
        /// </summary>
        private ToolBarItem[] items;
        private ToolBarFlags flags;
        /// <summary>
        /// Item under the pointer that may be highlighted. It is reset to -1 when that item's
        /// command is disabled.
        /// </summary>
        private int mouseHoverItem;
        /// <summary>
        /// Item hit by the pointer, kept even when its command is disabled, so the tooltip can
        /// still show the command text.
        /// </summary>
        private int mouseHiliteItem;
        /// <summary>
        /// Item pressed with the left button. It stays set until OnMouseUp, even if the pointer
        /// leaves the bar.
        /// </summary>
        private int mouseDownItem;
        /// <summary>
        /// On while hovering. Pushed is added while the pressed item still contains the pointer,
        /// and OnMouseUp pushes the command only if Pushed is set.
        /// </summary>
        private Internal.HiliteFlags mouseDownHilite;
        /// <summary>
        /// Aligned strip computed by Commit. OnMouseMove uses its cross-axis extent to decide
        /// whether the pointer is inside the row.
        /// </summary>
        private Rectangle bounds;
        /// <summary>
        /// Measured only when Commit creates a Graphics for a text item. Until then it stays zero,
        /// which makes the text gap zero.
        /// </summary>
        private Size fontSpaceCharacterSize;

        // Implementation
        private void UpdatedToVisible()
        {
            // Called on the Init event so that a Hidden flag, for example one restored by
            // Serialize, takes effect before the bar is shown.
            if ((flags & ToolBarFlags.Hidden) != 0)
                Visible = false;
        }

        void Internal.IPersistable.Serialize(bool write, Internal.IPersistBase processor)
        {
            // The base bar state is always processed first. When bit 2 of processor.Flags is set,
            // the toolbar's own fields are skipped.
            Serialize(write, processor);
            if (((int)processor.Flags & 2) != 0)
                return;

            flags = (ToolBarFlags)processor.Serialize("Flags", flags, (ToolBarFlags)0);
            commands = (Internal.ICommandCollection)processor.Serialize("Commands", commands, null, 0);
            // Items are read or written only when Dirty is set, which SetListItems and the indexer
            // do. A list built by IToolBar.Init is not stored.
            if ((flags & ToolBarFlags.Dirty) != 0)
            {
                items = (ToolBarItem[])processor.Serialize("Items", items, null, Internal.ObjFlags.Array);
                if (!write)
                {
                    // Deserialized items get this bar as their owner so that later calls on them
                    // refer back to it.
                    foreach (ToolBarItem item in items)
                        item.ToolBar = this;
                }
            }
            if (!write)
            {
                // A persisted Pushing flag would make OnMouseUp and OnMouseLeave return early
                // forever, so it is cleared after reading.
                flags &= ~ToolBarFlags.Pushing;
                // Subscribes to the deserialized collection, which must not be null here, and then
                // lays out the items.
                commands.CommandChange += OnCommandChange;
                Commit();
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            // A bar without items enumerates as an empty sequence rather than failing.
            if (items == null)
                return new ToolBarItem[] { }.GetEnumerator();
            return items.GetEnumerator();
        }

        Internal.IHitTestElement Internal.IHitTest.HitTest(int x, int y)
        {
            // Returns no element. Item hit testing is done by the private HitTest from the mouse
            // handlers.
            return null;
        }

        private void Draw(Internal.IGraphicsEx gx, Rectangle bounds)
        {
            if (this.items == null) return;

            Internal.CommandPaint commandPaintFull;
            // Builds the brushes, font and style shared by every item in this pass.
            Internal.CommandPaintFlags commandPaintFlags = OnPaintDemand(out commandPaintFull);
            Internal.ICommandPaint painter = commands.Painter;
            painter.SyncSystem(false, CommandStyles.None);

            // Index advances together with i, so it always equals the item's position and can be
            // compared with the hover and down indices.
            int Index = 0;
            ToolBarItem[] items = this.items;
            for (int i = 0; i < items.Length; i++, Index++)
            {
                ToolBarItem item = items[i];
                Rectangle r = item.hilite;
                // Empty rectangles belong to items not yet laid out, for example when Commit
                // returned early on a zero-size display area.
                if (r.IsEmpty) continue;

                Internal.HiliteFlags rowHilite = Internal.HiliteFlags.None;
                // A hovered item gets On, and the pressed item gets Pushed. Disabled items never
                // get On, because OnMouseMove clears hover for them.
                if (Index == mouseHoverItem)
                    rowHilite |= Internal.HiliteFlags.On;
                if (Index == mouseDownItem)
                    rowHilite |= Internal.HiliteFlags.Pushed;
                // Hilite rectangles are stored relative to the display area and are shifted here
                // to the paint rectangle's origin.
                r.Offset(bounds.Location);

                painter.Paint(commands, gx, ref r, commandPaintFlags, item.Command, rowHilite, ref commandPaintFull, item.CommandIndex, 0);
            }
            // Releases the paint resources set up by OnPaintDemand once all items are drawn.
            commandPaintFull.Dispose();
        }

        protected override bool PaintClient(Internal.PaintBar paint, ref Internal.PaintInfo paintInfo)
        {
            Draw(paintInfo.gx, paintInfo.r);
            return true;
        }

        protected override int OnBarEvent(Internal.BarEvent barEvent, Object param)
        {
            switch (barEvent)
            {
                case Internal.BarEvent.Init:
                    // Init applies the Hidden flag.
                    UpdatedToVisible();
                    break;
                case Internal.BarEvent.ChangeClient:
                    // A client change invalidates every hilite rectangle, so the items are laid
                    // out again.
                    Commit();
                    break;
                case Internal.BarEvent.ChangeDock:
                    // The Vertical flag follows the dock orientation. AlignToolBar, Commit,
                    // MeasureItem and HitTest all read it.
                    if (!IsHorizontal)
                        flags |= ToolBarFlags.Vertical;
                    else
                        flags &= ~ToolBarFlags.Vertical;
                    return DefaultHeight;
                case Internal.BarEvent.VisibleChanged:
                    // When the ambient implements IAmbient, it is asked to repaint with scrollbar
                    // recalculation, since the bar's visibility changes the available area.
                    Internal.IAmbient controlAmbient = Ambient as Internal.IAmbient;
                    if (controlAmbient != null)
                        controlAmbient.Repaint(Internal.RepaintFlags.RecalcScrollbar);
                    break;
            }
            return 0;
        }

        bool IToolTipSource.IsToolTipEnabled()
        {
            // Tooltips are shown only while images are shown. In text-only mode the command text
            // is already visible.
            return (flags & ToolBarFlags.HideImages) == 0;
        }

        string IToolTipSource.GetToolTipText(Point position)
        {
            // mouseHiliteItem is used rather than mouseHoverItem so that disabled commands still
            // get their tooltip.
            if (mouseHiliteItem < 0) return null;
            Internal.ICommand command = items[mouseHiliteItem].Command;
            if (command == null) return null;
            return command.Text;
        }

        internal void MarkSelectorMode()
        {
            // In selector mode, HitItemIndex also matches subcommands of selector commands, and
            // OnCommandChange updates their selection.
            flags |= ToolBarFlags.SelectorMode;
        }

        internal void OnCommandChanged(Internal.ICommand command, int nCurrentTextIndex)
        {
            // Virtual-list commands keep their own selection and are left untouched.
            if ((command.Style & CommandStyles.VirtualList) != 0)
                return;

            Internal.ISubCommandList subCommands = command.SubCommands;
            // With ChildImage, the command shows the selected subcommand's image. For example,
            // selecting index 2 takes the ID at subCommands[2] and copies commands[that
            // ID].ImageIndex.
            subCommands.SelectedIndex = nCurrentTextIndex;
            if ((command.Style & CommandStyles.ChildImage) != 0)
                command.ImageIndex = commands[subCommands[nCurrentTextIndex]].ImageIndex;
        }

        // IToolBar Interface
        void Internal.IToolBar.Init(int[] CommandIds)
        {
            // Replaces any existing items with one item per ID, in order, then lays them out.
            // Dirty is not set, so Serialize will not store this list.
            int length = CommandIds.Length;
            items = new ToolBarItem[length];
            for (int i = 0; i < length; i++)
                items[i] = new ToolBarItem(this, CommandIds[i]);
            Commit();
        }

        bool Internal.IToolBar.HasItems
        {
            // True for any non-null array, even an empty one.
            get { return items != null; }
        }

        Internal.ICommandCollection Internal.IToolBar.Commands
        {
            get { return commands; }
            set
            {
                // The new collection must not be null, because its change event is subscribed at
                // once.
                commands = value;
                commands.CommandChange += OnCommandChange;
            }
        }

        bool Internal.IToolBar.Dirty
        {
            get { return (flags & ToolBarFlags.Dirty) != 0; }
            set
            {
                if (value)
                    flags |= ToolBarFlags.Dirty;
                else
                    flags &= ~ToolBarFlags.Dirty;
            }
        }

        ICollection Internal.IToolBar.Items
        {
            // Returns the live array, or null when there are no items.
            get { return items; }
        }

        private Font Font
        {
            get
            {
                // A font on the command collection takes precedence over the ambient font.
                Font font = commands.Font;
                if (font != null)
                    return font;
                return Ambient.AmbientFont;
            }
        }

        // Implementation
        private void SetListItems(ToolBarItem[] items)
        {
            // Marks the list as Dirty so Serialize persists it, then lays out and repaints. A null
            // array is allowed and empties the bar.
            flags |= ToolBarFlags.Dirty;
            this.items = items;
            Commit();
            Repaint();
        }

        // Internal.IPainter Interface
        void Internal.IPainter.Paint(Internal.IGraphicsEx gx, Rectangle r)
        {
            // Paints only the background. OnPaintDemand sets painterBack to this bar, so the
            // command painter can call back here to fill behind items.
            PaintBackgroundArea(gx, r);
        }

        private Internal.CommandPaintFlags OnPaintDemand(out Internal.CommandPaint commandPaintFull)
        {
            Internal.CommandPaintFlags commandPaintFlags;

            // BackColor is read once so that the background brush and the shadow colors come from
            // the same value.
            Color BackColorSafe = BackColor;
            Color shadowDark, shadowLight;
            DrawingHelpers.GetShadowColors(BackColorSafe, out shadowDark, out shadowLight);
            commandPaintFull.painterBack = this;
            commandPaintFull.brushBack = new SolidBrush(BackColorSafe);
            commandPaintFull.penSeparatorDark = null;
            commandPaintFull.penSeparatorLight = null;
            commandPaintFull.fontText = Font;
            // The text gap is half the width of a space in the current font, as measured by
            // Commit.
            commandPaintFull.xGapText = fontSpaceCharacterSize.Width / 2;
            commandPaintFull.brushText = SystemBrushes.ControlText;
            commandPaintFull.brushTextDisabled = new SolidBrush(SystemColors.GrayText);
            commandPaintFull.cmdStyle = CommandStyles.None;
            commandPaintFull.imageGap = 0;
            // With images hidden, every command is painted as text only.
            if ((flags & ToolBarFlags.HideImages) != 0)
                commandPaintFull.cmdStyle |= CommandStyles.ShowTextOnly;

            // ComboEdit and Toolbar are always set, and Horz is added unless the bar is vertical.
            commandPaintFlags = Internal.CommandPaintFlags.ComboEdit | Internal.CommandPaintFlags.Toolbar;
            if ((flags & ToolBarFlags.Vertical) == 0)
                commandPaintFlags |= Internal.CommandPaintFlags.Horz;

            return commandPaintFlags;
        }

        /// <summary>
        /// Shrinks r to one SizeFull cell. The cell is centered across the bar and inset by SizeGap
        /// along it. For example, with r.Height 28 and SizeFull.Height 22 on a horizontal bar, Y
        /// moves down by 3 and X moves right by gap.Width.
        /// </summary>
        private void AlignToolBar(ref Rectangle r)
        {
            Internal.ICommandPaint painter = commands.Painter;
            Size size = painter.SizeFull;
            Size gap = painter.SizeGap;

            if ((flags & ToolBarFlags.Vertical) != 0)
            {
                int px = (r.Width - size.Width) / 2;
                r.X += px;
                r.Y += gap.Height;
            }
            else
            {
                int py = (r.Height - size.Height) / 2;
                r.X += gap.Width;
                r.Y += py;
            }
            r.Size = size;
        }

        private void Commit()
        {
            // Without items, or with a zero-size display area, the existing rectangles are left
            // unchanged.
            if (this.items == null) return;

            bounds = DisplayRectangle;
            if (bounds.Width == 0 || bounds.Height == 0) return;

            AlignToolBar(ref bounds);
            // commitBounds starts as the aligned first cell and moves along the axis as items are
            // placed. Its cross-axis extent is shared by all items.
            Rectangle commitBounds = bounds;

            int width;
            // The Graphics is created only when the first text item needs measuring, and it is
            // disposed after the loop.
            Graphics graphics = null;
            int separatorSize = commands.Painter.SeparatorGap;
            int selectorBoxHeight = commands.Painter.SelectorBox;
            bool textOnly = (flags & ToolBarFlags.HideImages) != 0;

            Font font = null;
            int rowMargin = 0;
            ToolBarItem[] items = this.items;
            for (int i = 0; i < items.Length; i++)
            {
                ToolBarItem item = items[i];
                Internal.ICommand command = item.Command;
                // A null command marks a separator, which takes the painter's SeparatorGap.
                if (command == null) // separator
                {
                    width = separatorSize;
                }
                else
                {
                    int itemImageIndex = command.ImageIndex;
                    if (textOnly)
                        itemImageIndex = -1;

                    // Text is measured when there is no image, when images are hidden, or when the
                    // command does not prefer its image. Otherwise the item takes the cell length.
                    if (itemImageIndex == -1 || (command.Style & CommandStyles.PreferImage) == 0)
                    {
                        if (graphics == null)
                        {
                            graphics = CreateGraphics().Graphics;
                            font = Font;
                            fontSpaceCharacterSize = graphics.MeasureString(" ", font).ToSize();
                            // The margin is the width of "W", halved when images are shown. In
                            // text-only mode items therefore get wider padding.
                            rowMargin = graphics.MeasureString("W", font).ToSize().Width;
                            if (!textOnly)
                                rowMargin /= 2;
                        }

                        width = MeasureItem(graphics, font, command, rowMargin);
                    }
                    else if ((flags & ToolBarFlags.Vertical) != 0)
                        width = commitBounds.Height;
                    else
                        width = commitBounds.Width;

                    // Selector commands reserve extra room for the selector box, except in
                    // text-only mode.
                    if ((command.Style & CommandStyles.Selector) != 0 && !textOnly)
                        width += selectorBoxHeight;
                }

                if ((flags & ToolBarFlags.Vertical) != 0)
                {
                    // Each item starts 1 pixel past the previous one. For example, from X 4 with
                    // widths 22 and 6, the items cover 4 to 25 and 27 to 32, and the next item
                    // starts at 34.
                    item.hilite = new Rectangle(commitBounds.X, commitBounds.Y, commitBounds.Width, width);
                    commitBounds.Y = item.hilite.Bottom + 1;
                }
                else
                {
                    item.hilite = new Rectangle(commitBounds.X, commitBounds.Y, width, commitBounds.Height);
                    commitBounds.X = item.hilite.Right + 1;
                }
            }

            if (graphics != null)
                graphics.Dispose();
        }

        private int MeasureItem(Graphics graphics, Font font, Internal.ICommand command, int rowMargin)
        {
            // A plain command's length is its text width plus the margin. For example, text 40
            // pixels wide with a margin of 5 gives 45.
            if ((command.Style & CommandStyles.OwnerDraw) == 0)
            {
                SizeF StringSize;
                StringSize = graphics.MeasureString(command.Text, font);
                return StringSize.ToSize().Width + rowMargin;
            }

            int itemId = command.ID;
            // For ChildImage commands, the selected subcommand's ID is measured instead of the
            // command's own ID.
            if ((command.Style & CommandStyles.ChildImage) != 0)
                itemId = command.SubCommands[command.SubCommands.SelectedIndex];

            Internal.MeasureItemCmdEventArgs measureItemEventArg = new Internal.MeasureItemCmdEventArgs(graphics, font, itemId, 0);
            commands.OnMeasureItem(measureItemEventArg);
            // The owner's measured height is used as the item length in vertical layout, and its
            // width otherwise.
            if ((flags & ToolBarFlags.Vertical) != 0)
                return measureItemEventArg.ItemHeight;
            return measureItemEventArg.ItemWidth;
        }

        /// <summary>
        /// Fills overflow slots from rowIndex onward with placeholder items whose command ID is -1.
        /// Insert uses it to pad a new array.
        /// </summary>
        private void UpdateHiliteRect(ToolBarItem[] items, int rowIndex, int overflow)
        {
            for (int i = 0; i < overflow; i++, rowIndex++)
                items[rowIndex] = new ToolBarItem(this, -1/*CommandId*/);
        }

        private void Hilite(int rowNewHover)
        {
            ToolBarItem item = items[rowNewHover];
            Rectangle r = item.hilite;
            // Repaints one pixel beyond the cell on every side, so drawing just outside the item
            // rectangle is refreshed too.
            r.Inflate(1, 1);
            Repaint(r);
        }

        /// <summary>
        /// Returns the item whose CommandIndex equals commandIndex and leaves rowIndex at -1. In
        /// selector mode it also matches a selector item that lists commandId among its
        /// subcommands, setting rowIndex to that subcommand's position.
        /// </summary>
        private int HitItemIndex(int commandIndex, int commandId, bool hitCommit, out int rowIndex)
        {
            rowIndex = -1;
            if (items == null)
                return -1;

            int overflow = items.Length;
            bool cmdSelect = ((flags & ToolBarFlags.SelectorMode) != 0);
            for (int index = 0; index < overflow; index++)
            {
                int iRowId = items[index].CommandIndex;
                // Placeholder items are skipped.
                if (iRowId == -1)
                    continue;
                if (iRowId == commandIndex)
                    return index;
                if (!cmdSelect)
                    continue;

                Internal.ICommand cmd = commands.GetCommandFromIndex(iRowId);
                if ((cmd.Style & CommandStyles.Selector) == 0)
                    continue;

                Internal.ISubCommandList subCmd = cmd.SubCommands;
                int nActive = subCmd.IndexOf(commandId);
                if (nActive == -1)
                    continue;

                rowIndex = nActive;
                return index;
            }
            return -1;
        }

        /// <summary>
        /// Expects a non-null items array laid out by Commit, in increasing order along the axis.
        /// Returns -1 when no item contains the point.
        /// </summary>
        private int HitTest(int x, int y)
        {
            ToolBarItem item;
            int commandIndex;
            int overflow = items.Length;
            bool vertical = (flags & ToolBarFlags.Vertical) != 0;
            int position = vertical ? y : x;

            // Without a current hover, all items are scanned from the start.
            if (mouseHoverItem == -1)
            {
                for (commandIndex = 0; commandIndex < overflow; commandIndex++)
                {
                    item = items[commandIndex];
                    if (item.hilite.Contains(x, y))
                        return commandIndex;
                }
                return -1;
            }

            // Start at the hovered item and walk towards the point
            commandIndex = mouseHoverItem;
            item = items[commandIndex];
            if (item.hilite.Contains(x, y))
                return commandIndex;

            // From the hovered item, the walk moves toward the point and stops once it passes it.
            // For example, with item 0 covering 4 to 25 and hover on item 1, x = 26 walks back to
            // item 0, which misses, and 26 >= Right gives -1 for the gap pixel.
            bool backward = position < (vertical ? item.hilite.Top : item.hilite.Left);
            for (; ; )
            {
                if (backward)
                {
                    if (--commandIndex < 0)
                        return -1;
                }
                else if (++commandIndex >= overflow)
                    return -1;

                item = items[commandIndex];
                if (item.hilite.Contains(x, y))
                    return commandIndex;

                if (backward)
                {
                    if (position >= (vertical ? item.hilite.Bottom : item.hilite.Right))
                        return -1;
                }
                else if (position < (vertical ? item.hilite.Top : item.hilite.Left))
                    return -1;
            }
        }

        private void UpdateHilite(int rowOldHover, Internal.HiliteFlags rowOldHilite)
        {
            // Nothing is repainted when neither the hovered item nor its pushed state changed.
            // Otherwise the old and the new items are both redrawn.
            if (mouseHoverItem == rowOldHover && mouseDownHilite == rowOldHilite)
                return;

            if (rowOldHover != -1)
                Hilite(rowOldHover);

            if (mouseHoverItem != -1)
                Hilite(mouseHoverItem);
        }

        bool Internal.IDockableBarMouse.OnMouseMove(MouseEventArgs e)
        {
            int x = e.X, y = e.Y;
            Rectangle clientBounds = DisplayRectangle;
            // During a press the bar keeps tracking outside its area, so a drag-off still updates
            // the pushed state.
            if (mouseDownItem == -1 && !clientBounds.Contains(x, y))
                return false;

            if (items == null)
                return false;

            // Only the cross axis is tested against the aligned strip. Along the axis, HitTest
            // decides.
            bool inside;
            if ((flags & ToolBarFlags.Vertical) != 0)
                inside = x >= bounds.Left && x < bounds.Right;
            else
                inside = y >= bounds.Top && y < bounds.Bottom;

            int hoverItem = mouseHoverItem;
            Internal.HiliteFlags hoverHilite = mouseDownHilite;
            // The old hover and state are saved for UpdateHilite, then the state is reset to On
            // and rebuilt below.
            mouseDownHilite = Internal.HiliteFlags.On;

            if (!inside)
                mouseHoverItem = mouseDownItem;
            else if (mouseDownItem != -1)
            {
                // mouse down in progress
                ToolBarItem item = items[mouseDownItem];
                // Pushed is kept only while the pointer is inside the pressed item. Dragging off
                // drops it, so the release will not push the command.
                if (item.hilite.Contains(x, y))
                    mouseDownHilite |= Internal.HiliteFlags.Pushed;
                mouseHoverItem = mouseDownItem;
            }
            else
            {
                // normal mouse over
                mouseHoverItem = HitTest(x, y);
            }

            mouseHiliteItem = mouseHoverItem;
            // A disabled command loses hover unless it is the pressed item. Separators, whose
            // command is null, keep it.
            if (mouseHoverItem != -1 && mouseHoverItem != mouseDownItem)
            {
                Internal.ICommand cmd = items[mouseHoverItem].Command;
                if (cmd != null && !cmd.Enabled)
                    mouseHoverItem = -1;
            }

            UpdateHilite(hoverItem, hoverHilite);
            return true;
        }

        bool Internal.IDockableBarMouse.OnMouseDown(MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return false;

            Rectangle r = DisplayRectangle;
            if (!r.Contains(e.X, e.Y))
                return false; // click outside the area

            // A press counts only on an item that the previous OnMouseMove left hovered.
            bool hover = mouseHoverItem != -1;
            if (!hover) {
                return false;
            }
            mouseDownItem = mouseHoverItem;
            mouseDownHilite = Internal.HiliteFlags.On | Internal.HiliteFlags.Pushed;
            Hilite(mouseHoverItem);
            return true;
        }

        bool Internal.IDockableBarMouse.OnMouseUp(MouseEventArgs e)
        {
            // While PushCommand runs, a nested mouse-up is ignored and the pressed state is left
            // intact.
            if ((flags & ToolBarFlags.Pushing) != 0)
            {
                // command in progress
                return false;
            }

            if (mouseDownItem == -1)
                return false;

            // mouseHoverItem equals mouseDownItem here whenever the pointer is in the row, because
            // OnMouseMove pins hover to the pressed item.
            if ((mouseDownHilite & Internal.HiliteFlags.Pushed) != 0 && mouseHoverItem != -1)
            {
                Internal.CommandMenuFlags menuFlags = 0;
                ToolBarItem item = items[mouseHoverItem];
                // Pushing is set around the push so that re-entrant mouse events return early. The
                // popup point is the item's bottom-left corner.
                flags |= ToolBarFlags.Pushing;
                if ((flags & ToolBarFlags.HideImages) != 0)
                    menuFlags |= Internal.CommandMenuFlags.TopMenu;

                commands.PushCommand(Control, item.CommandIndex, item.Command, new Point(item.hilite.Left, item.hilite.Bottom), null/*EventHandler*/, menuFlags);
                Hilite(mouseHoverItem);
                flags &= ~ToolBarFlags.Pushing;
            }
            else if (mouseHoverItem != -1)
                Hilite(mouseHoverItem);

            // Both indices are cleared after any release, whether or not a command was pushed.
            mouseDownItem = -1;
            mouseHoverItem = -1;
            return true;
        }

        void Internal.IDockableBarMouse.OnMouseLeave()
        {
            // Hover is kept while a command is being pushed, so the pushed item stays drawn.
            if ((flags & ToolBarFlags.Pushing) != 0)
            {
                // command in progress
                return;
            }

            if (mouseHoverItem == -1)
                return; // nothing to do

            Hilite(mouseHoverItem);
            mouseHoverItem = -1;
        }

        void Internal.IDockableBarMouse.OnMouseEnter()
        {
        }

        void Internal.IDockableBarMouse.OnMouseHover()
        {
        }

        void Internal.IDockableBarMouse.OnCancel()
        {
        }

        // Commands
        private void OnCommandChange(object sender, Internal.CommandsEventArgs e)
        {
            // Changes are ignored while the base bar reports IgnoreLayout.
            if (IgnoreLayout != 0)
                return;

            // An ID of -1 repaints the whole bar.
            if (e.nID == -1)
            {
                Repaint();
                return;
            }

            bool cmdSelect = (flags & ToolBarFlags.SelectorMode) != 0;
            // selfChange is true when the change came from a control other than this bar.
            bool selfChange = (object)this != (object)e.control;
            if (selfChange || cmdSelect)
            {
                int rowIndex;
                int itemIndex = HitItemIndex(e.nPos, e.nID, true, out rowIndex);
                if (itemIndex != -1)
                {
                    // In selector mode, a matched subcommand updates the selector's selection. A
                    // non-selector match coming from this bar returns without a repaint.
                    if (cmdSelect)
                    {
                        Internal.ICommand cmd = items[itemIndex].Command;
                        if ((cmd.Style & CommandStyles.Selector) != 0 && rowIndex >= 0)
                            OnCommandChanged(cmd, rowIndex);
                        else if (!selfChange)
                            return;
                    }
                    Hilite(itemIndex);
                }
            }

            // A second position and ID pair, when its ID is not -1, also gets its item repainted.
            if (e.nID2 != -1)
            {
                int rowIndex;
                int nActiveRow = HitItemIndex(e.nPos2, e.nID2, false, out rowIndex);
                if (nActiveRow != -1)
                    Hilite(nActiveRow);
            }
        }

        protected override DockBorder DefaultDockBorder
        {
            get { return DockBorder.None; }
        }

        protected override DockArea DefaultDock
        {
            get { return DockArea.Top; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int Length
        {
            // Reports 0 when there is no item array.
            get { return items == null ? 0 : items.Length; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool ShowImages
        {
            get { return (flags & ToolBarFlags.HideImages) == 0; }
            // Only the flag changes. Layout and painting pick it up at the next Commit and Draw.
            set
            {
                if (value)
                    flags &= ~ToolBarFlags.HideImages;
                else
                    flags |= ToolBarFlags.HideImages;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ToolBarItem this[int n]
        {
            get { return items[n]; }
            // Replaces the item in place, makes this bar its owner, lays the items out again and
            // marks the list Dirty.
            set
            {
                items[n] = value;
                value.ToolBar = this;
                Commit();
                flags |= ToolBarFlags.Dirty;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CommandCollection Commands
        {
            // Null when the assigned collection is not a CommandCollection.
            get { return commands as CommandCollection; }
        }

        public void Clear()
        {
            // Leaves items null, so Length is 0, enumeration is empty and Draw paints no items.
            SetListItems(null);
        }

        /// <summary>
        /// Expects a non-null item array. The count is clamped at the end: with length 5, position
        /// 3 and count 4, maxIndex becomes 5, two items go, and three remain. A position at or past
        /// the end changes nothing.
        /// </summary>
        public void RemoveAt(int position, int count)
        {
            int oldLength = items.Length;
            if (position >= oldLength)
                return;

            int maxIndex = position + count;
            if (maxIndex > oldLength)
                maxIndex = oldLength;

            count = maxIndex - position;
            ToolBarItem[] newItems = new ToolBarItem[oldLength - count];
            Array.Copy(items, 0, newItems, 0, position);
            Array.Copy(items, maxIndex, newItems, position, oldLength - maxIndex);
            SetListItems(newItems);
        }

        public void RemoveAt(int position)
        {
            RemoveAt(position, 1);
        }

        public void Insert(int position, ToolBarItem item)
        {
            item.ToolBar = this;
            // Without items, the array is sized to reach position, the earlier slots get
            // placeholders, and the item goes last. For example, position 2 gives placeholder,
            // placeholder, item. This path neither commits nor marks the list Dirty.
            if (items == null)
            {
                items = new ToolBarItem[position + 1];
                UpdateHiliteRect(items, 0, position + 1);
                items[position] = item;
                return;
            }

            int oldLength = items.Length;
            // A position past the end appends the item. For example, with length 3 and position
            // 10, the item goes in at 3.
            position = Math.Min(position, oldLength);

            ToolBarItem[] newItems = new ToolBarItem[oldLength + 1];
            Array.Copy(items, 0, newItems, 0, position);
            if (position < oldLength)
                Array.Copy(items, position, newItems, position + 1, oldLength - position);
            newItems[position] = item;
            item.ToolBar = this;
            SetListItems(newItems);
        }

        public int FindCommand(CommandId id)
        {
            return FindCommand((int)id);
        }

        /// <summary>
        /// Compares CommandId rather than CommandIndex, and returns the first matching position, or
        /// -1.
        /// </summary>
        public int FindCommand(int id)
        {
            if (items == null)
                return -1;

            int index = 0;
            foreach (ToolBarItem item in items)
            {
                if (item.CommandId == id)
                    return index;
                index++;
            }
            return -1;
        }
    }
}
