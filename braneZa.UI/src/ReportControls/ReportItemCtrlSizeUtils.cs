/*
 * Measures report items and regions in inches for laying out and resizing report controls. Sizes
 * come from one of two places: the RDL definition (Top, Left, Width, Height of tables, matrices,
 * lines and regions), or the rendered WPF element's ActualWidth/ActualHeight converted from
 * device-independent units. TryRetrieveSize and RetrieveReportItemSize dispatch on the control's
 * runtime type. The two shrink-limit finders call them for each child of a container to find which
 * child stops the container from shrinking. A set of first/last helpers picks boundary rows,
 * columns and groupings of tables and matrices, returning null for empty collections.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using TorriRa.Sdk;
using TorriRa.UI.ValueConverters;
using TorriRa.RDL;
using TorriRa.BusinessLayer.Report;


namespace TorriRa.UI.ReportControls
{
    /// <summary>
    /// Utility class to retrieve Sizes of controls.
    /// </summary>
    internal static class ReportItemCtrlSizeUtils
    {
        /// <summary>
        /// Shared logger for every method here; the IsErrorEnabled/IsInfoEnabled guards skip
        /// building concatenated messages when that level is off.
        /// </summary>
        private static TorriRa.Logging.ILogger Logger = TorriRa.BusinessLayer.SDK.GetLogger(typeof(ReportItemCtrlSizeUtils));
        /// <summary>
        /// Checks for a report item control first, then a region control, so an object that is both
        /// is measured as an item. A region gets position (0, 0), its report's width and its own
        /// height. Any other object, including null, makes both 'as' casts yield null, so the
        /// method returns false with SizeAndPosition.Zero.
        /// </summary>
        public static bool TryRetrieveSize(object param, out SizeAndPosition<double> sizeAndPositionInInches)
        {
            IRdlReportItemControl reportItemCtrl = param as IRdlReportItemControl;
            if (null != reportItemCtrl)
            {                
                sizeAndPositionInInches = RetrieveReportItemSize(reportItemCtrl);
                return true;
            }
            ReportRegionBase region = param as ReportRegionBase;
            if (null != region)
            {                
                sizeAndPositionInInches = RetrieveReportRegionSize(region.RDLReportRegion);
                return true;
            }
            sizeAndPositionInInches = SizeAndPosition<double>.Zero;
            return false;
        }


        /// <summary>
        /// Given the report item control, calculate (left, top) wrt region in device independent unit.
        /// It uses ancestor transform. 
        /// Consider the global positions:
        /// (global)
        ///      (0, 0)   (Left, Top)
        ///        |       |
        ///        v       v
        ///      +----------------+--------------------------+
        ///      |    <- Left ->  |                          |
        ///      |    Top ^       |                          |
        ///      |        |  +-----------+                   |
        ///      |        |  |           |                   |
        ///      |        v  |           |                   |
        ///      --------------           |                   |         
        ///      |           |           |                   |
        ///      |           |           |                   |
        ///      |           |           |                   |
        ///      |           +-----------+                   |
        ///      |                       |                   |
        ///      |                       |                   |
        ///      |                       |                   |
        ///      +-----------------------+                   |
        ///      |                                           |
        ///      |                                           |
        ///      |                                           |
        ///      |                                           |
        ///      |                                           |
        ///      +-------------------------------------------+
        ///      
        /// The report region control's global position is (0, 0).
        /// 
        /// </summary>
        public static void CalculateTopLeftWrtRegionInDi(IRdlReportItemControl reportItemCtrl, ReportRegionBase region, out double topInDi, out double leftInDi)
        {
            // Outputs start at 0 so that every early return below leaves the caller with the
            // region origin rather than unassigned values.
            topInDi = 0;
            leftInDi = 0;
            if (null == reportItemCtrl || null == region)
            {
                Logger.Error("CalculateTopLeftWrtReportInDi() parameter is null...");
                return;
            }

            // A control that is not a FrameworkElement has no visual transform to the region, so
            // the outputs stay at (0, 0).
            FrameworkElement reportItemCtrlAsFrameworkElement = reportItemCtrl as FrameworkElement;
            if (null == reportItemCtrlAsFrameworkElement)
            {
                if (Logger.IsErrorEnabled)
                {
                    Logger.Error("CalculateTopLeftWrtReportInDi() report item ctrl is not a FrameworkElement; it's a " + reportItemCtrl.GetType().ToString());
                }
                return;
            }

            // Maps the control's coordinate space into the region's; WPF throws
            // InvalidOperationException here when region is not an ancestor of the control in the
            // visual tree, and this method does not catch it.
            GeneralTransform transform = reportItemCtrlAsFrameworkElement.TransformToAncestor(region);
            if (null == transform)
            {
                if (Logger.IsErrorEnabled)
                {
                    Logger.Error("CalculateTopLeftWrtReportInDi() failed to get transform from report ctrl to " + reportItemCtrl.GetType().ToString());
                }
                return;
            }

            // Transforming the control's local origin gives its top-left corner in region
            // coordinates; e.g. a control offset 48 DI right and 24 DI down inside the region
            // yields p = (48, 24).
            Point p = transform.Transform(new Point(0, 0));

            topInDi = p.Y;
            leftInDi = p.X;

            // The 'as' yields null for non-line controls, and the helper then leaves both values
            // unchanged.
            LineCtrlSizeNegativeHeightWidthAdjustment(reportItemCtrl as LineControl, ref leftInDi, ref topInDi);            

            if (Logger.IsInfoEnabled)
            {
                Logger.Info("CalculateTopLeftWrtReportInDi() output = (" + leftInDi + ", " + topInDi + ")");
            }
        }        


        /// <summary>
        /// Packs the values in the SizeAndPosition constructor order (top, left, height, width);
        /// height comes before width here, unlike the out-parameter order of the overload it calls.
        /// </summary>
        public static SizeAndPosition<double> RetrieveReportItemSize(IRdlReportItemControl reportItemCtrl)
        {
            double topInInches;
            double leftInInches;
            double widthInInches;
            double heightInInches;

            RetrieveReportItemSize(reportItemCtrl, out topInInches, out leftInInches, out widthInInches, out heightInInches);
            return new SizeAndPosition<double>(topInInches, leftInInches, heightInInches, widthInInches);
        }


        /// <summary>
        /// Static overload resolution picks this overload for an interface-typed argument, so it
        /// re-dispatches on the runtime type. Tables and matrices are measured from their RDL
        /// definitions. A control that is the single child of a ReportItemsHost takes the host's
        /// full rendered size at (0, 0). Everything else falls through to
        /// DefaultRetrieveReportItemSize.
        /// </summary>
        public static void RetrieveReportItemSize(IRdlReportItemControl reportItemCtrl, out double topInInches, out double leftInInches, out double widthInInches, out double heightInInches)
        {
            TableControl tableCtrl = reportItemCtrl as TableControl;
            if (null != tableCtrl)
            {
                RetrieveReportItemSize(tableCtrl.RdlTable, out topInInches, out leftInInches, out widthInInches, out heightInInches);
                return;
            }
            MatrixControl matrixCtrl = reportItemCtrl as MatrixControl;
            if (null != matrixCtrl)
            {
                RetrieveReportItemSize(matrixCtrl.RdlMatrix, out topInInches, out leftInInches, out widthInInches, out heightInInches);
                return;
            }

            FrameworkElement reportItemCtrlAsFe = reportItemCtrl as FrameworkElement;
            if (null != reportItemCtrlAsFe)
            {
                // Parent is the logical parent; controls not hosted directly by a ReportItemsHost
                // skip this branch.
                ReportItemsHost host = reportItemCtrlAsFe.Parent as ReportItemsHost;
                if (null != host && ReportItemsHostBehavior.SingleChild == host.ReportItemsHostBehavior)
                {
                    topInInches = 0; leftInInches = 0;
                    // Uses the host's rendered size, so the result is 0 if the host has not been
                    // laid out yet.
                    widthInInches = LengthUnitConverter.ConvertDiToInch(host.ActualWidth);
                    heightInInches = LengthUnitConverter.ConvertDiToInch(host.ActualHeight);
                    return;
                }
            }



            DefaultRetrieveReportItemSize(reportItemCtrl, out topInInches, out leftInInches, out widthInInches, out heightInInches);
        }


        /// <summary>
        /// Compile-time typed shortcut that goes straight to the RDL table definition without the
        /// runtime type checks.
        /// </summary>
        public static void RetrieveReportItemSize(TableControl tableCtrl, out double topInInches, out double leftInInches, out double widthInInches, out double heightInInches)
        {
            RetrieveReportItemSize(tableCtrl.RdlTable, out topInInches, out leftInInches, out widthInInches, out heightInInches);
        }

        public static void RetrieveReportItemSize(MatrixControl matrixCtrl, out double topInInches, out double leftInInches, out double widthInInches, out double heightInInches)
        {
            RetrieveReportItemSize(matrixCtrl.RdlMatrix, out topInInches, out leftInInches, out widthInInches, out heightInInches);
        }

        /// <summary>
        /// Reads the stored RDL geometry, not the rendered size, so a table is reported at its
        /// defined size whatever its on-screen extent.
        /// </summary>
        public static void RetrieveReportItemSize(Table reportTable, out double topInInches, out double leftInInches, out double widthInInches, out double heightInInches)
        {
            topInInches = reportTable.Top.Inches;
            leftInInches = reportTable.Left.Inches;
            widthInInches = reportTable.Width.Inches;
            heightInInches = reportTable.Height.Inches;
        }

        /// <summary>
        /// Same as the Table overload, for a matrix definition; the RDL qualifier separates it from
        /// System.Windows.Media.Matrix, which is also in scope.
        /// </summary>
        public static void RetrieveReportItemSize(RDL.Matrix reportMatrix, out double topInInches, out double leftInInches, out double widthInInches, out double heightInInches)
        {
            topInInches = reportMatrix.Top.Inches;
            leftInInches = reportMatrix.Left.Inches;
            widthInInches = reportMatrix.Width.Inches;
            heightInInches = reportMatrix.Height.Inches;
        }



        /// <summary>
        /// The region itself supplies only the height; the width is the owning report's width. The
        /// cast to ReportLink throws InvalidCastException for a region that is not a ReportLink. A
        /// null region is logged and leaves both outputs at 0.
        /// </summary>
        public static void RetrieveReportRegionSize(IRdlReportRegion region, out double widthInInches, out double heightInInches)
        {
            widthInInches = 0.0;
            heightInInches = 0.0;

            if (null == region)
            {
                Logger.Error("RetrieveReportBodySize() rdlBody is null");
                return;
            }

            widthInInches = ((ReportLink)region).OwnerReport.Width.Inches;
            heightInInches = region.Height.Inches;
        }

        /// <summary>
        /// Regions are placed at (0, 0), matching CalculateTopLeftWrtRegionInDi's convention that
        /// the region's origin is the reference point.
        /// </summary>
        public static SizeAndPosition<double> RetrieveReportRegionSize(IRdlReportRegion rdlRegion)
        {
            double widthInInches;
            double heightInInches;
            RetrieveReportRegionSize(rdlRegion, out widthInInches, out heightInInches);
            return new SizeAndPosition<double>(0, 0, heightInInches, widthInInches);
        }

        /// <summary>
        /// Searches from the bottom of the table upward and returns the last row of the first
        /// non-empty section. The order is: table footer, group footers from index 0 upward,
        /// details, group headers from the last index down, then table header. Example: with an
        /// empty table footer and groups [G0, G1] where only G1's footer has rows, G1's last footer
        /// row is returned. Returns null only when every section is empty.
        /// </summary>
        public static TableRow GetLastRow(Table table)
        {
            if (table.Footer.TableRows.Count > 0)
            {
                return table.Footer.TableRows[table.Footer.TableRows.Count-1];
            }
            for (int i = 0; i < table.TableGroups.Count; i++)
            {
                if (table.TableGroups[i].Footer.TableRows.Count > 0)
                {
                    TableGroup grp = table.TableGroups[i];
                    TableHeaderFooter grpFtr = grp.Footer;
                    return grpFtr.TableRows[grpFtr.TableRows.Count - 1];
                }
            }
            if (table.Details.TableRows.Count > 0)
            {
                return table.Details.TableRows[table.Details.TableRows.Count - 1];
            }
            for (int i = table.TableGroups.Count - 1; 0 <= i; i--)
            {
                if (table.TableGroups[i].Header.TableRows.Count > 0)
                {
                    TableGroup grp = table.TableGroups[i];
                    TableHeaderFooter grpHdr = grp.Header;
                    return grpHdr.TableRows[grpHdr.TableRows.Count - 1];
                }
            }
            if (table.Header.TableRows.Count > 0)
            {
                return table.Header.TableRows[table.Header.TableRows.Count - 1];
            }
            return null;
        }


        /// <summary>
        /// Mirror of GetLastRow, searching from the top. The order is: table header, group headers
        /// from index 0 upward, details, group footers from the last index down, then table footer.
        /// It returns the first row of the first non-empty section, or null when all are empty.
        /// </summary>
        public static TableRow GetFirstRow(Table table)
        {
            if (table.Header.TableRows.Count > 0)
            {
                return table.Header.TableRows[0];
            }
            for (int i = 0; i < table.TableGroups.Count; i++)
            {
                if (table.TableGroups[i].Header.TableRows.Count > 0)
                {
                    return table.TableGroups[i].Header.TableRows[0];
                }
            }
            if (table.Details.TableRows.Count > 0)
            {
                return table.Details.TableRows[0];
            }
            for (int i = table.TableGroups.Count - 1; 0 <= i; i--)
            {
                if (table.TableGroups[i].Footer.TableRows.Count > 0)
                {
                    return table.TableGroups[i].Footer.TableRows[0];
                }
            }
            if (table.Footer.TableRows.Count > 0)
            {
                return table.Footer.TableRows[0];
            }
            return null;
        }


        /// <summary>
        /// Returns null rather than indexing out of range when the table has no columns.
        /// </summary>
        public static TableColumn GetLastColumn(Table table)
        {
            int cnt = table.TableColumns.Count;
            if (0 >= cnt)
            {
                return null;
            }
            return table.TableColumns[cnt - 1];
        }

        public static TableColumn GetFirstColumn(Table table)
        {
            if (0 >= table.TableColumns.Count)
            {
                return null;
            }
            return table.TableColumns[0];
        }

        /// <summary>
        /// Like the table helpers, each matrix first/last accessor below returns null on an empty
        /// collection instead of throwing.
        /// </summary>
        public static RowGrouping GetLastRowGrouping(RDL.Matrix matrix)
        {
            int cnt = matrix.RowGroupings.Count;
            if (0 >= cnt)
            {
                return null;
            }
            return matrix.RowGroupings[cnt - 1];
        }

        public static RowGrouping GetFirstRowGrouping(RDL.Matrix matrix)
        {
            if (0 >= matrix.RowGroupings.Count)
            {
                return null;
            }
            return matrix.RowGroupings[0];
        }

        public static ColumnGrouping GetLastColumnGrouping(RDL.Matrix matrix)
        {
            int cnt = matrix.ColumnGroupings.Count;
            if (0 >= cnt)
            {
                return null;
            }
            return matrix.ColumnGroupings[cnt - 1];
        }

        public static ColumnGrouping GetFirstColumnGrouping(RDL.Matrix matrix)
        {
            if (0 >= matrix.ColumnGroupings.Count)
            {
                return null;
            }
            return matrix.ColumnGroupings[0];
        }

        /// <summary>
        /// These use the matrix's MatrixRows and MatrixColumns, which are separate collections from
        /// the row and column groupings above.
        /// </summary>
        public static MatrixRow GetLastRow(RDL.Matrix matrix)
        {
            int cnt = matrix.MatrixRows.Count;
            if (0 >= cnt)
            {
                return null;
            }
            return matrix.MatrixRows[cnt - 1];
        }

        public static MatrixRow GetFirstRow(RDL.Matrix matrix)
        {
            if (0 >= matrix.MatrixRows.Count)
            {
                return null;
            }
            return matrix.MatrixRows[0];
        }

        public static MatrixColumn GetLastColumn(RDL.Matrix matrix)
        {
            int cnt = matrix.MatrixColumns.Count;
            if (0 >= cnt)
            {
                return null;
            }
            return matrix.MatrixColumns[cnt - 1];
        }

        public static MatrixColumn GetFirstColumn(RDL.Matrix matrix)
        {
            if (0 >= matrix.MatrixColumns.Count)
            {
                return null;
            }
            return matrix.MatrixColumns[0];
        }

        /// <summary>
        /// Checks the container's runtime type in order (region, then ReportItem, then
        /// RDLOneItemContainer), and the first match wins. Any other container type leaves both
        /// outputs at 0 without logging anything.
        /// </summary>
        public static void RetrieveReportItemContainerSize(IReportItemContainer container, out double widthInInch, out double heightInInch)
        {
            widthInInch = 0;
            heightInInch = 0;
            if (null == container)
            {
                // Null is thrown on here, whereas the region and shrink-limit methods log a null
                // argument and return.
                throw new ArgumentNullException("container cannot be null!");
            }

            IRdlReportRegion rdlReportRegion = container as IRdlReportRegion;
            if (null != rdlReportRegion)
            {
                RetrieveReportRegionSize(rdlReportRegion, out widthInInch, out heightInInch);
                return;
            }

            ReportItem reportItem = container as ReportItem;
            if (null != reportItem)
            {
                widthInInch = reportItem.Width.Inches;
                heightInInch = reportItem.Height.Inches;
                return;
            }
            RDLOneItemContainer oneItemContainer = container as RDLOneItemContainer;
            if (null != oneItemContainer)
            {
                widthInInch = oneItemContainer.ReadOnlyWidth.Inches;
                heightInInch = oneItemContainer.ReadOnlyHeight.Inches;
                return;
            }             
        }

        /// <summary>
        /// Walks the container's children, and recursively their nested containers, to find the
        /// child whose minimum size most restricts shrinking, separately for width and height. A
        /// child's ratio is its minimum size over its current size, so 1 means it cannot shrink at
        /// all. The highest ratio wins, and the search stops early once both directions reach 1.
        /// Returns true when a limiting child was found in either direction.
        /// </summary>
        public static bool FindRecursiveShrinkLimitingChildCtrl(IReportItemContainerControl containerCtrl, out IRdlReportItemControl horizontalLimitingChildCtrl, out double horizontalLimitingChildShrinkableRatio, out IRdlReportItemControl verticalLimitingChildCtrl, out double verticalLimitingChildShrinkableRatio)
        {
            horizontalLimitingChildShrinkableRatio = 0;
            verticalLimitingChildShrinkableRatio = 0;
            horizontalLimitingChildCtrl = null;
            verticalLimitingChildCtrl = null;

            if (null == containerCtrl)
            {
                Logger.Error("FindRecursiveShrinkLimitingChildCtrl() param container is null");
                return false;
            }
            // A non-null SingleReportItemParent marks a container that is a table or matrix cell,
            // which this search excludes entirely.
            if (null != containerCtrl.SingleReportItemParent)
            {
                Logger.Info("FindRecursiveShrinkLimitingChildCtrl() ignoring table / matrix cell");
                return false;
            }

            RDL.ReportItems items = containerCtrl.ReportItemCollection;
            if (null == items)
            {
                Logger.Info("FindRecursiveShrinkLimitingChildCtrl() report item collection is null...?");
                return false;
            }


            Dictionary<RDL.ReportItem, FrameworkElement> map = containerCtrl.ReportItemToControlMap;

            foreach (RDL.ReportItem reportItem in items)
            {
                if (null == reportItem)
                {
                    continue;
                }
                // Tables and matrices are neither measured nor recursed into.
                if (reportItem is RDL.Table || reportItem is RDL.Matrix)
                {
                    Logger.Info("FindRecursiveShrinkLimitingChildCtrl() ignoring table / matrix");
                    continue;
                }        
                FrameworkElement fe = null;
                IRdlReportItemControl childCtrl = null;
                // If the item has no control in the map, fe stays null, so both the measurement
                // and the recursion below are skipped.
                if (map.TryGetValue(reportItem, out fe))
                {
                    if (null != (childCtrl = fe as IRdlReportItemControl))
                    {
                        if (childCtrl.MinWidthInDiUnits != null || childCtrl.MinHeightInDiUnits != null)
                        {
                            SizeAndPosition<double> curCtrlSize = RetrieveReportItemSize(childCtrl);
                            
                            if (null != childCtrl.MinWidthInDiUnits)
                            {
                                double childMinWidthInInches = LengthUnitConverter.ConvertDiToInch(childCtrl.MinWidthInDiUnits.Value);
                                // A child already at or below its minimum gets ratio 1 and takes
                                // the slot unconditionally, even over an earlier child that also
                                // had 1.
                                if (curCtrlSize.Width <= childMinWidthInInches)
                                {
                                    horizontalLimitingChildShrinkableRatio = 1;
                                    horizontalLimitingChildCtrl = childCtrl;
                                }
                                else
                                {
                                    // Example: a minimum of 1.5 in over a current width of 2 in
                                    // gives 0.75, which replaces the current pick only if larger.
                                    // Abs keeps the ratio positive when the current width is
                                    // negative, as a line's RDL width can be.
                                    double ratioCanBeShrunk = Math.Abs(childMinWidthInInches / curCtrlSize.Width);
                                    if (null == horizontalLimitingChildCtrl || ratioCanBeShrunk > horizontalLimitingChildShrinkableRatio)
                                    {
                                        horizontalLimitingChildShrinkableRatio = ratioCanBeShrunk;
                                        horizontalLimitingChildCtrl = childCtrl;
                                    }                            
                                }
                            }
                            if (null != childCtrl.MinHeightInDiUnits)
                            {
                                double childMinHeightInInches = LengthUnitConverter.ConvertDiToInch(childCtrl.MinHeightInDiUnits.Value);
                                if (curCtrlSize.Height <= childMinHeightInInches)
                                {
                                    verticalLimitingChildShrinkableRatio = 1;
                                    verticalLimitingChildCtrl = childCtrl;
                                }
                                else
                                {
                                    double ratioCanBeShrunk = Math.Abs(childMinHeightInInches / curCtrlSize.Height);
                                    if (null == verticalLimitingChildCtrl || ratioCanBeShrunk > verticalLimitingChildShrinkableRatio)
                                    {
                                        verticalLimitingChildShrinkableRatio = ratioCanBeShrunk;
                                        verticalLimitingChildCtrl = childCtrl;
                                    }                                 
                                }                         
                            }
                            // No ratio can exceed the 1 reached in both directions, so the
                            // remaining children are not examined.
                            if (1 <= horizontalLimitingChildShrinkableRatio && 1 <= verticalLimitingChildShrinkableRatio)
                            {
                                break;
                            }
                        }                        
                    }                    
                }
                // Recursion runs for any mapped child that is itself a container, whether or not
                // it has minimum sizes, so deeply nested children can limit the outer container.
                IReportItemContainerControl childContainerCtrl = fe as IReportItemContainerControl;
                if (null != childContainerCtrl)
                {
                    double childHorizontalLimitingChildShrinkableRatio = 0;
                    double childVerticalLimitingChildShrinkableRatio = 0;
                    IRdlReportItemControl childHorizontalLimitingChildCtrl = null;
                    IRdlReportItemControl childVerticalLimitingChildCtrl = null;
                    if (FindRecursiveShrinkLimitingChildCtrl(childContainerCtrl, out childHorizontalLimitingChildCtrl, out childHorizontalLimitingChildShrinkableRatio, out childVerticalLimitingChildCtrl, out childVerticalLimitingChildShrinkableRatio))
                    {
                        // A nested result replaces the current pick only when strictly greater, so
                        // on equal ratios the earlier pick is kept.
                        if (null != childHorizontalLimitingChildCtrl && childHorizontalLimitingChildShrinkableRatio > horizontalLimitingChildShrinkableRatio)
                        {
                            horizontalLimitingChildShrinkableRatio = childHorizontalLimitingChildShrinkableRatio;
                            horizontalLimitingChildCtrl = childHorizontalLimitingChildCtrl;
                        }
                        if (null != childVerticalLimitingChildCtrl && childVerticalLimitingChildShrinkableRatio > verticalLimitingChildShrinkableRatio)
                        {
                            verticalLimitingChildShrinkableRatio = childVerticalLimitingChildShrinkableRatio;
                            verticalLimitingChildCtrl = childVerticalLimitingChildCtrl;
                        }
                        if (1 <= horizontalLimitingChildShrinkableRatio && 1 <= verticalLimitingChildShrinkableRatio)
                        {
                            break;
                        }
                    }
                }                
            }
            return (null != horizontalLimitingChildCtrl || null != verticalLimitingChildCtrl);
        }

        /// <summary>
        /// Computes, for four drag directions, the minimum container width and height that still
        /// enclose every direct child, each with the child that sets it. When the right or bottom
        /// edge is dragged, the limit is the largest far edge of any child. When the left or top
        /// edge is dragged, the limit is the container size minus the child's Left or Top, which is
        /// known only for region and grouping containers. Children are not searched recursively.
        /// </summary>
        public static bool FindNonRecursiveShrinkLimitingChildCtrl(IReportItemContainerControl containerCtrl,
            out IRdlReportItemControl limitingChildCtrlFromRight,
            out double minContainerWidthImposedByChildInInches,
            out IRdlReportItemControl limitingChildCtrlFromLeft,
            out double minContainerWidthImposedByChildInInches_DraggedFromLeft,
            out IRdlReportItemControl limitingChildCtrlFromBottom,
            out double minContainerHeightImposedByChildInInches,
            out IRdlReportItemControl limitingChildCtrlFromTop,
            out double minContainerHeightImposedByChildInInches_DraggedFromTop)
        {        
            limitingChildCtrlFromRight = null;
            limitingChildCtrlFromBottom = null;
            limitingChildCtrlFromLeft = null;
            limitingChildCtrlFromTop = null;
            minContainerWidthImposedByChildInInches = 0;
            minContainerHeightImposedByChildInInches = 0;
            minContainerWidthImposedByChildInInches_DraggedFromLeft = 0;
            minContainerHeightImposedByChildInInches_DraggedFromTop = 0;

            if (null == containerCtrl)
            {
                Logger.Error("FindNonRecursiveShrinkLimitingChildCtrl() param container is null");
                return false;
            }

            if (null != containerCtrl.SingleReportItemParent)
            {
                Logger.Info("FindNonRecursiveShrinkLimitingChildCtrl() ignoring table / matrix cell");
                return false;
            }

            // These stay null for other container types, which leaves the dragged-from-left and
            // dragged-from-top results at null and 0.
            double? srcContainerHeight = null;
            double? srcContainerWidth = null;

            if (containerCtrl is ReportRegionBase)
            {                
                srcContainerHeight = ((ReportRegionBase)containerCtrl).RDLHeight.Inches;
                // A region's width comes from its owning report's RDL width, as in
                // RetrieveReportRegionSize.
                srcContainerWidth = ((ReportRegionBase)containerCtrl).OwnerReportControl.RDLReport.Width.Inches;
            }
            else if (containerCtrl is GroupingContainerBase)
            {                
                srcContainerHeight = ((GroupingContainerBase)containerCtrl).RdlReportItem.Height.Inches;
                srcContainerWidth = ((GroupingContainerBase)containerCtrl).RdlReportItem.Width.Inches;
            }

            RDL.ReportItems items = containerCtrl.ReportItemCollection;
            if (null == items)
            {
                Logger.Info("FindNonRecursiveShrinkLimitingChildCtrl() report item collection is null...?");
                return false;
            }

            double childBottom;
            double childRight;

            Dictionary<RDL.ReportItem, FrameworkElement> map = containerCtrl.ReportItemToControlMap;

            foreach (RDL.ReportItem reportItem in items)
            {
                FrameworkElement fe = null;
                IRdlReportItemControl childCtrl = null;
                SizeAndPosition<double> curCtrlSize;
                if (map.TryGetValue(reportItem, out fe))
                {
                    // Because childCtrl is non-null, fe is an IRdlReportItemControl, so
                    // TryRetrieveSize takes its item-control branch.
                    if (null != (childCtrl = fe as IRdlReportItemControl) && TryRetrieveSize(fe, out curCtrlSize))
                    {
                        // The horizontal far edge, held in childBottom, is Left + Width for a
                        // positive width, or just Left when Width is zero or negative, since a
                        // negative width spans leftward from Left. Example: Left 1 in with Width 2
                        // in gives 3 in; Left 3 in with Width -2 in also gives 3 in.
                        childBottom = curCtrlSize.Width > 0 ? curCtrlSize.Left + curCtrlSize.Width : curCtrlSize.Left;

                        // The vertical far edge, held in childRight, is computed the same way from
                        // Top and Height.
                        childRight = curCtrlSize.Height > 0 ? curCtrlSize.Top + curCtrlSize.Height : curCtrlSize.Top;
                        // The first child always seeds the result, and later ones replace it only
                        // with a strictly larger edge, so the minimum is the maximum far edge over
                        // all children.
                        if (null == limitingChildCtrlFromRight || minContainerWidthImposedByChildInInches < childBottom)
                        {
                            limitingChildCtrlFromRight = childCtrl;
                            minContainerWidthImposedByChildInInches = childBottom;
                        }
                        if (null == limitingChildCtrlFromBottom || minContainerHeightImposedByChildInInches < childRight)
                        {
                            limitingChildCtrlFromBottom = childCtrl;
                            minContainerHeightImposedByChildInInches = childRight;
                        }

                        if (null != srcContainerHeight && null != srcContainerWidth)
                        {
                            // Distance from the child's left edge to the container's right edge,
                            // plus |Width| when the width is negative so the span covers the part
                            // left of Left. Example: a container 6 in wide with Left 2 in gives 4
                            // in; with Width -1 in as well, it gives 5 in.
                            childBottom = srcContainerWidth.Value - curCtrlSize.Left;
                            if (curCtrlSize.Width < 0)
                            {
                                childBottom += Math.Abs(curCtrlSize.Width);
                            }
                            // Same for height: the container height minus Top, plus |Height| when
                            // the height is negative.
                            childRight = srcContainerHeight.Value - curCtrlSize.Top;
                            if (curCtrlSize.Height < 0)
                            {
                                childRight += Math.Abs(curCtrlSize.Height);
                            }
                            if (null == limitingChildCtrlFromLeft || minContainerWidthImposedByChildInInches_DraggedFromLeft < childBottom)
                            {
                                limitingChildCtrlFromLeft = childCtrl;
                                minContainerWidthImposedByChildInInches_DraggedFromLeft = childBottom;
                            }
                            if (null == limitingChildCtrlFromTop || minContainerHeightImposedByChildInInches_DraggedFromTop < childRight)
                            {
                                limitingChildCtrlFromTop = childCtrl;
                                minContainerHeightImposedByChildInInches_DraggedFromTop = childRight;
                            }
                        }
                    }
                }                        
            }
            // Only the right/bottom results decide the return value; the left/top results are set
            // only alongside them, so true does not imply that those were computed.
            return (null != limitingChildCtrlFromRight || null != limitingChildCtrlFromBottom);
        }

        /// <summary>
        /// Position always comes from the RDL definition. Lines keep their RDL width and height,
        /// which may be negative. Other controls report their rendered ActualWidth/ActualHeight
        /// converted to inches, falling back to the RDL size when the control is not a
        /// FrameworkElement.
        /// </summary>
        private static void DefaultRetrieveReportItemSize(IRdlReportItemControl reportItemCtrl, out double topInInches, out double leftInInches, out double widthInInches, out double heightInInches)
        {            
            topInInches = reportItemCtrl.RdlReportItem.Top.Inches;
            leftInInches = reportItemCtrl.RdlReportItem.Left.Inches;
            
            if (reportItemCtrl is LineControl)
            {
                widthInInches = reportItemCtrl.RdlReportItem.Width.Inches;
                heightInInches = reportItemCtrl.RdlReportItem.Height.Inches;                
            }
            else
            {
                FrameworkElement reportItemCtrlAsFrameworkElement = reportItemCtrl as FrameworkElement;
                if (null == reportItemCtrlAsFrameworkElement)
                {
                    widthInInches = reportItemCtrl.RdlReportItem.Width.Inches;
                    heightInInches = reportItemCtrl.RdlReportItem.Height.Inches;                    
                    return;
                }                
                widthInInches = LengthUnitConverter.ConvertDiToInch(reportItemCtrlAsFrameworkElement.ActualWidth);
                heightInInches = LengthUnitConverter.ConvertDiToInch(reportItemCtrlAsFrameworkElement.ActualHeight);
            }
        }


        /// <summary>
        /// For a line with a negative RDL width or height, subtracts that negative length converted
        /// to DI, which moves the point right or down by its magnitude. Example: a Width of -1 in
        /// increases leftInDi by one inch's worth of DI. The sign is tested on Size, while the
        /// amount comes from Inches.
        /// </summary>
        private static void LineCtrlSizeNegativeHeightWidthAdjustment(LineControl reportItemCtrl, ref double leftInDi, ref double topInDi)
        {
            // Null, which the caller passes for every non-line control, leaves both coordinates
            // unchanged.
            if (null != reportItemCtrl)
            {
                if (reportItemCtrl.RdlReportItem.Width.Size < 0)
                {
                    leftInDi -= LengthUnitConverter.ConvertInchToDi(reportItemCtrl.RdlReportItem.Width.Inches);
                }

                if (reportItemCtrl.RdlReportItem.Height.Size < 0)
                {
                    topInDi -= LengthUnitConverter.ConvertInchToDi(reportItemCtrl.RdlReportItem.Height.Inches);
                }                
            }
        }
    }
}
