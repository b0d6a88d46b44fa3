/*
 * Shows a report's page header or page footer as an editing region that hosts several report items
 * and draws a dashed boundary line across the report width. Instances come only from the two
 * factory methods, which pick the header or footer object of the report's RDL model. Mouse
 * handling works with the owner report control's cursor mode: charts cannot be inserted here, and
 * a click cancels chart insertion. Drop checks limit what may be placed in the region, and
 * IsActiveRegion recolors the boundary pen that OnRender draws with.
 */
namespace TorriRa.UI.ReportControls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    using BusinessLayer = TorriRa.BusinessLayer;
    using Constants = TorriRa.Sdk.Constants;
    using Logging = TorriRa.Logging;
    using RDL = TorriRa.RDL;
    using SemanticEngine = TorriRa.SemanticEngine;

    /// <summary>
    /// Class to manage a Page Header as well as a Page Footer
    /// </summary>
    internal class PageHeaderFooterControl : ReportRegionBase
    {
        /// <summary>
        /// The constructor is private, so these factories are the only way to create the control;
        /// each wraps the matching region of the owner's RDL report.
        /// </summary>
        internal static PageHeaderFooterControl CreatePageHeaderControl(ReportControl report)
        {
            return new PageHeaderFooterControl(report, report.RDLReport.PageHeader);
        }

        internal static PageHeaderFooterControl CreatePageFooterControl(ReportControl report)
        {
            return new PageHeaderFooterControl(report, report.RDLReport.PageFooter);
        }

        private PageHeaderFooterControl(ReportControl report, RDL.PageHeaderOrFooter region)
            : base(report, region.ReportItems, ReportItemsHostBehavior.MultipleChild)
        {
            _RDLPageHeaderOrFooter = region;
            _boundaryPen.Brush = Brushes.Black;
            _boundaryPen.DashStyle = DashStyles.Dash;
            _boundaryPen.Thickness = 2;
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            // Charts cannot be inserted into a header or footer, so while chart insertion is
            // active the cursor shows No; the check avoids reassigning the same cursor on every
            // move.
            if (this.OwnerReportControl.CursorMode == ReportControl.CursorModes.ChartInsert &&
                this.Cursor != Cursors.No)
            {
                this.Cursor = Cursors.No;
            }

            base.OnPreviewMouseMove(e);
        }

        protected override void HandlePreviewMouseLeftButtonDown(object sender, MouseEventArgs e)
        {
            // When inserting a chart...we don't want to select the containing object 
            if (this.OwnerReportControl.CursorMode == ReportControl.CursorModes.ChartInsert)
            {
                // A click here ends chart insertion by returning to object selection, and marking
                // the event handled keeps the base handler from selecting this region.
                this.OwnerReportControl.CursorMode = ReportControl.CursorModes.ObjectSelect;
                e.Handled = true;
                return;
            }

            base.HandlePreviewMouseLeftButtonDown(sender, e);
        }

        protected override bool IsValidDragDropFromLibrary(BusinessLayer.Repository.ISemanticElement element)
        {
            // Additional restriction; cannot embed elements with data visualization properties into the page 
            if (UIEngine.IsValidDropItemForPageHeaderFooter(element.RepositoryObject.Type))
            {
                // An element of an allowed type is accepted unless it is a DataSet type that
                // SemanticTools reports as depending on a dataset, in which case it is rejected.
                // Types not allowed for page headers and footers are rejected outright.
                if (UIEngine.IsRdlObjectType(element.RepositoryObject.Type, Constants.RdlObjectType.DataSet) &&
                    SemanticEngine.SemanticTools.HasDependencyOnDataset(element)) { return false; }
                return true;
            }
            return false;
        }

        protected override bool IsValidDragDropFromFieldBrowser(BusinessLayer.Report.IReportLink fieldBrowserElement)
        {
            // Only report parameters are accepted, and only those owned by the very report object
            // this control shows; ReferenceEquals rejects a parameter from another report even if
            // it looks the same.
            var param = fieldBrowserElement as RDL.ReportParameter;
            if (param != null &&
                ReferenceEquals(fieldBrowserElement.OwnerReport, this.OwnerReportControl.RDLReport))
            {
                return true;
            }
            return false;
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);

            // A header's line is drawn at its bottom edge and a footer's at its top edge (y = 0).
            // For example, a header 50 pixels tall gets a line from (0,50) to (report width,50).
            double headerHeight = _RDLPageHeaderOrFooter.Height.Pixels;
            if (_RDLPageHeaderOrFooter is RDL.PageFooter)
            {
                headerHeight = 0;
                // Footers get a thinner 1-pixel line with a 4-on, 4-off dash pattern; WPF dash
                // lengths are multiples of the pen thickness, so this is 4 pixels on and 4 pixels
                // off.
                _boundaryPen.Thickness = 1;
                var dashes = new DoubleCollection();
                dashes.Add(4.0);
                dashes.Add(4.0);
                _boundaryPen.DashStyle = new DashStyle();
                _boundaryPen.DashStyle.Dashes = dashes;
            }
            Point p1 = new Point(0, headerHeight);
            Point p2 = new Point(this.OwnerReportControl.RDLReport.Width.Pixels, headerHeight);
            dc.DrawLine(_boundaryPen, p1, p2);
        }

        public bool IsActiveRegion
        {
            get { return _isActiveFlag; }
            set
            {
                // The brush changes only when the flag actually flips: blue marks the active
                // region and black an inactive one.
                if (_isActiveFlag != value)
                {
                    if (value)
                    {
                        _boundaryPen.Brush = Brushes.Blue;
                    }
                    else
                    {
                        _boundaryPen.Brush = Brushes.Black;
                    }
                }
                _isActiveFlag = value;
            }
        }

        public override RDL.RDLSize RDLHeight { get { return _RDLPageHeaderOrFooter.Height; } }

        public override BusinessLayer.Report.IRdlReportRegion RDLReportRegion { get { return _RDLPageHeaderOrFooter; } }

        public RDL.PageHeaderOrFooter RDLPageHeaderFooter { get { return _RDLPageHeaderOrFooter; } }

        #region Private implementation

        /// <summary>
        /// Creates the logger on first access and keeps it in LOGGER for later calls.
        /// </summary>
        private Logging.ILogger Logger
        {
            get
            {
                if (LOGGER != null) { return LOGGER; }
                return LOGGER = Logging.LogManager.Instance.GetLogger(this.GetType());
            }
        }

        private readonly RDL.PageHeaderOrFooter _RDLPageHeaderOrFooter;
        private readonly Pen _boundaryPen = new Pen();
        private bool _isActiveFlag;
        #endregion
    }
}
