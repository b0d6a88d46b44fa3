namespace TorriRa.RDL
{
	using System;

	/// <summary>
	/// Defines the plot area of a chart.
	/// </summary>
	[Serializable]
	public sealed class PlotArea : ReportLink
	{
		Style _Style;			// style information

		public PlotArea(Report r, ReportLink p):
			base(r, p)
		{}

		public PlotArea(Report r, ReportLink p, System.Xml.XmlNode xNode): 
			base(r, p)
		{
			foreach (System.Xml.XmlNode xNodeLoop in xNode.ChildNodes)
			{
				// Text, whitespace and comment nodes are skipped.
				if (xNodeLoop.NodeType != System.Xml.XmlNodeType.Element)
					continue;

				switch (xNodeLoop.Name)
				{	
					case "Style":
						// If several Style elements occur, the last one read replaces the earlier
						// ones.
						_Style = new Style(r, this, xNodeLoop);
						break;
					default: ProcessUnknownElement(xNodeLoop); break;
				}
			}
		}
	
		#region Property Helpers
		public bool HasStyle
		{
			get {return _Style != null;}
		}
		#endregion

		#region Properties
		public Style Style
		{
			// Reading this property creates an empty Style when none exists, so HasStyle turns
			// true afterwards; test HasStyle first to avoid that.
			get 
			{   if (_Style == null)
					_Style = new Style(this.OwnerReport, this);
				return _Style; 
			}
		}
		#endregion

		protected override void WriteElementRDL(System.Xml.XmlTextWriter rdlWriter)
		{	
			if (this._Style != null)
				this._Style.WriteRdl(rdlWriter);
		}

		/// <summary>
		/// Returns true if destination is equal to the default value
		/// </summary>
		/// <returns></returns>
		protected internal override bool IsDefault()
		{	
			return (_Style == null || _Style.IsDefault());
		}

		/// <summary>
		/// Returns a duplicate PlotArea.
		///		parentLink should be the cloned container for PlotArea.			
		/// </summary>
		/// <param name="parentLink"></param>
		/// <returns></returns>
		internal override object Clone(TorriRa.BusinessLayer.Report.IReportLink parentLink)
		{
			this.DEBUGConstraint();
			PlotArea pa = new PlotArea(Report.ReportForClone, (ReportLink)parentLink);

			// Passing the clone as parent makes the copied Style belong to the new PlotArea rather
			// than to this one.
			if (_Style != null)
				pa._Style = (Style) _Style.Clone(pa);

			return pa;
		}

		/// <summary>
		/// Updates any references to owner report and its sub Reportitems/Sections.
		///		Called both after the item is cloned and when the items is added 
		///		to a collection
		/// </summary>
		/// <param name="r"></param>
		internal override void UpdateOwner(Report r)
		{
			this.DEBUGConstraint();
			base.UpdateOwner (r);
			if (_Style != null)
				_Style.UpdateOwner(r);
		}

		/// <summary>
		/// Updates all names which must be unique within the scope of the report to be globally unique
		///	by using the name of this report item within the name
		/// </summary>
		public override void UpdateNamedReferences()
		{  
			base.UpdateNamedReferences ();
			// Checking the field before using the property keeps this call from creating an empty
			// Style.
			if (_Style != null)
				this.Style.UpdateNamedReferences();
		}

		/// <summary>
		/// Prints name of method to Trace.Writeline.
		/// </summary>
		protected override void DEBUGConstraint() 
		{
			// Frame 1 is the method that called this one, such as Clone or UpdateOwner.
			string methodName = new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().Name;	
			System.Diagnostics.Trace.WriteLine("Entering Check Constraint for " + this.GetTag() + 
				" called by " + methodName); 
		}
	}
}
