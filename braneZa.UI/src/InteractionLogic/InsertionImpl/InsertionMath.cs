using System;
using System.Linq;
using System.Windows;

using TorriRa.Sdk;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.UI.InteractionLogic.InsertionImpl
{
    internal static class InsertionMath
    {
        /// <summary>
        /// Calculates SizeAndPosition based on the start point, end point, & ReportItemType
        /// For lines, the SizeAndPos is simply calculate based on start end point.
        /// For items other that lines, the smallest point and smallest size
        /// will be computed from the start and end point.
        /// </summary>
        /// <param name="startPoint">startPoint</param>
        /// <param name="endPoint">endPoint</param>
        /// <param name="reportItemType">Type of element being aaded</param>
        /// <returns>A SizeAndPosition of the new element</returns>
        public static SizeAndPosition<double> GetSizeAndPosition(Point startPoint, Point endPoint, ReportItemType reportItemType)
        {
            // Lines keep signed extents so the direction of the drag is preserved. For example,
            // start (2,3) and end (1,1) give top 3, left 2, height -2, width -1. Other items use
            // the bounding box: top 1, left 1, height 2, width 1.
            SizeAndPosition<double> itemSizeAndPosition;

            if (ReportItemType.Line == reportItemType)
            {
                itemSizeAndPosition = new SizeAndPosition<double>(startPoint.Y,
                                                                  startPoint.X,
                                                                  endPoint.Y - startPoint.Y,
                                                                  endPoint.X - startPoint.X);
            }
            else
            {
                itemSizeAndPosition = new SizeAndPosition<double>(Math.Min(startPoint.Y, endPoint.Y),
                                                                  Math.Min(startPoint.X, endPoint.X),
                                                                  Math.Abs(endPoint.Y - startPoint.Y),
                                                                  Math.Abs(endPoint.X - startPoint.X));
            }

            return itemSizeAndPosition;
        }

        /// <summary>
        /// Checks if a point is inside of a region. If not, the returned point
        /// will return the closest point that is in the region.
        /// </summary>
        public static bool IsPointInRegion(SizeAndPosition<double> region, Point point, out Point adjustedPoint)
        {
            adjustedPoint = point;
            bool result = true;

            if (point.X < region.Left)
            {
                adjustedPoint.X = region.Left;
                result = false;
            }
            else if (point.X > region.Width + region.Left)
            {
                adjustedPoint.X = region.Width + region.Left;
                result = false;
            }

            if (point.Y < region.Top)
            {
                adjustedPoint.Y = region.Top;
                result = false;
            }
            else if (point.Y > region.Height + region.Top)
            {
                adjustedPoint.Y = region.Height + region.Top;
                result = false;
            }

            return result;
        }
    }
}
