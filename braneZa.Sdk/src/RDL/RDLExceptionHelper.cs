/*
 * Reports RDL validation and expression-parser errors from one place. Many methods write a message
 * to the class's shared logger and then throw RDLException with a dotted key and the offending
 * names as arguments. A few only log and return, and some throw without logging. The expression
 * methods throw ExpressionParserException, which carries the token and its start and end columns.
 * The void methods that throw never return normally, but the compiler cannot see this. Callers
 * therefore still need a return or throw after the call wherever flow analysis requires one.
 */
using System;
using TorriRa.BusinessLayer;
using TorriRa.Exceptions;
using TorriRa.Logging;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{


    static public class RDLExceptionHelper
    {
        /// <summary>
        /// The logger is created once, when the class is first initialized, and every method shares
        /// it. All entries are logged under this helper's type, whichever object failed.
        /// </summary>
        static private readonly ILogger LOGGER = SDK.GetLogger(typeof(RDLExceptionHelper));
        /// <summary>
        /// Only builds and returns text. It neither logs nor throws, so the caller decides whether
        /// the unknown tag is fatal.
        /// </summary>
        static public string WriteUnkownTagMessage(string xmlNodeName, string name)
        {
            return string.Format("RDLLoggerMessage.UnknownTag", xmlNodeName, name);       // XML file has unknown tag
        }

        /// <summary>
        /// The warning is the only output; the return value is always the empty string.
        /// </summary>
        static public string WriteTagNotSpecifiedMessage(string xmlNodeName, string name)
        {
            LOGGER.Warn(string.Format("RDLLoggerMessage.NotSpecified", xmlNodeName, name));  // Required tag not specified in XML file
            return "";       
        }
        /// <summary>
        /// WriteTagNotSpecifiedMessage writes its own warning before this error entry, so one call
        /// produces two log entries and then the throw. The string array binds directly to params
        /// object[] through C# array covariance, so the exception receives two arguments,
        /// xmlNodeName and name, not one array argument.
        /// </summary>
        static public void WriteTagNotSpecifiedLoggingException(string xmlNodeName, string name)
        {
            LOGGER.Error(WriteTagNotSpecifiedMessage (xmlNodeName, name));
            throw new RDLException("RDLEngine.RDLObjects.RequiredTagNotSpecified", new string[] { xmlNodeName, name });
        }

        /// <summary>
        /// Only warns and returns, so a missing field in one item does not stop processing. Note
        /// that name fills {0} and fieldName fills {1}, the reverse of the parameter order. For
        /// example, ("Value", "Filters") logs "One item in Filters missing a required field:
        /// Value".
        /// </summary>
        static public void WriteOneItemMissingRequiredFieldMessage(string fieldName, string name)
        {
            LOGGER.Warn(string.Format("One item in {0} missing a required field: {1}", name, fieldName));
        }

        /// <summary>
        /// The same fonttype text goes into the {0} of the log entry and into the exception
        /// arguments.
        /// </summary>
        static public void WriteFontSizeTypeDoesNotApply(string fonttype)
        {
            LOGGER.ErrorFormat("FontSize must be of type: {0}", fonttype);
            throw new RDLException("RDLEngine.Error.RDLObjects.Style.FontType", fonttype);
        }
        
        /// <summary>
        /// Logs at error level but returns normally, so a style property that does not apply is
        /// reported without aborting.
        /// </summary>
        static public void WriteStyleItemDoesNotApply(string stylename, string objname)
        {
            LOGGER.ErrorFormat("The style property '{0}' doesn't apply to {1}.", stylename, objname);
        }
        /// <summary>
        /// Throws without writing any log entry.
        /// </summary>
        static public void WriteMIMETypeRequired(string xmlNodeName, string name)
        {
            throw new RDLException("RDLEngine.RDLObjects.Image.MIMEType", name);       // MIMEType required for Image
        }
        static public void WriteTableCellCannotBeSplit(string name)
        {
            LOGGER.ErrorFormat("Table Cell cannot be split", name);
            throw new RDLException("RDLEngine.Error.RDLObjects.Table.CellCanNotBeSplit", name);
        }
        /// <summary>
        /// The log text leaves out the name; only the exception arguments carry it.
        /// </summary>
        static public void WriteInvalidName(string name)
        {
            LOGGER.Error("Invalid Name");
            throw new RDLException("RDLEngine.Error.RDLObjects.InvalidName", name);
        }
        /// <summary>
        /// Only one static RowGrouping is allowed per matrix, as the log text says. The matrix name
        /// reaches only the exception, not the log entry.
        /// </summary>
        static public void WriteStaticRowGrouping(string name)
        {
            LOGGER.Error("Static RowGrouping already exists.  Only one static RowGrouping per matrix allowed.");
            throw new RDLException("RDLEngine.Error.RDLObjects.RowGrouping.StaticRowGrouping", name);
        }
        /// <summary>
        /// Never throws, so a caller that must reject the RowGrouping has to stop by itself after
        /// this call.
        /// </summary>
        static public void WriteExactlyOneDynamicAndStaticRow()
        {
            LOGGER.Error("RowGrouping must have exactly one of StaticRows or DynamicRows specified."); 
        }
        /// <summary>
        /// Uses string concatenation, so a null name just leaves the text ending at "for ".
        /// </summary>
        static public void WriteInvalidIndexMessage(string name)
        {
            LOGGER.Error("Invalid index found for " + name); 
           throw new RDLException("RDLEngine.RDLObjects.Collection.InvalidIndex", name);
        }
        /// <summary>
        /// Takes no arguments, so the exception is built by the single-string constructor with the
        /// key alone.
        /// </summary>
        static public void WriteDefaultParameterRequiredMessage()
        {
            LOGGER.Error("A default is required for all nonnulable parameters without a prompt or the valid values list has to contain Null");
            throw new RDLException("RDLEngine.RDLObjects.ParameterRequired");     // No required value specified for RDLReport property                
        }
        /// <summary>
        /// Like the previous method, this throws with the key alone and no formatting arguments.
        /// </summary>
        static public void WriteColumnPasteNotAllowedMessage()
        {
            LOGGER.Error("Can not paste a column in case there are merged cells");
            throw new RDLException("RDLEngine.RDLObjects.Table.ColumnPasteNotAllowed");    
        }
        /// <summary>
        /// The three names go to both the log text and the exception in the same order. For
        /// example, ("Value", "Expression", "Filter") logs "Either Value or Expression is required
        /// by Filter".
        /// </summary>
        static public void WriteEitherOrExistingMessage(string firstNodeName, string secondNodeName, string name)
        {
            LOGGER.Error(string.Format("Either {0} or {1} is required by {2}", firstNodeName, secondNodeName, name));
            throw new RDLException("RDLEngine.RDLObjects.EitherOrExisting", firstNodeName, secondNodeName, name);       // Required Tag specified in XML for RDLReport property                
        }

        /// <summary>
        /// For example, ("DataSet", "Table1") logs "The instance of DataSet can not be null for
        /// Table1"; the exception receives the same two values in that order.
        /// </summary>
        static public void WriteNoNullAllowedMessage(string objectTypePropertyName, string name)
        {
            LOGGER.Error(string.Format("The instance of {0} can not be null for {1}", objectTypePropertyName, name));
            throw new RDLException("RDLEngine.RDLObjects.NoNullAllowed", objectTypePropertyName, name );
        }
        /// <summary>
        /// The object name is both the {0} of the log text and the only exception argument.
        /// </summary>
        static public void WriteNoDataRegionsAllowedMessage(string objectName)
        {
            LOGGER.Error(string.Format("Can not place a {0} in this location of the table.", objectName));
            throw new RDLException("RDLEngine.RDLObjects.Table.NoDataRegionsAllowedInCellsForDetail", objectName);
        }
        static public void WriteMoreParamsRequiredMessage(string objectName, string name)
        {
            LOGGER.Error(string.Format("Can not place a {0} in this location of the table.", objectName, name));
            throw new RDLException("RDLEngine.Developers.MoreParamsRequired", objectName, name);
        }
        /// <summary>
        /// The log text and the exception both put name before objectName, the reverse of the
        /// parameter order. For example, ("Textbox", "Cell1") logs "Cell1 must contains exactly one
        /// Textbox".
        /// </summary>
        static public void WriteExactlyOneItemRequiredMessage(string objectName, string name)
        {
            LOGGER.Error(string.Format("{0} must contains exactly one {1}", name, objectName));
            throw new RDLException("RDLEngine.RDLObjects.ExactlyOneItemRequired", name, objectName);
        }
        static public void WriteExactlyOneTextBoxRequired(string name, string itemName)
        {
            LOGGER.Error(string.Format("{0} must contains exactly one Textbox", name, itemName));
            throw new RDLException("RDLEngine.RDLObjects.ExactlyOneTextBoxRequired", name, itemName);
        }
        /// <summary>
        /// Logs and throws, with name as the single exception argument.
        /// </summary>
        static public void WriteUseCloneMessage(string name)
        {
            LOGGER.Error(string.Format("Please use clone to copy an existing report item in {0}", name));
            throw new RDLException("RDLEngine.Developers.RDLOneItemContainer.UseClone", name);
        }
        /// <summary>
        /// objectName is both the {0} of the log text and the only exception argument.
        /// </summary>
        static public void WriteUseSetForFactoryReportItemMessage(string objectName)
        {
            LOGGER.Error(string.Format("Please apply assignment first to new report items created by {0}", objectName));
            throw new RDLException("RDLEngine.Developers.UseSetForFactoryReportItem", objectName);
        }

        /// <summary>
        /// For example, ("value", "SetSource") logs "Argument of value couldn't be null in
        /// SetSource" before the throw.
        /// </summary>
        static public void WriteArgumentNullMessage(string objectName, string name)
        {
            LOGGER.Error(string.Format("Argument of {0} couldn't be null in {1}", objectName, name));
            throw new RDLException("RDLEngine.Developers.ArgumentNull", objectName, name);
        }
        /// <summary>
        /// The same objectName fills the log text and the single exception argument.
        /// </summary>
        static public void WriteInvalidImageFormatMessage(string objectName)
        {
            LOGGER.Error(string.Format("Either {0} is an invalid image format or not supported", objectName));
            throw new RDLException("RDLEngine.RDLObjects.Image.InvalidImageFormat", objectName);
        }
        /// <summary>
        /// propertyName and name fill {0} and {1} of the log text, and both go to the exception in
        /// that order.
        /// </summary>
        static public void WriteInvalidLinePropertyMessage(string propertyName, string name)
        {
            LOGGER.Error(string.Format("{0} is an invalid property for {1}", propertyName, name));
            throw new RDLException("RDLEngine.RDLObjects.InvalidLineProperty", propertyName, name);
        }

        /// <summary>
        /// The log text and the exception use the same three values in the same order.
        /// </summary>
        static public void WriteOneFilterValueMessage(string firstNodeName, string secondNodeName, string name)
        {
            LOGGER.Error(string.Format("{0} should have only one {1} in {2}", firstNodeName, secondNodeName, name));
            throw new RDLException("RDLEngine.RDLObjects.OneFilterValue", firstNodeName, secondNodeName, name);
        }
        /// <summary>
        /// Same shape as the one-value variant above, with its own key and log wording.
        /// </summary>
        static public void WriteTwoFilterValueMessage(string firstNodeName, string secondNodeName, string name)
        {
            LOGGER.Error(string.Format("{0} should have only two {1} in {2}", firstNodeName, secondNodeName, name));
            throw new RDLException("RDLEngine.RDLObjects.TwoFilterValue", firstNodeName, secondNodeName, name);
        }
        static public void WriteBothAndExistingMessage(string firstNodeName, string secondNodeName, string name)
        {
            LOGGER.Error(string.Format("There must be a corresponding {0} for each {1} element in {2}", firstNodeName, secondNodeName, name));
            throw new RDLException("RDLEngine.RDLObjects.TwoFilterValue", firstNodeName, secondNodeName, name);
        }
        /// <summary>
        /// Throws with the key alone and writes no log entry.
        /// </summary>
        static public void WriteNameNotEmptyMessage()
        {
            throw new RDLException("RDLEngine.Error.RDLObjects.NameNotEmpty");
        }
        /// <summary>
        /// The rejected connection value appears in the log text and is the only exception
        /// argument.
        /// </summary>
        static public void WriteConnectionValueNotSupported(string connectionValue)
        {
            LOGGER.Error(string.Format("Value {0} is not a supported extension for DataProvider", connectionValue));
            throw new RDLException("RDLEngine.Error.RDLObjects.ConnectionNowSupported", connectionValue);
        }
        /// <summary>
        /// propertyName and name go to the log and to the exception in that order.
        /// </summary>
        static public void WriteNoEmptyValueAllowedMessage(string propertyName, string name)
        {
            LOGGER.Error(string.Format("No Empty value is allowed for {0} in {1}", propertyName, name));
            throw new RDLException("RDLEngine.RDLObjects.NoEmptyValueAllowed", propertyName, name);
        }
        /// <summary>
        /// The log text comes from WriteAtLeastOneItemRequiredMessage. For example, "Columns" logs
        /// "At least one item must be in the Columns" before the throw.
        /// </summary>
        static public void WriteAtLeastOneItemRequiredLoggingException(string name)
        {
            LOGGER.Error(WriteAtLeastOneItemRequiredMessage(name));
            throw new RDLException("RDLEngine.RDLObjects.Collection.AtLeastOneItemRequired", name);	
        }
        /// <summary>
        /// A pure string builder with no logging; it is the same text that
        /// WriteAtLeastOneItemRequiredLoggingException logs.
        /// </summary>
        static public string WriteAtLeastOneItemRequiredMessage(string name)
        {
            return "At least one item must be in the " + name;
        }
        /// <summary>
        /// Logs at error level, then throws with all three names in parameter order.
        /// </summary>
        static public void NameUsedMessage(string firstNodeName, string secondNodeName, string thirdNodeName)
        {
            LOGGER.Error(string.Format("The name {0}: {1}is used by {2}", firstNodeName, secondNodeName, thirdNodeName));
            throw new RDLException("RDLEngine.RDLObjects.NameUsed", firstNodeName, secondNodeName, thirdNodeName);
        }
        /// <summary>
        /// Logged only as a warning, yet it still throws. suggestName is not in the log text and is
        /// passed only to the exception, after newName and typeName.
        /// </summary>
        static public void NameOccupiedMessage(string newName, string typeName, string suggestName)
        {
            LOGGER.Warn(String.Format("The name \"{0}\" is already in use by another component: {1}", newName, typeName));
            throw new RDLException("RDLEngine.RDLObjects.NameOccupied", newName, typeName, suggestName);
        }
        /// <summary>
        /// Throws without logging; aggrType is the single exception argument.
        /// </summary>
        static public void WriteWrongAggragateType(string aggrType)
        {
            throw new RDLException("RDLEngine.RDLObjects.WrongAggragateType", aggrType);
        }
        /// <summary>
        /// GetType().Name gives the runtime class name of the region, not "DataRegion". The three
        /// values are read before the exception is built, so a null dataRegion raises
        /// NullReferenceException instead.
        /// </summary>
        static public void ThrowDataRegionHasInvalidDataSet(DataRegion dataRegion)
        {
            throw new RDLException(
                 "RDLEngine.Error.RDLObjects.DataRegionHasInvalidDataSet",
                 dataRegion.GetType().Name, dataRegion.DisplayName, dataRegion.DataSetName); 
        }


        /// <summary>
        /// The expression methods below only throw and never log. Each passes the token text with
        /// its start and end columns so the error can point at the failing span of the expression.
        /// </summary>
        static public void WriteEndExpected(String currentToken, int startCol, int endCol) 
        {
            throw new ExpressionParserException("RDLEngine.Error.RDLObjects.Expression.EndExpected", currentToken, startCol, endCol);
        }
        /// <summary>
        /// Same shape as WriteEndExpected: the key, then the token and its column range.
        /// </summary>
        static public void WriteBoolExpReq(String currentToken, int startCol, int endCol) 
        {
            throw new ExpressionParserException("RDLEngine.Error.RDLObjects.Expression.BoolExpReq", currentToken, startCol, endCol);
        }
        static public void WriteNumberOperator(String currentToken, int startCol, int endCol) 
        {
            throw new ExpressionParserException("RDLEngine.Error.RDLObjects.Expression.NumberOperator", currentToken, startCol, endCol);
        }
        /// <summary>
        /// From here on, many parser methods pass a method name before the token, giving four
        /// arguments after the key.
        /// </summary>
        static public void WriteExpectedOperator(String method, String currentToken, int startCol, int endCol) 
        {
            throw new ExpressionParserException("RDLEngine.Error.RDLObjects.Expression.ExpectedOperator", method, currentToken, startCol, endCol);
        }
        static public void WriteExpectedOperand(String method, String currentToken, int startCol, int endCol) 
        {
            throw new ExpressionParserException("RDLEngine.Error.RDLObjects.Expression.ExpectedOperand", method, currentToken, startCol, endCol);
        }
        /// <summary>
        /// Same shape as the other method-plus-token methods: method, token, then the start and end
        /// columns.
        /// </summary>
        static public void WriteOverflow(String method, String currentToken, int startCol, int endCol) 
        {
            throw new ExpressionParserException("RDLEngine.Error.RDLObjects.Expression.Overflow", method, currentToken, startCol, endCol);
        }
        static public void WriteFieldNotFound(String method, String currentToken, int startCol, int endCol) 
        {
            throw new ExpressionParserException("RDLEngine.Error.RDLObjects.Expression.FieldNotFound", method, currentToken, startCol, endCol);
        }
        /// <summary>
        /// There is no token here: the method name is followed directly by the columns.
        /// </summary>
        static public void WriteBadTypeOfSyntax(String method, int startCol, int endCol) 
        {
            throw new ExpressionParserException("RDLEngine.Error.RDLObjects.Expression.BadTypeOfSyntax", method, startCol, endCol);
        }
        static public void WriteBadCollectionSyntax(String method, String currentToken, int startCol, int endCol) 
        {
            throw new ExpressionParserException("RDLEngine.Error.RDLObjects.Expression.BadCollectionSyntax", method, currentToken, startCol, endCol);
        }
        static public void WriteBadCollectionSyntaxParen(String method, String currentToken, int startCol, int endCol) 
        {
            throw new ExpressionParserException("RDLEngine.Error.RDLObjects.Expression.BadCollectionSyntaxParen", method, currentToken, startCol, endCol);
        }
        static public void WriteBadSyntax(String method, String currentToken, int startCol, int endCol) 
        {
            throw new ExpressionParserException("RDLEngine.Error.RDLObjects.Expression.BadSyntax", method, currentToken, startCol, endCol);
        }
        static public void WriteFieldNotSupported(String method, String currentToken, int startCol, int endCol) 
        {
            throw new ExpressionParserException("RDLEngine.Error.RDLObjects.Expression.FieldNotSupported", method, currentToken, startCol, endCol);
        }
        /// <summary>
        /// Like WriteBadTypeOfSyntax, this passes only the method name and the columns.
        /// </summary>
        static public void WriteReportParameterNotFound(String method, int startCol, int endCol) 
        {
            throw new ExpressionParserException("RDLEngine.Error.RDLObjects.Expression.ReportParametersNotFound", method, startCol, endCol);
        }
        static public void WriteReportParameterNotSupported(String method, String currentToken, int startCol, int endCol) 
        {
            throw new ExpressionParserException("RDLEngine.Error.RDLObjects.Expression.ReportParameterNotSupported", method, currentToken, startCol, endCol);
        }
        static public void WriteNothingNotAllowed(String currentToken, int startCol, int endCol) 
        {
            throw new ExpressionParserException("RDLEngine.Error.RDLObjects.Expression.NothingNotAllowed");
        }
        static public void WriteReportItemNotSupported(String method, String currentToken, int startCol, int endCol) 
        {
            throw new ExpressionParserException("RDLEngine.Error.RDLObjects.Expression.ReportItemNotSupported", method, currentToken, startCol, endCol);
        }
        /// <summary>
        /// No source position is known here, so empty strings fill the method and token slots and
        /// 0, 0 fills the columns.
        /// </summary>
        static public void WriteReportItemInField()
        {
            throw new ExpressionParserException("RDLEngine.Error.RDLObjects.Expression.ReportItemInField", "", "", 0, 0);
        }
        /// <summary>
        /// Only the method name is known; an empty token and 0, 0 columns keep the same argument
        /// shape.
        /// </summary>
        static public void WriteInvalidGroupingScope(String method)
        {
            throw new ExpressionParserException("RDLEngine.Error.RDLObjects.Expression.InvalidGroupingScope", method, "", 0, 0);
        }

        /// <summary>
        /// Same shape as WriteInvalidGroupingScope: the method name, an empty token and 0, 0
        /// columns.
        /// </summary>
        static public void WriteCyclicReferencing(String method)
        {
            throw new ExpressionParserException("RDLEngine.Error.RDLObjects.Expression.WriteCyclicReferencing", method, "", 0, 0);
        }
        /// <summary>
        /// Everything after the key is empty text or zero, since there is no method, token or
        /// position to report.
        /// </summary>
        static public void WriteInternalExpressionNull()
        {
            throw new ExpressionParserException("RDLEngine.Error.RDLObjects.Expression.InternalExpressionNull", "", "", 0, 0);
        }
        /// <summary>
        /// Same shape as the other token methods: the token, then its column range.
        /// </summary>
        static public void WriteUnknownIdentifier(String currentToken, int startCol, int endCol) 
        {
            throw new ExpressionParserException("RDLEngine.Error.RDLObjects.Expression.UnknownIdentifier", currentToken, startCol, endCol);
        }
        static public void WriteNoDirectFieldReferenceInTitle(String currentToken, int startCol, int endCol) 
        {
            throw new ExpressionParserException("RDLEngine.Error.RDLObjects.Expression.NoDirectFieldReferenceInTitle", currentToken, startCol, endCol);
        }
        static public void WriteRecursiveNotValid(String currentToken, int startCol, int endCol) 
        {
            throw new ExpressionParserException("RDLEngine.Error.RDLObjects.Expression.RecursiveNotValid", currentToken, startCol, endCol);
        }
        static public void WriteRecursiveFoundBeforeScope(String currentToken, int startCol, int endCol) 
        {
            throw new ExpressionParserException("RDLEngine.Error.RDLObjects.Expression.RecursiveFoundBeforeScope", currentToken, startCol, endCol);
        }
        /// <summary>
        /// The function and the RDL element take the two slots the other methods use for method and
        /// token.
        /// </summary>
        static public void WriteAggregateErrorsGroups(String function, String rdlElement, int startCol, int endCol)
        {
            throw new ExpressionParserException("RDLEngine.Error.RDLObjects.Expression.AggregateErrorsGroups", function,rdlElement, startCol, endCol);
        }
        static public void WriteInvalidFunction(String currentToken, int startCol, int endCol) 
        {
            throw new ExpressionParserException("RDLEngine.Error.RDLObjects.Expression.InvalidFunction", currentToken, startCol, endCol);
        }
        static public void WriteInsufficientFunctionArguments(String method, String currentToken, int startCol, int endCol) 
        {
            throw new ExpressionParserException("RDLEngine.Error.RDLObjects.Expression.InsufficientFunctionArguments", method, currentToken, startCol, endCol);
        }
        /// <summary>
        /// Passes the key, then the token and its column range.
        /// </summary>
        static public void WriteFunctionRules(String currentToken, int startCol, int endCol) 
        {
            throw new ExpressionParserException("RDLEngine.Error.RDLObjects.Expression.FunctionRules", currentToken, startCol, endCol);
        }
        static public void WriteFunctionNotSupported(String method, String currentToken, int startCol, int endCol) 
        {
            throw new ExpressionParserException("RDLEngine.Error.RDLObjects.Expression.FunctionNotSupported", method, currentToken, startCol, endCol);
        }
        static public void WriteFunctionLogicNotSupported(String method, String currentToken, int startCol, int endCol) 
        {
            throw new ExpressionParserException("RDLEngine.Error.RDLObjects.Expression.FunctionLogicNotSupported", method, currentToken, startCol, endCol);
        }
        /// <summary>
        /// Passes the key, then the token and its column range.
        /// </summary>
        static public void WriteFunctionConstant(String currentToken, int startCol, int endCol) 
        {
            throw new ExpressionParserException("RDLEngine.Error.RDLObjects.Expression.FunctionConstant", currentToken, startCol, endCol);
        }
        static public void WriteScopeReference(String method, String currentToken, int startCol, int endCol) 
        {
            throw new ExpressionParserException("RDLEngine.Error.RDLObjects.Expression.ScopeReference", method, currentToken, startCol, endCol);
        }
        static public void WriteScopeAggregate(String currentToken, int startCol, int endCol) 
        {
            throw new ExpressionParserException("RDLEngine.Error.RDLObjects.Expression.ScopeAggregate", currentToken, startCol, endCol);
        }
        /// <summary>
        /// The aggregate function name takes the token slot before the columns.
        /// </summary>
        static public void ThrowScopeNotAllowedInPageHeaderFooter(string aggrFunc, int startCol, int endCol)
        {
            throw new ExpressionParserException("RDLEngine.Error.RDLObjects.Expression.ScopeNotAllowedInHeaderOrFooter",  aggrFunc, startCol, endCol);
        }

        /// <summary>
        /// Same argument shape as ThrowScopeNotAllowedInPageHeaderFooter.
        /// </summary>
        static public void ThrowInvalidScopeUseOutsideOfDataRegion(string aggrFunc, int startCol, int endCol)
        {
            throw new ExpressionParserException("RDLEngine.Error.RDLObjects.Expression.ScopeInvalidUseOutsideOfDataRegion", aggrFunc, startCol, endCol);
        }
        /// <summary>
        /// aggrFunc appears twice. It comes first with the columns, then again among the extra
        /// values, followed by the region's display name, its runtime type name and its data set's
        /// display name. GetDataSet() is called while the arguments are built, so it must return
        /// non-null or a NullReferenceException escapes instead.
        /// </summary>
        static public void ThrowScopeInvalidUseInsideDataRegion(string aggrFunc, int startCol, int endCol, DataRegion dataRegion)
        {
            throw new ExpressionParserException(
                "RDLEngine.Error.RDLObjects.Expression.ScopeInvalidUseInsideDataRegion",
                aggrFunc, startCol, endCol, aggrFunc, dataRegion.DisplayName, dataRegion.GetType().Name, dataRegion.GetDataSet().DisplayName);
        }
        /// <summary>
        /// Uses the same argument layout and the same non-null need for dataRegion and GetDataSet()
        /// as ThrowScopeInvalidUseInsideDataRegion.
        /// </summary>
        static public void ThrowScopeInvalidReferenceToNestedDataRegion(string aggrFunc, int startCol, int endCol, DataRegion dataRegion)
        {
            throw new ExpressionParserException(
                "RDLEngine.Error.RDLObjects.Expression.ScopeInvalidReferenceToNestedDataRegion",
                aggrFunc, startCol, endCol, aggrFunc, dataRegion.DisplayName, dataRegion.GetType().Name, dataRegion.GetDataSet().DisplayName);
        }
        /// <summary>
        /// Throws RDLException rather than a parser exception, and passes only the region's runtime
        /// type name.
        /// </summary>
        static public void ThrowNoDatasetsDefinedAndUsingDataRegion(DataRegion dataRegion)
        {
            throw new RDLException(
                "RDLEngine.Error.RDLObjects.NoDatasetsDefinedAndUsingDataRegion", dataRegion.GetType().Name); 
        }
        /// <summary>
        /// Passes the key, then the token and its column range.
        /// </summary>
        static public void WriteIllegalScope(String currentToken, int startCol, int endCol)
        {
            throw new ExpressionParserException("RDLEngine.Error.RDLObjects.Expression.IllegalScope", currentToken, startCol, endCol);
        }
        static public void WriteNotRecursive(String currentToken, int startCol, int endCol)
        {
            throw new ExpressionParserException("RDLEngine.Error.RDLObjects.Expression.NotRecursive", currentToken, startCol, endCol);
        }
        static public void WriteUnknownFunction(String currentToken, int startCol, int endCol)
        {
            throw new ExpressionParserException("RDLEngine.Error.RDLObjects.Expression.UnknownFunction", currentToken, startCol, endCol);
        }
        static public void WriteUnknownClassUnknownFunction(String method, String currentToken, int startCol, int endCol)
        {
            throw new ExpressionParserException("RDLEngine.Error.RDLObjects.Expression.UnknownClassUnknownFunction", method, currentToken, startCol, endCol);
        }
        /// <summary>
        /// Passes the key, then the token and its column range.
        /// </summary>
        static public void WriteUnknownEnumeration(String currentToken, int startCol, int endCol) 
		{
            throw new ExpressionParserException("RDLEngine.Error.RDLObjects.Expression.UnknownEnumeration", currentToken, startCol, endCol);
		}
        /// <summary>
        /// The parameter description takes the token slot before the columns.
        /// </summary>
        static public void WriteParameterMismatch(String paramInfo, int startCol, int endCol)
        {
            throw new ExpressionParserException("RDLEngine.Error.RDLObjects.Expression.ParamterMismatch", paramInfo, startCol, endCol);
        }
        /// <summary>
        /// Throws RDLException rather than ExpressionParserException. The subtype is turned into
        /// text with ToString before it is passed.
        /// </summary>
        static public void WriteNewForceTypeError(ExpressionSubType Type)
        {
            throw new RDLException("RDLEngine.Error.RDLObjects.Textbox.ForceTypeError", Type.ToString());
        }
        /// <summary>
        /// Logs the name of the table that has no rows left to remove, then throws with that name
        /// as the only argument.
        /// </summary>
        static public void WriteNoMoreRowsLoggingException(string name)
        {
            LOGGER.Error(string.Format("No more rows to remove from {0}", name));
            throw new RDLException("RDLEngine.RDLObjects.Table.NoMoreRowsToRemove", name);
        }


	}
}
