namespace TorriRa.UI.InteractionLogic.ResizeImpl
{
    using TorriRa.BusinessLayer;
    using TorriRa.Common;
    using TorriRa.Logging;
    using TorriRa.Sdk;
    using TorriRa.Sdk.Commands;
    using TorriRa.UI.ReportControls;
    using TorriRa.UI.ValueConverters;

    /// <summary>
    /// Mutable version of the Report Item resize result
    /// </summary>
    internal class MutableReportItemCtrlResizeResult : MutableReportItemCtrlInteractionResultBase, IMutableReportItemCtrlResizeResult
    {
        /// <summary>
        /// Default invalid operation resize result object, mainly used for improving performance
        /// </summary>
        public readonly static MutableReportItemCtrlResizeResult DefaultInvalidOperationResult = new MutableReportItemCtrlResizeResult(CommonResources.GetString("UIControl.Error.UnspecifiedError"));

        private static ILogger s_logger = null;
        private object _reportItemCtrl;
        private double _suggestedX;
        private double _suggestedY;
        private double _suggestedWidth;
        private double _suggestedHeight;
        private bool? _isResizingOnBottomHalf;
        private bool? _isResizingOnRightHalf;

        /// <summary>
        /// Initializes a new instance of the MutableReportItemCtrlResizeResult class.
        /// </summary>
        /// <param name="reportItemCtrl">The report item control to resize</param>
        /// <param name="suggestedX">The suggested x-coordinate</param>
        /// <param name="suggestedY">The suggested y-coordinate</param>
        /// <param name="suggestedWidth">The suggested width</param>
        /// <param name="suggestedHeight">The suggested height</param>
        /// <param name="adjustmentReason">The reason why a resize action is adjusted by the logic.</param>
        /// <param name="isResizingOnBottomHalf">The suggested resize should start on which half of height. null for no direction</param>
        /// <param name="isResizingOnRightHalf">The suggested resize should start on which half of width. null for no direction</param>
        public MutableReportItemCtrlResizeResult(object reportItemCtrl, double suggestedX, double suggestedY, double suggestedWidth, double suggestedHeight, string adjustmentReason, bool? isResizingOnBottomHalf, bool? isResizingOnRightHalf)
            : this(reportItemCtrl, suggestedX, suggestedY, suggestedWidth, suggestedHeight, isResizingOnBottomHalf, isResizingOnRightHalf)
        {
            this.AdjustmentReason = adjustmentReason;
        }

        /// <summary>
        /// Initializes a new instance of the MutableReportItemCtrlResizeResult class.
        /// </summary>
        /// <param name="reportItemCtrl">The report item control to resize</param>
        /// <param name="suggestedX">The suggested x-coordinate</param>
        /// <param name="suggestedY">The suggested y-coordinate</param>
        /// <param name="suggestedWidth">The suggested width</param>
        /// <param name="suggestedHeight">The suggested height</param>
        /// <param name="isResizingOnBottomHalf">The suggested resize should start on which half of height. null for no direction</param>
        /// <param name="isResizingOnRightHalf">The suggested resize should start on which half of width. null for no direction</param>
        public MutableReportItemCtrlResizeResult(object reportItemCtrl, double suggestedX, double suggestedY, double suggestedWidth, double suggestedHeight, bool? isResizingOnBottomHalf, bool? isResizingOnRightHalf)
        {
            _reportItemCtrl = reportItemCtrl;

            _suggestedX = suggestedX;
            _suggestedY = suggestedY;
            _suggestedWidth = suggestedWidth;
            _suggestedHeight = suggestedHeight;

            _isResizingOnBottomHalf = isResizingOnBottomHalf;
            _isResizingOnRightHalf = isResizingOnRightHalf;
        }

        /// <summary>
        /// Initializes a new instance of the MutableReportItemCtrlResizeResult class.
        /// </summary>
        /// <param name="reportItemCtrl">The report item control to resize</param>
        /// <param name="sizeAndPosition">The suggested size and position</param>
        /// <param name="isResizingOnBottomHalf">The suggested resize should start on which half of height. null for no direction</param>
        /// <param name="isResizingOnRightHalf">The suggested resize should start on which half of width. null for no direction</param>
        public MutableReportItemCtrlResizeResult(object reportItemCtrl, SizeAndPosition<double> sizeAndPosition, bool? isResizingOnBottomHalf, bool? isResizingOnRightHalf)
            : this(reportItemCtrl, sizeAndPosition.Left, sizeAndPosition.Top, sizeAndPosition.Width, sizeAndPosition.Height, isResizingOnBottomHalf, isResizingOnRightHalf)
        {
        }

