/*
 * Static helpers shared by the resize logic implementations, all working in Di units. The edge
 * helpers return a new SizeAndPosition with one edge moved by a delta. The Constrainted*Core
 * methods clamp a mutable resize result to optional minimum and maximum widths and heights, and
 * EnsureInContainer keeps it inside the width and height of the parent RDL element. Both kinds of
 * helper change the result they are given and return that same object; a result already marked
 * invalid is passed through unchanged. A null minimum or maximum means there is no bound on that
 * side.
 */
using System;
using System.Text;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using System.Windows;

using TorriRa.Logging;
using TorriRa.Common;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;
using TorriRa.Sdk;
using TorriRa.Sdk.Commands;
using TorriRa.UI.ValueConverters;
using TorriRa.UI.ReportControls;

namespace TorriRa.UI.InteractionLogic.ResizeImpl
{
    /// <summary>
    /// Provides functionality that can be used with various <see cref="IReportItemCtrlResizeLogicImpl"/>
    /// implementations.
    /// </summary>
    internal static class ReportItemCtrlResizeMath
    {
        /// <summary>
        /// These static fields are loaded once, when the type is first used. The resource strings
        /// become the adjustment reasons whenever a caller passes no reasons object.
        /// </summary>
        private static ILogger Logger = BusinessLayer.SDK.GetLogger(typeof(ReportItemCtrlResizeMath));
        private static string ParentBoundedGeneralizedReason = CommonResources.GetString("UIControl.InteractionLogic.ParentBoundedReportItemCtrlResizeLogic.GeneralizedReason");
        private static string ParentBoundedInTableMatrixCell = CommonResources.GetString("UIControl.InteractionLogic.ParentBoundedReportItemCtrlResizeLogic.InvalidOperationTableMatrixCell");
        private static string MinMaxConstraintsTooBig = CommonResources.GetString("UIControl.InteractionLogic.MinMaxConstraintsReportItemCtrlResizeLogic.TooBig");
        private static string MinMaxConstraintsTooSmall = CommonResources.GetString("UIControl.InteractionLogic.MinMaxConstraintsReportItemCtrlResizeLogic.TooSmall");

        /// <summary>
        /// The SizeAndPosition constructor takes Top, Left, Height, Width in that order. Dragging
        /// the left edge moves Left by the delta and shrinks Width by the same amount, so the right
        /// edge stays where it was: Left 1, Width 3, delta 0.5 gives Left 1.5, Width 2.5.
        /// </summary>
        public static SizeAndPosition<double> ApplyHorizontalDeltaFromLeft(SizeAndPosition<double> originalSize, double delta)
        {
            return new SizeAndPosition<double>(
                originalSize.Top,
                originalSize.Left + delta,
                originalSize.Height,
                originalSize.Width - delta);
        }

        /// <summary>
        /// Only Width changes, so the left edge stays fixed and the right edge moves by the delta.
        /// </summary>
        public static SizeAndPosition<double> ApplyHorizontalDeltaFromRight(SizeAndPosition<double> originalSize, double delta)
        {
            return new SizeAndPosition<double>(
                originalSize.Top,
                originalSize.Left,
                originalSize.Height,
                originalSize.Width + delta);
        }

        /// <summary>
        /// Top moves by the delta and Height shrinks by it, keeping the bottom edge fixed: Top 2,
        /// Height 4, delta -1 gives Top 1, Height 5.
        /// </summary>
        public static SizeAndPosition<double> ApplyVerticalDeltaFromTop(SizeAndPosition<double> originalSize, double delta)
        {
            return new SizeAndPosition<double>(
                originalSize.Top + delta,
                originalSize.Left,
                originalSize.Height - delta,
                originalSize.Width);
        }

        /// <summary>
        /// Only Height changes, so the top edge stays fixed.
        /// </summary>
        public static SizeAndPosition<double> ApplyVerticalDeltaFromBottom(SizeAndPosition<double> originalSize, double delta)
        {
            return new SizeAndPosition<double>(
                originalSize.Top,
                originalSize.Left,
                originalSize.Height + delta,
                originalSize.Width);
        }

