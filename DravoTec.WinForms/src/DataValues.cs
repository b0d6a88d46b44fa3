using System;
using System.IO;
using System.Text;
using System.Security;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// 3D array of <b>Double</b> values holding data ready to be displayed or used to build a chart.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Data values are accessed and set using the default indexer taking three zero based integers to identity
	/// existing series and points.
	/// </para>
	/// <para>
	/// <b>DataValues</b> contain a custom value equal to <i>1e+108</i> that has a special meaning. All values in <see cref="X"/> array
	/// set to that value will be interpreted as <b>Null</b> and therefore ignored when displaying data in DravoTec.
	/// </para>
	/// </remarks>
	public sealed class DataValues : IPersistable, IDataEx
	{
		internal const int DefaultSeriesCapacity = 3;
		internal const int DefaultPointCapacity = 10;

		/// <summary>
		/// Specifies no value at a data point.
		/// </summary>
		public const double Hidden = 1e+108;

		#region Data

		IDataAmbient ambient;
		DataFlags flags;
		int
			points,
			series,
			pointsAllocated,
			seriesAllocated,
			allocationStep;

		RandomFlags randomFlags;
		string randomDataFile;

		IDataArrayEx
			y,
			yFrom,
			x;
		RealTimeSettings realTime;
		double compactedBy;
		bool compactPending;
		DataValues sourceData;
		DataValues compactedData;
		int suspendCount;
		#endregion Data

		#region Data

		internal DataValues(IDataAmbient ambient)
		{
			this.ambient = ambient;
			allocationStep = 128;

			y = new DataArray(this, false);
			x = new DataArray(this, true);
			yFrom = new DataArray(this, false);

			realTime = new RealTimeSettings(this);
			flags = DataFlags.Default;
		}
		#endregion Data

		#region IPersistable Members

		void IPersistable.Serialize(bool save, IPersistBase persist)
		{
			flags = (DataFlags)persist.Serialize("Flags", flags, DataFlags.Default);
			persist.Serialize("Point",			ref points, 0);
			persist.Serialize("Series",			ref series, 0);
			persist.Serialize("PointAllocated",	ref pointsAllocated, points);
			persist.Serialize("SeriesAllocated",	ref seriesAllocated, series);

			// Value arrays are stored only for real data; loading settings that had only sample
			// data clears DataReady so sample data is made again.
			if (HasRealData)
			{
				y = (IDataArrayEx)persist.Serialize("Y", y, (string)null, ObjFlags.None);
				x = (IDataArrayEx)persist.Serialize("X", x, (string)null, ObjFlags.None);
				yFrom = (IDataArrayEx)persist.Serialize("YFrom", yFrom, (string)null, ObjFlags.None);
			}
			else if (!save)
			{
				flags &= ~DataFlags.DataReady;
			}

			realTime = (RealTimeSettings)persist.Serialize("RealTime", realTime, "RealTimeSettings", ObjFlags.None);
			persist.Serialize("CompactedBy", ref compactedBy, 0d);

			if (!save)
			{
				// Arrays read from storage must point back to this object before they are used.
				y.Data = x.Data = yFrom.Data = this;
				if (realTime != null)
					realTime.Bind(this);

				// A stored compaction step is applied again on the next CommitChanges instead of
				// during loading.
				if (compactedBy != 0d)
					compactPending = true;

				flags &= ~DataFlags.RandomPending;
			}
		}
		#endregion IPersistable Members

		#region Internal members

		internal DataValues Clone()
		{
			// The copy starts empty and counts as ready real data, so it is never filled with
			// sample data, and it keeps only the option flags.
			return new DataValues(ambient) { flags = (DataFlags.DataReady|DataFlags.RealData|(flags & DataFlags.Options)) };
		}

		internal void RepaintIfNotSuspended(RepaintFlags repaintFlags)
		{
			// Each SuspendUpdate must be matched by a ResumeUpdate, or repaints stay blocked.
			if (suspendCount == 0)
				ambient.Repaint(repaintFlags);
		}

		internal IDataAmbient Ambient
		{
			get
			{
				return ambient;
			}
		}

		internal string RandomDataFile
		{
			get
			{
				return randomDataFile;
			}
			set
			{
				randomDataFile = value;
				if (Ambient.DesignMode)
				{
					flags &= ~(DataFlags.DataReady|DataFlags.RealData);
					RepaintIfNotSuspended(RepaintFlags.Legend | RepaintFlags.Data | RepaintFlags.GraphArea);
				}
			}
		}

		internal bool HasRealData
		{
			get
			{
				return (flags & DataFlags.RealData) != 0;
			}
		}

		internal void RandomizeData(RandomFlags randomFlags)
		{
			ApplyRandomSize(0, 0, randomFlags);
		}

		internal void ApplyRandomSize(int seriesCount, int pointCount, RandomFlags randomFlags)
		{
			// Sample sizing is ignored once real data exists. Setting Series or Points below marks
			// the data as real, so the flag is cleared again afterwards.
			if ((flags & DataFlags.RealData) != 0)
				return;

			flags |= DataFlags.RandomPending;
			if (seriesCount > 0)
				Series = seriesCount;
			if (pointCount > 0)
				Points = pointCount;

			flags &= ~DataFlags.RealData;
			this.randomFlags |= randomFlags;
			RepaintIfNotSuspended(RepaintFlags.Legend | RepaintFlags.Data | RepaintFlags.GraphArea);
		}

		internal static bool IsHiddenValue(double value)
		{
			return value == Hidden;
		}

		internal static double NormalizeValue(double value)
		{
			return IsHiddenValue(value) ? 0.0 : value;
		}

		internal RealTimeSettings RealTime
		{
			get
			{
				return realTime;
			}
		}

		internal void WriteText(Stream stream, Encoding encoding, bool includeX)
		{
			StreamWriter writer = new StreamWriter(stream, encoding);

			SeriesAttributesCollection seriesAttributes = ambient.GetSeriesAttributes(this);
			ILabelCollection labels = ambient.GetValuesLegend(this, false);

			bool hasSeriesLegend = seriesAttributes != null && seriesAttributes.Count != 0;
			bool hasLabels = labels != null && labels.Count != 0;
			bool writeX = includeX && x.HasData;

			// When both a legend and labels exist, the header starts with a tab so the series
			// names line up above the value columns.
			if (hasSeriesLegend)
			{
				if (hasLabels)
					writer.Write('\t');
				for (int seriesIndex = 0; seriesIndex < series; ++seriesIndex)
				{
					// With X values each series takes two columns, X then Y, so each name is
					// placed over its Y column.
					if (writeX)
						writer.Write('\t');
					writer.Write(seriesAttributes[seriesIndex]);
					if (seriesIndex + 1 < series)
						writer.Write('\t');
				}
				writer.WriteLine();
			}

			AxisX axisX;
			AxisY axisY;
			double value;

			for (int pointIndex = 0; pointIndex < points; ++pointIndex)
			{
				if (hasLabels)
				{
					writer.Write(labels[pointIndex]);
					writer.Write('\t');
				}
				for (int seriesIndex = 0; seriesIndex < series; ++seriesIndex)
				{
					ambient.GetSeriesAxes(seriesIndex, out axisX, out axisY);
					if (writeX)
					{
						value = x[seriesIndex, pointIndex];
						// Hidden values are written as empty cells, and the tab is kept so the
						// columns still line up.
						if (!IsHiddenValue(value))
							writer.Write(axisX.GetActiveFormat().FormatNumber(value));
						writer.Write('\t');
					}

					value = y[seriesIndex, pointIndex];
					if (!IsHiddenValue(value))
						writer.Write(axisY.GetActiveFormat().FormatNumber(value));
					if (seriesIndex + 1 < series)
						writer.Write('\t');
				}
				writer.WriteLine();
			}
			writer.Flush();
		}

		/// <summary>
		/// Grows the data size so that the given number of series and points fit in the arrays.
		/// </summary>
		/// <param name="seriesCount">Number of series required.</param>
		/// <param name="pointCount">Number of points required.</param>
		void EnsureCapacity(int seriesCount, int pointCount)
		{
			bool resize = false;

			if (seriesCount > series)
			{
				// Series get no spare room: the allocation is set to exactly the count requested.
				series = seriesAllocated = seriesCount;
				flags |= DataFlags.SizeChanged;
				resize = true;
			}

			if (pointCount > points)
			{
				// Points only grow storage when the allocation is too small; otherwise only the
				// logical count changes. With fixed chunks of 128, a need for 300 points allocates
				// (300/128+1)*128 = 384. The doubling mode starts from at least 128 and keeps
				// doubling until the requested count fits.
				if (pointCount > pointsAllocated)
				{
					if (!AggressiveAllocation)
						pointsAllocated = (pointCount / allocationStep + 1) * allocationStep;
					else if (pointCount <= allocationStep)
						pointsAllocated = allocationStep;
					else
					{
						pointsAllocated = Math.Max(pointsAllocated, allocationStep);
						while (pointsAllocated < pointCount)
							pointsAllocated *= 2;
					}
					resize = true;
				}

				points = pointCount;
				flags |= DataFlags.SizeChanged;
			}

			if (resize)
				ResizeArrays();
		}

		void TrimAllocation()
		{
			if (HasRealTimeBuffer)
				return;

			// Storage is trimmed only when at least one allocation step, 128 points, would be
			// freed; smaller slack is kept to avoid repeated resizing. A ring buffer keeps its
			// size.
			if (pointsAllocated - points < allocationStep)
				return;

			pointsAllocated = points;
			seriesAllocated = series;

			ResizeArrays();
		}

		void ResizeArrays()
		{
			// Only arrays that already hold data are resized; an array that was never written
			// stays empty. New slots are filled as Hidden or zero depending on InitializeHidden.
			bool initializeHidden = InitializeHidden;
			if (y.HasData)
				y.SetSize(seriesAllocated, pointsAllocated, initializeHidden);
			if (x.HasData)
				x.SetSize(seriesAllocated, pointsAllocated, initializeHidden);
			if (yFrom.HasData)
				yFrom.SetSize(seriesAllocated, pointsAllocated, initializeHidden);

			realTime.Reset(); // update RealTime
		}

		bool HasRealTimeBuffer
		{
			get
			{
				return realTime.BufferSize != 0;
			}
		}
		bool HasRealTimeLoop
		{
			get
			{
				return realTime.Mode == RealTimeMode.Loop;
			}
		}

		int ToBufferIndex(int index, bool loop)
		{
			return HasRealTimeBuffer ? realTime.GetBufferIndex(index, loop) : index;
		}

		void GenerateData(int seriesCount, int pointCount)
		{
			// A count of zero or less falls back to the current size, or to 3 series and 10 points
			// when the data is empty.
			if (seriesCount <= 0)
				seriesCount = series > 0 ? series : DefaultSeriesCapacity;

			if (pointCount <= 0)
				pointCount = points > 0 ? points : DefaultPointCapacity;

			IDataProvider provider;
			if (string.IsNullOrEmpty(randomDataFile))
				provider = new DataProviders.ColumnDataProvider(ambient, seriesCount, pointCount, ambient.GetCurrentDataSourceColumns());
			else
				provider = new DataProviders.TextProvider(randomDataFile);

			// A missing or unreadable sample file is ignored, and the chart keeps whatever data it
			// had.
			try
			{
				ambient.ReadFromDataProvider(provider);
			}
			catch (DirectoryNotFoundException)
			{
			}
			catch (FileNotFoundException)
			{
			}
			catch (UnauthorizedAccessException)
			{
			}
			catch (SecurityException)
			{
			}
			// Data that was loaded as a sample is still marked as not real, so it can later be
			// replaced.
			flags &= ~DataFlags.RealData;
		}

		#region IData Members

		SeriesAttributesCollection IData.GetSeriesAttributes()
		{
			return ambient.GetSeriesAttributes(this);
		}

		ILabelCollection IData.GetValuesLegend(bool create)
		{
			return ambient.GetValuesLegend(this, create);
		}

		int IData.GetPointIndex(int index)
		{
			return ToBufferIndex(index, HasRealTimeLoop);
		}

		int IData.GetPointIndexFromOffset(int offset)
		{
			return (realTime.AddingValues || HasRealTimeBuffer) ? realTime.ResolveIndex(offset) : offset;
		}

		double IData.GetPointTotal(int pointIndex, out double positive, out double negative)
		{
			negative = positive = 0d;

			double value;
			for (int seriesIndex = 0; seriesIndex < series; ++seriesIndex)
			{
				// Zero and hidden values go into the negative sum, which they leave unchanged. The
				// result is the spread: values 5, -3 and 2 give 7 positive, -3 negative, 10 in
				// all.
				if (((value = NormalizeValue(y[seriesIndex, pointIndex])) > 0.0))
					positive += value;
				else
					negative += value;
			}
			return positive - negative;
		}

		double IData.GetSeriesTotal(int seriesIndex, out double maxPositive, out double minNegative)
		{
			int pointIndex, currentSeries, firstSeries, lastSeries;

			// Index -1 means all series; the result is the largest single series total, not the
			// sum across series.
			if ((seriesIndex == -1))
			{
				firstSeries = 0;
				lastSeries = series - 1;
			}
			else
			{
				firstSeries = lastSeries = seriesIndex;
			}
			double positive = 0d, negative = 0d, value = 0d, maxTotal = 0.0;
			minNegative = maxPositive = 0d;

			double total;
			for (currentSeries = firstSeries;  currentSeries <= lastSeries; ++currentSeries)
			{
				for (pointIndex = 0; ((pointIndex < points)); ++pointIndex)
				{
					value = NormalizeValue(y[currentSeries, pointIndex]);
					if (((value > 0.0)))
						positive += value;
					else
						negative += value;
				}

				total = positive - negative;
				maxPositive = Math.Max(maxPositive, positive);
				minNegative = Math.Min(minNegative, negative);
				maxTotal = Math.Max(maxTotal, total);
				positive = negative = 0d;
			}
			return maxTotal;
		}

		bool IData.IsHidden(int seriesIndex, int pointIndex)
		{
			if ((IsHiddenValue(y[seriesIndex, pointIndex])))
				return true;

			// A point is also hidden when its X value is hidden.
			if ((x.HasData))
				return IsHiddenValue(x[seriesIndex, pointIndex]);

			return false;
		}

		void IData.SuspendUpdate()
		{
			++suspendCount;
		}

		void IData.ResumeUpdate()
		{
			--suspendCount;
		}

		#endregion

		#region IDataEx Members

		void IDataEx.AdjustSize(IDataArrayEx array, int seriesIndex, int pointIndex)
		{
			flags |= DataFlags.DataReady|DataFlags.RealData|DataFlags.Modified;
			flags &= ~(DataFlags.Cleared|DataFlags.RandomPending);
			UpdateSize(array, seriesIndex, pointIndex);
		}

		void UpdateSize(IDataArrayEx array, int seriesIndex, int pointIndex)
		{
			bool resize = false;
			bool repaint = false;

			if ((flags & (DataFlags.SeriesChanged|DataFlags.PointsChanged)) != 0)
			{
				// A pending Series or Points change sets the allocation to exactly the new size,
				// or to the buffer size when a real-time buffer exists, so this can shrink storage
				// as well as grow it.
				pointsAllocated = HasRealTimeBuffer ? realTime.BufferSize : points;
				seriesAllocated = series;
				flags |= DataFlags.SizeChanged;
				flags &= ~(DataFlags.SeriesChanged|DataFlags.PointsChanged);
				resize = true; repaint = true;
			}

			// With a ring buffer the size is fixed, so out-of-range indices do not grow the data
			// here.
			if (!HasRealTimeBuffer && (seriesIndex >= series || pointIndex >= points))
			{
				EnsureCapacity(seriesIndex + 1, pointIndex + 1);
				// EnsureCapacity already calls ResizeArrays, so resize is cleared to avoid doing
				// it twice.
				resize = false; repaint = true;
			}

			// The array being written is sized even when it has no data yet, since HasData checks
			// in ResizeArrays would skip it.
			array.SetSize(seriesAllocated, pointsAllocated, InitializeHidden);

			if ((resize))
				ResizeArrays();
			if ((repaint))
				RepaintIfNotSuspended(RepaintFlags.Values | RepaintFlags.GraphArea | RepaintFlags.Axes);
			if ((compactedBy != 0))
				compactPending = true;
		}

		void IDataEx.FitNewValue(int seriesIndex, int pointIndex, bool isX, double value)
		{
			AxisX axisX;
			AxisY axisY;

			if (suspendCount != 0)
				return;

			ambient.GetSeriesAxes(seriesIndex, out axisX, out axisY);
			bool scaleChanged = ambient.FitNewValue(isX ? axisX : axisY, seriesIndex, pointIndex, value);

			if (scaleChanged)
			{
				flags |= DataFlags.ScaleChanged;
				RepaintIfNotSuspended(RepaintFlags.Values | RepaintFlags.GraphArea | RepaintFlags.Axes);
			}
			else
			{
				RepaintIfNotSuspended(RepaintFlags.Values | RepaintFlags.GraphArea);
			}
		}

		int IData.RealTimeDataOffset
		{
			get
			{
				return realTime.DataOffset;
			}
		}
		int IData.RealTimeLabelOffset
		{
			get
			{
				return realTime.LabelOffset;
			}
		}
		int IData.RealTimeHeadPosition
		{
			get
			{
				return realTime.BufferHead;
			}
		}

		void IDataEx.RandomIfNeeded(RandomFlags requested)
		{
			// Once data is ready or cleared, new sample data is made only when a randomize request
			// is still pending and no real data was set. Before that, sample data is always
			// generated.
			if ((flags & (DataFlags.DataReady|DataFlags.Cleared)) != 0)
			{
				if ((flags & DataFlags.RealData) != 0)
					return;

				if ((flags & DataFlags.RandomPending) == 0)
					return;
			}

			// Flags are set before GenerateData because loading from the provider sets values,
			// which goes back through AdjustSize and changes these flags.
			requested |= randomFlags;

			flags &= ~DataFlags.RandomPending;
			flags |= DataFlags.DataReady;
			randomFlags = RandomFlags.None;

			GenerateData(series, points);
		}

		void IDataEx.ReorderSeries(int[] order)
		{
			y.ReorderSeries(order);
			x.ReorderSeries(order);
			yFrom.ReorderSeries(order);
		}

		void IDataEx.ShiftData(int count)
		{
			y.ShiftData(count);
			x.ShiftData(count);
			yFrom.ShiftData(count);
		}

		IDataEx IDataEx.CompactedData
		{
			get
			{
				return compactedData;
			}
		}
		#endregion

		#endregion Internal members

		#region Public properties

		/// <summary>
		/// Number of existing data series in <see cref="DataValues"/> object.
		/// </summary>
		/// <remarks>
		/// <para><b>Valid values.</b> 0 and any positive value.</para>
		/// </remarks>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Series
		{
			get
			{
				return series;
			}
			set
			{
				if ((series != value))
				{
					series = value;
					flags |= DataFlags.SeriesChanged|DataFlags.Modified;
					RepaintIfNotSuspended(RepaintFlags.GraphArea | RepaintFlags.Axes);
				}
				flags |= DataFlags.RealData;
			}
		}

		/// <summary>
		/// Number of existing data points in <see cref="DataValues"/> object.
		/// </summary>
		/// <remarks>
		/// <para><b>Valid values.</b> 0 and any positive value.</para>
		/// </remarks>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Points
		{
			get
			{
				return points;
			}
			set
			{
				if ((points != value))
				{
					points = value;
					flags |= DataFlags.PointsChanged|DataFlags.Modified;
					RepaintIfNotSuspended(RepaintFlags.GraphArea | RepaintFlags.Axes);
				}
				flags |= DataFlags.RealData;
			}
		}

		#region Series

		/// <summary>
		/// Y-value Series Array.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IDataArray Y
		{
			get
			{
				return y;
			}
		}

		/// <summary>
		/// X-value Series Array.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IDataArray X
		{
			get
			{
				return x;
			}
		}

		/// <summary>
		/// YFrom-value Series Array.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IDataArray YFrom
		{
			get
			{
				return yFrom;
			}
		}

		#endregion

		#region []

		/// <summary>
		/// Gets or sets Y data values.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double this[int series, int point]
		{
			get
			{
				return y[series, point];
			}
			set
			{
				y[series, point] = value;
			}
		}
		#endregion

		#region Labels

		/// <summary>
		/// Gets the series legend collection.
		/// </summary>
		/// <value>Gets the series legend collection.</value>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public LabelCollection Labels
		{
			get
			{
				return (LabelCollection)ambient.GetValuesLegend(this, false);
			}
		}
		#endregion

		#region InitializeHidden

		/// <summary>
		/// Gets or Sets a value indicating whether DravoTec should initialize missing data points in the <see cref="Y"/> array to a hidden or skipped value. 
		/// </summary>
		/// <value>Determines if missing points are to be hidden or drawn as zero-valued at each series missing point.</value>
		/// <remarks>
        /// Hidden values are specified using 1e+108.
		/// </remarks>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool InitializeHidden
		{
			get
			{
				return (flags & DataFlags.InitializeHidden) != 0;
			}
			set
			{
				if ((value))
					flags |= DataFlags.InitializeHidden;
				else
					flags &= ~DataFlags.InitializeHidden;
			}
		}
		#endregion

		#region InterpolateHidden

		/// <summary>
		/// Gets or Sets a value indicating if 3D charts should interpolate hidden data values in the Y-array to determine z-axis values.
		/// </summary>
		/// <remarks>
		/// <para>
		/// Interpolation has no effect on the drawing of lines, points and shapes as these will not be displayed if any one of the adjacent data points is null.
		/// </para>
		/// </remarks>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool InterpolateHidden
		{
			get
			{
				return (flags & DataFlags.InterpolateHidden) != 0;
			}
			set
			{
				if ((value))
				{
					flags |= DataFlags.InterpolateHidden;
				}
				else
				{
					flags &= ~DataFlags.InterpolateHidden;
				}
				RepaintIfNotSuspended(RepaintFlags.GraphArea);
			}
		}
		#endregion 

		#region AggressiveAllocation

		/// <summary>
		/// Gets or Sets a value indicating if DravoTec should grow the memory allocated for points by doubling it instead of adding fixed chunks.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool AggressiveAllocation
		{
			get
			{
				return (flags & DataFlags.AggressiveAllocation) != 0;
			}
			set
			{
				if ((value))
					flags |= DataFlags.AggressiveAllocation;
				else
					flags &= ~DataFlags.AggressiveAllocation;
			}
		}
		#endregion

		/// <summary>
		/// Returns true if the chart is compacted
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Compacted
		{
			get
			{
				return compactedBy != 0d;
			}
		}

		/// <summary>
		/// Gets or sets the step used to compact the data.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double CompactedBy
		{
			get
			{
				return compactedBy;
			}
			set
			{
				compactedBy = value;
				compactPending = true;
				flags |= DataFlags.Modified;
				RepaintIfNotSuspended(RepaintFlags.GraphArea | RepaintFlags.Axes);
			}
		}
		#endregion

		#region Public methods

		#region CommitChanges

		/// <summary>
		/// Triggers the propagation of data value modifications. Call this method after making DataValues changes in order to update the RealTime buffer and cause
		/// the chart to re-evaluate its data and calculate the new scale accordingly.
		/// </summary>
		public bool CommitChanges()
		{
			// Nothing happens unless some change set Modified; Series, Points, CompactedBy and
			// writes through AdjustSize all set it.
			if ((flags & DataFlags.Modified) == 0)
			{
				return false;
			}

			// A pending compaction rebuilds the compacted copy and returns before the size and
			// scale handling below.
			if (compactPending)
			{
				Compact(compactedBy);
				return true;
			}

			if ((flags & (DataFlags.SeriesChanged|DataFlags.PointsChanged)) != 0)
			{
				// Indices series-1 and points-1 make UpdateSize apply the pending size. If both
				// counts are 0 they become -1, which is below both counts, so no further growth is
				// asked for.
				UpdateSize(y, series - 1, points - 1);
			}

			bool sizeChanged = (flags & (DataFlags.SeriesChanged|DataFlags.PointsChanged|DataFlags.SizeChanged)) != 0;
			bool scaleChanged = (flags & DataFlags.ScaleChanged) != 0;
			// Flags are read before they are cleared, so later handlers see a clean state even if
			// they change the data again.
			flags &= ~(DataFlags.ScaleChanged|DataFlags.Modified|DataFlags.SizeChanged);

			if ((sizeChanged))
			{
				ambient.DataSizeChanged(this);
				TrimAllocation();
			}

			if ((scaleChanged))
			{
				ambient.AdjustAxesScale();
			}

			ambient.DataChanged(this);
			return true;
		}
		#endregion

		/// <summary>
		/// Compacts the data by grouping the original points according to the specified step.
		/// </summary>
		/// <param name="step">
		/// Step value <see cref="DravoTec.WinForms.DataValues.CompactedBy"/>. Zero restores the original data.
		/// </param>
		public void Compact(double step)
		{
			if (step == 0.0)
			{
				UndoCompact();
				return;
			}

			((IDataEx)this).RandomIfNeeded(RandomFlags.None); // otherwise it doesn't work on .cfg file loads
			compactedBy = step;
			compactPending = false;

			if (sourceData == null)
			{
				// update the compacted data
				ambient.UpdateScaleInfo(null, false, Rectangle.Empty);
				compactedData = Clone();
				compactedData.sourceData = this;
				compactedData.Compact(step);
				ambient.SetData(compactedData);
				ambient.DataChanged(this);
				return;
			}

			int sourcePoints = sourceData.Points;
			AxisX axisX = ambient.GlobalAttributes.axisX;
			double start = sourceData.x.HasData ? sourceData.x[0, 0] : axisX.Min;
			if (start == double.MaxValue)
				start = 0.0;
			double end = start + sourcePoints;
			bool flag = false;
			double carry = 0.0;
			CompactionCalculator calculator = axisX.CreateCompactionCalculator(Ambient.ScaleInfo, sourceData);
			double stepSize = calculator.GetStep(start, start, step, ref flag);
			int compactedPoints = 0;
			// Both branches keep the source and its compacted copy apart: the source builds a copy
			// whose sourceData points back here, and only that copy does the grouping. The
			// recursive call on the copy takes the later path because its sourceData is set.
			double position = start;
			int countedIndex = 0;

			// First pass only counts how many grouped points the step yields, so Points can be set
			// once before any value is written. It stops when countedIndex reaches the last source
			// index, so a source with one point or none gives zero compacted points.
			while (countedIndex < sourcePoints - 1)
			{
				// A step of zero or less moves nothing forward; the loop just asks the calculator
				// for the next step, so it relies on the calculator eventually returning positive
				// steps.
				if (stepSize > 0)
				{
					countedIndex += (int)stepSize;
					position += stepSize;
					++compactedPoints;
				}
				stepSize = calculator.GetStep(position, end, out flag, out flag, ref carry);
			}
			// at the end we have calculated how many points would be visible if we choose a specific step

			position = start;
			int sourceIndex = 0;
			int compactedIndex = 0;
			// The calculator is restarted from the same start so the second pass walks the same
			// groups the first pass counted.
			stepSize = calculator.GetStep(start, start, step, ref flag);

			// Setting Series and Points here marks the copy as real data and flags a size change;
			// the values written below then grow the arrays through AdjustSize.
			Series = sourceData.Series;
			Points = compactedPoints;

			bool hasX = sourceData.x.HasData;
			if (hasX)
				axisX.SetCompactStep(step);

			CompactFormulaHandler xFormula = sourceData.x.CompactFormula;
			CompactFormulaHandler yFormula = sourceData.y.CompactFormula;

			while (compactedIndex < compactedPoints)
			{
				if (stepSize > 0)
				{
					int groupStart = sourceIndex;
					position += stepSize;
					// Every series reads the same source range, so sourceIndex is reset to
					// groupStart for each series and only the last one's advance carries on to the
					// next group.
					for (int seriesIndex = 0; seriesIndex < series; ++seriesIndex)
					{
						sourceIndex = groupStart;
						int count = (int)stepSize;
						int from = sourceIndex;
						// With X values, each group after the first starts one past its boundary
						// and ends on it, so neighbouring groups share no point. Without X, the
						// range is trimmed to count points: a step of 4 from index 8 covers 8 to
						// 11.
						if (hasX && from > 0)
							++from;

						int to = sourceIndex + count;
						if (!hasX)
							--to;
						// The last group is clipped to the final source index, so a step that runs
						// past the end never reads beyond the source data.
						to = Math.Min(to, sourcePoints - 1);

						y[seriesIndex, compactedIndex] = yFormula(sourceData.Y, seriesIndex, from, to);

						// When X is shared, only series 0 gets an X value, since all series read X
						// from that one row.
						if (hasX && (seriesIndex == 0 || !x.Shared))
							x[seriesIndex, compactedIndex] = xFormula(sourceData.X, seriesIndex, from, to);

						sourceIndex += count;
					}
					++compactedIndex;
				}
				stepSize = calculator.GetStep(position, end, out flag, out flag, ref carry);
			}

			RepaintIfNotSuspended(RepaintFlags.Legend | RepaintFlags.Palette | RepaintFlags.Data | RepaintFlags.GraphArea);
		}

		/// <summary>
		/// Restores the original data after it has been compacted.
		/// </summary>
		public void UndoCompact()
		{
			ambient.SetData(this);
			compactPending = false;
			compactedBy = 0;

			ambient.GlobalAttributes.axisX.SetCompactStep(0);
			ambient.DataChanged(this);

			RepaintIfNotSuspended(RepaintFlags.Legend | RepaintFlags.Palette | RepaintFlags.Data | RepaintFlags.GraphArea);
		}

		/// <summary>
		/// Recalculates the axes scale according to chart data rather than values set manually in the design time
		/// or development environment. Call this method in order to ensure the axes are scaled accordingly to
		/// ensure all data values are clearly visible.
		/// </summary>
		/// <remarks>
		/// This method tell DravoTec to recalculate the scale and does not cause an immediate recalculation.
		/// The recalculation occurs when the needed - e.g. before the next <i>Paint</i> associated with chart
		/// display or printing operations.
		/// </remarks>
		public void RecalculateScale()
		{
			if ((!y.HasData))
				return;

			// Cumulative charts take their scale from the series totals and skip the per-point
			// pass.
			if ((ambient.ScaleInfo.m_dwTypeProp & GalleryProp.AcumScale) != 0)
			{
				AxisY totalAxis = ambient.GlobalAttributes.axisY;
				if ((totalAxis.AutoScale))
				{
					double maxPositive, minNegative;
					((IData)this).GetSeriesTotal(-1, out maxPositive, out minNegative);
					totalAxis.Min = minNegative;
					totalAxis.Max = maxPositive;
					totalAxis.AutoScale = true;
				}
				return;
			}

			Stacked stacked = (ambient.GlobalAttributes.typeProp & GalleryProp.Stacked) != 0 ? ((Stacked)(int)ambient.GlobalAttributes.stacked) : Stacked.None;
			double limit;

			if ((stacked == Stacked.Stacked100))
			{
				AxisY percentAxis = ambient.GlobalAttributes.axisY;
				if ((percentAxis.AutoScale))
				{
					if (((percentAxis.LabelsFormat.Format == AxisFormat.Percentage)))
						limit = 1;
					else
						limit = 100;
					// A 100% stacked axis keeps a negative side only if its minimum was already
					// negative; the limit is 1 for percentage labels and 100 otherwise.
					percentAxis.Min = percentAxis.Min < 0 ? -limit : 0;
					percentAxis.Max = limit;
					percentAxis.AutoScale = true;
				}
				return;
			}

			ambient.ResetAxesScale();
			int pointIndex, seriesIndex;
			double negativeSum, positiveSum, value;
			AxisX axisX;
			AxisY axisY;
			for (pointIndex = 0; pointIndex < points; ++pointIndex)
			{
				negativeSum = positiveSum = 0d;
				for (seriesIndex = 0; ((seriesIndex < series)); ++seriesIndex)
				{
					if ((!ambient.IsSeriesVisible(seriesIndex)))
						continue;

					ambient.GetSeriesAxes(seriesIndex, out axisX, out axisY);

					value = y[seriesIndex, pointIndex];

					if ((axisY.AutoScale && !IsHiddenValue(value)))
					{
						// Stacked series grow the range by the running sum on each side of zero,
						// so 3 then 4 expands the axis to 7.
						if ((ambient.IsSeriesStacked(seriesIndex)))
						{
							if ((value >= 0))
							{
								positiveSum += value;
								axisY.ExpandRange(positiveSum);
							}
							else
							{
								negativeSum += value;
								axisY.ExpandRange(negativeSum);
							}
						}
						else
						{
							if ((value >= 0))
								positiveSum = value;
							else
								negativeSum = value;

							axisY.ExpandRange(value);

							if ((yFrom.HasData))
								axisY.ExpandRange(yFrom[seriesIndex, pointIndex]);
						}
					}

					if ((x.HasData))
						axisX.ExpandRange(x[seriesIndex, pointIndex]);
				}
			}
			ambient.AdjustAxesScale();
		}

		/// <summary>
		/// Resets all values in this <see cref="DataValues"/> object to zero and clears out associated structures.
		/// </summary>
		/// <remarks>
		/// <para><see cref="Clear"/> leaves <see cref="DataValues"/> objects
		/// containing zero to zero data points and series.</para>
		/// </remarks>
		public void Clear()
		{
			flags |= DataFlags.Cleared;
			y.Clear();
			x.Clear();
			yFrom.Clear();
			realTime.Reset(); // update RealTime
			series = points = 0;
			flags &= ~(DataFlags.DataReady|DataFlags.RealData);

			ambient.ResetAxesScale();
			ambient.Repaint(RepaintFlags.Data);
		}

		/// <summary>
		/// Removes a specific series from a chart.
		/// </summary>
		/// <param name="seriesIndex">Specifies a series that will be removed. Valid values range from 0 to the number of series.</param>
		/// <remarks>
		/// <para>
		/// <b>RemoveSeries</b> remove a specific series from this <see cref="DataValues"/> object.
		/// Because argument specifies the series that will be removed,
		/// the valid range of values to pass as an argument is from 0 to the number of series minus one.
		/// </para>
		/// </remarks>
		public void RemoveSeries(int seriesIndex)
		{
			// Negative indices are not checked here.
			if(seriesIndex >= series)
				throw new ArgumentOutOfRangeException();

			--series;
			y.RemoveSeries(seriesIndex);
			x.RemoveSeries(seriesIndex);
			yFrom.RemoveSeries(seriesIndex);
			ambient.RemoveSeriesAttributes(seriesIndex);
			ambient.Repaint(RepaintFlags.Legend | RepaintFlags.Data | RepaintFlags.GraphArea);
		}

		#endregion Public methods
	}
}
