/*
 * Static helpers for reading and building the RDL report model. String-to-enum and
 * string-to-number converters turn RDL XML text into typed values, mostly falling back to a
 * default instead of throwing, and the reverse converters produce RDL text. Several methods climb
 * the IReportLink ParentElement chain to find the containers, data regions, data sets or groupings
 * around an element. InitVBDictionary fills the shared Report.TypeList and Report.FunctionsMap by
 * reflection, and MatchClass then searches that list. The remaining methods derive display text
 * and default field expressions, evaluate expressions into lists, compare values for sorting and
 * convert database values with null handling.
 */
using System;
using System.Collections.Generic;

using System.Text;
using System.Collections;
using System.Reflection;
using System.Xml;
using Microsoft.VisualBasic;
using TorriRa.Logging;

using System.Text.RegularExpressions;

using TorriRa.Common;
using TorriRa.BusinessLayer.Report;


namespace TorriRa.RDL
{
	public sealed class RDLUtil
	{
        internal static TorriRa.Logging.ILogger LOGGER =
                           TorriRa.Logging.LogManager.Instance.GetLogger("RDLUtil");
		/// <summary>
		/// Any text that bool.TryParse rejects, including null or empty, yields false rather than
		/// an error.
		/// </summary>
		internal static bool Boolean(string data)
		{
			bool b = false;
			bool.TryParse(data, out b);
			return b;
		}
		/// <summary>
		/// Shorthand for the overload below, with 0 as the fallback.
		/// </summary>
		internal static int Integer(string integer)
		{
			return Integer(integer,0);
		}

		/// <summary>
		/// Parsing follows int.TryParse under the current culture. "12.5", an empty string, null or
		/// a value beyond the Int32 range all return defaultValue.
		/// </summary>
		internal static int Integer(string integer, int defaultValue)
		{
			int i;
			if (!int.TryParse(integer, out i))
			{
				return defaultValue;
			}
			return i;
		}

		/// <summary>
		/// True when the text parses as a double under the current culture, so "1e3" and "-4.5"
		/// count as numeric. The parsed value is discarded.
		/// </summary>
		internal static bool IsNumeric(string data)
		{
			double d;
			if (!double.TryParse(data,out d))
			{
				return false;
			}
			return true;
		}

        /// <summary>
        /// Walks up from item until item's parent is potentialAncestor or item has no parent.
        /// Example with the chain Textbox, Table, Body: for (textbox, body), the textbox's parent
        /// is Table, so it steps to Table; Table's parent is Body, so the loop stops and returns
        /// true. An item is not its own descendant, because the same object passed twice climbs to
        /// the root and gives false.
        /// </summary>
        public static bool IsDescendantOf(IReportLink item,IReportLink potentialAncestor)
        {
            if (item == null || potentialAncestor==null)
                return false;

            while (item.ParentElement != null && item.ParentElement != potentialAncestor)               
                item = item.ParentElement;
            
            return (item.ParentElement != null);
        }

		/// <summary>
		/// Enum.IsDefined with a string checks exact, case-sensitive member names, so the
		/// ignoreCase flag on Parse has no effect. Unknown names, including numeric text, give the
		/// enum value 0.
		/// </summary>
		internal static T ConvertToEnum<T>(XmlNode xNodeLoop)
		{
			string data = xNodeLoop.InnerText.Trim();
			T outEnum = (T)Enum.ToObject(typeof(T),0);
			if (Enum.IsDefined(typeof(T), data))
			{
				outEnum = (T)Enum.Parse(typeof(T), data, true);
			}
			return outEnum;
		}

		/// <summary>
		/// Produces the RDL text for a direction. Any value other than the two directions gives an
		/// empty string.
		/// </summary>
		internal static string ConvertToString(Direction direction)
		{
			switch (direction)
			{
				case Direction.LeftToRight: return "LTR";
				case Direction.RightToLeft: return "RTL";
				default: return "";
			}
		}

		/// <summary>
		/// Enum member names cannot contain '-', so underscores in the names stand for hyphens in
		/// RDL text. ConvertToDataProvider reverses this mapping.
		/// </summary>
		internal static string ConvertToString(DataProviderType dataProvider)
		{
			return dataProvider.ToString().Replace('_','-');
		}

