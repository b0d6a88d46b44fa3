/*
 * Wraps a log4net ILog behind ILogger and forwards every log call and level check unchanged. A
 * static constructor runs once and reads the logging level and console flag from application
 * settings. Each wrapper built afterwards forces its hierarchy logger to that level. When console
 * logging is on, it also attaches one shared colored console appender.
 */
using System;
using log4net;
using log4net.Appender;

using TorriRa.Sdk.Properties;

namespace TorriRa.Logging
{
	/// <summary>
	/// This class translates our logging messages to log4net messages
	/// </summary>
	public class Logger : ILogger
	{
		/// <summary>
		/// Chosen once from settings and applied to every logger wrapped afterwards.
		/// </summary>
		private static log4net.Core.Level _level;
		/// <summary>
		/// One appender shared by all wrapped loggers; it stays null when console logging is off.
		/// </summary>
		private static ColoredConsoleAppender _consoleAppender;

		private ILog m_logger;

		static Logger()
		{
			// Settings are compared in lower case, so "Warning" becomes "warning" and selects
			// Warn. Any value not listed, including "error" itself, falls through to Error.
			if("debug".Equals(Settings.Default.LoggingLevel.ToLower()))
			{
				_level = log4net.Core.Level.Debug;
			}
			else if("info".Equals(Settings.Default.LoggingLevel.ToLower()))
			{
				_level = log4net.Core.Level.Info;
			}
			else if("warn".Equals(Settings.Default.LoggingLevel.ToLower()) 
					|| "warning".Equals(Settings.Default.LoggingLevel.ToLower()))
			{
				_level = log4net.Core.Level.Warn;
			}
			else if("fatal".Equals(Settings.Default.LoggingLevel.ToLower()))
			{
				_level = log4net.Core.Level.Fatal;
			}
			else
			{
				_level = log4net.Core.Level.Error;
			}

			if (Settings.Default.LoggingToConsole)
			{
				_consoleAppender = new ColoredConsoleAppender();
				// Each line shows the milliseconds since start padded to six characters, the level
				// padded to five, then the thread, logger name and message.
				_consoleAppender.Layout = new log4net.Layout.PatternLayout("%-6timestamp %-5level %thread %logger %message%newline");

				// Only Error, Warn and Info get colors here; Error uses high-intensity red.
				ColoredConsoleAppender.LevelColors error = new ColoredConsoleAppender.LevelColors();
				error.Level = log4net.Core.Level.Error;
				error.ForeColor = ColoredConsoleAppender.Colors.Red | ColoredConsoleAppender.Colors.HighIntensity;
				_consoleAppender.AddMapping(error);

				ColoredConsoleAppender.LevelColors warn = new ColoredConsoleAppender.LevelColors();
				warn.Level = log4net.Core.Level.Warn;
				warn.ForeColor = ColoredConsoleAppender.Colors.Yellow;
				_consoleAppender.AddMapping(warn);

				ColoredConsoleAppender.LevelColors info = new ColoredConsoleAppender.LevelColors();
				info.Level = log4net.Core.Level.Info;
				info.ForeColor = ColoredConsoleAppender.Colors.Green;
				_consoleAppender.AddMapping(info);

				// Runs after the layout and all color mappings are set, so the appender takes them
				// into effect before its first use.
				_consoleAppender.ActivateOptions();
			}
		}

		/// <summary>
		/// Runs on every construction, so asking for the same logger name twice resets its level to
		/// the static level again. The Contains check keeps the shared appender from being added
		/// twice to one logger.
		/// </summary>
		internal Logger(ILog logger)
		{
			if (logger == null)
				throw new ArgumentNullException("logger");

			// Only hierarchy loggers get the level and appender. Any other ILog implementation is
			// wrapped as it is.
			log4net.Repository.Hierarchy.Logger l = logger.Logger as log4net.Repository.Hierarchy.Logger;
			if (l != null)
			{
				l.Level = _level;

				if (_consoleAppender != null && !l.Appenders.Contains(_consoleAppender))
				{
					l.AddAppender(_consoleAppender);
				}
			}

			m_logger = logger;
		}

		#region ILogger Members
		/// <summary>
		/// This member and all that follow pass straight through to the wrapped ILog, with no
		/// filtering of their own.
		/// </summary>
		public void Debug(object message, Exception exception)
		{
			this.m_logger.Debug(message, exception);
		}

		public void Debug(object message)
		{
			this.m_logger.Debug(message);
		}

		public void DebugFormat(IFormatProvider provider, string format, params object[] args)
		{
			this.m_logger.DebugFormat(provider, format, args);
		}

		public void DebugFormat(string format, params object[] args)
		{
			this.m_logger.DebugFormat(format, args);
		}

		public void Error(object message, Exception exception)
		{
			this.m_logger.Error(message, exception);
		}

		public void Error(object message)
		{
			this.m_logger.Error(message);
		}

		public void ErrorFormat(IFormatProvider provider, string format, params object[] args)
		{
			this.m_logger.ErrorFormat(provider, format, args);
		}

		public void ErrorFormat(string format, params object[] args)
		{
			this.m_logger.ErrorFormat(format, args);
		}

		public void Fatal(object message, Exception exception)
		{
			this.m_logger.Fatal(message, exception);
		}

		public void Fatal(object message)
		{
			this.m_logger.Fatal(message);
		}

		public void FatalFormat(IFormatProvider provider, string format, params object[] args)
		{
			this.m_logger.FatalFormat(provider, format, args);
		}

		public void FatalFormat(string format, params object[] args)
		{
			this.m_logger.FatalFormat(format, args);
		}

		public void Info(object message, Exception exception)
		{
			this.m_logger.Info(message, exception);
		}

		public void Info(object message)
		{
			this.m_logger.Info(message);
		}

		public void InfoFormat(IFormatProvider provider, string format, params object[] args)
		{
			this.m_logger.InfoFormat(provider, format, args);
		}

		public void InfoFormat(string format, params object[] args)
		{
			this.m_logger.InfoFormat(format, args);
		}

		public bool IsDebugEnabled
		{
			get { return this.m_logger.IsDebugEnabled; }
		}

		public bool IsErrorEnabled
		{
			get { return this.m_logger.IsErrorEnabled; }
		}

		public bool IsFatalEnabled
		{
			get { return this.m_logger.IsFatalEnabled; }
		}

		public bool IsInfoEnabled
		{
			get { return this.m_logger.IsInfoEnabled; }
		}

		public bool IsWarnEnabled
		{
			get { return this.m_logger.IsWarnEnabled; }
		}

		public void Warn(object message, Exception exception)
		{
			this.m_logger.Warn(message, exception);
		}

		public void Warn(object message)
		{
			this.m_logger.Warn(message);
		}

		public void WarnFormat(IFormatProvider provider, string format, params object[] args)
		{
			this.m_logger.WarnFormat(provider, format, args);
		}

		public void WarnFormat(string format, params object[] args)
		{
			this.m_logger.WarnFormat(format, args);
		}

		#endregion
	}
}
