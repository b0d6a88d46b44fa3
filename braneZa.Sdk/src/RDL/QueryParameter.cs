/*
 * Holds one named query parameter whose value is an expression, parsed from a Name attribute and a
 * Value child or built from a name and value. It must sit three levels below a DataSet
 * (QueryParameters, then Query, then DataSet), because name, value and tmpValue changes mark that
 * DataSet stale.
 */
using System.ComponentModel;

using System.Diagnostics;
using System.Xml;

using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
	[global::System.Serializable()]
	public sealed class QueryParameter : ReportLink, IIdentifiable, IRdlBase, INotifyPropertyChanged
	{
		/// <summary>
		/// Only a Source change on the value marks the DataSet stale.
		/// </summary>
		private void Value_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "Source":
					((DataSet)ParentElement.ParentElement.ParentElement).HasLatestData = false;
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
		/// 
		public QueryParameter(Report r, IReportLink p, string name, string value) : base(r, p)
		{
			// Both name and value must be non-empty, otherwise the parameter stays blank; _Name is
			// set directly, skipping name resolution and the stale flag.
			if (!string.IsNullOrEmpty(name) && value != null && value != "")
			{
				_Name = name;
				Value.SetSourceAndValidate(value);
			}
		}

		/// <summary>
		/// Constructs the Report language definition corresponding to the given type. 
		/// Generates a <code>RdlException</code> if error occurred
		/// when parsing the XmlNode
		/// </summary>
		public QueryParameter(Report r, IReportLink p, XmlNode xNode) : base(r, p)
		{
			foreach (XmlAttribute xAttr in xNode.Attributes)
			{
				switch (xAttr.Name)
				{
					case "Name":
						// The setter reads the parent Query's DataSourceName, which the Query
						// constructor stores before building its parameters.
						Name = xAttr.Value.ToString();
						break;
					default:
						ProcessUnknownAttribute(xAttr);
						break;
				}
			}

			foreach (XmlNode xCurrNode in xNode.ChildNodes)
			{
				if (xCurrNode.NodeType == XmlNodeType.Element)
				{
					switch (xCurrNode.Name)
					{
						case "Value":
							Value.SetSourceAndValidate(xCurrNode.InnerText.Trim());
							break;
						default:
							ProcessUnknownElement(xCurrNode);
							break;
					}
				}
			}

			if (Name == null)
			{
				RDLExceptionHelper.WriteTagNotSpecifiedLoggingException("Name", GetType().Name);
			}

			if (Value == null)
			{
				RDLExceptionHelper.WriteTagNotSpecifiedLoggingException("Value", GetType().Name);
			}
		}
		#region Properties

		private string _Name;
		public string Name
		{
			get
			{
				return _Name;
			}

			set
			{
				// The name is kept as given only outside the factory report when the query's data
				// source uses OLEDB; otherwise QueryParameters.ResolveName decides it. Every
				// assignment marks the DataSet stale.
				string dsName = ((Query)ParentElement.ParentElement).DataSourceName;
				if (OwnerReport != Report.ReportForFactory && OwnerReport.DataSources[dsName].ConnectionProperties != null && OwnerReport.DataSources[dsName].ConnectionProperties.DataProvider == DataProviderType.OLEDB)
				{
					_Name = value;
				}
				else
				{
					_Name = ((QueryParameters)ParentElement).ResolveName(value);
				}
                ((DataSet)ParentElement.ParentElement.ParentElement).HasLatestData = false;
            }
		}

		public string DisplayName
		{
			get
			{
				return _Name;
			}

			set
			{
			}
		}

		private Expression _Value;
		public Expression Value
		{
			get
			{
				if (_Value == null)
				{
					// Created lazily as an empty Variant expression parented to this parameter,
					// subscribed so Source edits mark the data stale.
					_Value = new Expression(OwnerReport, this, "", ExpressionType.Variant);
					_Value.ParentElement = this;
					_Value.PropertyChanged += Value_PropertyChanged;
				}
				return _Value;
			}
		}

		/// <summary>
		/// Update QueryParameter value for the Query being processed.
		/// Used when not saving the RDL and
		/// just updating the QueryParameter value.
		/// </summary>
		private object _tmpValue;
		public object tmpValue
		{
			get
			{
				return _tmpValue;
			}
			// Marks the DataSet stale on every assignment, even an unchanged value.
			set
			{
				_tmpValue = value;
				((DataSet)ParentElement.ParentElement.ParentElement).HasLatestData = false;
			}
		}
		#endregion

		protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
		{
			rdlWriter.WriteAttributeString("Name", _Name);
			// Reading Value creates an empty expression if none existed, so a Value element is
			// always written.
			rdlWriter.WriteElementString("Value", Value.Source);
		}

		internal override void UpdateOwner(Report ownerReport)
		{
			DEBUGConstraint();

			base.UpdateOwner(ownerReport);
			if (_Value != null)
			{
				_Value.UpdateOwner(ownerReport);
			}
		}

		public override void UpdateNamedReferences()
		{
			base.UpdateNamedReferences();

			if (_Value != null)
			{
				Value.Validate(true);
			}
		}

		protected override void DEBUGConstraint()
		{
			StackTrace StackTrace = new StackTrace();
			string sCallingMethod = StackTrace.GetFrame(1).GetMethod().Name;

			System.Diagnostics.Trace.WriteLine("Entering Check Constraint for " + GetTag() + " called by " + sCallingMethod);
		}
	}
}
