/*
 * Lays out a numeric axis in one of two modes, chosen by Axis.LogBase. A nonzero base gives a
 * logarithmic scale that grows the tick step at each power of the base. A zero base gives a linear
 * scale with decimal-rounded ranges and steps. AdjustLogRange and ComputeLogTicks fix the range
 * and the major and minor steps. GetLogLabelPosition then initialises scaleStep and the first
 * label, and GetLogTickPosition together with ConvertValue walks the ticks. scaleStep is shared
 * state, changed both when the first label is placed and while ticks are walked.
 */
using System;

namespace DravoTec.WinForms
{
	class LogScale : AxisDataMapper, CompactionCalculator
	{
		public LogScale(Axis a_axis, IDataArray a_data, int a_dimension)
			: base(a_axis, a_data, a_dimension)
		{
		}
		public virtual void AdjustLogRange(ref double a_min, ref double a_max)
		{
			bool forceZero = (this.axis.Style & AxisStyles.ForceZero) != 0;
			double dbl_logbase = this.axis.LogBase;
			if (dbl_logbase != 0)
			{
				// In log mode the ends are widened to whole powers of the base, unless ForceZero
				// pins the minimum at 0.
				if (forceZero)
					a_min = 0;
				else
					a_min = Math.Pow(dbl_logbase, GeometryUtils.RoundDownWithTolerance(axis.ToLogValue(a_min)));
				a_max = Math.Pow(dbl_logbase, GeometryUtils.RoundUpWithTolerance(axis.ToLogValue(a_max)));
			}
			else
			{
				// ForceZero stretches the range to include zero from whichever side it lies on.
				if (a_min > 0 && forceZero)
					a_min = 0;
				if (a_max < 0 && forceZero)
					a_max = 0;
				double dif = Math.Abs(a_max - a_min);
				if (dif == 0)
					return;
				int div = (int)GeometryUtils.RoundDownWithTolerance(Math.Log10(dif));
				double min = a_min;
				double max = a_max;
				double div_val;
				// Rounds both ends outward to multiples of 10^div, going one decade finer each
				// pass until the padded span is at most 110% of the original. For example, 3..47
				// gives 0..50 at div 1, a span of 50, which is over 48.4. At div 0 it gives 3..47
				// and stops. With ForceZero, min keeps a_min.
				do
				{
					div_val = Math.Pow(10, div);
					max = GeometryUtils.RoundUpWithTolerance(a_max / div_val) * div_val;
					if (!forceZero)
						min = GeometryUtils.RoundDownWithTolerance(a_min / div_val) * div_val;
					div--;
				} while (Math.Abs(max - min) > 1.1 * dif);
				a_min = min;
				a_max = max;
			}
		}

		public virtual void ComputeLogTicks(double a_range, ref double a_step, ref double a_minor)
		{
			bool allowHalf = (this.axis.Style & AxisStyles.AllowHalf) != 0;
			AxisFormat axisFormat = this.axis.LabelsFormat.Format;
			int dec = AdjustDecimals(axisFormat, this.axis.LabelsFormat.Decimals);
			// Works at a decade about half an order below the range. For example, range 100 gives
			// div 1. A step of 13 then rounds up to 20, which is within 10% of the range, so it is
			// kept.
			int div = (int)GeometryUtils.RoundDownWithTolerance(Math.Log10(a_range) - 0.5);
			double div_val = Math.Pow(10, div);
			double dec_val = Math.Pow(10, dec);
			double end = GeometryUtils.RoundUpWithTolerance(a_step / div_val) * div_val;
			if (end - a_step > 0.1 * a_range)
			{
				div_val /= 10;
				// Refines only while the finer unit is still above the smallest displayable
				// decimal 10^-dec.
				if (div_val > Math.Pow(10, -dec))
					end = GeometryUtils.RoundUpWithTolerance(a_step / div_val) * div_val;
			}
			if ((this.axis.Style & AxisStyles.AutoMinorStep) != 0)
			{
				if (end >= 2 * a_step)
				{
					a_minor = end / 10;
				}
				else
				{
					// Chooses the minor divisions from how many units fit in the major step. A
					// single unit is treated as ten finer ones. For example, end 20 with unit 10
					// gives count 2, so the minor step is 10.
					int count = (int)GeometryUtils.RoundDownWithTolerance(end / div_val);
					if (count == 1)
					{
						count = 10;
						div_val /= 10;
					}
					if (count <= 5)
					{
						a_minor = 1;
					}
					else if (count == 6 || count == 8 || count == 10)
					{
						a_minor = 2;
					}
					else if (count == 7)
					{
						a_minor = 7;
					}
					else if (count == 9)
					{
						a_minor = 3;
					}
					a_minor = a_minor * div_val;
				}
			}
			else
			{
				a_minor = 0;
			}
			// AllowHalf halves a step that came out at least double the requested one, as long as
			// it stays above 2/10^dec.
			if (allowHalf && end >= a_step * 2 && end > 2 / dec_val)
				end /= 2;
			a_step = GeometryUtils.RoundUpWithTolerance(end * dec_val) / dec_val;
			a_minor = GeometryUtils.RoundUpWithTolerance(a_minor * dec_val) / dec_val;
		}

