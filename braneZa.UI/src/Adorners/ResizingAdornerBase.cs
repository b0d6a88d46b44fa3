/*
 * Base for adorners that resize a report item by dragging: it turns a stream of drag events into a
 * cumulative delta, which a resize delegate turns into new dimensions. Derived classes call
 * HandleDragStartedCore, HandleDragDeltaCore and HandleDragCompletedCore in that order for one
 * drag. The start resets the deltas, begins the resize logic and enters resizing state. Each delta
 * adds to the cumulative offset and runs the delegate again. The completion runs it a last time,
 * executes the resulting command through the owner's command manager, ends the logic and restores
 * the cursor. While resizing, the size getters report the delegate's result instead of the
 * element's desired size.
 */
#region Using directives
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using TorriRa.RDL;
using TorriRa.BusinessLayer;
using TorriRa.UI.ValueConverters;
using TorriRa.UI.InteractionLogic;
using TorriRa.UI.ReportControls;
#endregion
namespace TorriRa.UI.Adorners
{
    public abstract class ResizingAdornerBase : AdornerBase
    {
		#region events
		/// <summary>
		/// Raised at the start of every drag, before the resize logic is asked to begin, so it
		/// fires even when BeginAction then refuses.
		/// </summary>
		public event EventHandler ChangeFocus;
		#endregion events

        #region Fields
        private ReportItem _reportItem;
        private IRdlReportItemControl _reportItemCtrl;

        private VisualCollection _visualChildren;
        private IResizeLogicBase _resizeLogic;

        private bool _isResizingState;
        /// <summary>
        /// Grip changes from the previous delta event; they are subtracted from the next one so
        /// only the new movement is added.
        /// </summary>
        private Point _previousMouseDelta;
        /// <summary>
        /// Reference offset passed in with each delta event; HandleDragStartedCore does not reset
        /// it, so derived classes set its starting value through PreviousMouseDeltaReference.
        /// </summary>
        private Point _previousMouseDeltaReference;
        private Point _cumulativeDelta;
        private Point _rdlTopLeftInDi;
        /// <summary>
        /// Result of the latest delegate call; the size getters read it only while resizing.
        /// </summary>
        private IReportItemCtrlResizeResult _effectiveNewDimensions;
        /// <summary>
        /// Cursor mode saved at drag start and put back at drag completion.
        /// </summary>
        private TorriRa.UI.ReportControls.ReportControl.CursorModes _originalCursorMode;
        #endregion


        #region Constructors
        protected ResizingAdornerBase(FrameworkElement adornedElement, IResizeLogicBase resizeLogic)
            : base(adornedElement, false)
        {
            // The cast throws if the adorned element is not an IRdlReportItemControl.
            _reportItemCtrl = (IRdlReportItemControl)adornedElement;
            _reportItem = _reportItemCtrl.RdlReportItem;

            // Add Visual Children.
            _visualChildren = new VisualCollection(this);

            _resizeLogic = resizeLogic;
        }
        #endregion


        #region Properties
        public override AdornerType AdornerType
        {
            get 
            { 
                return AdornerType.ActiveAdorner;
            }
        }

        protected override int VisualChildrenCount
        {
            get
            {
                if (_visualChildren == null)
                    return 0;
                return _visualChildren.Count;
            }
        }
        #endregion

        #region Methods

        protected override Visual GetVisualChild(int index)
        {
            return _visualChildren[index];
        }

        internal double GetGridWidthWithCurrentResizingDelta()
        {
            // A drag that shrinks past zero reports 0, so a result of -12 gives 0.
            double width = _isResizingState ? 
                _effectiveNewDimensions.WidthInDi : GetGridWidthWithoutCurrentResizingDelta();
            return Math.Max(width, 0);
        }

        internal double GetGridWidthWithoutCurrentResizingDelta()
        {
            return AdornedElement.DesiredSize.Width;
        }

        internal double GetGridHeightWithCurrentResizingDelta()
        {
            double height = _isResizingState ?
                _effectiveNewDimensions.HeightInDi : GetGridHeightWithoutCurrentResizingDelta();
            return Math.Max(height, 0);
        }

        internal double GetGridHeightWithoutCurrentResizingDelta()
        {
            return AdornedElement.DesiredSize.Height;
        }

        
        protected bool IsResizingState
        {
            get { return _isResizingState; }
        }

        protected Point PreviousMouseDeltaReference
        {
            set { _previousMouseDeltaReference = value; }
        }

        protected IReportItemCtrlResizeResult ResizeLogicResult 
        { 
            get 
            { return _effectiveNewDimensions; } 
        }

        protected Point RdlTopLeftInDI
        {
            get { return _rdlTopLeftInDi; }
        }

        // Maybe useful for Derived class...
        protected VisualCollection VisualChildren
        {
            get { return _visualChildren; }
        }


        #endregion

        #region EventHandlers