		/// <summary>
		/// Enum.Parse here is case-sensitive. Any failure, including null input (Replace throws
		/// inside the try) or an unknown name, is rethrown as a generic Exception. Its inner
		/// exception carries the provider text as its message, so the SQL initial value is never
		/// returned for bad input.
		/// </summary>
		public static DataProviderType ConvertToDataProvider(string provider)
		{
			DataProviderType outputProvider = DataProviderType.SQL;
			try
			{
				outputProvider = (DataProviderType)Enum.Parse(typeof(DataProviderType),provider.Replace('-','_'));
			}
			catch
			{
				throw new Exception("DataProvider is not supported",new Exception(provider));
			}

			return outputProvider;
		}
		/// <summary>
		/// Accepts both the short RDL forms and the enum names. Anything else, including null,
		/// falls back to LeftToRight.
		/// </summary>
		internal static Direction ConvertToDirection(string eNumString)
		{
			switch(eNumString)
			{
				case "LTR":
                case "LeftToRight": return Direction.LeftToRight;
				case "RTL":
                case "RightToLeft": return Direction.RightToLeft;
				default: return Direction.LeftToRight;
			}
		}

		/// <summary>
		/// Maps the weight keywords and the numeric weights 100 to 900. Matching is exact, so
		/// "bold" or " 700" fall through to Normal.
		/// </summary>
		internal static FontWeight ConvertToEnumFW(string eNumString)
		{
			switch(eNumString)
			{
				case "Normal": return FontWeight.Normal;
				case "Lighter": return FontWeight.Lighter;
				case "Bold": return FontWeight.Bold;
				case "Bolder": return FontWeight.Bolder;
				case "100": return FontWeight.OneHundred;
				case "200": return FontWeight.TwoHundred;
				case "300": return FontWeight.ThreeHundred;
				case "400": return FontWeight.FourHundred;
				case "500": return FontWeight.FiveHundred;
				case "600": return FontWeight.SixHundred;
				case "700": return FontWeight.SevenHundred;
				case "800": return FontWeight.EightHundred;
				case "900": return FontWeight.NineHundred;
				default : return FontWeight.Normal;
			}
		}

		/// <summary>
		/// Accepts either the enum name or the short RDL code. Unmatched text gives
		/// LeftToRightAndTopToBottom.
		/// </summary>
		internal static WritingMode ConvertToEnumWM(string eNumString)
		{
			switch(eNumString)
			{
				case "LeftToRightAndTopToBottom":
				case "lr-tb" : return WritingMode.LeftToRightAndTopToBottom;
				case "TopToBottomAndRightToLeft":
				case "tb-rl" : return WritingMode.TopToBottomAndRightToLeft;
				default : return WritingMode.LeftToRightAndTopToBottom;
			}
		}

		/// <summary>
		/// Only the hyphenated spelling "BiDi-Override" selects BidirectionalOverride. The enum
		/// name itself falls through to Normal.
		/// </summary>
		internal static UnicodeBidirectional ConvertToEnumUBD(string eNumString)
		{
			switch(eNumString)
			{
				case "Normal" : return UnicodeBidirectional.Normal;
				case "Embed": return UnicodeBidirectional.Embed;
				case "BiDi-Override": return UnicodeBidirectional.BidirectionalOverride;
				default : return UnicodeBidirectional.Normal;
			}
		}

        /// <summary>
        /// Calendar names are matched exactly, including their spaces. Unknown names default to
        /// Gregorian.
        /// </summary>
        internal static CalendarType ConvertToEnumCalendar(string eNumString)
        {
            switch (eNumString)
            {
            case "Gregorian": return CalendarType.Gregorian;
            case "Gregorian Arabic": return CalendarType.GregorianArabic;
            case "Gregorian Middle East French": return CalendarType.GregorianMiddleEastFrench;
            case "Gregorian Transliterated English": return CalendarType.GregorianTransliteratedEnglish;
            case "Gregorian Transliterated French": return CalendarType.GregorianTransliteratedFrench;
            case "Gregorian US English": return CalendarType.GregorianUSEnglish;
            case "Hebrew": return CalendarType.Hebrew;
            case "Hijri": return CalendarType.Hijri;
            case "Japanese": return CalendarType.Japanese;
            case "Korea": return CalendarType.Korea;
            case "Taiwan": return CalendarType.Taiwan;
            case "Thai Buddhist": return CalendarType.ThaiBuddhist;
            default : return CalendarType.Gregorian;
            }
        }

        /// <summary>
        /// Booleans are written in lower case, so True becomes "true". Other values use their own
        /// ToString. obj must not be null.
        /// </summary>
        internal static String ToString(object obj)
        {
            String str = obj.ToString();
            if (obj is Boolean)
            {
                str = str.ToLowerInvariant();
            }
            return str;
        }

		/// <summary>
		/// Tests item itself first and then every ancestor, with no stopping point, so a match
		/// anywhere up to the report root counts.
		/// </summary>
		internal static bool ItemIsIn<T>(IReportLink item)
		{
			while(item != null)
			{
				if(item is T)
					return true;
				
				item=item.ParentElement;
			}
			return false;
		}


