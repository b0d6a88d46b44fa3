/*
 * Turns the whole expression text into a TokenList in one pass. Lex resets the counters, skips
 * white space and dispatches on the first character. It goes to the identifier, number, string or
 * date readers, or to the switch for one- and two-character operators, and ends with a single EOF
 * token. _Pos, _Line and _LineStart are shared by every reader. MakeToken must run after a reader
 * has advanced _Pos, since it takes the end column from the current position.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace TorriRa.RDL
{
	/// <summary>
	/// Splits the text of a VB-style report expression into tokens for ExpressionParser. Names
	/// joined by '!' or '.' (Fields!Amount.Value, System.Math.Abs) come out as one IDENTIFIER.
	/// Keywords such as And, Mod or True are recognised in any letter case. Columns are 1-based and
	/// EndCol is one past the last character, so ExpressionToken.StartColumn reads the 0-based
	/// position after the leading '='.
	/// </summary>
	internal sealed class Lexer
	{
		private string _Text;
		private int _Pos;
		private int _Line;
		/// <summary>
		/// Index of the first character of the current line; every column is measured from it.
		/// </summary>
		private int _LineStart;

		internal Lexer(TextReader reader)
		{
			_Text = reader.ReadToEnd();
		}

		internal TokenList Lex()
		{
			TokenList tokens = new TokenList();
			// The counters are reset here, so Lex can be called again on the same text.
			_Pos = 0;
			_Line = 1;
			_LineStart = 0;
			while (true)
			{
				SkipWhiteSpace();
				if (_Pos >= _Text.Length)
				{
					// EOF has a null value and zero width: its start and end columns are equal.
					tokens.Add(MakeToken(null, _Pos, TokenTypes.EOF));
					return tokens;
				}
				tokens.Add(NextToken());
			}
		}

		private void SkipWhiteSpace()
		{
			while (_Pos < _Text.Length && Char.IsWhiteSpace(_Text[_Pos]))
			{
				// Only '\n' starts a new line, so a "\r\n" pair counts once.
				if (_Text[_Pos] == '\n')
				{
					_Line++;
					_LineStart = _Pos + 1;
				}
				_Pos++;
			}
		}

		private ExpressionToken MakeToken(string value, int start, TokenTypes type)
		{
			return new ExpressionToken(value, _Line, start - _LineStart + 1, _Line, _Pos - _LineStart + 1, type);
		}

		private ExpressionToken NextToken()
		{
			int start = _Pos;
			char c = _Text[_Pos];
			if (Char.IsLetter(c) || c == '_')
				return ReadIdentifier();
			// A leading '.' starts a number only when a digit follows it. So ".5" is a DOUBLE,
			// while a lone '.' falls through to OTHER.
			if (Char.IsDigit(c) || (c == '.' && _Pos + 1 < _Text.Length && Char.IsDigit(_Text[_Pos + 1])))
				return ReadNumber();
			if (c == '"')
				return ReadString();
			if (c == '#')
				return ReadDate();

			// _Pos moves past the operator before the switch, so one-character tokens get the
			// right end column. next peeks at the following character, or '\0' at the end of the
			// text.
			_Pos++;
			char next = _Pos < _Text.Length ? _Text[_Pos] : '\0';
			switch (c)
			{
				case '=': return MakeToken("=", start, TokenTypes.EQUAL);
				case '+': return MakeToken("+", start, TokenTypes.PLUS);
				case '-': return MakeToken("-", start, TokenTypes.MINUS);
				case '*': return MakeToken("*", start, TokenTypes.STAR);
				case '/': return MakeToken("/", start, TokenTypes.FORWARDSLASH);
				case '\\': return MakeToken("\\", start, TokenTypes.BACKWARDSLASH);
				case '^': return MakeToken("^", start, TokenTypes.EXP);
				case '&': return MakeToken("&", start, TokenTypes.CONCATENATE);
				case '(': return MakeToken("(", start, TokenTypes.LPAREN);
				case ')': return MakeToken(")", start, TokenTypes.RPAREN);
				case ',': return MakeToken(",", start, TokenTypes.COMMA);
				// The two-character forms are tried first. Each one advances _Pos once more before
				// MakeToken, so its end column covers both characters.
				case '<':
					if (next == '=') { _Pos++; return MakeToken("<=", start, TokenTypes.LESSTHANOREQUAL); }
					if (next == '>') { _Pos++; return MakeToken("<>", start, TokenTypes.NOTEQUAL); }
					if (next == '<') { _Pos++; return MakeToken("<<", start, TokenTypes.SHIFTLEFT); }
					return MakeToken("<", start, TokenTypes.LESSTHAN);
				case '>':
					if (next == '=') { _Pos++; return MakeToken(">=", start, TokenTypes.GREATERTHANOREQUAL); }
					if (next == '>') { _Pos++; return MakeToken(">>", start, TokenTypes.SHIFTRIGHT); }
					return MakeToken(">", start, TokenTypes.GREATERTHAN);
				default:
					// Left to the parser, which reports it where it expects an operand or operator.
					return MakeToken(c.ToString(), start, TokenTypes.OTHER);
			}
		}

		private ExpressionToken ReadIdentifier()
		{
			int start = _Pos;
			bool qualified = false;
			while (_Pos < _Text.Length)
			{
				char c = _Text[_Pos];
				// A '!' or '.' joins the next part only when a letter or underscore follows it.
				// "Fields!Amount.Value" is therefore one token, but "a.5" stops at the dot, which
				// leaves ".5" as a DOUBLE.
				if (Char.IsLetterOrDigit(c) || c == '_')
					_Pos++;
				else if ((c == '!' || c == '.') && _Pos + 1 < _Text.Length &&
					(Char.IsLetter(_Text[_Pos + 1]) || _Text[_Pos + 1] == '_'))
				{
					qualified = true;
					_Pos++;
				}
				else
					break;
			}
			string name = _Text.Substring(start, _Pos - start);
			// Keywords are matched only on unqualified names, so "Fields!Not" stays an IDENTIFIER.
			// Case is ignored ("AND" gives AND), but the token keeps the text as written.
			if (!qualified)
			{
				switch (name.ToLower())
				{
					case "and": return MakeToken(name, start, TokenTypes.AND);
					case "andalso": return MakeToken(name, start, TokenTypes.ANDALSO);
					case "or": return MakeToken(name, start, TokenTypes.OR);
					case "orelse": return MakeToken(name, start, TokenTypes.ORELSE);
					case "xor": return MakeToken(name, start, TokenTypes.XOR);
					case "not": return MakeToken(name, start, TokenTypes.NOT);
					case "mod": return MakeToken(name, start, TokenTypes.MODULUS);
					case "like": return MakeToken(name, start, TokenTypes.LIKE);
					case "is": return MakeToken(name, start, TokenTypes.IS);
					case "typeof": return MakeToken(name, start, TokenTypes.TYPEOF);
					case "true": return MakeToken(name, start, TokenTypes.TRUE);
					case "false": return MakeToken(name, start, TokenTypes.FALSE);
				}
			}
			return MakeToken(name, start, TokenTypes.IDENTIFIER);
		}

		/// <summary>
		/// Digits alone give INTEGER; a decimal point or an exponent gives DOUBLE.
		/// </summary>
		private ExpressionToken ReadNumber()
		{
			int start = _Pos;
			bool isDouble = false;
			while (_Pos < _Text.Length && Char.IsDigit(_Text[_Pos]))
				_Pos++;
			// The fraction needs a digit after the point. "3." gives INTEGER 3, and the '.' then
			// becomes an OTHER token.
			if (_Pos < _Text.Length && _Text[_Pos] == '.' && _Pos + 1 < _Text.Length && Char.IsDigit(_Text[_Pos + 1]))
			{
				isDouble = true;
				_Pos++;
				while (_Pos < _Text.Length && Char.IsDigit(_Text[_Pos]))
					_Pos++;
			}
			// The exponent is taken only if a digit follows the optional sign; otherwise _Pos
			// stays before the 'e'. So "2e" gives INTEGER 2 followed by IDENTIFIER e, while "2e-3"
			// is one DOUBLE.
			if (_Pos < _Text.Length && (_Text[_Pos] == 'e' || _Text[_Pos] == 'E'))
			{
				int exp = _Pos + 1;
				if (exp < _Text.Length && (_Text[exp] == '+' || _Text[exp] == '-'))
					exp++;
				if (exp < _Text.Length && Char.IsDigit(_Text[exp]))
				{
					isDouble = true;
					_Pos = exp;
					while (_Pos < _Text.Length && Char.IsDigit(_Text[_Pos]))
						_Pos++;
				}
			}
			// The token carries the raw text, e.g. "1.5E+3", not a converted number.
			return MakeToken(_Text.Substring(start, _Pos - start), start, isDouble ? TokenTypes.DOUBLE : TokenTypes.INTEGER);
		}

		/// <summary>
		/// The token value is the text between the quotes, with each doubled quote made single.
		/// </summary>
		private ExpressionToken ReadString()
		{
			int start = _Pos;
			StringBuilder value = new StringBuilder();
			// Skips the opening quote; start still points at it, so the start column includes the
			// quote.
			_Pos++;
			while (true)
			{
				// A string with no closing quote is passed to
				// RDLExceptionHelper.WriteExpectedOperator, naming the expected quote and EOF.
				if (_Pos >= _Text.Length)
					RDLExceptionHelper.WriteExpectedOperator("'\"'", "EOF", start - 1, _Pos - 1);
				char c = _Text[_Pos++];
				if (c == '"')
				{
					// A doubled quote is an escaped quote: the source text "a""b" yields the value
					// a"b.
					if (_Pos < _Text.Length && _Text[_Pos] == '"')
					{
						value.Append('"');
						_Pos++;
					}
					else
						break;
				}
				else
					value.Append(c);
			}
			return MakeToken(value.ToString(), start, TokenTypes.QUOTE);
		}

		/// <summary>
		/// A date literal such as #1/31/2006# is read in the invariant (US) form, as VB reads it.
		/// </summary>
		private ExpressionToken ReadDate()
		{
			int start = _Pos;
			// The literal ends at the next '#'; there is no escaping inside it.
			int end = _Text.IndexOf('#', start + 1);
			if (end < 0)
				RDLExceptionHelper.WriteExpectedOperator("'#'", "EOF", start - 1, _Text.Length - 1);
			// The inner text is trimmed, so "# 1/31/2006 #" is read the same as "#1/31/2006#".
			string value = _Text.Substring(start + 1, end - start - 1).Trim();
			_Pos = end + 1;
			DateTime date;
			// The parse only validates the text; the token keeps the trimmed text, not the parsed
			// DateTime.
			if (!DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
				RDLExceptionHelper.WriteExpectedOperator("DateTime", value, start - 1, _Pos - 1);
			return MakeToken(value, start, TokenTypes.DATETIME);
		}
	}
}
