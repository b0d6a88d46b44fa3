/*
 * Lays out date axes whose values are OLE dates counted in days. ComputeDateTicks snaps a raw step
 * to a calendar-friendly step from a lookup table. GetDateLabelPosition sets the year, quarter,
 * month, half-month or week mode flags, picks label patterns and aligns the first label.
 * GetDateTickPosition and ConvertValue then advance each tick in that mode, and FormatDateLabel
 * prints the labels. The mode flags, scaleStep and lastYear are shared state, so
 * GetDateLabelPosition must run before the tick and label calls.
 */
using System;
using DravoTec.WinForms.Adornments;

namespace DravoTec.WinForms
{
	class DateTimeScale : AxisDataMapper, CompactionCalculator
	{
		/// <summary>
		/// Each row is {threshold, major step, minor step} in days, with thresholds in descending
		/// order. The first row whose threshold is below the raw step wins. For example, a step of
		/// 20 skips 180, 90, 60 and 30 and matches 14, giving a major step of 30 and a minor step
		/// of 7.
		/// </summary>
		private static double [,] dt_scale_array = {
            {180, 365, 30},
            {90, 180, 30},
            {60, 90, 30},
            {30, 60, 15},
            {14, 30, 7},
            {7, 15, 7},
            {1, 7, 1},
            {0.5, 1, 1},
            {0.25, 0.5, 1.0 / 24.0},
            {0.125, 0.25, 1.0 / 24.0},
            {1.0 / 12.0, 0.125, 1.0 / 24.0},
            {1.0 / 24.0, 1.0 / 12.0, 1.0 / 24.0},
            {1.0 / 48.0, 1.0 / 24.0, 1.0 / 96.0},
            {1.0 / 96.0, 1.0 / 48.0, 1.0 / 288.0},
            {1.0 / 144.0, 1.0 / 96.0, 1.0 / 288.0},
            {1.0 / 288.0, 1.0 / 144.0, 1.0 / 288.0},
            {1.0 / 1440.0, 1.0 / 288.0, 1.0 / 1440.0},
            {1.0 / 2880.0, 1.0 / 1440.0, 1.0 / 5760.0},
            {1.0 / 5760.0, 1.0 / 2880.0, 1.0 / 17280.0},
            {1.0 / 8640.0, 1.0 / 5760.0, 1.0 / 17280.0},
            {1.0 / 17280.0, 1.0 / 8640.0, 1.0 / 17280.0},
            {1.0 / 86400.0, 1.0 / 17280.0, 1.0 / 86400.0},
            {1.0 / 172800.0, 1.0 / 86400.0, 1.0 / 86400.0},
        };

		private bool alignToMonthEnd;
		private bool monthly;
		private bool yearly;
		private bool halfMonthly;
		private bool weekly;
		private bool quarterly;

		private int lastYear;
		private String labelFormat;
		private String yearFormat;

		public DateTimeScale(Axis a_axis, IDataArray a_data, int a_dimension)
			: base(a_axis, a_data, a_dimension)
		{
		}

		public void AdjustDateRange(ref double a_min, ref double a_max)
		{
		}

		public void ComputeDateTicks(double a_range, ref double a_step, ref double a_minor)
		{
			double div;
			int counter, length;
			AxisFormat fmt;

			// Steps over a year become whole years, with minor ticks at about a tenth of that. For
			// example, 800 gives div 3, a step of 1095 and a minor of ceil(0.3)*365 = 365. A step
			// of exactly 365 takes the table branch instead.
			if (a_step > 365)
			{
				div = Math.Ceiling(a_step / 365);
				a_step = div * 365;
				a_minor = Math.Ceiling(div / 10) * 365;
			}
			else
			{
				double major = 0;
				double minor = 0;
				fmt = this.axis.LabelsFormat.Format;

				// When the format shows no time of day, a fractional step is forced to one day.
				// That leaves major at 0, so a_minor becomes 1 and the method returns.
				if ((fmt == AxisFormat.DateTime) || (fmt == AxisFormat.Time) || !(a_step < 1))
				{
					length = dt_scale_array.GetUpperBound(0) + 1;
					for (counter = 0; counter < length; counter++)
					{
						if (a_step > dt_scale_array[counter, 0])
						{
							major = dt_scale_array[counter, 1];
							minor = dt_scale_array[counter, 2];
							break;
						}
					}
				}
				else
				{
					a_step = 1;
				}

				// Nothing matched, either because the step is below every threshold or because it
				// was forced to 1. The step is kept and minor ticks are placed on every major
				// tick.
				if (major == 0)
				{
					a_minor = a_step;
					return;
				}
				a_step = major;
				if ((axis.Style & AxisStyles.AutoMinorStep) != 0)
					a_minor = minor;
				else
					a_minor = 0;
			}
		}

