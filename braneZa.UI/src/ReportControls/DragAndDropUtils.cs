/*
 * Starts a WPF drag of report items from raw mouse events, and refuses drops that land on a report
 * control other than the one the drag came from. DefaultDragInitiator listens to an element's
 * mouse events and runs a small state machine. A press or a move picks a candidate through
 * IDragInitiatorImpl, and a later move with the button still held hands that candidate to
 * OnDragConditionsSatisfied. ReportCtrlDragInitiatorImpl records start points and size in
 * OnNewDragCandidate, and OnDragConditionsSatisfied later packs them into the drag data.
 * ReportControlDropHelper checks that data on PreviewDrop.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace TorriRa.UI.ReportControls
{
	/// <summary>
	/// Holds at most one pending candidate. A blocking flag stops new candidates while a press that
	/// began off a draggable item, or one that outlived a finished drag, is still held.
	/// </summary>
	class DefaultDragInitiator : IDragInitiator
	{
		public DefaultDragInitiator(FrameworkElement mouseEventSrc, IDragInitiatorImpl implObj)
		{
			initialize(mouseEventSrc, implObj);
		}

		/// <summary>
		/// On a null argument it logs and attaches no handlers, so the instance never reacts to the
		/// mouse.
		/// </summary>
		bool initialize(FrameworkElement mouseEventSrc, IDragInitiatorImpl implObj)
		{
			if (null == mouseEventSrc)
			{
				Logger.Error("initialize(): mouseEventSrc is null");
				return false;
			}

			if (null == implObj)
			{
				Logger.Error("initialize(): implObj is null");
				return false;
			}

			_implObj = implObj;

			mouseEventSrc.MouseLeftButtonDown += mouseEventSrc_MouseLeftButtonDown;
			mouseEventSrc.MouseLeftButtonUp += mouseEventSrc_MouseLeftButtonUp;
			mouseEventSrc.MouseMove += mouseEventSrc_MouseMove;
			mouseEventSrc.MouseEnter += mouseEventSrc_MouseEnter;

			return true;
		}

		void mouseEventSrc_MouseEnter(object sender, MouseEventArgs e)
		{
			// A pointer that enters with the left button already held and no candidate pending was
			// pressed elsewhere, so its moves are ignored until the button is released.
			_dragNotReadyUntilMouseLeftButtonUp = (MouseButtonState.Pressed == e.LeftButton && null == _initialClickDragItem);
		}

		void mouseEventSrc_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			ResetInitialClick();
			_dragNotReadyUntilMouseLeftButtonUp = false;
		}

		void mouseEventSrc_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			object dragCandidate = _implObj.SelectDragCandidate(sender, e);
			if (null != dragCandidate)
			{
				SetInitialClick(sender, e, dragCandidate);
			}
			else
			{
				ResetInitialClick();
				// A press on nothing draggable, such as text, blocks dragging until release, so
				// sweeping across an item with the button down cannot start a drag.
				_dragNotReadyUntilMouseLeftButtonUp = true;
			}
		}

		void mouseEventSrc_MouseMove(object sender, MouseEventArgs e)
		{
			if (MouseButtonState.Pressed != e.LeftButton || _dragNotReadyUntilMouseLeftButtonUp)
			{
				ResetInitialClick();
			}
			else if (null == _initialClickDragItem)
			{
				// With no recorded press on an item, a held move over a draggable item that passes
				// the checks records it now; the drag itself starts on a later move.
				object dragCandidate = _implObj.SelectDragCandidate(sender, e);
				if (null != dragCandidate && _implObj.CheckDragCandidateConditions(sender, e, dragCandidate))
				{
					SetInitialClick(sender, e, dragCandidate);
				}
			}
			else
			{
				// There is no distance threshold: the first qualifying move after a candidate is
				// recorded starts the drag, and the conditions are checked again at that move.
				if (_implObj.CheckDragCandidateConditions(sender, e, _initialClickDragItem) && _implObj.OnDragConditionsSatisfied(sender, e, _initialClickDragItem, _initialClickImplObjData))
				{
					ResetInitialClick();
					// The handler returns only after the drag ends. Mouse.LeftButton reads the
					// button state now rather than at the event, so a button still held keeps
					// later drags blocked.
					_dragNotReadyUntilMouseLeftButtonUp = (MouseButtonState.Pressed == Mouse.LeftButton);
				}
				else
				{
					ResetInitialClick();
				}
			}
		}

		void ResetInitialClick()
		{
			_initialClickImplObjData = null;
			_initialClickDragItem = null;
		}

		void SetInitialClick(object eventSender, MouseEventArgs mouseClickEventArgs, object newInitialClickDragItem)
		{
			_initialClickDragItem = newInitialClickDragItem;
			// Whatever the impl returns here is passed back unchanged to
			// OnDragConditionsSatisfied.
			_initialClickImplObjData = _implObj.OnNewDragCandidate(eventSender, mouseClickEventArgs, newInitialClickDragItem);
		}

		IDragInitiatorImpl _implObj;
		bool _dragNotReadyUntilMouseLeftButtonUp;
		object _initialClickImplObjData;
		object _initialClickDragItem;
		#region logger
		/// <summary>
		/// Created on first use and then shared by all instances.
		/// </summary>
		private static TorriRa.Logging.ILogger Logger
		{
			get
			{
				if (null == s_logger)
				{
					s_logger = BusinessLayer.SDK.GetLogger(typeof(DefaultDragInitiator));
				}

				return s_logger;
			}
		}
		private static TorriRa.Logging.ILogger s_logger;
		#endregion
	}

	class ReportCtrlDragInitiatorImpl : IDragInitiatorImpl
	{
		public ReportCtrlDragInitiatorImpl(ReportControl ownerReportControl)
		{
			_ownerReportControl = ownerReportControl;
		}

		/// <summary>
		/// Checks the item at the start of the click to see if it
		/// can be dragged. If so, returns the selected item as the selected candidate.
		/// </summary>
		/// <param name="eventSender"></param>
		/// <param name="e"></param>
		/// <returns></returns>
		public object SelectDragCandidate(object eventSender, MouseEventArgs e)
		{
			// Text editing and text content yield no candidate, which makes a press there block
			// dragging until release.
			if (e.OriginalSource is TextboxControl || e.OriginalSource is System.Windows.Documents.TextElement)
				return null;

			// A click on an adorner counts as a click on the element it adorns.
			if (e.OriginalSource is TorriRa.UI.Adorners.AdornerBase)
				return (e.OriginalSource as TorriRa.UI.Adorners.AdornerBase).AdornedElement as FrameworkElement as IDraggableReportItemControl;

			return e.OriginalSource as FrameworkElement as IDraggableReportItemControl;
		}

		/// <summary>
		/// Verifies that the dragged item candidate can be dragged
		/// </summary>
		/// <param name="eventSender"></param>
		/// <param name="eventArgs"></param>
		/// <param name="dragCandidate"></param>
		/// <returns></returns>
		public bool CheckDragCandidateConditions(object eventSender, MouseEventArgs eventArgs, object dragCandidate)
		{
			IDraggableReportItemControl candidateToDrag = dragCandidate as IDraggableReportItemControl;
			if (null == candidateToDrag)
				return false;

			// right now we just want objects that are selected to be dragged in report control
			if (ReportControl.CursorModes.ObjectSelect != candidateToDrag.OwnerReportControl.CursorMode)
				return false;

			return true;
		}

		/// <summary>
		/// Set by OnNewDragCandidate and read by OnDragConditionsSatisfied, so they always describe
		/// the most recent candidate.
		/// </summary>
		System.Windows.Point _dragStartPointToReportCtrl;
		System.Windows.Point _dragStartPointToParent;
		Size _draggedItemSize;

		public object OnNewDragCandidate(object eventSender, MouseEventArgs mouseClickEventArgs, object newDragCandidate)
		{
			// Position relative to the element that raised the mouse event; it is passed to the
			// preview adorner when the drag starts.
			_dragStartPointToReportCtrl = mouseClickEventArgs.GetPosition(eventSender as IInputElement);
			FrameworkElement draggedElement = (FrameworkElement)newDragCandidate;
			_dragStartPointToParent = mouseClickEventArgs.GetPosition(draggedElement.Parent as IInputElement);
			_draggedItemSize = new Size(draggedElement.ActualWidth, draggedElement.ActualHeight);
			// Returns null, so the initiator passes null back as onNewDragCandidateData.
			return null;
		}

		public bool OnDragConditionsSatisfied(object eventSender, MouseEventArgs eventArgs, object dragItem, object onNewDragCandidateData)
		{
			FrameworkElement draggedElement = dragItem as FrameworkElement;
			IDraggableReportItemControl candidateDragSrc = dragItem as IDraggableReportItemControl;

			ReportControl ownerReportControl = candidateDragSrc.OwnerReportControl;
			ReportControl.CursorModes oldCursorMode = ownerReportControl.CursorMode;
			// The owner stays in DragAndDrop mode for the whole DoDragDrop call, which blocks
			// until the drop completes or is cancelled.
			ownerReportControl.CursorMode = ReportControl.CursorModes.DragAndDrop;
			var reportItemCtrlMoveLogic = candidateDragSrc.GetDropPreviewAdorner();
			reportItemCtrlMoveLogic.OnDragStarted(_dragStartPointToReportCtrl);
			try
			{
				// The data names the originating report control, so ReportControlDropHelper can
				// refuse drops on another one.
				DragDrop.DoDragDrop(draggedElement, new DataObject(UIEngine.RdlReportItemDragAndDropFormat.Name, 
					new DraggableControlOriginInfo(ownerReportControl, _dragStartPointToParent, _draggedItemSize, candidateDragSrc, reportItemCtrlMoveLogic.ReportItemCtrlMoveLogic)), 
					DragDropEffects.Move);
			}
			catch (Exception ex)
			{
				Logger.Error("DoDragDrop threw " + ex.GetType().Name + "\n" + ex.Message);
			}
			// Reached whether DoDragDrop returns or throws, so the adorner is finished and the
			// previous cursor mode restored in both cases.
			reportItemCtrlMoveLogic.OnDragFinished();
			ownerReportControl.CursorMode = oldCursorMode;
			// Always true, so the initiator clears its candidate after every drag.
			return true;
		}

		#region logger
		private static TorriRa.Logging.ILogger Logger
		{
			get
			{
				if (null == s_logger)
				{
					s_logger = BusinessLayer.SDK.GetLogger(typeof(ReportCtrlDragInitiatorImpl));
				}

				return s_logger;
			}
		}
		private static TorriRa.Logging.ILogger s_logger;
		#endregion
		private ReportControl _ownerReportControl;
	}

	class ReportControlDropHelper
	{
		/// <summary>
		/// Each call adds another handler, so a report control should be registered only once.
		/// </summary>
		public static void RegisterReportControlDropHelper(ReportControl reportControl)
		{
			reportControl.PreviewDrop += PreviewDropForReportCtrlDnD;
		}

		protected ReportControlDropHelper()
		{
		}

		/// <summary>
		/// we cannot handle drops between two report controls, so detect that and don't let that happen
		/// </summary>
		private static void PreviewDropForReportCtrlDnD(object sender, DragEventArgs eventArgs)
		{
			// Events already handled and data in other formats pass through untouched.
			if (eventArgs.Handled)
				return;

			var dragData = eventArgs.Data.GetData(UIEngine.RdlReportItemDragAndDropFormat.Name) as DraggableControlOriginInfo;
			if (null == dragData)
				return;

			// Setting Effects to None with Handled on the preview event keeps later Drop handlers
			// from acting on it and reports no move to the drag source.
			if (sender != dragData.InitiatingReportControl)
			{
				Logger.Error("drag-and-drop between two reports is not supported yet...");
				eventArgs.Effects = DragDropEffects.None;
				eventArgs.Handled = true;
			}
		}

		#region logger
		private static TorriRa.Logging.ILogger Logger
		{
			get 
			{
				if (null == s_logger)
				{
				    s_logger = BusinessLayer.SDK.GetLogger(typeof(ReportControlDropHelper));
				}

				return s_logger;
			}
		}
		private static TorriRa.Logging.ILogger s_logger;
		#endregion
	}
}
