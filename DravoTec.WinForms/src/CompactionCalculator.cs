namespace DravoTec.WinForms
{
	/// <summary>
	/// Places the labels and ticks of an axis, and the groups of compacted data, for one kind of
	/// scale (numeric or logarithmic, dates).
	/// </summary>
	interface CompactionCalculator
	{
		/// <summary>True when the positions follow the values stored in the data.</summary>
		bool IsActive();

		/// <summary>Widens a range to whole steps of the scale.</summary>
		void AdjustRange(ref double min, ref double max);

		/// <summary>Rounds the step and minor step for a range.</summary>
		void AdjustStep(double range, ref double step, ref double minor);

		/// <summary>Distance from <paramref name="min"/> to the first label.</summary>
		double CalculateStep(double min, double max, double step, ref bool first);

		/// <summary>Distance to the next tick after <paramref name="value"/>.</summary>
		double NextStep(double value, double max, out bool hasData, out bool showLabel, ref double next);

		/// <summary>Text of a label.</summary>
		string FormatValue(double value, ValueFormat format);

		/// <summary>Size of the first group of compacted points.</summary>
		double GetStep(double min, double max, double step, ref bool first);

		/// <summary>Size of the group of compacted points that follows <paramref name="value"/>.</summary>
		double GetStep(double value, double max, out bool hasData, out bool showLabel, ref double next);
	}
}
