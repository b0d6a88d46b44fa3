/*
 * Holds one lexed piece of an expression: its text, token type and line/column span.
 */
using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Token produced while reading an expression.
	/// </summary>
	internal sealed class ExpressionToken
	{
		internal string Value;
		internal int StartLine;
		internal int EndLine;
		internal int StartCol;
		internal int EndCol;
		internal TokenTypes Type;

		internal ExpressionToken(string value, int startLine, int startCol, 
			int endLine, int endCol, TokenTypes type)
		{
			Value = value;
			StartLine = startLine;
			EndLine = endLine;
			StartCol = startCol;
			EndCol = endCol;
			Type = type;
		}

		/// <summary>
		/// Position-less constructors leave every coordinate 0, so StartColumn and EndColumn report
		/// -2 for such tokens.
		/// </summary>
		internal ExpressionToken(string value, TokenTypes type) : 
			this(value, 0, 0, 0, 0, type)
		{
		}

		internal ExpressionToken(TokenTypes type) : 
			this(null, 0, 0, 0, 0, type)
		{
		}

		public override string ToString()
		{
			// Debug form: the type in angle brackets, then the text, e.g. "<Type> text".
			return "<" + Type + "> " + Value;
		}

		public int StartColumn
		{
			// Reported column is the stored StartCol less 2; EndColumn applies the same offset.
			get { return StartCol - 2; }
		}

		public int EndColumn
		{
			get { return EndCol - 2; }
		}
	}
}