		/// <summary>
		/// The type test comes before the Body test, so a Body that is T1 or T2 still matches.
		/// Unlike the single-type overload, the climb stops at the first Body, so elements above it
		/// are never tested.
		/// </summary>
		public static bool ItemIsIn<T1,T2>(IReportLink item)
		{
			while(item != null)
			{
				if(item is T1 || item is T2)
					return true;
                else if (item is Body)
                    break;

				item = item.ParentElement;
			}
			return false;
		}

		/// <summary>
		/// Only the nearest Header or Footer on the path decides. If its parent is a Table the
		/// answer is true, otherwise false, and no higher ancestors are checked.
		/// </summary>
		internal static bool ItemIsInTableHeaderOrFooter(IReportLink item)
		{
			while (item != null)
			{
				if (item is Header || item is Footer)
				{
					if (item.ParentElement is Table)
					{
						return true;
					}
					else
					{
						return false;
					}
				}
				item = item.ParentElement;
			}
			return false;
		}

        /// <summary>
        /// Returns the nearest match, starting with item itself. When nothing matches it returns
        /// default(T), which is null for reference types.
        /// </summary>
        public static T GetFirstAncestor<T>(IReportLink item)
        {
            while (item != null)
            {
                if (item is T)
                {
                    return (T)item;
                }
                item = item.ParentElement;
            }
            return default(T);
        }
        /// <summary>
        /// Inserting at index 0 while climbing leaves the list ordered from the root down, with the
        /// nearest match last. item itself is included when it matches.
        /// </summary>
        internal static IList<T> GetAncestors<T>(IReportLink item)
        {
            IList<T> ancestors = new List<T>();
            while (item != null)
            {
                if (item is T)
                {
                    ancestors.Insert(0,(T)item);
                }
                item = item.ParentElement;
            }
            return ancestors;
        }

		/// <summary>
		/// Example: "1st Total" becomes "1st_Total" by the regex, then "ID1st_Total" because it
		/// starts with a digit, and "_x" becomes "ID_x". The input must be non-null and non-empty,
		/// since the first character is indexed.
		/// </summary>
		internal static string convertToClsComplaintName(string inputstring)
		{
			// Allowed characters for CLS names are a-z, A-Z, 0-9, and '_'.  Begin it with a letter.  Make sure it isn't empty or all '_'
			// Also '_' is bad to use as well, so will prepend a character.
			// Replace all not allowed characters by '_'
			string returnstring = Regex.Replace(inputstring,"[^A-Za-z0-9_]","_");
			if (char.IsDigit(returnstring[0]) || returnstring[0] == '_')
			{
				returnstring="ID"+returnstring;
			}
			return returnstring;
		}


        ///    TypeCode Value	Description
        ///    SByte	A 8-bit signed integer. The range is -128 through 127.
        /// Byte	An 8-bit unsigned integer. The range is 0 through 255.
        /// Int16	A 16-bit signed integer. The range is -32768 through 32767.
        /// UInt16	A 16-bit unsigned integer. The range is 0 through 65535.
        /// Int32	A 32-bit signed integer. The range is -2147483648 through 2147483647.
        /// UInt32	A 32-bit unsigned integer. The range is 0 through 4294967295.
        /// Int64	A 64-bit signed integer. The range is -9223372036854775808 through 9223372036854775807.
        /// UInt64	A 64-bit unsigned integer. The range is 0 through 18446744073709551615.

        /// <summary>
        /// Convert from typecode to RDL datatype
        /// </summary>
        /// <param name="typeCode"></param>
        /// <returns></returns>
        public static DataType? ConvertToDataType(TypeCode typeCode)
        {
            // SByte, Char, Object and every other code return null, meaning no RDL data type
            // applies.
            switch (typeCode)
            {
                case System.TypeCode.Byte :
                case System.TypeCode.Int16 :
                case System.TypeCode.UInt16 :
                case System.TypeCode.Int32 :
                case System.TypeCode.UInt32 :
                case System.TypeCode.Int64 :
                case System.TypeCode.UInt64 :
                    return DataType.Integer;
                
                case System.TypeCode.Single :
                case System.TypeCode.Double :
                case System.TypeCode.Decimal :
                    return DataType.Float;

                case System.TypeCode.String :
                    return DataType.String;

                case System.TypeCode.Boolean :
                    return DataType.Boolean;

                case System.TypeCode.DateTime :
                    return DataType.DateTime;

                default : return null;

            }
        }

