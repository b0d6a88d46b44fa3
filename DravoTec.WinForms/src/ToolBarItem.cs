namespace DravoTec.WinForms
{
	using System.ComponentModel;
	using System.Drawing;
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// One button of a toolbar: the ID of the command it pushes, or -1 for a separator.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class ToolBarItem : IPersistable
	{
		ToolBar toolBar;
		int commandId;

		/// <summary>Bounds of the button on the toolbar, set when the toolbar lays out its items.</summary>
		internal Rectangle hilite;

		/// <summary>
		/// Creates a separator.
		/// </summary>
		public ToolBarItem() : this(null, -1)
		{
		}

		/// <summary>
		/// Creates a button for the command with the specified ID.
		/// </summary>
		public ToolBarItem(int commandId) : this(null, commandId)
		{
		}

		internal ToolBarItem(ToolBar toolBar, int commandId)
		{
			this.toolBar = toolBar;
			this.commandId = commandId;
		}

		void IPersistable.Serialize(bool saving, IPersistBase persist)
		{
			persist.Serialize("CommandID", ref commandId, -1);
		}

		/// <summary>
		/// The toolbar that shows the item.
		/// </summary>
		[Browsable(false)]
		public ToolBar ToolBar
		{
			get { return toolBar; }
			internal set { toolBar = value; }
		}

		/// <summary>
		/// ID of the command pushed by the button; -1 for a separator.
		/// </summary>
		public int CommandId
		{
			get { return commandId; }
			set { commandId = value; }
		}

		/// <summary>
		/// Slot of the item's command in the toolbar's command collection; -1 when there is none.
		/// </summary>
		internal int CommandIndex
		{
			get
			{
				ICommandCollection commands = toolBar == null ? null : ((IToolBar) toolBar).Commands;
				if (commandId == -1 || commands == null)
					return -1;
				return commands.GetCommandIndexFromID(commandId);
			}
		}

		/// <summary>
		/// The command pushed by the button; null for a separator.
		/// </summary>
		[Browsable(false)]
		public Command Command
		{
			get
			{
				int index = CommandIndex;
				if (index == -1)
					return null;
				return ((IToolBar) toolBar).Commands.GetCommandFromIndex(index);
			}
		}

		/// <summary>
		/// Whether the item is a separator.
		/// </summary>
		[Browsable(false)]
		public bool Separator
		{
			get { return commandId == -1; }
		}
	}
}
