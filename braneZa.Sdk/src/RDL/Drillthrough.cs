/*
 * Models a drillthrough link that names a target report and an optional set of parameters. It is
 * built either from a report name or by walking the child elements of an XML node. When written
 * out, ReportName is emitted as a property element and the Parameters are emitted only if they
 * were ever created. Clone, UpdateOwner and UpdateNamedReferences each pass the same Parameters
 * object on, so it follows the link when the link is copied, moved or renamed.
 */
using System;
using System.Xml;

using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
	[Serializable]
	public sealed class Drillthrough : ReportLink
	{
		private string _ReportName;
		private Parameters _Parameters;

		public Drillthrough(Report r, ReportLink p, string reportName) : base(r, p)
		{
			_ReportName = reportName;
		}

		public Drillthrough(Report r, ReportLink p, XmlNode xNode) : base(r,p)
		{
			//loop thru all child nodes
			foreach(XmlNode xNodeLoop in xNode.ChildNodes)
			{
				if (xNodeLoop.NodeType == XmlNodeType.Element)
				{
					switch (xNodeLoop.Name)
					{
						case "ReportName":
							// The text goes through the property setter, so empty text is reported
							// and a change raises PropertyChanged.
							ReportName = xNodeLoop.InnerText.Trim();
							break;
						case "Parameters":
							_Parameters = new Parameters(r, this, xNodeLoop);
							break;
						default:
							ProcessUnknownElement(xNodeLoop);
							break;
					}
				}
			}

			// This is checked after the loop because ReportName may appear anywhere among the
			// child elements.
			if (_ReportName == null)
				RDLExceptionHelper.WriteTagNotSpecifiedLoggingException("ReportName", GetType().Name);
		}

		public string ReportName
		{
			get {return _ReportName;}
			set 
			{
				if (String.IsNullOrEmpty(value))
					RDLExceptionHelper.WriteNoEmptyValueAllowedMessage("ReportName", GetType().Name);

				if (_ReportName != value)
				{
                    _ReportName = value;
                    OnPropertyChanged("ReportName");
                }
			}
		}

		public Parameters Parameters
		{
			get 
			{ 
				// Created lazily, so reading this getter even once makes WriteElementRDL emit a
				// Parameters element, which may be empty.
				if (_Parameters == null)
					_Parameters = new Parameters(OwnerReport, this);
				return _Parameters;
			}
		}

		#region Protected Section
		protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
		{
			rdlWriter.WriteElementString("ReportName", RDLUtil.ToString(ReportName));
		}

		protected override void WriteElementRDL(XmlTextWriter rdlWriter)
		{
			if (_Parameters != null)
				_Parameters.WriteRdl(rdlWriter);
		}
		#endregion

		#region Internal Section
		internal override object Clone(IReportLink parentLink)
		{
			DEBUGConstraint();

			Drillthrough clone = new Drillthrough(Report.ReportForClone, (ReportLink)parentLink, "dumyreport"); 

			// The field is assigned directly, so the setter's empty check and PropertyChanged
			// notification do not run for the copy.
			clone._ReportName = _ReportName;
			if (_Parameters != null)
				clone._Parameters = (Parameters)_Parameters.Clone(clone);
			return clone;

		}

		internal override void UpdateOwner(Report ownerReport)
		{
			DEBUGConstraint();

			base.UpdateOwner (ownerReport);

			if (_Parameters != null)
				_Parameters.UpdateOwner(ownerReport);

		}
		#endregion

		#region Public Section
		public override void UpdateNamedReferences()
		{
			base.UpdateNamedReferences ();

			if (_Parameters != null)
				Parameters.UpdateNamedReferences();
		}

		#endregion

		#region Debug Section
		protected override void DEBUGConstraint()
		{
			// Frame 1 is the method that called DEBUGConstraint, for example Clone or UpdateOwner.
			string callingMethod = new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().Name;
			System.Diagnostics.Trace.WriteLine("Entering Check Constraint for "+this.GetTag()+" called by "+callingMethod);
		}		
		#endregion

	}
}
