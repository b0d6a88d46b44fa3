/*
 * Turns report expression text that starts with "=" into a tree of IInternalExpression nodes by
 * recursive descent over the tokens a Lexer produces. Parse resets the per-call state and
 * ParseExpr lexes the whole text at once. A chain of MatchExpr methods then runs from the loosest
 * operator (Xor) down to literals, identifiers and function calls, each calling the next tighter
 * level for its operands. Shared fields hold the token cursor, the list of report elements the
 * expression depends on, and the aggregate-argument state that defers field lookups to
 * ResolveFields. Scope arguments of aggregates are resolved against the owning report. Errors go
 * through RDLExceptionHelper.
 */
namespace TorriRa.RDL {
	using System;
	using System.IO;
	using System.Collections;
	using System.Collections.Generic;
    using TorriRa.BusinessLayer.Report;
    using TorriRa.BusinessLayer;
	/// <summary>
	/// Single-use parser state lives in instance fields, so a call to Parse must finish before the
	/// next one starts on the same instance.
	/// </summary>
	internal sealed class ExpressionParser {	
		// Contains a list of the Report Elements which are depended on by this expressions
		private List<ObjectDependency> _ObjectDependencyList;
				
		/// <summary>
		/// Classes of aggregate functions by where IsAggregateValid lets them appear; every
		/// aggregate not named in the first four members falls into OtherAggregates.
		/// </summary>
		private enum AggregateGroup {
			RunningValue,
			RowNumber,
			FirstLast,
			Previous,
			OtherAggregates
		};

		/// <summary>
		/// Stored with each field, parameter and report item dependency, and used by ResolveFields
		/// in place of a "Nothing" scope.
		/// </summary>
		private string _DefaultScope;		
		/// <summary>
		/// Filled once by ParseExpr; Peek checks the leading token without consuming it, and
		/// GetNextToken takes the rest in order.
		/// </summary>
		TokenList tokens;
		/// <summary>
		/// Current token under examination; prevToken and olderToken are the one and two tokens
		/// before it, kept for error positions.
		/// </summary>
		private ExpressionToken	curToken;   
		private ExpressionToken	prevToken;
		private ExpressionToken olderToken;
		/// <summary>
		/// True only while the arguments of an aggregate call are being parsed; there a bare
		/// Nothing becomes the text "Nothing" so it can serve as a scope name.
		/// </summary>
		private bool _InAggregate;
		/// <summary>
		/// Non-null only inside an aggregate's argument list; collects FunctionField nodes whose
		/// field was not in the current field scope, for ResolveFields to check against the
		/// aggregate's dataset.
		/// </summary>
		private List<FunctionField> _FieldResolve;
		/// <summary>
		/// Supplies FieldScope, OwnerReport and ParentElement for every name lookup; Parse must
		/// receive a non-null value before any identifier is met.
		/// </summary>
		private Expression	_Parent;
		/// <summary>
		/// Element that holds the expression; decides whether a "Nothing" scope is allowed and
		/// which scope rules apply, and is handed on to FunctionSystem.
		/// </summary>
		private IReportLink _Container;
		/// <summary>
		/// Fallback scope that ResolveAggrScope uses before trying the report's only dataset.
		/// </summary>
		private Grouping _ParentGrouping;

		internal ExpressionParser() {}

		internal List<ObjectDependency> ObjectDependencyList {
			get {
				return _ObjectDependencyList;
			}
		}

		/// <summary>
		/// Text that is null, blank or not starting with "=" after trimming becomes a
		/// ConstantNonExpression holding the raw text. For example "Total" stays a constant while
		/// "=1+2" is parsed into a tree. Every call resets the dependency list, aggregate flag and
		/// scope fields first.
		/// </summary>
		internal IInternalExpression Parse(string expression, Grouping parentGrouping, string inDefaultScope, Expression parentExpression, IReportLink container) {
			IInternalExpression	expr;
			_Parent			 = parentExpression;
			_Container	 = container;
			_DefaultScope = inDefaultScope;
			_ObjectDependencyList = new List<ObjectDependency>();
			_InAggregate = false;
			_ParentGrouping = parentGrouping;
			if (expression != null)
				expression.Trim();

			if (expression == null || expression.Trim() == "" || expression.Trim().Substring(0,1) != "=") {
				expr = new ConstantNonExpression(expression);
				return expr;
			}
			// The reader gets the untrimmed text; the lexer decides how surrounding blanks are
			// tokenized.
			expr				 = ParseExpr(new StringReader(expression), parentExpression);						 
			if (expr == null)
				expr = new ConstantNonExpression(expression);
			// The top node is linked to the owning expression so later evaluation can reach report
			// context through it.
			expr.ParentExpression = _Parent;
			return expr;
		}

		/// <summary>
		/// Lexes the whole text into tokens, then requires the first token to be "=". The first
		/// GetNextToken moves "=" into curToken and the second moves to the first real token. After
		/// the full expression is matched, any token left before EOF is reported as trailing input.
		/// </summary>
		private IInternalExpression	ParseExpr(TextReader reader, Expression parentExpression) { 
			IInternalExpression result = null;
			Lexer lex = new Lexer(reader);
			tokens = lex.Lex();
			if (tokens.Peek().Type == TokenTypes.EQUAL) {
				GetNextToken();
				GetNextToken();
				// An expression made of "=" alone ends here with a "Constant or Identifier"
				// expected error.
				if (curToken.Type == TokenTypes.EOF)   
					RDLExceptionHelper.WriteExpectedOperator("Constant or Identifier", curToken.ToString(), curToken.StartColumn, curToken.EndCol);
				MatchExprXor(out result);
			}

			// Catches leftovers such as "=1 2", where the parse stops after 1 and the 2 is
			// reported as the place where the end was expected.
			if (curToken.Type != TokenTypes.EOF)   
				RDLExceptionHelper.WriteEndExpected(curToken.ToString(), curToken.StartColumn, curToken.EndCol-2);

			result.ParentExpression = parentExpression;
			return result;
		}
	
		/// <summary>
		/// Loosest level and the entry point for the whole expression, parenthesized parts and
		/// function arguments. The loop makes Xor left-associative: "a Xor b Xor c" becomes
		/// Xor(Xor(a, b), c).
		/// </summary>
		private void MatchExprXor(out IInternalExpression result) {    
			TokenTypes			oper;
			IInternalExpression right;

			MatchExprOrOrElse(out result);
			while ((oper = curToken.Type) == TokenTypes.XOR) {
				GetNextToken();
				// An operator with nothing after it, as in "=a Xor", is reported here before the
				// operand is parsed.
				if (curToken.Type == TokenTypes.EOF)
					RDLExceptionHelper.WriteExpectedOperand(oper.ToString(), "Boolean", curToken.StartColumn, curToken.EndCol-2);
				MatchExprOrOrElse(out right);
				if (right == null)
					RDLExceptionHelper.WriteExpectedOperand(oper.ToString(), "Boolean", curToken.StartColumn, curToken.EndCol-2);

				switch (oper) {
				case TokenTypes.XOR:
					result = new FunctionLogicXor(result, right);
					break;
				}
			} // while    
		}

		/// <summary>
		/// Or and OrElse share one level and group left to right, so "a Or b OrElse c" becomes
		/// OrElse(Or(a, b), c).
		/// </summary>
		private void MatchExprOrOrElse(out IInternalExpression	result) {
			TokenTypes			oper;
			IInternalExpression right;

			MatchExprAndAndAlso(out result);
			while ((oper = curToken.Type) == TokenTypes.OR || oper == TokenTypes.ORELSE) {
				GetNextToken();
				if (curToken.Type == TokenTypes.EOF)
					RDLExceptionHelper.WriteExpectedOperand(oper.ToString(), "Boolean", curToken.StartColumn, curToken.EndCol-2);
				MatchExprAndAndAlso(out right);
				if (right == null)
					RDLExceptionHelper.WriteExpectedOperand(oper.ToString(), "Boolean", curToken.StartColumn, curToken.EndCol-2);

				switch (oper) {
				case TokenTypes.OR:
					result = new FunctionLogicOr(result, right);
					break;
				case TokenTypes.ORELSE:
					result = new FunctionLogicOrElse(result, right);
					break;
				}
			} // while    
		}

		/// <summary>
		/// And and AndAlso bind tighter than Or, so "a Or b And c" becomes Or(a, And(b, c)).
		/// </summary>
		private void MatchExprAndAndAlso(out IInternalExpression	result) {
			TokenTypes			oper;
			IInternalExpression right;
			MatchExprNot(out result);
			while ((oper = curToken.Type) == TokenTypes.AND || oper == TokenTypes.ANDALSO) {
				GetNextToken();
				if (curToken.Type == TokenTypes.EOF)
					RDLExceptionHelper.WriteExpectedOperand(oper.ToString(), "Boolean", curToken.StartColumn, curToken.EndCol-2);
				MatchExprNot(out right);
				if (right == null)
					RDLExceptionHelper.WriteExpectedOperand(oper.ToString(), "Boolean", curToken.StartColumn, curToken.EndCol-2);

				switch (oper) {
				case TokenTypes.AND:
					result = new FunctionLogicAnd(result, right);
					break;
				case TokenTypes.ANDALSO:
					result = new FunctionLogicAndAlso(result, right);
					break;
				}
			} // while    
		}

		/// <summary>
		/// Takes at most one Not prefix and applies it to a whole relational expression, so "Not a
		/// = b" becomes Not(a = b). A second Not, as in "Not Not x", reaches MatchBaseDataType as a
		/// non-identifier token and is reported there.
		/// </summary>
		private void MatchExprNot(out IInternalExpression result) {
			TokenTypes oper = curToken.Type;
			if (oper == TokenTypes.NOT) {
				GetNextToken();
			}
			if (curToken.Type == TokenTypes.EOF)
				RDLExceptionHelper.WriteExpectedOperand(oper.ToString(), "Boolean", curToken.StartColumn, curToken.EndCol-2);
			MatchExprRelationalTypeOf(out result);
			if (result == null)
				RDLExceptionHelper.WriteExpectedOperand("NOT", "Boolean", curToken.StartColumn, curToken.EndCol-2);
			if (oper == TokenTypes.NOT) {
				result = new FunctionLogicNot(result);
			}
		}

