/*
 * Builds the WPF adorners that report item controls in the designer carry. Each single-adorner
 * method constructs one adorner type, with sizes taken from Constants. The array methods pair a
 * selection adorner with a resizing adorner for the same element, in selection-then-resizing
 * order. There are three pairings: default items, charts and lines.
 */
using TorriRa.UI.Adorners;
using System.Windows.Controls;
using System.Windows;

namespace TorriRa.UI.ReportControls
{
    internal static class ReportItemCtrlAdornerFactory
    {
        public static AdornerBase[] CreateDefaultActiveAdorners(FrameworkElement element)
        {
            // Default items get the draggable circle adorner together with a resizing adorner
            // whose thumbs match the circle size.
            return new AdornerBase[] { 
                CreateDraggableSimpleCircleAdorner(element),
                CreateResizingAdorner(element)
               };
        }

        public static AdornerBase CreateResizingAdorner(FrameworkElement element)
        {
            // Each thumb is twice the corner circle radius on both axes, so it is as large as the
            // circle's diameter.
            return new ResizingAdorner(element,
                new DefaultResizingAdornerThumbsManager(ArrangeModeType.OutsideOfBorder,
                                                        new Size(Constants.SelectionAdornerCornerCircleRadius *
                                                                 2,
                                                                 Constants.SelectionAdornerCornerCircleRadius *
                                                                 2)));
        }

        /// <summary>
        /// This differs from CreateDraggableSimpleCircleAdorner only in passing false instead of
        /// true as the flag argument.
        /// </summary>
        public static AdornerBase CreateSimpleCircleAdorner(FrameworkElement element)
        {
            return new SimpleCircleAdorner(element,
                Constants.SelectionAdornerBorderThickness,
                Constants.SelectionAdornerCornerCircleRadius,
                false, ArrangeModeType.OutsideOfBorder);
        }

        public static AdornerBase CreateDraggableSimpleCircleAdorner(FrameworkElement element)
        {
            return new SimpleCircleAdorner(element,
                Constants.SelectionAdornerBorderThickness,
                Constants.SelectionAdornerCornerCircleRadius,
                true, ArrangeModeType.OutsideOfBorder);
        }

        /// <summary>
        /// Grid controls keep the common ResizingAdorner but swap in a grid-specific thumbs manager
        /// and pass no size or arrange mode.
        /// </summary>
        public static AdornerBase CreateGridCtrlResizingAdorner(Primatives.GridControl gridCtrl)
        {
            return new ResizingAdorner(gridCtrl, new GridResizingAdornerThumbsManager());
        }

        /// <summary>
        /// Charts use a rectangle selection adorner instead of the circle one, always created with
        /// isDraggable set to true.
        /// </summary>
        public static AdornerBase[] CreateChartActiveAdorners(FrameworkElement element)
        {
            return new AdornerBase[] { 
                CreateChartSelectionAdorner(element, true),
                CreateChartResizingAdorner(element)
               };
        }
        public static AdornerBase CreateChartResizingAdorner(FrameworkElement element)
        {
            // The thumb side is the chart border thickness plus half the rectangle adorner's outer
            // border thickness. For a border of 4 and an outer border of 2, the thumbs are 5 by 5.
            return new ResizingAdorner(element,
                new DefaultResizingAdornerThumbsManager(ArrangeModeType.OutsideOfBorder,
                                                        new Size(Constants.ChartSelectionAdornerBorderThickness
                                                        + Constants.SimpleRectangleAdornerOuterBorderThickness/2,
                                                        Constants.ChartSelectionAdornerBorderThickness
                                                        + Constants.SimpleRectangleAdornerOuterBorderThickness/2)));
        }

        public static AdornerBase CreateChartSelectionAdorner(FrameworkElement element, bool isDraggable)
        {
            // The caller chooses isDraggable, so the same rectangle adorner can serve as a fixed
            // or a movable selection frame.
            return new SimpleRectangleAdorner(element,
                  Constants.ChartSelectionAdornerBorderThickness,
                  Constants.ChartSelectionAdornerCornerCircleRadius,
                  isDraggable);
        }

        public static AdornerBase CreateLineResizingAdorner(LineControl lineCtrl)
        {
            return new LineResizingAdorner(lineCtrl);
        }

        /// <summary>
        /// Lines use their own selection and resizing adorner types, built from the LineControl
        /// rather than a general FrameworkElement.
        /// </summary>
        public static AdornerBase[] CreateAdjustableLineAdorners(LineControl lineCtrl)
        {
            return new AdornerBase[] { 
                CreateLineSelectionAdorner(lineCtrl),
                CreateLineResizingAdorner(lineCtrl)
               };
        }

        public static AdornerBase CreateLineSelectionAdorner(LineControl lineCtrl)
        {
            return new LineSelectionAdorner(lineCtrl);
        }
    }
}
