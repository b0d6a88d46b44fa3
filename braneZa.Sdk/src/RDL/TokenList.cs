using System;
using System.Collections.Generic;

namespace TorriRa.RDL
{
	/// <summary>
	/// Tokens of one expression in reading order, as produced by Lexer. The last token is always
	/// EOF; Extract keeps handing out that EOF token once the list is used up.
	/// </summary>
	internal sealed class TokenList
	{
		private List<ExpressionToken> _Tokens = new List<ExpressionToken>();
		private ExpressionToken _Eof = new ExpressionToken(TokenTypes.EOF);

		internal void Add(ExpressionToken token)
		{
			if (token.Type == TokenTypes.EOF)
				_Eof = token;
			else
				_Tokens.Add(token);
		}

		internal int Count
		{
			get { return _Tokens.Count; }
		}

		/// <summary>
		/// The next token, left in the list.
		/// </summary>
		internal ExpressionToken Peek()
		{
			return _Tokens.Count > 0 ? _Tokens[0] : _Eof;
		}

		/// <summary>
		/// The next token, taken out of the list.
		/// </summary>
		internal ExpressionToken Extract()
		{
			ExpressionToken token = Peek();
			if (_Tokens.Count > 0)
				_Tokens.RemoveAt(0);
			return token;
		}
	}
}