        /// <summary>
        /// Convert System data to RDL Data Type
        /// </summary>
        /// <param name="typeName"></param>
        /// <returns></returns>
        public static DataType? ConvertToDataType(string typeName)
        {
            // Compares against full CLR names such as "System.Int32", exactly and
            // case-sensitively. sbyte, char and any other name return null. typeName must not be
            // null.
            if (typeName.Equals(typeof(byte).ToString()) ||
                typeName.Equals(typeof(short).ToString()) ||
                typeName.Equals(typeof(int).ToString()) ||
                typeName.Equals(typeof(long).ToString()) ||
                typeName.Equals(typeof(ushort).ToString()) ||
                typeName .Equals(typeof(uint).ToString()) ||
                typeName.Equals(typeof(ulong).ToString()))
            {
                return DataType.Integer;
            }
            else if (typeName.Equals(typeof(double).ToString())||
                       typeName.Equals(typeof(decimal).ToString())||
                       typeName .Equals(typeof(float).ToString()))
            {
                return DataType.Float;
            }
            else if (typeName.Equals(typeof(string).ToString()))
            {
                return DataType.String;
            }
            else if (typeName.Equals(typeof(bool).ToString()))
            {
                return DataType.Boolean;
            }
            else if (typeName.Equals(typeof(DateTime).ToString()))
            {
                return DataType.DateTime;
            }
            else
                return null;
        }

        #region find out the current DataRegion

        /// <summary>
        /// Overwrites the result at every DataRegion it passes while climbing, so the region
        /// nearest the root is returned. Returns null when no region is on the path.
        /// </summary>
        internal static DataRegion outerMostDataRegion(IReportLink item)
        {
            DataRegion dataRegion = null;
            while (item != null)
            {
                if (item is DataRegion)
                {
                    dataRegion = (DataRegion)item;
                }

                item = item.ParentElement;
            }
            return dataRegion;
        }

        /// <summary>
        /// Returns the first DataRegion met, beginning with reportLink itself.
        /// </summary>
        internal static DataRegion InnerMostDataRegion(IReportLink reportLink)
        {
            while (reportLink != null)
            {
                if (reportLink is DataRegion)
                {
                    return (DataRegion)reportLink;
                }
                reportLink = reportLink.ParentElement;
            }
            return null;
        }
        /// <summary>
        /// With no scope and exactly one data set in the report, that data set's name is returned.
        /// Otherwise it climbs from scope: a named DataSet gives its own name, an unnamed one is
        /// skipped, and the first DataRegion gives its DataSetName even when that is empty. The
        /// loop stops untested at a node with no parent, so a scope at the root, or a null scope
        /// with zero or several data sets, yields null.
        /// </summary>
        internal static string GetDataSetNameFromScope(object scope, IReportLink parent)
        {
            if (scope == null && parent.OwnerReport != null)
            {
                // There was no scope specified so choose the right one
                if (parent.OwnerReport.DataSets.Count == 1)
                {
                    // There is only one so use it
                    return parent.OwnerReport.DataSets[0].Name;
                }
            }
            while (scope != null && ((IReportLink)scope).ParentElement != null)
            {
                if (scope is DataSet)
                {
                    if (String.IsNullOrEmpty(((DataSet)scope).Name))
                    {
                        scope = ((IReportLink)scope).ParentElement;
                    }
                    else
                    {
                        return ((DataSet)scope).Name;
                    }
                }
                else if (scope is DataRegion)
                {
                    return ((DataRegion)scope).DataSetName;
                }
                else
                    scope = ((IReportLink)scope).ParentElement;
            }
            return null;
        }

        #endregion
    
        #region VBFunctions

        /// <summary>
        /// Registers every type in the Microsoft.VisualBasic namespace of that assembly, then every
        /// type in the System namespace of the core library, then VBFunctions. They go into the
        /// shared Report.TypeList and Report.FunctionsMap, in that order, which MatchClass and
        /// function lookup read.
        /// </summary>
        static internal void InitVBDictionary()
        {
            Assembly assembly = Assembly.GetAssembly(typeof(DateAndTime));

            foreach (Type classType in assembly.GetTypes())
            {
                if (classType.Namespace == "Microsoft.VisualBasic")
                {
                    AddDictionary(classType);
                }
            }
            assembly = Assembly.GetAssembly(typeof(string));
            foreach (Type classType in assembly.GetTypes())
            {
                if (classType.Namespace == "System")
                {
                    AddDictionary(classType);
                }
            }
            AddDictionary(typeof(VBFunctions));
        }

        /// <summary>
        /// A name containing a dot is compared with each type's FullName, otherwise with its short
        /// Name, ignoring case under the current culture. The first match in TypeList order wins,
        /// so among types with the same short name the one registered first is returned. Returns
        /// null when nothing matches.
        /// </summary>
        internal static Type MatchClass(string className)
        {
            foreach (Type type in Report.TypeList)
            {
                if ((className.Contains(".") && 
                    String.Equals(type.FullName, className,StringComparison.CurrentCultureIgnoreCase))
                    || (!className.Contains(".") &&
                    String.Equals(type.Name, className, StringComparison.CurrentCultureIgnoreCase)) )
                    return type;
            }
            return null;
        }

