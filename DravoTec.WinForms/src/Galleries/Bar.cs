/*
 * Bar models bar, cube and Gantt charts. GetProperties gives each subgallery's capability flags
 * and adds SideBySide unless Overlap is set. Paint places each point inside its category slot,
 * picks which faces of a 3D box to draw and hands them to DrawBar. DrawBar turns the coordinates
 * into a min/max box, swapping axes for horizontal charts and clamping cubes, then calls the 3D
 * engine for the bar's shape. Setting Overlap uses the ambient supplied through SetAmbient to
 * recompute the global flags and repaint.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;

using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Galleries {
	[
		DesignerSerializer( "DravoTec.Designer.GalleryObjSerializer,DravoTec.Designer, Version=7.0.1500.0", typeof( CodeDomSerializer ) )
    ]
    public sealed class Bar : IGalleryType, IRequiresAmbient, IPersistable {
		/// <summary>
		/// Stays null until SetAmbient is called; the Overlap setter checks for null, so setting
		/// Overlap before that changes only the field.
		/// </summary>
		IAmbient ambient;
        /// <summary>
        /// Filled from GetAttr with DesignString and returned by ToString; while it is null,
        /// ToString falls back to "Bar".
        /// </summary>
        string designString;
        bool overlap;

        public Bar() {
            overlap = false;
        }

        void IRequiresAmbient.SetAmbient( IAmbient value ) {
			ambient = value;
		}

        void IPersistable.Serialize(bool saving, IPersistBase persist) {
            // Overlap is the only persisted value, with false as its default.
            persist.Serialize("Overlap", ref overlap, false);
        }

		void IGalleryType.Reset() {
		}

        int IGalleryType.GetNumSeries(int subGallery) {
            return 1;
		}

        GalleryProp IGalleryType.GetProperties(int subGallery) {
            // A subgallery that matches no case keeps None here, so it ends up with at most
            // SideBySide.
            GalleryProp prop = GalleryProp.None;
            switch (subGallery) {
                case (int)Gallery.Bar:
                    prop = GalleryProp.Stacked
                        | GalleryProp.Horz
                        | GalleryProp.Cylinder
                        | GalleryProp.Axis
                        | GalleryProp.UseIniValues;
                    break;

                case (int)Gallery.Cube:
                    prop = GalleryProp.Horz
                        | GalleryProp.Cylinder
                        | GalleryProp.Axis;
                    break;

                case (int)Gallery.Gantt:
                    prop = GalleryProp.Stacked
                        | GalleryProp.Horz
                        | GalleryProp.Cylinder
                        | GalleryProp.Axis
                        | GalleryProp.UseIniValues
                        | GalleryProp.AlwaysHorz;
                    break;
            }
            // Applies to every subgallery, including unmatched ones, so with Overlap false the
            // series get separate lanes in each slot.
            if (!overlap)
                prop |= GalleryProp.SideBySide;
            return prop;
		}

        object IGalleryType.GetAttr(int subGallery, GalleryAttribute attribute, object parameter, PaintMarkBase paint) {
            switch (attribute) {
                case GalleryAttribute.DesignString:
                    // A non-string parameter becomes null, which brings ToString back to "Bar".
                    designString = parameter as string;
                    break;

                case GalleryAttribute.Highlight:
					return Chart.GetPointAttributes( Gallery.Bar, parameter );

                case GalleryAttribute.NumSeriesPaint:
                    break;
            }
            // NumSeriesPaint, DesignString and any unlisted attribute all return null.
            return null;
        }

		void IGalleryType.Paint( int subGalleryType, PaintMarkBase paint, out int seriesStep, out int pointStep ) {
			int yValue;
			int width;
			yValue = paint.m_xyValue;
            // Half the gap between the slot distance and the bar width, rounded up; with m_xyDist
            // 20 and m_xyWidth 13 this gives (20-13+1)/2 = 4, so left moves 4 pixels in the x
            // direction.
            int extra_width = (paint.m_xyDist - paint.m_xyWidth + 1) / 2;
            int left = paint.m_xyIndex + paint.m_scaleInfo.m_xSign * extra_width;

            // With several side-by-side series, the bar width is split into m_nSideBySide lanes,
            // and this series takes the lane bounded by m_nSide and m_nSide+1, each scaled by
            // m_xyWidth over m_nSideBySide; width is the absolute distance between the lane edges.
            if (paint.m_nSideBySide > 1) {
                int right = left + paint.m_scaleInfo.m_xSign * DrawingHelpers.MultiplyDivide(paint.m_nSide + 1, paint.m_xyWidth, paint.m_nSideBySide);
                left += paint.m_scaleInfo.m_xSign * DrawingHelpers.MultiplyDivide(paint.m_nSide, paint.m_xyWidth, paint.m_nSideBySide);
                width = Math.Abs(right - left);
            }
            else {
                // With a single lane (m_nSideBySide of 1) this is just m_xyWidth, never less than
                // 1.
                width = Math.Max(paint.m_xyWidth / paint.m_nSideBySide, 1);
            }

            if (paint.m_bPaint) {
                Face sides;
                // For stacked 3D bars the four side faces are always drawn; the ends are added
                // only for the first bar in a stack, and later bars add only the face on their
                // value side; during detection, only the last series gets these extra faces.
                if (paint.m_attributesThis.stacked != Stacked.None && paint.IsFlag( AttributesFlags.Show3D)) {
                    sides = Face.Front | Face.Back | Face.Right | Face.Left;
                    if (!paint.m_bDetecting || paint.m_currentSeries == paint.m_lastSeries) {
                        bool firstInStack;
                        if (paint.m_scaleInfo.m_multiStacked) {
                            // In multi-stacked mode the bar counts as first when its marker value
                            // equals its own value; otherwise it is first only for the first
                            // series.
                            firstInStack = paint.m_dMarkerValue == paint.m_dValue;
                        }
                        else {
                            firstInStack = paint.m_currentSeries == paint.m_firstSeries;
                        }
                        if (firstInStack) {
                            sides |= Face.Top | Face.Bottom;
                        }
                        else if (paint.m_dValue * paint.m_axisY.PixelsPerUnit > 0) {
                            sides |= Face.PositiveValue;
                        }
                        else {
                            sides |= Face.NegativeValue;
                        }
                    }
                }
                else {
                    sides = Face.All;
                }
                if (!paint.m_bDetecting) {
                    // The border effect bits are cast straight into face flags, and only when
                    // drawing rather than detecting.
                    sides |= (Face)paint.m_attributesThis.borderEffect;
                }
                Bar.DrawBar( paint, left, yValue, width, paint.m_xyZero, paint.m_p3DMarker.z, paint.m_zWidth, sides, paint.m_dValue );
            }

            // Moves the index to the bar's centre before GetPointPos, so the point position
            // follows the lane rather than the slot; left 100, sign 1 and width 10 give 105.
            paint.m_xyIndex = left + paint.m_scaleInfo.m_xSign * width / 2;
            paint.GetPointPos();

            // Stacked, multi-stacked or unclustered 3D charts advance by series; other charts
            // advance by point.
            if ((!paint.IsFlag(AttributesFlags.Cluster) && paint.IsFlag(AttributesFlags.Show3D))
                || paint.m_attributesThis.stacked != Stacked.None
                || paint.m_scaleInfo.m_multiStacked) {
                seriesStep = 1;
                pointStep = 0;
            }
            else {
                seriesStep = 0;
                pointStep = 1;
            }
		}

		internal static void DrawBar( PaintMarkBase paint, int xLeft, int yHigh, int desiredWidth, int yLow, int z, int zWidth, Face sides, double dValue ) {
			// Negative depth is clamped to 0 and width to at least 1 pixel.
			z = Math.Max(z, 0);
			desiredWidth = Math.Max(desiredWidth, 1);
			// A zero-height flat bar without borders is stretched by one pixel so the box is not
			// empty.
			if (yHigh == yLow && !paint.IsFlag(AttributesFlags.Show3D) && !paint.m_bBorders) {
				yLow++;
			}
            bool isCube = paint.m_attributesThis.gallery == Gallery.Cube;
			// A cube's far edge sits desiredWidth pixels beyond m_xyLastValue, toward yLow; it is
			// then clamped between m_maxYPix and m_minYPix, and a cube that collapses to zero
			// height is not drawn.
			int yCube = paint.m_xyLastValue + (yLow < yHigh ? -desiredWidth : desiredWidth);
			if (paint.m_scaleInfo.m_bHorizontal) {
				if (isCube) {
					yLow = Math.Min(yCube, paint.m_minYPix );
					yLow = Math.Max(yLow, paint.m_maxYPix );
					if (yLow == yHigh)
						return;
				}
				// In horizontal mode the value extent becomes the width and the category extent
				// becomes the y span. For xLeft 50, yHigh 200, yLow 120, width 10 and sign 1, the
				// box ends up with x from 120 to 200 and y from 58 to 49.
				int width = desiredWidth - 1;
				desiredWidth = yHigh - yLow;
				yHigh = xLeft + paint.m_scaleInfo.m_xSign * width;
				DrawingHelpers.SwapInts(ref xLeft, ref yLow);
				yHigh--;
				yLow--;
			}
			else if (isCube) {
				yLow = Math.Min(yCube, paint.m_minYPix );
				yLow = Math.Max(yLow, paint.m_maxYPix );
				if (yLow == yHigh)
					return;
			}

			Point3D min = new Point3D();
			min.x = xLeft;
			min.y = yHigh;
			min.z = z;
			Point3D max = new Point3D();
			max.x = xLeft + desiredWidth;
			max.y = yLow;
			max.z = z + zWidth;

			Brush brushClipped;
			// The clipped brush is passed only when the point lies partly outside the plot;
			// otherwise the engine gets null.
			if (paint.m_clippedFlags != Outside.None) {
				brushClipped = paint.m_brushClipped;
			}
			else {
				brushClipped = null;
			}
			Flag3D flag = Flag3D.None;
            if (paint.m_scaleInfo.m_bHorizontal)
                flag |= Flag3D.Horizontal;
			if (paint.IsFlag( AttributesFlags.InternalBorder ))
				flag |= Flag3D.InternalBorder;

			// A bar shape with no case here draws nothing.
			switch (paint.m_attributesThis.barShape) {
				case BarShape.Rectangle:
					paint.m_engine3D.Cuboid( paint.m_gx, min, max, paint.m_brushFill, paint.m_penBorder,
						brushClipped, sides, flag );
					return;
				case BarShape.Cylinder:
					paint.m_engine3D.Cylinder( paint.m_gx, min, max, paint.m_brushFill, paint.m_penBorder,
						brushClipped, sides, flag );
					return;
				case BarShape.Cone:
				case BarShape.Pyramid:
					int yValue = 0;
					int iYMarker = 0;
					// For stacked cones and pyramids, yValue is the pixel length of the stack
					// total and iYMarker is the pixel length of this bar's value minus its marker
					// value. Stacked100 uses 1 or 100, depending on whether the labels use
					// percentage format. Unstacked shapes pass 0 for both.
					if (paint.m_attributesThis.stacked != Stacked.None) {
						double yValueTotal;
						if (paint.m_attributesThis.stacked == Stacked.Stacked100) {
							yValueTotal = paint.m_axisY.LabelsFormat.IsPercentage ? 1 : 100;
						}
						else if (paint.m_dValue < 0) {
							yValueTotal = paint.m_dTotalValueN;
						}
						else {
							yValueTotal = paint.m_dTotalValueP;
						}
                        yValue = paint.m_axisY.DistanceToPixel(yValueTotal);
						iYMarker = paint.m_axisY.DistanceToPixel(paint.m_dValue - paint.m_dMarkerValue);
					}
                    if (paint.m_attributesThis.barShape == BarShape.Cone)
                    {
                        paint.m_engine3D.Cone(paint.m_gx, min, max, paint.m_brushFill, paint.m_penBorder,
                            brushClipped, sides, flag, yValue, iYMarker);
                        return;
                    }
                    paint.m_engine3D.Pyramid(paint.m_gx, min, max, paint.m_brushFill, paint.m_penBorder,
                        brushClipped, sides, flag, yValue, iYMarker, 4);
                    return;
			}
        }

        public override string ToString() {
            return designString != null ? designString : "Bar";
        }

        [
        NotifyParentProperty(true),
        EldevexDescription("Bar.Overlap"),
        DefaultValue(false)
        ]
        public bool Overlap {
            get { return overlap; }
            set {
                overlap = value;
                if (ambient != null) {
                    AttributesBase attr = ambient.GlobalAttributes;
                    // Recomputes typeProp by calling GetProperties on the global gallery type for
                    // the current gallery, so the SideBySide change takes effect; CreateBitmaps is
                    // also requested on the repaint.
                    attr.typeProp = attr.galleryType.GetProperties((int) attr.gallery);
                    ambient.Repaint( RepaintFlags.NeedInflatePlotArea | RepaintFlags.Invalidate | RepaintFlags.CreateBitmaps );
                }
            }
        }
    }
}
