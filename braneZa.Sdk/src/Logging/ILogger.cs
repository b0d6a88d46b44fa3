/*
 * Logging contract with five levels, each offering plain, exception, format and provider-format
 * calls plus an enabled check.
 */
using System;

namespace TorriRa.Logging
{
	/// <summary>
	/// A named logger; Logger carries each call over to log4net.
	/// </summary>
	public interface ILogger
	{
		/// <summary>
		/// The message is an object, so any value may be passed, not only strings.
		/// </summary>
		void Debug(object message);
		/// <summary>
		/// Pairs the message with an exception to be logged alongside it.
		/// </summary>
		void Debug(object message, Exception exception);
		void DebugFormat(string format, params object[] args);
		/// <summary>
		/// Same as the overload above, with the provider controlling culture-specific formatting.
		/// </summary>
		void DebugFormat(IFormatProvider provider, string format, params object[] args);

		void Info(object message);
		void Info(object message, Exception exception);
		void InfoFormat(string format, params object[] args);
		void InfoFormat(IFormatProvider provider, string format, params object[] args);

		void Warn(object message);
		void Warn(object message, Exception exception);
		void WarnFormat(string format, params object[] args);
		void WarnFormat(IFormatProvider provider, string format, params object[] args);

		void Error(object message);
		void Error(object message, Exception exception);
		void ErrorFormat(string format, params object[] args);
		void ErrorFormat(IFormatProvider provider, string format, params object[] args);

		void Fatal(object message);
		void Fatal(object message, Exception exception);
		void FatalFormat(string format, params object[] args);
		void FatalFormat(IFormatProvider provider, string format, params object[] args);

		/// <summary>
		/// Lets callers skip building costly messages when a level is off.
		/// </summary>
		bool IsDebugEnabled { get; }
		bool IsInfoEnabled { get; }
		bool IsWarnEnabled { get; }
		bool IsErrorEnabled { get; }
		bool IsFatalEnabled { get; }
	}
}