        /// <summary>
        /// Only the height bounds apply here; the width bounds are accepted but ignored.
        /// </summary>
        public static IMutableReportItemCtrlResizeResult ConstraintedResizeFromTopCore(
            IMutableReportItemCtrlResizeResult input,
            double? minWidthInDi,
            double? minHeightInDi,
            double? maxWidthInDi,
            double? maxHeightInDi,
            IConstraintedResizeAdjustmentReasons reasons)
        {
            return ApplyHeightConstraintsFromTop(input, minHeightInDi, maxHeightInDi, reasons);
        }

        public static IMutableReportItemCtrlResizeResult ConstraintedResizeFromBottomCore(
            IMutableReportItemCtrlResizeResult input,
            double? minWidthInDi,
            double? minHeightInDi,
            double? maxWidthInDi,
            double? maxHeightInDi,
            IConstraintedResizeAdjustmentReasons reasons)
        {
            return ApplyHeightConstraintsFromBottom(input, minHeightInDi, maxHeightInDi, reasons);
        }

        public static IMutableReportItemCtrlResizeResult ConstraintedResizeFromLeftCore(
            IMutableReportItemCtrlResizeResult input,
            double? minWidthInDi,
            double? minHeightInDi,
            double? maxWidthInDi,
            double? maxHeightInDi,
            IConstraintedResizeAdjustmentReasons reasons)
        {
            return ApplyWidthConstraintsFromLeft(input, minWidthInDi, maxWidthInDi, reasons);
        }

        /// <summary>
        /// Only the width bounds apply here; the height bounds are accepted but ignored.
        /// </summary>
        public static IMutableReportItemCtrlResizeResult ConstraintedResizeFromRightCore(
            IMutableReportItemCtrlResizeResult input,
            double? minWidthInDi,
            double? minHeightInDi,
            double? maxWidthInDi,
            double? maxHeightInDi,
            IConstraintedResizeAdjustmentReasons reasons)
        {
            return ApplyWidthConstraintsFromRight(input, minWidthInDi, maxWidthInDi, reasons);
        }

        /// <summary>
        /// Height is clamped first and width second. If both break a bound, the width reason
        /// overwrites the height reason in AdjustmentReason.
        /// </summary>
        public static IMutableReportItemCtrlResizeResult ConstraintedResizeFromBottomRightCore(
            IMutableReportItemCtrlResizeResult input,
            double? minWidthInDi,
            double? minHeightInDi,
            double? maxWidthInDi,
            double? maxHeightInDi,
            IConstraintedResizeAdjustmentReasons reasons)
        {
            return ApplyWidthConstraintsFromRight(
                        ApplyHeightConstraintsFromBottom(input, minHeightInDi, maxHeightInDi, reasons),
                        minWidthInDi, maxWidthInDi, reasons);
        }

        public static IMutableReportItemCtrlResizeResult ConstraintedResizeFromBottomLeftCore(
            IMutableReportItemCtrlResizeResult input,
            double? minWidthInDi,
            double? minHeightInDi,
            double? maxWidthInDi,
            double? maxHeightInDi,
            IConstraintedResizeAdjustmentReasons reasons)
        {
            return ApplyWidthConstraintsFromLeft(
                    ApplyHeightConstraintsFromBottom(input, minHeightInDi, maxHeightInDi, reasons),
                    minWidthInDi, maxWidthInDi, reasons);
        }

        public static IMutableReportItemCtrlResizeResult ConstraintedResizeFromTopRightCore(
            IMutableReportItemCtrlResizeResult input,
            double? minWidthInDi,
            double? minHeightInDi,
            double? maxWidthInDi,
            double? maxHeightInDi,
            IConstraintedResizeAdjustmentReasons reasons)
        {
            return ApplyWidthConstraintsFromRight(
                    ApplyHeightConstraintsFromTop(input, minHeightInDi, maxHeightInDi, reasons),
                    minWidthInDi, maxWidthInDi, reasons);
        }

