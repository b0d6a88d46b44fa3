using System;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Base of the scales that place an axis' labels and ticks. With a data array the positions
	/// follow the values stored in one row of the data (a data-driven axis); without it they
	/// follow the step that the derived scale computes in ConvertValue.
	/// </summary>
	abstract class AxisDataMapper
	{
		protected Axis axis;
		protected IDataArray data;
		protected int dimension;
		protected double scaleStep;
		protected bool isFixed;
		int position;
		double cachedValue;

		protected AxisDataMapper(Axis a_axis, IDataArray a_data, int a_dimension)
		{
			axis = a_axis;
			data = a_data;
			dimension = a_dimension;
		}

		/// <summary>
		/// Value that follows a_value on the scale.
		/// </summary>
		protected abstract double ConvertValue(double a_value);

		/// <summary>
		/// Starts a new pass over the axis.
		/// </summary>
		protected void InitializeState()
		{
			position = 0;
			cachedValue = 0;
		}

		/// <summary>
		/// True when the labels follow the values stored in the data.
		/// </summary>
		protected bool HasDataValues()
		{
			return data != null && data.HasData && PointCount > 0;
		}

		int PointCount
		{
			get { return axis.Ambient.ScaleInfo.m_pointCount; }
		}

		/// <summary>
		/// For a data-driven axis, moves to the first stored value not below a_min (but not past
		/// a_max) and returns it; otherwise returns a_min.
		/// </summary>
		protected double SeekValue(double a_min, double a_max)
		{
			if (!HasDataValues())
				return a_min;
			int count = PointCount;
			while (position < count && data[dimension, position] < a_min)
				position++;
			if (position >= count)
				return a_min;
			cachedValue = data[dimension, position];
			return Math.Min(cachedValue, a_max);
		}

		/// <summary>
		/// For a data-driven axis, the stored value at the current position; otherwise a_value.
		/// </summary>
		protected double GetCachedValue(double a_value)
		{
			if (!HasDataValues() || position >= PointCount)
				return a_value;
			cachedValue = data[dimension, position];
			return cachedValue;
		}

		/// <summary>
		/// Distance to the next label or tick. For a data-driven axis it is the distance to the
		/// next stored value, and a_next receives the stored value of the current position (the
		/// value the current label shows); otherwise a_delta is returned and a_next, the label of
		/// the current position, is left as it is. The first call of a pass (first) only reports
		/// the offset to the first position.
		/// </summary>
		protected double StepForward(bool first, double a_delta, ref double a_next)
		{
			if (HasDataValues() && !isFixed)
			{
				if (first)
					return 0;
				int count = PointCount;
				double current = cachedValue;
				a_next = current;
				position++;
				while (position < count && data[dimension, position] <= current)
					position++;
				if (position >= count)
					return a_delta;
				cachedValue = data[dimension, position];
				return cachedValue - current;
			}
			return a_delta;
		}
	}
}
