/*
 * Holds counts of available columns by kind: integral, non-integral numeric, string and date. The
 * counts are fixed at construction, and Numerics adds the two numeric counts, so 3 integrals and 2
 * non-integrals give 5.
 */
namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Info regarding the available colums.
	/// </summary>
	public class ValidationColumnInfo
	{
		int integrals;
		int numericNonIntegrals;
		int strings;
		int dates;

		/// <param name="numericNonIntegrals">Non-Integrals but numeric</param>
		public ValidationColumnInfo( int integrals, int numericNonIntegrals, int strings, int dates )
		{
            this.integrals = integrals;
			this.numericNonIntegrals = numericNonIntegrals;
			this.strings = strings;
			this.dates = dates;
		}

		public int Integrals{get{return this.integrals;}}

		public int NumericNonIntegrals{get{return this.numericNonIntegrals;}}

		public int Numerics{get{return this.integrals+this.numericNonIntegrals;}}

		public int Strings{get{return this.strings;}}

		public int Dates{get{return this.dates;}}
	}
}