        public static IMutableReportItemCtrlResizeResult ConstraintedResizeFromTopLeftCore(
            IMutableReportItemCtrlResizeResult input,
            double? minWidthInDi,
            double? minHeightInDi,
            double? maxWidthInDi,
            double? maxHeightInDi,
            IConstraintedResizeAdjustmentReasons reasons)
        {
            return ApplyWidthConstraintsFromLeft(
                    ApplyHeightConstraintsFromTop(input, minHeightInDi, maxHeightInDi, reasons),
                    minWidthInDi, maxWidthInDi, reasons);
        }

        /// <summary>
        /// Clamps the width while keeping the right edge (X + Width) fixed, so X moves by the same
        /// amount the width changes.
        /// </summary>
        private static IMutableReportItemCtrlResizeResult ApplyWidthConstraintsFromLeft(IMutableReportItemCtrlResizeResult result,
            double? minWidthInDi, double? maxWidthInDi, IConstraintedResizeAdjustmentReasons reasons)
        {
            // nothing to do
            if (result.IsInvalidOperation)
            {
                return result;
            }

            // The minimum is checked first. Because the maximum is in an else branch, it is not
            // checked when the minimum was broken.
            if (IsGreaterThan(minWidthInDi, result.WidthInDi))
            {
                // For example, X 2, Width 0.5 and min 1 gives X 1.5 and Width 1; the right edge
                // stays at 2.5.
                result.XInDi += (result.WidthInDi - minWidthInDi.Value);
                result.WidthInDi = minWidthInDi.Value;
                result.AdjustmentReason = (reasons != null) ? reasons.ReasonStringForMinWidthViolation : MinMaxConstraintsTooSmall;
            }
            else if (IsLessThan(maxWidthInDi, result.WidthInDi))
            {
                // For example, Width 5 and max 4 give amountBy 1, so X moves right by 1 and Width
                // becomes 4.
                double amountBy = result.WidthInDi - maxWidthInDi.Value;
                result.XInDi += amountBy;
                result.WidthInDi -= amountBy;
                result.AdjustmentReason = (reasons != null) ? reasons.ReasonStringForMaxWidthViolation : MinMaxConstraintsTooBig;
            }

            return result;
        }

        /// <summary>
        /// Clamps only the width, so X and the left edge do not move.
        /// </summary>
        private static IMutableReportItemCtrlResizeResult ApplyWidthConstraintsFromRight(IMutableReportItemCtrlResizeResult result,
            double? minWidthInDi, double? maxWidthInDi, IConstraintedResizeAdjustmentReasons reasons)
        {
            // nothing to do
            if (result.IsInvalidOperation)
            {
                return result;
            }

            if (IsGreaterThan(minWidthInDi, result.WidthInDi))
            {
                result.WidthInDi = minWidthInDi.Value;
                result.AdjustmentReason = (reasons != null) ? reasons.ReasonStringForMinWidthViolation : MinMaxConstraintsTooSmall;
            }
            else if (IsLessThan(maxWidthInDi, result.WidthInDi))
            {
                result.WidthInDi = maxWidthInDi.Value;
                result.AdjustmentReason = (reasons != null) ? reasons.ReasonStringForMaxWidthViolation : MinMaxConstraintsTooBig;
            }

            return result;
        }

        /// <summary>
        /// The same as the width clamp from the left, on the vertical axis: the bottom edge (Y +
        /// Height) stays fixed while Y absorbs the change.
        /// </summary>
        private static IMutableReportItemCtrlResizeResult ApplyHeightConstraintsFromTop(IMutableReportItemCtrlResizeResult result,
            double? minHeightInDi, double? maxHeightInDi, IConstraintedResizeAdjustmentReasons reasons)
        {
            // nothing to do
            if (result.IsInvalidOperation)
            {
                return result;
            }

            if (IsGreaterThan(minHeightInDi, result.HeightInDi))
            {
                result.YInDi += (result.HeightInDi - minHeightInDi.Value);
                result.HeightInDi = minHeightInDi.Value;
                result.AdjustmentReason = (reasons != null) ? reasons.ReasonStringForMinHeightViolation : MinMaxConstraintsTooSmall;
            }
            else if (IsLessThan(maxHeightInDi, result.HeightInDi))
            {
                double amountBy = result.HeightInDi - maxHeightInDi.Value;
                result.YInDi += amountBy;
                result.HeightInDi -= amountBy;
                result.AdjustmentReason = (reasons != null) ? reasons.ReasonStringForMaxHeightViolation : MinMaxConstraintsTooBig;
            }

            return result;
        }

