using System;
using System.Xml;
using System.Diagnostics;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
	#region DataRegionGroup Class - Base class for Category and Series groupings
	/// <summary>
	/// Provides base class for both the CategoryGrouping and SeriesGrouping.
	/// </summary>
	public abstract class DataRegionGroup<U, V> : ReportLink 
		where U: ReportLink
		where V: ReportLink
	{
		#region Attributes
		private U _Dynamic;
		private RDLReadOnlyCollection<V> _Static;
		#endregion

		#region Constructor
		internal DataRegionGroup(Report r, IReportLink p) : base(r, p){}
		#endregion

		#region Internal Accessors
		protected U		Dynamic
		{
			get { return _Dynamic; }
			set { _Dynamic = value; }
		}

		protected RDLReadOnlyCollection<V> Static
		{
			get { return _Static; }
			set { _Static = value; }
		}
		#endregion

		#region Methods
		internal override void SyncNames(SyncType type) 
		{
			if (_Static != null)
				_Static.SyncNames(type);
			if (_Dynamic != null)
				_Dynamic.SyncNames(type);
		}

		/// <summary>
		/// reportLink is the empty copy to fill; each copied child is parented to that copy, not to
		/// parentLink.
		/// </summary>
		internal object Clone(IReportLink reportLink, IReportLink parentLink)
		{   // check constraints
			DEBUGConstraint();

			DataRegionGroup<U, V> cs = (DataRegionGroup<U, V>) reportLink; 

			if (_Dynamic != null)
				cs._Dynamic = (U) _Dynamic.Clone(cs);
			if (_Static != null)
				cs._Static = (RDLReadOnlyCollection<V>) _Static.Clone(cs);
			return cs;
		}

		// walk tree to update references to owning Page, Report and RepeatDependencyManagement
		internal override void UpdateOwner(Report ownerReport)
		{
			DEBUGConstraint();

			base.UpdateOwner(ownerReport);
			
			if (_Dynamic != null)
			{
				_Dynamic.UpdateOwner(ownerReport);
			}
			if (_Static != null)
			{
				_Static.UpdateOwner(ownerReport);
			}
		}

		internal override IPersistible FindBy(object key)
		{
			// Dynamic is searched first and Static only when Dynamic finds nothing, so a key found
			// in both resolves to the dynamic member.
			IPersistible ip = null;
			if (_Dynamic != null)
			{
				ip = _Dynamic.FindBy(key);
			}

			if (ip == null && _Static != null)
			{
				ip = _Static.FindBy(key);
			}

			return ip;
		}
		
		/// <summary>
		/// Returns true if using dynamic grouping for this grouping
		/// </summary>
		public bool IsDynamicGrouping()
		{
			// Only nullness decides, so an empty Static collection still counts as static
			// grouping.
			return ((null == _Dynamic) ? false: true);
		}

		/// <summary>
		/// Returns true if using static grouping for this grouping
		/// </summary>
		public bool IsStaticGrouping()
		{
			return ((null == _Static) ? false: true);
		}

		public override void UpdateNamedReferences()
		{
			base.UpdateNamedReferences();

			if (_Dynamic != null)
				_Dynamic.UpdateNamedReferences();

			if (_Static != null)
				_Static.UpdateNamedReferences();

		}
		#endregion

		#region Debug and Trace Methods
		/// <summary>
		/// Checks whether the state is appropriate for calling a method or other property.
		/// This is a Debug method that throws errors if the constraint of the state is
		/// violated.
		/// </summary>
		override protected void DEBUGConstraint()
		{
			string sClassName = new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().Name;
			System.Diagnostics.Trace.WriteLine("Entering Check Constraint for " + GetTag() + " called by " + sClassName);

			// one of the collections should be set.
			HasSubElement(_Dynamic);
			HasSubElement(_Static);
		}

		/// <summary>
		/// Write the RDL that is contained within the Category Grouping
		/// </summary>
		/// <param name="rdlWriter"></param>
		override protected void WriteElementRDL(XmlTextWriter rdlWriter) 
		{
			// Write the contained elements
			if (_Dynamic != null)
				_Dynamic.WriteRdl(rdlWriter);

			if (_Static != null)
				_Static.WriteRdl(rdlWriter);
		}

		#endregion
	}
	#endregion

	/// <summary>
	/// An data grouping for category	based on a Tablix or Chart Region.
	/// </summary>
	[Serializable]
	public sealed class CategoryGrouping: DataRegionGroup<DynamicCategories, StaticMember>
	{
		#region Constructor
		/// <summary>
		/// Both groupings start null, so IsDynamicGrouping and IsStaticGrouping stay false until
		/// one is created.
		/// </summary>
		internal CategoryGrouping(Report r, IReportLink p) : base(r, p)
		{
		}
	
		internal CategoryGrouping(Report r, IReportLink p, XmlNode xNode): base(r, p)
		{   // loop thru all child nodes
			foreach(XmlNode xNodeLoop in xNode.ChildNodes)
			{
				if (xNodeLoop.NodeType == XmlNodeType.Element)
				{
					switch (xNodeLoop.Name)
					{
						case "StaticCategories":
							// Whichever of the two kinds appears first in the XML is kept, and a
							// later element of the other kind is skipped without being reported. A
							// repeated element of the same kind replaces the earlier one.
							if (Dynamic != null)
								continue;
							Static = new StaticCategories(r, this, xNodeLoop);
							break;
						case "DynamicCategories":
							if (Static != null)
								continue;
							Dynamic = new DynamicCategories(r, this, xNodeLoop);
							break;
						default:
							ProcessUnknownElement(xNodeLoop);
							break;
					}
				}
			}
			// Exactly one of the two groupings must have been read.
			if ((Dynamic == null && Static == null) ||
				(Dynamic != null && Static != null))
			{
				RDLExceptionHelper.WriteEitherOrExistingMessage("DynamicCategories", "StaticCategories", GetType().Name);
			}
		}
		#endregion

		#region Accessors
		/// <summary>
		/// Either a Category name or expression depending upon whether dynamic or static category is used.
		/// </summary>
		public DynamicCategories	DynamicCategories
		{
			get {return Dynamic; }
		}

		/// <summary>
		/// A static list of category members.
		/// </summary>
		public StaticCategories	StaticCategories
		{
			// Only StaticCategories instances are ever assigned to Static in this class, so the
			// cast holds for groupings built here.
			get { return (StaticCategories) Static; }
		}

		/// <summary>
		/// Create the DynamicCategories member for this Grouping if not already
		/// defined. Any Static Grouping is deleted.
		/// </summary>
		public DynamicCategories	CreateDynamicCategories(string groupingName, Expression groupExpression, string label)
		{
			// When dynamic categories already exist, the arguments are ignored and the existing
			// object is returned unchanged.
			if (Dynamic == null)
			{
				// The static grouping is removed first so that at most one of the two is set, and
				// listeners see the StaticCategories change before the DynamicCategories one.
				DeleteStaticCategories();
				Dynamic = new DynamicCategories(OwnerReport, this, groupingName, groupExpression, label);

				OnPropertyChanged("DynamicCategories");
			}
			return Dynamic;
		}

		/// <summary>
		/// Delete the DynamicCategories owned by this Grouping
		/// </summary>
		public void	DeleteDynamicCategories()
		{
			if (Dynamic != null)
			{
				Dynamic = null;
				OnPropertyChanged("DynamicCategories");
			}
		}

		/// <summary>
		/// Create the StaticCategories member for this Grouping if not already
		/// defined. Any Dynamic Grouping is deleted.
		/// </summary>
		public StaticCategories	CreateStaticCategories()
		{
			if (Static == null)
			{
				// This follows the same rule as CreateDynamicCategories: switching kinds discards
				// the other grouping along with all of its members.
				DeleteDynamicCategories();
				Static = new StaticCategories(OwnerReport, this);
				OnPropertyChanged("StaticCategories");
			}
			return (StaticCategories) Static;
		}

		/// <summary>
		/// Delete the StaticCategories owned by this Grouping
		/// </summary>
		public void	DeleteStaticCategories()
		{
			if (Static != null)
			{
				Static = null;
				OnPropertyChanged("StaticCategories");
			}
		}
		#endregion

		#region Methods
		internal override object Clone(IReportLink parentLink)
		{
			// This is an empty copy under the new parent; the two-argument Clone then deep-copies
			// Dynamic and Static into it.
			CategoryGrouping cs = new CategoryGrouping(Report.ReportForClone, parentLink);

			cs = (CategoryGrouping) Clone(cs, parentLink);

			return cs;
		}
		
		#endregion
	}
}
