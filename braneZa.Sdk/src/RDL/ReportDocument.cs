/*
 * Gives table headers and footers a shared model that is read from, and written back to, an RDL
 * element. The XML constructor fills a TableRows collection and a RepeatOnNewPage flag. The
 * writers emit them again, and the name, owner and reference updates pass through to the rows. A
 * small identifier type sets a static flag on BaseIdentifier.
 */
using System;
using System.Xml;
using System.Data;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Web.Services;
using System.Web.Services.Protocols;
using log4net;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
	/// <summary>
	/// Base class for TableHeader and TableFooter
	/// </summary>
	public abstract class TableHeaderFooter : ReportLink, ITableRowSection
	{
		TableRows _TableRows;
		bool _RepeatOnNewPage;	//	If True, Specifies that the table footer will be displayed at the bottom of each page

		internal TableHeaderFooter(Report r, IReportLink p) : 
			base(r, p)
		{
			_TableRows=new TableRows(r, this);		// 0 or more occurances
		}

		/// <summary>
		/// Only element children are examined, so text and comments are skipped. If no TableRows
		/// element appears, a logging exception helper is called and _TableRows stays null.
		/// </summary>
		internal TableHeaderFooter(Report r, ReportLink p, XmlNode xNode) : 
			base(r, p)
		{
			foreach (XmlNode xNodeLoop in xNode.ChildNodes)
			{
				if (xNodeLoop.NodeType == XmlNodeType.Element)
				{
					switch (xNodeLoop.Name)
					{
						case "TableRows":
							_TableRows = new TableRows(r, this, xNodeLoop);
							break;
						case "RepeatOnNewPage":		
							_RepeatOnNewPage= RDLUtil.Boolean(xNodeLoop.InnerText.Trim());
							break;
						default:
							ProcessExtraElement(xNodeLoop);
							break;
					}
				}
			}

			// Check Contraints
			if (_TableRows == null)
			{
                RDLExceptionHelper.WriteTagNotSpecifiedLoggingException("TableRows", this.GetType().Name);
			}

		}

		/// <summary>
		/// Subclasses can override this to accept their own child elements; the default passes them
		/// to the unknown-element handling.
		/// </summary>
		protected virtual void ProcessExtraElement(XmlNode xNodeLoop)
		{
			this.ProcessUnknownElement(xNodeLoop);
		}

		/// <summary>
		/// Returns Data within a TableRows element
		/// </summary>
		public TableRows TableRows
		{
			// An empty collection is created here on first access when parsing or construction
			// left the field null.
			get { 
				if (_TableRows == null)
				{
					_TableRows = new TableRows(this.OwnerReport, this);
				}
				return _TableRows;
			}
		}

		/// <summary>
		/// If True, Specifies that the table footer will be displayed at the bottom of each page
		/// </summary>
		public bool RepeatOnNewPage	 
		{	
			get	
			{ 
				return _RepeatOnNewPage;
			}
			set
			{
				// Assigning the same value raises no change notification.
				if(_RepeatOnNewPage != value)
				{
					_RepeatOnNewPage = value;
					OnPropertyChanged("RepeatOnNewPage");
				}
			}
		}


		override protected void WritePropertyRDL(XmlTextWriter rdlWriter) 
		{ 
			// False is the default, so the element is written only when the flag is true.
			if (_RepeatOnNewPage)
				rdlWriter.WriteElementString("RepeatOnNewPage", RDLUtil.ToString(_RepeatOnNewPage));
		}

		override protected void WriteElementRDL(XmlTextWriter rdlWriter) 
		{ 
			_TableRows.WriteRdl(rdlWriter);
		}

		internal override void SyncNames(SyncType type)
		{
			this._TableRows.SyncNames(type);
		}

		internal object Clone(IReportLink reportLink, IReportLink parentLink)
		{
			DEBUGConstraint();
			// reportLink must be a TableHeaderFooter; its rows are cloned with it as their new
			// parent.
			TableHeaderFooter thf = (TableHeaderFooter) reportLink;
			thf._TableRows =(TableRows)this._TableRows.Clone(thf);
			thf._RepeatOnNewPage = this._RepeatOnNewPage;
			return thf;
		}


		internal override void UpdateOwner(Report ownerReport)
		{
			DEBUGConstraint();
			base.UpdateOwner (ownerReport);
			this._TableRows.UpdateOwner(ownerReport);
		}

		 override public void UpdateNamedReferences()
		{
			base.UpdateNamedReferences();

			if (_TableRows != null)
			{
				TableRows.UpdateNamedReferences();
			}
		}

		protected override void DEBUGConstraint()
		{
			// Frame 1 is the method that called this one, for example Clone or UpdateOwner.
			string methodFrom = new StackTrace().GetFrame(1).GetMethod().Name;
			Trace.WriteLine("Entering Check Constraint for " + this.GetTag() + " called by " + methodFrom);
		}
	}


	/// <summary>
	/// DisplayName is a simple string version of ReportItem.Name
	/// </summary>
    internal sealed class DisplayNameIdentifier : BaseIdentifier
    {
        /// <summary>
        /// The static constructor runs once, before the first use of this type.
        /// </summary>
        static DisplayNameIdentifier()
        {
            BaseIdentifier.ClsCompliant = false;
        }
		internal DisplayNameIdentifier(Report report): base(report) {}
    }

}
