/*
 * Carries a parse error's message id and format arguments to RDLException, and keeps the parser
 * method name and the start and end positions for callers. The three-argument and four-argument
 * constructors also pass the method and positions, as strings, into the message arguments in that
 * order, with the expected value second when given.
 */
using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Exception raised while parsing an expression.
	/// </summary>
	public sealed class ExpressionParserException : RDLException
	{
		/// <summary>
		/// Left at 0, 0 and an empty string when only a message id is given.
		/// </summary>
		private int _StartPosition;
		private int _EndPosition;
		private string _Method = "";

		public ExpressionParserException(string messageId) : base(messageId)
		{
		}

		public ExpressionParserException(string messageId, string method, 
			int startPosition, int endPosition) : 
			base(messageId, new string[] { method, startPosition.ToString(), endPosition.ToString() })
		{
			_Method = method;
			_StartPosition = startPosition;
			_EndPosition = endPosition;
		}

		public ExpressionParserException(string messageId, string method, 
			string expectedvalue, int startPosition, int endPosition) : 
			base(messageId, new string[] { method, expectedvalue, startPosition.ToString(), endPosition.ToString() })
		{
			_Method = method;
			_StartPosition = startPosition;
			_EndPosition = endPosition;
		}

		/// <summary>
		/// The message is formatted from args alone; method and positions are stored but not added
		/// to the message arguments.
		/// </summary>
		public ExpressionParserException(string messageId, string method, 
			int startPosition, int endPosition, params object[] args) : 
			base(messageId, args)
		{
			_Method = method;
			_StartPosition = startPosition;
			_EndPosition = endPosition;
		}

		public string Method
		{
			get { return _Method; }
		}

		public int StartPosition
		{
			get { return _StartPosition; }
		}

		public int EndPosition
		{
			get { return _EndPosition; }
		}
	}
}