        /// <summary>
        /// Only public static methods and properties are registered, keyed by member name.
        /// Overloads and same-named members of different types therefore share one list.
        /// </summary>
        private static void AddDictionary(Type type)
        {
            Report.TypeList.Add(type);
            MemberInfo[] memberInfoArray = type.GetMethods(BindingFlags.Public | BindingFlags.Static);
            MemberInfo[] memberProperty = type.GetProperties(BindingFlags.Public | BindingFlags.Static);
            AddToDictionary(Report.FunctionsMap, memberInfoArray);
            AddToDictionary(Report.FunctionsMap, memberProperty);
        }

        /// <summary>
        /// Appends each member to the existing list for its name or creates a new list. Nothing is
        /// deduplicated, so registering the same type twice lists its members twice.
        /// </summary>
        private static void AddToDictionary(Dictionary<string, List<MemberInfo>> memberInfos, MemberInfo[] memberInfoArray)
        {
            foreach (MemberInfo memberInfo in memberInfoArray)
            {
                List<MemberInfo> memberInfoList;

                if (memberInfos.ContainsKey(memberInfo.Name))
                {
                    memberInfoList = memberInfos[memberInfo.Name];
                    memberInfoList.Add(memberInfo);                  
                }
                else
                {
                    memberInfoList = new List<MemberInfo>();
                    memberInfoList.Add(memberInfo);
                    memberInfos.Add(memberInfo.Name, memberInfoList);               
                }
            }
        }
        #endregion

        /// <summary>
        /// Picks the label shown for an expression according to its sub-type. Field and Parameter
        /// use the referenced item's DisplayName when it resolves, and Global returns a fixed name
        /// for each built-in global. SummaryField joins the aggregate's DisplayText with the
        /// aggregated item's name through a resource format string, and Calculation prefers
        /// calcDisplayName. Every unresolved case falls through to source.
        /// </summary>
        internal static string GetDisplayText(ExpressionSubType subType, IInternalExpression internalExpression, string source, string calcDisplayName)
        {
            if (subType == ExpressionSubType.Field)
            {
                if (internalExpression is FunctionField)
                {
                    FunctionField function = (FunctionField)internalExpression;
                    if (function.Fld != null)
                        return function.Fld.DisplayName;
                }
            }
            else if (subType == ExpressionSubType.Parameter)
            {
                if (internalExpression is FunctionReportParameter)
                {
                    if (((FunctionReportParameter)internalExpression).Parameter != null)
                        return ((FunctionReportParameter)internalExpression).Parameter.DisplayName;
                }
            }
            else if (subType == ExpressionSubType.Global)
            {
                if (internalExpression is FunctionReportName)
                {
                    return "ReportName";
                }
                else if (internalExpression is FunctionTotalPages)
                {
                    return "TotalPages";
                }
                else if (internalExpression is FunctionExecutionTime)
                {
                    return "ExecutionTime";
                }
                else if (internalExpression is FunctionReportFolder)
                {
                    return "ReportFolder";
                }
                else if (internalExpression is FunctionPageNumber)
                {
                    return "PageNumber";
                }
                else if (internalExpression is FunctionUserID)
                {
                    return "UserId";
                }
                else if (internalExpression is FunctionUserLanguage)
                {
                    return "UserLanguage";
                }

            }
            else if (subType == ExpressionSubType.SummaryField)
            {

                // The aggregated inner expression decides the second part. When it is none of the
                // recognised kinds, both parts stay empty and the format string is filled with two
                // empty strings. A SummaryField whose expression is not a FunctionAggr falls
                // through to source.
                IInternalExpression internalExpressionToExtract = null;
                if (internalExpression is FunctionAggr)
                    internalExpressionToExtract = ((FunctionAggr)internalExpression)._Expr;
                if (internalExpression is FunctionAggr)
                {
                    String firstPart = "";
                    String secondPart = "";
                    if (internalExpressionToExtract is FunctionField)
                    {
                        firstPart = ((FunctionAggr)internalExpression).DisplayText();
                        // Uses the field's Name here, not the DisplayName that the Field case
                        // uses.
                        secondPart = ((FunctionField)internalExpressionToExtract).Name;
                    }

                        //Global Fields
                    else if (internalExpressionToExtract is FunctionReportName)
                    {
                        firstPart = ((FunctionAggr)internalExpression).DisplayText();
                        secondPart = "ReportName";
                    }
                    else if (internalExpressionToExtract is FunctionTotalPages)
                    {
                        firstPart = ((FunctionAggr)internalExpression).DisplayText();
                        secondPart = "TotalPages";
                    }
                    else if (internalExpressionToExtract is FunctionExecutionTime)
                    {
                        firstPart = ((FunctionAggr)internalExpression).DisplayText();
                        secondPart = "ExecutionTime";
                    }
                    else if (internalExpressionToExtract is FunctionReportFolder)
                    {
                        firstPart = ((FunctionAggr)internalExpression).DisplayText();
                        secondPart = "ReportFolder";
                    }
                    else if (internalExpressionToExtract is FunctionPageNumber)
                    {
                        firstPart = ((FunctionAggr)internalExpression).DisplayText();
                        secondPart = "PageNumber";
                    }
                    else if (internalExpressionToExtract is FunctionUserID)
                    {
                        firstPart = ((FunctionAggr)internalExpression).DisplayText();
                        secondPart = "UserId";
                    }
                    else if (internalExpressionToExtract is FunctionUserLanguage)
                    {
                        firstPart = ((FunctionAggr)internalExpression).DisplayText();
                        secondPart = "UserLanguage";
                    }

                        // Parameter
                    else if (internalExpressionToExtract is FunctionReportParameter)
                    {
                        firstPart = ((FunctionAggr)internalExpression).DisplayText();
                        secondPart = ((FunctionReportParameter)internalExpressionToExtract).Name;
                    }

                    return string.Format(CommonResources.GetString("RDLEngine.DisplayText.SummaryFieldFormat"), 
                        firstPart, secondPart);
                }
            }
            else if (subType == ExpressionSubType.Text)
            {
                return source;
            }
            else if (subType == ExpressionSubType.Calculation)
            {
                if (string.IsNullOrEmpty(calcDisplayName))
                {
                    return source;
                } 
                else
                {
                    return calcDisplayName;
                }
            }
            return source;
        }