		/// <summary>
		/// Each TypeOf must be followed by an expression that parses as an Is comparison. "TypeOf x
		/// Is T" becomes a TypeOf node around Is(x, T); anything else is reported as bad TypeOf
		/// syntax. Without TypeOf the relational level is matched directly, and at EOF the result
		/// stays null so the caller reports the missing operand.
		/// </summary>
		private void MatchExprRelationalTypeOf(out IInternalExpression	result) {
			IInternalExpression expr = null;
			// Syntax: typeof(<expr> is reftype)
			while (curToken.Type == TokenTypes.TYPEOF) {
				GetNextToken();
				MatchExprRelational(out expr);
				if (expr is FunctionRelationalIs)
					expr = new FunctionRelationalTypeOf(expr);
				else
					RDLExceptionHelper.WriteBadTypeOfSyntax(expr.WriteSource(), curToken.StartColumn, curToken.EndCol-2);
			} // while    
			// A TypeOf loop that ran leaves expr set, so this branch only parses input that did
			// not start with TypeOf.
			if (expr == null && curToken.Type != TokenTypes.EOF)
				MatchExprRelational(out expr);

			result = expr;
		}

		/// <summary>
		/// All comparison operators, Like and Is share one level and group left to right, so "a
		/// &lt; b = c" becomes Equal(LessThan(a, b), c). The leading "=" of the expression was
		/// consumed in ParseExpr, so an EQUAL token here is always equality.
		/// </summary>
		private void MatchExprRelational(out IInternalExpression result) {
			TokenTypes			oper;
			IInternalExpression right;

			MatchExprShift(out result);
			while ((oper = curToken.Type) == TokenTypes.EQUAL 	 ||
					oper == TokenTypes.NOTEQUAL				 ||
					oper == TokenTypes.GREATERTHAN			 ||
					oper == TokenTypes.GREATERTHANOREQUAL	 ||
					oper == TokenTypes.LESSTHAN				 ||
					oper == TokenTypes.LESSTHANOREQUAL       ||
					oper == TokenTypes.LIKE                  ||
					oper == TokenTypes.IS)
			{  
				GetNextToken();
				MatchExprShift(out right);

				switch (oper) {
				case TokenTypes.EQUAL:
					result = new FunctionRelationalEqual(result, right);
					break;
				case TokenTypes.NOTEQUAL:
					result = new FunctionRelationalNotEqual(result, right);
					break;
				case TokenTypes.LESSTHAN:
					result = new FunctionRelationalLessThan(result, right);
					break;
				case TokenTypes.GREATERTHAN:
					result = new FunctionRelationalGreaterThan(result, right);
					break;
				case TokenTypes.LESSTHANOREQUAL:
					result = new FunctionRelationalLessThanEqual(result, right);
					break;
				case TokenTypes.GREATERTHANOREQUAL:
					result = new FunctionRelationalGreaterThanEqual(result, right);
					break;
				case TokenTypes.LIKE:
					result = new FunctionRelationalLike(result, right);
					break;
				case TokenTypes.IS:
					result = new FunctionRelationalIs(result, right);
					break;
				}
			} // while    
		}

		/// <summary>
		/// Shifts bind looser than concatenation and addition, so "1 + 2 &lt;&lt; 3" becomes
		/// ShiftLeft(Plus(1, 2), 3).
		/// </summary>
		private void MatchExprShift(out IInternalExpression	result) {
			TokenTypes			oper;
			IInternalExpression right;
			bool				allNumeric;

			MatchExprConcatenate(out result);
			while ((oper = curToken.Type) == TokenTypes.SHIFTLEFT ||	oper == TokenTypes.SHIFTRIGHT) {
				GetNextToken();
				MatchExprConcatenate(out right);
				// A side typed String is reported, as for '-'; any other type, such as Object or
				// Decimal, is converted to a number when the shift is evaluated.
				allNumeric = right.TypeCode() != System.TypeCode.String && result.TypeCode() != System.TypeCode.String;

				switch (oper) {
				case TokenTypes.SHIFTLEFT:
					if (allNumeric)
						result = new FunctionShiftLeft(result, right);
					else
						RDLExceptionHelper.WriteNumberOperator("'<<'", curToken.StartColumn, curToken.EndCol-2);
					break;
				case TokenTypes.SHIFTRIGHT:
					if (allNumeric)
						result = new FunctionShiftRight(result, right);
					else
						RDLExceptionHelper.WriteNumberOperator("'>>'", curToken.StartColumn, curToken.EndCol-2);
					break;
				} // switch
			} // while    
		}

		/// <summary>
		/// "&amp;" binds looser than "+" and "-", so "a &amp; b + c" becomes Concatenate(a, Plus(b,
		/// c)).
		/// </summary>
		private void MatchExprConcatenate(out IInternalExpression	result) {
			TokenTypes			oper;
			IInternalExpression right;

			MatchExprAddSub(out result);
			while ((oper = curToken.Type) == TokenTypes.CONCATENATE) {
				GetNextToken();
				MatchExprAddSub(out right);

				switch (oper) {
				case TokenTypes.CONCATENATE:
					result = new FunctionConcatenate(result, right);
					break;
				} // switch
			} // while    
		}

		/// <summary>
		/// The node is chosen from the static TypeCode of both operands at parse time. "1 + 2"
		/// gives FunctionPlus, "\"a\" + 1" gives FunctionConcatenate, and "\"a\" - 1" is reported
		/// because minus needs numbers. An operand typed Object takes the numeric path.
		/// </summary>
		private void MatchExprAddSub(out IInternalExpression	result) {
			TokenTypes			oper;
			IInternalExpression right;
			TypeCode leftTypeCode, rightTypeCode;
			bool containsString;

			MatchExprMod(out result);
			while ((oper = curToken.Type) == TokenTypes.PLUS || oper == TokenTypes.MINUS) {
				GetNextToken();
				MatchExprMod(out right);
				leftTypeCode = result.TypeCode();
				rightTypeCode = right.TypeCode();
				containsString = ((rightTypeCode == TypeCode.String) || (leftTypeCode == TypeCode.String));

				switch (oper) {
				case TokenTypes.PLUS:
					if (containsString)
						result = new FunctionConcatenate(result, right);
					else
						result = new FunctionPlus(result, right);
					break;
				case TokenTypes.MINUS:
					if (containsString)
						RDLExceptionHelper.WriteNumberOperator("'-'", curToken.StartColumn, curToken.EndCol-2);
					else
						result = new FunctionMinus(result, right);
					break;
				} // switch
			} // while    
		}

		/// <summary>
		/// Mod binds looser than integer division, so "a Mod b \ c" becomes Modulus(a, IntDiv(b,
		/// c)).
		/// </summary>
		private void MatchExprMod(out IInternalExpression	result) {
			TokenTypes			oper;
			IInternalExpression	right;

			MatchExprIntDiv(out result);
			while ((oper = curToken.Type) == TokenTypes.MODULUS) {
				GetNextToken();
				MatchExprIntDiv(out right);

				switch (oper) {
				case TokenTypes.MODULUS:
					result = new FunctionModulus(result, right);
					break;
				} // switch
			} // while    
		}

		/// <summary>
		/// Integer division binds looser than "*" and "/", so "a \ b * c" becomes IntDiv(a, Mult(b,
		/// c)).
		/// </summary>
		private void MatchExprIntDiv(out IInternalExpression result) {
			TokenTypes			oper;
			IInternalExpression right;

			MatchExprMultDiv(out result);
			while ((oper = curToken.Type) == TokenTypes.BACKWARDSLASH) {
				GetNextToken();
				MatchExprMultDiv(out right);

				switch (oper) {
				case TokenTypes.BACKWARDSLASH:
					result = new FunctionIntDiv(result, right);
					break;
				} // switch
			} // while    
		}

		/// <summary>
		/// "*" and "/" share one level and group left to right. A division uses FunctionDivDecimal
		/// only when both operands are statically Decimal; any other pairing, such as Decimal by
		/// Int32, uses FunctionDiv.
		/// </summary>
		private void MatchExprMultDiv(out IInternalExpression result) {
			TokenTypes			oper;
			IInternalExpression right;
			bool				mixedMath;

			MatchExprUnary(out result);
			while ((oper = curToken.Type) == TokenTypes.STAR || oper == TokenTypes.FORWARDSLASH) {
				GetNextToken();
				MatchExprUnary(out right);
				mixedMath = (right.TypeCode() == System.TypeCode.Decimal && result.TypeCode() == System.TypeCode.Decimal)? true: false;

				switch (oper) {
				case TokenTypes.FORWARDSLASH:
					if (mixedMath) {
						result = new FunctionDivDecimal(result, right);
					}
					else {
						result = new FunctionDiv(result, right);
					}
					break;
				case TokenTypes.STAR:
					result = new FunctionMult(result, right);
					break;
				} // switch
			} // while    
		}          

		/// <summary>
		/// Consumes at most one sign, then recurses while another sign follows. "--5" therefore
		/// becomes a minus node around a minus node around 5. Each level picks the integer variant
		/// when its own argument's TypeCode is Int32. Unary sits above exponent, so "-2 ^ 2"
		/// becomes Minus(Exp(2, 2)).
		/// </summary>
		private void MatchExprUnary(out IInternalExpression result) {
			IInternalExpression arg;
			TokenTypes oper = curToken.Type;
			if (oper == TokenTypes.PLUS ||
				oper == TokenTypes.MINUS) {
				GetNextToken();
			}

			if (curToken.Type == TokenTypes.PLUS || curToken.Type == TokenTypes.MINUS) {
				MatchExprUnary(out arg);
			}
			else {
				MatchExprExponent(out arg);
			}
			
			if (oper == TokenTypes.MINUS) {
				if (arg.TypeCode() == System.TypeCode.Int32) {
					result = new FunctionUnaryMinusInteger(arg);
				}
				else {
					result = new FunctionUnaryMinus(arg);
				}
			}
			else if (oper == TokenTypes.PLUS) {
				if (arg.TypeCode() == System.TypeCode.Int32) {
					result = new FunctionUnaryPlusInteger(arg);
				}
				else {
					result = new FunctionUnaryPlus(arg);
				}
			}
			else {
				result = arg;
			}

		}