        protected void HandleDragStartedCore(object sender, DragStartedEventArgs e,
            ReportItemCtrlResizeByDeltaLogicDelegate resizeDelegate)
        {            
			if (this.ChangeFocus != null)
			{
				ChangeFocus(this, System.EventArgs.Empty);
			}

            _previousMouseDelta.X = 0;
            _previousMouseDelta.Y = 0;
            _cumulativeDelta.X = 0;
            _cumulativeDelta.Y = 0;


            // On refusal the adorner never enters resizing state, so the delta and completion
            // handlers do nothing for this drag; ChangeFocus has already fired and the deltas are
            // already zeroed.
            if (!_resizeLogic.BeginAction(this.AdornedElement as IRdlReportItemControl))
                return;            

            // DI _i_ initial
            // With Drag And Drop, when we hit the 1st DragDelta event, the HorizontalGripDelta and VerticalGripDelta are
            // huge, look like the value accumulated over all other DragDelta events.
            // So we just ignore the 1st DragDelta event by treating its effective delta value as ZERO.           
            _effectiveNewDimensions = resizeDelegate.Invoke(_cumulativeDelta.X, _cumulativeDelta.Y);


            // _rdlTopLeftInDi is required while we do DragDelta, since the Width & Height set onto a ctrl do not stick:
            // the latest DragDelta always contains the real DesiredSize (on the moment dragging takes place).
            _rdlTopLeftInDi.X = LengthUnitConverter.ConvertInchToDi(_reportItem.Left.Inches);
            _rdlTopLeftInDi.Y = LengthUnitConverter.ConvertInchToDi(_reportItem.Top.Inches);


            // Set only after the first result and the top-left are ready, so the getters never
            // read a stale result.
            _isResizingState = true;

            // Change the cursor while resizing.
            _originalCursorMode = this.OwnerReportControl.CursorMode;
            // The cursor changes only once the resize has really begun; the completion handler
            // restores it.
            this.OwnerReportControl.CursorMode = ReportControl.CursorModes.ResizingReportItem;

            this.InvalidateArrange();
            this.InvalidateVisual();
            _AdornerLayer.Update(AdornedElement);
        }

        protected void HandleDragDeltaCore(object sender, DragDeltaEventArgs args,
            ReportItemCtrlResizeByDeltaLogicDelegate resizeDelegate,
            double currentMouseDeltaReferenceX, double currentMouseDeltaReferenceY)
        {
            // DI _i_ ongoing events, 2~n events
            if (_isResizingState)
            {
                // Cumulative delta grows by the new reference-plus-change minus the previous one.
                // Starting from a zero reference, changes of 5 then 12 at reference 0 give 5, then
                // 12; a third event with reference 3 and change 12 gives 15.
                _cumulativeDelta.X += currentMouseDeltaReferenceX + args.HorizontalChange
                    - _previousMouseDeltaReference.X - _previousMouseDelta.X;
                _cumulativeDelta.Y += currentMouseDeltaReferenceY + args.VerticalChange
                    - _previousMouseDeltaReference.Y - _previousMouseDelta.Y;

                _effectiveNewDimensions = resizeDelegate.Invoke(_cumulativeDelta.X, _cumulativeDelta.Y);

                // Stored for subtraction on the next event; without this each event would add the
                // whole change again.
                _previousMouseDeltaReference.X = currentMouseDeltaReferenceX;
                _previousMouseDeltaReference.Y = currentMouseDeltaReferenceY;

                _previousMouseDelta.X = args.HorizontalChange;
                _previousMouseDelta.Y = args.VerticalChange;


                this.InvalidateArrange();
                this.InvalidateVisual();
                _AdornerLayer.Update(AdornedElement);
            }
        }

        protected void HandleDragCompletedCore(object sender, DragCompletedEventArgs args,
            ReportItemCtrlResizeByDeltaLogicDelegate resizeDelegate,
            bool? resizingOnBottomHalf, bool? resizingOnRightHalf)
        {
            if (_isResizingState)
            {
                // DI _i_ final event.
                _effectiveNewDimensions = resizeDelegate.Invoke(_cumulativeDelta.X, _cumulativeDelta.Y);
                // When the result yields no command, nothing is executed, but the resize still
                // ends below.
                IUndoableCommand cmd = _effectiveNewDimensions.CreateCommandFromResult();
                if (null != cmd)
                {
                    DoCommand(cmd);
                }

                _resizeLogic.EndAction();
                // Cleared before the refresh, so the getters go back to the element's desired
                // size.
                _isResizingState = false;                

                _AdornerLayer.Update(this.AdornedElement);
                // Every adorner on the element, not only this one, is laid out again against the
                // new size.
                InvalidateAllAdornersForAdornedElement();
                OwnerReportControl.CursorMode = _originalCursorMode;
            }
        }

        #endregion

        #region Privates

        private void InvalidateAllAdornersForAdornedElement()
        {
            Adorner[] adornerArray = this._AdornerLayer.GetAdorners(this.AdornedElement);
            foreach (var adorner in adornerArray)
            {
                adorner.InvalidateArrange();
                adorner.InvalidateVisual();
            }
        }

        /// <summary>
        /// The command runs through the owner report control's command manager, which takes it as
        /// an undoable command.
        /// </summary>
        private void DoCommand(IUndoableCommand cmd)
        {
            (this.AdornedElement as IRdlReportChildControl).OwnerReportControl.GetCommandManager().DoCommand(cmd);
        }
        #endregion
	}
}
