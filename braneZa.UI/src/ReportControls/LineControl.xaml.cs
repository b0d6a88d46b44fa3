/*
 * Draws an RDL line item as a WPF Shape whose geometry is a single LineGeometry.
 * UpdateLinePosition turns the RDL Top, Left, Width and Height into three things: a canvas
 * position, a control size, and start and end points relative to the control. A negative Width or
 * Height sets the line's direction, and half the border width is added so the stroke is not
 * clipped. On Loaded a border width handler is attached that reruns this computation, and Unloaded
 * removes it along with the context menu handlers registered on the owning report control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using TorriRa.BusinessLayer;
using TorriRa.Logging;
using TorriRa.RDL;
using TorriRa.Sdk;
using static TorriRa.Sdk.Constants;
using TorriRa.UI.Adorners;
using TorriRa.UI.ReportContextMenus;
using TorriRa.UI.ValueConverters;
using Line = TorriRa.RDL.Line;
using Style = TorriRa.RDL.Style;


namespace TorriRa.UI.ReportControls
{
    public class LineControl : Shape, ICommandPerformer, IHasStyle, IDraggableReportItemControl, IRdlReportItemControl, IRdlReportChildControl, ISelectableControl
    {
        private static readonly ILogger Logger;

        private readonly ReportControl _ownerReportControl;
        private readonly Line _RDLLine;
        private ReportItemCtrlAdornerSelector _adornerSelector;
        /// <summary>
        /// Shape renders this geometry through DefiningGeometry, and UpdateLinePosition changes its
        /// points on this same instance.
        /// </summary>
        private LineGeometry _LineGeometry;

        private bool _isSelected;

        public LineControl(Line line, ReportControl ownerReportControl)
        {
            _LineGeometry = new LineGeometry();
            _ownerReportControl = ownerReportControl;
            _RDLLine = line;

            this.DataContext = _RDLLine;

            ContextMenu = new LineCM(this);

            ReportItemHelper.AddReportItemBindings(RdlReportItem, this);
            ReportItemHelper.AddStyleBindings(RdlStyle, this);

            this.Loaded += new RoutedEventHandler(LineControl_Loaded);
            this.Unloaded += new RoutedEventHandler(LineControl_Unloaded);

            this.Cursor = Cursors.SizeAll;
            _adornerSelector = new ReportItemCtrlAdornerSelector(this);
        }

        static LineControl()
        {
            Logger = SDK.GetLogger(typeof(LineControl));

            // Overriding the metadata for LineControl makes a change to any of the four endpoint
            // properties call the matching LineHelper handler. The logger is created first, before
            // any instance can log.
            ReportItemHelper.UpdateFrameworkPropertyMetadata(LineHelper.X1Property, typeof(LineControl), new FrameworkPropertyMetadata(new PropertyChangedCallback(LineHelper.UpdateX1Handler)));
            ReportItemHelper.UpdateFrameworkPropertyMetadata(LineHelper.Y1Property, typeof(LineControl), new FrameworkPropertyMetadata(new PropertyChangedCallback(LineHelper.UpdateY1Handler)));
            ReportItemHelper.UpdateFrameworkPropertyMetadata(LineHelper.X2Property, typeof(LineControl), new FrameworkPropertyMetadata(new PropertyChangedCallback(LineHelper.UpdateX2Handler)));
            ReportItemHelper.UpdateFrameworkPropertyMetadata(LineHelper.Y2Property, typeof(LineControl), new FrameworkPropertyMetadata(new PropertyChangedCallback(LineHelper.UpdateY2Handler)));
        }

        /// <summary>
        /// StartPoint, EndPoint and LineGeometry all expose this same geometry, so their
        /// coordinates are local to the control and already include the stroke offsets.
        /// </summary>
        protected override Geometry DefiningGeometry
        {
            get { return _LineGeometry; }
        }

        public ReportControl OwnerReportControl
        {
            get
            {
                return _ownerReportControl;
            }
        }

        public Point StartPoint
        {
            get
            {
                return this._LineGeometry.StartPoint;
            }
        }

        public Point EndPoint
        {
            get
            {
                return this._LineGeometry.EndPoint;
            }
        }

        public Line RdlLine
        {
            get { return _RDLLine; }
        }

        public Style RdlStyle
        {
            get { return RdlReportItem.Style; }
        }

        public ReportItem RdlReportItem
        {
            get { return _RDLLine; }
        }

        public double? MinHeightInDiUnits
        {
            get { return LineDefaults.MinHeight; }
        }

        public double? MinWidthInDiUnits
        {
            get { return LineDefaults.MinWidth; }
        }

        public bool SelectionState
        {
            get { return _isSelected; }
            set { _isSelected = value; }
        }

        public IEnumerable<AdornerBase> GetSelectionStateAdorner()
        {
            return _adornerSelector.SelectAdorners();
        }

        internal LineGeometry LineGeometry
        {
            get
            {
                return this._LineGeometry;
            }
        }

        /// <summary>
        /// Creates the drop-preview adorner for this item, which will be used
        /// during drag-drop
        /// </summary>
        /// <returns></returns>
        public IDropPreviewAdorner GetDropPreviewAdorner()
        {
            return new DropPreviewAdorner(this, OwnerReportControl, false);
        }

        /// <summary>
        /// Computes a position of a line on the report canvas based on its location and the type of line - corner drawn upward or downward
        /// </summary>
        public void UpdateLinePosition()
        {
            double top = 0d;
            double left = 0d;

            Point startPt = new Point(0, 0);
            Point endPt = new Point(0, 0);

            // Width and height keep their sign here, and the branches below use that sign to pick
            // the corner of the bounding box where the line starts.
            double height = LengthUnitConverter.ConvertToDi(_RDLLine.Height);
            double width = LengthUnitConverter.ConvertToDi(_RDLLine.Width);

            //according to the RDL Specification, if the line is vertical or horizontal, then one
            //of the elements - width or height - is always zero
            if (_RDLLine.Width.Inches <= 0 && _RDLLine.Height.Inches <= 0) //The left corner of the horizontal line is the start point
            {
                // Both sizes zero or negative: the box origin moves to Left + Width, Top + Height,
                // and the line runs from the far corner back to it. Example in DI: Left 50, Top
                // 100, Width -30, Height -20 gives left 20, top 80, start (30, 20) and end (0, 0),
                // so the line runs from canvas (50, 100) to (20, 80). A zero-length line also
                // lands here.
                top = LengthUnitConverter.ConvertToDi(_RDLLine.Top) + LengthUnitConverter.ConvertToDi(_RDLLine.Height);
                left = LengthUnitConverter.ConvertToDi(_RDLLine.Left) + LengthUnitConverter.ConvertToDi(_RDLLine.Width);

                startPt.Y = Math.Abs(LengthUnitConverter.ConvertToDi(_RDLLine.Height));
                startPt.X = Math.Abs(LengthUnitConverter.ConvertToDi(_RDLLine.Width));

                endPt.Y = 0;
                endPt.X = 0;

                if(Logger.IsDebugEnabled)
                {
                    Logger.Debug("Q1 top: " + top + " left: " + left + " start X,Y : ("+startPt.X+","+startPt.Y +") end X,Y : ("+endPt.X+","+endPt.Y+")" );
                    Logger.Debug("Q1 RDL top,left,height,width " + _RDLLine.Top.Pixels + ", " + _RDLLine.Left.Pixels + ", " +  _RDLLine.Height.Pixels + ", " + _RDLLine.Width.Pixels);
                }
            }
            //if the width has any value, then we are dealing with horizontal line, 
            //where instead of left and top we have to use right bottom corner as source point
            else if (_RDLLine.Width.Pixels > 0 && _RDLLine.Height.Pixels <= 0)
            {
                // Positive width, height zero or negative: only top moves by the height. Example:
                // Left 50, Top 100, Width 40, Height -10 gives top 90, start (0, 10) and end (40,
                // 0), a line from canvas (50, 100) up to (90, 90).
                top = LengthUnitConverter.ConvertToDi(_RDLLine.Top) + LengthUnitConverter.ConvertToDi(_RDLLine.Height);
                left = LengthUnitConverter.ConvertToDi(_RDLLine.Left);

                startPt.Y = Math.Abs(LengthUnitConverter.ConvertToDi(_RDLLine.Height));
                startPt.X = 0;

                endPt.Y = 0;
                endPt.X = LengthUnitConverter.ConvertToDi(_RDLLine.Width);

                if(Logger.IsDebugEnabled)
                {
                    Logger.Debug("Q2 top: " + top + " left: " + left + " start X,Y : ("+startPt.X+","+startPt.Y +") end X,Y : ("+endPt.X+","+endPt.Y+")" );
                    Logger.Debug("Q2 RDL top,left,height,width " + _RDLLine.Top.Pixels + ", " + _RDLLine.Left.Pixels + ", " +  _RDLLine.Height.Pixels + ", " + _RDLLine.Width.Pixels);
                }
            }
            //if the height has any value, then we are dealing with vertical line,
            //where instead of left and top we have to use the upper right corner as source point
            else if (_RDLLine.Width.Pixels <= 0 && _RDLLine.Height.Pixels > 0)
            {
                // Positive height, width zero or negative: only left moves by the width. Example:
                // Left 50, Top 100, Width -40, Height 10 gives left 10, start (40, 0) and end (0,
                // 10), a line from canvas (50, 100) down to (10, 110).
                top = LengthUnitConverter.ConvertToDi(_RDLLine.Top);
                left = LengthUnitConverter.ConvertToDi(_RDLLine.Left) + LengthUnitConverter.ConvertToDi(_RDLLine.Width);

                startPt.Y = 0;
                startPt.X = Math.Abs(LengthUnitConverter.ConvertToDi(_RDLLine.Width));

                endPt.Y = LengthUnitConverter.ConvertToDi(_RDLLine.Height);
                endPt.X = 0;
                if(Logger.IsDebugEnabled)
                {
                    Logger.Debug("Q3 top: " + top + " left: " + left + " start X,Y : ("+startPt.X+","+startPt.Y +") end X,Y : ("+endPt.X+","+endPt.Y+")" );
                    Logger.Debug("Q3 RDL top,left,height,width " + _RDLLine.Top.Pixels + ", " + _RDLLine.Left.Pixels + ", " +  _RDLLine.Height.Pixels + ", " + _RDLLine.Width.Pixels);
                }
            }
            else if (_RDLLine.Width.Pixels > 0 && _RDLLine.Height.Pixels > 0)
            {
                // Both positive: the line runs from Left, Top to the bottom-right corner. For
                // example, Width 30 and Height 40 give start (0, 0) and end (30, 40).
                top = LengthUnitConverter.ConvertToDi(_RDLLine.Top);
                left = LengthUnitConverter.ConvertToDi(_RDLLine.Left);

                startPt.Y = 0;
                startPt.X = 0;

                endPt.Y = height;
                endPt.X = width;
                if (Logger.IsDebugEnabled)
                {
                    Logger.Debug("Q4 top: " + top + " left: " + left + " start X,Y : ("+startPt.X+","+startPt.Y +") end X,Y : ("+endPt.X+","+endPt.Y+")" );
                    Logger.Debug("Q4 RDL top,left,height,width " + _RDLLine.Top.Pixels + ", " + _RDLLine.Left.Pixels + ", " +  _RDLLine.Height.Pixels + ", " + _RDLLine.Width.Pixels);
                }
            }

            // The offsets move the points inward by half the stroke width across the line's
            // direction, so the stroke's outer half stays inside the control bounds. With a zero
            // or negative border width, both offsets stay zero.
            double lineWidth = LengthUnitConverter.ConvertToDi(_RDLLine.Style.BorderWidth.Default.Value);
            double xOffset = 0;
            double yOffset = 0;
            if (lineWidth > 0)
            {
                // A vertical line only needs room to the sides. A border of 2 gives xOffset 1, so
                // the control is 2 wide and the line sits at its centre.
                if (width == 0)
                {
                    xOffset = lineWidth / 2;
                    yOffset = 0;
                }
                else if (height == 0)
                {
                    xOffset = 0;
                    yOffset = lineWidth / 2;
                }
                else
                {
                    // For a diagonal, half the stroke width is split along the line's normal.
                    // Example: width 30, height 40 and border 2 give distance 50, factor 0.04,
                    // xOffset 0.8 and yOffset 0.6, so the control becomes 31.6 by 41.2.
                    double distance = Math.Sqrt((width * width + height * height));
                    double factor = lineWidth / distance;
                    xOffset = Math.Abs(height) * factor / 2;
                    yOffset = Math.Abs(width) * factor / 2;
                }
            }

            startPt.X += xOffset;
            startPt.Y += yOffset;
            endPt.X += xOffset;
            endPt.Y += yOffset;

            this._LineGeometry.StartPoint = startPt;
            this._LineGeometry.EndPoint = endPt;

            this.Width = Math.Abs(width) + xOffset * 2;
            this.Height = Math.Abs(height) + yOffset * 2;

            //Forcing arranged render size change, while updating width and height of the framework element
            this.RenderSize = new Size(Math.Abs(width) + xOffset * 2, Math.Abs(height) + yOffset * 2);

            // Subtracting the offsets puts the shifted points back on the RDL coordinates. With
            // left 50 and xOffset 0.8, the control sits at 49.2 and the start point at 50.
            Canvas.SetLeft(this, left - xOffset);
            Canvas.SetTop(this, top - yOffset);
        }

        private void LineControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler sits on the border width's Default object, so editing the width
            // recomputes the offsets and size. Unloaded can remove it with a new delegate because
            // delegates compare equal by target and method.
            _RDLLine.Style.BorderWidth.Default.PropertyChanged += new PropertyChangedEventHandler(this.HandleStyleBorderWidthChange);
            OwnerReportControl.RegisterContextMenuEventHandlers(this.ContextMenu);
        }

        private void LineControl_Unloaded(object sender, RoutedEventArgs e)
        {
            _RDLLine.Style.BorderWidth.Default.PropertyChanged -= new PropertyChangedEventHandler(this.HandleStyleBorderWidthChange);
            OwnerReportControl.UnregisterContextMenuEventHandlers(this.ContextMenu);
        }

        private void HandleStyleBorderWidthChange(object sender, PropertyChangedEventArgs e)
        {
            // The position depends on the border width through the stroke offsets, so any property
            // change on it triggers a full recalculation.
            this.UpdateLinePosition();
        }

        public ICommandManager GetCommandManager()
        {
            return _ownerReportControl.GetCommandManager();
        }
    }
}
