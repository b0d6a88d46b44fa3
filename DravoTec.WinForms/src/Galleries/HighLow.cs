/*
 * Draws high-low, open-high-low-close and candlestick charts by treating each run of three or four
 * consecutive series as one cluster whose values at a point are read as low, open, close and high.
 * GetAttr's DynamicSeries case runs per series and records the cluster bounds, whether the cluster
 * fits the data and whether close is at or above open. Paint reads those fields. Paint draws each
 * series as a segment from the previous series' pixel to its own, so series must arrive in cluster
 * order, and the first series of a cluster only sets the starting pixel. HighLowRandomDesign fills
 * sample data in the same slot layout.
 */
namespace DravoTec.WinForms.Galleries {
	using System;
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// Encapsulates the high low gallery.
	///
	/// IGalleryType is a generic interface that provides all children galleries
	/// a framework in which to work. 
	/// </summary>
	public sealed class HighLow : IGalleryType, IPersistable {
		/// <summary>
		/// When true, the next DynamicSeries call starts a new cluster at the current series. The
		/// constructor, Reset, reaching the cluster end and finding an incomplete cluster all set
		/// it.
		/// </summary>
		private bool resetStatics;
		/// <summary>
		/// When series are traversed in descending order, clusterEnd lies numSeries - 1 below
		/// clusterStart rather than above it.
		/// </summary>
		private int clusterStart;
		private int clusterEnd;
		/// <summary>
		/// Carry the previous series' end pixel and clip state from one Paint call to the next.
		/// </summary>
		private bool lastClipped;
		private int lastPixel;
		/// <summary>
		/// Lowest series index of the cluster; the low, open, close and high offsets are added to
		/// it.
		/// </summary>
		private int first;
		private bool ascending;
		private bool incompleteCluster;
		private bool hiLowClose4Series;
		private string designString;

		/// <summary>
		/// Only the four-series flag is persisted, with false as its default; cluster state is
		/// rebuilt while painting.
		/// </summary>
		void IPersistable.Serialize(bool saving, IPersistBase persist) {
			persist.Serialize("HiLowClose4Series", ref this.hiLowClose4Series, false);
		}
		public HighLow() {
			this.resetStatics = true;
		}
		void IGalleryType.Reset() {
			this.resetStatics = true;
		}
		int IGalleryType.GetNumSeries(int subGallery) {
			return this.GetHiLocloseSeriesCount(subGallery);
		}
		GalleryProp IGalleryType.GetProperties(int subGallery) {
			return GalleryProp.Horz | GalleryProp.SideBySide | GalleryProp.Cylinder | GalleryProp.Axis;
		}

