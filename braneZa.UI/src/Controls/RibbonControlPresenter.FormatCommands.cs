/*
 * Turns ribbon formatting actions into undoable edits on whatever the report designer has
 * selected. Most handlers first update the ribbon's own checked or value state. They then pick a
 * target in a fixed order: the selected container (grid, table or matrix), then the selected item,
 * with chart controls usually handled through their style object. They build a command, from
 * UICommandFactory or directly, and pass it to GetCommandManager().DoCommand. Because commands
 * read values such as TextFormat or WrapTextChecked back from _ribbonControl, the ribbon must be
 * updated before the command is built. A few helpers only adjust ribbon state, and the decimal
 * helpers rewrite numeric format strings.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Controls.Primitives;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;
using TorriRa.Sdk;
using TorriRa.Sdk.Commands;
using static TorriRa.Sdk.Constants;
using TorriRa.UI.ReportCommands;
using TorriRa.UI.ReportControls;
using TorriRa.UI.ReportControls.Primatives;

namespace TorriRa.UI.Controls
{
	public partial class RibbonControlPresenter : ICommandPerformer
	{
		#region Methods

		/// <summary>
		/// Flips ItalicChecked and derives the new style from the flipped value: an unchecked
		/// button becomes checked and yields Italic, a checked one yields Normal. With neither a
		/// container nor an item selected, only the ribbon toggles and no command runs.
		/// </summary>
		public void TextItalicChange()
		{
			BusinessLayer.Report.FontStyle newFontStyle =
				BusinessLayer.Report.FontStyle.Normal;

			_ribbonControl.ItalicChecked =
				!_ribbonControl.ItalicChecked;

			if (_ribbonControl.ItalicChecked)
			{
				newFontStyle = BusinessLayer.Report.FontStyle.Italic;
			}

			BusinessLayer.IUndoableCommand command = null;

			if (_selectedItemContainer != null)
			{
				command = UICommandFactory.Instance.
					CreateFontStyleChangeCommand(_selectedItemContainer,
					newFontStyle);
			}
			else
				if (_selectedItem != null)
				{
					// Chart controls receive the change on _selectedItemStyle instead of on the
					// control itself; every other item is passed directly to the factory.
					if (_selectedItem is ChartControl)
					{
						command = UICommandFactory.Instance.
							CreateFontStyleChangeCommand(
							_selectedItemStyle,
							newFontStyle);
					}
					else
					{
						command = UICommandFactory.Instance.
							CreateFontStyleChangeCommand(_selectedItem,
							newFontStyle);
					}
				}

			if (command != null)
			{
				GetCommandManager().DoCommand(command);
			}
		}

		/// <summary>
		/// Clicking a decoration that the ribbon already shows as checked means turning it off.
		/// Underline with UnderlineChecked true becomes None, while Overline with only underline
		/// checked stays Overline. Only one decoration value is passed on, so the new one replaces
		/// the old.
		/// </summary>
		public void TextDecorationChange(BusinessLayer.Report.TextDecoration format)
		{
			// && binds tighter than ||, so each format test is paired with its own checked flag.
			if (format == BusinessLayer.Report.TextDecoration.Underline &&
				_ribbonControl.UnderlineChecked ||
				format == BusinessLayer.Report.TextDecoration.Overline &&
				_ribbonControl.OverlineChecked ||
				format == BusinessLayer.Report.TextDecoration.LineThrough &&
				_ribbonControl.StrikethroughChecked)
			{
				format = BusinessLayer.Report.TextDecoration.None;
			}

			// The ribbon is updated before the command is built, so the buttons already reflect
			// the value being applied.
			SetTextDecoration(format);

			BusinessLayer.IUndoableCommand command = null;

			if (_selectedItemContainer != null)
			{
				command = UICommandFactory.Instance.
					CreateTextDecorationChangeCommand(_selectedItemContainer,
					format);
			}
			else
				if (_selectedItem != null)
				{
					if (_selectedItem is ChartControl)
					{
						command = UICommandFactory.Instance.
							CreateTextDecorationChangeCommand(
							_selectedItemStyle,
							format);
					}
					else
					{
						command = UICommandFactory.Instance.
							CreateTextDecorationChangeCommand(_selectedItem,
							format);
					}
				}

			if (command != null)
			{
				GetCommandManager().DoCommand(command);
			}
		}

		/// <summary>
		/// Resets bold, italic and decoration in one composite command. A selected container with a
		/// style takes the grid path, which visits each selected cell. Otherwise a selected item
		/// style gets a single-style reset. With neither, nothing happens.
		/// </summary>
		public void TextDecorationClear()
		{
			if (_selectedItemContainerStyle != null && _selectedItemContainer != null)
			{
				GridControl gridControl = _selectedItemContainer as GridControl;

				// when selecting grid the reporitem style is not changed.
				// we will need to go through each underline reporitem style and clear it.
				CompositeCommand compositeCommand = new CompositeCommand();

				// clear ribbon control
				_ribbonControl.BoldChecked = false;
				// The ribbon is cleared up front for the grid path, regardless of which commands
				// end up in the composite.
				_ribbonControl.ItalicChecked = false;
				SetTextDecoration(BusinessLayer.Report.TextDecoration.None);

				// Only IHasStyle cells contribute. Each property gets a command only when it is
				// not already at its default, so the composite can end up empty.
				foreach (DependencyObject item in gridControl.SelectedItems)
				{
					if (item is IHasStyle)
					{
						RDL.Style rdlStyle = ((IHasStyle)item).RdlStyle;

						// A cell is skipped entirely unless all three of weight, style and
						// decoration are enabled on its style.
						if (rdlStyle.FontWeightEnabled &&
							rdlStyle.FontStyleEnabled &&
							rdlStyle.TextDecorationEnabled)
						{
							if (rdlStyle.FontWeight.Value !=
								BusinessLayer.Report.FontWeight.Normal)
							{
								FontWeightChangeCommand fwCmd = new FontWeightChangeCommand(rdlStyle);
								fwCmd.NewFontWeight = BusinessLayer.Report.FontWeight.Normal;
								compositeCommand.Add(fwCmd);
							}

							if (rdlStyle.FontStyle.Value !=
								BusinessLayer.Report.FontStyle.Normal)
							{
								FontStyleChangeCommand fsCmd = new FontStyleChangeCommand(rdlStyle);
								fsCmd.NewFontStyle = BusinessLayer.Report.FontStyle.Normal;
								compositeCommand.Add(fsCmd);
							}

							if (rdlStyle.TextDecoration.Value !=
								BusinessLayer.Report.TextDecoration.None)
							{
								TextDecorationChangeCommand tdCmd = new TextDecorationChangeCommand(rdlStyle);
								tdCmd.NewTextDecoration = BusinessLayer.Report.TextDecoration.None;
								compositeCommand.Add(tdCmd);
							}
						}
					}
				}

				// All per-cell resets go to DoCommand in a single call as one CompositeCommand.
				GetCommandManager().DoCommand(compositeCommand);
			}
			else
				if (_selectedItemStyle != null)
				{
					// On the single-style path, bold and italic are reset only when the ribbon
					// shows them checked, so the ribbon is the source of truth. The decoration is
					// reset to None every time.
					CompositeCommand compositeCommand = new CompositeCommand();

					if (_ribbonControl.BoldChecked)
					{
						_ribbonControl.BoldChecked = false;

						FontWeightChangeCommand fwCmd = new FontWeightChangeCommand(_selectedItemStyle);
						fwCmd.NewFontWeight = BusinessLayer.Report.FontWeight.Normal;
						compositeCommand.Add(fwCmd);
					}

					if (_ribbonControl.ItalicChecked)
					{
						_ribbonControl.ItalicChecked = false;

						FontStyleChangeCommand fsCmd = new FontStyleChangeCommand(_selectedItemStyle);
						fsCmd.NewFontStyle = BusinessLayer.Report.FontStyle.Normal;
						compositeCommand.Add(fsCmd);
					}

					SetTextDecoration(BusinessLayer.Report.TextDecoration.None);

					TextDecorationChangeCommand tdCmd = new TextDecorationChangeCommand(_selectedItemStyle);
					tdCmd.NewTextDecoration = BusinessLayer.Report.TextDecoration.None;
					compositeCommand.Add(tdCmd);

					GetCommandManager().DoCommand(compositeCommand);
				}
		}

		/// <summary>
		/// Containers are tested first. Only a lone chart selection converts the text alignment to
		/// a title position and changes the chart's title alignment instead of text alignment.
		/// </summary>
		public void HorizontalAlignment(BusinessLayer.Report.TextAlign alignment)
		{
			SetTextAlignment(alignment);

			BusinessLayer.IUndoableCommand command = null;

			if (_selectedItemContainer != null)
			{
				command = UICommandFactory.Instance.
					CreateTextHorizontalAlignmentChangeCommand(_selectedItemContainer,
					alignment);
			}
			else if (_selectedItem is ChartControl)
				{
					command = UICommandFactory.Instance.
						CreateChartTitleAlignmentChangeCommand(_selectedItem as ChartControl,
							CommonTools.ConvertRdlTextAlignToTitlePosition(alignment));
				}
			else
					if (_selectedItem != null)
					{
						command = UICommandFactory.Instance.
							CreateTextHorizontalAlignmentChangeCommand(_selectedItem,
							alignment);
					}

			if (command != null)
			{
				GetCommandManager().DoCommand(command);
			}
		}

		/// <summary>
		/// Flips the shrink button and passes the new value to the CanShrink command. There is no
		/// chart special case here.
		/// </summary>
		public void ShrinkToFitChange()
		{
			_ribbonControl.ShrinkToTextChecked =
				!_ribbonControl.ShrinkToTextChecked;

			BusinessLayer.IUndoableCommand command = null;

			if (_selectedItemContainer != null)
			{
				command = UICommandFactory.Instance.
					CreateTextBoxCanShrinkChangeCommand(_selectedItemContainer,
					_ribbonControl.ShrinkToTextChecked);
			}
			else
				if (_selectedItem != null)
				{
					command = UICommandFactory.Instance.
						CreateTextBoxCanShrinkChangeCommand(_selectedItem,
						_ribbonControl.ShrinkToTextChecked);
				}

			if (command != null)
			{
				GetCommandManager().DoCommand(command);
			}
		}

		/// <summary>
		/// Routes like the other text commands, but with no chart branch, so a chart gets the
		/// generic item command.
		/// </summary>
		public void VerticalAlignment(BusinessLayer.Report.VerticalAlign alignment)
		{
			SetVerticalAlignment(alignment);

			BusinessLayer.IUndoableCommand command = null;

			if (_selectedItemContainer != null)
			{
				command = UICommandFactory.Instance.
					CreateTextVerticalAlignmentChangeCommand(_selectedItemContainer,
					alignment);
			}
			else
				if (_selectedItem != null)
				{
					command = UICommandFactory.Instance.
						CreateTextVerticalAlignmentChangeCommand(_selectedItem,
						alignment);
				}

			if (command != null)
			{
				GetCommandManager().DoCommand(command);
			}
		}

		/// <summary>
		/// Wrap text is stored as the text box CanGrow flag. The flipped ribbon value is what gets
		/// applied.
		/// </summary>
		public void WrapTextChange()
		{
			_ribbonControl.WrapTextChecked =
				!_ribbonControl.WrapTextChecked;

			BusinessLayer.IUndoableCommand command = null;

			if (_selectedItemContainer != null)
			{
				command = UICommandFactory.Instance.
					CreateTextBoxCanGrowChangeCommand(_selectedItemContainer,
					_ribbonControl.WrapTextChecked);
			}
			else
				if (_selectedItem != null)
				{
					command = UICommandFactory.Instance.
						CreateTextBoxCanGrowChangeCommand(_selectedItem,
						_ribbonControl.WrapTextChecked);
				}

			if (command != null)
			{
				GetCommandManager().DoCommand(command);
			}
		}

		/// <summary>
		/// Updates the ribbon direction first, then applies the same value to the container or the
		/// item.
		/// </summary>
		public void WriteDrirection(BusinessLayer.Report.Direction direction)
		{
			SetTextDirection(direction);

			BusinessLayer.IUndoableCommand command = null;

			if (_selectedItemContainer != null)
			{
				command = UICommandFactory.Instance.
					CreateTextDirectionChangeCommand(_selectedItemContainer,
					direction);
			}
			else
				if (_selectedItem != null)
				{
					command = UICommandFactory.Instance.
						CreateTextDirectionChangeCommand(_selectedItem,
						direction);
				}

			if (command != null)
			{
				GetCommandManager().DoCommand(command);
			}
		}

		/// <summary>
		/// Same flow as the direction handler, using the writing mode value.
		/// </summary>
		public void WriteMode(BusinessLayer.Report.WritingMode mode)
		{
			SetWritingMode(mode);

			BusinessLayer.IUndoableCommand command = null;

			if (_selectedItemContainer != null)
			{
				command = UICommandFactory.Instance.
					CreateTextWritingModeChangeCommand(_selectedItemContainer,
					mode);
			}
			else
				if (_selectedItem != null)
				{
					command = UICommandFactory.Instance.
						CreateTextWritingModeChangeCommand(_selectedItem,
						mode);
				}

			if (command != null)
			{
				GetCommandManager().DoCommand(command);
			}
		}

		/// <summary>
		/// Applies whatever string is currently in _ribbonControl.TextFormat, so callers set that
		/// property before calling. Focus goes back to the document control whether or not a
		/// command ran.
		/// </summary>
		public void TextboxFormatChange()
		{
			BusinessLayer.IUndoableCommand command = null;

			if (_selectedItemContainer != null)
			{
				command = UICommandFactory.Instance.
					CreateTextboxFormatChangeCommand(_selectedItemContainer,
						_ribbonControl.TextFormat);
			}
			else
				if (_selectedItem != null)
				{
					command = UICommandFactory.Instance.
						CreateTextboxFormatChangeCommand(_selectedItem,
							_ribbonControl.TextFormat);
				}

			if (command != null)
			{
				GetCommandManager().DoCommand(command);
			}
			_engine.DocumentControlPresenter.Focus();
		}

		/// <summary>
		/// Each preset helper writes the preset's format string into the ribbon and then reuses
		/// TextboxFormatChange to apply it.
		/// </summary>
		private void TextboxFormatCurrency()
		{
			_ribbonControl.TextFormat = FormatUtils.ConvertFormatTypeToFormat(FormatUtils.FormatType.Currency);
			TextboxFormatChange();
		}

		private void TextboxFormatPercent()
		{
			_ribbonControl.TextFormat = FormatUtils.ConvertFormatTypeToFormat(FormatUtils.FormatType.Percentage);
			TextboxFormatChange();
		}

		private void TextboxFormatNumber()
		{
			_ribbonControl.TextFormat = FormatUtils.ConvertFormatTypeToFormat(FormatUtils.FormatType.Number);
			TextboxFormatChange();
		}

		/// <summary>
		/// Opens the expression editor seeded with the current format's source and the report's
		/// expression list. Only a true dialog result applies the edited expression. Does nothing
		/// when no item style is selected.
		/// </summary>
		private void TextboxFormatExpression(ReportItemTypeEventArgs e)
		{
			IRdlReportItemControl rdlReportItem = _selectedItem as IRdlReportItemControl;

			if (_selectedItemStyle != null)
			{
				ExpressionEditorControl exprDlg =
					new ExpressionEditorControl(_selectedItemStyle.Format.Source,
						_engine.DocumentControlPresenter.ReportControl.ExpressionList,
						_selectedItemStyle.Format);
				_engine.AssociateDialogToParentWindow(exprDlg);
				bool? res = exprDlg.ShowDialog();
				if (res.HasValue && res.Value)
				{
					_ribbonControl.TextFormat = exprDlg.ExpressionString;
					TextboxFormatChange();
				}
				else
				{
					// On cancel the property is assigned its own current value, which runs its
					// setter again without changing the format.
					_ribbonControl.TextFormat = _ribbonControl.TextFormat;
				}
			}
		}

		/// <summary>
		/// Adds or removes one decimal place for currency, number and percentage formats. Any other
		/// format is replaced with the Number preset. The command runs only when the resulting
		/// string differs from oldFormat, so a change that leaves the format as it was creates no
		/// undo step.
		/// </summary>
		private void TextboxFormatChangeDecimal(bool increase)
		{
			string oldFormat = _ribbonControl.TextFormat;
			string format = _ribbonControl.TextFormat;
			// Get currency format type
			FormatUtils.FormatType currencyFormatType = FormatUtils.ConvertFormatToFormatType(format);
			if (currencyFormatType == FormatUtils.FormatType.Currency ||
				currencyFormatType == FormatUtils.FormatType.Number ||
				currencyFormatType == FormatUtils.FormatType.Percentage)
			{
				// Covert currency format to C#  numeric format
				format = FormatUtils.ConvertFormatToCustomFormatString(format);
				// Remove Currency sign and Percent sign
				format = format.Replace("%", " ");
				// The symbols become spaces and are trimmed so the split sees only the numeric
				// pattern. They are added back afterwards as a "$ " prefix or a " %" suffix.
				format = format.Replace("$", " ");
				format = format.Trim();
				if (increase)
				{
					format = TextboxFormatIncreaseDecimal(format);
				}
				else
				{
					format = TextboxFormatDecreaseDecimal(format);
				}
				// Example: if the bare pattern ends as "#,##0.00", Currency produces "$ #,##0.00",
				// Percentage produces "#,##0.00 %", and Number keeps it as is.
				if (currencyFormatType == FormatUtils.FormatType.Currency)
				{
					_ribbonControl.TextFormat = "$ " + format;
					if (!oldFormat.Equals(_ribbonControl.TextFormat))
					{
						TextboxFormatChange();
					}
				}
				else
					if (currencyFormatType == FormatUtils.FormatType.Percentage)
					{
						_ribbonControl.TextFormat = format + " %";
						if (!oldFormat.Equals(_ribbonControl.TextFormat))
						{
							TextboxFormatChange();
						}
					}
					else
					{
						_ribbonControl.TextFormat = format;
						if (!oldFormat.Equals(_ribbonControl.TextFormat))
						{
							TextboxFormatChange();
						}
					}
			}
			else
			{
				_ribbonControl.TextFormat = FormatUtils.ConvertFormatTypeToFormat(FormatUtils.FormatType.Number);
				if (!oldFormat.Equals(_ribbonControl.TextFormat))
				{
					TextboxFormatChange();
				}
			}
		}

		/// <summary>
		/// Appends one "0" to the decimal part, as split by FormatUtils.splitNumeric. An
		/// integer-only "0" becomes "0.0", and "0" with decimals "00" becomes "0.000". Past 20
		/// decimal characters the input is returned unchanged, so the caller sees no difference and
		/// runs no command.
		/// </summary>
		private string TextboxFormatIncreaseDecimal(string format)
		{
			string int_format = string.Empty, dec_format = string.Empty;

			FormatUtils.splitNumeric(format, ref int_format, ref dec_format);
			if (dec_format.Length == 0)
			{
				return int_format + ".0";
			}
			else
				if (dec_format.Length <= 20)
				{
					return int_format + "." + dec_format + "0";
				}

			return format;
		}

		/// <summary>
		/// Drops one character from the front of the decimal part. When none remain, the point is
		/// dropped too: "0" with decimals "0" returns "0", and "0" with decimals "00" returns
		/// "0.0".
		/// </summary>
		private string TextboxFormatDecreaseDecimal(string format)
		{
			string int_format = string.Empty, dec_format = string.Empty;


			FormatUtils.splitNumeric(format, ref int_format, ref dec_format);
			if (dec_format.Length == 0)
			{
				return int_format;
			}
			dec_format = dec_format.Substring(1);
			if (dec_format.Length == 0)
			{
				return int_format;
			}
			return int_format + "." + dec_format;
		}

		/// <summary>
		/// Applies only to _selectedItemStyle. There is no container path, and nothing happens
		/// without a style or a command manager.
		/// </summary>
		public void BorderStyle(BusinessLayer.Report.BorderType type)
		{
			RDL.Style rdlStyle = _selectedItemStyle;
			if (rdlStyle != null)
			{
				ICommandManager manager = GetCommandManager();
				if (manager != null)
				{
					BorderStyleChangeCommand command =
						new BorderStyleChangeCommand(rdlStyle, type);
					manager.DoCommand(command);
				}
			}
		}

		public void BorderWidth(double width)
		{
			RDL.Style rdlStyle = _selectedItemStyle;
			if (rdlStyle != null)
			{
				// Widths are stored as point strings; e.g. 1.5 becomes "1.5pt". ToString uses the
				// invariant culture, so the decimal separator is always a point.
				string newWidth = width.ToString(CultureInfo.InvariantCulture) + "pt";

				ICommandManager manager = GetCommandManager();
				if (manager != null)
				{
					// The factory may return null, so the result is checked before it is executed.
					IUndoableCommand cmd = BorderChangeWithVisibleBorderStyleCommand.
						CreateBorderWidthChangeWithVisibleBorderStyleCommand(
							rdlStyle, newWidth);
					if (cmd != null)
					{
						manager.DoCommand(cmd);
					}
				}
			}
		}

		/// <summary>
		/// Uses the same target precedence as the font handlers. Charts change their style's
		/// background, and other items are passed directly.
		/// </summary>
		public void FillColorChange(ReportItemTypeEventArgs e)
		{
			BusinessLayer.IUndoableCommand command = null;

			if (_selectedItemContainer != null)
			{
				command = UICommandFactory.Instance.
					CreateBackgroundColorChangeCommand(_selectedItemContainer,
					_ribbonControl.FillColor);
			}
			else
				if (_selectedItem != null)
				{
					if (_selectedItem is ChartControl)
					{
						command = UICommandFactory.Instance.
													CreateBackgroundColorChangeCommand(
														_selectedItemStyle,
														_ribbonControl.FillColor);
					}
					else
					{
						command = UICommandFactory.Instance.
													CreateBackgroundColorChangeCommand(
														_selectedItem,
														_ribbonControl.FillColor);
					}
				}

			if (command != null)
			{
				GetCommandManager().DoCommand(command);
			}
		}

		public void GradientColorChange()
		{
			RDL.Style rdlStyle = _selectedItemStyle;
			if (rdlStyle != null)
			{
				ICommandManager manager = GetCommandManager();
				if (manager != null)
				{
					BackgroundGradientEndColorChangeCommand command =
						new BackgroundGradientEndColorChangeCommand(rdlStyle);

					if (command.NewBackgroundGradientEndColor == null)
					{
						// the default gradient color is black
						command.NewBackgroundGradientEndColor = "Black";
					}

					// The end color sent with the command is the ribbon's EndColor, converted to
					// its string form.
					command.NewBackgroundGradientEndColor =
						CommonTools.ConvertColorToColorString(
								_ribbonControl.EndColor);

					manager.DoCommand(command);
				}
			}
		}

		/// <summary>
		/// Sets the gradient type on the selected item style only. Nothing happens without a style
		/// or a manager.
		/// </summary>
		public void GradientType(BusinessLayer.Report.BackgroundGradientType type)
		{
			RDL.Style rdlStyle = _selectedItemStyle;
			if (rdlStyle != null)
			{
				ICommandManager manager = GetCommandManager();
				if (manager != null)
				{
					BackgroundGradientTypeChangeCommand command =
						new BackgroundGradientTypeChangeCommand(rdlStyle);
					command.NewBackgroundGradientType = type;
					manager.DoCommand(command);
				}
			}
		}

		/// <summary>
		/// Converts the ribbon outline color to a string and lets the factory build the command. A
		/// null result is skipped.
		/// </summary>
		public void OutlineColorChange()
		{
			RDL.Style rdlStyle = _selectedItemStyle;
			if (rdlStyle != null)
			{
				ICommandManager manager = GetCommandManager();
				if (manager != null)
				{
					IUndoableCommand cmd =
						BorderChangeWithVisibleBorderStyleCommand.
							CreateBorderColorChangeWithVisibleBorderStyleCommand(rdlStyle,
								CommonTools.ConvertColorToColorString(_ribbonControl.OutlineColor));
					if (cmd != null)
					{
						manager.DoCommand(cmd);
					}
				}
			}
		}

		/// <summary>
		/// Clears all three data element buttons and then checks exactly one. The match is
		/// case-sensitive, and any unrecognized value falls back to auto. Only ribbon state changes
		/// here; no command is issued.
		/// </summary>
		public void DataElementStyle(string style)
		{
			_ribbonControl.TBAttributeChecked = false;
			_ribbonControl.TBAutoChecked = false;
			_ribbonControl.TBElementChecked = false;

			switch (style)
			{
				case ("auto"):
					{
						_ribbonControl.TBAutoChecked = true;
						break;
					}
				case ("attribute"):
					{
						_ribbonControl.TBAttributeChecked = true;
						break;
					}
				case ("element"):
					{
						_ribbonControl.TBElementChecked = true;
						break;
					}
				default:
					{
						_ribbonControl.TBAutoChecked = true;
						break;
					}
			}
		}

		/// <summary>
		/// Flips the ribbon button only. No command is created, so the report is unchanged by this
		/// call.
		/// </summary>
		public void TBCanGrowProp()
		{
			_ribbonControl.TBCanGrowChecked = !_ribbonControl.TBCanGrowChecked;
		}

		public void TBCanShrinkProp()
		{
			_ribbonControl.TBCanShrinkChecked = !_ribbonControl.TBCanShrinkChecked;
		}

		/// <summary>
		/// Acts only when the container is a matrix or table. Border type and weight come from that
		/// control's own ribbon settings. When the event reports the whole table or matrix as
		/// selected, the given border side of the container style gets color, width and style as
		/// one composite. Otherwise the grid builds a command for its selected region.
		/// </summary>
		public void TableMatrixBorders(BusinessLayer.Report.Border border, ReportItemTypeEventArgs e)
		{
			GridControl gridControl = null;
			BusinessLayer.Report.BorderType borderType = BusinessLayer.Report.BorderType.Thin;
			double width = 1.0;

			if ((_selectedItemContainer is MatrixControl) ||
				(_selectedItemContainer is TableControl))
			{
				gridControl = _selectedItemContainer as GridControl;
				if (gridControl != null)
				{
					if (_selectedItemContainer is MatrixControl)
					{
						borderType = _ribbonControl.MatrixBorderType;
						width = _ribbonControl.MatrixBorderWeight;
					}
					else
						if (_selectedItemContainer is TableControl)
						{
							borderType = _ribbonControl.TableBorderType;
							width = _ribbonControl.TableBorderWeight;
						}

					ICommandManager manager = GetCommandManager();
					if (manager != null)
					{
						if (e != null)
						{
							if (e.Type == RdlObjectType.TableControl ||
								e.Type == RdlObjectType.MatrixControl)
							{
								RDL.Style rdlStyle = _selectedItemContainerStyle;

								IUndoableCommand colorCmd =
									BorderChangeWithVisibleBorderStyleCommand.
										CreateBorderColorChangeWithVisibleBorderStyleCommand(rdlStyle,
										border,
										CommonTools.ConvertColorToColorString(_ribbonControl.OutlineColor));

								IUndoableCommand widthCmd =
									BorderChangeWithVisibleBorderStyleCommand.
										CreateBorderWidthChangeWithVisibleBorderStyleCommand(rdlStyle,
										border,
										width.ToString(CultureInfo.InvariantCulture) + "pt");

								IUndoableCommand styleCmd =
									new BorderStyleChangeCommand(rdlStyle,
									border, borderType);

								CompositeCommand cmd = new CompositeCommand();
								cmd.Add(colorCmd);
								cmd.Add(widthCmd);
								cmd.Add(styleCmd);
								if (cmd != null)
								{
									manager.DoCommand(cmd);
								}
								// Returning here keeps the selected-region command below from also
								// being applied to the same click.
								return;
							}
						}

						IUndoableCommand command =
							gridControl.CreateChangeBorderOnSelectedGridRegionCommand(border,
							borderType,
							CommonTools.ConvertColorToColorString(_ribbonControl.OutlineColor),
							width.ToString(CultureInfo.InvariantCulture) + "pt");
						if (command != null)
						{
							manager.DoCommand(command);
						}
					}
				}
			}
		}

		/// <summary>
		/// Renames the selected item, or the container when the type is matrix or table. A rename
		/// command runs only for a non-empty name that differs from the current one.
		/// </summary>
		private void ReportItemLabelChanged(string displayName, RdlObjectType type)
		{
			IRdlReportItemControl rdlReportItem = _selectedItem as IRdlReportItemControl;
			if (type == RdlObjectType.MatrixControl ||
				type == RdlObjectType.TableControl)
			{
				rdlReportItem = _selectedItemContainer as IRdlReportItemControl;
			}

			if (rdlReportItem != null)
			{
				if ((!displayName.Equals(string.Empty)) &&
					(!rdlReportItem.RdlReportItem.DisplayName.Equals(displayName)))
				{
					if ((!displayName.Equals(rdlReportItem.RdlReportItem.DisplayName)) ||
						(displayName.Equals(rdlReportItem.RdlReportItem.DisplayName) &&
						(!displayName.Equals(string.Empty))))
					{
						ICommandManager manager = GetCommandManager();
						if (manager != null)
						{
							DisplayNameChangeCommand command =
								new DisplayNameChangeCommand(rdlReportItem.RdlReportItem,
									displayName);
							manager.DoCommand(command);
						}
					}
				}
			}

			// Afterwards the matching ribbon label is set to the item's actual display name. An
			// empty or rejected entry therefore reverts on the ribbon to the current name.
			switch (type)
			{
				case (RdlObjectType.MatrixControl):
					{

						if (string.Compare(_ribbonControl.MatrixLabel, rdlReportItem.RdlReportItem.DisplayName) != 0)
						{
							_ribbonControl.MatrixLabel = rdlReportItem.RdlReportItem.DisplayName;
						}
						break;
					}
				case (RdlObjectType.TableControl):
					{
						if (string.Compare(_ribbonControl.TableLabel, rdlReportItem.RdlReportItem.DisplayName) != 0)
						{
							_ribbonControl.TableLabel = rdlReportItem.RdlReportItem.DisplayName;
						}
						break;
					}
				default:
					{
						if (string.Compare(_ribbonControl.ReportItemLabel, rdlReportItem.RdlReportItem.DisplayName) != 0)
						{
							_ribbonControl.ReportItemLabel = rdlReportItem.RdlReportItem.DisplayName;
						}
						break;
					}
			}
			_engine.DocumentControlPresenter.Focus();
		}

		/// <summary>
		/// Both sort handlers ignore their event argument and differ only in the direction passed
		/// on.
		/// </summary>
		private void TableSortAscending(ReportItemTypeEventArgs e)
		{
			TableSortImpl(BusinessLayer.Report.DirectionSortBy.Ascending);
		}

		private void TableSortDescending(ReportItemTypeEventArgs e)
		{
			TableSortImpl(BusinessLayer.Report.DirectionSortBy.Descending);
		}

		/// <summary>
		/// Sorts by the table's selected grid row. Returns true only when a table with a selected
		/// row produced a command that was executed, and false otherwise.
		/// </summary>
		private bool TableSortImpl(BusinessLayer.Report.DirectionSortBy sortingDirection)
		{
			TableControl table = _selectedItemContainer as TableControl;
			if (table != null)
			{
				if (table.SelectedGridRow != null)
				{
					BusinessLayer.IUndoableCommand cmd = table.CreateSortingChangeCommand(
										table.SelectedGridRow, sortingDirection);
					if (cmd != null)
					{
						this.GetCommandManager().DoCommand(cmd);
						return true;
					}
				}
			}

			return false;
		}


		#endregion Methods
	}
}
