/*
 * Keeps an array of Command objects built from a resource set and turns presses on them into
 * selection changes and events. Init reads the "Commands" resource (a base64 string or a byte
 * array), takes its first Int32 as the base command count, and keeps a reader over it so
 * GetOrCreateCommand can build commands lazily. A base command's index is its ID minus firstId;
 * commands merged or added past baseCount are found by a linear search on ID. Merge appends
 * another resource set's commands and image strip under a block of reserved IDs. PushCore handles
 * toggle, group and sub-command selection, and PushCommand then fires the command event or reports
 * that a submenu should open. Init must run before lookups, because it creates the array and the
 * reader.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Runtime.CompilerServices;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms {
	/// <summary>
	/// Collection of commands
	/// </summary>
	public sealed class CommandCollection : MarshalByRefObject, ICollection, ICommandCollection, IDisposable, IPersistable {
		/// <summary>
		/// Holds the current resource set together with the stream and reader over its "Commands"
		/// blob, and is passed by ref to Command constructors.
		/// </summary>
		private CommandResources resources;
		/// <summary>
		/// Number of slots in use in commands; the array itself can be longer after Resize or Add.
		/// </summary>
		private int count;
		/// <summary>
		/// Count read from the first Int32 of the blob; slots 0 to baseCount-1 map directly from ID
		/// minus firstId.
		/// </summary>
		private int baseCount;
		private Command [] commands;
		/// <summary>
		/// Inclusive bounds checked by IsInRange; lastId falls back to baseCount when Init gets
		/// last == -1.
		/// </summary>
		private int firstId;
		private int lastId;
		/// <summary>
		/// Start of the reserved ID block; ResetReserved rewinds reservedEnd back to this value.
		/// </summary>
		private int reservedStart;
		/// <summary>
		/// Next free reserved ID, which ReserveCommands advances.
		/// </summary>
		private int reservedEnd;
		/// <summary>
		/// One horizontal strip holding every command icon side by side, each imageWidth pixels
		/// wide.
		/// </summary>
		private Image image;
		private int imageWidth;
		private int imageHeight;
		private ICommandPaint painter;
		private CommandFlags flags;
		/// <summary>
		/// Shared by all instances and set only through CmdUI.
		/// </summary>
		private static ICommandUI commandUI;
		private static bool isClient;
		private CultureInfo culture = CultureInfo.InvariantCulture;
		private ILinkHost linkHost;
		private CommandEventHandler commandEvent;
		private CommandEventHandler commandChange;
		private DrawItemCmdEventHandler drawItem;
		private MeasureItemCmdEventHandler measureItem;
		private RenderItemCmdEventHandler renderItem;

		/// <summary>
		/// Gets the command UI.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static ICommandUI CmdUI {
			get { return CommandCollection.commandUI; }
			// The setter dereferences value to cache IsClient, which decides whether Init loads
			// images eagerly and whether PushCore raises change events; it also hands the UI to
			// PaintXP.
			set { CommandCollection.commandUI = value; CommandCollection.isClient = CommandCollection.commandUI.IsClient; PaintXP.commandUi = value; }
		}

		/// <summary>
		/// Creates a new commands collection.
		/// </summary>
		public CommandCollection() {
			// Interactive is on by default, which matches the default value Serialize uses for
			// Flags.
			painter = new PaintXP();
			flags = CommandFlags.Interactive;
		}

		/// <summary>
		/// Disposes a commands collection and releases all resources.
		/// </summary>
		public void Dispose() {
			// Releases the painter and image strip and closes the reader and stream over the
			// command blob.
			if (painter != null) {
				painter.Dispose();
				painter = null;
			}
			if (image != null) {
				image.Dispose();
				image = null;
			}
			if (resources.reader != null) {
				resources.reader.Close();
				resources.stream.Close();
			}
		}

		/// <summary>
		/// Persists only what was marked: Flags always, dirty commands only when TryMarkIndex set
		/// Resolved or OutOfRange, and the image strip only when ImageChanged is set.
		/// </summary>
		void IPersistable.Serialize(bool write, IPersistBase io) {
			if ((io.Flags & PersFlags.NoSubObjects) != 0)
				return;
			flags = (CommandFlags) io.Serialize("Flags", flags, CommandFlags.Interactive);
			if ((flags & (CommandFlags.Resolved | CommandFlags.OutOfRange)) != 0) {
				if (write) {
					// Resolved scans every slot from 0, while OutOfRange alone scans only slots
					// from baseCount onward, i.e. merged or added commands; in both cases only
					// Dirty ones are written.
					int end = count;
					int start;
					if ((flags & CommandFlags.Resolved) != 0)
						start = 0;
					else
						start = baseCount;
					io.Serialize("CommandCount", ref count, 0);
					for (int cm = start; cm < end; cm++) {
						ICommand ch = commands[cm];
						if (ch != null && (ch.State & CommandStates.Dirty) != 0)
							io.Serialize("Command", ch, null, ObjFlags.None);
					}
					// A command with position -1 marks the end of the list, and the reading branch
					// stops when it meets it.
					ICommand last = new Command(this, -1, 0);
					io.Serialize("Command", last, null, ObjFlags.None);
				} else {
					int cnt = 0;
					io.Serialize("CommandCount", ref cnt, 0);
					// The array grows before loading because each loaded command is stored at its
					// own Position.
					if (cnt > count)
						Resize(cnt);
					count = cnt;
					for (;;) {
						ICommand ch = new Command(this);
						io.Serialize("Command", ch, "Command", ObjFlags.None);
						if (ch.Position == -1)
							break;
						// A loaded command replaces whatever occupies its slot, including one
						// already built lazily.
						commands[ch.Position] = (Command) ch;
					}
				}
			}
			// ImageChanged is set by ReplaceImage and AppendImage unless IgnoreDirty is on.
			if ((flags & CommandFlags.ImageChanged) != 0)
				io.Serialize("Picture", ref image);
		}

		/// <summary>
		/// The named resource must be an Image, or the cast throws.
		/// </summary>
		private Image GetResourceImage(string resName) {
			return (Image) resources.resourceSet.GetObject(resName);
		}

		/// <summary>
		/// Loads the "Image" resource only if no strip exists yet, takes the cell height from the
		/// strip, and gives the strip to the painter with the cell width from Init.
		/// </summary>
		private void InitImage() {
			if (image == null)
				image = GetResourceImage("Image");
			imageHeight = image.Size.Height;
			painter.SetImage(image, imageWidth, imageHeight);
		}

		/// <summary>
		/// cnt must be at least count, since the first count elements are copied into the new
		/// array.
		/// </summary>
		private void Resize(int cnt) {
			if (commands != null) {
				Command [] ch = commands;
				commands = new Command[cnt];
				Array.Copy(ch, 0, commands, 0, count);
			} else
				commands = new Command[cnt];
		}

		/// <summary>
		/// Both ends are inclusive.
		/// </summary>
		internal bool IsInRange(int position) {
			return position >= firstId && position <= lastId;
		}

		/// <summary>
		/// Records which range Serialize must save: Resolved for IDs inside firstId..lastId,
		/// OutOfRange otherwise; returns false and marks nothing while IgnoreDirty is on.
		/// </summary>
		internal bool TryMarkIndex(int position) {
			if ((flags & CommandFlags.IgnoreDirty) != 0)
				return false;
			if (IsInRange(position))
				flags |= CommandFlags.Resolved;
			else
				flags |= CommandFlags.OutOfRange;
			return true;
		}

		internal CultureInfo Culture {
			get { return culture; }
		}

		ICommandPaint ICommandCollection.Painter {
			get { return painter; }
			set { painter = value; }
		}

		/// <summary>
		/// Loads the image strip only if none is loaded and either force is set or this is a
		/// client; returns true only when it loaded it now.
		/// </summary>
		bool ICommandCollection.DelayedInit(bool force) {
			if (image == null) {
				if (force || isClient) {
					InitImage();
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Swaps in the resource set and opens a reader over its blob, which may be stored either
		/// base64-encoded or as raw bytes.
		/// </summary>
		void ICommandCollection.Init(ResourceSet r, int imageSize, int first, int last, int reserved, ILinkHost linkHost) {
			ResourceSet save = resources.resourceSet;
			resources.resourceSet = r;
			object blob = resources.resourceSet.GetObject("Commands");
			string blobs = blob as string;
			byte [] blobb;
			if (blobs != null)
				blobb = Convert.FromBase64String(blobs);
			else
				blobb = (byte[]) blob;
			resources.stream = new MemoryStream(blobb, false);
			resources.reader = new BinaryReader(resources.stream);
			// A second call with first == -1 only re-reads the text of each already built base
			// command from string resources keyed by its index in culture (invariant by default),
			// then returns.
			if (save != null && first == -1) {
				for (int cm = 0; cm < baseCount; cm++) {
					ICommand ch = commands[cm];
					if (ch != null)
						ch.Text = r.GetString(cm.ToString(culture));
				}
				return;
			}
			// The reader is left just past this count.
			baseCount = resources.reader.ReadInt32();
			// count is set only when nothing was added yet, so commands added earlier through Add
			// keep their count.
			if (count == 0)
				count = baseCount;
			firstId = first;
			if (last == -1)
				lastId = baseCount;
			else
				lastId = last;
			// The reserved block starts empty at reserved.
			reservedStart = reservedEnd = reserved;
			if (commands == null)
				commands = new Command[count];
			imageWidth = imageSize;
			// Clients load the strip now; other callers defer it to DelayedInit.
			if (isClient)
				InitImage();
			this.linkHost = linkHost;
		}

		/// <summary>
		/// Temporarily switches to the other resource set, appends its image strip and builds added
		/// commands from its blob under newly reserved IDs, then restores the saved set, stream and
		/// reader. It returns the first reserved ID.
		/// </summary>
		int ICommandCollection.Merge(ResourceSet r, int added) {
			((ICommandCollection) this).DelayedInit(true);
			ResourceSet save = resources.resourceSet;
			MemoryStream saves = resources.stream;
			BinaryReader savec = resources.reader;
			resources.resourceSet = r;
			object blob = resources.resourceSet.GetObject("Commands");
			byte [] blobb;
			if (blob is string) {
				blobb = Convert.FromBase64String((string) blob);
			} else
				blobb = (byte[]) blob;
			resources.stream = new MemoryStream(blobb, false);
			resources.reader = new BinaryReader(resources.stream);
			// The merged set must contain an "Image" resource; it is disposed once copied into
			// this strip.
			Image img = GetResourceImage("Image");
			int offset = AppendImage(img);
			img.Dispose();
			// Example: with reservedEnd at 1000 and added = 5, commandCnt is 1000 and reservedEnd
			// becomes 1005.
			int commandCnt = ((ICommandCollection) this).ReserveCommands(added);
			int commandPos = count;
			Resize(count + added);
			for (int cm = 0; cm < added; cm++) {
				Command ch = new Command(this, ref resources, count, cm, commandCnt, offset);
				commands[count++] = ch;
			}
			resources.stream.Close();
			resources.reader.Close();
			resources.resourceSet = save;
			resources.stream = saves;
			resources.reader = savec;
			// Sub-commands are linked only after every merged command is stored, so a Selector can
			// refer to any of them.
			for (int cm = 0; cm < added; cm++) {
				Command ch = commands[commandPos + cm];
				if ((ch.Style & CommandStyles.Selector) != 0)
					ch.LinkSubCommands(commandPos + cm);
			}
			return commandCnt;
		}

		/// <summary>
		/// Leaves a null hole unless the removed slot is the last one; a removed base slot is
		/// rebuilt by the next GetOrCreateCommand for that index.
		/// </summary>
		void ICommandCollection.Remove(int id) {
			int pos = FindCommandIndex(id);
			if (pos != -1) {
				commands[pos] = null;
				if (pos == count - 1)
					count--;
			}
		}

		ILinkHost ICommandCollection.LinkHost {
			get { return linkHost; }
		}

		int ICommandCollection.GetCommandIndexFromID(int id) {
			return FindCommandIndex(id);
		}

		/// <summary>
		/// Example with firstId 100 and baseCount 50: ID 130 maps straight to index 30. ID 160
		/// gives 60, which is not below 50, so slots 50 to count-1 are scanned. IDs below firstId
		/// are always scanned, and -1 means not found.
		/// </summary>
		private int FindCommandIndex(int id) {
			if (id >= firstId) {
				int pos = id - firstId;
				if (pos < baseCount)
					return pos;
			}
			for (int cnt = baseCount; cnt < count; cnt++) {
				Command command = commands[cnt];
				if (command != null && command.ID == id)
					return cnt;
			}
			return -1;
		}

		Command ICommandCollection.GetCommandFromIndex(int pos) {
			return GetOrCreateCommand(pos);
		}

		/// <summary>
		/// Builds the base command at pos on first access from the shared resources and caches it
		/// in its slot.
		/// </summary>
		internal Command GetOrCreateCommand(int pos) {
			Command ch = commands[pos];
			if (ch != null) return ch;
			return commands[pos] = ch = new Command(this, ref resources, pos, pos, firstId, 0);
		}

		int ICommandCollection.ProcessPush(object container, int top, ICommand cmd, out int id) {
			return PushCore(container, top, cmd, out id);
		}

		/// <summary>
		/// Applies a press to selection state and returns the ID the caller should report; id
		/// receives the pressed sub-command ID or, for groups, the distance from the group head.
		/// </summary>
		internal int PushCore(object container, int top, ICommand cmd, out int id) {
			int icmd = cmd.ID;
			bool changed = false;
			int pos = -1, irow = -1;
			int result;
			id = 0;
			// A virtual list stores the negated row in SelectedIndex and returns it.
			if ((cmd.Style & CommandStyles.VirtualList) != 0) {
				cmd.SubCommands.SelectedIndex = -top;
				changed = true;
				result = -top;
			} else {
				result = icmd;
				if ((cmd.Style & (CommandStyles.TwoState | CommandStyles.Group)) != 0) {
					bool isGroup = (cmd.Style & CommandStyles.Group) != 0;
					Command parent;
					if (cmd.ParentIndex != 0)
						parent = GetOrCreateCommand(cmd.ParentIndex);
					else
						parent = null;
					// For a sub-command, the first selected sibling in the parent's list is
					// cleared and remembered in pos and irow; the result is the parent's ID.
					if ((cmd.State & CommandStates.SubCommand) != 0) {
						foreach (int tcm in parent.SubCommands) {
							int cm = FindCommandIndex(tcm);
							Command ism = GetOrCreateCommand(cm);
							if ((ism.State & CommandStates.Selected) != 0) {
								pos = cm;
								irow = tcm;
								ism.State &= ~CommandStates.Selected;
								break;
							}
						}
						cmd.State |= CommandStates.Selected;
						id = icmd;
						result = parent.ID;
					} else if ((cmd.State & CommandStates.Selected) != 0 && !isGroup) {
						cmd.State &= ~CommandStates.Selected;
					} else {
						if (isGroup) {
							// Walks back from top to the group head, clearing every selection on
							// the way; id becomes top minus the head index, for example 3 when the
							// head is at 10 and top is 13.
							for (int cm = top; cm >= 0; cm--) {
								Command ism = GetOrCreateCommand(cm);
								if ((ism.State & CommandStates.Selected) != 0) {
									ism.State &= ~CommandStates.Selected;
									pos = cm;
									irow = ism.ID;
								}
								if ((ism.Style & CommandStyles.GroupHead) == CommandStyles.GroupHead) {
									id = top - cm;
									break;
								}
							}
							// If nothing was selected before top, it searches forward through the
							// group until the next head or a non-group command.
							if (pos == -1) {
								for (int cm = top + 1; cm < count; cm++) {
									Command ism = GetOrCreateCommand(cm);
									if ((ism.Style & CommandStyles.GroupHead) == CommandStyles.GroupHead)
										break;
									if ((ism.Style & CommandStyles.Group) == 0)
										break;
									if ((ism.State & CommandStates.Selected) != 0) {
										ism.State &= ~CommandStates.Selected;
										pos = cm;
										irow = ism.ID;
										break;
									}
								}
							}
						}
						cmd.State |= CommandStates.Selected;
						// commands[Position - id] is the group head, or the command itself when id
						// is 0, as for a plain two-state command.
						result = commands[cmd.Position - id].ID;
					}
					changed = true;
					// A Selector parent follows the new choice and, with ChildImage, shows the
					// chosen command's icon.
					if (parent != null && (parent.Style & CommandStyles.Selector) != 0) {
						parent.SubCommands.SelectedIndex = parent.SubCommands.IndexOf(icmd);
						if ((parent.Style & CommandStyles.ChildImage) != 0)
							parent.ImageIndex = cmd.ImageIndex;
					}
				}
			}
			// Change events fire only on clients; col and row carry the index and ID of the
			// command that was deselected, or -1.
			if (changed && isClient && commandChange != null)
				OnCommandChange(container, cmd.Position, icmd, pos, irow);
			return result;
		}

		/// <summary>
		/// Returns true only when the command has sub-commands and noChange is false, which tells
		/// the caller to open a menu; every other case fires the command event instead.
		/// </summary>
		bool ICommandCollection.PushCommand(object container, int top, ICommand cmd, bool noChange, IUIObject uiObject) {
			if (cmd == null)
				return false;
			int id;
			int pos = PushCore(container, top, cmd, out id);
			ISubCommandList sub = cmd.SubCommands;
			if (sub == null || sub.Count == 0) {
				InvokeCommandEvent(pos, id, uiObject);
				return false;
			}
			if (noChange) {
				// The event gets the command's own ID first and PushCore's result second.
				InvokeCommandEvent(cmd.ID, pos, uiObject);
				return false;
			}
			return true;
		}

		void ICommandCollection.PushCommand(object container, int top, ICommand cmd, Point loc, CommandEventHandler handler, CommandMenuFlags flags) {
			// Only commands with sub-commands reach ShowCommandMenu.
			if (!((ICommandCollection) this).PushCommand(container, top, cmd, false, null))
				return;
			((ICommandCollection) this).ShowCommandMenu(cmd, top, container, loc, handler, flags, null);
		}

		/// <summary>
		/// A null cmd falls back to the command at index top, and the current command handlers are
		/// passed on to the menu.
		/// </summary>
		void ICommandCollection.ShowCommandMenu(ICommand cmd, int top, object container, Point loc, CommandEventHandler handler, CommandMenuFlags flags, IUIObject uiObject) {
			if (cmd == null)
				cmd = GetOrCreateCommand(top);
			commandUI.ShowMenu(container, loc, this, cmd, handler, flags, commandEvent, uiObject);
		}

		/// <summary>
		/// Returns the first ID of a block of count IDs and moves reservedEnd past it.
		/// </summary>
		int ICommandCollection.ReserveCommands(int count) {
			int res = reservedEnd;
			reservedEnd += count;
			return res;
		}

		void ICommandCollection.ResetReserved() {
			reservedEnd = reservedStart;
		}

		/// <summary>
		/// While set, TryMarkIndex, ReplaceImage and AppendImage leave nothing marked for saving.
		/// </summary>
		bool ICommandCollection.IgnoreDirty {
			get { return (flags & CommandFlags.IgnoreDirty) != 0; }
			set {
				if (value)
					flags |= CommandFlags.IgnoreDirty;
				else
					flags &= ~CommandFlags.IgnoreDirty;
			}
		}

		void ICommandCollection.OnCommandEvent(CommandsEventArgs e) {
			RaiseCommandEvent(e);
		}

		internal void RaiseCommandEvent(CommandsEventArgs e) {
			if (commandEvent != null)
				commandEvent(this, e);
		}

		private void InvokeCommandEvent(int pos, int id, IUIObject uiObject) {
			if (commandEvent != null) {
				CommandsEventArgs e = new CommandsEventArgs(pos, id);
				e.uiObject = uiObject;
				commandEvent(this, e);
			}
		}

		void ICommandCollection.OnCommandChange(object container, int pos, int id, int col, int row) {
			OnCommandChange(container, pos, id, col, row);
		}

		private void OnCommandChange(object container, int pos, int id, int col, int row) {
			if (commandChange != null)
				commandChange(this, new CommandsEventArgs(container, pos, id, col, row));
		}

		void ICommandCollection.OnDrawItem(Graphics gr, Font font, int id, int state, int x, int y, int w, int h, DrawItemCmdState style, int eval) {
			if (drawItem != null)
				drawItem(this, new DrawItemCmdEventArgs(gr, font, new Rectangle(x, y, w, h), id, style, state, eval));
		}

		/// <summary>
		/// The 18x18 default is set before handlers run, so they can override it.
		/// </summary>
		void ICommandCollection.OnMeasureItem(MeasureItemCmdEventArgs e) {
			//set the optimal size to  18x18 (icon)
			e.ItemWidth = 18;
			e.ItemHeight = 18;
			if (measureItem != null)
				measureItem(this, e);
		}

		void ICommandCollection.OnRederItem(RenderItemCmdEventArgs e) {
			if (renderItem != null)
				renderItem(this, e);
		}

		Image ICommandCollection.LoadImage(string name) {
			return GetResourceImage(name);
		}

		/// <summary>
		/// Both bounds are inclusive: with reservedStart 1000 and five IDs reserved, IDs 1000
		/// through 1005 return true.
		/// </summary>
		bool ICommandCollection.IsReserved(int id) {
			if (id >= reservedStart && id <= reservedEnd)
				return true;
			else
				return false;
		}

		bool ICommandCollection.Interactive {
			get {
				return (flags & CommandFlags.Interactive) != 0;
			}
			set {
				if (value)
					flags |= CommandFlags.Interactive;
				else
					flags &= ~CommandFlags.Interactive;
			}
		}

		/// <summary>
		/// Walks back from the command's index to the nearest GroupHead and returns its ID with the
		/// distance in relGroupHead; it returns -1 when no head precedes it or the ID is not found.
		/// </summary>
		int ICommandCollection.GetGroupHead(ICommand cm, out int relGroupHead) {
			relGroupHead = 0;
			int pos = FindCommandIndex(cm.ID);
			Command ch;
			int orgpos = pos;
			while (pos >= 0) {
				ch = GetOrCreateCommand(pos);
				// GroupHead is compared to the full mask, so every bit of it must be set.
				if ((ch.Style & CommandStyles.GroupHead) != CommandStyles.GroupHead)
					pos--;
				else {
					relGroupHead = orgpos - pos;
					return ch.ID;
				}
			}
			return -1;
		}

		/// <summary>
		/// The synchronized accessors lock on this instance; the explicit interface events below
		/// forward to these.
		/// </summary>
		private event CommandEventHandler CommandEvent {
			[MethodImpl(MethodImplOptions.Synchronized)] add {
				commandEvent = commandEvent + value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				commandEvent = commandEvent - value;
			}
		}

		private event CommandEventHandler CommandChange {
			[MethodImpl(MethodImplOptions.Synchronized)] add {
				commandChange = commandChange + value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				commandChange = commandChange - value;
			}
		}

		private event DrawItemCmdEventHandler DrawItem {
			[MethodImpl(MethodImplOptions.Synchronized)] add {
				drawItem = drawItem + value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				drawItem = drawItem - value;
			}
		}

		private event MeasureItemCmdEventHandler MeasureItem {
			[MethodImpl(MethodImplOptions.Synchronized)] add {
				measureItem = measureItem + value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				measureItem = measureItem - value;
			}
		}

		private event RenderItemCmdEventHandler RenderItem {
			[MethodImpl(MethodImplOptions.Synchronized)] add {
				renderItem = renderItem + value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				renderItem = renderItem - value;
			}
		}

		event CommandEventHandler ICommandCollection.CommandEvent {
			add { CommandEvent += value; }
			remove { CommandEvent -= value; }
		}

		event CommandEventHandler ICommandCollection.CommandChange {
			add { CommandChange += value; }
			remove { CommandChange -= value; }
		}

		event DrawItemCmdEventHandler ICommandCollection.DrawItem {
			add { DrawItem += value; }
			remove { DrawItem -= value; }
		}

		event MeasureItemCmdEventHandler ICommandCollection.MeasureItem {
			add { MeasureItem += value; }
			remove { MeasureItem -= value; }
		}

		event RenderItemCmdEventHandler ICommandCollection.RenderItem {
			add { RenderItem += value; }
			remove { RenderItem -= value; }
		}

        /// <summary>
        /// Reads and writes the painter's font, so it needs a painter to be set.
        /// </summary>
        public Font Font
        {
            get { return painter.Font; }
            set { painter.Font = value; }
        }

		/// <summary>
		/// Retrieves a command at the specified index.
		/// </summary>
		public Command this[CommandId commandID] {
			get { return this[(int) commandID]; }
		}

		/// <summary>
		/// Retrieves a command at the specified index.
		/// </summary>
		public Command this[int commandID] {
			// Base IDs are served lazily by arithmetic; other IDs are resolved by a scan and
			// return null when absent.
			get {
				if (commandID >= firstId) {
					int pos = commandID - firstId;
					if (pos < baseCount)
						return GetOrCreateCommand(pos);
				}
				int index = FindCommandIndex(commandID);
				if (index == -1)
					return null;
				return commands[index];
			}
		}

		/// <summary>
		/// Replaces the image in a command.
		/// </summary>
		/// <param name="index">index of image</param>
		/// <param name="image">new image</param>
		public void ReplaceImage(int index, Image image) {
			((ICommandCollection) this).DelayedInit(true);
			// Marks the strip so Serialize writes it.
			if ((flags & CommandFlags.IgnoreDirty) == 0)
				flags |= CommandFlags.ImageChanged;
			// Draws the new image over cell index at x = imageWidth * index without clearing it
			// first.
			Graphics g = Graphics.FromImage(this.image);
			g.DrawImageUnscaled(image, imageWidth * index, 0, image.Width, this.image.Height);
			g.Dispose();
		}

		/// <summary>
		/// Adds a new image to a set of images of the commands. Increments the total extent of possible images for a command.
		/// </summary>
		/// <param name="image">An image to add.</param>
		/// <returns>For each command subsequent images are stored. This function returns index of an image which may be used in the command.</returns>
		public int AppendImage(Image image) {
			((ICommandCollection) this).DelayedInit(true);
			if ((flags & CommandFlags.IgnoreDirty) == 0)
				flags |= CommandFlags.ImageChanged;
			// The new bitmap is as wide as the old strip plus the added image and as tall as the
			// old strip, so taller parts are clipped.
			int org = this.image.Width;
			int ch = this.image.Height;
			int cw = image.Width;
			Bitmap b = new Bitmap(org + cw, ch);
			Graphics g = Graphics.FromImage(b);
			g.DrawImageUnscaled(this.image, 0, 0, org, ch);
			g.DrawImageUnscaled(image, org, 0, cw, ch);
			g.Dispose();
			this.image.Dispose();
			this.image = b;

			painter.SetImage(this.image, imageWidth, imageHeight);
			// Example: a 160-pixel strip with 16-pixel cells returns 10, the first new cell.
			return org / imageWidth;
		}

		public Image Image {
			get { return image; }
		}

		/// <summary>
		/// Copies the items into this collection
		/// </summary>
		/// <param name="items">items to add</param>
		public void AddRange(Command [] items) {
			// Grows once up front so the Add calls below do not resize repeatedly.
			Resize(count + items.Length);
			foreach (Command item in items)
				Add(item);
		}

		/// <summary>
		/// Adds a command to this collection.
		/// </summary>
		/// <param name="command">command to add</param>
		public void Add(Command command) {
			// Grows by ten slots whenever the array is full.
			if (commands == null || count == commands.Length)
				Resize(count + 10);
			commands[count] = command;
			// Attach gives the command its slot index; commands added past baseCount are found
			// only by the ID scan.
			command.Attach(this, count);
			count++;
		}

		/// <summary>
		/// Copies collection items starting at a specified index.
		/// </summary>
		/// <param name="items">Array to copy items to</param>
		/// <param name="index">starting index in the items array.</param>
		public void CopyTo(Command [] items, int index) {
			// Copies raw slots, so holes and base commands never built show up as nulls.
			Array.Copy(commands, 0, items, index, count);
		}

		/// <summary>
		/// Gets the number of items in the collection.
		/// </summary>
		public int Count {
			get { return count; }
		}

		/// <summary>
		/// Returns an enumerator over the items of the collection.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator() {
			return new CommandEnumerator(this);
		}

		void ICollection.CopyTo(Array array, int index) {
			Array.Copy(commands, 0, array, index, count);
		}

		bool ICollection.IsSynchronized {
			// Reports on the current backing array, which Resize replaces when the collection
			// grows.
			get { return commands.IsSynchronized; }
		}

		object ICollection.SyncRoot {
			get { return commands.SyncRoot; }
		}

		/// <summary>
		/// Interactive and Active share bit 32; Resolved and OutOfRange choose which commands
		/// Serialize writes.
		/// </summary>
		[Flags]
		internal enum CommandFlags {
			None = 0,
			Resolved = 1,
			ImageChanged = 2,
			OutOfRange = 4,
			IgnoreDirty = 16,
			Interactive = 32,
			Active = 32,
		}
	}
}
