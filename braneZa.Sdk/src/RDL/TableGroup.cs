using System;
using System.Diagnostics;
using System.Xml;
using TorriRa.BusinessLayer.Report;


namespace TorriRa.RDL
{
	/// <summary>
	/// Summary description for TableGroup.
	/// </summary>
	[Serializable()]
	public sealed class  TableGroup  : ReportLink, ISortable
	{		

		private Grouping _Grouping;
		private Sorting _Sorting; // Optional <xsd:element name="Sorting" minOccurs="0">
		private Header _Header;
		private Footer _Footer;
		private Visibility _Visibility;
		
		
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="r"></param>
		/// <param name="p"></param>
		/// <param name="groupingName"></param>
		/// <param name="groupExpression"></param>
		internal TableGroup (Report r, IReportLink p, string groupingName, Expression groupExpression):base(r, p)
		{
			_Grouping = new Grouping(r, this, groupingName, groupExpression);
		}

		/// <summary>
		/// Constructor established by XmlNode
		/// </summary>
		/// <param name="r">Report</param>
		/// <param name="p">Report Item's ReportLink</param>
		/// <param name="xNode"></param>
		internal TableGroup(Report r, IReportLink p, XmlNode xNode):base(r, p)
		{                    		

			// Grouping is read in a first pass so it exists before the other children, which are
			// created with this group as parent.
			foreach(XmlNode xNodeLoop in xNode.ChildNodes)
			{
				switch (xNodeLoop.Name)
				{
					case "Grouping":
						_Grouping = new Grouping(r, this, xNodeLoop);
						break;
					default:
						break;	
				}
			}

			foreach (XmlNode xNodeLoop in xNode.ChildNodes)
			{
				// Only element nodes are handled, so comments and whitespace never reach
				// ProcessUnknownElement.
				if (xNodeLoop.NodeType == XmlNodeType.Element) 
				{
					switch (xNodeLoop.Name)
					{	
						case "Grouping":
							break;
						case "Sorting":
							_Sorting = new Sorting(r, this, xNodeLoop);								
							break;
						case "Header":
							_Header= new Header(r, this, xNodeLoop);						
							break;
						case "Footer":
							_Footer= new Footer(r, this, xNodeLoop);						
							break;
						case "Visibility":
							_Visibility= new Visibility(r, this, xNodeLoop);						
							break;
						default:
							ProcessUnknownElement(xNodeLoop);
							break;
					}  
				}
			}
			// A group without Grouping is reported, since writing, syncing and cloning all use
			// _Grouping without a null check.
			if (_Grouping == null)
				RDLExceptionHelper.WriteTagNotSpecifiedLoggingException("Grouping",this.GetType().Name);
		}

		/// <summary>
		/// Grouping of table group
		/// </summary>
		public Grouping Grouping
		{
			get { return _Grouping; }
		}

		/// <summary>
		/// Sorting of Table Group
		/// </summary>
		public Sorting Sorting
		{
			get { return _Sorting; }
		}

		/// <summary>
		/// true if Table Group includes Header
		/// </summary>
		public bool HasHeader
		{
			get {return !(_Header == null);}
		}

		/// <summary>
		/// Table Group Header
		/// </summary>
		public Header Header
		{
			// Reading Header creates an empty one and raises a change notice; use HasHeader to
			// test for one without creating it.
			get 
			{
				if (_Header == null)
				{
					_Header = new Header(OwnerReport, this);
					OnPropertyChanged("Header");
				}
				return _Header; 
			}
		}

		/// <summary>
		/// true if Table group includes footer
		/// </summary>
		public bool HasFooter
		{
			get {return !(_Footer == null);}
		}

		/// <summary>
		/// Table Group Footer
		/// </summary>
		public Footer Footer
		{
			get 
			{
				if (_Footer == null)
				{
					_Footer = new Footer(OwnerReport, this);
					OnPropertyChanged("Footer");
				}
				return _Footer; 
			}
		}

		/// <summary>
		/// Visibility of table group (can be null)
		/// </summary>
		public Visibility Visibility
		{
			// Reading Visibility creates one silently, without a change notice.
			get 
			{
				if (_Visibility == null)
				{
					_Visibility = new Visibility(OwnerReport, this);
				}
				return _Visibility; 
			}
		}