        /// <summary>
        /// Matching ignores case. All integer widths collapse to Int32 and Single to Double, while
        /// null, empty or unrecognised names, including System.Char, default to String.
        /// </summary>
        internal static TypeCode TypeCode(string typeCode)
        {
            if (!string.IsNullOrEmpty(typeCode))
            {
                switch (typeCode.ToLower())
                {
                    case "system.byte":
                    case "system.int16":
                    case "system.int32":
                    case "system.int64":
                    case "system.uint16":
                    case "system.uint32":
                    case "system.uint64":

                        return System.TypeCode.Int32;
                    case "system.single":
                    case "system.double":
                        return System.TypeCode.Double;
                    case "system.decimal":

                        return System.TypeCode.Decimal;
                    case "system.string":

                        return System.TypeCode.String;
                    case "system.boolean":

                        return System.TypeCode.Boolean;
                    case "system.datetime":
                        return System.TypeCode.DateTime;

                }
            }
            return System.TypeCode.String;
        }

        /// <summary>
        /// Returns the nearest Body, page header or footer, or DataRegion, starting with reportLink
        /// itself. Returns null when none lies on the path.
        /// </summary>
        internal static IReportLink GetReportLinkContainer(IReportLink reportLink)
        {
            while (reportLink != null)
            {
                if (reportLink is Body || reportLink is PageHeaderOrFooter ||
                    reportLink is DataRegion)
            return reportLink;

                reportLink = reportLink.ParentElement;
            }
            return null;
        }

        /// <summary>
        /// Starts a fresh visited list for each query.
        /// </summary>
        internal static bool IsCyclicReferencing(Textbox textbox, string currenttextboxName)
        {
            return IsCyclicReferencing(textbox, currenttextboxName, new List<Textbox>());
        }

        /// <summary>
        /// Follows the chain of textboxes whose value refers to another textbox. It is true when
        /// the chain reaches a textbox named currenttextboxName, including the starting one. A
        /// textbox already visited ends that branch with false, so a loop that never reaches the
        /// name stops. Example: A refers to B and B to A, queried for C, returns false on meeting A
        /// again. textbox.Value must be non-null.
        /// </summary>
        private static bool IsCyclicReferencing(Textbox textbox, string currenttextboxName, List<Textbox> visited)
        {
            if (textbox.Name == currenttextboxName)
                return true;

            if (visited.Contains(textbox))
                return false;
            visited.Add(textbox);

            if (textbox.Value.InternalExpression is FunctionTextbox)
            {
                if (((FunctionTextbox)textbox.Value.InternalExpression).Textbox.Name == currenttextboxName)
                    return true;

                if (IsCyclicReferencing(((FunctionTextbox)textbox.Value.InternalExpression).Textbox, currenttextboxName, visited))
                    return true;
            }
            return false;
        }
        /**** Methods regarding Expressions ****/
        /// <summary>
        /// this public API always returns list of objects. return null if expression's returned object is null
        /// </summary>
        /// <param name="expression"></param>
        /// <returns></returns>
        public static IList<object> EvaluateExpression(Expression expression)
        {
            // Strings are enumerable as characters, so they are excluded and returned as one
            // element. Any other enumerable is copied element by element into a new list, and a
            // single value is wrapped in a one-element array, which is fixed-size as an IList.
            object value = expression.Evaluate();
            if (value == null)
                return null;

            IList<object> objectsList;

            if (value is IEnumerable && !(value is String))
            {
                objectsList = new List<object>();
                foreach (object obj in (IEnumerable)value)
                {
                    objectsList.Add(obj);
                }
            }
            else
                objectsList = new object[] { value };

            return objectsList;
        }
        /// <summary>
        /// The RDL text that references a field's value, e.g. "=Fields!Amount.Value".
        /// </summary>
        public static string GetFieldRdlString(Field field)
        {
            return "=Fields!" + field.Name + ".Value";
        }