		public virtual double GetLogLabelPosition(double a_min, double a_max, double a_step, ref bool firstLabelOS)
		{
			this.InitializeState();
			this.scaleStep = Math.Abs(a_step);
			a_min = base.SeekValue(a_min, a_max);
			this.isFixed = firstLabelOS;
			if ((this.axis.Style & AxisStyles.AutoFirstLabel) != 0)
			{
				if (this.axis.LogBase != 0)
				{
					// Shrinks the step by base^(a_min - a_max) and leaves the first label at 0.
					this.scaleStep *= Math.Pow(this.axis.LogBase, a_min - a_max);
				}
				else
				{
					// Linear mode starts at the first multiple of the step at or above the
					// minimum. For example, min 7 with step 5 gives 10.
					double start = Math.Ceiling(a_min / this.scaleStep) * this.scaleStep;
					return this.StepForward(true, start - a_min, ref start);
				}
			}
			return 0;
		}

		public virtual double GetLogTickPosition(double a_value, double a_max, out bool a_hasData, out bool a_showLabel, ref double a_next)
		{
			a_showLabel = true;
			a_hasData = this.HasDataValues();
			a_value = this.GetCachedValue(a_value);
			double logBase = this.axis.LogBase;
			if (logBase != 0)
			{
				// Once value + step passes step*base + step/base, the step grows by the base and
				// the label is shown. For example, with base 10 and step 1, the threshold is 10.1,
				// so value 10 moves the step to 10. Other intermediate labels appear only with
				// ShowIntermediateLogLabels.
				if (a_value + this.scaleStep > this.scaleStep * logBase + this.scaleStep / logBase)
				{
					this.scaleStep *= logBase;
					a_showLabel = true;
				}
				else if (a_value == this.scaleStep)
				{
					a_showLabel = true;
				}
				else
				{
					a_showLabel = (this.axis.Style & AxisStyles.ShowIntermediateLogLabels) != 0;
				}
			}
			return this.StepForward(false, this.scaleStep, ref a_next);
		}

		protected override double ConvertValue(double a_value)
		{
			return a_value + this.scaleStep;
		}

		public virtual string FormatLogLabel(double a_value, ValueFormat format)
		{
			return format.FormatNumber(a_value);
		}

		private int AdjustDecimals(AxisFormat a_format, int a_decimals)
		{
			int decim = a_decimals;
			switch (a_format)
			{
				// Percentages need two extra decimals for the same precision.
				case AxisFormat.Percentage:
					decim = decim + 2;
					break;
				case AxisFormat.Scientific:
					// Takes away the exponent of the larger axis end. For example, 45000 gives e =
					// ceil(4.65) - 1 = 4, so steps round to multiples of 10^4.
					double max = Math.Max(Math.Abs(this.axis.Min), Math.Abs(this.axis.Max));
					int e = (int)(Math.Ceiling(Math.Log10(max)) - 1);
					decim = decim - e;
					break;
				default:
					break;
			}
			return decim;
		}
			#region CompactionCalculator
		bool CompactionCalculator.IsActive()
		{
			return HasDataValues();
		}

		void CompactionCalculator.AdjustRange(ref double min, ref double max)
		{
			AdjustLogRange(ref min, ref max);
		}

		void CompactionCalculator.AdjustStep(double range, ref double step, ref double minor)
		{
			ComputeLogTicks(range, ref step, ref minor);
		}

		double CompactionCalculator.CalculateStep(double min, double max, double step, ref bool first)
		{
			return GetLogLabelPosition(min, max, step, ref first);
		}

		double CompactionCalculator.NextStep(double value, double max, out bool hasData, out bool showLabel, ref double next)
		{
			return GetLogTickPosition(value, max, out hasData, out showLabel, ref next);
		}

		string CompactionCalculator.FormatValue(double value, ValueFormat format)
		{
			return FormatLogLabel(value, format);
		}

		double CompactionCalculator.GetStep(double min, double max, double step, ref bool first)
		{
			return GetLogLabelPosition(min, max, step, ref first);
		}

		double CompactionCalculator.GetStep(double value, double max, out bool hasData, out bool showLabel, ref double next)
		{
			return GetLogTickPosition(value, max, out hasData, out showLabel, ref next);
		}
		#endregion
	}

}
