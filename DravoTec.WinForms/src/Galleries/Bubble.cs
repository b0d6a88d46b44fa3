/*
 * Bubble draws bubble charts from pairs of series: one series gives the bubble's position and the
 * series after it gives the bubble's size. The flip field is shared across Paint calls. It
 * alternates between drawing and skipping so that each size series is passed over, and Reset
 * clears it so that a pass starts from a known state. Bubble size comes from the size series'
 * value, scaled against that series' Y-axis range, up to MaximumBubbleSize. BubbleDesign fills
 * random size values for design-time sample data.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;

using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Galleries {
	[
		DesignerSerializer( "DravoTec.Designer.GalleryObjSerializer,DravoTec.Designer, Version=7.0.1500.0", typeof( CodeDomSerializer ) )
    ]
    public sealed class Bubble : IGalleryType, IRequiresAmbient, IPersistable {
		const int DefaultMaximumBubbleSize = 20;
		IAmbient ambient;
        int maximumBubbleSize;
        bool flip;

        public Bubble() {
            maximumBubbleSize = DefaultMaximumBubbleSize;
        }

        void IRequiresAmbient.SetAmbient( IAmbient value ) {
			ambient = value;
		}

        void IPersistable.Serialize(bool saving, IPersistBase persist) {
            // Only MaximumBubbleSize is persisted, with 20 as its default; flip is runtime state.
            persist.Serialize("MaximumBubbleSize", ref maximumBubbleSize, DefaultMaximumBubbleSize);
        }


		void IGalleryType.Reset() {
			// flip false means that, with ascending series, the next Paint call draws.
			flip = false;
		}

        int IGalleryType.GetNumSeries(int subGallery) {
            return 2;
        }

        GalleryProp IGalleryType.GetProperties(int subGallery) {
            return GalleryProp.Horz | GalleryProp.Marker | GalleryProp.XY | GalleryProp.Centered | GalleryProp.Axis;
		}

        object IGalleryType.GetAttr(int subGallery, GalleryAttribute attribute, object parameter, PaintMarkBase paint) {
            switch (attribute) {
                case GalleryAttribute.DesignObject:
                    // Each request creates a new design object.
                    return new BubbleDesign();
            }
            return null;
        }

		void IGalleryType.Paint( int subGalleryType, PaintMarkBase paint, out int seriesStep, out int pointStep ) {
            int x, y, smallerSide, scaleY;
			AxisY axisY;
			double scale;
            AxisX axisX;

            bool draw;
            // With ascending series, calls draw while flip is false, so the first call draws and
            // the second skips. With descending series, the first call skips. With a single
            // series, every call draws. Every call toggles flip.
            if (paint.m_firstSeries < paint.m_lastSeries) {
                draw = !flip;
            }
            else if (paint.m_firstSeries > paint.m_lastSeries) {
                draw = flip;
            }
            else {
                draw = true;
            }

            if (!draw) {
                // Skipped calls still step by one series, so they move on to the next pair.
                paint.m_bPaint = false;
                seriesStep = 1;
                pointStep = 0;
                flip = !flip;
                return;
            }

            flip = !flip;
            x = paint.m_p3DMarker.x;
            y = paint.m_p3DMarker.y;
            // Range and value come from the next series, the one that holds the size.
            ambient.GetSeriesAxes( paint.m_currentSeries + 1, out axisX, out axisY );
            if (paint.m_currentSeries + 1 < paint.m_scaleInfo.m_seriesCount) {
                scale = DataValues.NormalizeValue( paint.m_scaleInfo.m_data.Y[paint.m_currentSeries + 1, paint.m_currentPoint] );
            }
            else {
                // With no following series, the size value is 0.
                scale = 0;
            }
            smallerSide = Math.Min(paint.m_rcThisPane.Width, paint.m_rcThisPane.Height);
            double min, max;
            axisY.GetScaledRange(out min, out max, true);
            // With a size value of 5 on a 0 to 10 range in a 300 by 400 pane, the factor is
            // 20*300/200 = 30, giving (5-0)/10*30 = 15 pixels; the cast truncates.
            scaleY = (int)((scale - min) / (max - min) * (maximumBubbleSize * smallerSide / 200.0));
            // Draws only when painting, fully inside the plot and not yet handled by a marker; the
            // clip region is set only for this call and then restored to the full region.
            if (paint.m_bPaint && paint.m_clippedFlags == Outside.None && !paint.m_markerHandled) {
                if (paint.m_regionClip != null) {
                    paint.m_gx.Clip = paint.m_regionClip;
                }
                paint.DrawMarker(x, y, paint.m_p3DMarker.z + paint.m_zDist / 2, scaleY);
                if (paint.m_regionClip != null) {
                    paint.m_gx.Clip = paint.m_regionFull;
                }
            }
            seriesStep = 1;
            pointStep = 0;
		}

        private void Invalidate() {
            if (ambient != null) {
                // Unlike Bar's Overlap, this repaint does not request CreateBitmaps.
                ambient.Repaint(RepaintFlags.NeedInflatePlotArea | RepaintFlags.Invalidate);
            }
        }

        public override string ToString() {
            return "Bubble";
        }

        [EldevexDescription("Bubble.MaximumBubbleSize")]
        [DefaultValue(DefaultMaximumBubbleSize)]
		public int MaximumBubbleSize {
			get { return maximumBubbleSize; }
			set { 
				// Any integer is accepted as is, with no range check.
				maximumBubbleSize = value; 
                Invalidate();
            }
		}
    }

    internal sealed class BubbleDesign : IGalleryDesign {
        double rangeSize;
        double averageValue;

        public BubbleDesign() {
        }

        void IGalleryDesign.GetRandomData(double[] values, Random r, int k, int p, int s, int i) {
           // The value lies between the midpoint and the span. For a range of 0 to 100 it falls in
           // [50, 100). For a range of 10 to 30, the midpoint and span are both 20, so the value
           // is always 20. Only values[1] is written.
           double value = averageValue + r.NextDouble()*(rangeSize - averageValue);
			values[1] = value;
		}

		void IGalleryDesign.SetRange(double minDefault, double maxDefault) {
            // SetRange must be called first; until then both fields are 0, so the random values
            // are 0.
            averageValue = minDefault + (maxDefault - minDefault) / 2;
			rangeSize = maxDefault-minDefault;
		}

        int IGalleryDesign.DesiredSeries {
            get {
                return -1;
            }
        }

        int IGalleryDesign.DesiredPoints {
            get {
                return -1;
            }
        }

        string IGalleryDesign.GetLabel(int i) {
            return null;
        }

    }
}
