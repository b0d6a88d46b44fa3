/*
 * Static helpers that set up a chart's command collection and its toolbars. InitializeCommands
 * loads the command resources into chart.Commands and merges in extension commands.
 * PopulateToolBar and ConfigureToolBar fill a toolbar from fixed lists of command ids.
 * BuildGalleryCommands and RemoveSubCommand add or remove gallery entries under the command at
 * index 0x1b; both turn the collection's IgnoreDirty on while they edit and then put back its
 * earlier value. All state lives in the chart, its command collection and the static
 * CommandCollection.CmdUI, which EnsureCommandUI creates on first use.
 */
namespace DravoTec.WinForms.Internal
{
    using System;
    using System.Drawing;
    using System.Resources;

    using DravoTec.WinForms;
    using System.Windows.Forms;

    /// <summary>
    /// Holds only static helpers; every method works on state passed in or on the static CmdUI.
    /// </summary>
    internal sealed class CommandHelper
    {
        internal static bool IsBarVisible(IDockableBar bar)
        {
            // A null bar counts as not visible, so callers can pass a bar that was never created.
            return ((bar != null) && bar.Visible);
        }

        internal static Command GetGalleryCommand(ICommandCollection commands, Gallery gallery)
        {
            // Maps a gallery value to a collection index by offsetting from 0x29: gallery value 1
            // gives index 0x29 and value 2 gives 0x2A. The result is an index, not a command id.
            return commands.GetCommandFromIndex(((int)gallery - 1) + 0x29);
        }

        internal static void EnsureCommandUI()
        {
            // Created once and then shared through the static field; later calls leave the
            // existing instance in place.
            if (CommandCollection.CmdUI == null)
            {
                CommandCollection.CmdUI = new ContextMenuCommandUI();
            }
        }

        internal static void InitializeCommands(Chart chart, bool state, bool skipExtensions)
        {
            // The shared command UI is created before the collection is initialized.
            EnsureCommandUI();
            ResourceSet resources = chart.LoadResourceSet("Tools.Commands", null);
            chart.EnsureCommandHandler(state);
            CommandCollection commands = chart.Commands;
            ((ICommandCollection)commands).Init(resources, 0x10, 0x7300, 0x75ff, 0x7500, chart);
            // Toolbar buttons are refreshed after Init so they show the commands that were just
            // loaded.
            chart.Repaint(RepaintFlags.UpdateToolBarButtons);
            // Extension commands are merged last, on top of the base set, and only when the chart
            // has extensions to serialize and the caller did not ask to skip them.
            if (chart.ShouldSerializeExtensions() && !skipExtensions)
            {
                chart.Extensions.MergeCommands(commands);
            }
        }

        internal static void PopulateToolBar(ICommandCollection commands, IToolBar toolBar, bool compact, bool alternate)
        {
            int[] buttons = null;
            // compact takes precedence over alternate. The alternate list matches the default one
            // until its last entries, where it ends with one different id in place of the default
            // tail.
            if (compact)
            {
                buttons = new int[] { 0x731e, 0x7311, 0x731f, 0x7312, 0x7320 };
            }
            else if (alternate)
            {
                buttons = new int[] { 0x7349, 0x7311, 0x7303, -1, 0x731b, 0x734d, 0x734e, -1, 0x7305, 0x7351, 0x734f, 0x7350, 0x7307, -1, 0x7352, 0x731a, 0x730d, 0x7310, 0x7371 };
            }
            else
            {
                buttons = new int[] { 0x7349, 0x7311, 0x7303, -1, 0x731b, 0x734d, 0x734e, -1, 0x7305, 0x7351, 0x734f, 0x7350, 0x7307, -1, 0x7352, 0x731a, 0x730d, 0x7310, 0x7308, -1, 0x7309 };
            }
            // Commands is assigned before Init, so the collection is already on the toolbar when
            // it receives the id list.
            toolBar.Commands = commands;
            toolBar.Init(buttons);
        }

        internal static void ConfigureToolBar(ICommandCollection commands, IToolBar toolBar, bool compact, bool alternate)
        {
            // A null toolbar, or one that already has items, is left untouched, so existing
            // contents are never replaced.
            if ((toolBar != null) && !toolBar.HasItems)
            {
                PopulateToolBar(commands, toolBar, compact, alternate);
            }
        }

        internal static void BuildGalleryCommands(Chart chart, IGalleryType galleryType)
        {
            Bitmap image = (Bitmap)galleryType.GetAttr(0, GalleryAttribute.GalleryBitmap, 0, null);
            // A gallery type that has no bitmap gets no commands at all.
            if (image != null)
            {
                string[] typeNames = (string[])galleryType.GetAttr(0, GalleryAttribute.GalleryStrings, 0, null);
                int typeCount = (int)galleryType.GetAttr(0, GalleryAttribute.NumTypes, 0, null);
                CommandCollection commands = chart.Commands;
                ICommandCollection commandCollection = commands;
                // The earlier IgnoreDirty value is saved and restored rather than reset to false,
                // so a caller that had already set it keeps its setting.
                bool ignoreDirty = commandCollection.IgnoreDirty;
                commandCollection.IgnoreDirty = true;
                // AppendImage returns the index of the added image. The loop gives the first
                // subcommand that index and each later one the next index, for example 5, 6 and 7
                // for three types.
                int imageIndex = commands.AppendImage(image);
                string tag = (string)image.Tag;
                // The tag is read first, because the bitmap is not touched again after it is
                // disposed.
                image.Dispose();
                // The command at index 0x1b is the parent whose SubCommands list receives the new
                // ids.
                Command command = commandCollection.GetCommandFromIndex(0x1b);
                // Command ids come from a reserved contiguous range, and each subcommand uses the
                // next consecutive image index. The strings array must hold at least typeCount entries.
                int commandId = commandCollection.ReserveCommands(typeCount);
                int[] subCommandIds = new int[typeCount];
                for (int i = 0; i < typeCount; i++)
                {
                    Command subCommand = new Command(commandId);
                    commands.Add(subCommand);
                    subCommand.ImageIndex = imageIndex++;
                    subCommand.Text = typeNames[i];
                    // Each id is registered with the extensions together with the gallery type and
                    // the index i of its type.
                    chart.Extensions.RegisterGallery(commandId, galleryType, i);
                    subCommandIds[i] = commandId;
                    commandId++;
                }
                // The ids are added in a single call after the loop, in the same order as
                // typeNames.
                command.SubCommands.AddRange(subCommandIds);
                commandCollection.IgnoreDirty = ignoreDirty;
            }
        }

        internal static void RemoveSubCommand(Chart chart, int id)
        {
            CommandCollection commands = chart.Commands;
            ICommandCollection commandCollection = commands;
            bool ignoreDirty = commandCollection.IgnoreDirty;
            commandCollection.IgnoreDirty = true;
            Command command = commandCollection.GetCommandFromIndex(0x1b);
            // If the id is not in the parent's list, only the removal from the collection below
            // takes place.
            int index = command.SubCommands.IndexOf(id);
            if (index >= 0)
            {
                command.SubCommands.RemoveAt(index);
            }
            // The command is removed from the collection even when it was not listed as a
            // subcommand.
            commandCollection.Remove(id);
            commandCollection.IgnoreDirty = ignoreDirty;
        }
    }
}
