/*
 * Registers four double dependency properties, X1, Y1, X2 and Y2, all owned by this type with a
 * default value of NaN, and supplies four static handlers that pass a change on to a LineControl's
 * UpdateLinePosition. Each handler does the same thing for its own coordinate, so a LineControl
 * recomputes its whole position whichever end point moved.
 */
using System;
using System.Windows;

namespace TorriRa.UI.ReportControls
{
    internal class LineHelper : DependencyObject
    {
        /// <summary>
        /// The private constructor keeps the type from being created, so it only serves as the
        /// owner of the registrations and as a holder for the handlers.
        /// </summary>
        private LineHelper()
        {
        }

        /// <summary>
        /// The X1 DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty X1Property =
            DependencyProperty.Register("X1", typeof(double), typeof(LineHelper),
                                        new PropertyMetadata(Double.NaN));

        /// <summary>
        /// The handler signature matches a property-changed callback; any object that is not a
        /// LineControl is ignored and nothing happens.
        /// </summary>
        internal static void UpdateX1Handler(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            LineControl lineControl = obj as LineControl;
            if (null == lineControl)
            {
                return;
            }
            lineControl.UpdateLinePosition();
        }


        /// <summary>
        /// The Y1 DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty Y1Property =
            DependencyProperty.Register("Y1", typeof(double), typeof(LineHelper),
                                        new PropertyMetadata(Double.NaN));
        internal static void UpdateY1Handler(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            LineControl lineControl = obj as LineControl;
            if (null == lineControl)
            {
                return;
            }
            lineControl.UpdateLinePosition();
        }


        /// <summary>
        /// The X2 DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty X2Property =
            DependencyProperty.Register("X2", typeof(double), typeof(LineHelper),
                                        new PropertyMetadata(Double.NaN));
        internal static void UpdateX2Handler(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            LineControl lineControl = obj as LineControl;
            if (null == lineControl)
            {
                return;
            }
            lineControl.UpdateLinePosition();
        }


        /// <summary>
        /// The Y2 DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty Y2Property =
            DependencyProperty.Register("Y2", typeof(double), typeof(LineHelper),
                                        new PropertyMetadata(Double.NaN));
        internal static void UpdateY2Handler(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            LineControl lineControl = obj as LineControl;
            if (null == lineControl)
            {
                return;
            }
            lineControl.UpdateLinePosition();
        }
    }
}