        /// <summary>
        /// The field a plain field reference such as "=Fields!Amount.Value" points at; null for
        /// any other expression, or when the field is not found.
        /// </summary>
        public static Field GetReferencedField(Expression expression)
        {
            FunctionField function = expression == null ? null : expression.InternalExpression as FunctionField;
            return function == null ? null : function.Fld;
        }

        /// <summary>
        /// The expression a field gets when it is dropped on or added to target. The nearest
        /// table header or footer, matrix cell, data region or data set above the target decides.
        /// In a data region of the field's own data set the field is referenced as it is
        /// ("=Fields!Amount.Value"), but in a header, footer or matrix cell it is aggregated:
        /// numeric fields with Sum, others with First ("=Sum(Fields!Amount.Value)"). Outside any
        /// region of its data set it is aggregated over that data set
        /// ("=First(Fields!Name.Value, "DataSet1")"). A null target, or one inside a data set
        /// (its filters or calculated fields), gets the plain reference.
        /// </summary>
        public static string GetDefaultFieldExpression(Field field, IReportLink target)
        {
            // Substring(1) drops the leading '=' so the bare reference can be wrapped in an
            // aggregate call.
            string reference = GetFieldRdlString(field).Substring(1);
            // The data set is looked up two levels above the field. If either level is missing or
            // is not a DataSet, dataSetName stays null.
            DataSet dataSet = field.ParentElement == null ? null : field.ParentElement.ParentElement as DataSet;
            string dataSetName = dataSet == null ? null : dataSet.Name;
            DataType? type = field.TypeName == null ? null : ConvertToDataType(field.TypeName);
            // Only Integer and Float fields are summed. Strings, dates, booleans and fields of
            // unknown type use First.
            string aggregate = (type == DataType.Integer || type == DataType.Float) ? "Sum" : "First";
            bool inHeaderFooterOrCell = false;

            if (target == null)
                return "=" + reference;
            // Climbs from target: a TableHeaderFooter or MatrixCell met on the way sets the flag,
            // and the first DataRegion ends the climb. A region with an empty data set name counts
            // as the field's own set. A region bound to another data set breaks out to the
            // data-set-qualified aggregate below. Example: a numeric field in a table footer of
            // its own set gives "=Sum(Fields!Amount.Value)".
            for (IReportLink item = target; item != null; item = item.ParentElement)
            {
                if (item is DataSet)
                    return "=" + reference;
                if (item is TableHeaderFooter || item is MatrixCell)
                    inHeaderFooterOrCell = true;
                else if (item is DataRegion)
                {
                    string regionDataSetName = ((DataRegion)item).DataSetName;
                    if (string.IsNullOrEmpty(regionDataSetName) || regionDataSetName == dataSetName)
                        return inHeaderFooterOrCell ? "=" + aggregate + "(" + reference + ")" : "=" + reference;
                    break;
                }
            }
            // Without a known data set name no scope argument can be written, so the aggregate is
            // left unscoped.
            if (string.IsNullOrEmpty(dataSetName))
                return "=" + aggregate + "(" + reference + ")";
            return "=" + aggregate + "(" + reference + ", \"" + dataSetName + "\")";
        }

        #region convert typecode to VB Conversion Function

        /// <summary>
        /// Convert .net type code to VB conversion communty function without
        /// errors
        /// </summary>
        /// <param name="argTypeCode"></param>
        /// <returns></returns>
        public static string ConvertTypeCodeToVBConversion(TypeCode argTypeCode)
        {
            // Unsigned integer codes, SByte, DateTime and any others return null, meaning no
            // conversion function is mapped.
            switch (argTypeCode)
            {
                case System.TypeCode.Boolean :
                    return "CBool";
                case System.TypeCode.Byte :
                    return "CByte";
                case System.TypeCode.Char :
                    return "CChar";
                case System.TypeCode.Decimal :
                    return "CDec";
                case System.TypeCode.Double :
                    return "CDbl";
                case System.TypeCode.Int16 :
                    return "CShort";
                case System.TypeCode.Int32 :
                    return "CInt";
                case System.TypeCode.Int64 :
                    return "CLng";
                case System.TypeCode.Object :
                    return "CObj";
                case System.TypeCode.Single :
                    return "CSng";
                case System.TypeCode.String :
                    return "CStr";
                default :
                    return null;
            }
        }
        #endregion

