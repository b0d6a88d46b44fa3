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
		private bool resetStatics;
		private int clusterStart;
		private int clusterEnd;
		private bool lastClipped;
		private int lastPixel;
		private int first;
		private bool ascending;
		private bool incompleteCluster;
		private bool hiLowClose4Series;
		private string designString;

		/// <summary>
		/// HiLowClose4Series is the only persisted setting, with a default of false.
		/// </summary>
		void IPersistable.Serialize(bool A_0, IPersistBase A_1) {
			A_1.Serialize("HiLowClose4Series", ref this.hiLowClose4Series, false);
		}
		public HighLow() {
			this.resetStatics = true;
		}
		void IGalleryType.Reset() {
			this.resetStatics = true;
		}
		int IGalleryType.GetNumSeries(int A_0) {
			return this.GetHiLocloseSeriesCount(A_0);
		}
		GalleryProp IGalleryType.GetProperties(int A_0) {
			return GalleryProp.Horz | GalleryProp.SideBySide | GalleryProp.Cylinder | GalleryProp.Axis;
		}

		object IGalleryType.GetAttr(int A_0, GalleryAttribute A_1, object A_2, PaintMarkBase A_3) {
			switch (A_1) {
				case GalleryAttribute.DynamicSeries: {
					bool invert = (A_3.m_firstSeries > A_3.m_lastSeries);
					int numSeries = GetHiLocloseSeriesCount((int)A_3.m_attributesThis.gallery);
					// A new cluster starts on the first mark or after a reset. It spans numSeries
					// series, counting down when series are walked in reverse.
					if (this.resetStatics || A_3.m_bFirst) {
						this.clusterStart = A_3.m_currentSeries;
						if (invert) {
							this.clusterEnd = this.clusterStart - (numSeries - 1);
						} else {
							this.clusterEnd = this.clusterStart + (numSeries - 1);
						}
						this.resetStatics = false;
						this.first = System.Math.Min(this.clusterStart, this.clusterEnd);
						this.ascending = true;
						this.incompleteCluster = false;
					} else if (A_3.m_currentSeries == this.clusterEnd && (A_3.m_currentPoint == A_3.m_lastPoint || !A_3.IsFlag(AttributesFlags.Cluster))) {
						this.resetStatics = true;
					}

					int ret = this.first;
					if (A_0 != (int)Gallery.HighLowClose) {
						IData data = A_3.m_scaleInfo.m_data;
						IDataArray Y = data.Y;
						if (A_3.IsMulti(MultiFlag.Gallery)) {
							// A cluster is incomplete when it runs past the last series; outside
							// multi-gallery mode it must also start on a multiple of the cluster
							// size. Example: with 4 series per cluster and 6 series in all, a
							// cluster starting at 4 is incomplete.
							this.incompleteCluster = this.first + numSeries > A_3.m_scaleInfo.m_seriesCount;
						} else {
							this.incompleteCluster = (this.first + numSeries > A_3.m_scaleInfo.m_seriesCount) || (this.first % numSeries != 0);
						}

						if (this.incompleteCluster) {
							this.resetStatics = true;
						} else {
							// Open-high-low-close ordering is first, first+1, first+2, first+3;
							// the candle rises when the value in series first+2 is at least the
							// value in series first+1.
							this.ascending = Y[2 + this.first, A_3.m_currentPoint] >= Y[1 + this.first, A_3.m_currentPoint];
						}

						// The swap series returns whichever of first+1 or first+2 is lower this
						// point, so the drawn order follows the data direction.
						bool isSwapSeries = invert ? (A_3.m_currentSeries == this.first + 1) : (A_3.m_currentSeries == this.first + 2);
						if (isSwapSeries) {
							ret = this.ascending ? this.first + 1 : this.first + 2;
						}
					}
					// Clamped so a short cluster never returns a series index past the last one.
					return System.Math.Min(ret, A_3.m_scaleInfo.m_seriesCount - 1);
				}
				case GalleryAttribute.Highlight: {
					return Chart.GetPointAttributes(Gallery.Bar, A_2);
				}
				case GalleryAttribute.DesignObject: {
					return new HighLowRandomDesign(A_0, this.hiLowClose4Series);
				}
				case GalleryAttribute.DesignString: {
					this.designString = A_2 as string;
					return null;
				}
				default: {
					return null;
				}
			}
		}
		void IGalleryType.Paint(int A_0, PaintMarkBase A_1, out int A_2, out int A_3) {
			int z = A_1.m_zWidth, dz = 0;
			int numSeries = this.GetHiLocloseSeriesCount((int)A_1.m_attributesThis.gallery);
			bool invert = (A_1.m_firstSeries > A_1.m_lastSeries);

			// An incomplete cluster draws nothing and advances one series at a time.
			if (this.incompleteCluster) {
				A_1.m_nThisCluster = 1;
				A_2 = 1; A_3 = 0; return;
			}

			IData data = A_1.m_scaleInfo.m_data;
			IDataArray Y = data.Y;

			int xyIndex;
			if (A_1.m_hidden) {
				xyIndex = A_1.m_xyIndex;
			}
			else {
				int series = A_1.m_currentSeries - this.first;

				bool reverse;
				if (A_1.m_bDetecting) {
					reverse = !invert;
				}
				else {
					reverse = invert;
				}

				int y;
				if (A_1.m_scaleInfo.m_bHorizontal) {
					y = A_1.m_engine3D.AngleY;
				}
				else {
					y = A_1.m_engine3D.AngleX;
				}
				bool bRotated = A_1.m_engine3D.Rotated;

				// Series order follows view rotation: past 180 degrees the walk reverses.
				// Detection passes take the opposite sense from paint passes.
				bool flip = reverse ? (bRotated && y > 180) : (!bRotated || y <= 180);
				if (flip) {
					series = numSeries - 1 - series;
					invert = !invert;
				}

				int first = this.first;
				int first2 = this.first + 1;
				int first3 = this.first + 2;
				int first4;

				// A three-series high-low-close has no open series, so close moves to first+1 and
				// high to first+2. Series 2 is renumbered to 3 so it is read as high.
				if (A_1.m_attributesThis.gallery == Gallery.HighLowClose && !this.hiLowClose4Series) {
					first4 = first3;
					first3 = first2;
					if (series == 2) {
						series = 3;
					}
				}
				else {
					first4 = this.first + 3;
				}

				bool thin;
				if (A_1.m_attributesThis.gallery == Gallery.HighLowClose) {
					// Thin segments are the wicks between values. Only the body series keeps full
					// width, and only in candlesticks.
					thin = invert ? (series != 1) : (series != 3);
				}
				else {
					thin = invert ? ((series & 1) == 0) : (series % 2 != 0);
				}

				int width = A_1.m_xyWidth / A_1.m_nSideBySide;
				if (A_1.IsFlag(AttributesFlags.Cluster)) {
					xyIndex = A_1.m_xyIndex + A_1.m_scaleInfo.m_xSign * ((A_1.m_scaleInfo.m_xyDist + 1) / 2);
				}
				else {
					// Without clustering, the centre is shifted to this series' slot among the
					// side-by-side slots. Example: xyDist 30, xyWidth 24, two slots of width 12,
					// slot 1 gives (30-24+12+1)/2+12 = 21.
					xyIndex = A_1.m_xyIndex + A_1.m_scaleInfo.m_xSign * ((A_1.m_scaleInfo.m_xyDist - A_1.m_xyWidth + width + 1) / 2 + width * A_1.m_nSide);
				}

				if (thin || A_1.m_attributesThis.gallery != Gallery.Candlestick) {
					width /= 3;
					z /= 3;
					dz += z;
				}

				// A four-series high-low-close ignores the open series.
				bool skipSeries = A_1.m_attributesThis.gallery == Gallery.HighLowClose && this.hiLowClose4Series && series == 2;
				if (!skipSeries) {
					OpenHighLowClose ohlc = (OpenHighLowClose)series;
					switch (ohlc) {
						case OpenHighLowClose.Low: {
							// Each series value is bounded by a neighbour, so a segment never
							// passes the matching extreme even when the data is out of order.
							A_1.m_dValue = System.Math.Max(Y[first4, A_1.m_currentPoint], Y[first, A_1.m_currentPoint]);
							break;
						}

						case OpenHighLowClose.Open: {
							A_1.m_dValue = System.Math.Max(Y[first2, A_1.m_currentPoint], Y[first3, A_1.m_currentPoint]);
							break;
						}

						case OpenHighLowClose.Close: {
							A_1.m_dValue = System.Math.Min(Y[first3, A_1.m_currentPoint], Y[first2, A_1.m_currentPoint]);
							break;
						}

						case OpenHighLowClose.High: {
							A_1.m_dValue = System.Math.Min(Y[first4, A_1.m_currentPoint], Y[first, A_1.m_currentPoint]);
							break;
						}

						default: {
							A_2 = 1; A_3 = 0; return;
						}
					}

					// Values are clamped to the visible axis range, and a clipped value draws no
					// open or close tick.
					bool clipped;
					if (A_1.m_dValue > A_1.m_maxY) {
						A_1.m_dValue = A_1.m_maxY;
						clipped = true;
					}
					else if (A_1.m_dValue < A_1.m_minY) {
						A_1.m_dValue = A_1.m_minY;
						clipped = true;
					}
					else {
						clipped = false;
					}

					int pixel = A_1.m_axisY.ValueToPixel(A_1.m_scaleInfo, A_1.m_dValue);

					// Each segment is drawn from the previous series' pixel to this one, so the
					// first series of a cluster only records its pixel.
					if (A_1.m_bPaint && A_1.m_currentSeries != this.clusterStart) {
						int left = xyIndex - A_1.m_scaleInfo.m_xSign * width / 2;
						int tickWidth = System.Math.Max(width, (int)A_1.m_attributesThis.markerSize);

						if (!this.lastClipped && !thin && A_1.m_attributesThis.gallery == Gallery.OpenHighLowClose) {
							int tickTo = invert ? this.lastPixel : pixel;
							int tickFrom = invert ? this.lastPixel : pixel;
							Bar.DrawBar(A_1, this.ascending ? left - tickWidth : left + width, tickFrom, tickWidth, tickTo, A_1.m_p3DMarker.z + dz, z, Face.Top | Face.Bottom, double.MaxValue);
						}

						// A zero-length thin segment is skipped unless it is drawn in 3D.
						if (!thin || this.lastPixel != pixel || A_1.IsFlag(AttributesFlags.Show3D)) {
							Bar.DrawBar(A_1, left, pixel, width, this.lastPixel, A_1.m_p3DMarker.z + dz, z, Face.All, double.MaxValue);
						}

						if (!clipped && !thin && A_1.m_attributesThis.gallery != Gallery.Candlestick) {
							int tickTo;
							if (invert) {
								tickTo = A_1.m_bBorders ? pixel : pixel + 1;
							}
							else {
								tickTo = this.lastPixel;
							}
							int tickFrom;
							if (invert) {
								tickFrom = pixel;
							}
							else {
								tickFrom = A_1.m_bBorders ? this.lastPixel : this.lastPixel - 1;
							}
							Bar.DrawBar(A_1, this.ascending ? left + width : left - tickWidth, tickFrom, tickWidth, tickTo, A_1.m_p3DMarker.z + dz, z, Face.Top | Face.Bottom, double.MaxValue);
						}
					}

					// This pixel is kept for the next series in the same cluster, so calls must
					// stay in series order.
					this.lastPixel = pixel;
					this.lastClipped = clipped;
				}
			}

			int currentSeries = A_1.m_currentSeries;
			// At the end of a cluster, the series is rewound to the cluster start so the next
			// point is drawn by the same cluster.
			if (A_1.IsFlag(AttributesFlags.Cluster) && currentSeries == this.clusterEnd) {
				if (A_1.m_currentPoint != A_1.m_lastPoint) {
					A_1.m_currentSeries = this.clusterStart;
					A_1.m_nThisCluster = A_1.GetReqSeries(currentSeries);
				}
				A_2 = 0; A_3 = 1; return;
			}

			A_1.m_xyIndex = xyIndex;
			A_1.GetPointPos();
			A_1.m_p3DMarker.z = A_1.m_p3DMarker.z + dz;
			A_2 = 1; A_3 = 0;
		}
		/// <summary>
		/// Three series for high-low-close unless the four-series option is set; four for every
		/// other gallery.
		/// </summary>
		private int GetHiLocloseSeriesCount(int galleryType) {
			if ((galleryType == (int)Gallery.HighLowClose) && !this.hiLowClose4Series) {
				return 3;
			}
			return 4;
		}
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
			// Series slots are low 0, open 1, close 2, high 3. Without an open series they are low
			// 0, close 1, high 2.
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
			// Low falls in the bottom quarter of the range and high in the top quarter. Open and
			// close then fall within half the low-high span from either end, so low ≤ open, close
			// ≤ high.
			double low = this.ymin + (this.ymax - this.ymin) * rand.NextDouble() / 4.0;
			double high = this.ymin + (this.ymax - this.ymin) * (0.75 + rand.NextDouble() / 4.0);
			double open = low + rand.NextDouble() * (high - low) / 2.0;
			double close = high - rand.NextDouble() * (high - low) / 2.0;
			// A random swap gives rising and falling candles equally often.
			if (rand.NextDouble() < 0.5) {
				DrawingHelpers.SwapDoubles(ref open, ref close);
			}
			data[lowIndex] = low;
			data[highIndex] = high;
			data[closeIndex] = close;
			if (openIndex != -1)
				data[openIndex] = open;
		}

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
