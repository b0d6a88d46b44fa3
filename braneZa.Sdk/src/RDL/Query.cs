/*
 * Models an RDL query: data source name, command type, command text expression, query parameters
 * and timeout, read from XML or built from given values. Changes that alter the query mark the
 * parent DataSet's HasLatestData false so its data is fetched again, which requires ParentElement
 * to be a DataSet. Writing back omits default values. UpdateOwner and UpdateNamedReferences pass
 * the owner report, renamed data sources and revalidation down to the command text and parameters.
 */
using System;
using System.Xml;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using TorriRa.BusinessLayer.Report;
using TorriRa.Logging;

namespace TorriRa.RDL
{
    /// <summary>
    /// Represents a query, used within the RDL DataSetLink subelement. The properties contain
    /// information necessary to make a SQL query to the corresponding database.
    /// </summary>
	[global::System.Serializable()]
	public sealed class Query : ReportLink
    {
		/// <summary>
		/// Only a change to the command text's Source marks the DataSet stale; every other property
		/// name is ignored.
		/// </summary>
		private void CommandText_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "Source":
					((DataSet)ParentElement).HasLatestData = false;
					break;
				default:
					return;
			}
		}

		/// <summary>
		/// Constructs the Report language definition corresponding to the given type. 
		/// Generates a <code>RdlException</code> if error occurred
		/// when parsing the XmlNode
		/// </summary>
		public Query(Report r, IReportLink p, string dataSourceName, string commandText, System.Data.CommandType commandType) : base(r, p)
		{
			// With a null or empty data source name the query stays blank: no command text object
			// is created and CommandType keeps Text. The name goes through the setter, so outside
			// the factory and clone reports it is kept only if a matching DataSource exists.
			if (!string.IsNullOrEmpty(dataSourceName))
			{
				DataSourceName = dataSourceName;
				this.CommandText.SetSourceAndValidate(commandText);
				CommandType = commandType;
			}
		}

		/// <summary>
		/// Constructs the Report language definition corresponding to the given type. 
		/// Generates a <code>RdlException</code> if error occurred
		/// when parsing the XmlNode
		/// </summary>
		public Query(Report r, IReportLink p, XmlNode xNode) : base(r, p)
		{
			if (xNode == null)
				return;

			// The first pass stores DataSourceName directly, skipping the setter's lookup. It must
			// be known before the second pass, because each QueryParameter's Name setter reads its
			// Query's data source name, whatever order the elements come in.
			foreach (XmlNode xCurrNode in xNode.ChildNodes)
			{
				if (xCurrNode.NodeType == XmlNodeType.Element)
				{
					switch (xCurrNode.Name)
					{
						case "DataSourceName":
							_DataSourceName = xCurrNode.InnerText.Trim();
							break;
					}
				}
			}

			foreach (XmlNode xCurrNode in xNode.ChildNodes)
			{
				if (xCurrNode.NodeType == XmlNodeType.Element)
				{
					switch (xCurrNode.Name)
					{
						case "DataSourceName":
							break;
						case "CommandType":
							CommandType = RDLUtil.ConvertToEnum<CommandType>(xCurrNode);
							break;
						case "CommandText":
							CommandText.SetSourceAndValidate(xCurrNode.InnerText.Trim());
							break;
						case "QueryParameters":
							_QueryParameters = new QueryParameters(r, this, xCurrNode);
							break;
						case "Timeout":
							_Timeout = RDLUtil.Integer(xCurrNode.InnerText.Trim());
							break;
						default:
							ProcessUnknownElement(xCurrNode);
							break;
					}
				}
			}

			// A missing element is only logged. An empty DataSourceName element yields an empty
			// string, not null, so it is not reported; _CommandText is null here only when no
			// CommandText element was read.
			if (_DataSourceName == null)
			{
				RDLExceptionHelper.WriteTagNotSpecifiedLoggingException("DataSourceName", GetType().Name);
			}

			if (_CommandText == null)
			{
				RDLExceptionHelper.WriteTagNotSpecifiedLoggingException("CommandText", GetType().Name);
			}
		}
		#region Attributes

        private string _DataSourceName;
		/// <summary>
		/// Name of this query's data source
		/// </summary>
		public string DataSourceName
        {
            get
            {
				return _DataSourceName;
            }

            set
            {
				// For the factory and clone reports the name is taken without lookup and the
				// DataSet is not marked stale; otherwise an unknown name is silently ignored and
				// the old value stays.
				if(_DataSourceName != value)
				{
					if (OwnerReport == Report.ReportForFactory || OwnerReport == Report.ReportForClone)
					{
						_DataSourceName = value;
						OnPropertyChanged("DataSourceName");
					}
					else
					{
						bool DSNameExists = false;
						foreach (DataSource ds in this.OwnerReport.DataSources)
						{
							if (ds.Name == value)
							{
								DSNameExists = true;
								break;
							}
						}
						if (DSNameExists)
						{
							_DataSourceName = value;
							OnPropertyChanged("DataSourceName");
							((DataSet)ParentElement).HasLatestData = false;
						}
					}
				}
            }
        }

		private string _DataSourceDisplayName;
		public string DataSourceDisplayName
		{
			get
			{
				// Refreshed from the data source whose Name matches; when none matches, the last
				// cached display name is returned.
				foreach (DataSource ds in this.OwnerReport.DataSources)
				{
					if (ds.Name == _DataSourceName)
					{
						_DataSourceDisplayName = ds.DisplayName;
					}
				}
				return _DataSourceDisplayName;
			}
			set
			{
				if (this.DataSourceDisplayName != value)
				{
					if (this.OwnerReport.DataSources.Count == 0)
					{
						throw new NotSupportedException("At least one DataSource required.");
					}
					// Only the first data source with this display name is used, and the change
					// goes through DataSourceName, which marks the DataSet stale; an unmatched
					// display name changes nothing.
					foreach (DataSource ds in this.OwnerReport.DataSources)
					{
						if (ds.DisplayName == value)
						{
							this.DataSourceName = ds.Name;
							OnPropertyChanged("DataSourceDisplayName");
							break;
						}
					}
				}
			}
		}

        private CommandType _CommandType = System.Data.CommandType.Text;
        /// <summary>
        /// Type of query--stored procedure, table or SQL.
        /// </summary>
        public CommandType CommandType
        {
            get
            {
                return _CommandType;
            }

            set
            {
				if (_CommandType != value)
				{
					_CommandType = value;
					((DataSet)ParentElement).HasLatestData = false;
				}
            }
        }

		private Expression _CommandText;
		/// <summary>
		/// Query string--including any <code>FilterExpression</code> placement tags--used when
		/// making a query to the database.
		/// </summary>
        public Expression CommandText
        {
            get
            {
				// Created on first access with an empty source and subscribed, so later edits to
				// its Source flag the DataSet as stale.
				if (_CommandText == null)
				{
					_CommandText = new Expression(this.OwnerReport, this, "", ExpressionType.String);
					_CommandText.PropertyChanged += CommandText_PropertyChanged;
				}
				return _CommandText;
            }
        }

        private QueryParameters _QueryParameters;
        /// <summary>
		/// Set of parameters used when querying the database.
		/// </summary>
		public QueryParameters QueryParameters
        {
            get
            {
                if (_QueryParameters == null)
                    _QueryParameters = new QueryParameters(this.OwnerReport, this);
                return _QueryParameters;
            }
        }

        private int _Timeout;
		/// <summary>
		/// Number of seconds to wait during a query before assuming that timeout has occurred
		/// </summary>
		public int Timeout
        {
            get
            {
                return _Timeout;
            }

            set
            {
				if (value < 0)
					throw new ArgumentException("Must be nonnegative.");
                _Timeout = value;
            }
        }

		protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
		{
			rdlWriter.WriteElementString("DataSourceName", _DataSourceName);

			// CommandType is written only when not Text and Timeout only when nonzero, so a
			// default query writes just DataSourceName and CommandText, the latter empty if the
			// command text was never touched.
			if (_CommandType != System.Data.CommandType.Text)
			{
				rdlWriter.WriteElementString("CommandType", RDLUtil.ToString(_CommandType));
			}

			rdlWriter.WriteElementString("CommandText", _CommandText != null ? _CommandText.Source : "");

			if (_Timeout != 0)
			{
				rdlWriter.WriteElementString("Timeout", RDLUtil.ToString(_Timeout));
			}
		}

		protected override void WriteElementRDL(XmlTextWriter rdlWriter)
		{
			//Only Write out if we have query parameters to write
			if (_QueryParameters != null)
			{
				_QueryParameters.WriteRdl(rdlWriter);
			}
		}

		internal override void UpdateOwner(Report ownerReport)
		{
			DEBUGConstraint();
			base.UpdateOwner(ownerReport);

			if (_QueryParameters != null)
			{
				_QueryParameters.UpdateOwner(ownerReport);
			}

			// Like the parameters, the command text is only updated when it exists.
			if (_CommandText != null)
			{
				_CommandText.UpdateOwner(ownerReport);
			}
		}

		public override void UpdateNamedReferences()
		{
			base.UpdateNamedReferences();

			// Only the first DataSource replacement whose old name matches is applied, through the
			// setter, so outside the factory and clone reports the new name must exist among the
			// data sources.
			if (!string.IsNullOrEmpty(_DataSourceName))
			{
				foreach (ObjectReplacement replaceObj in OwnerReport.ObjectReplacementList)
				{
					if (replaceObj.type == ReportElementType.DataSource && replaceObj.oldName.Equals(DataSourceName))
					{
						DataSourceName = replaceObj.newName;
						break;
					}
				}
			}

			if (_CommandText != null)
			{
				CommandText.Validate(true);
			}
			if (_QueryParameters != null)
			{
				QueryParameters.UpdateNamedReferences();
			}
		}

		protected override void DEBUGConstraint()
		{
			// Frame 1 is the method that called this one, such as UpdateOwner.
			StackTrace StackTrace = new StackTrace();
			string sCallingMethod = StackTrace.GetFrame(1).GetMethod().Name;

			System.Diagnostics.Trace.WriteLine("Entering Check Constraint for " + GetTag() + " called by " + sCallingMethod);
		}
		#endregion
    }
}
