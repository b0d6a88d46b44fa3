/*
 * Holds a data source's connection settings: provider type, connection-string expression,
 * integrated-security flag and password prompt. These are read from RDL XML and written back to
 * it. ParentElement is always cast to DataSource, and that parent is told its dataset cache
 * changed when the provider, the prompt or the connect string's Source changes. A
 * connection-string helper comes from the parent's DbDataProvider and is dropped when the provider
 * changes. It lets the code blank the password, and for SafeConnectString the user name too, while
 * the written or cloned string is made, with IgnorePropertyChanges raised around the edit.
 */
using System;
using System.Xml;
using TorriRa.BusinessLayer.Report;
using TorriRa.BusinessLayer.DataAccess;
using TorriRa.RDLReportEngine.DataAccess;

namespace TorriRa.RDL
{
    /// <summary>
    /// How to connect to the database; needed for each DataSource used.
    /// </summary>
    public sealed class ConnectionProperties : ReportLink
    {
        DataProviderType _DataProvider;		// The type of database we are connecting to
        Expression _ConnectString;			// The connection string required to connect to database.
        bool _IntegratedSecurity;		    // True when integrated security should be used
        bool _IntegratedSecuritySet;        // Has this element been set	
        string _Prompt;					    // Prompt presented to user by client for password

        ConnectionStringHelper _connectionStringHelper;
 
        /// <summary>
        /// Nothing is set here, and the connect-string expression is only created on first read of
        /// ConnectString.
        /// </summary>
        internal ConnectionProperties(Report r, ReportLink p): base(r, p)
        {
        }

        internal ConnectionProperties(Report r, ReportLink p, DataProviderType dataProvider, string connectionString)
            :base(r, p)
        {
            // Goes through the setter, so the parent DataSource is notified if the provider
            // differs from the default.
            DataProvider = dataProvider;
            // A null or empty string leaves the connect-string expression uncreated.
            if (!string.IsNullOrEmpty(connectionString))
            {
                ConnectString.SetSourceAndValidate(connectionString);
            }
        }


        internal ConnectionProperties(Report r, ReportLink p, XmlNode xNode):base(r, p)
        {
            // A null node gives an object with default values, and the missing-ConnectString check
            // is not run.
            if (xNode == null)
                return;

            foreach (XmlNode xNodeLoop in xNode.ChildNodes)
            {
                if (xNodeLoop.NodeType != XmlNodeType.Element)
                    continue;
                switch (xNodeLoop.Name)
                {
                    case "DataProvider":
                        DataProvider = RDLUtil.ConvertToDataProvider(xNodeLoop.InnerText);
                        // Only SQL and OLEDB are accepted. Any other provider throws, and its
                        // name is carried in the inner exception.
                        if (DataProvider != DataProviderType.SQL && DataProvider != DataProviderType.OLEDB)
                        {
                            throw new Exception("DataProvider is not supported", new Exception(DataProvider.ToString()));
                        }
                        break;
                    case "ConnectString":
                        // Going through the property creates the expression and hooks its
                        // PropertyChanged handler before the source is set.
                        ConnectString.SetSourceAndValidate(xNodeLoop.InnerText.Trim());
                        break;
                    case "IntegratedSecurity":
                        // The setter also marks the flag as explicitly set, so it is written back
                        // even when false.
                        IntegratedSecurity = RDLUtil.Boolean(xNodeLoop.InnerText.Trim());
                        break;
                    case "Prompt":
                        Prompt = xNodeLoop.InnerText;
                        break;
                    default:
                        ProcessUnknownElement(xNodeLoop);
                        break;
                }
            }

            // The property creates the expression on demand, so in practice this reports a missing
            // or empty source through RDLExceptionHelper.
            if (ConnectString == null || string.IsNullOrEmpty(ConnectString.Source))
            {
                RDLExceptionHelper.WriteTagNotSpecifiedMessage("ConnectString", GetType().Name);
            }
        }

        void ConnectString_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only changes to Source reach the parent; other property names are ignored.
            switch (e.PropertyName)
            {
                case "Source":
                    DataSource ds = (DataSource)ParentElement;
                    ds.DataSetCacheChanged();
                    break;
                default:
                    break;
            }
        }
        #region Properties
        public DataProviderType DataProvider
        {
            get
            {
                return _DataProvider;
            }
            set
            {
                if (_DataProvider != value)
                {
                    _DataProvider = value;
                    // Cleared so the next read of ConnectionStringHelper fetches the helper for
                    // the new provider.
                    _connectionStringHelper = null;
                    DataSource ds = (DataSource)ParentElement;
                    ds.DataSetCacheChanged();
                }
            }
        }

        /// <summary>
        /// The helper comes from the parent DataSource's DbDataProvider. While there is no provider
        /// it stays null and is looked up again on the next read. Once found it is kept until the
        /// provider type changes.
        /// </summary>
        public ConnectionStringHelper ConnectionStringHelper
        {
            get
            {
                if (_connectionStringHelper == null)
                {
                    DataSource ds = (DataSource)ParentElement;
                    if (ds.DbDataProvider != null)
                    {
                        _connectionStringHelper = ds.DbDataProvider.ConnectionStringHelper;
                    }
                }
                return _connectionStringHelper;
            }
        }

