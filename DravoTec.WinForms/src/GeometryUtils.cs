/*
 * Static helpers for geometry on ellipses: converting and normalizing angles, finding points on an
 * ellipse, measuring how far a point lies from an ellipse's edge, and nudging a rectangle inside
 * an ellipse. DistanceToEllipseBoundary feeds TryMoveRectangleClear, GetEllipsePoint feeds both
 * GetEllipsePointRounded and GetEllipseAngleForPoint, and PointDistance feeds DistanceToSegment.
 * No state is shared, and the private constructor keeps the class from being instantiated
 * elsewhere.
 */
using System.Drawing;
using System;
namespace DravoTec.WinForms
{
	internal class GeometryUtils
	{
		public const double Tolerance = 1E-13;
		private GeometryUtils()
		{
		}
		/// <summary>
		/// The tolerance is added before flooring, so 2.99999999999995 becomes 3 rather than 2.
		/// </summary>
		public static double RoundDownWithTolerance(double value)
		{
			return Math.Floor(value + 1E-13);
		}
		/// <summary>
		/// The tolerance is subtracted before rounding up, so 3.00000000000005 becomes 3 rather
		/// than 4.
		/// </summary>
		public static double RoundUpWithTolerance(double value)
		{
			return Math.Ceiling(value - 1E-13);
		}
		public static double ToRadians(double degrees)
		{
			return degrees * 3.141592653589793 / 180;
		}
		public static double ToDegrees(double radians)
		{
			return radians * 180 / 3.141592653589793;
		}
		/// <summary>
		/// Returns the polar radius of the ellipse along the ray through the point, minus the
		/// point's distance from the center: positive inside, negative outside. Example: radii 10
		/// and 5 with offset (3,4) give sin 0.8 and cos 0.6, a boundary of 50/sqrt(73), about 5.85,
		/// and a result of about 0.85. Atan loses the quadrant, but only squared sin and cos are
		/// used.
		/// </summary>
		public static double DistanceToEllipseBoundary(int x, int y, int centerX, int centerY, int radiusX, int radiusY)
		{
			x -= centerX;
			y -= centerY;
			// A point on either axis is measured straight along that axis to the edge. This also
			// keeps x = 0 out of the division below.
			if (x == 0 || y == 0)
			{
				return x == 0 ? radiusY - Math.Abs(y) : radiusX - Math.Abs(x);
			}
			double ratio = (double)y / x;
			double angle = Math.Atan(ratio);
			double sin = Math.Sin(angle);
			double cos = Math.Cos(angle);
			double radiusXSquared = (double)radiusX * radiusX;
			double radiusYSquared = (double)radiusY * radiusY;
			double boundary = Math.Sqrt(radiusXSquared * radiusYSquared / (radiusXSquared * sin * sin + radiusYSquared * cos * cos));
			double distance = Math.Sqrt(x * x + y * y);
			return boundary - distance;
		}
		/// <summary>
		/// Returns false, leaving rect unchanged, as soon as any corner lies outside the ellipse.
		/// Otherwise rect moves by half the smallest corner margin toward angle, which is in
		/// radians because it goes straight to Math.Cos. The center and radii come from integer
		/// division.
		/// </summary>
		public static bool TryMoveRectangleClear(ref Rectangle rect, ref Rectangle ellipse, double angle)
		{
			int radiusX = ellipse.Width / 2;
			int radiusY = ellipse.Height / 2;
			int x = (ellipse.X + ellipse.Right) / 2;
			int y = (ellipse.Y + ellipse.Bottom) / 2;
			double min = DistanceToEllipseBoundary(rect.Right, rect.Y, x, y, radiusX, radiusY);
			if (min < 0)
			{
				return false;
			}
			double val = DistanceToEllipseBoundary(rect.Right, rect.Bottom, x, y, radiusX, radiusY);
			if (val < 0)
			{
				return false;
			}
			if (val < min)
			{
				min = val;
			}
			val = DistanceToEllipseBoundary(rect.X, rect.Bottom, x, y, radiusX, radiusY);
			if (val < 0)
			{
				return false;
			}
			if (val < min)
			{
				min = val;
			}
			val = DistanceToEllipseBoundary(rect.X, rect.Y, x, y, radiusX, radiusY);
			if (val < 0)
			{
				return false;
			}
			if (val < min)
			{
				min = val;
			}
			// Example: a margin of 10 at angle 0 moves X by 5. The casts truncate toward zero.
			rect.X += (int)(min * Math.Cos(angle) / 2);
			rect.Y += (int)(min * Math.Sin(angle) / 2);
			return true;
		}
		/// <summary>
		/// Brings the angle into [0, 360) by whole turns, so the loop count grows with the angle's
		/// size.
		/// </summary>
		public static void NormalizeAngleDouble(ref double angle)
		{
			while (angle >= 360)
			{
				angle -= 360;
			}
			while (angle < 0)
			{
				angle += 360;
			}
		}
		public static void NormalizeAngleShort(ref short angle)
		{
			while (angle >= 360)
			{
				angle = (short)(angle - 360);
			}
			while (angle < 0)
			{
				angle = (short)(angle + 360);
			}
		}
		public static void NormalizeAngleInt(ref int angle)
		{
			while (angle >= 360)
			{
				angle -= 360;
			}
			while (angle < 0)
			{
				angle += 360;
			}
		}
		public static void NormalizeAngleFloat(ref float angle)
		{
			while (angle >= 360.0)
			{
				angle -= 360f;
			}
			while (angle < 0f)
			{
				angle += 360f;
			}
		}
		/// <summary>
		/// Treats angle as the parametric angle and returns the polar angle of the resulting point.
		/// Radii within 2 of each other count as a circle. Atan2 gives values in (-180, 180], so
		/// 270 on radii 10 and 5 yields -90, which is lifted back to 270.
		/// </summary>
		public static double GetEllipseAngleForPoint(double angle, int radiusX, int radiusY)
		{
			if (Math.Abs(radiusX - radiusY) <= 2)
			{
				return angle;
			}
			double x;
			double y;
			GetEllipsePoint(angle, radiusX, radiusY, 0, 0, out x, out y);
			double result = AngleFromVector(x, y);
			if (result < 0 && angle > 0)
			{
				result += 360;
			}
			return result;
		}
		public static double AngleFromVector(double x, double y)
		{
			return ToDegrees(Math.Atan2(y, x));
		}
		public static void GetEllipsePoint(double angle, int radiusX, int radiusY, int centerX, int centerY, out double x, out double y)
		{
			double radians = ToRadians(angle);
			double sin = Math.Sin(radians);
			double cos = Math.Cos(radians);
			if (sin == 0 && cos == 0)
			{
				sin = 0;
				cos = 1;
			}
			y = centerY + radiusY * sin;
			x = centerX + radiusX * cos;
		}
		public static void GetEllipsePointRounded(double angle, int radiusX, int radiusY, int centerX, int centerY, out int x, out int y)
		{
			double pointX;
			double pointY;
			GetEllipsePoint(angle, radiusX, radiusY, centerX, centerY, out pointX, out pointY);
			// Floor(v + 0.5) sends halves upward: 2.5 becomes 3 and -2.5 becomes -2.
			y = (int)Math.Floor(pointY + 0.5);
			x = (int)Math.Floor(pointX + 0.5);
		}
		/// <summary>
		/// Near-circular radii return the input angle. Otherwise, the result is the input angle,
		/// shifted by -180 when flip is set or it lies in [-270, -90), minus the polar angle of the
		/// point derived from the phase.
		/// </summary>
		public static double ConvertEllipseAngle(double angle, double radiusX, double radiusY, bool flip)
		{
			if (Math.Abs(radiusX - radiusY) <= 2)
			{
				return angle;
			}
			double radians = ToRadians(angle);
			double phase = Math.Atan2(-(radiusY * radiusY * Math.Tan(radians)), radiusX * radiusX);
			double sin = Math.Sin(phase);
			double cos = Math.Cos(phase);
			double x = radiusX * radiusY * Math.Cos(phase + radians) / Math.Sqrt(radiusX * radiusX * sin * sin + radiusY * radiusY * cos * cos);
			double y = radiusX * radiusY * Math.Sin(phase + radians) / Math.Sqrt(radiusX * radiusX * sin * sin + radiusY * radiusY * cos * cos);
			if (flip || (angle < -90 && angle >= -270))
			{
				angle -= 180;
			}
			return angle - AngleFromVector(x, y);
		}
		/// <summary>
		/// Example: 10 gives 3 and 4. For 7, 2 × 3 falls short, so upper rises to 4. For 9, both
		/// are 3.
		/// </summary>
		public static void GetIntegerSqrtBounds(int value, out int lower, out int upper)
		{
			double root = Math.Sqrt(value);
			lower = (int)Math.Floor(root);
			upper = (int)Math.Ceiling(root);
			if (lower * upper < value)
			{
				upper++;
			}
		}
		public static double PointDistance(Point first, Point second)
		{
			return Math.Sqrt((first.X - second.X) * (first.X - second.X) + (first.Y - second.Y) * (first.Y - second.Y));
		}
		public static double DistanceToSegment(Point point, Point start, Point end)
		{
			double length = PointDistance(start, end);
			// The projection ratio is clamped to [0, 1], so a point beyond either end measures to
			// that end; a zero-length segment (NaN ratio) measures to start. Integer math in the
			// numerator is exact before it is divided as a double.
			double ratio = ((point.X - start.X) * (end.X - start.X) + (point.Y - start.Y) * (end.Y - start.Y)) / (length * length);
			ratio = ratio > 1.0 ? 1.0 : (ratio > 0.0 ? ratio : 0.0);
			// Truncating the projection measures the distance to a whole-pixel point near the
			// exact foot of the perpendicular.
			Point projection = new Point((int)(start.X + ratio * (end.X - start.X)), (int)(start.Y + ratio * (end.Y - start.Y)));
			return PointDistance(point, projection);
		}
	}
}
