namespace TorriRa.UI.InteractionLogic
{
    using TorriRa.BusinessLayer;
    using TorriRa.BusinessLayer.Report;
    using TorriRa.RDL;
    using TorriRa.Sdk.Commands;

    /// <summary>
    /// Determines if the region needs to be resized based on whether an inserted rdl report object
    /// needs to be out of bounds
    /// </summary>
    internal class RegionResizingLogic
    {
        /// <summary>
        /// This method reates composite resize commands to resize an region
        /// </summary>
        /// <param name="report">The RDL report object</param>
        /// <param name="region">The report region that is going to be resized</param>
        /// <param name="height">The report item a user wants wants to resize with from the task pane</param>
        /// <param name="width">The report item a user wants wants to resize the region with from the task pane</param>
        /// <param name="top">The report item a user wants wants to resize the region with from the task pane</param>
        /// <param name="left">The report item a user wants wants to resize the region with from the task pane</param>
        /// <returns>A composite resize command to expand the boundary of a region to contain an out of bounds report item.</returns>
        internal static CompositeCommand CheckRegionForRdlObjectFit(Report report, IRdlReportRegion region, double height, double width, double top, double left)
        {
            // The item must fit below the region's height and inside the report's width; the
            // item's left and top are taken to be measured in inches.
            if (top + height > region.Height.Inches || left + width > report.Width.Inches)
            {
                // Only the dimensions that overflow are grown, each to exactly the item's far
                // edge. For example, top 2 with height 1.5 in a 3-inch region sets the region
                // height to 3.5.
                CompositeCommand commandsResultingInResize = new CompositeCommand();

                if (top + height > region.Height.Inches)
                {
                    commandsResultingInResize.Add(new ResizeReportRegionHeightCommand(region, top + height));
                }

                if (left + width > report.Width.Inches)
                {
                    commandsResultingInResize.Add(new ResizeReportWidthCommand(report, left + width));
                }

                return commandsResultingInResize;
            }

            // Null means nothing needs to grow, and callers must treat it as "no resize" rather
            // than as a failure.
            return null;
        }
    }
}
