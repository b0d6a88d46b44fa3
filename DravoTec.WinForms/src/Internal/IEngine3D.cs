/*
 * 3D engine for charts. It holds the view angles, transforms and projects Point3D values to screen
 * points, and draws lines, planes, polygons and solids such as cuboids, cylinders, cones, pyramids
 * and trapezoids onto an IGraphicsEx.
 */
using System;
using System.Drawing;

namespace DravoTec.WinForms.Internal
{
	public interface IEngine3D
	{
		int AngleX { get; }
		int AngleY { get; }
		bool Rotated { get; }
		/// <summary>
		/// Project and Transform take the point by ref; Transform returns nothing, so its result
		/// comes back through the point.
		/// </summary>
		Point Project(ref Point3D point);
		void Transform(ref Point3D point);
		/// <summary>
		/// The tested point comes back as a Point3D through out.
		/// </summary>
		bool IsVisible(int x, int y, int z, out Point3D point);
		void DrawLine(IGraphicsEx gx, Pen pen, int x1, int y1, int z1, int x2, int y2, int z2);
		/// <summary>
		/// MoveTo3D takes no pen while LineTo3D takes one, so the two pair as a move followed by a
		/// line.
		/// </summary>
		void MoveTo3D(IGraphicsEx gx, int x, int y, int z);
		void LineTo3D(IGraphicsEx gx, Pen pen, int x, int y, int z);
		void EraseBkgnd(IGraphicsEx gx, Color color);
		void SelectColor(IGraphicsEx gx, Brush brush, Color color, BorderEffect effect);
		/// <summary>
		/// SelectView and Resize take RECT values by ref rather than Rectangle.
		/// </summary>
		void SelectView(ref RECT viewRect, ref RECT chartRect, int zMin, int zMax);
		void Resize(ref RECT rect, int angle, int depth, int depthCount);
		void Plane(IGraphicsEx gx, Point3D[] points, int count, Brush brush, Pen pen);
		void Polygon3D(IGraphicsEx gx, Point3D[] points, int count, Brush brush, Pen pen);
		/// <summary>
		/// The solids share brush, pen, clipped brush, faces and flags; Cone and Pyramid add value
		/// and marker, Pyramid adds a side count, and Trapezoid adds heights at each end.
		/// </summary>
		void Cuboid(IGraphicsEx gx, Point3D min, Point3D max, Brush brush, Pen pen, Brush clippedBrush, Face faces, Flag3D flags);
		void Cylinder(IGraphicsEx gx, Point3D min, Point3D max, Brush brush, Pen pen, Brush clippedBrush, Face faces, Flag3D flags);
		void Cone(IGraphicsEx gx, Point3D min, Point3D max, Brush brush, Pen pen, Brush clippedBrush, Face faces, Flag3D flags, int value, int marker);
		void Pyramid(IGraphicsEx gx, Point3D min, Point3D max, Brush brush, Pen pen, Brush clippedBrush, Face faces, Flag3D flags, int value, int marker, int sides);
		void Trapezoid(IGraphicsEx gx, Point3D from, Point3D to, Brush brush, Pen pen, Brush clippedBrush, Face faces, Flag3D flags, int heightFrom, int heightTo);
	}
}
