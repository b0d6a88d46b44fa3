using System.Linq;

using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
   /// <summary>
   /// Helper of ReportItemCommandFactory.  This internal class separate things that
   /// do not affect ReportItemCommandFactory's top-level/primary abstraction out from the factory.
   /// 
   /// This class is dedicated for the recursive resize command creation
   /// </summary>
   internal static class ReportItemRecursiveResizeHelper
   {
      /// <summary>
      /// Resizes resizeItem and, when it is a container, scales the whole tree under it in
      /// proportion. A null dimension leaves that axis untouched, both for the item and for its
      /// descendants. When neither size is given, or the item is not an IReportItemContainer, only
      /// the single resize command is returned; otherwise every command is gathered in one
      /// CompositeCommand so the tree resizes and undoes as one step.
      /// </summary>
      public static IUndoableCommand CreateRecursiveResizeCommand(ReportItem resizeItem,
                                                                  double? newHeightInInches,
                                                                  double? newWidthInInches)
      {
         ResizeReportItemCommand cmdToResizeTop = new ResizeReportItemCommand(resizeItem);

         double? newWidthRatio = null, newHeightRatio = null;
         if (newWidthInInches.HasValue)
         {
            cmdToResizeTop.NewWidth = newWidthInInches.Value;
            // The ratio is the new size over the current size; for example 2 in widened to 3 in
            // gives 1.5, and every descendant's width and left are multiplied by it.
            newWidthRatio = newWidthInInches.Value / resizeItem.Width.Inches;
         }
         if (newHeightInInches.HasValue)
         {
            cmdToResizeTop.NewHeight = newHeightInInches.Value;
            newHeightRatio = newHeightInInches.Value / resizeItem.Height.Inches;
         }
         // The container test uses IReportItemContainer, but descent happens only for
         // IHasReportItems or a ReportLink that is also an RDLOneItemContainer; any other
         // container gives a composite holding just the top resize.
         if ((newWidthInInches.HasValue || newHeightInInches.HasValue)
             && resizeItem is IReportItemContainer)
         {
            CompositeCommand compCmdForResizeTree = new CompositeCommand();
            compCmdForResizeTree.Add(cmdToResizeTop);
            IHasReportItems topAsOneItemContainer = null;
            RDLOneItemContainer topAsOnlyOneItemContainer = null;
            if ((topAsOneItemContainer = resizeItem as IHasReportItems) != null)
            {
               RecursiveResizeChildren(topAsOneItemContainer, newWidthRatio, newHeightRatio, compCmdForResizeTree);
            }
            else if ((topAsOnlyOneItemContainer = (resizeItem as ReportLink) as RDLOneItemContainer) != null)
            {
               RecursiveResize(topAsOnlyOneItemContainer.ReportItem, newWidthRatio, newHeightRatio, compCmdForResizeTree);
            }
            return compCmdForResizeTree;
         }

         return cmdToResizeTop;
      }

      /// <summary>
      ///  Does recursive resize for the entire tree (include the head)
      /// </summary>
      /// <param name="reportItem"></param>
      /// <param name="newWidthRatio"></param>
      /// <param name="newHeightRatio"></param>
      /// <param name="compositeCmd"></param>
      private static void RecursiveResize(ReportItem reportItem, double? newWidthRatio, double? newHeightRatio, CompositeCommand compositeCmd)
      {
         // Descendants are moved as well as resized, so that they keep their proportional place:
         // with ratio 1.5 a child at left 0.5 in, 1 in wide, ends at left 0.75 in, 1.5 in wide.
         ResizeReportItemCommand resizeCmd = new ResizeReportItemCommand(reportItem);
         MoveReportItemCommand moveCmd = new MoveReportItemCommand(reportItem);
         if (newWidthRatio.HasValue)
         {
            resizeCmd.NewWidth = reportItem.Width.Inches * newWidthRatio.Value;
            moveCmd.NewLeft = reportItem.Left.Inches * newWidthRatio.Value;
         }
         if (newHeightRatio.HasValue)
         {
            resizeCmd.NewHeight = reportItem.Height.Inches * newHeightRatio.Value;
            moveCmd.NewTop = reportItem.Top.Inches * newHeightRatio.Value;
         }
         // The resize command is added before the move command, and both are added before any
         // child's commands, so the composite lists each parent ahead of its subtree.
         compositeCmd.Add(resizeCmd);
         compositeCmd.Add(moveCmd);

         IHasReportItems container = null;
         RDLOneItemContainer containerOfOne = null;
         // Same two-way branch as at the top: items with a collection recurse over each child, and
         // single-item links recurse into their one item.
         if ((container = reportItem as IHasReportItems) != null)
         {
            RecursiveResizeChildren(container, newWidthRatio, newHeightRatio, compositeCmd);
         }
         else if ((containerOfOne = (reportItem as ReportLink) as RDLOneItemContainer) != null)
         {
            RecursiveResize(containerOfOne.ReportItem, newWidthRatio, newHeightRatio, compositeCmd);
         }
      }

      /// <summary>
      /// Process all children of the param object
      /// </summary>
      /// <param name="reportItemContainer"></param>
      /// <param name="newWidthRatio"></param>
      /// <param name="newHeightRatio"></param>
      /// <param name="compositeCmd"></param>
      private static void RecursiveResizeChildren(IHasReportItems reportItemContainer, double? newWidthRatio, double? newHeightRatio,
                                                     CompositeCommand compositeCmd)
      {
         ReportItems children = reportItemContainer.ReportItems;
         foreach (ReportItem child in children)
         {
            // Null entries in the collection are skipped rather than failing the whole resize.
            if (child != null)
            {
               RecursiveResize(child, newWidthRatio, newHeightRatio, compositeCmd);
            }
         }
      }
   }
}
