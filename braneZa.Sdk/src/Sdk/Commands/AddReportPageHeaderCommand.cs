/*
 * Undoable commands that change a report's page layout: they add or remove the page header or page
 * footer, and set the report width or a report region's height in inches. Each command captures
 * what it needs in its constructor, applies its change in Execute and reverts it in Unexecute.
 * Execute returns false when there is nothing to do. The remove commands keep the header or footer
 * object that existed at construction, so they must be created while that part is still present.
 */
using TorriRa.BusinessLayer;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
    public class AddReportPageHeaderCommand : IUndoableCommand
    {
        private readonly Report _report;
        public AddReportPageHeaderCommand(Report report)
        {
            _report = report;
        }
        public bool Unexecute()
        {
            // Undo removes whatever page header the report has at that moment and always returns
            // true.
            _report.RemovePageHeader();
            return true;
        }

        public bool Execute()
        {
            // When a header already exists, this returns false without touching the report, so a
            // second add on the same report does nothing.
            if (_report.PageHeader != null)
                return false;
            _report.AddPageHeader();
            return true;
        }
    }
    public class AddReportPageFooterCommand : IUndoableCommand
    {
        private readonly Report _report;
        public AddReportPageFooterCommand(Report report)
        {
            _report = report;
        }
        public bool Unexecute()
        {
            _report.RemovePageFooter();
            return true;
        }

        public bool Execute()
        {
            // Same guard as the header command: an existing footer makes Execute a no-op that
            // returns false.
            if (_report.PageFooter != null)
                return false;
            _report.AddPageFooter();
            return true;
        }
    }
    public class RemoveReportPageHeaderCommand : IUndoableCommand
    {
        private readonly Report _report;
        private readonly PageHeader _oldPageHeader;
        public RemoveReportPageHeaderCommand(Report report)
        {
            _report = report;
            // Captured when the command is built, not in Execute. If the report has no header at
            // that point, this stays null and undo passes null to AddPageHeader.
            _oldPageHeader = _report.PageHeader;
        }
        public bool Unexecute()
        {
            // Hands back the same header object captured in the constructor, not a newly created
            // one.
            _report.AddPageHeader(_oldPageHeader);
            return true;
        }

        public bool Execute()
        {
            if (_report.PageHeader == null)
                return false;
            _report.RemovePageHeader();
            return true;
        }
    }
    public class RemoveReportPageFooterCommand : IUndoableCommand
    {
        private readonly Report _report;
        private readonly PageFooter _oldPageFooter;
        public RemoveReportPageFooterCommand(Report report)
        {
            _report = report;
            // Same snapshot rule as the header removal: the footer present at construction is what
            // undo passes back.
            _oldPageFooter = _report.PageFooter;
        }
        public bool Unexecute()
        {
            _report.AddPageFooter(_oldPageFooter);
            return true;
        }

        public bool Execute()
        {
            if (_report.PageFooter == null)
                return false;
            _report.RemovePageFooter();
            return true;
        }
    }

    public class ResizeReportWidthCommand : IUndoableCommand
    {
        private readonly Report _report;
        private readonly double _oldWidth;
        private readonly double _newWidth;
        public ResizeReportWidthCommand(Report report, double newWidthInInches)
        {
            _report = report;
            // The old width is read in the constructor, so undo returns to the width at creation
            // time, not to the width when Execute ran.
            _oldWidth = report.Width.Inches;
            _newWidth = newWidthInInches;
        }
        public bool Unexecute()
        {
            // Execute and Unexecute both return false when the new width equals the old one. For
            // example, resizing a 6.5-inch report to 6.5 reports no change. The comparison is
            // exact double equality.
            if (_report != null && _oldWidth != _newWidth)
            {
                _report.Width.Inches = _oldWidth;
                return true;
            }
            return false;
        }

        public bool Execute()
        {
            if (_report != null && _oldWidth != _newWidth)
            {
                _report.Width.Inches = _newWidth;
                return true;
            }
            return false;
        }
    }
    public class ResizeReportRegionHeightCommand : IUndoableCommand
    {
        private readonly BusinessLayer.Report.IRdlReportRegion _region;
        private readonly double _oldHeight;
        private readonly double _newHeight;
        public ResizeReportRegionHeightCommand(BusinessLayer.Report.IRdlReportRegion region, double newHeightInInches)
        {
            _region = region;
            // Same snapshot rule as the width command: the region's height at construction is what
            // undo restores, and equal heights make both directions return false.
            _oldHeight = region.Height.Inches;
            _newHeight = newHeightInInches;
        }
        public bool Unexecute()
        {
            if (_region != null && _oldHeight != _newHeight)
            {
                _region.Height.Inches = _oldHeight;
                return true;
            }
            return false;
        }

        public bool Execute()
        {
            if (_region != null && _oldHeight != _newHeight)
            {
                _region.Height.Inches = _newHeight;
                return true;
            }
            return false;
        }
    }
}
