/*
 * Carries one validation result: the column counts and RandomDataStyles it refers to, a crosstab
 * flag, a hint, and mutable problem, solution and config-path text. Each instance starts out valid
 * with empty strings, and setters let the validity flag, crosstab flag, messages and config path
 * change afterwards.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// A ValidationInfo for each series and each page of the Designer.
	/// </summary>
	public class ValidationInfo
	{
		bool isStillValid;
		bool tryCrosstab;
		string configPath;
		string errorMessageProblem;
		string errorMessageSolution;

		RandomDataStyles styles;
		ValidationColumnInfo vci;

		long hint;

		/// <summary>
		/// Ctor
		/// </summary>
		public ValidationInfo( ValidationColumnInfo validationColumnInfo, RandomDataStyles randomDataStyles, bool tryCrosstab, long hint )
		{
			// Starts valid; the messages and config path start as empty strings rather than null.
			this.isStillValid = true;
			this.hint=hint;
			this.tryCrosstab = tryCrosstab;
         this.errorMessageProblem = this.configPath = string.Empty;
			this.errorMessageSolution = String.Empty;
			this.styles = randomDataStyles;
			this.vci = validationColumnInfo;
		}

		/// <summary>
		/// Ctor calling the other one
		/// </summary>
		public ValidationInfo( ValidationColumnInfo validationColumnInfo, RandomDataStyles randomDataStyles, bool tryCrosstab ) : this( validationColumnInfo, randomDataStyles, tryCrosstab, 0L )
		{
		}

		public ValidationColumnInfo Columns{get{return this.vci;}}

		public RandomDataStyles Styles{get{return this.styles;}}

		public bool IsStillValid{get{return this.isStillValid;}set{this.isStillValid = value;}}

		public bool TryCrosstab{get{return this.tryCrosstab;}set{this.tryCrosstab = value;}}

		public string ErrorMessageProblem{get{return this.errorMessageProblem;}set{this.errorMessageProblem = value;}}

		public string ErrorMessageSolution{get{return this.errorMessageSolution;}set{this.errorMessageSolution = value;}}

		public string SeriesConfigPath{get{return this.configPath;}set{this.configPath = value;}}

		/// <summary>
		/// Read-only; it is 0 when the three-argument constructor is used.
		/// </summary>
		public long Hint{get{return this.hint;}}
	}
}
