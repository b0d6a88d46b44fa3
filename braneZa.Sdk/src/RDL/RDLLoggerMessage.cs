/*
 * Holds the message texts used when report definition checks log a problem. Texts with numbered
 * placeholders are meant for String.Format, which throws a FormatException when given fewer
 * arguments than the highest index plus one. Texts without placeholders that start or end with a
 * space are joined to names by concatenation.
 */
using System;

namespace TorriRa.RDL
{
    public static class RDLLoggerMessage
    {
        /// <summary>
        /// Starts with a space, so it reads as a continuation of the text it is appended to; {0}
        /// and {1} both need arguments.
        /// </summary>
        public const string NotSpecified = " {0} not specified for {1}";
        /// <summary>
        /// Has no placeholder; the trailing space leaves room for the name appended after it.
        /// </summary>
        public const string AtLeastOneItemRequired = "At least one item must be in the ";
        public const string UnkonwnTag = "Unkonwn tag - {0} for {1} -- ignored.";
        public const string InvalidEnumValue = "Invalid text value for {0} -- ignored. Using default value: {1}";
        /// <summary>
        /// A complete sentence with no placeholders, usable as is.
        /// </summary>
        public const string IndexOutOfBoundary = "Index out of boundary. Append the item either at the most front end or end of the list";
        public const string InvalidIndex = "Invalid index found for ";
        /// <summary>
        /// Leading and trailing spaces let it sit between two concatenated names.
        /// </summary>
        public const string DoesnotHave = " does not have ";
        public const string OneItemMissingRequiredField = "One item in {0} missing a required field: {1}";
        public const string EitherOrExisting = "Either {0} or {1} is required by {2}";
        public const string NoNullAllowed = "The instance of {0} can not be null for {1}";
        /// <summary>
        /// Has no placeholders and reports that the offending characters were already removed.
        /// </summary>
        public const string InvalidImageValue = "Only upper or lowercase alphabetic characters or any digits which are not in the leading position are valid for the value of image. All invalid characters have been stripped out.";
        public const string InvalidImageFormat = "Either {0} is an invalid image format or not supported";
        public const string NoDataRegionsAllowedInCellsForDetail = "Can not place a {0} in this location of the table.";
        public const string MoreParamsRequired = "More params required for creating a {0} in {1}";
        public const string ExactlyOneItemRequired = "{0} must contains exactly one {1}";
        /// <summary>
        /// Same text as ExactlyOneItemRequired with the item fixed, so it takes only {0}.
        /// </summary>
        public const string ExactlyOneTextBoxRequired = "{0} must contains exactly one Textbox";
        public const string UseClone = "Please use clone to copy an existing report item in {0}";
        public const string UseSetForFactoryReportItem = "Please apply assignment first to new report items created by {0}";
        public const string ArgumentNull = "Argument of {0} couldn't be null in {1}";
        public const string StyleItemDoesNotApply = "The style property '{0}' doesn't apply to {1}.";
        public const string FontSizeTypeDoesNotApply = "FontSize must be of type: {0}";
        public const string StaticRowGrouping = "Static RowGrouping already exists.  Only one static RowGrouping per matrix allowed.";
        public const string ExactlyOneDynamicAndStaticRow = "RowGrouping must have exactly one of StaticRows or DynamicRows specified.";
        public const string InvalidName = "Invalid Name";
        /// <summary>
        /// Needs one argument, the rejected DataProvider value.
        /// </summary>
        public const string ConnectionNotSupported = "Value {0} is not a supported extension for DataProvider";
        public const string CellCannotBeSplit = "Table Cell cannot be split";
        public const string ColumnPasteNotAllowed = "Can not paste a column in case there are merged cells";
        public const string InvalidLineProperty = "{0} is an invalid property for {1}";
        public const string OneFilterValue = "{0} should have only one {1} in {2}";
        /// <summary>
        /// Takes three arguments, like OneFilterValue above it.
        /// </summary>
        public const string TwoFilterValue = "{0} should have only two {1} in {2}";
        public const string NoEmptyValueAllowed = "No Empty value is allowed for {0} in {1}";
        public const string BothAndExisting = "There must be a corresponding {0} for each {1} element in {2}";
        public const string NameNotEmpty = "The Identifier Name can't be empty";
        public const string InvalidStartCharacter = "The Identifier Name start with invalid character";
        public const string ContainsInvalidCharacter = "The Identifier Name contains invalid character";
        public const string EmptyQueryParameterName = "The QueryParameter Name can't be empty";
        public const string InvalidStartQueryParameterName = "The QueryParameter Name start with invalid character";
        public const string InvalidQueryParameterName = "The QueryParameter Name contains invalid character";
        /// <summary>
        /// The escaped quotes yield literal quotes: with "Title" and "Textbox" the result is The
        /// name "Title" is already in use by another component: Textbox.
        /// </summary>
        public const string NameOccupied = "The name \"{0}\" is already in use by another component: {1}";
        public const string NameUsed = "The name {0}: {1}is used by {2}";
        public const string NoMoreRowsToRemove = "No rows to remove in {0}";
        /// <summary>
        /// Has no placeholders and states the rule for non-nullable parameters as a whole sentence.
        /// </summary>
        public const string ParameterRequired = "A default is required for all nonnulable parameters without a prompt or the valid values list has to contain Null";
    }
}
