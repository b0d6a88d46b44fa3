/*
 * Owner-drawn WinForms controls that show commands from an ICommandCollection: menu items laid out
 * in rows and columns, a combo box of command indices, and a picker that drops down a command
 * menu. All three hand painting and measuring to the collection's Painter, passing paint flags and
 * a command number. BuildMenu makes one CommandMenuContext that every item it adds shares, and
 * each item's constructor calls BuildMenu again when its command has subcommands, so nested menus
 * are built up front. Clicks go either to the context's handler or back to the collection through
 * PushCommand.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms{
	internal sealed class CommandMenuItem : MenuItem{
		ICommand mCmd;
		int nID;
		CommandMenuContext mcm;
		int m_nOffset;

		/// <summary>
		/// A command ID of -1 makes a disabled filler item with no command. In a VirtualList
		/// context the item keeps the raw number and the context's command, and it sets no text and
		/// builds no submenu. When no command object is supplied, nCommandID is an ID that gets
		/// converted, so nID then holds a collection index rather than an ID.
		/// </summary>
		internal CommandMenuItem(ICommandCollection cmdCollection, CommandMenuContext cm, ICommand cmd, int nCommandID){
			mcm = cm;
			OwnerDraw = true;
			if (nCommandID == -1){
				nID = -1;
				Enabled = false;
				return;
			}else if ((cm.Style & CommandStyles.VirtualList) != 0){
				nID = nCommandID;
				mCmd = cm.Command;
				return;
			}else if (cmd != null){
				nID = nCommandID;
				mCmd = cmd;
			}else{
				nID = cmdCollection.GetCommandIndexFromID(nCommandID);
				mCmd = cmdCollection.GetCommandFromIndex(nID);
			}
			Enabled = mCmd.Enabled;
			// Mono sizes owner-drawn menu items by their text and never asks OnMeasureItem.
			Text = mCmd.Text;
			ISubCommandList subcommands;
			if ((subcommands = mCmd.SubCommands) != null && subcommands.Count > 0)
				BuildMenu(cmdCollection, mCmd, this, cm.Handler, cm.IsExternal, cm.ExtraHandler, cm.UIObject);
		}

		/// <summary>
		/// Without PreferImage the items form one column of nLen rows. With PreferImage the handler
		/// may give a size in a MenuSize notification, where Width is the row count and Height is
		/// the column count. For example, with size (2,3) and 5 subcommands, nTotal is 6, so the
		/// sixth cell becomes a -1 filler. Any subcommands beyond nRows*nCols are not added.
		/// </summary>
		internal static void BuildMenu(ICommandCollection cmdCollection, ICommand mCmd, Menu mn, CommandEventHandler voidClickHandler, bool bIndices, CommandEventHandler mmcevh, IUIObject uiObj){
			MenuItemCollection miCol = mn.MenuItems;

			CommandMenuContext cm = new CommandMenuContext(cmdCollection, mCmd, voidClickHandler, bIndices, mmcevh, uiObj);
			int nOffset = 0;
			ISubCommandList iscl = cm.Command.SubCommands;
			int nLen = iscl.Count;
			bool bTrans = ((cm.Style & CommandStyles.Transposed) != 0);
			int nRows, nCols;
			bool bBreaks;

			if ((cm.Style & CommandStyles.PreferImage) == 0){
				bBreaks = false;
				nRows = nLen;
				nCols = 1;
			}else{
				CommandsEventArgs cea = new CommandsEventArgs(cm.Command.ID, -1);
				cea.nNotify = CommandEventNotify.MenuSize;
				if (mmcevh != null)
					mmcevh(null, cea);
				if (!cea.size.IsEmpty){
					nRows = cea.size.Width;
					nCols = cea.size.Height;
				}else{
					GeometryUtils.GetIntegerSqrtBounds(nLen, out nRows, out nCols);
				}
				bBreaks = true;
			}

			int n = 0, n2 = 0;
			int nTotal = nRows * nCols;

			for (int i = 0; i < nTotal; i++){
				// When transposed, n is the row and n2 is the column, so subcommands are read row
				// by row while cells fill column by column. With 2 rows and 3 columns, i = 0,1,2,3
				// maps to subcommands 0,3,1,4.
				int nSub = bTrans ? n * nCols + n2 : i;
				int nItem = (nSub < nLen) ? iscl[nSub] : -1;

				Command cmd;
				int nCmd;
				if (nItem == -1 || (cm.Style & CommandStyles.VirtualList) != 0){
					cmd = null;
					nCmd = nItem;
				}else{
					nCmd = cmdCollection.GetCommandIndexFromID(nItem);
					cmd = cmdCollection.GetCommandFromIndex(nCmd);
					// A SmartList command with exactly one subcommand is replaced by that
					// subcommand's ID, and cmd is set to null so that the constructor looks the ID
					// up.
					if ((cmd.Style & CommandStyles.SmartList) != 0 && cmd.SubCommands.Count == 1){
						nCmd = cmd.SubCommands[0];
						cmd = null;
					}
				}

				CommandMenuItem mi = new CommandMenuItem(cmdCollection, cm, cmd, nCmd);
				mi.m_nOffset = nOffset;
				// Break starts a new menu column at the first row of each column.
				if (bBreaks && n == 0)
					mi.Break = true;

				miCol.Add(mi);
				n++;
				if (n == nRows){
					n = 0;
					n2++;
				}
			}
		}

		internal static void SyncPainter(ICommandCollection cl, CommandStyles mptd){
			cl.Painter.SyncSystem(true, mptd);
		}

		protected override void OnDrawItem(DrawItemEventArgs e){
			CommandPaintFlags paintFlags = mcm.PaintFlags;
			if (m_nOffset != 0){
				paintFlags |= CommandPaintFlags.IndentText;
			}
			mcm.Collection.Painter.OnDrawItem(mcm.Collection, DrawingHelpers.CreateDrawItemArgs(e, null, nID), paintFlags, mCmd, nID);
		}

		/// <summary>
		/// For an owner-draw context, measuring uses the context's command and Id instead of this
		/// item's own.
		/// </summary>
		void GetCmd(out ICommand cm, out int nIDForSure){
			if (mcm.IsOwnerDraw){
				cm = mcm.Command;
				nIDForSure = mcm.Id;
			}else{
				cm = mCmd;
				nIDForSure = this.nID;
			}
		}

		protected override void OnMeasureItem(MeasureItemEventArgs e){		
			CommandPaintFlags paintFlags = mcm.PaintFlags;
			if (m_nOffset != 0){
				paintFlags |= CommandPaintFlags.IndentText;
			}
			ICommand cm;
			int nIDForSure;
			GetCmd(out cm, out nIDForSure);

			MeasureItemCmdEventArgs mice = DrawingHelpers.CreateMeasureItemArgs(e, null, nIDForSure, e.Index);
			mcm.Collection.Painter.OnMeasureItem(mcm.Collection, mice, paintFlags, cm, nIDForSure);
		
			e.ItemWidth = mice.ItemWidth;
			e.ItemHeight = mice.ItemHeight;
		}

		/// <summary>
		/// In a VirtualList context the number passed on is the negated nID. A handler, if present,
		/// takes the click and PushCommand is skipped.
		/// </summary>
		protected override void OnClick(EventArgs e){
			int mi = nID;

			CommandsEventArgs cea;
			object tso = null;

			if ((mcm.Style & CommandStyles.VirtualList) != 0)
				mi = -nID;

			if (mcm.Handler != null){
				if (mcm.IsExternal){
					int fIsIndex;
					// For external handlers, ProcessPush returns the result. If the command has
					// subcommands, the event args pair the command's ID with that result.
					// Otherwise they pair the result with the fIsIndex flag. The sender is the
					// control the context menu was opened on.
					int nResult = mcm.Collection.ProcessPush(this, mi, mCmd, out fIsIndex);
					ISubCommandList iscl = mCmd.SubCommands;
					if (iscl != null && iscl.Count != 0){
						cea = new CommandsEventArgs(mCmd.ID, nResult);
					}else{
						cea = new CommandsEventArgs(nResult, fIsIndex);
					}
					tso = GetContextMenu().SourceControl;
				}else{
					cea = new CommandsEventArgs(null, mCmd.ID, nID, -1, -1);
					tso = null;
				}
				cea.uiObject = mcm.UIObject;
				mcm.Handler(tso, cea);
				return;
			}

			mcm.Collection.PushCommand(null, mi, mCmd, true, mcm.UIObject);
		}

	}

	internal sealed class CommandComboBox : ComboBox{
		ICommandCollection cl;

		public CommandComboBox(ICommandCollection cl){
			DrawMode = DrawMode.OwnerDrawFixed;
			this.cl = cl;
		}

		/// <summary>
		/// Items hold command indices, not command objects. When nIndex names a Selector command
		/// whose state has bit 32 set, that command's subcommands act as a filter on what gets
		/// added.
		/// </summary>
		public void FillItems(int nIndex, int nFirst, int nCount){
			int nSelInd;
			Command cmd;
			ISubCommandList iscl = null;

			ObjectCollection cb = this.Items;
			if (nIndex != -1){
				cmd = cl.GetCommandFromIndex(nIndex);
				if ((cmd.Style & CommandStyles.Selector) != 0 && ((int)cmd.State & 32) != 0)
					iscl = cmd.SubCommands;
			}

			int n = 0;
			while (true){
				cmd = cl.GetCommandFromIndex(nFirst);
				// A count of -1 walks the group from nFirst. It stops at the end of the
				// collection, at a command without Group style, or at a GroupHead after the first
				// item.
				if (nCount == -1){
					if (cmd == null)
						break;
					if ((cmd.Style & CommandStyles.Group) == 0)
						break;
					if ((cmd.Style & CommandStyles.GroupHead) == CommandStyles.GroupHead && n != 0)
						break;
				}

				bool bAdd;
				if (iscl == null){
					bAdd = true;
				}else{
					bAdd = false;
					int nID = cmd.ID;
					foreach (int iID in iscl){
						if (iID == nID){
							bAdd = true;
							break;
						}
					}
				}

				if (bAdd){
					nSelInd = cb.Add(nFirst);
					if (cmd.Checked)
						SelectedIndex = nSelInd;
				}

				nFirst++;
				n++;
				if (nCount != -1 && n >= nCount)
					break;
			}

			if (iscl == null)
				return;

			// Filter IDs that the walk did not reach are appended afterwards, and Contains
			// prevents duplicates.
			foreach (int iID in iscl){
				int commandIndex = cl.GetCommandIndexFromID(iID);
				if (!cb.Contains(commandIndex)){
					cmd = cl.GetCommandFromIndex(commandIndex);
					nSelInd = cb.Add(commandIndex);
					if (cmd.Checked)
						SelectedIndex = nSelInd;
				}
			}
		}

		protected override void OnDrawItem(DrawItemEventArgs e){
			int i = e.Index;
			if (i == -1)
				return;

			// The stored item is a collection index and is used directly with GetCommandFromIndex.
			int cmdID = (int)Items[i];
			ICommand cmd = cl.GetCommandFromIndex(cmdID);
			CommandPaintFlags paintFlags = CommandPaintFlags.Combo|CommandPaintFlags.List|CommandPaintFlags.NoSelector|CommandPaintFlags.NoCheck|CommandPaintFlags.Text;

			// The edit portion of the combo gets the ComboEdit flag so the painter can draw it
			// differently from the list rows.
			if ((e.State & DrawItemState.ComboBoxEdit) != 0)
				paintFlags |= CommandPaintFlags.ComboEdit;
			cl.Painter.OnDrawItem(cl, DrawingHelpers.CreateDrawItemArgs(e, null, cmdID), paintFlags, cmd, cmdID);
		}

		protected override void OnMeasureItem(MeasureItemEventArgs e){
			int index = e.Index;
			if (index == -1)
				return;

			int cmdID = (int)Items[index];
			ICommand cmd = cl.GetCommandFromIndex(cmdID);

			cl.Painter.OnMeasureItem(cl, DrawingHelpers.CreateMeasureItemArgs(e, null, cmdID, e.Index), CommandPaintFlags.List|CommandPaintFlags.NoSelector|CommandPaintFlags.NoCheck|CommandPaintFlags.Text, cmd, cmdID);
		}


		public void PushSelectedCommand(){
			int current = (int)this.SelectedItem;
			Command command = this.cl.GetCommandFromIndex(current);						
			this.cl.PushCommand(this, current, command, true, null);
		
		}
	}

	internal sealed class CommandPickerControl : Control{
		ICommandCollection cl;
		ICommand cmd;
		int nIndex;
		bool mboo;
		int m_nSelectedID;
		int nCurrent;

		internal event EventHandler SelectionChanged;

		public CommandPickerControl(ICommandCollection cl, int nIndex, int nCurrent){
			this.cl = cl;
			cmd = cl.GetCommandFromIndex(nIndex);
			this.nIndex = nIndex;
			this.m_nSelectedID = -1;
			this.nCurrent = nCurrent;
		}

		/// <summary>
		/// The drop-down arrow takes part of the client rectangle. The remaining rectangle is
		/// narrowed by one pixel and shrunk by one pixel on each side before the painter draws the
		/// selected ID into it.
		/// </summary>
		void OnPaint(Graphics g, bool full){
			HiliteFlags hf;
			if (Focused){
				hf = HiliteFlags.On;
			}else{
				hf = HiliteFlags.Off;
			}
			Rectangle r = ClientRectangle;
			Rectangle rr = DrawingHelpers.DrawDropDownArrow(g, r, Enabled);
			CommandPaint cp = new CommandPaint();
			cp.brushBack = (Enabled ? SystemBrushes.Window : SystemBrushes.Control);
			rr.Width-=1;
			rr.Inflate(-1, -1);
			IGraphicsEx gex = new GraphicsEx(g);
			cl.Painter.Paint(cl, gex, ref rr, CommandPaintFlags.NoSelector|CommandPaintFlags.NoListSel|CommandPaintFlags.ComboEdit|CommandPaintFlags.Combo, cmd, hf, ref cp, this.m_nSelectedID, this.nCurrent);
		}
		protected override void OnPaint(PaintEventArgs e){
			OnPaint(e.Graphics, true);
		}
		/// <summary>
		/// This is the menu callback: it stores the picked ID, repaints, and raises
		/// SelectionChanged.
		/// </summary>
		private void SetIt(object senderthis, CommandsEventArgs e){
			this.m_nSelectedID = e.nID;
			Refresh();
			OnSelectionChanged(EventArgs.Empty);
		}
		protected override void OnMouseDown(MouseEventArgs e){
			// The flag flips on every mouse press, so only every second press opens the menu.
			mboo = !mboo;
			if (!mboo)
				return;
			try{ 				
				Focus();
			}catch(System.Security.SecurityException){
			}
			// The menu is placed just below the control, and its choice comes back through SetIt.
			cl.PushCommand(this, nIndex, cmd, new Point(0, ClientSize.Height), new CommandEventHandler(SetIt), CommandMenuFlags.None);
		}

		/// <summary>
		/// This repaints at once through a fresh Graphics instead of queueing a paint message, so
		/// focus changes redraw the highlight right away.
		/// </summary>
		private void Invalidate(){
			Graphics g = CreateGraphics();
			OnPaint(g, false);
			g.Dispose();
		}

		protected override void OnLostFocus(EventArgs e){
			Invalidate();
		}

		protected override void OnGotFocus(EventArgs e){
			Invalidate();
		}

		public int SelectedId{
			get{
				return this.m_nSelectedID;
			}
			set{
				this.m_nSelectedID = value;
				Invalidate();
			}
		}

		/// <summary>
		/// This returns the nCurrent value given to the constructor, not the command index.
		/// </summary>
		public int Index{
			get{
				return this.nCurrent;
			}
		}

		internal void OnSelectionChanged(EventArgs e){
			if (this.SelectionChanged != null)
				this.SelectionChanged(this, e);
		}
	}
}