		/// <summary>
		/// The power is parsed through MatchExprUnary, so "2 ^ -1" is accepted. That also makes "^"
		/// right-associative: "2 ^ 3 ^ 2" becomes Exp(2, Exp(3, 2)).
		/// </summary>
		private void MatchExprExponent(out IInternalExpression result) {
			IInternalExpression arg;
			MatchExprParen(out arg);
			if (curToken.Type == TokenTypes.EXP) {
				GetNextToken();
				IInternalExpression exp;

				MatchExprUnary(out exp);
				result = new FunctionExp(arg, exp);
			}
			else {
				result = arg;
			}
		}

		/// <summary>
		/// A parenthesis restarts the precedence chain at Xor and must be closed by ")"; the
		/// closing token is consumed whether or not the error was reported.
		/// </summary>
		private void MatchExprParen(out IInternalExpression	result) {
			if (curToken.Type == TokenTypes.LPAREN) {
				GetNextToken();
				MatchExprXor(out result);
				if (curToken.Type != TokenTypes.RPAREN) 
					RDLExceptionHelper.WriteExpectedOperator(")", curToken.ToString(), curToken.StartColumn, curToken.EndCol);
				GetNextToken();
			}
			else
				MatchBaseDataType(out result);
		}  

		/// <summary>
		/// Identifiers and calls are tried first; otherwise the current token must be a literal.
		/// TRUE and FALSE both build ConstantBoolean from the token text. An OverflowException from
		/// a constant's constructor, such as an integer literal too large to hold, is reported as
		/// an Integer overflow. The literal token is always consumed at the end.
		/// </summary>
		private void MatchBaseDataType(out IInternalExpression result) {
			if (MatchIdentifierOrFunction(out result))
				return;

			try {
				switch (curToken.Type) {
					case TokenTypes.DATETIME:
						result = new ConstantDateTime(curToken.Value);
						break;
					case TokenTypes.DOUBLE:
						result = new ConstantDouble(curToken.Value);
						break;
					case TokenTypes.FALSE:
						result = new ConstantBoolean(curToken.Value);
						break;
					case TokenTypes.INTEGER:
						result = new ConstantInteger(curToken.Value);
						break;
					case TokenTypes.QUOTE:
						result = new ConstantString(curToken.Value);
						break;
					case TokenTypes.TRUE:
						result = new ConstantBoolean(curToken.Value);
						break;
					default :
						RDLExceptionHelper.WriteExpectedOperator("Constant or Identifier", curToken.ToString(), curToken.StartColumn, curToken.EndCol);	
						break;
				}
			} catch (OverflowException) {
				RDLExceptionHelper.WriteOverflow("Integer", curToken.ToString(), curToken.StartColumn, curToken.EndCol);	
			}
			GetNextToken();
		}

		/// <summary>
		/// Reads an optional "(name)" that follows an identifier and returns the value of the token
		/// inside the parentheses. It returns null, consuming nothing, when no "(" follows. A
		/// missing value or ")" is reported with the position of the token before the cursor.
		/// </summary>
		private string GetCollectionSyntaxPart(string identifier) {
			string paramName = null;
			if (curToken.Type == TokenTypes.LPAREN) {
				GetNextToken();
				paramName = curToken.Value;
				if (curToken.Type != TokenTypes.EOF) {
					GetNextToken();
				} else {
					RDLExceptionHelper.WriteBadCollectionSyntaxParen(identifier, identifier, prevToken.StartColumn, prevToken.EndCol);	
				}
				if (curToken.Type != TokenTypes.RPAREN) {
					RDLExceptionHelper.WriteBadCollectionSyntaxParen(identifier, identifier, prevToken.StartColumn, prevToken.EndCol);	
				}
				if (curToken.Type != TokenTypes.EOF) {
					GetNextToken();
				} else {
					RDLExceptionHelper.WriteBadCollectionSyntaxParen(identifier, identifier, prevToken.StartColumn, prevToken.EndCol);	
				}
				return paramName;
			}
			return null;
		}
		
