/*
 * Draws the preview shape while an item is being inserted. The abstract base maps each incoming
 * point through an optional transform into report-control coordinates and passes it to a subclass,
 * which updates one WPF shape. The line renderer fixes X1/Y1 at the start and moves X2/Y2. The
 * rectangular renderer keeps the start point and rebuilds a RectangleGeometry spanning the start
 * point and the current point. Each renderer exposes its shape through VisualChildrenCount and
 * GetVisualChild so a host can parent it.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using TorriRa.UI.Appearance;
using TorriRa.Logging;
using TorriRa.BusinessLayer;

namespace TorriRa.UI.Adorners.Internals
{
    internal class LineInsertionAdornerRenderer : TorriRa.UI.Adorners.Internals.InsertionAdornerRenderer
    {
        private Line _lineVisual;

        public LineInsertionAdornerRenderer()
        {
            _lineVisual = new Line();
            _lineVisual.Style = InsertionAdornerStyles.LineInsertionAdornerStyle;
            _lineVisual.Visibility = Visibility.Visible;
        }

        public override int VisualChildrenCount
        {
            get
            {
                if (null == _lineVisual)
                {
                    return 0;
                }
                return 1;
            }
        }

        /// <summary>
        /// Any index below the count, negative ones included, returns the line; only indexes at or
        /// above the count return null.
        /// </summary>
        public override Visual GetVisualChild(int index)
        {
            if (index >= this.VisualChildrenCount)
            {
                return null;
            }
            return _lineVisual;
        }

        /// <summary>
        /// All four coordinates start at the same point, so the line begins with zero length.
        /// </summary>
        protected override bool SetupVisualOnInsertionStart(Point startPoint)
        {
            _lineVisual.X1 = startPoint.X;
            _lineVisual.Y1 = startPoint.Y;
            _lineVisual.X2 = startPoint.X;
            _lineVisual.Y2 = startPoint.Y;
            return true;
        }

        protected override void UpdateVisualEndPoint(Point endPoint)
        {
            _lineVisual.X2 = endPoint.X;
            _lineVisual.Y2 = endPoint.Y;
        }
    }

    internal class RectangularInsertionAdornerRenderer : TorriRa.UI.Adorners.Internals.InsertionAdornerRenderer
    {
        private Path _visualObj;
        private RectangleGeometry _geometryData;
        private Point _startPoint;

        public RectangularInsertionAdornerRenderer()
        {
            _geometryData = new RectangleGeometry();

            _visualObj = new Path();
            _visualObj.Data = _geometryData;
            _visualObj.Style = InsertionAdornerStyles.RectangularInsertionAdornerStyle;
            _visualObj.Visibility = Visibility.Visible;
        }

        public override int VisualChildrenCount
        {
            get
            {
                if (null == _visualObj)
                {
                    return 0;
                }
                return 1;
            }
        }

        public override Visual GetVisualChild(int index)
        {
            if (index >= this.VisualChildrenCount)
            {
                return null;
            }
            return _visualObj;
        }

        /// <summary>
        /// The start point is stored because UpdateVisualEndPoint rebuilds the whole rectangle from
        /// it on every call.
        /// </summary>
        protected override bool SetupVisualOnInsertionStart(Point startPoint)
        {
            _startPoint = startPoint;

            // set a 0-size rectangle
            _geometryData.Rect = new Rect(startPoint, startPoint);
            return true;
        }

        protected override void UpdateVisualEndPoint(Point endPoint)
        {
            // Rect(Point, Point) orders the corners itself, so dragging up and to the left still
            // gives a positive size. For example, start (50,40) and end (20,10) give a rectangle
            // at (20,10) of size 30 by 30.
            _geometryData.Rect = new Rect(_startPoint, endPoint);
        }

    }

    internal abstract class InsertionAdornerRenderer
    {
        /// <summary>
        /// When this is null, points are used unchanged.
        /// </summary>
        private GeneralTransform _coordinatesToReportCtrlTransform;

        public GeneralTransform CoordinatesToReportCtrlTransform
        {
            get { return _coordinatesToReportCtrlTransform; }
            set { _coordinatesToReportCtrlTransform = value; }
        }

        public bool OnInsertionStart(Point startPoint)
        {
            return this.SetupVisualOnInsertionStart(GetPointWrtReportCtrl(startPoint));
        }

        public void OnInsertionDelta(Point endPoint)
        {
            this.UpdateVisualEndPoint(GetPointWrtReportCtrl(endPoint));
        }

        /// <summary>
        /// Completion applies the same end-point update as a delta.
        /// </summary>
        public void OnInsertionComplete(Point endPoint)
        {
            this.UpdateVisualEndPoint(GetPointWrtReportCtrl(endPoint));
        }

        public void OnInsertionCancel()
        {
        }

        protected abstract bool SetupVisualOnInsertionStart(Point startPointWrtReportCtrl);
        protected abstract void UpdateVisualEndPoint(Point endPointWrtReportCtrl);

        private Point GetPointWrtReportCtrl(Point point)
        {
            if (null == _coordinatesToReportCtrlTransform)
            {
                return point;
            }
            return _coordinatesToReportCtrlTransform.Transform(point);
        }

        public abstract int VisualChildrenCount { get; }

        public abstract Visual GetVisualChild(int index);
    }
}