        /// <summary>
        /// Initializes a new instance of the MutableReportItemCtrlResizeResult class.
        /// </summary>
        /// <param name="reportItemCtrl">The report item control</param>
        /// <param name="isResizingOnBottomHalf">The suggested resize should start on which half of height. null for no direction</param>
        /// <param name="isResizingOnRightHalf">The suggested resize should start on which half of width. null for no direction</param>
        public MutableReportItemCtrlResizeResult(IRdlReportItemControl reportItemCtrl, bool? isResizingOnBottomHalf, bool? isResizingOnRightHalf)
        {
            _reportItemCtrl = reportItemCtrl;
            // This helper returns top before left, hence Y comes before X here. It gives inches,
            // which are then converted to device-independent units.
            ReportItemCtrlSizeUtils.RetrieveReportItemSize(reportItemCtrl, out _suggestedY, out _suggestedX, out _suggestedWidth, out _suggestedHeight);

            _suggestedX = LengthUnitConverter.ConvertInchToDi(_suggestedX);
            _suggestedY = LengthUnitConverter.ConvertInchToDi(_suggestedY);
            _suggestedWidth = LengthUnitConverter.ConvertInchToDi(_suggestedWidth);
            _suggestedHeight = LengthUnitConverter.ConvertInchToDi(_suggestedHeight);

            _isResizingOnBottomHalf = isResizingOnBottomHalf;
            _isResizingOnRightHalf = isResizingOnRightHalf;
        }

        /// <summary>
        /// Initializes a new instance of the MutableReportItemCtrlResizeResult class.
        /// This constructor is for invalid instance used.
        /// </summary>
        /// <param name="invalidOperationReason">The reason why this result is invalid.</param>
        private MutableReportItemCtrlResizeResult(string invalidOperationReason)
        {
            this.IsInvalidOperation = true;
            // A null reason falls back to the generic unspecified-error text, so an invalid result
            // always carries a message.
            this.AdjustmentReason = invalidOperationReason != null ? invalidOperationReason : CommonResources.GetString("UIControl.Error.UnspecifiedError");
        }

        #region ICommandFromInteractionResult Members

        /// <summary>
        /// Create and return a command representing the resize action.
        /// </summary>
        /// <returns>A command representing the resize action</returns>
        public override IUndoableCommand CreateCommandFromResult()
        {
            // If this is an invalid operation, we just return null command.
            if (!this.IsInvalidOperation)
            {
                return CreateResizeCommand(this);
            }
            else
            {
                return null;
            }
        }

        #endregion

        #region IMutableReportItemCtrlResizeResult Members

        /// <summary>
        /// Gets ctrl to move and/or resize.
        /// </summary>
        public object ResizedReportItemCtrl
        {
            get { return _reportItemCtrl; }
        }

        /// <summary>
        /// Gets a value indicating whether the suggested resize should start on which half of height. null for no direction
        /// </summary>
        public bool? IsResizingOnBottomHalf
        {
            get { return _isResizingOnBottomHalf; }
        }

        /// <summary>
        /// Gets a value indicating whether the suggested resize should start on which half of width. null for no direction
        /// </summary>
        public bool? IsResizingOnRightHalf
        {
            get { return _isResizingOnRightHalf; }
        }

        /// <summary>
        /// Gets or sets x-coordinate of the control to resize in DI.
        /// </summary>
        public double XInDi
        {
            get
            {
                return _suggestedX;
            }

            set
            {
                _suggestedX = value;
                // Any write, even of an unchanged value, marks the result as adjusted.
                this.IsAdjusted = true;
            }
        }

        /// <summary>
        /// Gets or sets x-coordinate of the control to resize in inch.
        /// </summary>
        public double XInInches
        {
            get
            {
                return LengthUnitConverter.ConvertDiToInch(this.XInDi);
            }

            set
            {
                // Stored in device-independent units only; the inch value is converted again on
                // each read, so it may differ from the value set by rounding.
                this.XInDi = LengthUnitConverter.ConvertInchToDi(value);
                this.IsAdjusted = true;
            }
        }

        /// <summary>
        /// Gets or sets y-coordinate of the control to resize in DI.
        /// </summary>
        public double YInDi
        {
            get
            {
                return _suggestedY;
            }

            set
            {
                _suggestedY = value;
                this.IsAdjusted = true;
            }
        }

        /// <summary>
        /// Gets or sets y-coordinate of the control to resize in inch.
        /// </summary>
        public double YInInches
        {
            get
            {
                return LengthUnitConverter.ConvertDiToInch(this.YInDi);
            }

            set
            {
                this.YInDi = LengthUnitConverter.ConvertInchToDi(value);
                this.IsAdjusted = true;
            }
        }

        /// <summary>
        /// Gets or sets width of the control to resize in DI.
        /// </summary>
        public double WidthInDi
        {
            get
            {
                return _suggestedWidth;
            }

            set
            {
                _suggestedWidth = value;
                this.IsAdjusted = true;
            }
        }

        /// <summary>
        /// Gets or sets width of the control to resize in inch.
        /// </summary>
        public double WidthInInches
        {
            get
            {
                return LengthUnitConverter.ConvertDiToInch(this.WidthInDi);
            }

            set
            {
                this.WidthInDi = LengthUnitConverter.ConvertInchToDi(value);
                this.IsAdjusted = true;
            }
        }

