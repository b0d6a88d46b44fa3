/*
 * A WPF control that shows and edits the height, width, top and left of the one selected report
 * item. The selection manager's SelectedElement is bound through a converter into DataContext, and
 * each DataContext change rebuilds one-way bindings from its Height, Width, Top and Left to the
 * four text boxes, or clears and disables the boxes. An edit is committed on lost focus or Return:
 * the text is parsed, rounded, compared with the current value, passed through resize or move
 * logic that may adjust it, and run as an undoable command on the report's command manager. Escape
 * or Return that reaches the control closes the hosting form.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using TorriRa.BusinessLayer;
using TorriRa.Common;
using TorriRa.Sdk;
using TorriRa.UI.Appearance;
using TorriRa.UI.InteractionLogic;
using TorriRa.UI.ReportControls;
using TorriRa.UI.Templates;
using TorriRa.UI.ValueConverters;

namespace TorriRa.UI.ReportPropertyDialogs
{
	/// <summary>
	/// Interaction logic for SizeAndPosDialog.xaml
	/// </summary>
	public partial class SizeAndPosDialog : UserControl, IRDLPropertyDialog
	{		
		#region Vars
		/// <summary>
		/// Report whose command manager runs every size and move command made here, so each edit
		/// can be undone.
		/// </summary>
		ReportControl _parentReport;
		/// <summary>
		/// Form hosting this control; OnClose closes it and does nothing while it is null.
		/// </summary>
		private SingleControlHostForm _parentHost = null;

		/// <summary>
		/// SelectedElement feeds DataContext and the Update handlers, while SelectedItems.Count
		/// decides whether the boxes are enabled.
		/// </summary>
		private SelectionManager _selectionMgr;

		#endregion

		#region Constructor
		/// <summary>
		/// Keeps outside code from building an instance without the report and selection manager
		/// the handlers depend on.
		/// </summary>
		private SizeAndPosDialog()
		{
		}

		public SizeAndPosDialog(ReportControl parentReport, SelectionManager selectionMgr)
		{
			// Must run before any binding is made, since it creates the text boxes that are the
			// binding targets.
			InitializeComponent();
			_parentReport = parentReport;
			_selectionMgr = selectionMgr;
			Background = new SolidColorBrush(Styles.PropertyDialogBox_BackgroundColor);
			
			BindingCollection bindings = new BindingCollection();
			// Keeps DataContext in step with the selection; the converter turns the selected
			// element into the object whose size and position properties are shown.
			bindings.Add(selectionMgr, "SelectedElement",
				this, FrameworkElement.DataContextProperty,
				FrameworkElementToResizableReportItemConverter.Instance);
			// Binds the boxes to whatever DataContext holds right after the first binding.
			InitializePropertyBindings(bindings);

			// The property bindings take the DataContext object present when they are made rather
			// than following the property, so every change must rebuild them here.
			DataContextChanged += new DependencyPropertyChangedEventHandler(SizeAndPosDiag_RecreateBinding);
			KeyDown += new KeyEventHandler(HandleKeyDown);
			// The preview handler runs before KeyDown, so it can mark Return handled before
			// HandleKeyDown or the close button see it.
			PreviewKeyDown += new KeyEventHandler(HandlePreviewKeyDown);
		}

		internal SingleControlHostForm ParentHostWindow
		{
			set
			{
				_parentHost = value;
			}

			get
			{
				return _parentHost;
			}
		}
		#endregion

		#region Interface functions

		//Purpose of this is to just have something standard to call
		//that will open the Prop Diag
		public void ShowPropDialog()
		{
		}

		#endregion

		#region Private Funcitons

		/// <summary>
		/// Each binding is one-way from the current DataContext object, so typing never writes back
		/// to the item; values reach the item only through the Update handlers. LengthUnitConverter
		/// formats the numbers for display.
		/// </summary>
		void InitializePropertyBindings(BindingCollection bindings)
		{
			bindings.Add(DataContext, "Height",
				txtHeight, TextBox.TextProperty,
				LengthUnitConverter.Instance,
				BindingMode.OneWay);
			bindings.Add(DataContext, "Width",
				txtWidth, TextBox.TextProperty,
				LengthUnitConverter.Instance,
				BindingMode.OneWay);
			bindings.Add(DataContext, "Top",
				txtTop, TextBox.TextProperty,
				LengthUnitConverter.Instance,
				BindingMode.OneWay);
			bindings.Add(DataContext, "Left",
				txtLeft, TextBox.TextProperty,
				LengthUnitConverter.Instance,
				BindingMode.OneWay);
		}
		#endregion

		void SizeAndPosDiag_RecreateBinding(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Editing is offered only for exactly one selected item; with none, several, or a null
			// converter result, the boxes are emptied and disabled.
			if (DataContext == null ||
				_selectionMgr.SelectedItems.Count != 1)
			{
				txtHeight.IsEnabled = false;
				txtHeight.Clear();
				txtWidth.IsEnabled = false;
				txtWidth.Clear();
				txtTop.IsEnabled = false;
				txtTop.Clear();
				txtLeft.IsEnabled = false;
				txtLeft.Clear();
				return;
			}

			// Rebinds the four boxes to the new DataContext object.
			BindingCollection bindings = new BindingCollection();
			InitializePropertyBindings(bindings);
			
			txtHeight.IsEnabled = true;
			txtWidth.IsEnabled = true;
			txtTop.IsEnabled = true;
			txtLeft.IsEnabled = true;
		}

		/// <summary>
		/// Leaving a box commits its value, the same way Return does in the KeyDown handlers below.
		/// </summary>
		void OnTxtHeightLostFocus(object sender, RoutedEventArgs e)
		{
			UpdateHeightHandler();
		}

		void OnTxtWidthLostFocus(object sender, RoutedEventArgs e)
		{
			UpdateWidthHandler();
		}

		void OnTxtTopLostFocus(object sender, RoutedEventArgs e)
		{
			UpdateTopHandler();
		}

		void OnTxtLeftLostFocus(object sender, RoutedEventArgs e)
		{
			UpdateLeftHandler();
		}

		void OnTxtHeightKeyDown(object sender, KeyEventArgs e)
		{
			// Only Return commits; other keys just change the text.
			if (Key.Return == e.Key)
			{
				UpdateHeightHandler();
			}
		}

		void OnTxtWidthKeyDown(object sender, KeyEventArgs e)
		{
			if (Key.Return == e.Key)
			{
				UpdateWidthHandler();
			}
		}
		
		void OnTxtTopKeyDown(object sender, KeyEventArgs e)
		{
			if (Key.Return == e.Key)
			{
				UpdateTopHandler();
			}
		}

		void OnTxtLeftKeyDown(object sender, KeyEventArgs e)
		{
			if (Key.Return == e.Key)
			{
				UpdateLeftHandler();
			}
		}


		#region Direct Input Handlers
		void UpdateHeightHandler()
		{
			// Non-report-item selections are ignored entirely, leaving the typed text in place.
			IRdlReportItemControl	selectedItem = _selectionMgr.SelectedElement as IRdlReportItemControl;
			if (selectedItem != null)
			{
				SizeAndPosition<double> sizeAndPos = ReportItemCtrlSizeUtils.RetrieveReportItemSize(selectedItem);

				//If the height is a number then proceed, otherwise, revert back to the original value
				if (CommonTools.IsNumber(txtHeight.Text))
				{
					double newHeight = Math.Round(Convert.ToDouble(txtHeight.Text), Constants.UIDecimalAccuracy);
					// Both sides are rounded to UIDecimalAccuracy before comparing; with two
					// places, typing 2.004 over a height of 2.00 gives 2.00 and returns with no
					// command. This return also skips the rebinding below, so the typed text
					// stays.
					if (Math.Round(sizeAndPos.Height, Constants.UIDecimalAccuracy).Equals(newHeight))
					{
						return;
					}

					// Only the height is requested; width is passed as null.
					IReportItemCtrlResizeResult resizeResult = InteractionLogicFacade.AdjustResizeResultUsingResizeLogic(selectedItem, null, newHeight);

					if (null == resizeResult)
					{
						// No result means no command runs; the user only sees a generic error.
						MessageBoxTools.ShowOKMessage(CommonResources.GetString("UIControl.Error.UnspecifiedError"), MessageBoxTools.MessageBoxType.Error);
					}
					else
					{
						if (resizeResult.IsAdjusted)
						{
							// The logic changed the requested value; the reason is shown, and the
							// adjusted result is still applied below.
							MessageBoxTools.ShowOKMessage(resizeResult.AdjustmentReason, MessageBoxTools.MessageBoxType.Information);
						}

						IUndoableCommand cmd = resizeResult.CreateCommandFromResult();
						// A result may yield no command, in which case nothing changes.
						if (cmd != null)
						{
							_parentReport.GetCommandManager().DoCommand(cmd);
						}
					}
				}
				else
				{
					//Revert to original value
					txtHeight.Text = Convert.ToString(Math.Round(sizeAndPos.Height, Constants.UIDecimalAccuracy));
				}

				//Reset the txt value
				BindingCollection bindings = new BindingCollection();
				// Rebinding replaces the typed text with the item's value after the command, so an
				// adjusted or rejected entry shows what the item actually has.
				bindings.Add(DataContext, "Height",
					txtHeight, TextBox.TextProperty,
					LengthUnitConverter.Instance,
					BindingMode.OneWay);
			}
		}

		void UpdateWidthHandler()
		{
			IRdlReportItemControl selectedItem = _selectionMgr.SelectedElement as IRdlReportItemControl;
			if (selectedItem != null)
			{
				SizeAndPosition<double> sizeAndPos = ReportItemCtrlSizeUtils.RetrieveReportItemSize(selectedItem);

				//If new value is a number then proceed - otherwise, revert back to the orignal value
				if (CommonTools.IsNumber(txtWidth.Text))
				{
					double newWidth = Math.Round(Convert.ToDouble(txtWidth.Text), Constants.UIDecimalAccuracy);
					if (Math.Round(sizeAndPos.Width, Constants.UIDecimalAccuracy).Equals(newWidth))
					{
						return;
					}

					// Mirrors the height path with height passed as null.
					IReportItemCtrlResizeResult resizeResult = InteractionLogicFacade.AdjustResizeResultUsingResizeLogic(selectedItem, newWidth, null);

					if (null == resizeResult)
					{
						MessageBoxTools.ShowOKMessage(CommonResources.GetString("UIControl.Error.UnspecifiedError"), MessageBoxTools.MessageBoxType.Error);
					}
					else
					{
						if (resizeResult.IsAdjusted)
						{
							MessageBoxTools.ShowOKMessage(resizeResult.AdjustmentReason, MessageBoxTools.MessageBoxType.Information);
						}

						IUndoableCommand cmd = resizeResult.CreateCommandFromResult();
						if (cmd != null)
						{
							_parentReport.GetCommandManager().DoCommand(cmd);
						}
					}
				}
				else
				{
					//Revert to original value
					txtWidth.Text = Convert.ToString(Math.Round(sizeAndPos.Width, Constants.UIDecimalAccuracy));
				}

				//Reset the txt value
				BindingCollection bindings = new BindingCollection();
				bindings.Add(DataContext, "Width",
					txtWidth, TextBox.TextProperty,
					LengthUnitConverter.Instance,
					BindingMode.OneWay);
			}
		}

		void UpdateTopHandler()
		{
			IRdlReportItemControl selectedItem = _selectionMgr.SelectedElement as IRdlReportItemControl;
			if (selectedItem != null)
			{
				//If new value is a number then proceed - otherwise, revert back to the orignal value
				if (CommonTools.IsNumber(txtTop.Text))
				{
					double newTop = Math.Round(Convert.ToDouble(txtTop.Text), Constants.UIDecimalAccuracy);
					// Position is read from RdlReportItem in inches rather than from
					// ReportItemCtrlSizeUtils as in the size handlers.
					if (Math.Round(selectedItem.RdlReportItem.Top.Inches, Constants.UIDecimalAccuracy).Equals(newTop))
					{
						return;
					}

					// Determine if this move can be done without errors, otherwise let user know where this will land
					IReportItemCtrlMoveResult moveResult = InteractionLogicFacade.AdjustMoveResultUsingMoveLogicForDirectInput(selectedItem, newTop, selectedItem.RdlReportItem.Left.Inches);
					if (moveResult.IsAdjusted)
					{
						MessageBoxTools.ShowOKMessage(moveResult.AdjustmentReason, MessageBoxTools.MessageBoxType.Information);
					}

					IUndoableCommand moveCmd = moveResult.CreateCommandFromResult();
					if (moveCmd != null)
					{
						_parentReport.GetCommandManager().DoCommand(moveCmd);
					}
				}
				else
				{
					//Revert to original value
					txtTop.Text = Convert.ToString(Math.Round(selectedItem.RdlReportItem.Top.Inches, Constants.UIDecimalAccuracy));
				}

				//Reset the txt value
				BindingCollection bindings = new BindingCollection();
				bindings.Add(DataContext, "Top",
					txtTop, TextBox.TextProperty,
					LengthUnitConverter.Instance,
					BindingMode.OneWay);
			}
		}

		void UpdateLeftHandler()
		{
			IRdlReportItemControl selectedItem = _selectionMgr.SelectedElement as IRdlReportItemControl;
			if (selectedItem != null)
			{
				//If new value is a number then proceed - otherwise, revert back to the orignal value
				if (CommonTools.IsNumber(txtLeft.Text))
				{
					double newLeft = Math.Round(Convert.ToDouble(txtLeft.Text), Constants.UIDecimalAccuracy);
					if (Math.Round(selectedItem.RdlReportItem.Left.Inches, Constants.UIDecimalAccuracy).Equals(newLeft))
					{
						return;
					}

					// The current Top is passed unchanged so only the horizontal position moves.
					IReportItemCtrlMoveResult moveResult = InteractionLogicFacade.AdjustMoveResultUsingMoveLogicForDirectInput(selectedItem, selectedItem.RdlReportItem.Top.Inches, newLeft);
					if (moveResult.IsAdjusted)
					{
						MessageBoxTools.ShowOKMessage(moveResult.AdjustmentReason, MessageBoxTools.MessageBoxType.Information);
					}

					IUndoableCommand moveCmd = moveResult.CreateCommandFromResult();
					if (moveCmd != null)
					{
						_parentReport.GetCommandManager().DoCommand(moveCmd);
					}
				}
				else
				{
					//Revert to original value
					txtLeft.Text = Convert.ToString(Math.Round(selectedItem.RdlReportItem.Left.Inches, Constants.UIDecimalAccuracy));
				}

				//Reset the txt value
				BindingCollection bindings = new BindingCollection();
				bindings.Add(DataContext, "Left",
					txtLeft, TextBox.TextProperty,
					LengthUnitConverter.Instance,
					BindingMode.OneWay);
			}
		}
		#endregion

		/// <summary>
		/// This method caused all of the text in the textbox to be highlighted when moving to it
		/// </summary>
		void HighlightAll(object sender, RoutedEventArgs e)
		{
			// Selecting all lets a newly typed value replace the old one instead of being inserted
			// into it.
			TextBox txtB = sender as TextBox;
			if (txtB != null)
			{
				txtB.SelectAll();
			}
		}

		void HandleClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
		}

		/// <summary>
		/// Closes only the host form; the control itself is not removed here.
		/// </summary>
		void OnClose(object sender, RoutedEventArgs e)
		{
			if (_parentHost != null)
			{
				_parentHost.Close();
			}
		}

		private void HandleKeyDown(object sender, KeyEventArgs e)
		{
			// Return that reaches this handler closes the form as well, so a Return committed in a
			// text box can also end the dialog.
			if (e.Key == Key.Escape || e.Key == Key.Return)
			{
				OnClose(sender, e);
			}
		}

		private void HandlePreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Marking the preview handled stops this Return from raising KeyDown on the close
			// button and on HandleKeyDown.
			if (e.Key == Key.Return && _btnClose.IsFocused == true)
			{
				e.Handled = true;
			}
		}
	}
}
