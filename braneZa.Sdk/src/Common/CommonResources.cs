using System;
using System.Globalization;
using System.Resources;

namespace TorriRa.Common
{
	/// <summary>
	/// The core's string table (CommonResources.resx), read by key. A key that the table does not
	/// hold is returned as it is.
	/// </summary>
	public static class CommonResources
	{
		private static readonly ResourceManager _ResourceManager =
			new ResourceManager("TorriRa.Common.CommonResources", typeof(CommonResources).Assembly);

		public static string GetString(string key)
		{
			if (key == null)
			{
				throw new ArgumentNullException("key");
			}
			string text = _ResourceManager.GetString(key, CultureInfo.CurrentUICulture);
			return text ?? key;
		}

		/// <summary>
		/// The text of the key, formatted with args in the current culture.
		/// </summary>
		public static string FormatString(string key, params object[] args)
		{
			string text = GetString(key);
			if (args == null || args.Length == 0)
			{
				return text;
			}
			return string.Format(CultureInfo.CurrentCulture, text, args);
		}
	}
}
