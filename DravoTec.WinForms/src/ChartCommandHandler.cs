/*
 * Keeps the chart's command bar in step with chart state and carries out the commands it raises.
 * Attach must run first: it stores the chart and subscribes the command, measure and draw
 * handlers. UpdateCommandStates sets checked and enabled flags for each repaint area named in its
 * flags. Command events pass through RouteCommand, then to the clicked UI object or to
 * ExecuteCommand, which falls back to ExecutePredefinedCommand for print, export, import and
 * dialog commands. A shared refresh flag passes by reference through these calls and decides
 * whether the chart is marked dirty at the end.
 */
using System;
using System.IO;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Chart's Command Manager
	/// </summary>
	internal class ChartCommandHandler
	{
		internal const CommandId PaletteCommandId = CommandId.PaletteSelector;
		internal const CommandId ColorCommandId = CommandId.Color;

		const int maxCompactLevel = 15;

		Chart chart;
		IAmbient ambient;
		/// <summary>
		/// Each value is matched against Data.CompactedBy and passed to Data.Compact. Its position
		/// lines up with the compact commands from index 119 on, so entry i belongs to command 119
		/// + i.
		/// </summary>
		double[] compactIntervals = new double[] { 0, 1, 7, 30, 90, 365 };

		/// <summary>
		/// RouteCommand clears this flag and removes the chart highlight when a combo box
		/// notification arrives.
		/// </summary>
		internal bool userCommandPending;

		/// <summary>
		/// Leaves every field unset, so Attach must be called before any other member is used.
		/// </summary>
		internal ChartCommandHandler()
		{
		}

		/// <summary>
		/// The chart is stored twice, once as Chart and once through its IAmbient interface. Every
		/// later member reads chart or ambient, so both must be set before the first event arrives.
		/// </summary>
		internal void Attach(Chart chart)
		{
			this.chart = chart;
			ambient = chart;
			ICommandCollection commands = this.chart.Commands;
			commands.CommandEvent += new CommandEventHandler(this.OnCommandEvent);
			commands.MeasureItem += new MeasureItemCmdEventHandler(this.OnMeasureItem);
			AttachDrawItem(commands);
		}

		/// <summary>
		/// A false horizontal updates the X axis through the AxisX command group, and true updates
		/// the Y axis through the AxisGrid group. Each command index is its ID minus 29440, and
		/// commandID is stepped by one for each command. The six commands (grid, interlaced,
		/// visible, labels, vertical, two levels) must therefore be consecutive in both ID and
		/// index. All six are disabled when the current gallery has no axes.
		/// </summary>
		internal void UpdateAxisCommands(ICommandCollection commands, bool horizontal)
		{
			Axis axis;
			CommandId commandID;

			if (!horizontal)
			{
				axis = chart.AxisX;
				commandID = CommandId.AxisXGrid;
			}
			else
			{
				axis = chart.AxisY;
				commandID = CommandId.AxisGrid;
			}

			Command command;
			bool enabled = ((ambient.GlobalAttributes.typeProp & GalleryProp.Axis) != 0);

			command = commands.GetCommandFromIndex((int)commandID - 29440); // Grids
			command.Checked = axis.Grids.Major.Visible;
			command.Enabled = enabled;

			commandID++;
			command = commands.GetCommandFromIndex((int)commandID - 29440); // Interlaced
			command.Checked = axis.Grids.Interlaced;
			command.Enabled = enabled;

			commandID++;
			command = commands.GetCommandFromIndex((int)commandID - 29440); // Visible
			command.Checked = axis.Visible;
			command.Enabled = enabled;

			commandID++;
			command = commands.GetCommandFromIndex((int)commandID - 29440); // Labels
			command.Checked = ((axis.Style & AxisStyles.HideText) == 0);
			command.Enabled = enabled;

			commandID++;
			command = commands.GetCommandFromIndex((int)commandID - 29440); // Vertical
			command.Checked = (axis.LabelAngle != 0);
			command.Enabled = enabled;

			commandID++;
			command = commands.GetCommandFromIndex((int)commandID - 29440); // 2 Levels

			command.Checked = ((axis.Style & AxisStyles.Show2Levels) != 0);
			command.Enabled = enabled;
		}

		/// <summary>
		/// Sets the checked mark of the bar's command from CommandHelper.IsBarVisible and returns
		/// that same value.
		/// </summary>
		internal bool UpdateBarCommand(ICommandCollection commands, IDockableBar bar, CommandId commandId)
		{
			Command command = commands.GetCommandFromIndex((int)commandId - 29440);
			bool isVisible = CommandHelper.IsBarVisible(bar);
			command.Checked = isVisible;
			return isVisible;
		}

		/// <summary>
		/// Each block below runs only when its flag bit is set in flags, so callers can refresh
		/// just the affected group. Nothing is done at all when the chart reports no command
		/// collection to serialize.
		/// </summary>
		internal void UpdateCommandStates(RepaintFlags flags)
		{
			ICommandCollection commands;
			Gallery gallery;
			Command command = null;
			bool hasAxes;

			if (chart.ShouldSerializeCommands() == false)
				return;
			commands = chart.Commands;

			if ((((int)flags) & (int)RepaintFlags.RepaintCommandsState) != 0)
			{
				gallery = ambient.GlobalAttributes.gallery;
				// Galleries up to 20 come from a helper. Higher ones are looked up by ID, and a
				// result of -1 leaves command null, so no gallery command is checked.
				if ((int)gallery <= 20)
					command = CommandHelper.GetGalleryCommand(commands, gallery);
				else
				{
					int cmdIndex = commands.GetCommandIndexFromID((int)ambient.GlobalAttributes.gallery);
					if (cmdIndex != -1)
						command = commands.GetCommandFromIndex(cmdIndex);
				}
				if (command != null)
				{
					command.Checked = true;
				}

			}

			hasAxes = ((ambient.GlobalAttributes.typeProp & GalleryProp.Axis) != 0);

			if ((((int)flags) & (int)RepaintFlags.RepaintMRU) != 0)
			{
				bool bEnabled;
				command = commands.GetCommandFromIndex(25); // Font
				command.Enabled = chart.IsChangeAllowed(AllowChanges.Fonts);

				bEnabled = chart.IsChangeAllowed(AllowChanges.Clipboard);
				command = commands.GetCommandFromIndex(17);  // Copy
				command.Enabled = bEnabled;

				bEnabled = chart.IsChangeAllowed(AllowChanges.Print);

				command = commands.GetCommandFromIndex(2);  // Print commands
				command.Enabled = bEnabled;

				command = commands.GetCommandFromIndex(3);
				command.Enabled = bEnabled;

				command = commands.GetCommandFromIndex(104);
				command.Enabled = bEnabled;

				command = commands.GetCommandFromIndex(4);
				command.Enabled = bEnabled;

				// The index is the base of a group plus the current enum value. This checks only
				// the entry for the current setting. For example, a Stacked value of 1 checks
				// index 62.
				command = commands.GetCommandFromIndex(61 + (int)chart.AllSeries.Stacked);  // Stacked
				command.Checked = true;

				command = commands.GetCommandFromIndex(64 + (int)chart.AxesStyle);  // AxesStyle
				command.Checked = true;

				command = commands.GetCommandFromIndex(68 + (int)ambient.GlobalAttributes.fillMode);  // Fill mode
				command.Checked = true;

				command = commands.GetCommandFromIndex(77);  // Anti aliasing
				command.Checked = chart.Antialiasing;

				command = commands.GetCommandFromIndex(82);
				command.Enabled = hasAxes;

				command = commands.GetCommandFromIndex(95);
				command.Enabled = hasAxes;

				bool showPointLabels;

				command = commands.GetCommandFromIndex(26);  // Point labels
				showPointLabels = ambient.GlobalAttributes.pointLabels.visible;
				command.Checked = showPointLabels;

				IDockableBar bar;

				bar = chart.ShouldSerializeToolBar() ? chart.ToolBar : null;
				UpdateBarCommand(commands, bar, CommandId.ToolBar);

				bar = chart.ShouldSerializeMenuBar() ? chart.MenuBar : null;
				UpdateBarCommand(commands, bar, CommandId.MenuBar);

				bar = chart.ShouldSerializeDataGrid() ? chart.DataGrid : null;
				UpdateBarCommand(commands, bar, CommandId.DataGrid);

				bar = chart.ShouldSerializeLegendBox() ? chart.LegendBox : null;
				UpdateBarCommand(commands, bar, CommandId.LegendBox);

				command = commands.GetCommandFromIndex(76);  // Personalized options
				command.Enabled = chart.Personalize.CanRestore;

				command = commands.GetCommandFromIndex(75);
				command.Enabled = chart.Personalize.Enabled;

				command = commands.GetCommandFromIndex(74);
				command.Enabled = chart.Personalize.Enabled;

				command = commands.GetCommandFromIndex(10);  // Titles

				// Titles can be edited only when allowed, and only when there is no title yet or
				// the first title is not rich text.
				command.Enabled = chart.IsChangeAllowed(AllowChanges.Titles) && (chart.Titles.Count == 0 || !chart.Titles[0].RichText);

				command = commands.GetCommandFromIndex(97);
				((ICommand)command).State = CommandStates.Clear | CommandStates.Invalidate;
				command = commands.GetCommandFromIndex(98);
				((ICommand)command).State = CommandStates.Clear | CommandStates.Invalidate;

			}

			if ((((int)flags) & (int)RepaintFlags.RepaintDataMRU) != 0)
			{
				// Compact menu
				UpdateAxisCommands(commands, true);
				UpdateAxisCommands(commands, false);
				// Picks the first interval that is at least CompactedBy. A CompactedBy of 10 skips
				// 0, 1 and 7 and stops at 30 (i = 3), which checks index 122. A value above 365
				// matches nothing, so i stays 0 and index 119 is checked.
				if (chart.AxisX.LabelsFormat.IsDate)
				{
					double _dp = chart.Data.CompactedBy;
					int iCheckedState = 0;
					for (int i = 0; i < compactIntervals.Length; ++i)
					{
						if (compactIntervals[i] >= _dp)
						{
							iCheckedState = i;
							break;
						}
					}
					command = commands.GetCommandFromIndex(119 + iCheckedState);
					command.Checked = true;
				}
			}


			if ((((int)flags) & (int)RepaintFlags.RepaintWorld) != 0)
			{
				bool bView3D = chart.View3D.Enabled;
				command = commands.GetCommandFromIndex(5);
				command.Checked = bView3D;
				command.Enabled = ((ambient.GlobalAttributes.typeProp & GalleryProp.No3D) == 0) && chart.IsChangeAllowed(AllowChanges.View3D);

				// Rotation is enabled only when 3D is on, rotation is allowed, and the gallery
				// sets neither No3D nor No3DView.
				bool enabled = false;
				if (bView3D && chart.IsChangeAllowed(AllowChanges.Rotate))
					enabled = ((ambient.GlobalAttributes.typeProp & (GalleryProp.No3D | GalleryProp.No3DView)) != 0) ? false : true;

				command = commands.GetCommandFromIndex(81);
				command.Enabled = enabled;
				command.Checked = chart.View3D.Rotated;

				// Commands 80 and 79 also require the view to be rotated already.
				enabled &= chart.View3D.Rotated;
				command = commands.GetCommandFromIndex(80);
				command.Enabled = enabled;

				command = commands.GetCommandFromIndex(79);
				command.Enabled = enabled;

				command = commands.GetCommandFromIndex(7);  // Cluster
				command.Checked = chart.View3D.Cluster;
				// Cluster can only be toggled in 3D, and only when the gallery neither forces nor
				// forbids clustering.
				command.Enabled = bView3D && ((ambient.GlobalAttributes.typeProp & (GalleryProp.MustCluster | GalleryProp.NoCluster)) == 0);

			}
			// Zoom depends on both the axes (MRU) and the 3D view (world), so this block runs when
			// either bit is set. It stays disabled while the view is rotated.
			if ((((int)flags) & (int)(RepaintFlags.RepaintWorld | RepaintFlags.RepaintMRU)) != 0)
			{
				command = commands.GetCommandFromIndex(8);  // Zoom
				command.Enabled = (hasAxes || ((ambient.GlobalAttributes.typeProp & GalleryProp.ForcesZoom) != 0)) && ((chart.View3D.Rotated == false));
				command.Checked = chart.Zoom;
			}

		}

		/// <summary>
		/// Only combo box notifications are routed. IDs below 29440 go to the user command event
		/// and are always reported as handled. IDs from 29440 to 30207 go to the internal command
		/// event and stop only if a handler sets Handled. Higher IDs, and unhandled internal ones,
		/// apply personalization and then fall through to execution. The out value becomes the
		/// refresh flag in OnCommandEvent.
		/// </summary>
		internal bool RouteCommand(CommandsEventArgs cea, HitType hit, object uiObject, out bool cancel)
		{
			CommandUIEventArgs cuiea;

			if (cea.nNotify == CommandEventNotify.ComboBoxNotify)
			{
				cancel = true;
				// A pending user command leaves the chart highlighted, and any combo box
				// notification removes that highlight first.
				if (userCommandPending)
				{
					chart.UpdateHighlight(false);
					userCommandPending = false;
				}

				if (cea.nID <= 30207)
				{
					cuiea = new CommandUIEventArgs(cea.nID, cea.nID2, cea.uiObject);

					if (cea.nID < 29440)
					{
						chart.OnUserCommand(cuiea);
						return true;
					}
					chart.OnInternalCommand(cuiea);
					if (cuiea.Handled)
						return true;
				}
				// Reached for IDs above 30207 and for internal commands that no handler marked
				// Handled.
				chart.ApplyPersonalization();
				return false;
			}
			cancel = false;
			return false;
		}


		/// <summary>
		/// RouteCommand may consume the event and also sets refresh: true for combo box
		/// notifications and false otherwise. The command methods may then clear it, for example
		/// after a dialog or export. The chart is marked dirty only if refresh is still true at the
		/// end.
		/// </summary>
		internal void OnCommandEvent(object sender, CommandsEventArgs cea)
		{
			bool refresh;
			HitType hit;
			IUIObject uiObject = cea.uiObject;

			if (uiObject != null)
				hit = uiObject.HitType;
			else
				hit = HitType.Undefined;

			if (RouteCommand(cea, hit, uiObject, out refresh))
				return;

			// Commands with no UI object, or raised on the draw window itself, execute directly.
			// Any other object gets the event first.
			if ((uiObject == null) || ((object)uiObject == (object)chart.DrawWindow))
				ExecuteCommand(sender, cea, ref refresh);
			else
			{
				// Reset so that chart-level execution follows only if the object sets bContinue
				// again.
				cea.bContinue = false;
				uiObject.OnCommandEvent(sender, cea, ref refresh);
				if (cea.bContinue)
					ExecuteCommand(sender, cea, ref refresh);
			}

			if (refresh)
				chart.MarkDirty();
		}

		/// <summary>
		/// The cancel parameter is the refresh flag from OnCommandEvent. Toggle commands leave it
		/// untouched, so the chart redraws after them. Several group commands (Stacked, AxesStyle,
		/// FillMode, Line) carry the chosen member in nID2, which is cast to the enum or added to
		/// the base ID. Any ID not matched here goes to ExecutePredefinedCommand.
		/// </summary>
		internal void ExecuteCommand(object sender, CommandsEventArgs cea, ref bool cancel)
		{
			int angle;
			string[] palettes;
			CommandId cid;
			CommandId id = (CommandId)cea.nID;
			int idParm = cea.nID2;

			cid = id;
			switch (cid)
			{
				case CommandId.Show3D:
					chart.View3D.Enabled = !chart.View3D.Enabled;
					break;
				case CommandId.Cluster:
					chart.View3D.Cluster = !chart.View3D.Cluster;
					break;
				case CommandId.Zoom:
					chart.Zoom = !chart.Zoom;
					break;
				case CommandId.MenuBar:
					chart.MenuBar.Visible = !chart.MenuBar.Visible;
					break;
				case CommandId.ToolBar:
					chart.ToolBar.Visible = !chart.ToolBar.Visible;
					break;
				case CommandId.DataGrid:
					chart.DataGrid.Visible = !chart.DataGrid.Visible;
					break;
				case CommandId.LegendBox:
					chart.LegendBox.Visible = !chart.LegendBox.Visible;
					break;
				case CommandId.Gallery:
					if (cea.nNotify == CommandEventNotify.ComboBoxNotify)
						chart.ChangeGallery(-1, idParm);
					break;
				case CommandId.Line:
					chart.ChangeGallery(-1, (int)CommandId.Line + idParm);
					break;
				case CommandId.PaletteSelector:
					palettes = ((DravoTec.WinForms.Internal.IContainerX)chart).PaletteNames;
					// Serves three notifications. A selection sets the palette by index, combo
					// population reports the count as the width of cea.size, and a menu request
					// reports the count in nID2.
					switch (cea.nNotify)
					{
						case CommandEventNotify.ComboBoxNotify:
							chart.Palette = palettes[idParm];
							break;
						case CommandEventNotify.ComboBoxPopulate:
							cea.size = new System.Drawing.Size(palettes.Length, 1);
							break;
						case CommandEventNotify.MenuItemNeeded:
							cea.nID2 = palettes.Length;
							break;
					}
					break;
				case CommandId.Color:
					if (cea.nNotify == CommandEventNotify.ComboBoxNotify)
						chart.BackColor = ambient.GetPaletteColor(idParm);
					break;
				case CommandId.PointLabels:
					chart.AllSeries.PointLabels.Visible = (!chart.AllSeries.PointLabels.Visible);
					break;
				case CommandId.StackedNo:
					chart.AllSeries.Stacked = (Stacked)idParm;
					break;
				case CommandId.AxesNone:
					chart.AxesStyle = (AxesStyle)idParm;
					break;

				case CommandId.AxisGrid:
				case CommandId.AxisInterlaced:
				case CommandId.AxisVisible:
				case CommandId.AxisShowLabels:
				case CommandId.AxisVertical:
				case CommandId.Axis2Levels:
					((DravoTec.WinForms.Internal.IUIObject)chart.AxisY).OnCommandEvent(sender, cea, ref cancel);
					break;

				case CommandId.AxisXGrid:
				case CommandId.AxisXInterlaced:
				case CommandId.AxisXVisible:
				case CommandId.AxisXShowLabels:
				case CommandId.AxisXVertical:
				case CommandId.AxisX2Levels:
					// Maps the X-axis ID to the Y-axis ID at the same offset, so AxisXVisible
					// becomes AxisVisible, before passing it to AxisX. This overwrites cea.nID, so
					// the caller sees the mapped ID afterwards.
					cea.nID = (int)cid - (int)CommandId.AxisXGrid + (int)CommandId.AxisGrid;
					((DravoTec.WinForms.Internal.IUIObject)chart.AxisX).OnCommandEvent(sender, cea, ref cancel);
					break;

				case CommandId.FillModeSolid:
					chart.AllSeries.FillMode = (FillMode)idParm;
					break;
				case CommandId.Antialiasing:
					chart.Antialiasing = (chart.Antialiasing == false);
					break;
				case CommandId.LoadPersonalized:
					chart.Personalize.Load();
					break;
				case CommandId.SavePersonalized:
					chart.Personalize.Save();
					cancel = false;
					break;
				case CommandId.RestoreDefaults:
					chart.Personalize.RestoreDefault();
					break;
				case CommandId.View3D:
					chart.View3D.Rotated = chart.View3D.Rotated == false;
					break;
				case CommandId.RotateX:
					angle = chart.View3D.AngleX;
					// Shift steps the angle down by 15 and otherwise up by 15. Values of 90 and
					// 270 jump across the gap: without Shift, 90 goes to 270, and with Shift, 270
					// goes to 90. Starting from 75 without Shift gives 90, then 270, then 285.
					if (ShiftPressed)
					{
						if (angle == 270)
							angle = 90;
						else
							angle = angle - 15;
					}
					else
					{
						if (angle == 90)
							angle = 270;
						else
							angle = angle + 15;
					}
					chart.View3D.AngleX = angle;
					break;
				case CommandId.RotateY:
					angle = chart.View3D.AngleY;
					if (ShiftPressed)
						angle = angle - 15;
					else
						angle = angle + 15;
					chart.View3D.AngleY = angle;
					break;
				case CommandId.CompactNone:
					// Zero undoes compaction. Any other value indexes compactIntervals, so an
					// idParm of 2 compacts by 7. This matches the 119 + i numbering that
					// UpdateCommandStates checks.
					if (idParm == 0)
						chart.Data.UndoCompact();
					else
						chart.Data.Compact(compactIntervals[idParm]);
					break;
				case CommandId.Zoom100:
					chart.Zoom = false;
					break;
				case CommandId.Zoom150:
					chart.ZoomToPercentage(150);
					break;
				case CommandId.Zoom200:
					chart.ZoomToPercentage(200);
					break;
				case CommandId.Zoom400:
					chart.ZoomToPercentage(400);
					break;
				default:
					ExecutePredefinedCommand(cea, ref cancel);
					break;
			}
		}

		/// <summary>
		/// Only the palette selector gets a fixed 90 by 20 size. Every other command keeps the size
		/// the collection supplied.
		/// </summary>
		internal void OnMeasureItem(object sender, MeasureItemCmdEventArgs e)
		{
			CommandId id = (CommandId)e.Index;
			switch (id)
			{
				case CommandId.PaletteSelector:
					e.ItemWidth = 90;
					e.ItemHeight = 20;
					return;
			}
		}

		void AttachDrawItem(ICommandCollection commands)
		{
			commands.DrawItem += new DrawItemCmdEventHandler(this.OnDrawItem);
		}
		/// <summary>
		/// Reads the modifier keys at the moment of the call, so it reflects whether Shift is held
		/// when the rotate command runs.
		/// </summary>
		private bool ShiftPressed
		{
			get
			{
				return (System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Shift) != 0;
			}
		}

		/// <summary>
		/// Setting cancel to false stops the later MarkDirty for commands that only open dialogs,
		/// print or export. Import leaves the flag as it was, so the chart redraws after new data
		/// is loaded. Security and invalid-printer exceptions are caught here and shown as
		/// messages.
		/// </summary>
		private void ExecutePredefinedCommand(CommandsEventArgs cea, ref bool cancel)
		{
			CommandId id;

			id = (CommandId)cea.nID;
			switch (id)
			{
				case CommandId.PageSetup:
					try
					{
						chart.Printer.PageSetup();
					}
					catch (System.Drawing.Printing.InvalidPrinterException ipe)
					{
						chart.ShowErrorMessage(ipe.Message, null);
					}
					return;
				case CommandId.ExportBitmap:
					cancel = false;
					try
					{
						chart.Export(FileFormat.Bitmap);
					}
					catch (System.Security.SecurityException se)
					{
						ShowPermissionError(se);
					}
					return;
				case CommandId.ExportData:
					cancel = false;
					try
					{
						chart.Export(FileFormat.Text);
					}
					catch (System.Security.SecurityException se)
					{
						ShowPermissionError(se);
					}
					return;
				case CommandId.ExportMetafile:
					cancel = false;
					try
					{
						chart.Export(FileFormat.Metafile);
					}
					catch (System.Security.SecurityException)
					{
						// If metafile export throws a security exception, a bitmap export is tried
						// next. Only a failure of that second attempt shows the permission
						// message.
						try
						{
							chart.Export(FileFormat.Bitmap);
						}
						catch (System.Security.SecurityException se)
						{
							ShowPermissionError(se);
						}
					}
					return;
				case CommandId.ExportFile:
					cancel = false;
					ExportData();
					return;
				case CommandId.FirstPredefined:
					ImportData();
					return;
				case CommandId.PrintDialog:
					cancel = false;
					try
					{
						chart.Printer.PrintDialog();
					}
					catch (System.Security.SecurityException se)
					{
						ShowPermissionError(se);
					}
					return;
				case CommandId.Print:
					cancel = false;
					try
					{
						chart.Printer.Print();
					}
					catch (System.Security.SecurityException se)
					{
						ShowPermissionError(se);
					}
					catch (System.Drawing.Printing.InvalidPrinterException ipe)
					{
						chart.ShowErrorMessage(ipe.Message, null);
					}
					return;
				case CommandId.Font:
					chart.Font = DrawingHelpers.ShowFontDialog(chart.Font, ref cancel);
					return;
				case CommandId.PrintPreview:
					cancel = false;
					try
					{
						chart.Printer.PrintPreview();
					}
					catch (System.Drawing.Printing.InvalidPrinterException ipe)
					{
						chart.ShowErrorMessage(ipe.Message, null);
					}
					return;
				case CommandId.Rotate:
				case CommandId.Options:
					cancel = false;
					((DravoTec.WinForms.Internal.IAmbient)chart).ShowPropertiesDialog(null, 0);
					return;
				case CommandId.AxesOptionsDialog:
					// The redraw is kept only when the dialog returns true.
					if (!((DravoTec.WinForms.Internal.IAmbient)chart).ShowPropertiesDialog(null, 2))
						cancel = false;
					return;
				case CommandId.EditTitle:
					cancel = false;
					// Creates a title when none exists, so there is always a first title to begin
					// editing.
					if (chart.Titles.Count == 0)
					{
						chart.Titles.Add(new TitleDockable());
					}
					chart.Titles[0].BeginEdit();
					break;
			}
		}

		internal void ShowPermissionError(Exception e)
		{
			// Shows a fixed string from the string table, whatever exception was passed in.
			chart.ShowErrorMessage(ambient.GetStringFromTable("NoPermission"), null);
		}

		/// <summary>
		/// Color-type commands and the palette selector are owner-drawn here. Other IDs are
		/// ignored.
		/// </summary>
		internal void OnDrawItem(object sender, DrawItemCmdEventArgs e)
		{
			CommandId id = (CommandId)e.Index;
			switch (id)
			{
				case CommandId.Color:
				case CommandId.TextColor:
				case CommandId.ColorCombo:
					DrawColorItem(e, id);
					return;
				case CommandId.PaletteSelector:
					DrawPaletteItem(e, id);
					return;
				case CommandId.ColorSelector:
					DrawColorItem(e, id);
					return;
			}
			return;
		}

		internal void DrawColorItem(DrawItemCmdEventArgs e, CommandId id)
		{
			Rectangle rc;
			int colIndex;
			IAmbient am;
			Color col;
			Pen pen;
			Brush b;
			bool disabled;
			rc = e.Bounds;
			colIndex = e.SubIndex;
			am = ambient;
			// A negative SubIndex falls back to palette entry 0.
			col = am.GetPaletteColor((colIndex < 0) ? 0 : colIndex);
			IUIObject panel = chart.DrawWindow.ResolveActiveObject();
			// Every ID except ColorCombo draws a square swatch whose width equals the item height.
			// The inflate then leaves a 3-pixel margin on each side.
			if (id != CommandId.ColorCombo)
				rc.Width = rc.Height;
			rc.Inflate(-3, -3);
			disabled = (e.State & DrawItemCmdState.Disabled) != 0;
			if (disabled)
				col = Color.Transparent;
			else if ((e.State & DrawItemCmdState.ComboBoxEdit) != 0)
			{
				switch (id)
				{
					case CommandId.Color:
						col = (Color)panel.GetValue(UIValue.NETControlBack);
						break;
					case CommandId.TextColor:
						// get color from control
						col = (Color)panel.GetValue(UIValue.NETControlFore);
						break;
					default:
						if (colIndex < 0)
							col = Color.FromArgb(e.Param);
						break;
				}
			}
			// The disabled pen comes from SystemPens and is not owned here, so only the pen
			// created in this method is disposed.
			pen = disabled ? SystemPens.ControlDark : new Pen(SystemColors.InactiveBorder);
			b = new SolidBrush(col);
			e.Graphics.FillRectangle(b, rc);
			e.Graphics.DrawRectangle(pen, rc);

			if (!disabled)
			{
				pen.Dispose();
			}
			b.Dispose();
		}

		internal void DrawPaletteItem(DrawItemCmdEventArgs e, CommandId id)
		{
			// The edit portion of the palette combo is left undrawn. Each list entry draws the
			// palette name at its SubIndex.
			if ((e.State & DrawItemCmdState.ComboBoxEdit) != 0)
				return;
			DrawingHelpers.DrawLegendItem(e.Graphics, e.Bounds, ((DravoTec.WinForms.Internal.IContainerX)chart).PaletteNames[e.SubIndex], (e.State & DrawItemCmdState.Selected) != 0);
		}


		internal void ImportData()
		{
			// FilterIndex is 1-based, so the second filter entry maps to formats[1], which is
			// Text. The entries in the ImportFilter string must stay in the same order as this
			// array.
			FileFormat[] formats = new FileFormat[]{
														FileFormat.Native, FileFormat.Text, FileFormat.Xml,
													};
			Stream store;

			OpenFileDialog saveFile = new OpenFileDialog();

			saveFile.Filter = ambient.GetStringFromTable("ImportFilter");

			if (saveFile.ShowDialog() == DialogResult.OK)
			{
				store = saveFile.OpenFile();
				// Any read failure is shown with its message, and the stream is closed in either
				// case.
				try
				{
					chart.Import(formats[saveFile.FilterIndex - 1], store);
				}
				catch (System.Exception e)
				{
					chart.ShowErrorMessage(ambient.GetStringFromTable("ErrRead"), e.Message);
				}
				finally
				{
					store.Close();
				}
			}
		}

		internal void ExportData()
		{
			// The order must match the entries of the ExportFilter string. For example, a
			// FilterIndex of 4 exports a Bitmap.
			FileFormat[] formats = new FileFormat[]{
													   FileFormat.Native, FileFormat.Text, FileFormat.Xml, FileFormat.Bitmap, FileFormat.Metafile,
													   };
			Stream store;
			SaveFileDialog saveFile = new SaveFileDialog();

			saveFile.Filter = ambient.GetStringFromTable("ExportFilter");

			if (saveFile.ShowDialog() == DialogResult.OK)
			{
				store = saveFile.OpenFile();
				try
				{
					chart.Export(formats[saveFile.FilterIndex - 1], store);
				}
				catch (System.Exception e)
				{
					chart.ShowErrorMessage(ambient.GetStringFromTable("ErrWrite"), e.Message);
				}
				finally
				{
					store.Close();
				}
			}
		}
	}

}