		object IGalleryType.GetAttr(int subGallery, GalleryAttribute attribute, object parameter, PaintMarkBase paint) {
			switch (attribute) {
				case GalleryAttribute.DynamicSeries: {
					bool invert = (paint.m_firstSeries > paint.m_lastSeries);
					int numSeries = GetHiLocloseSeriesCount((int)paint.m_attributesThis.gallery);
					// Example: current series 4 with 4 series gives clusterEnd 7 and first 4; if
					// inverted, clusterEnd is 1 and first is 1.
					if (this.resetStatics || paint.m_bFirst) {
						this.clusterStart = paint.m_currentSeries;
						if (invert) {
							this.clusterEnd = this.clusterStart - (numSeries - 1);
						} else {
							this.clusterEnd = this.clusterStart + (numSeries - 1);
						}
						this.resetStatics = false;
						this.first = System.Math.Min(this.clusterStart, this.clusterEnd);
						this.ascending = true;
						this.incompleteCluster = false;
					} else if (paint.m_currentSeries == this.clusterEnd && (paint.m_currentPoint == paint.m_lastPoint || !paint.IsFlag(AttributesFlags.Cluster))) {
						this.resetStatics = true;
					}

					int ret = this.first;
					if (subGallery != (int)Gallery.HighLowClose) {
						IData data = paint.m_scaleInfo.m_data;
						IDataArray Y = data.Y;
						if (paint.IsMulti(MultiFlag.Gallery)) {
							// A multi-gallery chart only needs the cluster to fit the series
							// count; a single gallery also needs first to be a multiple of
							// numSeries, so first 5 with 4 series is incomplete.
							this.incompleteCluster = this.first + numSeries > paint.m_scaleInfo.m_seriesCount;
						} else {
							this.incompleteCluster = (this.first + numSeries > paint.m_scaleInfo.m_seriesCount) || (this.first % numSeries != 0);
						}

						if (this.incompleteCluster) {
							this.resetStatics = true;
						} else {
							// Offsets 1 and 2 hold open and close in the four-series layout.
							this.ascending = Y[2 + this.first, paint.m_currentPoint] >= Y[1 + this.first, paint.m_currentPoint];
						}

						// At the swap series, the returned index points at open when rising and at
						// close when falling.
						bool isSwapSeries = invert ? (paint.m_currentSeries == this.first + 1) : (paint.m_currentSeries == this.first + 2);
						if (isSwapSeries) {
							ret = this.ascending ? this.first + 1 : this.first + 2;
						}
					}
					// Clamped so a cluster that runs past the data still yields a valid series
					// index.
					return System.Math.Min(ret, paint.m_scaleInfo.m_seriesCount - 1);
				}
				case GalleryAttribute.Highlight: {
					return Chart.GetPointAttributes(Gallery.Bar, parameter);
				}
				case GalleryAttribute.DesignObject: {
					return new HighLowRandomDesign(subGallery, this.hiLowClose4Series);
				}
				case GalleryAttribute.DesignString: {
					// Kept only so ToString can return it.
					this.designString = parameter as string;
					return null;
				}
				default: {
					return null;
				}
			}
		}
		void IGalleryType.Paint(int subGalleryType, PaintMarkBase paint, out int seriesStep, out int pointStep) {
			int z = paint.m_zWidth, dz = 0;
			int numSeries = this.GetHiLocloseSeriesCount((int)paint.m_attributesThis.gallery);
			bool invert = (paint.m_firstSeries > paint.m_lastSeries);

			// An incomplete cluster draws nothing and moves on one series at a time.
			if (this.incompleteCluster) {
				paint.m_nThisCluster = 1;
				seriesStep = 1; pointStep = 0; return;
			}

			IData data = paint.m_scaleInfo.m_data;
			IDataArray Y = data.Y;

			int xyIndex;
			if (paint.m_hidden) {
				xyIndex = paint.m_xyIndex;
			}
			else {
				// Position of this series within its cluster, from 0 to numSeries - 1.
				int series = paint.m_currentSeries - this.first;

				bool reverse;
				if (paint.m_bDetecting) {
					reverse = !invert;
				}
				else {
					reverse = invert;
				}

				int y;
				if (paint.m_scaleInfo.m_bHorizontal) {
					y = paint.m_engine3D.AngleY;
				}
				else {
					y = paint.m_engine3D.AngleX;
				}
				bool bRotated = paint.m_engine3D.Rotated;

				// Depending on rotation and on whether this is a hit-test pass, the cluster
				// position is mirrored so segments are drawn in view order.
				bool flip = reverse ? (bRotated && y > 180) : (!bRotated || y <= 180);
				if (flip) {
					series = numSeries - 1 - series;
					invert = !invert;
				}

				int first = this.first;
				int openSeries = this.first + 1;
				int closeSeries = this.first + 2;
				int highSeries;

				// With three series there is no open slot, so high moves to offset 2, close to
				// offset 1, and position 2 is treated as the high position 3.
				if (paint.m_attributesThis.gallery == Gallery.HighLowClose && !this.hiLowClose4Series) {
					highSeries = closeSeries;
					closeSeries = openSeries;
					if (series == 2) {
						series = 3;
					}
				}
				else {
					highSeries = this.first + 3;
				}

				bool thin;
				if (paint.m_attributesThis.gallery == Gallery.HighLowClose) {
					thin = invert ? (series != 1) : (series != 3);
				}
				else {
					thin = invert ? ((series & 1) == 0) : (series % 2 != 0);
				}

				// Example: xyWidth 30 with 2 side-by-side gives width 15, and 5 for thin segments.
				int width = paint.m_xyWidth / paint.m_nSideBySide;
				if (paint.IsFlag(AttributesFlags.Cluster)) {
					xyIndex = paint.m_xyIndex + paint.m_scaleInfo.m_xSign * ((paint.m_scaleInfo.m_xyDist + 1) / 2);
				}
				else {
					xyIndex = paint.m_xyIndex + paint.m_scaleInfo.m_xSign * ((paint.m_scaleInfo.m_xyDist - paint.m_xyWidth + width + 1) / 2 + width * paint.m_nSide);
				}

				// Thin segments, and every segment outside candlesticks, are a third as wide and
				// deep, shifted by dz to sit centred.
				if (thin || paint.m_attributesThis.gallery != Gallery.Candlestick) {
					width /= 3;
					z /= 3;
					dz += z;
				}

				bool skipSeries = paint.m_attributesThis.gallery == Gallery.HighLowClose && this.hiLowClose4Series && series == 2;
				if (!skipSeries) {
					OpenHighLowClose ohlc = (OpenHighLowClose)series;
					// Each case takes the max or min of a series pair, so the segment end does not
					// depend on which value of the pair is larger.
					switch (ohlc) {
						case OpenHighLowClose.Low: {
							paint.m_dValue = System.Math.Max(Y[highSeries, paint.m_currentPoint], Y[first, paint.m_currentPoint]);
							break;
						}

						case OpenHighLowClose.Open: {
							paint.m_dValue = System.Math.Max(Y[openSeries, paint.m_currentPoint], Y[closeSeries, paint.m_currentPoint]);
							break;
						}

						case OpenHighLowClose.Close: {
							paint.m_dValue = System.Math.Min(Y[closeSeries, paint.m_currentPoint], Y[openSeries, paint.m_currentPoint]);
							break;
						}

						case OpenHighLowClose.High: {
							paint.m_dValue = System.Math.Min(Y[highSeries, paint.m_currentPoint], Y[first, paint.m_currentPoint]);
							break;
						}

						default: {
							seriesStep = 1; pointStep = 0; return;
						}
					}

					bool clipped;
					// The value is clamped to the axis range; a clipped end suppresses the ticks
					// drawn at it.
					if (paint.m_dValue > paint.m_maxY) {
						paint.m_dValue = paint.m_maxY;
						clipped = true;
					}
					else if (paint.m_dValue < paint.m_minY) {
						paint.m_dValue = paint.m_minY;
						clipped = true;
					}
					else {
						clipped = false;
					}

					int pixel = paint.m_axisY.ValueToPixel(paint.m_scaleInfo, paint.m_dValue);

					// The cluster's first series only records its pixel, since it has no previous
					// end to join.
					if (paint.m_bPaint && paint.m_currentSeries != this.clusterStart) {
						int left = xyIndex - paint.m_scaleInfo.m_xSign * width / 2;
						int tickWidth = System.Math.Max(width, paint.m_attributesThis.markerSize);

						// Open-high-low-close draws a tick on the side chosen by ascending at the
						// previous series' end.
						if (!this.lastClipped && !thin && paint.m_attributesThis.gallery == Gallery.OpenHighLowClose) {
							int tickTo = invert ? this.lastPixel : pixel;
							int tickFrom = invert ? this.lastPixel : pixel;
							Bar.DrawBar(paint, this.ascending ? left - tickWidth : left + width, tickFrom, tickWidth, tickTo, paint.m_p3DMarker.z + dz, z, Face.Top | Face.Bottom, double.MaxValue);
						}

						// A thin zero-length segment is skipped unless 3D faces need it.
						if (!thin || this.lastPixel != pixel || paint.IsFlag(AttributesFlags.Show3D)) {
							Bar.DrawBar(paint, left, pixel, width, this.lastPixel, paint.m_p3DMarker.z + dz, z, Face.All, double.MaxValue);
						}

						if (!clipped && !thin && paint.m_attributesThis.gallery != Gallery.Candlestick) {
							int tickTo;
							if (invert) {
								tickTo = paint.m_bBorders ? pixel : pixel + 1;
							}
							else {
								tickTo = this.lastPixel;
							}
							int tickFrom;
							if (invert) {
								tickFrom = pixel;
							}
							else {
								tickFrom = paint.m_bBorders ? this.lastPixel : this.lastPixel - 1;
							}
							Bar.DrawBar(paint, this.ascending ? left + width : left - tickWidth, tickFrom, tickWidth, tickTo, paint.m_p3DMarker.z + dz, z, Face.Top | Face.Bottom, double.MaxValue);
						}
					}

					// Stored for the next series in this cluster.
					this.lastPixel = pixel;
					this.lastClipped = clipped;
				}
			}

			int currentSeries = paint.m_currentSeries;
			// At the cluster's last series, clustered painting rewinds to clusterStart for the
			// next point instead of moving to the next series.
			if (paint.IsFlag(AttributesFlags.Cluster) && currentSeries == this.clusterEnd) {
				if (paint.m_currentPoint != paint.m_lastPoint) {
					paint.m_currentSeries = this.clusterStart;
					paint.m_nThisCluster = paint.GetReqSeries(currentSeries);
				}
				seriesStep = 0; pointStep = 1; return;
			}

			// Otherwise the next series is positioned at the same x slot, one depth step further.
			paint.m_xyIndex = xyIndex;
			paint.GetPointPos();
			paint.m_p3DMarker.z = paint.m_p3DMarker.z + dz;
			seriesStep = 1; pointStep = 0;
		}
		/// <summary>
		/// Three series only for high-low-close without the four-series flag; every other case uses
		/// four.
		/// </summary>
		private int GetHiLocloseSeriesCount(int galleryType) {
			if ((galleryType == (int)Gallery.HighLowClose) && !this.hiLowClose4Series) {
				return 3;
			}
			return 4;
		}
		/// <summary>
		/// Returns the design string last passed through GetAttr, or a fixed name when none was
		/// given.
		/// </summary>
		public override string ToString() {
			if (this.designString != null) {
				return this.designString;
			}
			return "HighLow";
		}