		public double GetDateLabelPosition(double dmin, double a_max, double a_step, ref bool firstLabelOS)
		{
			bool center = false;
			this.InitializeState();
			this.scaleStep = Math.Abs(a_step);
			dmin = base.SeekValue(dmin, a_max);
			// All mode flags and lastYear are reset on every call, so nothing carries over from an
			// earlier layout of the same instance.
			DateTime minDate;
			this.quarterly = false;
			this.alignToMonthEnd = false;
			this.weekly = false;
			this.halfMonthly = false;
			this.yearly = false;
			this.monthly = false;
			this.lastYear = -1;

			if (this.scaleStep >= 365)
			{
				this.yearly = true;
				center = this.scaleStep < 730;
			}
			else
			{
				// The int cast means only exact multiples of 30 count as monthly. For example, 45
				// gives months 1, and 30 ≠ 45. A step of 90 is quarterly and 30 is monthly, and
				// both of these are centred.
				int months = (int)this.scaleStep / 30;
				if (months * 30 == this.scaleStep)
				{
					this.monthly = true;
					if (months == 3)
					{
						this.quarterly = true;
						center = true;
					}
					else
						center = months == 1;
				}
				else if (this.scaleStep == 15)
				{
					this.halfMonthly = true;
				}
				else if (this.scaleStep == 7)
				{
					this.weekly = true;
				}
			}

			// Cleared before the early return below, so with no first-label offset,
			// FormatDateLabel falls back to plain number formatting.
			this.labelFormat = null;
			this.yearFormat = null;

			if ((axis.Style & AxisStyles.AutoFirstLabel) == 0)
				return 0;

			if ((axis.Style & AxisStyles.AutoCenter) != 0 && center)
				firstLabelOS = true;

			this.isFixed = firstLabelOS;
			this.alignToMonthEnd = true;

			if (firstLabelOS)
			{
				this.labelFormat = this.axis.LabelsFormat.CustomFormat;
				this.yearFormat = null;
				if (!string.IsNullOrEmpty(this.labelFormat))
				{
					// The custom format holds ';'-separated slots. Slot 0 is for other steps, 1
					// for months, 2 for the year suffix, 3 for quarters and 4 for years. Split
					// always returns at least one element, so formats[0] is always present.
					string[] formats = this.labelFormat.Split(';');
					if (this.monthly)
					{
						if (this.quarterly)
							this.labelFormat = formats.Length < 4 ? null : formats[3];
						else
							this.labelFormat = formats.Length < 2 ? null : formats[1];
						this.yearFormat = formats.Length < 3 ? null : formats[2];
					}
					else if (this.yearly)
					{
						this.labelFormat = formats.Length < 5 ? null : formats[4];
					}
					else
					{
						this.labelFormat = formats[0];
					}
				}
				if (this.yearFormat == null)
					this.yearFormat = " `yy";
				if (string.IsNullOrEmpty(this.labelFormat))
				{
					if (this.monthly)
					{
						if (this.quarterly)
							this.labelFormat = "Q{q}";
						else
							this.labelFormat = this.axis.LabelsFormat.Format != AxisFormat.LongDate ? "MMM" : "MMMM";
					}
					else if (this.yearly)
					{
						this.labelFormat = "yyyy";
					}
					else
					{
						this.labelFormat = null;
					}
				}
			}

			minDate = DrawingHelpers.FromOleDate(dmin);
			// Moves the first label forward to a calendar boundary: the end of the quarter, the
			// end of the month, the 15th or month end, the next Sunday, Dec 31, or else the next
			// multiple of the step.
			if (this.monthly)
			{
				if (this.quarterly)
				{
					// Rounds the month up to the last month of its quarter. For example, February
					// gives (2+2)/3*3 = 3, so the result is March 31.
					int month = (minDate.Month + 2) / 3 * 3;
					minDate = new DateTime(minDate.Year, month, DateTime.DaysInMonth(minDate.Year, month));
				}
				else
				{
					int days = DateTime.DaysInMonth(minDate.Year, minDate.Month);
					if (minDate.Day != days)
						minDate = new DateTime(minDate.Year, minDate.Month, days);
				}
			}
			else if (this.halfMonthly)
			{
				if (minDate.Day <= 15)
					minDate = new DateTime(minDate.Year, minDate.Month, 15);
				else
					minDate = new DateTime(minDate.Year, minDate.Month, DateTime.DaysInMonth(minDate.Year, minDate.Month));
			}
			else if (this.weekly)
			{
				// DayOfWeek counts Sunday as 0, so a Wednesday moves 4 days ahead and a Sunday
				// moves a full week ahead.
				minDate = minDate.AddDays(7 - (int)minDate.DayOfWeek);
			}
			else if (this.yearly)
			{
				minDate = new DateTime(minDate.Year, 12, DateTime.DaysInMonth(minDate.Year, 12));
			}
			else
			{
				// For example, dmin 10.3 with a step of 0.25 gives 10.5.
				minDate = DrawingHelpers.FromOleDate(Math.Ceiling(dmin / this.scaleStep) * this.scaleStep);
			}

			double start = DrawingHelpers.ToOleDate(minDate);
			return this.StepForward(true, start - dmin, ref start);
		}

