using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Input;
using System.Windows.Documents;
using TorriRa.UI.Controls;
using System;

namespace TorriRa.UI.Adorners
{
    /// <summary>
    /// This class is the Rubberband adorner, 
    /// it appear only if you make a drag & drop use it.
    /// </summary>
    public class RubberbandSelectionAdorner : Adorner
    {
        #region Fields (6) 
        /// <summary>
        /// This is the point where the selection started
        /// </summary>
        private Point _anchorPoint;
        /// <summary>
        /// This is the geometry of the rubber band
        /// </summary>
        private RectangleGeometry _geometry;
        /// <summary>
        /// This is the rubber band
        /// </summary>
        private System.Windows.Shapes.Path _rubberband;
        /// <summary>
        /// This is the creator of the simple container
        /// </summary>
        private DocumentControl _documentControl;
        /// <summary>
        /// This is the selected rectangle
        /// </summary>
        private Rect _selectRect;
        /// <summary>
        /// Adorner layer
        /// (permit to work in a specifed canvas cf msdn)
        /// </summary>
        private AdornerLayer _layer;
        #endregion Fields 

        #region Constructors (1) 
        /// <summary>
        /// Create an instance of Rubberband selection adorner
        /// </summary>
        /// <param name="documentControl"></param>
        public RubberbandSelectionAdorner(DocumentControl documentControl) : base(documentControl)
        {
            // The adorned element and _documentControl are the same control. This lets positions
            // taken relative to _documentControl match the adorner's own coordinates.
            _documentControl = documentControl;
            _layer = AdornerLayer.GetAdornerLayer(_documentControl);
            _selectRect = new Rect();
            _geometry = new RectangleGeometry();
            _rubberband = new System.Windows.Shapes.Path();
            _rubberband.Data = _geometry;

            _rubberband.StrokeThickness = 2;
            _rubberband.Stroke = Brushes.CornflowerBlue;
            _rubberband.Fill = Brushes.AliceBlue;
            _rubberband.Opacity = 0.6;
            // The band stays hidden until StartSelection shows it.
            _rubberband.Visibility = Visibility.Hidden;

            // This is the only visual child. VisualChildrenCount and GetVisualChild must stay in
            // step with it.
            AddVisualChild(_rubberband);

            // The band only follows the mouse and ends on button release while this adorner
            // receives those events.
            MouseMove += DrawSelection;
            MouseLeftButtonUp += EndSelection;
        }
        #endregion Constructors 

        #region Properties (3) 

        /// <summary>
        /// Property select Rect
        /// </summary>
        public Rect SelectRect
        {
            get { return _selectRect; }
        }
        /// <summary>
        ///  property Rubberband
        /// </summary>
        public System.Windows.Shapes.Path Rubberband
        {
            get { return _rubberband; }
        }
        /// <summary>
        ///  Number of children has the adorner (package it)
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                // Must match the single child added in the constructor.
                return 1;
            }
        }

        #endregion Properties 

        #region Methods (5) 

        /// <summary>
        /// Process the Arrange pass of layout
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        protected override Size ArrangeOverride(Size size)
        {
            Size finalSize = base.ArrangeOverride(size);
            ((UIElement)GetVisualChild(0)).Arrange(new Rect(new Point(), finalSize));
            return finalSize;
        }

        /// <summary>
        /// Method for drawing the rubberband. 
        /// </summary>
        /// <param name="sender">The object that sent the mouse event</param>
        /// <param name="e">The arguments for the mouse events</param>
        private void DrawSelection(object sender, MouseEventArgs e)
        {
            // Ensure that the left button of the mouse is pressed.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Point position = e.GetPosition(_documentControl);
                // Normalises the rectangle so dragging left or up still gives positive width and
                // height. For example, anchor (50,50) and mouse (20,80) give X 20, Y 50, Width 30,
                // Height 30.
                _selectRect.X = (position.X < _anchorPoint.X) ? position.X : _anchorPoint.X;
                _selectRect.Y = (position.Y < _anchorPoint.Y) ? position.Y : _anchorPoint.Y;
                _selectRect.Width = Math.Abs(position.X - _anchorPoint.X);
                _selectRect.Height = Math.Abs(position.Y - _anchorPoint.Y);
                // Updates the shared geometry; the path redraws from it.
                _geometry.Rect = _selectRect;
                InvalidateArrange();
            }
        }

        /// <summary>
        /// Finishes the selection of Adorner.
        /// </summary>
        /// <param name="sender">The object that sent the mouse event</param>
        /// <param name="e">The arguments for the mouse event</param>
        private void EndSelection(object sender, MouseButtonEventArgs e)
        {
            _rubberband.Visibility = Visibility.Hidden;
            ReleaseMouseCapture();
            // The bounds of the band's geometry decide which items the document selects; the
            // anchor is passed along with them.
            _documentControl.Document.RubberBandSelectObjects(_rubberband.Data.Bounds,_anchorPoint);                       
        }

        /// <summary>
        /// Get visual reports
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        protected override Visual GetVisualChild(int index)
        {
            // The index is ignored because there is exactly one child.
            return _rubberband;
        }

        /// <summary>
        /// Start the selection of Adorner
        /// </summary>
        /// <param name="anchorPoint"></param>
        public void StartSelection(Point anchorPoint)
        {
            this._anchorPoint = anchorPoint;
            // The band starts as a 1×1 rectangle at the anchor. A press and release with no
            // movement still passes a non-empty bounds.
            this._selectRect.Size = new Size(1, 1);
            this._selectRect.Location = _anchorPoint;
            _geometry.Rect = _selectRect;
            if (_rubberband.Visibility != Visibility.Visible)
            {
                _rubberband.Visibility = Visibility.Visible;
            }
        }

        #endregion Methods 
    }
}
