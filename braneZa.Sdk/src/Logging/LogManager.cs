/*
 * Provides one shared ILogManager. Creating it the first time configures log4net from an embedded
 * XML resource. After that it hands out Logger wrappers around log4net loggers, looked up by name
 * or by type.
 */
using System.IO;
using System.Reflection;
using log4net;
using log4net.Config;
using System;

namespace TorriRa.Logging
{
	public class LogManager
	{
		private static ILogManager _instance = null;
		public static ILogManager Instance
		{
			get
			{
				if (null == _instance)
				{
					_instance = new LogManagerHelper();
				}
				return _instance;
			}
		}

		private class LogManagerHelper : ILogManager
		{
			public LogManagerHelper()
			{
				// init loggers...
				using (Stream config = this.GetType().Assembly.GetManifestResourceStream("TorriRa.Sdk.sdk.Logging.DefaultLogConfig.xml"))
				{
					// A missing resource leaves log4net unconfigured instead of failing.
					if (config != null)
					{
						XmlConfigurator.Configure(config);
					}
				}
			}

			public ILogger GetLogger(String name)
			{
				return new Logger(log4net.LogManager.GetLogger(name));
			}

			public ILogger GetLogger(Type type)
			{
				// Type.ToString gives the namespace-qualified name, so loggers get their type's
				// full name.
				return GetLogger(type.ToString());
			}
		}

	}

}
