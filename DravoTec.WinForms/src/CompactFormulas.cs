using System;

namespace DravoTec.WinForms
{
	#region public class CompactFormulas
	/// <summary>
	/// Standard formulas used in <see cref="DataArray"/>.Compact method.
	/// </summary>
	/// <example>
	///   <code lang="CS">
	/// // compact each 4 points into 1 storing the minimal value
	/// dataArray.Compact( 4, CompactFormulas.Min );
	///   </code>
	///   <code lang="VB.NET">
	/// ' compact each 4 points into 1 storing the minimal value
	/// dataArray.Compact( 4, CompactFormulas.Min )
	///   </code>
	/// </example>
	public sealed class CompactFormulas 
	{
		/// <summary>
		/// The private constructor prevents instances; the class only exposes static formulas.
		/// </summary>
		private CompactFormulas(){}
		///<summary>for internal use only</summary>
		static double MinEvaluator(IDataArray array,int row,int from,int to) 
		{
			// Starting at positive infinity lets the first value always replace it; an empty range
			// (to < from) returns positive infinity. NaN values never compare less, so they are
			// skipped.
			double result = Double.PositiveInfinity;
			int index = from;
			while (index <= to) 
			{
				double value = array[row,index];
				if (value < result) result = value;
				index++;
			}
			return result;
		}
        ///<summary>for internal use only</summary>
        static double MaxEvaluator(IDataArray array,int row,int from,int to) 
        {
            // Starting at negative infinity lets the first value always replace it; an empty range
            // returns negative infinity and NaN values are skipped.
            double result = Double.NegativeInfinity;
            int index = from;
            while (index <= to) 
            {
                double value = array[row,index];
                if (value > result) result = value;
                index++;
            }
            return result;
        }
        ///<summary>for internal use only</summary>
		static double AverageEvaluator(IDataArray array,int row,int from,int to) 
		{
			double result = 0;
			int index = from;
			while (index <= to) 
			{
				result += array[row,index];
				index++;
			}
			// Divides by the inclusive count, so from 4 to 7 sums four values and divides by 4. An
			// empty range with to equal to from minus one divides zero by zero and yields NaN.
			return result/(to-from+1);
		}
        ///<summary>for internal use only</summary>
        static double FirstEvaluator(IDataArray array,int row,int from,int to) 
        {
            return array[row,from];
        }
        ///<summary>for internal use only</summary>
        static double LastEvaluator(IDataArray array,int row,int from,int to) 
        {
            return array[row,to];
        }
        ///<summary>for internal use only</summary>
        static double IntHiLowCloseEvaluator(IDataArray array,int row,int from,int to) 
        {
            // Row 0 keeps the group low and row 2 the high; any other row, such as the close,
            // keeps the last value of the group.
            if (row == 0) return MinEvaluator(array,row,from,to);
            if (row == 2) return MaxEvaluator(array,row,from,to);
            return LastEvaluator(array,row,from,to);
        }
        ///<summary>for internal use only</summary>
        static double IntOpenHiLowCloseEvaluator(IDataArray array,int row,int from,int to) 
        {
            // Row 0 is the low, row 3 the high and row 1 the open; the remaining row takes the
            // last value of the group as the close.
            if (row == 0) return MinEvaluator(array,row,from,to);
            if (row == 3) return MaxEvaluator(array,row,from,to);
            if (row == 1) return FirstEvaluator(array,row,from,to);
            return LastEvaluator(array,row,from,to);
        }
		/// <summary>
		/// Hi-Low-Close (HLC) evaluator
		/// </summary>
        public static CompactFormulaHandler HiLowClose 
        {
			get
            {
				// Each read of these properties returns a new delegate instance over the same
				// static method.
				return new CompactFormulaHandler( IntHiLowCloseEvaluator );
		    }
        }
        /// <summary>
		/// Open-Hi-Low-Close (OHLC) evaluator
		/// </summary>
        public static CompactFormulaHandler OpenHiLowClose 
        {
            get
            {
				return new CompactFormulaHandler( IntOpenHiLowCloseEvaluator );
            }
        }
        /// <summary>
        /// Provide the minimum value from a group of values. It can be used in practically any application where historical data is important.
        /// </summary>
        public static CompactFormulaHandler Min 
        {
			get
            {
				return new CompactFormulaHandler( MinEvaluator );
            }
        }
        /// <summary>
        /// Provide the maximum value from a group of values. It can be used in practically any application where historical data is important.
        /// </summary>
        public static CompactFormulaHandler Max 
        {
			get
            {
				return new CompactFormulaHandler( MaxEvaluator );
            }
        }
        /// <summary>
        /// Provide the average value from a group of values. It can be used in practically any application where historical data is important.
        /// </summary>
        public static CompactFormulaHandler Average 
        {
			get
            {
				return new CompactFormulaHandler( AverageEvaluator );
            }
        }
        /// <summary>
        /// Provide the first value from a group of values. It can be used in practically any application where historical data is important.
        /// </summary>
        public static CompactFormulaHandler First 
        {
			get
            {
				return new CompactFormulaHandler( FirstEvaluator );
            }
        }
        /// <summary>
        /// Provide the last value from a group of values. It can be used in practically any application where historical data is important.
        /// </summary>
        public static CompactFormulaHandler Last 
        {
			get
            {
				return new CompactFormulaHandler( LastEvaluator );
            }
        }
	}
	#endregion
}