        /// <summary>
        /// Clamps only the height, so Y and the top edge do not move.
        /// </summary>
        private static IMutableReportItemCtrlResizeResult ApplyHeightConstraintsFromBottom(IMutableReportItemCtrlResizeResult result,
            double? minHeightInDi, double? maxHeightInDi, IConstraintedResizeAdjustmentReasons reasons)
        {
            // nothing to do
            if (result.IsInvalidOperation)
            {
                return result;
            }

            if (IsGreaterThan(minHeightInDi, result.HeightInDi))
            {
                result.HeightInDi = minHeightInDi.Value;
                result.AdjustmentReason = (reasons != null) ? reasons.ReasonStringForMinHeightViolation : MinMaxConstraintsTooSmall;
            }
            else if (IsLessThan(maxHeightInDi, result.HeightInDi))
            {
                result.HeightInDi = maxHeightInDi.Value;
                result.AdjustmentReason = (reasons != null) ? reasons.ReasonStringForMaxHeightViolation : MinMaxConstraintsTooBig;
            }

            return result;
        }

        /// <summary>
        /// A null flag for the bottom or right half is treated the same as true. Width is enforced
        /// before height, and a result that is already invalid, or whose container has no size, is
        /// returned as it is.
        /// </summary>
        public static IMutableReportItemCtrlResizeResult EnsureInContainer(IMutableReportItemCtrlResizeResult result,
            bool? isResizingOnBottomHalf, bool? isResizingOnRightHalf)
        {
            // nothing to do if user had an invalid operation or one that results in
            // a zero width/height
            if (result.IsInvalidOperation)
            {
                return result;
            }

            // An unsupported control type is logged and returned unchanged; it is not marked
            // invalid.
            IRdlReportItemControl reportItemCtrl = result.ResizedReportItemCtrl as IRdlReportItemControl;
            if(reportItemCtrl == null)
            {
                if(Logger.IsErrorEnabled)
                {
                    Logger.Error("EnsureInContainer() the report item ctrl in result is " +
                        "not a supported type: " + ((result.ResizedReportItemCtrl != null) ? result.ResizedReportItemCtrl.GetType().ToString() : "null"));
                }
                return result;
            }

            // a check to see if our RDL interpretation is causing a negative width/height
            // this causes the designer to show the control at the wrong size and position (the extremes)
            if (reportItemCtrl.RdlReportItem.Width.Size < 0 || reportItemCtrl.RdlReportItem.Height.Size < 0)
            {
                // A negative size in the RDL makes the operation invalid for any control except
                // LineControl; a line goes on to the container checks.
                if(!(result.ResizedReportItemCtrl is LineControl))
                {
                    result.IsInvalidOperation = true;
                    result.AdjustmentReason = CommonResources.GetString("UIControl.ReportItemCtrlResizeMath.RDLHasNegativeValueAndNotALine");
                    return result;
                }
            }

            // we don't allow resizing something in a matrix/table cell; parent wouldn't know about the change
            if (InteractionLogicUtils.IsInTableMatrixCell(reportItemCtrl))
            {
                // Resizes inside a table or matrix cell are always rejected, whatever the size.
                result.IsInvalidOperation = true;
                result.AdjustmentReason = ParentBoundedInTableMatrixCell;
                return result;
            }

            RDLSize containerWidth;
            RDLSize containerHeight;

            bool isAdjusted = false;
            // GetContainerSize may leave either dimension null, and a null dimension is skipped
            // below.
            GetContainerSize(reportItemCtrl, out containerWidth, out containerHeight);

            // Enforce width (when there is a container to enforce on)
            if (containerWidth != null)
            {
                double containerWidthInDi = LengthUnitConverter.ConvertToDi(containerWidth);
                if(result.WidthInDi >= 0)
                {
                    // Right edge past the container: resizing from the right trims the width, and
                    // resizing from the left shifts X. For example, with a container of 10, X 8
                    // and Width 4, the right side gives Width 2 and the left side gives X 6.
                    if(IsDiGreaterThan(result.XInDi + result.WidthInDi, containerWidthInDi))
                    {
                        if(isResizingOnRightHalf == null || (bool)isResizingOnRightHalf)
                        {
                            // each of these would work; I'm doing the one that doesn't change X
                            result.WidthInDi = containerWidthInDi - result.XInDi;
                        }
                        else
                        {
                            result.XInDi = containerWidthInDi - result.WidthInDi;
                        }
                        isAdjusted = true;
                    }

                    // X is checked after the right-edge fix, so on a left-half resize the shift at
                    // 690 can still leave X negative and be corrected here.
                    if (result.XInDi < 0)
                    {
                        if(isResizingOnRightHalf == null || (bool)isResizingOnRightHalf)
                        {
                            // this means we're making the outlined box wider
                            // and the top left corner is beyond the container
                            // ex: Left=-1, Width=4 means this ctrl will start occupying
                            // 1 inch of space outside the container
                            Logger.Error("EnsureInContainer() cannot fix this case yet: positive width, resizing on right side" +
                                " when Left is negative (" + result.XInDi + ")");
                        }
                        else
                        {
                            // ex: WidthInDi = 4, XInDi = -1:
                            // new width will be 3, new location x will be 0
                            result.WidthInDi += result.XInDi;
                            result.XInDi = 0;
                            isAdjusted = true;
                        }
                    }
                }
                else
                {
                    // WidthInDi is negative
                    if(IsDiGreaterThan(result.XInDi, containerWidthInDi))
                    {
                        // With a negative width, X is the right end and the box reaches left to X
                        // + Width. For example, with a container of 10, X 12 and Width -5, the
                        // result is X 10 and Width -3, and the left end stays at 7. Only a
                        // right-half or unspecified resize is corrected.
                        if(isResizingOnRightHalf == null || (bool)isResizingOnRightHalf)
                        {
                            double origXInDi = result.XInDi;
                            result.XInDi = containerWidthInDi;
                            result.WidthInDi += (origXInDi - containerWidthInDi);
                            isAdjusted = true;
                        }
                    }

                    // (deltaX < -width) == (deltaX + width < 0))
                    if (IsDiLessThan(result.XInDi, -result.WidthInDi))
                    {
                        if (isResizingOnRightHalf == null || (bool)isResizingOnRightHalf)
                        {
                            result.WidthInDi = -result.XInDi;
                        }
                        else
                        {
                            result.WidthInDi = -result.XInDi;
                        }
                        isAdjusted = true;
                    }
                }
            }

            // Enforce height
            if (containerHeight != null)
            {
                // The same rules as for width, on the vertical axis, with Y and Height and the
                // bottom-half flag in place of the right-half flag.
                double containerHeightInDi = LengthUnitConverter.ConvertToDi(containerHeight);
                if(result.HeightInDi >= 0)
                {
                    if(IsDiGreaterThan(result.YInDi + result.HeightInDi, containerHeightInDi))
                    {
                        if(isResizingOnBottomHalf == null || (bool)isResizingOnBottomHalf)
                        {
                            result.HeightInDi = containerHeightInDi - result.YInDi;
                        }
                        else
                        {
                            result.YInDi = containerHeightInDi - result.HeightInDi;
                        }
                        isAdjusted = true;
                    }

                    if (result.YInDi < 0)
                    {
                        if(isResizingOnBottomHalf == null || (bool)isResizingOnBottomHalf)
                        {
                            Logger.Error("EnsureInContainer() cannot fix this case: positive height, resizing on bottom half" +
                                " when Top is negative (" + result.YInDi + ")");
                        }
                        else
                        {
                            result.HeightInDi += result.YInDi;
                            result.YInDi = 0;
                            isAdjusted = true;
                        }
                    }
                }
                else
                {
                    // HeightInDi is negative
                    if (IsDiGreaterThan(result.YInDi, containerHeightInDi))
                    {
                        if(isResizingOnBottomHalf == null || (bool)isResizingOnBottomHalf)
                        {
                            double origYInDi = result.YInDi;
                            result.YInDi = containerHeightInDi;
                            result.HeightInDi += (origYInDi - containerHeightInDi);
                            isAdjusted = true;
                        }
                    }

                    // (deltaY < -height) == (deltaY + height < 0))
                    if (IsDiLessThan(result.YInDi, -result.HeightInDi))
                    {
                        if (isResizingOnBottomHalf == null || (bool)isResizingOnBottomHalf)
                        {
                            result.HeightInDi = -result.YInDi;
                        }
                        else
                        {
                            result.HeightInDi = -result.YInDi;
                        }
                        isAdjusted = true;
                    }
                }
            }

            if(isAdjusted)
            {
                // When any container fix was made, this one general reason replaces whatever
                // reason the min/max constraint step set earlier.
                result.AdjustmentReason = ParentBoundedGeneralizedReason;
            }

            return result;
        }

