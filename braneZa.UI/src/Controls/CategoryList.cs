/*
 * Builds the fixed catalogue that an expression editor can list: report globals, parameters,
 * fields, report items and queries, then operator groups and common-function groups, where each
 * leaf pairs a name with a one-line description. All of it is created in the constructor, so a new
 * instance is fully populated and nothing is added later by this class. The five data-bound
 * categories are kept both as list entries and as private fields: the typed properties return them
 * directly, while the string indexer finds any top-level category by a linear search of the list.
 * The operator and function categories are reachable only through the list or the indexer.
 */
using System.Collections.Generic;
using System.Linq;

namespace TorriRa.UI.Controls
{
    /// <summary>
    /// Derives from List so callers can enumerate or bind the categories in insertion order, and
    /// can also add, remove or reorder them. The typed properties at the end keep returning the
    /// same five instances even if the list itself is later changed, so an entry removed from the
    /// list is still reachable through its property.
    /// </summary>
    public class CategoryList : List<ICategory>
    {
        /// <summary>
        /// Chains to the two-argument constructor with null for both arguments, so the whole tree
        /// is built by that constructor's body and both constructors produce the same categories in
        /// the same order.
        /// </summary>
        public CategoryList()
            : this( null, null )
        {
        }
        /// <summary>
        /// These initializers run once per instance, inside the two-argument constructor and before
        /// its body, because a constructor that chains with this(...) does not run field
        /// initializers itself. The body can therefore fill these objects without checking them for
        /// null. The data-set category is created with the display name "Queries", so its name
        /// differs from its field and property names.
        /// </summary>
        private NonFunctionCategory _Globals = new NonFunctionCategory("Globals");
        private ParameterCategory _Parameters = new ParameterCategory("Parameters");
        private NonFunctionCategory _Fields = new NonFunctionCategory("Fields");
        private RDLReportItemCategory _ReportItems = new RDLReportItemCategory("ReportItems");
        private DataSetCategory _DataSets = new DataSetCategory("Queries");
        /// <summary>
        /// Appends the categories in a fixed order: Globals at index 0, Parameters 1, Fields 2,
        /// ReportItems 3, the "Queries" data-set category 4, Operators 5 and Common Functions 6,
        /// which makes seven entries in all. Every step appends to the end, so inserting a new
        /// category earlier in this body shifts the index of each category after it for any caller
        /// that reads the list by position.
        /// </summary>
        public CategoryList(RDL.DataSets dsCollection, RDL.ReportParameters parameterCollection)
        {
            // Each global is stored as a FunctionItem with a name and a description, the same item
            // type used for the operators and functions below, and the six globals keep the order
            // in which they are added here.
            this.Add(_Globals);
            _Globals.SubItems.Add(new FunctionItem("ExecutionTime", "The date and time that the report began to run."));
            _Globals.SubItems.Add(new FunctionItem("PageNumber", "The current page number. Can be used only in page header and footer."));
            _Globals.SubItems.Add(new FunctionItem("ReportName", "The full path to the folder containing the report. This does not include the report server URL."));
            _Globals.SubItems.Add(new FunctionItem("TotalPages", "The total number of pages in the report. Can be used only in page header and footer."));
            _Globals.SubItems.Add(new FunctionItem("UserID", "The ID of the user running the report."));
            _Globals.SubItems.Add(new FunctionItem("Language", "The language ID of the client running the report."));

            // The parameter, field, report-item and data-set categories each start with exactly
            // one entry named "<All>". Each category type keeps its entries in its own collection
            // (Parameters, SubItems, SubItems and RDLDataSetItem), so code that walks these
            // categories has to know which collection belongs to which type.
            this.Add(_Parameters);
            _Parameters.Parameters.Add( new RDLParameterItem( "<All>" ));
            this.Add(_Fields);
            _Fields.SubItems.Add(new NonFunctionItem("<All>"));
            this.Add(_ReportItems);
            _ReportItems.SubItems.Add(new RDLReportItem("<All>"));
            this.Add(_DataSets);

            _DataSets.RDLDataSetItem.Add(new RDLDataSetItem("<All>"));

            // Operators and Functions are locals rather than fields, so once construction ends
            // they can be reached only through the list, at index 5 and 6, or by name through the
            // indexer as "Operators" and "Common Functions".
            FunctionCategory Operators = new FunctionCategory( "Operators"  );
            this.Add( Operators );

            // ci is reassigned inside each CategoryItems.Add call, so every SubItems.Add that
            // follows goes to the group added most recently. The order of lines therefore decides
            // the grouping: the "&" item lands in "Concatenation" only because ci was set to that
            // group just before it, and moving an item line above its group's Add would file it
            // under the previous group.
            CategoryItem ci;
            Operators.CategoryItems.Add( ci = new CategoryItem("Arithmetic"));
            ci.SubItems.Add( new FunctionItem( "^", "Raises a number to the power of another number."));
            ci.SubItems.Add( new FunctionItem( "*", "Multiplies two numbers."));
            ci.SubItems.Add( new FunctionItem( "/", "Divides two numbers and returns a floating-point result."));
            // The backslash is escaped in the C# literal, so the item's name is the single
            // character \ for integer division, while "/" above it is floating-point division.
            ci.SubItems.Add( new FunctionItem( "\\", "Divides two numbers and returns an integer result."));
            ci.SubItems.Add( new FunctionItem( "Mod", "Divides two numbers and returns only the remainder."));
            // "+" is added here and again under Concatenation as a separate FunctionItem with the
            // same description, so one operator name appears in two groups.
            ci.SubItems.Add( new FunctionItem( "+", "Adds two numbers. Also used to concatenate two strings."));
            ci.SubItems.Add( new FunctionItem( "-", "Yields the difference between two numbers or indicates the negative value of a numeric expression."));
            Operators.CategoryItems.Add(ci = new CategoryItem("Comparison"));
            ci.SubItems.Add( new FunctionItem( "<", "Less than."));
            ci.SubItems.Add( new FunctionItem( "<=", "Less than or equal to."));
            ci.SubItems.Add( new FunctionItem( ">", "Greater than."));
            ci.SubItems.Add( new FunctionItem( ">=", "Greater than or equal to."));
            ci.SubItems.Add( new FunctionItem( "=", "Equal to."));
            ci.SubItems.Add( new FunctionItem( "<>", "Not equal to."));
            // Like and Is are added as named operators in the same way as the symbolic ones above,
            // so a group can mix symbols and words.
            ci.SubItems.Add( new FunctionItem( "Like", "Compares two strings."));
            ci.SubItems.Add( new FunctionItem( "Is", "Compares two object reference variables."));
            Operators.CategoryItems.Add(ci = new CategoryItem("Concatenation"));
            ci.SubItems.Add(new FunctionItem("&", "Generates a string concatenation of two expressions."));
            ci.SubItems.Add(new FunctionItem("+", "Adds two numbers. Also used to concatenate two strings."));
            Operators.CategoryItems.Add(ci = new CategoryItem("Logical/Bitwise"));
            ci.SubItems.Add(new FunctionItem("And", "Performs a logical conjunction on two Boolean expressions, or bitwise conjunction on two numeric expressions."));
            ci.SubItems.Add(new FunctionItem("Not", "Performs logical negation on a Boolean expression, or bitwise negation on a numeric expression."));
            ci.SubItems.Add(new FunctionItem("Or", "Used to perform a logical disjunction on two Boolean expressions, or bitwise disjunction on two numeric values."));
            ci.SubItems.Add(new FunctionItem("Xor", "Performs a logical exclusion operation on two Boolean expressions, or a bitwise exclusion on two numeric expressions."));
            ci.SubItems.Add(new FunctionItem("AndAlso", "Performs short-circuiting logical conjunction on two expressions."));
            ci.SubItems.Add(new FunctionItem("OrElse", "Used to perform short-circuiting logical disjunction on two expressions."));
            Operators.CategoryItems.Add(ci = new CategoryItem("Bit Shift"));
            ci.SubItems.Add(new FunctionItem("<<", "Performs an arithmetic left shift on a bit pattern."));
            ci.SubItems.Add(new FunctionItem(">>", "Performs an arithmetic right shift on a bit pattern."));

            // The function groups are created in this order: Text, Date & Time, Math, Inspection,
            // Program Flow, Aggregate, Advanced Aggregate, Financial and Conversion. These groups
            // sit inside CategoryItems and not in the top-level list, so the indexer does not find
            // them by name.
            FunctionCategory Functions = new FunctionCategory("Common Functions");
            this.Add(Functions);

            Functions.CategoryItems.Add(ci = new CategoryItem("Text"));
            ci.SubItems.Add(new FunctionItem("Asc", "Returns an Integer value representing the character code corresponding to a character."));
            ci.SubItems.Add(new FunctionItem("AscW", "Returns an Integer value representing the character code corresponding to a character."));
            ci.SubItems.Add(new FunctionItem("Chr", "Returns the character associated with the specified character code."));
            ci.SubItems.Add(new FunctionItem("ChrW", "Returns the character associated with the specified character code."));
            ci.SubItems.Add(new FunctionItem("Filter", "Returns a zero-based array containing a subset of a String array based on specified filter criteria."));
            ci.SubItems.Add(new FunctionItem("Format", "Returns a string formatted according to instructions contained in a format String expression."));
            ci.SubItems.Add(new FunctionItem("FormatCurrency", "Returns an expression formatted as a currency value using the currency symbol defined in the system control panel."));
            ci.SubItems.Add(new FunctionItem("FormatDateTime", "Returns a string expression representing a date/time value."));
            ci.SubItems.Add(new FunctionItem("FormatNumber", "Returns an expression formatted as a number."));
            ci.SubItems.Add(new FunctionItem("FormatPercent", "Returns an expression formatted as a percentage (that is, multiplied by 100) with a trailing % character."));
            ci.SubItems.Add(new FunctionItem("GetChar", "Returns a Char value representing the character from the specified index in the supplied string."));
            ci.SubItems.Add(new FunctionItem("InStr", "Returns an integer specifying the start position of the first occurrence of one string within another."));
            ci.SubItems.Add(new FunctionItem("InStrRev", "Returns the position of the first occurrence of one string within another, starting from the right side of the string."));
            ci.SubItems.Add(new FunctionItem("Join", "Returns a string created by joining a number of substrings contained in an array."));
            ci.SubItems.Add(new FunctionItem("LCase", "Returns a string or character converted to lowercase."));
            ci.SubItems.Add(new FunctionItem("Left", "Returns a string containing a specified number of characters from the left side of a string."));
            ci.SubItems.Add(new FunctionItem("Len", "Returns an integer containing either the number of characters in a string or the nominal number of bytes required to store a variable."));
            ci.SubItems.Add(new FunctionItem("LSet", "Returns a left-aligned string containing the specified string adjusted to the specified length."));
            // LTrim, RTrim and Trim each carry the same description string, which covers all three
            // forms rather than the single function the item is named for.
            ci.SubItems.Add(new FunctionItem("LTrim", "Returns a string containing a copy of a specified string with no leading spaces (LTrim), no trailing spaces (RTrim), or no leading or trailing spaces (Trim)."));
            ci.SubItems.Add(new FunctionItem("Mid", "Returns a string containing a specified number of characters from a string."));
            ci.SubItems.Add(new FunctionItem("Replace", "Returns a string in which a specified substring has been replaced with another substring a specified number of times."));
            ci.SubItems.Add(new FunctionItem("Right", "Returns a string containing a specified number of characters from the right side of a string."));
            ci.SubItems.Add(new FunctionItem("RSet", "Returns a right-aligned string containing the specified string adjusted to the specified length. "));
            ci.SubItems.Add(new FunctionItem("RTrim", "Returns a string containing a copy of a specified string with no leading spaces (LTrim), no trailing spaces (RTrim), or no leading or trailing spaces (Trim)."));
            ci.SubItems.Add(new FunctionItem("Space", "Returns a string consisting of the specified number of spaces."));
            ci.SubItems.Add(new FunctionItem("Split", "Returns a zero-based, one-dimensional array containing a specified number of substrings."));
            ci.SubItems.Add(new FunctionItem("StrComp", "Returns -1, 0, or 1, based on the result of a string comparison. "));
            ci.SubItems.Add(new FunctionItem("StrConv", "Returns a string converted as specified."));
            ci.SubItems.Add(new FunctionItem("StrDup", "Returns a string or object consisting of the specified character repeated the specified number of times."));
            ci.SubItems.Add(new FunctionItem("StrReverse", "Returns a string in which the character order of a specified string is reversed."));
            ci.SubItems.Add(new FunctionItem("Trim", "Returns a string containing a copy of a specified string with no leading spaces (LTrim), no trailing spaces (RTrim), or no leading or trailing spaces (Trim)."));
            ci.SubItems.Add(new FunctionItem("UCase", "Returns a string or character containing the specified string converted to uppercase."));
            Functions.CategoryItems.Add(ci = new CategoryItem("Date & Time"));
            // CDate is added here and again under Conversion, and FormatDateTime in this group
            // also appears under Text, each time as a separate FunctionItem with the same
            // description.
            ci.SubItems.Add(new FunctionItem("CDate", "Convert to Date."));
            ci.SubItems.Add(new FunctionItem("DateAdd", "Returns a Date value containing a date and time value to which a specified time interval has been added."));
            ci.SubItems.Add(new FunctionItem("DateDiff", "Returns a Long value specifying the number of time intervals between two Date values."));
            ci.SubItems.Add(new FunctionItem("DatePart", "Returns an Integer value containing the specified component of a given Date value."));
            ci.SubItems.Add(new FunctionItem("DateSerial", "Returns a Date value representing a specified year, month, and day, with the time information set to midnight (00:00:00)."));
            ci.SubItems.Add(new FunctionItem("DateString", "Returns or sets a String value representing the current date according to your system."));
            ci.SubItems.Add(new FunctionItem("DateValue", "Returns a Date value containing the date information represented by a string, with the time information set to midnight (00:00:00)."));
            ci.SubItems.Add(new FunctionItem("Day", "Returns an Integer value from 1 through 31 representing the day of the month."));
            ci.SubItems.Add(new FunctionItem("FormatDateTime", "Returns a string expression representing a date/time value."));
            ci.SubItems.Add(new FunctionItem("Hour", "Returns an Integer value from 0 through 23 representing the hour of the day."));
            ci.SubItems.Add(new FunctionItem("Minute", "Returns an Integer value from 0 through 59 representing the minute of the hour."));
            ci.SubItems.Add(new FunctionItem("Month", "Returns an Integer value from 1 through 12 representing the month of the year."));
            ci.SubItems.Add(new FunctionItem("MonthName", "Returns a String value containing the name of the specified month."));
            ci.SubItems.Add(new FunctionItem("Now", "Returns a Date value containing the current date and time according to your system."));
            ci.SubItems.Add(new FunctionItem("Second", "Returns an Integer value from 0 through 59 representing the second of the minute."));
            ci.SubItems.Add(new FunctionItem("TimeOfDay", "Returns or sets a Date value containing the current time of day according to your system."));
            ci.SubItems.Add(new FunctionItem("Timer", "Returns a Double value representing the number of seconds elapsed since midnight."));
            ci.SubItems.Add(new FunctionItem("TimeSerial", "Returns a Date value representing a specified hour, minute, and second, with the date information set relative to January 1 of the year 1."));
            ci.SubItems.Add(new FunctionItem("TimeString", "Returns or sets a String value representing the current time of day according to your system."));
            ci.SubItems.Add(new FunctionItem("TimeValue", "Returns a Date value containing the time information represented by a string, with the date information set to January 1 of the year 1."));
            ci.SubItems.Add(new FunctionItem("Today", "Returns or sets a Date value containing the current date according to your system."));
            ci.SubItems.Add(new FunctionItem("Weekday", "Returns an Integer value containing a number representing the day of the week."));
            ci.SubItems.Add(new FunctionItem("WeekdayName", "Returns a String value containing the name of the specified weekday."));
            ci.SubItems.Add(new FunctionItem("Year", "Returns an Integer value from 1 through 9999 representing the year."));
            // Math mixes names of two kinds, such as Fix, Int and Rnd beside Pow, Sqrt and BigMul,
            // all stored alike as plain name and description pairs.
            Functions.CategoryItems.Add(ci = new CategoryItem("Math"));
            ci.SubItems.Add(new FunctionItem("Abs", "Returns the absolute value of a single-precision floating-point number."));
            ci.SubItems.Add(new FunctionItem("Acos", "Returns the angle whose cosine is the specified number."));
            ci.SubItems.Add(new FunctionItem("Asin", "Returns the angle whose sine is the specified number."));
            ci.SubItems.Add(new FunctionItem("Atan", "Returns the angle whose tangent is the specified number."));
            ci.SubItems.Add(new FunctionItem("Atan2", "Returns the angle whose tangent is the quotient of two specified numbers."));
            ci.SubItems.Add(new FunctionItem("BigMul", "Produces the full product of two 32-bit numbers."));
            ci.SubItems.Add(new FunctionItem("Ceiling", "Returns the smallest integer greater than or equal to the specified double-precision floating-point number."));
            ci.SubItems.Add(new FunctionItem("Cos", "Returns the cosine of the specified angle."));
            ci.SubItems.Add(new FunctionItem("Cosh", "Returns the hyperbolic cosine of the specified angle."));
            ci.SubItems.Add(new FunctionItem("DivRem", "Returns the quotient of two numbers, also passing the remainder as an output parameter."));
            ci.SubItems.Add(new FunctionItem("Exp", "Returns e raised to the specified power."));
            // Fix and Int are added here and again under Conversion with identical descriptions,
            // so each name appears in two groups.
            ci.SubItems.Add(new FunctionItem("Fix", "Return the integer portion of a number."));
            ci.SubItems.Add(new FunctionItem("Floor", "Returns the largest integer less than or equal to the specified double-precision floating-point number."));
            ci.SubItems.Add(new FunctionItem("Int", "Return the integer portion of a number."));
            ci.SubItems.Add(new FunctionItem("Log", "Returns the natural (base e) logarithm of a specified number."));
            ci.SubItems.Add(new FunctionItem("Log10", "Returns the base 10 logarithm of a specified number."));
            // Max and Min here share their names with the Max and Min under Aggregate but carry
            // different descriptions, so a name alone does not single out one item; code that
            // needs a particular one has to go through its group.
            ci.SubItems.Add(new FunctionItem("Max", "Returns the larger of two 8-bit signed integers."));
            ci.SubItems.Add(new FunctionItem("Min", "Returns the smaller of two 8-bit signed integers."));
            ci.SubItems.Add(new FunctionItem("Pow", "Returns a specified number raised to the specified power."));
            ci.SubItems.Add(new FunctionItem("Rnd", "Returns a random number of type Single."));
            ci.SubItems.Add(new FunctionItem("Round", "Rounds a double-precision floating-point value to the nearest integer."));
            ci.SubItems.Add(new FunctionItem("Sign", "Returns a value indicating the sign of an 8-bit signed integer."));
            ci.SubItems.Add(new FunctionItem("Sin", "Returns the sine of the specified angle."));
            ci.SubItems.Add(new FunctionItem("Sinh", "Returns the hyperbolic sine of the specified angle."));
            ci.SubItems.Add(new FunctionItem("Sqrt", "Returns the square root of a specified number."));
            ci.SubItems.Add(new FunctionItem("Tan", "Returns the tangent of the specified angle."));
            ci.SubItems.Add(new FunctionItem("Tanh", "Returns the hyperbolic tangent of the specified angle."));
            // Inspection and Program Flow are short groups of four and three items, filled the
            // same way through ci.
            Functions.CategoryItems.Add(ci = new CategoryItem("Inspection"));
            ci.SubItems.Add(new FunctionItem("IsArray", "Returns a Boolean value indicating whether a variable points to an array."));
            ci.SubItems.Add(new FunctionItem("IsDate", "Returns a Boolean value indicating whether an expression represents a valid Date value."));
            ci.SubItems.Add(new FunctionItem("IsNothing", "Returns a Boolean value indicating whether an expression has no object assigned to it."));
            ci.SubItems.Add(new FunctionItem("IsNumeric", "Returns a Boolean value indicating whether an expression can be evaluated as a number."));
            Functions.CategoryItems.Add(ci = new CategoryItem("Program Flow"));
            ci.SubItems.Add(new FunctionItem("Choose", "Selects and returns a value from a list of arguments."));
            ci.SubItems.Add(new FunctionItem("IIf", "Returns one of two objects, depending on the evaluation of an expression."));
            ci.SubItems.Add(new FunctionItem("Switch", "Evaluates a list of expressions and returns an Object value corresponding to the first expression in the list that is True."));

            // Aggregate is the first of the report aggregate groups; it is followed by Advanced
            // Aggregate, which holds scope and row functions such as InScope, RowNumber and
            // RunningValue.
            Functions.CategoryItems.Add(ci = new CategoryItem("Aggregate"));
            ci.SubItems.Add(new FunctionItem("Avg", "Returns the average of all non-null values from the specified expression."));
            ci.SubItems.Add(new FunctionItem("Count", "Returns a count of the values from the specified expression."));
            ci.SubItems.Add(new FunctionItem("CountDistinct", "Returns a count of all distinct values from the specified expression."));
            ci.SubItems.Add(new FunctionItem("CountRows", "Returns a count of rows within the specified scope."));
            ci.SubItems.Add(new FunctionItem("Max", "Returns the maximum value from all non-null values of the specified expression."));
            ci.SubItems.Add(new FunctionItem("Min", "Returns the minimum value from all non-null values of the specified expression."));
            ci.SubItems.Add(new FunctionItem("StDev", "Returns the standard deviation of all non-null values of the specified expression."));
            ci.SubItems.Add(new FunctionItem("StDevP", "Returns the population standard deviation of all non-null values of the specified expression."));
            ci.SubItems.Add(new FunctionItem("Sum", "Returns a sum of the values of the specified expression."));
            ci.SubItems.Add(new FunctionItem("Var", "Returns the variance of all non-null values of the specified expression."));
            ci.SubItems.Add(new FunctionItem("VarP", "Returns the population variance of all non-null values of the specified expression."));

            Functions.CategoryItems.Add(ci = new CategoryItem("Advanced Aggregate"));
            ci.SubItems.Add(new FunctionItem("First", "Returns the first value from the specified expression."));
            ci.SubItems.Add(new FunctionItem("InScope", "Returns true if the current instance is within the specified scope."));
            ci.SubItems.Add(new FunctionItem("Last", "Returns the last value from the specified expression."));
            ci.SubItems.Add(new FunctionItem("Level", "Returns a zero-based integer representing the current depth level of a recursive hierarchy."));
            ci.SubItems.Add(new FunctionItem("Previous", "Returns the value of the previous role."));
            ci.SubItems.Add(new FunctionItem("RowNumber", "Returns the row number of the current row."));
            ci.SubItems.Add(new FunctionItem("RunningValue", "Uses a specified function to return a running aggregate of the specified expression."));
            ci.SubItems.Add(new FunctionItem("Aggregate", "Returns a custom aggregate of the specified expression, as defined by the data provider."));

            // The Financial group holds thirteen items, each with a description that names its
            // Double result.
            Functions.CategoryItems.Add(ci = new CategoryItem("Financial"));
            ci.SubItems.Add(new FunctionItem("DDB", "Returns a Double specifying the depreciation of an asset for a specific time period using the double-declining balance method or some other method you specify."));
            ci.SubItems.Add(new FunctionItem("FV", "Returns a Double specifying the future value of an annuity based on periodic, fixed payments and a fixed interest rate."));
            ci.SubItems.Add(new FunctionItem("IPmt", "Returns a Double specifying the interest payment for a given period of an annuity based on periodic, fixed payments and a fixed interest rate."));
            ci.SubItems.Add(new FunctionItem("IRR", "Returns a Double specifying the internal rate of return for a series of periodic cash flows (payments and receipts)."));
            ci.SubItems.Add(new FunctionItem("MIRR", "Returns a Double specifying the modified internal rate of return for a series of periodic cash flows (payments and receipts)."));
            ci.SubItems.Add(new FunctionItem("NPer", "Returns a Double specifying the number of periods for an annuity based on periodic fixed payments and a fixed interest rate."));
            ci.SubItems.Add(new FunctionItem("NPV", "Returns a Double specifying the net present value of an investment based on a series of periodic cash flows (payments and receipts) and a discount rate."));
            ci.SubItems.Add(new FunctionItem("Pmt", "Returns a Double specifying the payment for an annuity based on periodic, fixed payments and a fixed interest rate."));
            ci.SubItems.Add(new FunctionItem("PPmt", "Returns a Double specifying the principal payment for a given period of an annuity based on periodic fixed payments and a fixed interest rate."));
            ci.SubItems.Add(new FunctionItem("PV", "Returns a Double specifying the present value of an annuity based on periodic, fixed payments to be paid in the future and a fixed interest rate."));
            ci.SubItems.Add(new FunctionItem("Rate", "Returns a Double specifying the interest rate per period for an annuity."));
            ci.SubItems.Add(new FunctionItem("SLN", "Returns a Double specifying the straight-line depreciation of an asset for a single period."));
            ci.SubItems.Add(new FunctionItem("SYD", "Returns a Double specifying the sum-of-years digits depreciation of an asset for a specified period."));

            // Conversion is the last group, so ci still refers to it when the constructor returns;
            // ci is local and is dropped at that point.
            Functions.CategoryItems.Add(ci = new CategoryItem("Conversion"));
            ci.SubItems.Add(new FunctionItem("CBool", "Convert to Boolean."));
            ci.SubItems.Add(new FunctionItem("CByte", "Convert to Byte."));
            ci.SubItems.Add(new FunctionItem("CChar", "Convert to Char."));
            ci.SubItems.Add(new FunctionItem("CDate", "Convert to Date."));
            ci.SubItems.Add(new FunctionItem("CDbl", "Convert to Double."));
            ci.SubItems.Add(new FunctionItem("CDec", "Convert to Decimal."));
            ci.SubItems.Add(new FunctionItem("CInt", "Convert to Integer."));
            ci.SubItems.Add(new FunctionItem("CLng", "Convert to Long."));
            ci.SubItems.Add(new FunctionItem("CObj", "Convert to Object."));
            ci.SubItems.Add(new FunctionItem("CShort", "Convert to Short."));
            ci.SubItems.Add(new FunctionItem("CSng", "Convert to Single."));
            ci.SubItems.Add(new FunctionItem("CStr", "Convert to String."));
            ci.SubItems.Add(new FunctionItem("Fix", "Return the integer portion of a number."));
            ci.SubItems.Add(new FunctionItem("Hex", "Returns a string representing the hexadecimal value of a number."));
            ci.SubItems.Add(new FunctionItem("Int", "Return the integer portion of a number."));
            ci.SubItems.Add(new FunctionItem("Oct", "Returns a string representing the octal value of a number."));
            ci.SubItems.Add(new FunctionItem("Str", "Returns a String representation of a number."));
            ci.SubItems.Add(new FunctionItem("Val", "Returns the numbers contained in a string as a numeric value of appropriate type."));
        }
        /// <summary>
        /// Finds a top-level category by name, scanning the list from index 0 and returning the
        /// first category whose Name equals the argument. Example: this["Operators"] returns the
        /// category added as "Operators". Only the seven top-level entries (or whatever the list
        /// holds now) are searched, never the groups or items inside them.
        /// </summary>
        public ICategory this[string name]
        {
            get
            {
                foreach (ICategory item in this)
                {
                    // String == compares ordinally and is case-sensitive, so "operators" does not
                    // match "Operators". If two categories in the list shared a name, the earlier
                    // one would always be returned.
                    if (item.Name == name)
                        return item;
                }

                // Returns null, not an exception, when no category matches, so callers must check
                // the result before using it.
                return null;
            }
        }

        /// <summary>
        /// Returns the same Globals instance that was added at index 0, without searching the list.
        /// </summary>
        public NonFunctionCategory Globals
        {
            get { return _Globals; }
        }
        /// <summary>
        /// Returns the parameter category created when the object was built; it starts with only
        /// the "&lt;All&gt;" entry.
        /// </summary>
        public ParameterCategory Parameters
        {
            get { return _Parameters; }
        }
        /// <summary>
        /// Returns the fields category, which starts with only the "&lt;All&gt;" entry.
        /// </summary>
        public NonFunctionCategory Fields
        {
            get { return _Fields; }
        }
        /// <summary>
        /// Returns the report-items category, which starts with only the "&lt;All&gt;" entry.
        /// </summary>
        public RDLReportItemCategory ReportItems
        {
            get { return _ReportItems; }
        }
        /// <summary>
        /// Returns the category whose display name is "Queries"; the property is named DataSets, so
        /// a lookup by the string "DataSets" through the indexer does not reach it.
        /// </summary>
        public DataSetCategory DataSets
        {
            get { return _DataSets; }
        }

	}
}
