namespace DravoTec.WinForms
{
	using System;
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// One kind of values of the chart data (Y, X or the Y start values), one per series and
	/// point. Writing past the current size grows the data. X values can be shared by all series:
	/// then every series reads the X values of series 0.
	/// </summary>
	public sealed class DataArray : IDataArrayEx, IPersistable
	{
		IDataEx data;
		readonly bool isX;
		double[,] values;
		bool shared;
		CompactFormulaHandler compactFormula;

		internal DataArray(IDataEx data, bool isX)
		{
			this.data = data;
			this.isX = isX;
			shared = isX;
			compactFormula = isX ? CompactFormulas.First : CompactFormulas.Average;
		}

		public DataArray() : this(null, false)
		{
		}

		void IPersistable.Serialize(bool saving, IPersistBase persist)
		{
			int series = values == null ? 0 : values.GetLength(0);
			int points = values == null ? 0 : values.GetLength(1);
			persist.Serialize("Shared", ref shared, isX);
			persist.Serialize("SeriesCount", ref series, 0);
			persist.Serialize("PointCount", ref points, 0);
			if (!saving)
				values = series == 0 || points == 0 ? null : new double[series, points];
			for (int s = 0; s < series; s++)
				for (int p = 0; p < points; p++)
					persist.Serialize(string.Format(System.Globalization.CultureInfo.InvariantCulture, "V{0}_{1}", s, p), ref values[s, p], DataValues.Hidden);
		}

		/// <summary>Whether any value was written.</summary>
		public bool HasData
		{
			get { return values != null; }
		}

		/// <summary>Whether every series reads the values of series 0.</summary>
		public bool Shared
		{
			get { return shared; }
			set { shared = value; }
		}

		public IDataEx Data
		{
			get { return data; }
			set { data = value; }
		}

		/// <summary>How the values of a group of points are combined when the data is compacted.</summary>
		public CompactFormulaHandler CompactFormula
		{
			get { return compactFormula; }
			set { compactFormula = value; }
		}

		/// <summary>
		/// The value of a point of a series; <see cref="DataValues.Hidden"/> when none was written.
		/// </summary>
		public double this[int series, int point]
		{
			get
			{
				if (shared)
					series = 0;
				// With a real-time buffer, point i lies in slot (i + head) % BufferSize.
				if (data != null)
					point = data.GetPointIndex(point);
				if (values == null || series < 0 || point < 0 || series >= values.GetLength(0) || point >= values.GetLength(1))
					return DataValues.Hidden;
				return values[series, point];
			}
			set
			{
				if (shared)
					series = 0;
				if (data != null)
				{
					// Between BeginAddData and EndAddData the point counts back from the newest one,
					// so 0 is the point being added.
					point = data is DataValues && ((DataValues) data).RealTime.AddingValues ? data.GetPointIndexFromOffset(point) : data.GetPointIndex(point);
					// Every write goes through AdjustSize: it marks the data modified and real, and
					// takes in a pending Series or Points change.
					data.AdjustSize(this, series, point);
				}
				if (values == null || series >= values.GetLength(0) || point >= values.GetLength(1))
					SetSize(Math.Max(series + 1, values == null ? 0 : values.GetLength(0)), Math.Max(point + 1, values == null ? 0 : values.GetLength(1)), true);
				values[series, point] = value;
				if (data != null)
					data.FitNewValue(series, point, isX, value);
			}
		}

		/// <summary>
		/// The value of a point of series 0.
		/// </summary>
		public double this[int index]
		{
			get { return this[0, index]; }
			set { this[0, index] = value; }
		}

		public void Clear()
		{
			values = null;
		}

		/// <summary>
		/// Changes the size, keeping the values that still fit; new values are hidden or zero.
		/// </summary>
		public void SetSize(int series, int points, bool initializeHidden)
		{
			if (shared)
				series = Math.Min(series, 1);
			series = Math.Max(series, 1);
			points = Math.Max(points, 1);
			if (values != null && values.GetLength(0) == series && values.GetLength(1) == points)
				return;
			double[,] resized = new double[series, points];
			double empty = initializeHidden ? DataValues.Hidden : 0;
			for (int s = 0; s < series; s++)
				for (int p = 0; p < points; p++)
					resized[s, p] = values != null && s < values.GetLength(0) && p < values.GetLength(1) ? values[s, p] : empty;
			values = resized;
		}

		/// <summary>
		/// Removes the values of a series; the following series move down by one.
		/// </summary>
		public void RemoveSeries(int series)
		{
			if (values == null || shared || series >= values.GetLength(0))
				return;
			int count = values.GetLength(0), points = values.GetLength(1);
			for (int s = series; s < count - 1; s++)
				for (int p = 0; p < points; p++)
					values[s, p] = values[s + 1, p];
			for (int p = 0; p < points; p++)
				values[count - 1, p] = DataValues.Hidden;
		}

		/// <summary>
		/// Puts the series in a new order: series i takes the values of series order[i].
		/// </summary>
		public void ReorderSeries(int[] order)
		{
			if (values == null || shared)
				return;
			double[,] old = (double[,]) values.Clone();
			int points = values.GetLength(1);
			for (int s = 0; s < order.Length && s < values.GetLength(0); s++)
				for (int p = 0; p < points; p++)
					values[s, p] = order[s] < old.GetLength(0) ? old[order[s], p] : DataValues.Hidden;
		}

		/// <summary>
		/// Moves every value <paramref name="count"/> points toward the end, hiding the freed
		/// points at the start, where real-time values added without removal go.
		/// </summary>
		public void ShiftData(int count)
		{
			if (values == null || count <= 0)
				return;
			int series = values.GetLength(0), points = values.GetLength(1);
			for (int s = 0; s < series; s++)
				for (int p = points - 1; p >= 0; p--)
					values[s, p] = p - count >= 0 ? values[s, p - count] : DataValues.Hidden;
		}
	}
}
