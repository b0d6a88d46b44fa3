using System;
using System.Xml;

namespace TorriRa.RDL
{
	[Serializable] 
	public sealed class SeriesGrouping: DataRegionGroup<DynamicSeries, StaticMember>  
	{
		#region Internal 
		internal SeriesGrouping(Report r, 
			TorriRa.BusinessLayer.Report.IReportLink p): 
			base(r, p)
		{
		}

		internal SeriesGrouping(Report r, 
			TorriRa.BusinessLayer.Report.IReportLink p, 
			XmlNode xNode): 
			base(r, p)
		{
			// loop thru all the child nodes
			foreach(XmlNode xNodeLoop in xNode.ChildNodes)
			{
				if (xNodeLoop.NodeType == XmlNodeType.Element)
				{
					switch (xNodeLoop.Name)
					{
						case "StaticSeries":
							// A StaticSeries element is kept only while no DynamicSeries has been
							// read, so when both appear the first one in document order wins.
							if (Dynamic == null)
								this.Static = new StaticSeries(r, this, xNodeLoop);
							break;
						case "DynamicSeries":
							// Likewise, a DynamicSeries is kept only while no StaticSeries has
							// been read.
							if (Static == null)
								this.Dynamic = new DynamicSeries(r, this, xNodeLoop);
							break;
						default:
							this.ProcessUnknownElement(xNodeLoop);
							break;
					}
				}
			}

			// With the first-wins guards above, both can never be set here, so this check reports
			// only a grouping that has neither series.
			if ((this.Dynamic == null && this.Static == null) || 
					(this.Dynamic != null && this.Static != null)) 
			{
				RDLExceptionHelper.WriteEitherOrExistingMessage("DynamicSeries", "StaticSeries", this.GetType().Name);
			}
		}
		#endregion Internal 

		#region Public 
		public DynamicSeries DynamicSeries
		{
			get{return this.Dynamic;}
		}
		public StaticSeries StaticSeries
		{
			// Static is held under the base type and cast on each read, so the cast fails if
			// anything other than a StaticSeries was stored there.
			get{return (StaticSeries) this.Static;}
		}
		#endregion Public 

		#region XmlWriting 
		internal void CreateDynamicSeries(string groupingName, Expression groupExpression, string label)
		{
			// Neither create method clears the other series.
			this.Dynamic = new DynamicSeries(this.OwnerReport, this, groupingName, groupExpression, label);
		}

		internal void CreateStaticSeries()
		{
			this.Static = new StaticSeries(this.OwnerReport, this);
		}

		#endregion XmlWriting

		#region ICloneable Members
		/// <summary>
		/// Used to create a deep copy of the object.  This is important for 
		/// preserving the values of the object and avoid referencing issues
		/// when shared objects change values.
		/// </summary>
		internal override object Clone(TorriRa.BusinessLayer.Report.IReportLink parentLink)
		{
			// Get a new SeriesGrouping class that has the same report reference.
			SeriesGrouping clone = new SeriesGrouping(Report.ReportForClone, parentLink);

			// Clone the rest of the members within the calling method so this can be
			// used accross inheritted calls with the same logic.
			clone = (SeriesGrouping)this.Clone(clone, parentLink);
			
			return clone;
		}
		#endregion

	}
}
