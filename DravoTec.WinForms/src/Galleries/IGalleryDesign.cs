/*
 * Contract with two read-only counts, an indexed label, a Random-driven fill of a double array and
 * a min/max setter.
 */
using System;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Galleries
{
	public interface IGalleryDesign
	{
		int DesiredPoints { get; }
		int DesiredSeries { get; }
		string GetLabel(int i);
		void GetRandomData(double[] values, Random r, int k, int p, int s, int i);
		void SetRange(double minDefault, double maxDefault);
	}
}
