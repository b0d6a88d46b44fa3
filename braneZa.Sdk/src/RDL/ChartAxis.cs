using System.Xml;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
	#region ChartAxis Class (base for Category and ValueAxis)
	/// <summary>
	/// Represents the Classes for the ChartAxis Class.
	/// </summary>
	public class ChartAxis : ReportLink
	{
		#region Attributes
		private Axis _Axis;
		#endregion

		#region Constructor
		public ChartAxis(Report r, ReportLink p) : base(r, p){}

		public ChartAxis(Report r, ReportLink p, XmlNode xNode): base(r,p)
		{
			// loop thru all child nodes
			foreach(XmlNode xNodeLoop in xNode.ChildNodes)
			{
				// Only element children count; text, whitespace and comment nodes are skipped.
				if (xNodeLoop.NodeType == XmlNodeType.Element)
				{
					switch (xNodeLoop.Name)
					{
						// A repeated Axis element replaces the one read before it.
						case "Axis":
							_Axis = new Axis(r, this, xNodeLoop);
							break;
						default:
							ProcessUnknownElement(xNodeLoop);
							break;
					}
				}
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// The Category Axis and Value Axis that represent the metadata for the Axis.
		/// </summary>
		public Axis Axis
		{
			// Created on first read, so this never returns null, and after any read
			// WriteElementRDL has an Axis to write.
			get { return _Axis == null? _Axis = new Axis(OwnerReport, this): _Axis; }
		}
		#endregion

		#region Methods
		override protected void WriteElementRDL(XmlTextWriter rdlWriter) 
		{
			// Write the contained elements
			Axis.WriteRdl(rdlWriter);
		}

		internal override object	Clone(IReportLink parentLink)
		{   // check constraints
			DEBUGConstraint();

			// parentLink is the new, empty copy built by the subclass, not the parent; the copied
			// Axis is parented to that copy.
			ChartAxis ca = (ChartAxis)parentLink;

			// shallow copy everything
			// but do deep copy of the Axis
			if (_Axis != null)
				ca._Axis  = (Axis) _Axis.Clone(ca);

			return ca;
		}

		// walk tree to update references to owning Page, Report and RepeatDependencyManagement
		internal override void UpdateOwner(Report ownerReport)
		{
			DEBUGConstraint();

			base.UpdateOwner(ownerReport);
						
			if (_Axis != null)
				_Axis.UpdateOwner(ownerReport);
		}

		public override void UpdateNamedReferences()
		{
			base.UpdateNamedReferences();
			if (_Axis != null)
				Axis.UpdateNamedReferences();
		}
		#endregion
	
		#region Debug and Trace Methods
		override protected void DEBUGConstraint()
		{
			// Frame 1 is the method that called this one, so the trace names the caller.
			string sClassName = new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().Name;
			System.Diagnostics.Trace.WriteLine("Entering Check Constraint for " + GetTag() + " called by " + sClassName);
		}

		#endregion
	}
	#endregion

	#region CategoryAxis - A chart's category Axis.
	/// <summary>
	/// The Category Axis associated with a chart.
	/// </summary>
	public sealed class CategoryAxis : ChartAxis
	{
		#region Constructors
		public CategoryAxis(Report r, ReportLink p) : base(r, p)
		{
		}

		internal CategoryAxis(Report r, ReportLink p, XmlNode xNode) : base(r, p, xNode)
		{
		}

		#endregion

		#region Methods
		internal override object Clone(IReportLink parentLink)
		{   // check constraints
			DEBUGConstraint();

			// The empty copy is built under the new parent first; the base Clone then fills in its
			// Axis.
			CategoryAxis cs = new CategoryAxis(Report.ReportForClone, (ReportLink)parentLink);

			cs = (CategoryAxis) base.Clone(cs);

			return cs;
		}
		#endregion
	}
	#endregion
}
