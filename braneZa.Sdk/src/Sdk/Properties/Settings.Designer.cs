namespace TorriRa.Sdk.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "8.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public long PeerIdentifierGeneratorSalt {
            get {
                return ((long)(this["PeerIdentifierGeneratorSalt"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string PeerFriendlyName {
            get {
                return ((string)(this["PeerFriendlyName"]));
            }
            set {
                this["PeerFriendlyName"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("net.tcp://peerhost.example:999/peerresolver")]
        public global::System.Uri PeerResolver {
            get {
                return ((global::System.Uri)(this["PeerResolver"]));
            }
            set {
                this["PeerResolver"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5192")]
        public short PeerPortStart {
            get {
                return ((short)(this["PeerPortStart"]));
            }
            set {
                this["PeerPortStart"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public short PeerPortRange {
            get {
                return ((short)(this["PeerPortRange"]));
            }
            set {
                this["PeerPortRange"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("lanvania/directconnection")]
        public string PeerDirectConnectionPath {
            get {
                return ((string)(this["PeerDirectConnectionPath"]));
            }
            set {
                this["PeerDirectConnectionPath"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("00:01:00")]
        public global::System.TimeSpan QueryLifetime {
            get {
                return ((global::System.TimeSpan)(this["QueryLifetime"]));
            }
            set {
                this["QueryLifetime"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Type")]
        public string BrowseField1 {
            get {
                return ((string)(this["BrowseField1"]));
            }
            set {
                this["BrowseField1"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("complete")]
        public string BrowseType1 {
            get {
                return ((string)(this["BrowseType1"]));
            }
            set {
                this["BrowseType1"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Description")]
        public string BrowseField2 {
            get {
                return ((string)(this["BrowseField2"]));
            }
            set {
                this["BrowseField2"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("keyword")]
        public string BrowseType2 {
            get {
                return ((string)(this["BrowseType2"]));
            }
            set {
                this["BrowseType2"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Name")]
        public string BrowseField3 {
            get {
                return ((string)(this["BrowseField3"]));
            }
            set {
                this["BrowseField3"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("complete")]
        public string BrowseType3 {
            get {
                return ((string)(this["BrowseType3"]));
            }
            set {
                this["BrowseType3"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.ConnectionString)]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Data Source=localhost\\SQLEXPRESS;Integrated Security=True")]
        public string ConnectionString {
            get {
                return ((string)(this["ConnectionString"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://localhost/ReportServer/ReportExecution2005.asmx")]
        public string _braneZa_Sdk_ReportExecution2005_ReportExecutionService {
            get {
                return ((string)(this["_braneZa_Sdk_ReportExecution2005_ReportExecutionService"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://localhost/ReportServer/ReportService2005.asmx")]
        public string _braneZa_Sdk_ReportService2005_ReportingService2005 {
            get {
                return ((string)(this["_braneZa_Sdk_ReportService2005_ReportingService2005"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("/My Reports")]
        public string PublishingFolder {
            get {
                return ((string)(this["PublishingFolder"]));
            }
            set {
                this["PublishingFolder"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("&rs:Command=Render&rs:format=HTML4.0")]
        public string ViewerCommand {
            get {
                return ((string)(this["ViewerCommand"]));
            }
            set {
                this["ViewerCommand"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3")]
        public int DBLogonAttempts {
            get {
                return ((int)(this["DBLogonAttempts"]));
            }
            set {
                this["DBLogonAttempts"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5")]
        public int DBConnectionTimeout {
            get {
                return ((int)(this["DBConnectionTimeout"]));
            }
            set {
                this["DBConnectionTimeout"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("error")]
        public string LoggingLevel {
            get {
                return ((string)(this["LoggingLevel"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public int DBSampleDataRows {
            get {
                return ((int)(this["DBSampleDataRows"]));
            }
            set {
                this["DBSampleDataRows"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("00:00:05")]
        public global::System.TimeSpan CommunicationSendTimeout {
            get {
                return ((global::System.TimeSpan)(this["CommunicationSendTimeout"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("msolap;msdatashape;msdmine;msdasql;msidxs;enumerator")]
        public string DBOleDbProviderFilterSet {
            get {
                return ((string)(this["DBOleDbProviderFilterSet"]));
            }
            set {
                this["DBOleDbProviderFilterSet"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("00:00:01")]
        public global::System.TimeSpan CommunicationWaitForOnlineTimeout {
            get {
                return ((global::System.TimeSpan)(this["CommunicationWaitForOnlineTimeout"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100000")]
        public int DataBatchSize {
            get {
                return ((int)(this["DataBatchSize"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("300")]
        public int DataQueryTimeout {
            get {
                return ((int)(this["DataQueryTimeout"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool LoggingToConsole {
            get {
                return ((bool)(this["LoggingToConsole"]));
            }
        }
    }
}