        /// <summary>
        /// First applies the first ObjectReplacement for a renamed Grouping whose old name equals
        /// scopeName, compared case-sensitively. It then searches only element's own GroupingList,
        /// comparing names case-insensitively. Any element that is not a DataRegion gives null.
        /// element.OwnerReport must be non-null.
        /// </summary>
        public static Grouping IsScopeInGrouping(IReportLink element, string scopeName)
        {            
            // if scopeName has been changed, use new Name
            if (element.OwnerReport.ObjectReplacementList.Count > 0)
            {
                foreach (ObjectReplacement replacement in element.OwnerReport.ObjectReplacementList)
                {
                    if (replacement.type == ReportElementType.Grouping && replacement.oldName.Equals(scopeName))
                    {
                        scopeName = replacement.newName;
                        break;
                    }
                }
            }  
            
            if (element is DataRegion)
                foreach (Grouping group in ((DataRegion)element).GroupingList)
                {
                    if(group.Name.ToLower()==scopeName.ToLower())
                        return group;
                }
            return null;
        }


        /// <summary>
        /// This follow the sort syntax. Return 1 if x > y, -1 if x < y and 0 if x == y
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static int CompareObjects(object x, object y)
        {
            // Null sorts before any non-null value, and two nulls are equal.
            if (x == null)
            {
                if (y == null)
                    return 0;

                return -1;
            }
            else if (y == null)
                return 1;

            // The typed comparison is used only when y's type can be assigned to x's type, as with
            // two ints, and its result may be any positive or negative number rather than exactly
            // 1 or -1. Mixed types such as int 10 and double 9.5 fall back to comparing their
            // strings, "10" against "9.5", where "10" sorts first.
            if (x is IComparable && x.GetType().IsAssignableFrom(y.GetType()))
                return ((IComparable)x).CompareTo(y);

            return x.ToString().CompareTo(y.ToString());
        }

        /// <summary>
        /// True when the element belongs to either of the reports held in Report.ReportForClone or
        /// Report.ReportForFactory, compared by reference. A null argument throws
        /// ArgumentNullException.
        /// </summary>
        internal static bool IsInInternalReport(IReportLink reportLink)
        {
            if (reportLink == null)
                throw new ArgumentNullException("reportLink");

            return (reportLink.OwnerReport == Report.ReportForClone || reportLink.OwnerReport == Report.ReportForFactory);
        }

        #region Convert Methods
        /// <summary>
        /// The converters in this region map null and DBNull to the type's default value: false, 0
        /// or DateTime.MinValue. Anything else goes to System.Convert, which can still throw on
        /// text it cannot parse or on values out of range.
        /// </summary>
        internal static Boolean ConvertToBoolean(object value)
        {
            if (value == null || value is System.DBNull)
                return false;
            else
                return Convert.ToBoolean(value);
        }
        internal static Byte ConvertToByte(object value)
        {
            if (value == null || value is System.DBNull)
                return 0;
            else
                return Convert.ToByte(value);
        }
        internal static DateTime ConvertToDateTime(object value)
        {
            if (value == null || value is System.DBNull)
                return new DateTime();
            else
                return Convert.ToDateTime(value);
        }
        internal static decimal ConvertToDecimal(object value)
        {
            if (value == null || value is System.DBNull)
                return new decimal(0);
            else
                return Convert.ToDecimal(value);
        }
        internal static double ConvertToDouble(object value)
        {
            if (value == null || value is System.DBNull)
                return 0;
            else
                return Convert.ToDouble(value);
        }
        internal static Int16 ConvertToInt16(object value)
        {
            if (value == null || value is System.DBNull)
                return 0;
            else
                return Convert.ToInt16(value);
        }
        internal static Int32 ConvertToInt32(object value)
        {
            if (value == null || value is System.DBNull)
                return 0;
            else
                return Convert.ToInt32(value);
        }
        internal static Int64 ConvertToInt64(object value)
        {
            if (value == null || value is System.DBNull)
                return 0L;
            else
                return Convert.ToInt64(value);
        }
        internal static Single ConvertToSingle(object value)
        {
            if (value == null || value is System.DBNull)
                return 0f;
            else
                return Convert.ToSingle(value);
        }
        #endregion
   
    }

}