		/// <summary>
		/// Splits a dotted or "!" name into a collection, a member and an optional property.
		/// numPartsMatch counts those parts: "Sum" gives 1, "Globals!PageNumber" gives 2, and
		/// "Fields!Amount.Value" gives collection "Fields", member "Amount", property "Value" and
		/// 3. The collection then selects the node: field, parameter, report item, global, user
		/// value, Recursive/Simple marker, or otherwise a constant, identifier or call. Returns
		/// false only when the current token is not an identifier.
		/// </summary>
		private bool MatchIdentifierOrFunction(out IInternalExpression result) {
			IInternalExpression		result0				 = null;
			string					collectionName, partsToMatch, methodName;
			string					parm0 = null;
			result				 = null;
			
			if (curToken.Type != TokenTypes.IDENTIFIER)
				return false;    
			string fullName = curToken.Value;
 
			methodName			 = curToken.Value;
			GetNextToken();
			int numPartsMatch    = 1;  //number of parts of the name matching our patterns
			char[] delimiters = {'!', '.'};
			// A delimiter at index 0 is treated the same as none, so the whole text stays the
			// collection name.
			int delimIndex = methodName.IndexOfAny(delimiters);
			// Handle GLOBALS, USER specially. The next character should either be '.', or '(' ending the identifier.
			if (delimIndex <= 0) {
				collectionName = methodName;
				if (collectionName.ToLower() == "globals" || collectionName.ToLower() == "user") {
					methodName = GetCollectionSyntaxPart(methodName);
					// methodName now holds what GetCollectionSyntaxPart returned: the
					// parenthesized name, or null when no "(" followed.
					if (collectionName != methodName) {
						numPartsMatch = 2;  
					}
				}
			} else {
				collectionName = methodName.Substring(0, delimIndex);
				if (collectionName.ToLower() == "fields" || 
					collectionName.ToLower() == "parameters" || 
					collectionName.ToLower() == "reportitems") {
					// Fields, Parameters and ReportItems must use "!" after the collection, so
					// "Fields.Amount" is reported.
					if (methodName.Substring(delimIndex, 1) == ".") {
						RDLExceptionHelper.WriteBadCollectionSyntax(collectionName, methodName, prevToken.StartColumn, prevToken.EndCol);	
					}
				}
				methodName = methodName.Substring(delimIndex + 1);
				delimIndex = methodName.IndexOfAny(delimiters);
				if (delimIndex <= 0) {
					numPartsMatch = 2;
					parm0 = null;
					// for globals, the next token must be "item"
					if (collectionName.ToLower() == "globals" || collectionName.ToLower() == "user") {
						// The "Globals.Item(name)" form replaces the member with the name inside
						// the parentheses.
						if (methodName.ToLower() == "item") {
							methodName = GetCollectionSyntaxPart(methodName);
						}
					} 
					else if (collectionName.ToLower() == "fields" || 
						collectionName.ToLower() == "parameters" || 
						collectionName.ToLower() == "reportitems") {
						// For "Fields!Amount(x)" the parenthesized part becomes the property; with
						// no parentheses parm0 is null.
						parm0 = GetCollectionSyntaxPart(methodName);
						if (parm0 != methodName) {
							numPartsMatch = 3;
						}
					}
				} else {
					// With a third part, the text after the second delimiter becomes the property,
					// so "Fields!A.B.C" gives member "A" and property "B.C".
					numPartsMatch = 3;
					parm0 = methodName.Substring(delimIndex + 1);
					methodName = methodName.Substring(0, delimIndex);
					if (methodName.IndexOfAny(delimiters) > 0) {
						RDLExceptionHelper.WriteBadSyntax(collectionName, methodName, prevToken.StartColumn, prevToken.EndCol);	
					}
					
					// The ".Properties(name)" form replaces the property with the name inside the
					// parentheses.
					if (((collectionName.ToLower() == "fields" || 
						collectionName.ToLower() == "parameters" || 
						collectionName.ToLower() == "reportitems")) && parm0.ToLower() == "properties") {
						parm0 = GetCollectionSyntaxPart(methodName);
					} 
				} 
			}
			switch (collectionName.ToLower()) {
				case "fields": {
					// Looked up by member name in the field scope of the owning expression.
					Field	field = (Field) _Parent.FieldScope[methodName];
					// A missing field is an error only outside an aggregate's arguments; inside
					// them the check waits for ResolveFields, which knows the aggregate's dataset.
					if (field == null && _FieldResolve == null)
						RDLExceptionHelper.WriteFieldNotFound("Field", methodName, prevToken.StartColumn, prevToken.EndCol);
					// A null property counts as valid and means the default property.
					if (IsFieldProperty(parm0)) {
						if (field == null) { // if we are in aggregates and not yet resolvable
							// A FunctionField built from the name alone is queued, so
							// ResolveFields can check it once the scope argument has been parsed.
							result = new FunctionField(methodName, parm0);
							_FieldResolve.Add((FunctionField) result);
						}
						else {
							_ObjectDependencyList.Add(new ObjectDependency(ReportElementType.Field, methodName, _DefaultScope));
							result = new FunctionField(field, parm0);
						}
					}
					else 
						RDLExceptionHelper.WriteFieldNotSupported(methodName, "'Value', 'IsMissing'", prevToken.StartColumn, prevToken.EndCol);
					return true;
				} // case Fields
				case "parameters": {
					ReportParameter parm = null;
					int valPosition = -1;
            try
            {
              // Matches parameter names exactly, with case, and keeps the last match if several
              // share a name.
              foreach (ReportParameter p in _Parent.OwnerReport.ReportParameters)
              {
                if (p.Name == methodName)
                {
                  parm = p;
                }
              }
            }
            catch (KeyNotFoundException)
            {
              RDLExceptionHelper.WriteReportParameterNotFound(methodName, curToken.StartColumn, curToken.EndCol);
            }
						if (parm == null)
							RDLExceptionHelper.WriteReportParameterNotFound(methodName, curToken.StartColumn, curToken.EndCol);
						// An optional "(n)" after the parameter selects a value position; without
						// it valPosition stays -1.
						if (curToken.Type == TokenTypes.LPAREN) {
							GetNextToken();
							if (curToken.Type == TokenTypes.INTEGER) {
								valPosition = Convert.ToInt32(curToken.Value);
								// Position n needs at least n+1 listed valid values, so
								// Parameters!P(2) needs three. A parameter whose valid values come
								// from a dataset reference is accepted at any position.
								bool hasValidValues = parm.HasValidValues && parm.ValidValues.ParameterValues != null && !(parm.ValidValues.ParameterValues.Count < valPosition+1);
								bool hasDataSetReference = parm.HasValidValues && parm.ValidValues.DataSetReference != null;
								if (!hasValidValues && !hasDataSetReference) 
									RDLExceptionHelper.WriteReportParameterNotFound(methodName, curToken.StartColumn, curToken.EndCol);
								GetNextToken();
								if (curToken.Type != TokenTypes.RPAREN)
									RDLExceptionHelper.WriteReportParameterNotFound(methodName, curToken.StartColumn, curToken.EndCol);
								else GetNextToken();
							} else {
								RDLExceptionHelper.WriteReportParameterNotFound(methodName, curToken.StartColumn, curToken.EndCol);
							}
						}


						// A null property is accepted, as are Value, Label, Count and
						// IsMultiValue.
						if (IsParameterProperty(parm0)) {
							result = new FunctionReportParameter(parm, parm0, valPosition);
							_ObjectDependencyList.Add(new ObjectDependency(ReportElementType.ReportParameter, methodName, _DefaultScope));}
						else 
							RDLExceptionHelper.WriteReportParameterNotSupported(methodName, "'Value' and 'Label'", curToken.StartColumn, curToken.EndCol);
						return true;
				} // case Parameters
				case "reportitems": {
					// Only the Value property, or none, may follow a report item name.
					if (parm0 != null && parm0.ToLower() != "value")
						RDLExceptionHelper.WriteReportItemNotSupported(methodName, "'Value'", curToken.StartColumn, curToken.EndCol);
					Textbox	textbox = null;
					try {
						// The cast requires the named report item to be a Textbox.
						textbox = (Textbox) _Parent.OwnerReport.ReportItemsDict[methodName];
						// Rejects a textbox that refers back, directly or through others, to the
						// textbox owning this expression.
						if (_Parent.ParentElement is Textbox && RDLUtil.IsCyclicReferencing(textbox, ((Textbox) _Parent.ParentElement).Name))
							RDLExceptionHelper.WriteCyclicReferencing(methodName);

						// Placement rules in IsReportItemValidScope decide whether this textbox
						// may read the referenced one.
						if (!IsReportItemValidScope(textbox))
							RDLExceptionHelper.WriteInvalidGroupingScope(methodName);
						if (textbox == null)
							RDLExceptionHelper.WriteFieldNotFound("ReportItem", methodName, curToken.StartColumn, curToken.EndCol);
					} catch (KeyNotFoundException) {					
						RDLExceptionHelper.WriteFieldNotFound("ReportItem", methodName, curToken.StartColumn, curToken.EndCol);
					}
					result = new FunctionTextbox(textbox);
					_ObjectDependencyList.Add(new ObjectDependency(ReportElementType.ReportItem, methodName, _DefaultScope));
					return true;
				} // case ReportItems
				case "globals": {
					if (methodName == null)
						RDLExceptionHelper.WriteFieldNotFound("Globals", methodName, curToken.StartColumn, curToken.EndCol);
					// Dotted spellings such as "Globals.pagenumber" are put into the casing the
					// dictionary keys use.
					methodName = GlobalCaseSensitivityResolve(methodName, fullName);
					// The entry stored in GlobalsDict is itself returned as the node for this
					// name.
					result0 = (IInternalExpression) _Parent.OwnerReport.GlobalsDict[methodName];
					if (result0 == null)
						RDLExceptionHelper.WriteFieldNotFound("Globals", methodName, curToken.StartColumn, curToken.EndCol);
					// The only property accepted on a global is the exact text "toString()".
					if (parm0 != null && parm0 != "toString()")
						RDLExceptionHelper.WriteFieldNotSupported("Globals", methodName, curToken.StartColumn, curToken.EndCol);			
					result = result0;
					return true;
				} // case Globals
				case "user": {
					// Same casing rule as for globals, limited to UserID; a null name leads to the
					// not-found report below.
					methodName = UserCaseSensitivityResolve(methodName, fullName);
					if (methodName == null) {
						result0 = null;
					} else {
						result0 = (IInternalExpression) _Parent.OwnerReport.UserDict[methodName];
					}
					if (result0 == null)
						RDLExceptionHelper.WriteFieldNotFound("User variable", methodName,                        curToken.StartColumn, curToken.EndCol);
					if (parm0 != null && parm0 != "toString()")
						RDLExceptionHelper.WriteFieldNotSupported("User", methodName, curToken.StartColumn, curToken.EndCol);			
					result = result0;
					return true;
				} //case User
				// Recursive and Simple become markers that ResolveAggrScope accepts as the
				// argument after an aggregate's scope.
				case "recursive": {
					result = new Recursive(RecursiveEnum.Recursive);
					return true;
				} // case Recursive
				case "simple": {
					result = new Recursive(RecursiveEnum.Simple);
					return true;
				}
				default: {
					// Without "(" the name is a constant, a member lookup or a bare aggregate
					// name.
					if (curToken.Type != TokenTypes.LPAREN) {
						if (methodName.ToLower() == "nothing") {
							// Inside aggregate arguments Nothing is kept as the text "Nothing" so
							// it can name the default scope; elsewhere it is the null value.
							if (_InAggregate) {
								result = new ConstantString(methodName);
							} else {
								result = new FunctionNothing();
							}
							return true;
						}
						// Non-aggregate names go to ResolveMethodCall with no argument list.
						if (!IsAggregate(methodName)) {
							result = ResolveMethodCall(fullName, null);
							return true;
						}
						// A bare aggregate name becomes an Identifier; this is how the function
						// name given as RunningValue's second argument arrives.
						result = new Identifier(methodName);
						return true;
					}
					// Consumes "(" so the argument loop starts at the first argument or at ")".
					GetNextToken();

					// Possible function
					{
						int argCount = 0;
						// Aggregates placed where IsAggregateValid forbids them, such as
						// RunningValue in a page header, are reported here.
						if (!IsAggregateValid(methodName, _Parent.ParentElement))
							RDLExceptionHelper.WriteAggregateErrorsGroups(methodName, _Parent.ParentElement.ToString(), curToken.StartColumn, curToken.EndCol);
						{
							bool aggr = IsAggregate(methodName);
							// Nested aggregates such as Sum(Count(x)) or Sum(Len(Count(x))) are
							// reported.
							if (_FieldResolve != null) {
								if (aggr)
									RDLExceptionHelper.WriteAggregateErrorsGroups(methodName, _Parent.ParentElement.ToString(), curToken.StartColumn, curToken.EndCol);
							} 
							// _InAggregate holds only for the aggregate's own arguments, where
							// Nothing is a scope; it is put back after a call inside them.
							bool inAggregate = _InAggregate;
							_InAggregate = aggr;
							// A fresh list per aggregate call gathers only the field references
							// deferred within its own arguments.
							if (aggr) 
								_FieldResolve = new List<FunctionField>();
							{
								List<IInternalExpression> parms = new List<IInternalExpression>();
								// Each argument is a full expression; ")" ends the list, and every
								// argument after the first must be preceded by a comma.
								// "Sum(Fields!A.Value, \"Group1\")" gives two arguments, and "f()"
								// gives none.
								while (true) {
									if (curToken.Type == TokenTypes.RPAREN) {
										GetNextToken();
										break;
									}							
									if (argCount != 0) {
										if (curToken.Type == TokenTypes.COMMA)
											GetNextToken();
										else
											RDLExceptionHelper.WriteInvalidFunction(curToken.ToString(), curToken.StartColumn, curToken.EndCol);
									} // if != 0
									MatchExprXor(out result0);
									if (result0 == null)
										RDLExceptionHelper.WriteExpectedOperator("',' or ')'", curToken.ToString(), curToken.StartColumn, curToken.EndCol);
									parms.Add(result0);
									argCount++;
								} // while true
							
								// need to resolve field references
								if (aggr) {
									// Deferred fields are checked before the list is cleared,
									// using the scope argument just parsed.
									ResolveFields(methodName, _FieldResolve, parms);
									_FieldResolve = null;
								}
								// Restoring the saved flag lets an enclosing aggregate's argument
								// list keep treating Nothing as a scope after this call ends.
								_InAggregate = inAggregate;

								{
									IInternalExpression[] fnParms = new IInternalExpression[argCount];
									{
										for (int i = 0; i < argCount; i++) {
											fnParms[i] = parms[i];
										} // for
										{
											// Names with a collection or class part, such as
											// "Math.Round(x)", go to ResolveMethodCall even when
											// the last part spells an aggregate.
											if (numPartsMatch != 1) {
												result = ResolveMethodCall(fullName, fnParms);
												return true;
											}
											switch (methodName.ToLower()) {
												// Sum takes the value first and an optional scope
												// second. LevelCheck is false only when a trailing
												// Simple follows the scope, so "Sum(x, \"G\",
												// Simple)" clears it while Recursive or no third
												// argument leaves it true.
												case "sum": {
													if (fnParms.Length == 0)
														RDLExceptionHelper.WriteFunctionRules("Sum Function requires at least 1 argument", prevToken.StartColumn, prevToken.EndCol);
													object dataregion2;
													bool bLevelCheck;
													dataregion2 = ResolveAggrScope(methodName.ToLower(), fnParms, 2, out bLevelCheck);
													result = new FunctionAggrSum(fnParms[0], dataregion2);
													((FunctionAggrSum) result).LevelCheck = bLevelCheck;
													break;
												}
												// Same argument layout and LevelCheck rule as Sum.
												case "avg": {
													if (fnParms.Length == 0) 
														RDLExceptionHelper.WriteFunctionRules("Avg Function requires at least 1 argument", prevToken.StartColumn, prevToken.EndCol);
													object dataregion2; 
													bool bLevelCheck;
													dataregion2 = ResolveAggrScope(methodName.ToLower(), fnParms, 2, out bLevelCheck);							
													result = new FunctionAggrAvg(fnParms[0], dataregion2);
													((FunctionAggrAvg) result).LevelCheck = bLevelCheck;
													break;
												}
												// Same argument layout and LevelCheck rule as Sum.
												case "min": {
													if (fnParms.Length == 0)
														RDLExceptionHelper.WriteFunctionRules("Min Function requires at least 1 argument", prevToken.StartColumn, prevToken.EndCol);
													object dataregion2;
													bool bLevelCheck;
													dataregion2 = ResolveAggrScope(methodName.ToLower(), fnParms, 2, out bLevelCheck);
													result = new FunctionAggrMin(fnParms[0], dataregion2);
													((FunctionAggrMin) result).LevelCheck = bLevelCheck;
													break;
												}	
												// Same argument layout and LevelCheck rule as Sum.
												case "max": {
													if (fnParms.Length == 0)
														RDLExceptionHelper.WriteFunctionRules("Max Function requires at least 1 argument", prevToken.StartColumn, prevToken.EndCol);
													object dataregion2;
													bool bLevelCheck;
													dataregion2 = ResolveAggrScope(methodName.ToLower(), fnParms, 2, out bLevelCheck);
													result = new FunctionAggrMax(fnParms[0], dataregion2);
													((FunctionAggrMax) result).LevelCheck = bLevelCheck;
													break;
												}	
												// First takes the same value and scope arguments as
												// Sum, but sets no LevelCheck, and ResolveAggrScope
												// rejects a Recursive option for it.
												case "first": {
													if (fnParms.Length == 0)
														RDLExceptionHelper.WriteFunctionRules("First Function requires at least 1 argument", prevToken.StartColumn, prevToken.EndCol);
													object dataregion2;
													bool bLevelCheck;
													dataregion2 = ResolveAggrScope(methodName.ToLower(), fnParms, 2, out bLevelCheck);
													result = new FunctionAggrFirst(fnParms[0], dataregion2);
													break;
												}	
												// Same as First.
												case "last": {
													if (fnParms.Length == 0)
														RDLExceptionHelper.WriteFunctionRules("Last Function requires at least 1 argument", prevToken.StartColumn, prevToken.EndCol);
													object dataregion2;
													bool bLevelCheck;
													dataregion2 = ResolveAggrScope(methodName.ToLower(), fnParms, 2, out bLevelCheck);
													result =new FunctionAggrLast(fnParms[0], dataregion2);
													break;
												}
												// Same argument layout and LevelCheck rule as Sum.
												case "count": {
													if (fnParms.Length == 0)
														RDLExceptionHelper.WriteFunctionRules("Count Function requires at least 1 argument", prevToken.StartColumn, prevToken.EndCol);
													object dataregion2;
													bool bLevelCheck;
													dataregion2 = ResolveAggrScope(methodName.ToLower(), fnParms, 2, out bLevelCheck);
													result = new FunctionAggrCount(fnParms[0], dataregion2);
													((FunctionAggrCount) result).LevelCheck = bLevelCheck;
													break;
												}
												// Same argument layout and LevelCheck rule as Sum.
												case "countdistinct": {
													if (fnParms.Length == 0)
														RDLExceptionHelper.WriteFunctionRules("CountDistinct Function requires at least 1 argument", prevToken.StartColumn, prevToken.EndCol);
													object dataregion2;
													bool bLevelCheck;
													dataregion2 = ResolveAggrScope(methodName.ToLower(), fnParms, 2, out bLevelCheck);
													result = new FunctionAggrCountDistinct(fnParms[0], dataregion2);
													((FunctionAggrCountDistinct) result).LevelCheck = bLevelCheck;
													break;
												}
												// CountRows takes no value, so its optional scope is
												// the first argument.
												case "countrows": {
													object dataregion;
													bool bLevelCheck;
													dataregion = ResolveAggrScope(methodName.ToLower(), fnParms, 1, out bLevelCheck);
													result = new FunctionAggrCountRows(dataregion);
													((FunctionAggrCountRows) result).LevelCheck = bLevelCheck;
													break;
												}
												// RowNumber's optional scope is its first argument
												// and must name a containing grouping or data
												// region.
												case "rownumber": {
													object dataregion;
													dataregion = ResolveRunningValueScope(methodName.ToLower(), fnParms, 1);
													result = new FunctionAggrRowNumber(dataregion);
													break;
												}
												// RunningValue takes the value, an aggregate name as
												// a bare identifier, and an optional third argument
												// naming a containing grouping or data region. For
												// example "RunningValue(Fields!A.Value, Sum,
												// \"G1\")" passes "Sum" as text.
												case "runningvalue": {
													if (fnParms.Length < 2  || fnParms.Length > 3)
														RDLExceptionHelper.WriteFunctionRules("RunningValue takes 2 or 3 arguments", prevToken.StartColumn, prevToken.EndCol);				
													if (!(fnParms[1] is Identifier)) 
														RDLExceptionHelper.WriteFunctionRules("RunningValue 'Function argument is invalid", prevToken.StartColumn, prevToken.EndCol);


													string	innerFunction	 = fnParms[1].WriteSource();
													object	dataregion;
													dataregion = ResolveRunningValueScope(methodName.ToLower(), fnParms, 3);							
													// Every accepted inner name builds the same node
													// type; only names outside this list are reported as
													// unsupported.
													switch (innerFunction.ToLower()) {
														case "sum":
															result = new FunctionAggrRunningValue(fnParms[0], innerFunction, dataregion);
															break;
														case "avg":
															result = new FunctionAggrRunningValue(fnParms[0], innerFunction, dataregion);
															break;
														case "max":
															result = new FunctionAggrRunningValue(fnParms[0], innerFunction, dataregion);
															break;
														case "min":
															result = new FunctionAggrRunningValue(fnParms[0], innerFunction, dataregion);
															break;
														case "count":
															result = new FunctionAggrRunningValue(fnParms[0], innerFunction, dataregion);
															break;
														case "countdistinct":
															result = new FunctionAggrRunningValue(fnParms[0], innerFunction, dataregion);
															break;
														case "stdev":
															result = new FunctionAggrRunningValue(fnParms[0], innerFunction, dataregion);
															break;
														case "stdevp":
															result = new FunctionAggrRunningValue(fnParms[0], innerFunction, dataregion);
															break;
														case "var":
															result = new FunctionAggrRunningValue(fnParms[0], innerFunction, dataregion);
															break;
														case "varp":
															result = new FunctionAggrRunningValue(fnParms[0], innerFunction, dataregion);
															break;
														case "first":
															result = new FunctionAggrRunningValue(fnParms[0], innerFunction, dataregion);
															break;
														case "last":
															result = new FunctionAggrRunningValue(fnParms[0], innerFunction, dataregion);
															break;
														case "previous":
															result = new FunctionAggrRunningValue(fnParms[0], innerFunction, dataregion);
															break;
														default:
															RDLExceptionHelper.WriteFunctionNotSupported("RunningValue Function", innerFunction, prevToken.StartColumn, prevToken.EndCol);			
															break;
													}
													break;
												}
												// Same argument layout and LevelCheck rule as Sum.
												case "stdev": {
													if (fnParms.Length == 0)
														RDLExceptionHelper.WriteFunctionRules("StDev Function requires at least 1 argument", prevToken.StartColumn, prevToken.EndCol);
													object dataregion2;
													bool bLevelCheck;
													dataregion2 = ResolveAggrScope(methodName.ToLower(), fnParms, 2, out bLevelCheck);
													result = new FunctionAggrStdev(fnParms[0], dataregion2);
													((FunctionAggrStdev) result).LevelCheck = bLevelCheck;
													break;
												}	
												// Same argument layout and LevelCheck rule as Sum.
												case "stdevp": {
													if (fnParms.Length == 0)
														RDLExceptionHelper.WriteFunctionRules("StDevP Function requires at least 1 argument", prevToken.StartColumn, prevToken.EndCol);
													object dataregion2;
													bool bLevelCheck;
													dataregion2 = ResolveAggrScope(methodName.ToLower(), fnParms, 2, out bLevelCheck);
													result = new FunctionAggrStdevp(fnParms[0], dataregion2);
													((FunctionAggrStdevp) result).LevelCheck = bLevelCheck;
													break;
												}
												// Same argument layout and LevelCheck rule as Sum.
												case "var": {
													if (fnParms.Length == 0)
														RDLExceptionHelper.WriteFunctionRules("Var Function requires at least 1 argument", prevToken.StartColumn, prevToken.EndCol);
													object dataregion2;
													bool bLevelCheck;
													dataregion2 = ResolveAggrScope(methodName.ToLower(), fnParms, 2, out bLevelCheck);
													result = new FunctionAggrVar(fnParms[0], dataregion2);
													((FunctionAggrVar) result).LevelCheck = bLevelCheck;
													break;
												}	
												// Same argument layout and LevelCheck rule as Sum.
												case "varp": {
													if (fnParms.Length == 0)
														RDLExceptionHelper.WriteFunctionRules("VarP Function requires at least 1 argument", prevToken.StartColumn, prevToken.EndCol);
													object dataregion2;
													bool bLevelCheck;
													dataregion2 = ResolveAggrScope(methodName.ToLower(), fnParms, 2, out bLevelCheck);
													result = new FunctionAggrVarp(fnParms[0], dataregion2);
													((FunctionAggrVarp) result).LevelCheck = bLevelCheck;
													break;
												}
												// Previous may not take a scope: ResolveAggrScope
												// reports any second argument given to it.
												case "previous": {
													if (fnParms.Length == 0)
														RDLExceptionHelper.WriteFunctionRules("Previous Function requires at least 1 argument", prevToken.StartColumn, prevToken.EndCol);
													object dataregion2;
													bool bLevelCheck;
													dataregion2 = ResolveAggrScope(methodName.ToLower(), fnParms, 2, out bLevelCheck);
													result = new FunctionAggrPrev(fnParms[0], dataregion2);
													break;
												}
												// Takes the value and optional scope like Sum, with
												// no LevelCheck.
												case "aggregate": {
													if (fnParms.Length == 0)
														RDLExceptionHelper.WriteFunctionRules("Aggregate Function requires at least 1 argument", prevToken.StartColumn, prevToken.EndCol);
													object dataregion2;
													bool bLevelCheck;
													dataregion2 = ResolveAggrScope(methodName.ToLower(), fnParms, 2, out bLevelCheck);
													result = new FunctionAggrAggregate(fnParms[0], dataregion2);
													break;
												}
												// Level's optional scope is its first argument;
												// unlike the others, "Nothing" stays allowed for it
												// in the body and page sections.
												case "level": {
													object	dataregion;
													bool    bLevelCheck;
													dataregion = ResolveAggrScope(methodName.ToLower(), fnParms, 1, out bLevelCheck);
													result = new FunctionAggrLevel(dataregion);
													break;
												}
												// Exactly one argument, resolved as a scope.
												case "inscope": {
													if (fnParms.Length != 1)
														RDLExceptionHelper.WriteFunctionRules("InScope function requires 1 argument.", prevToken.StartColumn, prevToken.EndCol);
													object	dataregion;
													bool	bLevelCheck;
													dataregion = ResolveAggrScope(methodName.ToLower(), fnParms, 1, out bLevelCheck);
													result = new FunctionAggrInScope(dataregion);
													break;
												}
												// Takes no arguments.
												case "createdrillthroughcontext": {
													if (fnParms.Length != 0)
														RDLExceptionHelper.WriteFunctionRules("CreateDrillthroughContext function takes no arguments.", prevToken.StartColumn, prevToken.EndCol);
													result = new CreateDrillthroughContext();
													break;
												}
												// Any other single-part name, such as "Len(x)", is
												// resolved as a system or embedded-code call with
												// the parsed arguments.
												default: {
													result = ResolveMethodCall(fullName, fnParms);
													break;
												}
											} // switch
											return true;
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Shifts the three-token window one step: curToken moves to prevToken, prevToken to
		/// olderToken, and the next lexed token becomes current.
		/// </summary>
		private void GetNextToken() {
			// error reporting uses olderToken to give more specific information about syntax errors.
			olderToken = prevToken;
			prevToken = curToken;
			curToken = tokens.Extract();
		}

		/// <summary>
		/// Checks fields deferred inside an aggregate's arguments against the dataset that the
		/// aggregate's scope selects. The scope argument is used only when the argument count
		/// equals its position: 1 for CountRows, 2 for the others. With any other count, the
		/// report's only dataset is used. Each deferred name must then match a field of that
		/// dataset exactly.
		/// </summary>
		private void ResolveFields(string aggr, List<FunctionField> fieldParms, List<IInternalExpression> parms) {
			if (fieldParms == null || fieldParms.Count == 0)
				return;

			int scopeParmIndex = (aggr.ToLower() == "countrows")? 1: 2;
			DataSet ds;
			object scopeParm;
			if (parms.Count == scopeParmIndex) {
				string dsName = null;
				string scopeValue = null;
				IInternalExpression v = parms[scopeParmIndex - 1];
				// The scope must be a string constant; its source form keeps the quotes, so
				// "\"DS1\"" is cut to DS1.
				if (v is ConstantString) {
					scopeValue = v.WriteSource();
					scopeValue = scopeValue.Substring(1, scopeValue.Length - 2);
				}
				if (scopeValue == null)
					RDLExceptionHelper.WriteFunctionConstant(aggr, curToken.StartColumn, curToken.EndCol);

				// replace the scope parm with the appropriate dataset name
				if (scopeValue.ToLower() == "nothing") {
					scopeValue = _DefaultScope;
				} 
				// An empty scope name is reported unless the aggregate is Level.
				if (scopeValue == "" && aggr.ToLower() != "level") {
					RDLExceptionHelper.WriteNothingNotAllowed(aggr, curToken.StartColumn, curToken.EndCol);
				}
                try
                {
          // A name absent from the aggregate-scope dictionary gives a null scope and is not an
          // error by itself.
          scopeParm = _Parent.OwnerReport.ReportItemsAggrDict[scopeValue];
                }
        catch
        {
          scopeParm = null;
        }
				
				// The scope object, grouping, data region or dataset, is mapped to its dataset
				// name, which must name a dataset of the report.
				dsName = RDLUtil.GetDataSetNameFromScope(scopeParm, _Parent);
				try {
					ds = _Parent.OwnerReport.DataSets[dsName];
				} catch {
					ds = null;
				}
				if (ds == null)  {
					RDLExceptionHelper.WriteScopeReference(dsName, "does not reference a known dataset", curToken.StartColumn, curToken.EndCol);
				}
			} else {
				// With no scope argument, only a report with exactly one dataset can resolve the
				// fields; any other count is reported.
				if (_Parent.OwnerReport.DataSets != null && _Parent.OwnerReport.DataSets.Count == 1) {
          ds = _Parent.OwnerReport.DataSets[0];
				} else {
					ds = null;
				}

				if (ds == null) {
					RDLExceptionHelper.WriteScopeAggregate(aggr, curToken.StartColumn, curToken.EndCol);
				}
			} // if
			// Only fields that were absent from the field scope at parse time are checked here.
			foreach (FunctionField ff in fieldParms) {
				if (ff.Fld == null) {
					bool found = false;
					if (ds.Fields.Count != 0) {
						for (int i = 0; i < ds.Fields.Count; i++) {
							if (ds.Fields[i].Name == ff.Name) {
								found = true;
							}
						} // for
					} // if
					if (!found)
						RDLExceptionHelper.WriteFieldNotFound("Field", ff.Name, prevToken.StartColumn, prevToken.EndCol);
				} // if ff.Fld == null
			}
		}

		/// <summary>
		/// Applies only to dotted names, such as "Globals.totalpages", and rewrites five known
		/// globals to their canonical casing. "!" forms, whose full name has no '.', pass through
		/// unchanged.
		/// </summary>
		private string GlobalCaseSensitivityResolve(string methodName, string fullName) {
			if (fullName == null || methodName == null)
				return methodName;
			if ((fullName.IndexOf('.') != -1)	 && methodName.ToLower() == "pagenumber")
				methodName = "PageNumber";
			if ((fullName.IndexOf('.') != -1)    && methodName.ToLower() == "totalpages")
				methodName = "TotalPages";
			if ((fullName.IndexOf('.') != -1)    && methodName.ToLower() == "executiontime")
				methodName = "ExecutionTime";
			if ((fullName.IndexOf('.') != -1)    && methodName.ToLower() == "reportfolder")
				methodName = "ReportFolder";
			if ((fullName.IndexOf('.') != -1)    && methodName.ToLower() == "reportname")
				methodName = "ReportName";
			return methodName;
		}

		/// <summary>
		/// Same rule as for globals, for UserID only.
		/// </summary>
		private string UserCaseSensitivityResolve(string methodName, string fullName) {
			if (fullName == null || methodName == null)
				return methodName;
			if ((fullName.IndexOf('.') != -1)    && methodName.ToLower() == "userid")
				methodName = "UserID";
			return methodName;
		}

		/// <summary>
		/// Removes one leading and one trailing double quote, each independently, so "\"G1\""
		/// becomes G1.
		/// </summary>
		private string RemoveQuotes(string inputString) {
			if (inputString.StartsWith("\"")) inputString = inputString.Substring(1, inputString.Length-1);
			if (inputString.EndsWith("\"")) inputString = inputString.Substring(0, inputString.Length-1);
			return inputString;
		}

		/// <summary>
		/// Scope argument at the 1-based indexOfScope, used by RowNumber and RunningValue. A name
		/// is resolved by walking up from the expression's element: at each level a grouping match
		/// is tried first, then a data region with that name. Only containing scopes are found that
		/// way; none found is reported. "Nothing" is refused in the body and page sections and
		/// returned as text elsewhere. With no scope argument the result is null and no dependency
		/// is recorded.
		/// </summary>
		private object ResolveRunningValueScope(string aggrFunction, IInternalExpression[] parms, int indexOfScope) {
			// Syntax: RunningValue(<expr>, <aggrFunction>, <scope>)
			object scopeParm = null;
			if (parms.Length >= indexOfScope) {
				string scopeChoice = parms[indexOfScope-1].WriteSource();
				scopeChoice = RemoveQuotes(scopeChoice);
				if (scopeChoice.ToLower() != "nothing" && scopeChoice != null) {
					IReportLink	r = _Parent.ParentElement;
                      while (r != null)
                      {
                        scopeParm = RDLUtil.IsScopeInGrouping(r, scopeChoice);
                        if (scopeParm != null)
                        {
                          r = null;
                        }
                        else if (r is DataRegion && ((DataRegion)r).Name == scopeChoice)
                        {
                          scopeParm = (DataRegion)r;
                          r = null;
                        }
                        else
                        {
                          r = r.ParentElement;
                        }
                      }
                      if (scopeParm == null)
                      {
                        RDLExceptionHelper.WriteScopeReference(scopeChoice, "is not a valid Grouping or DataRegion name for " + aggrFunction + ".\nOnly containing DataRegions or Groupings may be used as scope.", olderToken.StartColumn, (short)(olderToken.EndCol-2));
                      }
				} else if (scopeChoice.ToLower() == "nothing") {
					if (_Container is Body || _Container is PageFooter || _Container is PageHeader) 
						RDLExceptionHelper.WriteNothingNotAllowed(scopeChoice, olderToken.StartColumn, (short) (olderToken.EndCol-2));
					else 
						scopeParm = "Nothing";
				}
			}
			// A grouping records itself and the dataset of its innermost data region; a data
			// region or dataset records its dataset.
			if(scopeParm == null) {
				return scopeParm;
			} else if (scopeParm is Grouping) {
				_ObjectDependencyList.Add(new ObjectDependency(ReportElementType.Grouping, ((Grouping) scopeParm).Name, null));		
				_ObjectDependencyList.Add(new ObjectDependency(ReportElementType.DataSet, RDLUtil.InnerMostDataRegion((Grouping) scopeParm).DataSetName, null));		
			} else if (scopeParm is DataRegion) {
				_ObjectDependencyList.Add(new ObjectDependency(ReportElementType.DataSet, ((DataRegion) scopeParm).DataSetName, null));		
			} else if (scopeParm is DataSet) {
				_ObjectDependencyList.Add(new ObjectDependency(ReportElementType.DataSet, ((DataSet) scopeParm).Name, null));		
			}
			return scopeParm;
		}

		/// <summary>
		/// Resolves an aggregate's optional scope argument, at 1-based indexOfScope, to a scope
		/// object. The result is an element from ReportItemsAggrDict, the text "Nothing", a
		/// fallback grouping or dataset, or null when no scope is given. It also reads the optional
		/// Recursive/Simple argument after the scope, and sets bSimple false only for Simple.
		/// </summary>
		private object ResolveAggrScope(string aggrFunction, IInternalExpression[] parms, int indexOfScope, out bool bSimple) {
			object	scopeParm = null;
			bool	scopeSet  = false;
			bSimple = true;
			if (parms.Length >= indexOfScope) {
				// Recursive or Simple in the scope position means the scope itself was left out.
				if (parms[indexOfScope-1] is Recursive) {
					switch (aggrFunction) {
						case "previous":
						case "level":
							RDLExceptionHelper.WriteRecursiveNotValid("", olderToken.StartColumn, (short) (olderToken.EndCol-2));
							break;
						default:
							RDLExceptionHelper.WriteRecursiveFoundBeforeScope("", olderToken.StartColumn, (short) (olderToken.EndCol-2));
							break;
					}
				}
				// Previous accepts no scope argument; any argument there is reported as an illegal
				// scope further down.
				if (aggrFunction != "previous") {
					scopeSet = true;
					string scopeChoice = parms[indexOfScope-1].WriteSource();
					scopeChoice = RemoveQuotes(scopeChoice);
					if (scopeChoice != null) { 
						try {
							IReportLink scopeLink = _Parent.OwnerReport.ReportItemsAggrDict[scopeChoice];
							scopeParm = scopeLink;
							// Inside a data region, the scope may be the first ancestor data
							// region found, treated as the root, or its dataset. It may also be an
							// element inside that region that is not nested in more data regions
							// than the expression itself. A scope outside the region is reported.
							if (_Container is DataRegion) {
								IList<DataRegion> parentDataRegions = RDLUtil.GetAncestors<DataRegion>(_Parent);
								DataRegion rootDataRegion = parentDataRegions[0];
								DataSet ds_root = rootDataRegion.GetDataSet();

								if (scopeParm != ds_root && scopeParm != rootDataRegion) {
									if (RDLUtil.IsDescendantOf(scopeLink, rootDataRegion)) {
										if (parentDataRegions.Count < RDLUtil.GetAncestors<DataRegion>(scopeLink).Count) {
											RDLExceptionHelper.ThrowScopeInvalidReferenceToNestedDataRegion(aggrFunction, olderToken.StartColumn, (short) (olderToken.EndCol-2), rootDataRegion);
										}
									} else {
										RDLExceptionHelper.ThrowScopeInvalidUseInsideDataRegion(aggrFunction, olderToken.StartColumn, (short) (olderToken.EndCol-2), rootDataRegion);
									} 
								}
							}
							else if (_Container is PageFooter || _Container is PageHeader) {
								RDLExceptionHelper.ThrowScopeNotAllowedInPageHeaderFooter(aggrFunction, olderToken.StartColumn, (short) (olderToken.EndCol-2));
							} 
							else if (!(scopeParm is DataSet)) {
								RDLExceptionHelper.ThrowInvalidScopeUseOutsideOfDataRegion(aggrFunction, olderToken.StartColumn, (short) (olderToken.EndCol-2));
							}
						} 
						catch (KeyNotFoundException) {
							// A name absent from the dictionary is valid only as "Nothing". That
							// is refused in the body and page sections, except for Level.
							if (scopeChoice.ToLower() != "nothing") {
								RDLExceptionHelper.WriteScopeReference(scopeChoice, "is not a known Grouping, DataSet or DataRegion name.", olderToken.StartColumn, (short) (olderToken.EndCol-2));
							} else {
								if ((_Container is Body || _Container is PageFooter || _Container is PageHeader)
									&& aggrFunction.ToLower() != "level") {
									RDLExceptionHelper.WriteNothingNotAllowed(scopeChoice, olderToken.StartColumn, (short) (olderToken.EndCol-2));
								} else {
									scopeParm = "Nothing";
								}
							}
						}
					}
					// An argument after the scope must be a Recursive or Simple marker. The
					// functions listed below reject it, and only Simple changes bSimple.
					if (parms.Length > indexOfScope) {
						// Check for recursive hierarchy option
						Recursive r = null;
						if (parms[indexOfScope] is Recursive)
							r = (parms[indexOfScope] as Recursive);
						else
							RDLExceptionHelper.WriteNotRecursive("", olderToken.StartColumn, (short) (olderToken.EndCol-2));
						switch (aggrFunction) {
							case "first":
							case "last":
							case "level":
							case "previous":
							case "rownumber":
							case "runningvalue":
							case "aggregate":
							case "inscope":
								RDLExceptionHelper.WriteRecursiveNotValid("", olderToken.StartColumn, (short) (olderToken.EndCol-2));
								break;
							default:
								if (r.Value == RecursiveEnum.Simple) {
									bSimple = false;
								} 
								break;
						}
					}
				} else {
					RDLExceptionHelper.WriteIllegalScope("", olderToken.StartColumn, (short) (olderToken.EndCol-2));
				}
			}
			// Reached with a scope argument present only for Previous, after its scope was
			// reported. The parent grouping is used, then the report's only dataset.
			if (!scopeSet && parms.Length >= indexOfScope) { // set the scopeParm as default scope for the current item expression.
				scopeParm = _ParentGrouping;
				if (scopeParm == null) {
					if(_Parent.OwnerReport.DataSets != null && _Parent.OwnerReport.DataSets.Count == 1) {
						scopeParm = _Parent.OwnerReport.DataSets[0];
					} else {
						scopeParm = null;
					}
				}
			}
            // A null scope with more than one dataset in the report is reported for expressions in
            // the body or page sections; elsewhere null is returned.
            if (scopeParm == null)
            {
                // if still null, multiple datasets found and no scope provided
                if(_Parent.OwnerReport.DataSets.Count > 1 &&
                    (_Container is Body || _Container is PageFooter || _Container is PageHeader)
                    )
                {
                    RDLExceptionHelper.WriteScopeAggregate(aggrFunction, olderToken.StartColumn, olderToken.EndCol);
                }

            	return scopeParm;
			} else if (scopeParm is string && (string) scopeParm == "Nothing") {
				return scopeParm;
			} else if (scopeParm is Grouping) {
				_ObjectDependencyList.Add(new ObjectDependency(ReportElementType.Grouping, ((Grouping) scopeParm).Name, null));		
				_ObjectDependencyList.Add(new ObjectDependency(ReportElementType.DataSet, RDLUtil.InnerMostDataRegion((Grouping) scopeParm).DataSetName, null));		
			} else if (scopeParm is DataRegion) {
				_ObjectDependencyList.Add(new ObjectDependency(ReportElementType.DataSet, ((DataRegion) scopeParm).DataSetName, null));		
			} else if (scopeParm is DataSet) {
				_ObjectDependencyList.Add(new ObjectDependency(ReportElementType.DataSet, ((DataSet) scopeParm).Name, null));		
			}
			return scopeParm;
		}

		/// <summary>
		/// Splits the name at its last '.': "Math.Max" gives class "math" and member "Max", while
		/// "Len" keeps no class. "Code" selects the report's embedded code type, and other classes
		/// are matched by RDLUtil; an unknown class is reported. Enum types give an EnumSystem
		/// member. Everything else becomes a FunctionSystem call on the class, or with no class at
		/// all. NotSupportedException maps to an unknown-function or unknown-enumeration report,
		/// and ArgumentException to a parameter mismatch.
		/// </summary>
		private IInternalExpression ResolveMethodCall(string fullName, IInternalExpression[] parms) {
			string	className  = string.Empty;
			string	methodName = fullName;
			int index = fullName.LastIndexOf('.');
			if (fullName.LastIndexOf('.') > 0) {
				className  = fullName.Substring(0, index).ToLower();
				methodName = fullName.Substring(index+1);
			}
			Type	c = null;
            if (className != string.Empty)
            {
                if (className.Equals("Code", StringComparison.CurrentCultureIgnoreCase))
                    c = _Parent.OwnerReport.EmbeddedCodeType;
                else
                    c = RDLUtil.MatchClass(className);
                if (c == null)
                {
                    RDLExceptionHelper.WriteScopeReference(className, "", curToken.StartColumn, curToken.EndCol);
                }
            }
			IInternalExpression result = null;
			if (c != null && c.IsEnum) {
                try
                {
                    result = new EnumSystem(c, methodName);
                }
                catch (System.NotSupportedException)
                {
                    RDLExceptionHelper.WriteUnknownEnumeration(methodName, curToken.StartColumn, curToken.EndCol);
                }
			} else {
                try
                {
                    result = new FunctionSystem(_Container, c, methodName, parms);
                }
                catch (System.NotSupportedException)
                {
                    RDLExceptionHelper.WriteUnknownFunction(methodName, curToken.StartColumn, curToken.EndCol);
                }
                catch (System.ArgumentException ae)
                {
                    RDLExceptionHelper.WriteParameterMismatch(ae.Message, curToken.StartColumn, curToken.EndCol);
                }
			}

			return result;
		}

		/// <summary>
		/// The seventeen names that open an aggregate argument context, compared without case.
		/// Level and InScope are absent, so they are not placement-checked by IsAggregateValid and
		/// do not defer field lookups.
		/// </summary>
		private static bool IsAggregate(string identifier) {
			switch (identifier.ToLower()) {
				case "sum":
				case "avg":
				case "max":
				case "min":
				case "count":
				case "countdistinct":
				case "countrows":
				case "stdev":
				case "stdevp":
				case "var":
				case "varp":
				case "first":
				case "last":
				case "previous":
				case "runningvalue":
				case "rownumber":
				case "aggregate":
					return true;
				default:
					return false;				
			} // switch
		}

		/// <summary>
		/// Names outside the four special classes, including Sum and Count, map to OtherAggregates.
		/// </summary>
		private static AggregateGroup GetAggregateGroup(string aggregate) {
			switch (aggregate.ToLower()) {
				case "runningvalue":
					return AggregateGroup.RunningValue;
				case "rownumber":
					return AggregateGroup.RowNumber;
				case "first":
				case "last":
					return AggregateGroup.FirstLast;
				case "previous":
					return AggregateGroup.Previous;
				default: 
					return AggregateGroup.OtherAggregates;
			} // switch
		}

		// Determine if the current expression is within a valid parent.
		// Aggregates are restricted inside GroupExpressions and SortBy, and invalid inside ParameterValues, Values, QueryParameter and Field.
		private static bool IsAggregateValid(string aggregate, IReportLink parent) {
			// Checks run in order and the first match decides. Page header or footer allows only
			// First/Last and other aggregates, so RunningValue, RowNumber and Previous are refused
			// there. Body and matrix cells allow all. Group expressions allow only RowNumber, and
			// SortBy only other aggregates. Parameter values, values, query parameters and fields
			// allow none, and anything else allows all.
			if (!ExpressionParser.IsAggregate(aggregate))
				return true;

			ExpressionParser.AggregateGroup aggregateGroup	= ExpressionParser.GetAggregateGroup(aggregate);

			if (parent is PageHeaderOrFooter || RDLUtil.GetReportLinkContainer(parent) is PageHeaderOrFooter) {
				return (
					(aggregateGroup == AggregateGroup.FirstLast) ||	
					(aggregateGroup == AggregateGroup.OtherAggregates)
				);
			}
			if (parent is Body	|| RDLUtil.GetReportLinkContainer(parent) is Body ||
				parent is MatrixCell) {
				return true;
			}
			if (parent != null && parent.ParentElement is GroupExpressions) {
				return (aggregateGroup == AggregateGroup.RowNumber);
			}
			if (parent is SortBy) {
				return (aggregateGroup == AggregateGroup.OtherAggregates);
			}
			if (parent is ParameterValue || parent is Values || parent is QueryParameter || parent is Field) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Decides whether the textbox holding this expression may read the referenced textbox. An
		/// expression under a Field is reported first. A textbox directly in the body or a page
		/// section may only read textboxes outside data regions. Inside a table the table rules
		/// apply; inside a matrix the matrix rules also apply, and both must pass.
		/// </summary>
		private bool IsReportItemValidScope(Textbox referredToTextbox) {
			bool valid = true;
			if (_Parent.ParentElement is Field) RDLExceptionHelper.WriteReportItemInField();
			Textbox currentTextbox = RDLUtil.GetFirstAncestor<Textbox>(_Parent);
			if (currentTextbox == null)
				return true; // not a valid case, so errors handled elsewhere
			if (currentTextbox.ParentElement is Body || currentTextbox.ParentElement is PageHeader || currentTextbox.ParentElement is PageFooter) {
				return !RDLUtil.ItemIsIn<DataRegion>(referredToTextbox);
			}
			// Check for common use errors of OwnerReport.ReportItems: outside of groups, grouping is not allowed in a Table when this is done.
			if (RDLUtil.ItemIsIn<Table>(currentTextbox)) {
				valid = IsReportItemValidTableGroup(currentTextbox, referredToTextbox);
			}
			// As of this message error checking for referring to matrix elements from each other, is only required
			// of a Textbox in a Matrix cell refers to a Textbox outside the cell. The code does not enforce any detail of
			// what text box is allowed to reference any other textbox.
			if (RDLUtil.ItemIsIn<Matrix>(currentTextbox)	&&			// only check scope validity for textboxes in Matrix
				!RDLUtil.ItemIsIn<Subtotal>(referredToTextbox)	&&		// The Subtotal is validated elsewhere (calculation order)
				!RDLUtil.ItemIsIn<Subtotal>(currentTextbox)) {			// The Subtotal is validated elsewhere (calculation order)
				valid = valid && IsReportItemValidMatrixGroup(currentTextbox, referredToTextbox);
			}
			return valid;
		}

		/// <summary>
		/// A reference is allowed from inside a matrix cell, to a textbox in the body, or to a
		/// corner textbox inside a row or column grouping. Otherwise both textboxes must share a
		/// matrix and sit in row groupings, or both in column groupings. There the referenced
		/// grouping must be the same one, or come before the current one in the collection. For
		/// groupings [G0, G1], a textbox in G1 may read G0 but a textbox in G0 may not read G1.
		/// </summary>
		private bool IsReportItemValidMatrixGroup(Textbox currentTextbox, Textbox referredToTextbox) {
			bool insideMatrixCell = RDLUtil.ItemIsIn<MatrixCell>(currentTextbox);
			bool inBody = referredToTextbox.ParentElement is Body;
			if (insideMatrixCell || inBody ||
				(referredToTextbox.ParentElement is Corner && RDLUtil.ItemIsIn<RowGrouping,ColumnGrouping>(referredToTextbox))) 
				return true;
			if (RDLUtil.GetFirstAncestor<Matrix>(currentTextbox) != RDLUtil.GetFirstAncestor<Matrix>(referredToTextbox))
				return false;

			// this method handles the Matrix case
			// referTo is in RowGrouping
			if (RDLUtil.ItemIsIn<RowGrouping>(currentTextbox) && RDLUtil.ItemIsIn<RowGrouping>(referredToTextbox)) {
				RowGrouping currentGrouping = RDLUtil.GetFirstAncestor<RowGrouping>(currentTextbox);
				RowGrouping referredGrouping = RDLUtil.GetFirstAncestor<RowGrouping>(referredToTextbox);
				// referTo is in the same RowGrouping
				if (currentGrouping == referredGrouping)
					return true;
				RowGroupings container = (RowGroupings) currentGrouping.ParentElement;
				for (int rowGroupingIndex=0;rowGroupingIndex<container.Count;rowGroupingIndex++) {
					if (container[rowGroupingIndex] == currentGrouping) return false; // don't look into prior groups
					if (container[rowGroupingIndex] == referredGrouping) return true; // found referred to before current, so it is good!
				}
				return true;
			}
			// referTo is in ColumnGrouping
			if (RDLUtil.ItemIsIn<ColumnGrouping>(currentTextbox) && RDLUtil.ItemIsIn<ColumnGrouping>(referredToTextbox)) {
				ColumnGrouping currentGrouping = RDLUtil.GetFirstAncestor<ColumnGrouping>(currentTextbox);
				ColumnGrouping referredGrouping = RDLUtil.GetFirstAncestor<ColumnGrouping>(referredToTextbox);
				// referTo is in the same ColumnGrouping
				if (currentGrouping == referredGrouping)
					return true;
				ColumnGroupings container = (ColumnGroupings) currentGrouping.ParentElement;
				for (int colGroupingIndex=0;colGroupingIndex<container.Count;colGroupingIndex++) {
					if (container[colGroupingIndex] == currentGrouping) return false; // don't look into prior groups
					if (container[colGroupingIndex] == referredGrouping) return true; // found referred to before current, so it is good!
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Applies only when the current textbox sits in a table group, header or footer and the
		/// referenced one is in a table group or the details. The only way to pass is for both to
		/// be in groups of the same table, with the referenced group the same as the current one or
		/// listed before it. Header or footer textboxes reading group or detail textboxes are
		/// refused. Textboxes elsewhere pass.
		/// </summary>
		private bool IsReportItemValidTableGroup(Textbox currentTextbox, Textbox referredToTextbox) {
			bool curInTableGroup = RDLUtil.ItemIsIn<TableGroup>(currentTextbox);
			bool refInTableGroup = RDLUtil.ItemIsIn<TableGroup>(referredToTextbox);
			if (curInTableGroup || RDLUtil.ItemIsInTableHeaderOrFooter(currentTextbox)) {
				if (refInTableGroup || RDLUtil.ItemIsIn<Details>(referredToTextbox)) {
					// also validate ordering within Table group
					if (curInTableGroup && refInTableGroup) {
						TableGroup curGroup = RDLUtil.GetFirstAncestor<TableGroup>(currentTextbox);
						TableGroup refGroup = RDLUtil.GetFirstAncestor<TableGroup>(referredToTextbox);
						// if the same group, then it's ok
						if (curGroup == refGroup)
							return true; // it's referensing itself! Ok so far, other validations later
						if (RDLUtil.GetFirstAncestor<Table>(currentTextbox) != RDLUtil.GetFirstAncestor<Table>(referredToTextbox))
							return false;
						TableGroups container = (TableGroups) curGroup.ParentElement;
						for (int i=0;i<container.Count;i++) {
							if (container[i] == curGroup) return false; // don't look into prior groups
							if (container[i] == refGroup) return true; // found that one was outside the other, so it is good!
						}
						return true; // no orders found, so continue
					}
					// group in body, etc.
					return false; 
				}
				// header or footer
			} 
			return true; // checks out
		}

		/// <summary>
		/// A null property means none was given and is accepted; other names are compared without
		/// case against the fixed list.
		/// </summary>
		private static bool IsFieldProperty(string property) {
			if (property == null)
				return true;

			property = property.ToLower();

			return (property == "value")    || 
				   (property == "ismissing") ||
					(property == "uniquename")      ||
				  (property == "backgroundcolor") || (property == "color")     ||
				  (property == "fontfamily")      || (property == "fontsize")  ||
				  (property == "fontweight")      || (property == "fontstyle") ||
				  (property == "textdecoration") ||	
				  (property == "formattedvalue") ||
				  (property == "key")	||
				  (property == "levelnumber")	||
				  (property == "parentuniquename"); 
		}
	
		/// <summary>
		/// Same rule as IsFieldProperty, with the four parameter properties.
		/// </summary>
		private static bool IsParameterProperty(string property) {
			if (property == null)
				return true;
			
			property = property.ToLower();

			return property == "value"      || property == "label" ||
					property == "count" ||
					property == "ismultivalue";
		}

		/// <summary>
		/// True when the static type is Boolean, Int32 or Double. An Object-typed expression is
		/// evaluated, up to three times, and passes when the value is a bool, Int32 or Double.
		/// </summary>
		internal static bool IsBoolIntOrDouble(IInternalExpression exp) {
			if (exp.TypeCode() == System.TypeCode.Boolean ||
				exp.TypeCode() == System.TypeCode.Int32 ||
				exp.TypeCode() == System.TypeCode.Double)
				return true;
			return (
				exp.TypeCode() == System.TypeCode.Object && (
				exp.Evaluate() is bool || 
				exp.Evaluate() is Int32 || 
				exp.Evaluate() is Double) );
		}	
	} // ExpressionParser
}
