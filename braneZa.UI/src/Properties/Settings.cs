using System.Configuration;

namespace TorriRa.UI.Properties
{
    /// <summary>
    /// The designer's settings, read from the program's .config file. The report server address
    /// is per user and saved by the report server dialog.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings _default = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return _default; }
        }

        /// <summary>
        /// The last report server the user connected to.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ReportServerURL
        {
            get { return (string)this["ReportServerURL"]; }
            set { this["ReportServerURL"] = value; }
        }

        /// <summary>
        /// The page that Help and the about box open; empty until a deployment sets it.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string SupportURL
        {
            get { return (string)this["SupportURL"]; }
        }
    }
}