        /// <summary>
        /// Gets or sets height of the control to resize in DI.
        /// </summary>
        public double HeightInDi
        {
            get
            {
                return _suggestedHeight;
            }

            set
            {
                _suggestedHeight = value;
                this.IsAdjusted = true;
            }
        }

        /// <summary>
        /// Gets or sets height of the control to resize in inch.
        /// </summary>
        public double HeightInInches
        {
            get
            {
                return LengthUnitConverter.ConvertDiToInch(this.HeightInDi);
            }

            set
            {
                this.HeightInDi = LengthUnitConverter.ConvertInchToDi(value);
                this.IsAdjusted = true;
            }
        }

        #endregion

        /// <summary>
        /// Return a string that describe the coordinations of interaction result.
        /// </summary>
        /// <returns>A string that describe the coordinations of interaction result.</returns>
        public override string ToString()
        {
            return "(X=" + _suggestedX.ToString()
                + ", Y=" + _suggestedY.ToString()
                + ", Width=" + _suggestedWidth.ToString()
                + ", Height=" + _suggestedHeight.ToString() + ")";
        }

        private static IUndoableCommand CreateResizeCommand(IMutableReportItemCtrlResizeResult newDimensions)
        {
            IRdlReportItemControl rdlReportItemControl = newDimensions.ResizedReportItemCtrl as IRdlReportItemControl;

            if (rdlReportItemControl == null)
            {
                if (Logger.IsErrorEnabled)
                {
                    Logger.Error("CreateResizeCommand() the report item ctrl in result is not a supported type: " +
                        (newDimensions.ResizedReportItemCtrl == null ? "null" : newDimensions.ResizedReportItemCtrl.GetType().ToString()));
                }

                return null;
            }

            TorriRa.RDL.ReportItem reportItem = rdlReportItemControl.RdlReportItem;

            IUndoableCommand resizeCommand = null;
            // A null direction flag on an axis means no resize in that direction, so that axis's
            // size is ignored even if it differs. Tolerant comparison keeps floating-point round
            // trips from producing commands that change nothing.
            bool isWidthChanged = newDimensions.IsResizingOnRightHalf != null && !ReportItemCtrlResizeMath.IsAlmostEqual(newDimensions.WidthInInches, reportItem.Width.Inches);
            bool isHeightChanged = newDimensions.IsResizingOnBottomHalf != null && !ReportItemCtrlResizeMath.IsAlmostEqual(newDimensions.HeightInInches, reportItem.Height.Inches);

            // Only the changed dimensions are passed; a null argument leaves that dimension as it
            // is.
            if (isWidthChanged || isHeightChanged)
            {
                // resize rdl item
                resizeCommand = ReportItemCommandFactory.Instance.CreateResizeCommand(
                    reportItem,
                    isHeightChanged ? (double?)newDimensions.HeightInInches : (double?)null,
                    isWidthChanged ? (double?)newDimensions.WidthInInches : (double?)null);
            }

            // Create the drag movement command
            MoveReportItemCommand moveCommand = null;
            // Top moves only when resizing from the top half, that is, when the flag is false; a
            // bottom-edge drag never moves the item.
            bool isTopChanged = newDimensions.IsResizingOnBottomHalf != null && !newDimensions.IsResizingOnBottomHalf.Value
                && !ReportItemCtrlResizeMath.IsAlmostEqual(newDimensions.YInInches, reportItem.Top.Inches);

            bool isLeftChanged = newDimensions.IsResizingOnRightHalf != null && !newDimensions.IsResizingOnRightHalf.Value
                && !ReportItemCtrlResizeMath.IsAlmostEqual(newDimensions.XInInches, reportItem.Left.Inches);

            if (isTopChanged || isLeftChanged)
            {
                // move rdl item
                moveCommand = new MoveReportItemCommand(reportItem);
                if (isTopChanged)
                {
                    moveCommand.NewTop = newDimensions.YInInches;
                }

                if (isLeftChanged)
                {
                    moveCommand.NewLeft = newDimensions.XInInches;
                }
            }

            if (moveCommand != null)
            {
                if (resizeCommand != null)
                {
                    // resize drag commands
                    CompositeCommand resizeInteractionCommand = new CompositeCommand(2);
                    resizeInteractionCommand.Add(moveCommand);
                    resizeInteractionCommand.Add(resizeCommand);

                    return resizeInteractionCommand;
                }
                else
                {
                    return moveCommand;
                }
            }
            else if (resizeCommand != null)
            {
                return resizeCommand;
            }
            else
            {
                // Nothing changed, no need to generate command
                return null;
            }
        }

        private static ILogger Logger
        {
            get
            {
                if (s_logger == null)
                {
                    return s_logger = BusinessLayer.SDK.GetLogger(typeof(MutableReportItemCtrlResizeResult));
                }

                return s_logger;
            }
        }
    }
}