        /// <summary>
        /// Determines if two <see langword="double"/> values are "almost" (within 0.005)
        /// equal to each other.
        /// </summary>
        public static bool IsAlmostEqual(double a, double b)
        {
            // The difference must be strictly below 0.005, so values exactly 0.005 apart are not
            // almost equal.
            return (System.Math.Abs(a - b) < 0.005);
        }

        public static bool IsDiGreaterThan(double a, double b)
        {
            // Both values are rounded to 3 decimals before comparing, so tiny floating-point
            // leftovers do not count as a difference: 10.0004 is not greater than 10.
            return System.Math.Round(a, 3) > System.Math.Round(b, 3);
        }

        public static bool IsDiLessThan(double a, double b)
        {
            return System.Math.Round(a, 3) < System.Math.Round(b, 3);
        }

        /// <summary>
        /// The container is the grandparent of the RDL item. A report item gives its own width and
        /// height, and a region gives the owner report's width with the region's height. Any other
        /// container type leaves both sizes null.
        /// </summary>
        private static void GetContainerSize(IRdlReportItemControl reportItemCtrl, out RDLSize containerWidth, out RDLSize containerHeight)
        {
            containerWidth = containerHeight = null;

            RDL.ReportItem rdlRi = reportItemCtrl.RdlReportItem;
            if (rdlRi.ParentElement == null)
            {
                // nothing to ensure if this move resulted in the item being removed
                return;
            }

            IReportLink container = rdlRi.ParentElement.ParentElement;

            if(container == null)
            {
                // nothing to ensure if this move resulted in the item being removed
                return;
            }

            // target container should be IRdlReportItemContainer; use Region for Width
            RDL.ReportItem reportItemContainer = container as RDL.ReportItem;
            if (reportItemContainer != null)
            {
                containerWidth = reportItemContainer.Width;
                containerHeight = reportItemContainer.Height;
                return;
            }

            IRdlReportRegion rdlRegion = container as IRdlReportRegion;
            if (rdlRegion != null)
            {
                containerWidth = rdlRegion.OwnerReport.Width;
                containerHeight = rdlRegion.Height;
            }
        }

        /// <summary>
        /// this provides the same functionality as the data/SQL type of null comparison.
        /// if a is null, returns false even if b is 0 or negative; if a is not null 
        /// and compared to b, it returns whether a > b
        /// this allows the code to be able to add in constraints as needed
        /// </summary>
        /// <returns>
        /// if(<paramref name="a"/> == null) then return false;
        /// otherwise return whether <paramref name="a"/> > <paramref name="b"/>.
        /// </returns>
        private static bool IsGreaterThan(double? a, double b)
        {
            // A null bound is never greater, so a missing minimum never triggers a clamp.
            return ((a != null) && (a > b));
        }

        /// <summary>
        /// this provides the same functionality as the data/SQL type of null comparison.
        /// if a is null, returns false even if b is 100 or positive; if a is not null 
        /// and compared to b, it returns whether a &lt; b
        /// this allows the code to be able to add in constraints as needed
        /// </summary>
        private static bool IsLessThan(double? a, double b)
        {
            // A null bound is never less, so a missing maximum never triggers a clamp.
            return ((a != null) && (a < b));
        }

    }
}
