/*
 * Expression<T> turns the raw Source text of a report expression into a typed value each time
 * Value is read. The converter is picked by T: enums go through ConvertTo, RDLSize through
 * ConvertToRDLSize, and bool, int and RDLColor through RDLUtil or the RDLColor constructor.
 * Nothing is cached, so every read parses Source again. Size limits depend on the parent element
 * and on the ExpectedType given at construction.
 */
namespace TorriRa.RDL
{
	#region START_Expression
	using System;
	using TorriRa.BusinessLayer.Report;
	
	#region CLASS_Expression
	public class Expression<T> : Expression
	{	
		/// <summary>
		/// Without an explicit type the expression is built as ExpressionType.Other, which no size
		/// branch handles unless the parent is a BorderWidth.
		/// </summary>
		public Expression(Report r, IReportLink p, string expression)
			: base(r, p, expression, ExpressionType.Other)
		{
		}
		
		public Expression(Report r, IReportLink p, string expression, ExpressionType expectedType)
			: base(r, p, expression, expectedType)
		{
		}
		
		public T	Value
		{
			get
			{
				string theValue = Source;
				
				// Any enum type passes this test because its base type is System.Enum.
				if (typeof(T).BaseType == typeof(System.Enum))
				{
					return (T) (object) ConvertTo(theValue, typeof(T));
				}
				
				if (typeof(T) == typeof(RDLSize))
				{					
					return (T) (object) ConvertToRDLSize(theValue);
				}
				if (typeof(T) == typeof(bool))
				{
					return (T) (object) ConvertToBoolean(theValue);
				}

				if (typeof(T) == typeof(RDLColor))
				{
					return (T) (object) ConvertToRDLColor(theValue);
				}
				
				if (typeof(T) == typeof(int))
				{
					return (T) (object) ConvertToInteger(theValue);
				}
				
				// By default, return the Value;
				return (T) (object) Source;
			}
		}
		
		#region THING_START_CLONE
		internal override object Clone(IReportLink reportLink)
		{
			Expression<T>	copy = new Expression<T> (Report.ReportForClone, reportLink, "lr-tb");
			
			base.Clone(copy);
			
			return copy;
		}
		#endregion
		
		#region THING_START_Convert
		private RDLColor ConvertToRDLColor(string colorString)
		{
			return new RDLColor(colorString)	;
		}
		
		private bool ConvertToBoolean(string boolString)
		{
			return RDLUtil.Boolean(boolString.ToLower());
		}

		private int ConvertToInteger(string intString)
		{
			return RDLUtil.Integer(intString,-1);
		}

		private RDLSize ConvertToRDLSize(string sizeString)
		{
			RDLSize	retValue = null;
			
			// The BorderWidth parent is tested first, so ExpectedType is ignored for border
			// widths. The literals 20 and 0.25 sit where the other branches pass a style maximum
			// and minimum.
			if (this.ParentElement is BorderWidth)
			{
				retValue = new RDLSize(this.OwnerReport, sizeString, 20, 0.25, BorderWidth.UnitType);
			}
			else
			if (this.ExpectedType == ExpressionType.Font)
			{
				retValue = new RDLSize(this.OwnerReport, sizeString, Style.FontSizeMax, Style.FontSizeMin, Style.UnitType);
			}
			else
			if (this.ExpectedType == ExpressionType.Padding)
			{
				retValue = new RDLSize(this.OwnerReport, sizeString, Style.PaddingMax, Style.PaddingMin, Style.UnitType);
			}
			else
			if (this.ExpectedType == ExpressionType.LineHeight)
			{
				retValue = new RDLSize(this.OwnerReport, sizeString, Style.LineHeightMax, Style.LineHeightMin, Style.UnitType);
			}
			
			// Stays null when no branch matches, for example an Other expression whose parent is
			// not a BorderWidth.
			return retValue;
		}
		
		private Enum ConvertTo(string eNumString, Type enumType)
		{
			if (enumType == typeof(Direction))
			{
				return RDLUtil.ConvertToDirection(eNumString);
			}
			if (enumType == typeof(FontWeight))
			{
				return RDLUtil.ConvertToEnumFW(eNumString);
			}
			if (enumType == typeof(WritingMode))
			{
				return RDLUtil.ConvertToEnumWM(eNumString);
			}
			if (enumType == typeof(UnicodeBidirectional))
			{
				return RDLUtil.ConvertToEnumUBD(eNumString);
			}
			if (enumType == typeof(CalendarType))
			{
				return RDLUtil.ConvertToEnumCalendar(eNumString);
			}
			if (enumType == typeof(UnicodeBidirectional))
			{
				return RDLUtil.ConvertToEnumUBD(eNumString);
			}
			if (enumType == typeof(CalendarType))
			{
				return RDLUtil.ConvertToEnumCalendar(eNumString);
			}
			
			// Enum.IsDefined matches names exactly, so text that differs only in case, such as
			// "bold" against a member Bold, never reaches the case-insensitive Parse and falls
			// through to zero.
			if (Enum.IsDefined(enumType, eNumString))
			{
				return (Enum) Enum.Parse(enumType,  eNumString, true);
			}
			
			// Undefined text yields the member whose underlying value is 0, or a bare 0 if the
			// enum has no such member.
			return (Enum) Enum.ToObject(enumType, 0);
		}
		#endregion
	}
	#endregion
	#endregion // END_TYPE
	
}