		public double GetDateTickPosition(double dmin, double dmax, out bool hasData, out bool showLabel, ref double a_step)
		{
			showLabel = true;
			hasData = this.HasDataValues();
			// Returns 1 when the range is empty or inverted. The step is replaced by the cached
			// value only when there is data.
			if (dmin >= dmax)
			{
				if (this.HasDataValues())
					a_step = this.GetCachedValue(dmin);
				return 1;
			}
			dmin = this.GetCachedValue(dmin);
			double converted = this.ConvertValue(dmin);
			return this.StepForward(false, converted - dmin, ref a_step);
		}

		protected override double ConvertValue(double dt)
		{
			DateTime minDate = DrawingHelpers.FromOleDate(dt);
			// Moves one step forward in the current mode. Weekly and non-calendar steps simply add
			// scaleStep days.
			if (this.monthly)
			{
				minDate = minDate.AddMonths((int)(this.scaleStep / 30));
				// Keeps month-end labels from drifting. For example, Jan 31 plus one month is Feb
				// 28, and plus one more month would be Mar 28 without this snap, but becomes Mar
				// 31 with it.
				if (this.alignToMonthEnd)
				{
					int days = DateTime.DaysInMonth(minDate.Year, minDate.Month);
					if (minDate.Day < days)
						minDate = minDate.AddDays(days - minDate.Day);
				}
			}
			else if (this.yearly)
			{
				minDate = minDate.AddYears((int)(this.scaleStep / 365));
			}
			else if (this.halfMonthly)
			{
				int numOfDays = DateTime.DaysInMonth(minDate.Year, minDate.Month);
				// Alternates between the 15th and month end. A day before the 15th goes to the
				// 15th, a day from the 15th up to before month end goes to month end, and month
				// end goes to the next month's 15th.
				if (minDate.Day < 15)
				{
					minDate = new DateTime(minDate.Year, minDate.Month, 15);
				}
				else if (minDate.Day != numOfDays)
				{
					minDate = new DateTime(minDate.Year, minDate.Month, numOfDays);
				}
				else
				{
					minDate = new DateTime(minDate.Year, minDate.Month, 15);
					minDate = minDate.AddMonths(1);
				}
			}
			else
			{
				return dt + this.scaleStep;
			}
			return DrawingHelpers.ToOleDate(minDate);
		}

		public string FormatDateLabel(double dt, ValueFormat format)
		{
			if (this.labelFormat == null)
			{
				return format.FormatNumber(dt);
			}
			DateTime date = DrawingHelpers.FromOleDate(dt);
			int year = date.Year;
			IFormatProvider culture = format.Culture;
			string datePattern;
			if (this.quarterly)
			{
				// Puts the quarter number in place of {q}. For example, month 3 gives (2/3)+1 = 1.
				datePattern = this.labelFormat.Replace("{q}", (((date.Month - 1) / 3) + 1).ToString(culture));
			}
			else
			{
				datePattern = this.labelFormat;
			}
			// Adds the year suffix only to the first monthly label of each year. That makes the
			// output depend on labels being formatted in ascending order after
			// GetDateLabelPosition has reset lastYear.
			if (this.monthly && this.lastYear != year)
			{
				this.lastYear = year;
				return date.ToString(datePattern + this.yearFormat, culture);
			}
			return date.ToString(datePattern, culture);
		}
			#region CompactionCalculator
		/// <summary>
		/// Both GetStep overloads route to the same methods as CalculateStep and NextStep.
		/// </summary>
		bool CompactionCalculator.IsActive()
		{
			return HasDataValues();
		}

		void CompactionCalculator.AdjustRange(ref double min, ref double max)
		{
			AdjustDateRange(ref min, ref max);
		}

		void CompactionCalculator.AdjustStep(double range, ref double step, ref double minor)
		{
			ComputeDateTicks(range, ref step, ref minor);
		}

		double CompactionCalculator.CalculateStep(double min, double max, double step, ref bool first)
		{
			return GetDateLabelPosition(min, max, step, ref first);
		}

		double CompactionCalculator.NextStep(double value, double max, out bool hasData, out bool showLabel, ref double next)
		{
			return GetDateTickPosition(value, max, out hasData, out showLabel, ref next);
		}

		string CompactionCalculator.FormatValue(double value, ValueFormat format)
		{
			return FormatDateLabel(value, format);
		}

		double CompactionCalculator.GetStep(double min, double max, double step, ref bool first)
		{
			return GetDateLabelPosition(min, max, step, ref first);
		}

		double CompactionCalculator.GetStep(double value, double max, out bool hasData, out bool showLabel, ref double next)
		{
			return GetDateTickPosition(value, max, out hasData, out showLabel, ref next);
		}
		#endregion
	}
}