        internal void SyncConnectionString()
        {
            DataSource ds = (DataSource)ParentElement;
            // The helper gets the flag only when a helper exists and IntegratedSecurity was
            // explicitly assigned; the helper is assumed to be a ConnectionStringHelperImpl.
            if (ConnectionStringHelper != null && HasIntegratedSecurity)
            {
                ((ConnectionStringHelperImpl)ConnectionStringHelper).IntegratedSecurity = IntegratedSecurity;
            }
        }

        public Expression ConnectString
        {
            get
            {
                if (_ConnectString == null)
                {
                    // Created once with an empty source, so the handler is attached exactly once.
                    _ConnectString = new Expression(this.OwnerReport, this, "", ExpressionType.String);
                    _ConnectString.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(ConnectString_PropertyChanged);
                }
                return _ConnectString;
            }
        }

        public Expression SafeConnectString
        {
            get
            {
                // Without a helper the credentials can't be separated, so the source is cloned as it stands.
                if (this.ConnectionStringHelper == null)
                    return (Expression)this.ConnectString.Clone();
                // User name and password are saved, set to null, the clone taken, then restored.
                // For example, with user "a" and password "b" the clone has neither, while this
                // object still holds both.
                ConnectString.IgnorePropertyChanges = true;
                string username = this.ConnectionStringHelper.UserName;
                string password = this.ConnectionStringHelper.Password;

                this.ConnectionStringHelper.Password = null;
                this.ConnectionStringHelper.UserName = null;
                Expression clone = (Expression)this.ConnectString.Clone();

                this.ConnectionStringHelper.Password = password;
                this.ConnectionStringHelper.UserName = username;

                ConnectString.IgnorePropertyChanges = false;
                return clone;
            }
        }

        public bool HasIntegratedSecurity
        {
            get
            {
                // True after any assignment to IntegratedSecurity, even one that repeats the
                // current value.
                return this._IntegratedSecuritySet;
            }
        }

        public bool IntegratedSecurity
        {
            get { return _IntegratedSecurity; }
            set 
            {
                // Set before the comparison so that assigning the current value still counts as
                // specified.
                _IntegratedSecuritySet = true;
                if (_IntegratedSecurity != value)
                {
                    _IntegratedSecurity = value; 
                }
            }
        }

        public string Prompt
        {
            get { return _Prompt; }
            set
            {
                // Unlike IntegratedSecurity, the prompt has no set-flag, and the cache is notified
                // only on a real change.
                if (_Prompt != value)
                {
                    _Prompt = value;
                    DataSource ds = (DataSource)ParentElement;
                    ds.DataSetCacheChanged();
                }
            }
        }
        #endregion
        protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
        {
            // The provider is always written, even when it is the default.
            rdlWriter.WriteElementString("DataProvider", RDLUtil.ConvertToString(this._DataProvider));

            ConnectionStringHelper csh = null;
            string password = null;
            bool helperFailed = false;
            try
            {
                csh = this.ConnectionStringHelper;
                password = csh.Password;
                // An empty password becomes null, so the later restore puts back null instead of
                // an empty string.
                if (string.IsNullOrEmpty(password))
                    password = null;
            }
            catch (Exception)
            {
                // A null helper makes the Password read throw, which lands here too, as does any
                // exception from the helper. The fallback writes Source without blanking anything.
                helperFailed = true;
            }

            if (helperFailed)
            {
                rdlWriter.WriteElementString("ConnectString", ConnectString.Source);
            }
            else
            {
                // to stop the password from being displayed in the connection string XML element
                ConnectString.IgnorePropertyChanges = true;
                csh.Password = null;
                rdlWriter.WriteElementString("ConnectString", ConnectString.Source);
                // Restored right after writing, so the in-memory connect string keeps its
                // password.
                csh.Password = password;
                ConnectString.IgnorePropertyChanges = false;
            }

            if (this.HasIntegratedSecurity)
            {
                // Written in lower case, for example "true" or "false".
                rdlWriter.WriteElementString("IntegratedSecurity",
                                             RDLUtil.ToString(this._IntegratedSecurity).ToLowerInvariant());
            }
            // A null or empty prompt is left out.
            if (!string.IsNullOrEmpty(this._Prompt))
            {
                rdlWriter.WriteElementString("Prompt", this._Prompt);
            }
        }


        internal override void UpdateOwner(Report ownerReport)
        {
            // Writes a trace line naming the caller before the owner is updated.
            DEBUGConstraint();
            base.UpdateOwner(ownerReport);

            if (_ConnectString != null)
                _ConnectString.UpdateOwner(ownerReport);
        }

        public override void UpdateNamedReferences()
        {
            base.UpdateNamedReferences();
            if (_ConnectString != null)
            {
                // Validated again after the base updates references, and only if already created,
                // so no empty expression is made here.
                ConnectString.Validate(true);
            }
        }

        protected override void DEBUGConstraint()
        {
            System.Diagnostics.StackTrace oTrace = new System.Diagnostics.StackTrace();
            // Frame 1 is the method that called DEBUGConstraint, for example UpdateOwner.
            string sFunction = oTrace.GetFrame(1).GetMethod().Name;
            System.Diagnostics.Trace.WriteLine("Entering Check Constraint for " + GetTag() + " called by " + sFunction);
        }
    }
}
