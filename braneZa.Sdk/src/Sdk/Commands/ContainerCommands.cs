/*
 * Builds composite undoable commands that wrap selected report items in a new Rectangle or List
 * container, or that dissolve such a container again. To wrap, each selected item is first
 * replaced by its outermost grouping ancestor and duplicates are dropped. The absolute positions
 * of those items then give a bounding box, and the container is sized to that box plus margins.
 * The result is a command that re-parents the container, then re-parents each item into it and
 * moves the item to a position relative to the container. To dissolve, each child is moved back
 * out with its offsets adjusted, and the container is deleted afterwards.
 */
using System.Collections.Generic;
using System.Drawing;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
    /// <typeparam name="T">Has to implement <see cref="IRdlGrouping"/></typeparam>
    /// <seealso cref="IUndoableCommand"/>
    public static class AddContainerCommand<T>
        where T : IRdlGrouping
    {
        /// <summary>
        /// Shortcut that uses the report's Body as the container the new grouping container is
        /// placed into.
        /// </summary>
        public static IUndoableCommand CreateCommand(List<ReportItem> items, Report report)
        {
            return CreateCommand(items, report, report.Body);
        }

        public static IUndoableCommand CreateCommand(List<ReportItem> items, Report report, IReportItemContainer container)
        {
            // A null or empty item list, a null report or a null target gives null instead of a
            // command, so the result must be checked.
            if (items == null || items.Count == 0 || report == null || container == null)
                return null;
            List<ReportItem> allParents = new List<ReportItem>();
            ReportItem parentGrouping = null;
            foreach (ReportItem rptItem in items)
            {
                // parentGrouping starts as the item itself, so an item with no grouping ancestor
                // is wrapped on its own.
                ReportItem NextParent = parentGrouping = rptItem;
                do
                {
                    // Walking upward, each grouping found overwrites parentGrouping, so the
                    // outermost grouping wins. An item selected inside a rectangle therefore
                    // brings that whole rectangle into the new container.
                    if (NextParent is IRdlGrouping)
                    {
                        parentGrouping = NextParent;
                    }
                    // Going two ParentElement steps up reaches the next report item. The walk ends
                    // at the first ancestor that is not a ReportItem.
                    NextParent = NextParent.ParentElement.ParentElement as ReportItem;
                } while (NextParent != null);

                // When several selected items share one outer grouping, that grouping is added
                // only once.
                if (!allParents.Contains(parentGrouping))
                {
                    allParents.Add(parentGrouping);
                }
            }
            return Compute(allParents, report, container);
        }

        /// <summary>
        /// Computes the bounding box of the items in the space of their outermost non-item
        /// ancestor. It then creates and sizes the container and returns the commands that move the
        /// items into it.
        /// </summary>
        private static IUndoableCommand Compute(List<ReportItem> items, Report report, IReportItemContainer targetContainer)
        {
            PointF[] minMax = new PointF[2];
            IReportItemContainer newParent = targetContainer;

            ReportItem[] tmpItems = items.ToArray();
            // One accumulated absolute position per item, in the same order as tmpItems; the
            // PointF entries start at (0, 0).
            PointF[] relLocation = new PointF[tmpItems.Length];
            
            bool isFirst = false;
            double tmp, newBottom, newRight;
            for (int idx = 0; idx < tmpItems.Length; idx++)
            {
                ReportItem parent = tmpItems[idx];
                do
                {
                    // Adding up Left and Top over the item and every ReportItem ancestor gives its
                    // absolute position. For example, an item at (0.5, 0.25) inside a rectangle at
                    // (1, 2) gets (1.5, 2.25).
                    relLocation[idx].X += (float)parent.Left.Inches;
                    relLocation[idx].Y += (float)parent.Top.Inches;
                    parent = parent.ParentElement.ParentElement as ReportItem;
                } while (parent != null);

                newBottom = relLocation[idx].Y + tmpItems[idx].Height.Inches;
                newRight = relLocation[idx].X + tmpItems[idx].Width.Inches;

                // isFirst becomes true once the first item has seeded the box; every later item
                // can only widen it.
                if (!isFirst)
                {
                    // A line's end point, its start plus Width and Height, may lie left of or
                    // above its start. So min and max are taken per axis instead of treating
                    // Left/Top as the top-left corner.
                    if (tmpItems[idx] is Line)
                    {
                        minMax[0].X = relLocation[idx].X < newRight ? relLocation[idx].X : (float)newRight;
                        minMax[0].Y = relLocation[idx].Y < newBottom ? relLocation[idx].Y : (float)newBottom;
                        minMax[1].X = relLocation[idx].X > newRight ? relLocation[idx].X : (float)newRight;
                        minMax[1].Y = relLocation[idx].Y > newBottom ? relLocation[idx].Y : (float)newBottom;
                    }
                    else
                    {
                        minMax[0].X = relLocation[idx].X;
                        minMax[0].Y = relLocation[idx].Y;
                        minMax[1].X = (float)newRight;
                        minMax[1].Y = (float)newBottom;
                    }

                    isFirst = true;
                }
                else
                {
                    if (tmpItems[idx] is Line)
                    {
                        tmp = relLocation[idx].X < newRight ? relLocation[idx].X : newRight;
                        if (tmp < minMax[0].X)
                            minMax[0].X = (float)tmp;
                        tmp = relLocation[idx].Y < newBottom ? relLocation[idx].Y : newBottom;
                        if (tmp < minMax[0].Y)
                            minMax[0].Y = (float)tmp;
                        tmp = relLocation[idx].X > newRight ? relLocation[idx].X : newRight;
                        if (tmp > minMax[1].X)
                            minMax[1].X = (float)tmp;
                        tmp = relLocation[idx].Y > newBottom ? relLocation[idx].Y : newBottom;
                        if (tmp > minMax[1].Y)
                            minMax[1].Y = (float)tmp;
                    }
                    else
                    {
                        if (relLocation[idx].X < minMax[0].X)
                            minMax[0].X = relLocation[idx].X;
                        if (relLocation[idx].Y < minMax[0].Y)
                            minMax[0].Y = relLocation[idx].Y;
                        if (newRight > minMax[1].X)
                            minMax[1].X = (float)newRight;
                        if (newBottom > minMax[1].Y)
                            minMax[1].Y = (float)newBottom;
                    }
                }
            }

            //Create Container
            ReportItem newItem = null;
            // Only Rectangle and List are handled for T; any other grouping type makes the method
            // return null.
            if (typeof(T).Equals(typeof(RDL.Rectangle)))
            {
                newItem = ReportItemFactory.CreateReportItem(ReportItemType.Rectangle);
            }
            else if (typeof(T).Equals(typeof(List)))
            {
                newItem = ReportItemFactory.CreateReportItem(ReportItemType.List);
            }
            if (newItem == null)
                return null;
            // A left margin is used only if the container still starts right of zero. Width is
            // then seeded with that margin so that the later additions include it. Otherwise the
            // container is placed at 0 and no left margin is put into Width.
            newRight = minMax[0].X - Constants.GroupingContainerMargin;
            if (newRight > 0)
            {      // has space for margin
                newItem.Left.Inches = newRight;
                newItem.Width.Inches = Constants.GroupingContainerMargin;
            }
            else
            {		// no space for margin
                newItem.Left.Inches = 0;
            }
            newBottom = minMax[0].Y - Constants.GroupingContainerMargin;
            if (newBottom > 0)
            {      // has space for margin
                newItem.Top.Inches = newBottom;
                newItem.Height.Inches = Constants.GroupingContainerMargin;
            }
            else
            {		// no space for margin
                newItem.Top.Inches = 0;
            }

            // Right and bottom margins are added only when the target is a report region. Each is
            // checked against the owner report's width or the region's height, and if the full
            // margin would overflow, only the remaining space is added.
            IRdlReportRegion r = newParent as IRdlReportRegion;
            if (r != null)
            {
                newRight = minMax[1].X + Constants.GroupingContainerMargin;
                if (newRight <= ((ReportLink)r).OwnerReport.Width.Inches)
                {      // has space for margin
                    newItem.Width.Inches += Constants.GroupingContainerMargin;
                }
                else
                { // no space for margin
                    newItem.Width.Inches += (((ReportLink)r).OwnerReport.Width.Inches - minMax[1].X);
                }
                newBottom = minMax[1].Y + Constants.GroupingContainerMargin;
                if (newBottom <= r.Height.Inches)
                {      // has space for margin
                    newItem.Height.Inches += Constants.GroupingContainerMargin;
                }
                else
                { // no space for margin
                    newItem.Height.Inches += (r.Height.Inches - minMax[1].Y);
                }
            }

            // The box size is added last. Take margin m, a box from X 1 to X 3, and room on both
            // sides: Left = 1 - m and Width = m + m + 2.
            newItem.Width.Inches += minMax[1].X - minMax[0].X;
            newItem.Height.Inches += minMax[1].Y - minMax[0].Y;

            // The container gets its new parent before any item is moved into it.
            CompositeCommand cmd = new CompositeCommand();

            //Change parent of Container
            cmd.Add(new ChangeReportItemParentCommand(newItem, newParent));

            //Reset parents and offset for moving 
            for (int idx = 0; idx < tmpItems.Length; idx++)
            {
                cmd.Add(new ChangeReportItemParentCommand(tmpItems[idx], newItem as IReportItemContainer));
                MoveReportItemCommand mCmd = new MoveReportItemCommand(tmpItems[idx]);
                // Offsets become relative to the container. An item at absolute X 1.5 in a
                // container with Left 1 - m gets NewLeft 0.5 + m.
                mCmd.NewLeft = relLocation[idx].X - newItem.Left.Inches;
                mCmd.NewTop = relLocation[idx].Y - newItem.Top.Inches;
                cmd.Add(mCmd);
            }
            return cmd;
        }
    }

    /// <seealso cref="IUndoableCommand"/>
    public static class RemoveContainerCommand
    {
        /// <summary>
        /// Only a non-null item that is a grouping yields a command. That item itself is dissolved,
        /// with no search for an outer grouping.
        /// </summary>
        public static IUndoableCommand CreateCommand(ReportItem item)
        {
            if (item == null || !(item is IRdlGrouping))
                return null;
            return Compute(new List<ReportItem>(new ReportItem[] { item }));
        }

        private static IUndoableCommand CreateCommand(List<ReportItem> items)
        {
            if (items == null || items.Count == 0)
                return null;

            List<ReportItem> allParents = new List<ReportItem>();
            foreach (ReportItem rptItem in items)
            {
                ReportItem NextParent = rptItem;
                ReportItem parentGrouping = null;
                while (NextParent != null)
                {
                    if (NextParent is IRdlGrouping)
                    {
                        parentGrouping = NextParent;
                    }
                    NextParent = NextParent.ParentElement.ParentElement as ReportItem;
                }
                if (parentGrouping != null && !allParents.Contains(parentGrouping))
                {
                    allParents.Add(parentGrouping);
                }
            }

            return Compute(allParents);
        }

        private static IUndoableCommand Compute(List<ReportItem> items)
        {
            ReportItem[] tmpItems = items.ToArray();
            CompositeCommand cmd = new CompositeCommand();

            // Each container's children are re-parented and moved before the container's delete
            // command is added to the composite.
            for (int idx = 0; idx < tmpItems.Length; idx++)
            {
                // Each child moves to the container's own parent. Its Top and Left grow by the
                // container's offsets so that it keeps its place, e.g. a child at (0.2, 0.3) in a
                // container at (1, 1) ends at (1.2, 1.3).
                foreach (ReportItem rptItem in (tmpItems[idx] as IRdlGrouping).ReportItems)
                {
                    //Reset parents to parent of container and update offsets
                    cmd.Add(new ChangeReportItemParentCommand(rptItem, tmpItems[idx].ParentElement.ParentElement as IReportItemContainer));
                    MoveReportItemCommand mCmd = new MoveReportItemCommand(rptItem);
                    mCmd.NewTop = rptItem.Top.Inches + tmpItems[idx].Top.Inches;
                    mCmd.NewLeft = rptItem.Left.Inches + tmpItems[idx].Left.Inches;
                    cmd.Add(mCmd);
                }
					
                //remove the container
                cmd.Add(new DeleteReportItemCommand(tmpItems[idx]));
            }

            return cmd;
        }
    }
}
