namespace DravoTec.WinForms
{
	using System;
	using System.ComponentModel;
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// A command of the chart's toolbar and menus: its text, image, style and state, and the
	/// sub-commands it opens.
	/// </summary>
	/// <remarks>
	/// Built-in commands are read from the "Commands" table of the command resources. The table
	/// starts with the number of commands, followed by one record per command of six 32-bit
	/// integers: style, image index (-1 for none), parent position (0 for none), start of the
	/// sub-commands in the list after the records, number of sub-commands and initial state. That
	/// list holds the positions of the sub-commands, one 32-bit integer each. The text of each
	/// command is the resource string named by its position.
	/// </remarks>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class Command : ICommand, IPersistable
	{
		internal const int RecordSize = 6 * sizeof(int);

		CommandCollection owner;
		int position;
		int id;
		string text;
		int imageIndex;
		int parentIndex;
		CommandStyles style;
		CommandStates state;
		SubCommandList subCommands;

		/// <summary>
		/// Creates a command with the specified ID, to be added to a command collection.
		/// </summary>
		/// <param name="id">The ID reported by the command events.</param>
		public Command(int id)
		{
			this.id = id;
			position = -1;
			imageIndex = -1;
		}

		internal Command(CommandCollection owner) : this(0)
		{
			this.owner = owner;
		}

		internal Command(CommandCollection owner, int position, int id) : this(id)
		{
			this.owner = owner;
			this.position = position;
		}

		/// <summary>
		/// Reads the command at <paramref name="tableIndex"/> of the command table in <paramref name="resources"/>.
		/// </summary>
		/// <param name="owner">The collection the command belongs to.</param>
		/// <param name="resources">The open command table and the resources with its texts.</param>
		/// <param name="position">Slot of the command in the collection.</param>
		/// <param name="tableIndex">Record of the command in the table.</param>
		/// <param name="firstId">ID of the first record of the table.</param>
		/// <param name="imageOffset">First image of the table in the collection's image strip.</param>
		internal Command(CommandCollection owner, ref CommandResources resources, int position, int tableIndex, int firstId, int imageOffset)
			: this(owner, position, firstId + tableIndex)
		{
			resources.stream.Position = sizeof(int) + (long) tableIndex * RecordSize;
			style = (CommandStyles) resources.reader.ReadInt32();
			int image = resources.reader.ReadInt32();
			imageIndex = image < 0 ? -1 : image + imageOffset;
			int parent = resources.reader.ReadInt32();
			int subFirst = resources.reader.ReadInt32();
			int subCount = resources.reader.ReadInt32();
			state = (CommandStates) resources.reader.ReadInt32();
			if (parent != 0)
			{
				parentIndex = position - tableIndex + parent;
				state |= CommandStates.SubCommand;
			}
			if (subCount > 0 || (style & (CommandStyles.Selector | CommandStyles.VirtualList)) != 0)
			{
				subCommands = new SubCommandList(this);
				resources.stream.Position = 0;
				resources.stream.Position = sizeof(int) + (long) resources.reader.ReadInt32() * RecordSize + (long) subFirst * sizeof(int);
				for (int i = 0; i < subCount; i++)
					subCommands.Add(firstId + resources.reader.ReadInt32());
			}
			text = resources.resourceSet.GetString(tableIndex.ToString(owner.Culture));
		}

		/// <summary>
		/// Places the command in a collection, at the specified slot.
		/// </summary>
		internal void Attach(CommandCollection owner, int position)
		{
			this.owner = owner;
			this.position = position;
		}

		/// <summary>
		/// Makes every sub-command of this selector a sub-command of the command at <paramref name="position"/>.
		/// </summary>
		internal void LinkSubCommands(int position)
		{
			if (subCommands == null || owner == null)
				return;
			ICommandCollection commands = owner;
			foreach (int subId in subCommands)
			{
				int index = commands.GetCommandIndexFromID(subId);
				if (index == -1)
					continue;
				Command sub = owner.GetOrCreateCommand(index);
				sub.parentIndex = position;
				sub.state |= CommandStates.SubCommand;
			}
		}

		void MarkDirty()
		{
			if (owner != null && position >= 0 && owner.TryMarkIndex(position))
				state |= CommandStates.Dirty;
		}

		void IPersistable.Serialize(bool saving, IPersistBase persist)
		{
			persist.Serialize("Position", ref position, -1);
			if (position == -1)
				return;
			persist.Serialize("ID", ref id, 0);
			persist.Serialize("Text", ref text);
			persist.Serialize("ImageIndex", ref imageIndex, -1);
			persist.Serialize("ParentIndex", ref parentIndex, 0);
			style = (CommandStyles) persist.Serialize("Style", style, CommandStyles.None);
			state = (CommandStates) persist.Serialize("State", state, CommandStates.Default);
			int[] ids = subCommands == null ? null : subCommands.ToArray();
			int count = ids == null ? -1 : ids.Length;
			persist.Serialize("SubCommandCount", ref count, -1);
			if (count < 0)
				return;
			if (!saving)
			{
				subCommands = new SubCommandList(this);
				ids = new int[count];
			}
			for (int i = 0; i < count; i++)
				persist.Serialize("SubCommand", ref ids[i], 0);
			if (!saving)
				subCommands.AddRange(ids);
		}

		/// <summary>
		/// The collection that holds the command.
		/// </summary>
		[Browsable(false)]
		public ICommandCollection Commands
		{
			get { return owner; }
		}

		/// <summary>
		/// Slot of the command in its collection.
		/// </summary>
		[Browsable(false)]
		public int Position
		{
			get { return position; }
		}

		/// <summary>
		/// The ID reported by the command events.
		/// </summary>
		public int ID
		{
			get { return id; }
		}

		/// <summary>
		/// Slot of the command whose sub-command this is; 0 when it is none's.
		/// </summary>
		[Browsable(false)]
		public int ParentIndex
		{
			get { return parentIndex; }
		}

		/// <summary>
		/// Text shown in menus and tooltips.
		/// </summary>
		public string Text
		{
			get { return text; }
			set
			{
				text = value;
				MarkDirty();
			}
		}

		/// <summary>
		/// Index of the command's image in the image strip of the collection; -1 for none.
		/// </summary>
		public int ImageIndex
		{
			get { return imageIndex; }
			set
			{
				imageIndex = value;
				MarkDirty();
			}
		}

		/// <summary>
		/// How the command and its sub-commands are shown and selected.
		/// </summary>
		public CommandStyles Style
		{
			get { return style; }
			set
			{
				style = value;
				if ((style & (CommandStyles.Selector | CommandStyles.VirtualList)) != 0 && subCommands == null)
					subCommands = new SubCommandList(this);
				MarkDirty();
			}
		}

		/// <summary>
		/// The state flags of the command.
		/// </summary>
		[Browsable(false)]
		public CommandStates State
		{
			get { return state; }
			set { state = value; }
		}

		/// <summary>
		/// Whether the command can be chosen.
		/// </summary>
		public bool Enabled
		{
			get { return (state & CommandStates.Disabled) == 0; }
			set
			{
				if (value)
					state &= ~CommandStates.Disabled;
				else
					state |= CommandStates.Disabled;
			}
		}

		/// <summary>
		/// Whether the command is shown checked. Checking a member of a group clears the others.
		/// </summary>
		public bool Checked
		{
			get { return (state & CommandStates.Selected) != 0; }
			set
			{
				if (value && (style & CommandStyles.Group) != 0 && owner != null && position >= 0)
					ClearGroup();
				if (value)
					state |= CommandStates.Selected;
				else
					state &= ~CommandStates.Selected;
			}
		}

		/// <summary>
		/// Clears the check of every other member of this command's group: the commands from the
		/// group head up to the next head or the first command outside a group.
		/// </summary>
		void ClearGroup()
		{
			int head = position;
			while (head > 0 && (owner.GetOrCreateCommand(head).style & CommandStyles.GroupHead) != CommandStyles.GroupHead)
				head--;
			for (int i = head; i < owner.Count; i++)
			{
				Command member = owner.GetOrCreateCommand(i);
				if (i != head && ((member.style & CommandStyles.GroupHead) == CommandStyles.GroupHead || (member.style & CommandStyles.Group) == 0))
					break;
				if (member != this)
					member.state &= ~CommandStates.Selected;
			}
		}

		/// <summary>
		/// The IDs of the sub-commands; null when the command has none.
		/// </summary>
		[Browsable(false)]
		public ISubCommandList SubCommands
		{
			get { return subCommands; }
		}

		public override string ToString()
		{
			return text ?? id.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