		/// <summary>
		/// Write element
		/// </summary>
		/// <param name="rdlWriter"></param>
		protected override void WriteElementRDL(XmlTextWriter rdlWriter)
		{
			_Grouping.WriteRdl(rdlWriter);	// Grouping  always exists 

			if (_Sorting != null)
				_Sorting.WriteRdl(rdlWriter);

			// A header or footer with no rows is left out, so one created only by reading the
			// property is not written.
			if ((_Header != null) && (_Header.TableRows != null) && (_Header.TableRows.Count > 0))
				_Header.WriteRdl(rdlWriter);	

			if ((_Footer != null) && (_Footer.TableRows != null) && (_Footer.TableRows.Count > 0))
				_Footer.WriteRdl(rdlWriter);

			if (_Visibility != null)
				_Visibility.WriteRdl(rdlWriter);	
		}

		/// <summary>
		/// Creates the sorting element.
		/// </summary>
		/// <param name="sortExpression">The sortExpression</param>
		/// <returns></returns>
		public Sorting CreateSorting(Expression sortExpression)
		{
			// Returns the existing sorting unchanged if there is one; sortExpression is used only
			// when none exists.
			if(_Sorting == null)
			{
				_Sorting = new Sorting(OwnerReport, this, sortExpression);
				OnPropertyChanged("Sorting");
			}
			return _Sorting;
		}

		/// <summary>
		/// Deletes the tablegroup sorting element.
		/// </summary>
		public void DeleteSorting()
		{
			if(_Sorting != null)
			{
				_Sorting = null;
				OnPropertyChanged("Sorting");
			}
		}

		/// <summary>
		/// Update name references of a cloned tablegroup object
		/// </summary>
		/// <param name="type">The Name Sync Type</param>
		internal override void SyncNames(SyncType type)
		{                  
			_Grouping.SyncNames(type);

			if(_Header != null)
				_Header.SyncNames(type);

			if(_Footer != null)
				_Footer.SyncNames(type);
		}

		/// <summary>
		/// Clone a TableGroup.  
		/// Note: The objects inside the original <see cref="TableGroup" /> will not be the same as those 
		/// inside the cloned <see cref="TableGroup" />.
		/// </summary>
		/// <returns></returns>
		internal override object Clone(IReportLink parent)
		{
			DEBUGConstraint();             
			// The placeholder grouping is replaced by the clone of the real one on the next line.
			TableGroup tableGroupCloned = new TableGroup(Report.ReportForClone, parent, "Grouping", ExpressionFactory.CreateExpression("", ExpressionType.Variant));
			
			tableGroupCloned._Grouping =  (Grouping)_Grouping.Clone(tableGroupCloned);
			                                            
			if(_Sorting != null)
				tableGroupCloned._Sorting = (Sorting)_Sorting.Clone(tableGroupCloned);

			if(_Visibility != null)
				tableGroupCloned._Visibility = (Visibility) _Visibility.Clone(tableGroupCloned);

			if(_Header != null)
				tableGroupCloned._Header = (Header) _Header.Clone(tableGroupCloned);

			if(_Footer != null)
				tableGroupCloned._Footer = (Footer) _Footer.Clone(tableGroupCloned);


			return tableGroupCloned;
		}              

		// Recursively Update the new OwnerReport Property
		internal override void UpdateOwner(Report ownerReport)
		{  
			DEBUGConstraint();
			base.UpdateOwner (ownerReport);

			_Grouping.UpdateOwner(ownerReport);

			if(_Sorting != null)
				_Sorting.UpdateOwner(ownerReport);

			if(_Header != null)
				_Header.UpdateOwner(ownerReport);

			if(_Footer != null)
				_Footer.UpdateOwner(ownerReport);

			if(_Visibility != null)
				_Visibility.UpdateOwner(ownerReport);			
		}
       


     
        // Update the Named References for the table group
        public override void UpdateNamedReferences()
        {
            base.UpdateNamedReferences();

            if (this._Grouping != null)
            {
                this.Grouping.UpdateNamedReferences();
            }

            if (this._Sorting != null)
            {
                this.Sorting.UpdateNamedReferences();
            }

            if (this._Header != null)
            {
                this.Header.UpdateNamedReferences();
            }

            if (this._Footer != null)
            {
                this.Footer.UpdateNamedReferences();
            }

            if (this._Visibility != null)
            {
                this.Visibility.UpdateNamedReferences();
            }
        }



		/// <summary>
		/// Write out the constraint to the debug trace window
		/// </summary>
		protected override void DEBUGConstraint()
		{
			StackTrace trace = new StackTrace();
			// Frame 1 is the method that called this one.
			string sCaller = trace.GetFrame(1).GetMethod().Name;

			Trace.WriteLine("Entering Check Constraint for " + GetTag() + " called by " + sCaller);

		}

	}
}
