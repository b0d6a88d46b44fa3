using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.Logging;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command that sets (or, with Border.None, clears) the borders of a rectangular
	/// selection of table or matrix cells. Each side of each selected cell is an outer side of the
	/// selection (Top, Bottom, Left, Right) or an inner one (InsideHorizontal, InsideVertical); the
	/// sides that the requested Border names get the style, colour and width. Merged (dummy) cells
	/// are skipped. The changes run as one composite of the per-style border commands.
	/// </summary>
	public class BorderAddRemoveCommand : IUndoableCommand
	{
		private static ILogger LOGGER = SDK.GetLogger(typeof(BorderAddRemoveCommand));

		private readonly UIStyledCells _Cells;
		private readonly Border _Border;
		private readonly BorderType _BorderType;
		private readonly string _BorderColor;
		private readonly string _BorderWidth;
		private CompositeCommand _Changes;

		public BorderAddRemoveCommand(UIStyledCells cells, Border border, BorderType borderType, string borderColor, string borderWidth)
		{
			_Cells = cells;
			_Border = border;
			_BorderType = borderType;
			_BorderColor = borderColor;
			_BorderWidth = borderWidth;
		}

		public bool Execute()
		{
			// Each per-side command reads the values to restore when it is made, and several of
			// them may change the same cell, so on the first run each one is made and run in turn;
			// a redo runs the same commands again in the same order.
			bool changed = _Changes == null ? CreateAndRunChanges() : _Changes.Execute();
			if (LOGGER.IsInfoEnabled)
			{
				LOGGER.Info("On Execute: border " + _Border + " set to " + _BorderType + " on the selected cells");
			}
			return changed;
		}

		public bool Unexecute()
		{
			return _Changes != null && _Changes.Unexecute();
		}

		private bool CreateAndRunChanges()
		{
			CompositeCommand changes = _Changes = new CompositeCommand();
			StyledCell[][] rows = _Cells.SelectedStyledCells;
			if (rows == null)
			{
				return false;
			}
			for (int i = 0; i < rows.Length; i++)
			{
				if (rows[i] == null)
					continue;
				for (int j = 0; j < rows[i].Length; j++)
				{
					StyledCell cell = rows[i][j];
					if (cell == null || cell.IsDummyCell || cell.RDLOneItemContainer == null || cell.RDLOneItemContainer.ReportItem == null)
						continue;
					Style style = cell.RDLOneItemContainer.ReportItem.Style;
					if (_Border == Border.None)
					{
						AddSide(changes, style, Border.None);
						continue;
					}
					AddSideIfRequested(changes, style, Border.Top, i == 0 ? Border.Top : Border.InsideHorizontal);
					AddSideIfRequested(changes, style, Border.Bottom, i == rows.Length - 1 ? Border.Bottom : Border.InsideHorizontal);
					AddSideIfRequested(changes, style, Border.Left, j == 0 ? Border.Left : Border.InsideVertical);
					AddSideIfRequested(changes, style, Border.Right, j == rows[i].Length - 1 ? Border.Right : Border.InsideVertical);
				}
			}
			return changes.Count > 0;
		}

		private void AddSideIfRequested(CompositeCommand changes, Style style, Border side, Border sideInSelection)
		{
			if ((_Border & sideInSelection) == sideInSelection)
			{
				AddSide(changes, style, side);
			}
		}

		private void AddSide(CompositeCommand changes, Style style, Border side)
		{
			Run(changes, new BorderStyleChangeCommand(style, side, _BorderType));
			if (_Border != Border.None && !string.IsNullOrEmpty(_BorderColor))
			{
				Run(changes, new BorderColorChangeCommand(style, side, _BorderColor));
			}
			if (_Border != Border.None && !string.IsNullOrEmpty(_BorderWidth))
			{
				Run(changes, new BorderWidthChangeCommand(style, side, _BorderWidth));
			}
		}

		/// <summary>
		/// Runs one per-side command; only a command that changed something is kept for undo.
		/// </summary>
		private static void Run(CompositeCommand changes, IUndoableCommand command)
		{
			if (command.Execute())
			{
				changes.Add(command);
			}
		}
	}
}