		[System.ComponentModel.Browsable(false), System.ComponentModel.DefaultValue(false)]
		public bool HighLowClose4Series {
			get { return this.hiLowClose4Series; }
			set { this.hiLowClose4Series = value; }
		}
	}

	internal sealed class HighLowRandomDesign : IGalleryDesign {
		public HighLowRandomDesign(int gallery, bool hiLowClose4Series) {
			this.mode = (Gallery)gallery;
			this.hiLowClose4Series = hiLowClose4Series;
		}

		void IGalleryDesign.GetRandomData(double[] data, Random rand, int series, int sMax, int offset, int xSize) {
			int lowIndex, highIndex, closeIndex, openIndex;
			Gallery mode = this.mode;
			// The four-series slots run low, open, close, high; three-series high-low-close drops
			// open. Other modes write nothing.
			if ((mode == Gallery.HighLowClose && this.hiLowClose4Series) || mode == Gallery.OpenHighLowClose || mode == Gallery.Candlestick) {
				lowIndex = 0;
				highIndex = 3;
				closeIndex = 2;
				openIndex = 1;
			} else if (mode == Gallery.HighLowClose) {
				lowIndex = 0;
				highIndex = 2;
				closeIndex = 1;
				openIndex = -1;
			} else {
				return;
			}
			// Example: range 0 to 100 puts low in [0, 25) and high in [75, 100), with open in the
			// lower half and close in the upper half between them.
			double low = this.ymin + (this.ymax - this.ymin) * rand.NextDouble() / 4.0;
			double high = this.ymin + (this.ymax - this.ymin) * (0.75 + rand.NextDouble() / 4.0);
			double open = low + rand.NextDouble() * (high - low) / 2.0;
			double close = high - rand.NextDouble() * (high - low) / 2.0;
			// A random swap makes about half the samples falling rather than rising.
			if (rand.NextDouble() < 0.5) {
				DrawingHelpers.SwapDoubles(ref open, ref close);
			}
			data[lowIndex] = low;
			data[highIndex] = high;
			data[closeIndex] = close;
			if (openIndex != -1)
				data[openIndex] = open;
		}

		/// <summary>
		/// Must be called before GetRandomData, since the range bounds every generated value.
		/// </summary>
		void IGalleryDesign.SetRange(double ymin, double ymax) {
			this.ymax = ymax;
			this.ymin = ymin;
		}

		int IGalleryDesign.DesiredSeries => -1;

		int IGalleryDesign.DesiredPoints => -1;

		string IGalleryDesign.GetLabel(int index) => null;

		private Gallery mode;
		private double ymax;
		private double ymin;
		private bool hiLowClose4Series;
	}
}
