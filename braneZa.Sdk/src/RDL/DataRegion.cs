/*
 * Holds the state and behaviour shared by data regions such as Table and Matrix. It reads
 * data-region elements from report-definition XML, exposes them as change-notifying properties,
 * writes them back out, clones them and keeps the data-set link in step with renames recorded on
 * the owner report. The data-set name is read straight into its field while parsing, and only the
 * property setter checks it against the owner's data sets. The second half edits borders on a grid
 * of selected styled cells. ApplyBorderStyle first saves every affected cell's border sources for
 * UndoApplyBorderStyle, then sends each requested edge to a per-edge method, which also sets the
 * facing side of the neighbour cells that border the selection.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
	/// <summary>
	/// Base data region class for Reporting Services Toolkit.  A data region can be a table, matrix or list.  
	/// </summary>
	/// <remarks>    
	/// <UL>
	///		<LI>Supports Report Definition Lanuage (RDL) version 2005</LI>
	///		<LI>ReportItem</LI>
	///		<LI>References</LI>
	///		<LI>Style</LI> 
	///		<LI>ZIndex</LI>
	///		<LI>
	///		<ul>Actions:<LI>Hyperlink</LI>
	///			<LI>Bookmark</LI>
	///			<LI>DrillthroughReport</LI>
	///			<LI>DrillthroughBookmark</LI>
	///			<LI>DrillthroughReportParameters</LI>
	///			<LI>ToolTip</LI>
	///			<LI>Label</LI> 
	///		</ul>
	///		</LI>
	///		<LI>Filters</LI>
	///		<LI><Emphasis>NoRows</Emphasis> is implemented</LI>
	///		<LI>Grouping and Sorting are handled in Table, Matrix and List.</LI>       
	///	</UL>    
	/// </remarks>        
	[Serializable]
	public abstract class DataRegion :  ReportItem
	{
		/// <summary>
		/// Backing fields for the properties below. Parsing and Clone write these directly, so they
		/// skip the change notification, and for the data-set name they also skip the lookup that
		/// the setters perform.
		/// </summary>
		private bool _KeepTogether;
		private Expression _NoRows;
		private string _DataSetName;
		private bool _PageBreakAtStart;
		private bool _PageBreakAtEnd;
		private Filters _Filters;
		/// <summary>
		/// Cache filled only by the DataSetDisplayName getter, from the data set whose Name matches
		/// _DataSetName; it keeps its last value when no data set matches.
		/// </summary>
		private string _DataSetDisplayName;

		/// <summary>
		/// Indexes into a UIStyledCells neighbour array, taken from the NeighborCells enumeration.
		/// neighborStyledCells[top] is the row of cells bordering the selection from above, and
		/// bottom, left and right select the other three sides the same way.
		/// </summary>
		private int top = Convert.ToInt32(TorriRa.BusinessLayer.Report.NeighborCells.Top);
		private int bottom = Convert.ToInt32(TorriRa.BusinessLayer.Report.NeighborCells.Bottom );
		private int left = Convert.ToInt32(TorriRa.BusinessLayer.Report.NeighborCells.Left );
		private int right = Convert.ToInt32(TorriRa.BusinessLayer.Report.NeighborCells.Right );
        internal List<Grouping> GroupingList = new List<Grouping>();    // list of groupings
		#region Constructor and Design Mode support


        /// <summary>
        /// Leaves every field declared in this class at its default value.
        /// </summary>
        protected internal DataRegion()
        {
 
        }

        /// <summary>
        /// Builds a region attached to report r under parent p without reading any XML, so the
        /// data-set name stays null until it is assigned.
        /// </summary>
        protected internal DataRegion(Report r, TorriRa.BusinessLayer.Report.IReportLink p) : 
            base(r, p)
		{
			// nothing really to do 
		}

        protected internal DataRegion(Report r, TorriRa.BusinessLayer.Report.IReportLink p, System.Xml.XmlNode xNode) : 
            base(r, p,xNode)
		{
			// The base constructor handles the node first. The data-set name is then read from the
			// node's direct children in a separate pass, because ParseDataRegionElement
			// deliberately ignores that element.
			ParseDataSetName(xNode);
		}
		#endregion

        /// <summary>
        /// The owner report generates a unique name in the data-region category from the
        /// lower-cased element tag. The display name starts as a copy, and SyncNames can later
        /// resolve the two separately.
        /// </summary>
        protected override void CreateDefaultName()
        {
            //ReportItem sets the name, when indentifying expressions are validated
            this.ProtectedName = OwnerReport.CreateDefaultElementName(GlobalNameCategory.DataRegion, this.GetTag().ToLower(), this, true);
            this.ProtectedDisplayName = this.ProtectedName;
        }
        /// <summary>
        /// Looks only at the direct children of the node and stores the trimmed text of a
        /// DataSetName element straight into the field, so no existence check or change event
        /// happens.
        /// </summary>
        protected void ParseDataSetName(System.Xml.XmlNode xNode)
        {
            foreach (System.Xml.XmlNode xNodeLoop in xNode.ChildNodes)
            {
                switch (xNodeLoop.Name)
                {
                    case "DataSetName":
                        // If several DataSetName elements appear, the last one read wins.
                        _DataSetName = xNodeLoop.InnerText.Trim();
                        break;
                    default:
                        break;
                }
            }
        }
		/// <summary>
		/// Handles one child element common to every data region and forwards any other element
		/// name to ParseReportItemElements for the report-item properties.
		/// </summary>
		protected void ParseDataRegionElement(System.Xml.XmlNode xNodeLoop)
		{
			switch (xNodeLoop.Name)
			{
				case "KeepTogether":
					// RDLUtil.Boolean converts the trimmed text; a repeated element leaves the
					// later value in place.
					this._KeepTogether = RDLUtil.Boolean(xNodeLoop.InnerText.Trim());
					break;
				case "NoRows":	
                    // Going through the NoRowsMessage getter creates the expression on first use;
                    // the text is then stored as its source and validated.
                    this.NoRowsMessage.SetSourceAndValidate(xNodeLoop.InnerText.Trim());
					break;
				case "PageBreakAtStart":
					this._PageBreakAtStart = RDLUtil.Boolean(xNodeLoop.InnerText.Trim());
					break;
				case "PageBreakAtEnd":
					this._PageBreakAtEnd = RDLUtil.Boolean(xNodeLoop.InnerText.Trim());
					break;
				case "Filters":
					// Builds a new Filters from the node, replacing any Filters object created
					// earlier through the lazy getter.
					_Filters = new Filters(OwnerReport, this, xNodeLoop);		
					break;
				case "DataSetName":	// this needs to be processed in inherited class after DataSet parsed
					break;
				default:
                    ParseReportItemElements(xNodeLoop); 
					break;
			}
		}

		#region Properties

		/// <summary>
		/// An expressions which specifies whether to keep the report item together on a page. 
		/// A report item that is kept together will not be split across multiple pages. 
		/// In multi-column reports, setting <Emphasis>KeepTogether</Emphasis> to <Emphasis>false</Emphasis>
		/// could result in an uneven page layout.
		/// </summary>		
		public bool KeepTogether
		{
			get { return this._KeepTogether; }
			set 
			{ 
				// The notification fires only on a real change, so assigning the current value
				// does nothing. The other flag setters below follow the same rule.
				if (this._KeepTogether != value)			
				{
					this._KeepTogether = value;
					OnPropertyChanged("KeepTogether"); 
				}
			}
		}

		/// <summary>
		/// An expression which specifies the text that is displayed when the data region has no data.  
		/// </summary>	
		public Expression NoRowsMessage
		{
			get 
			{
				// Created lazily with an empty, string-typed source, so reading this property
				// never returns null. A message that stays empty is still left out by
				// WritePropertyRDL.
				if (this._NoRows == null)
				{
					_NoRows = new Expression(this.OwnerReport, this, "", ExpressionType.String);					
					_NoRows.ParentElement = this;
				}
				return this._NoRows; 
			}
		}

		/// <summary>
		/// The name of the data set for the data region
		/// </summary>
		public string DataSetName
		{
			get { return this._DataSetName; }
			set 
			{ 				
				// An equal value returns at once, so reassigning the current name neither looks
				// anything up nor notifies.
				if (this._DataSetName != value)
				{							
                    // A region owned by either static report takes the name unchecked. Every other
                    // owner must already contain a data set whose Name is exactly this value.
                    if (OwnerReport == Report.ReportForFactory ||
                        OwnerReport == Report.ReportForClone)
                    {
                        // No Validation during initialization of Factory Report
                        this._DataSetName = value;
                        // The return skips the lookup below, so the name can refer to a data set
                        // the report does not have.
                        this.OnPropertyChanged("DataSetName");
                        return;
                    }

					// When the owner has no data sets, the helper is called to report the error.
					// If it returns, the loop below finds nothing and the NotSupportedException is
					// thrown anyway.
					if (OwnerReport.DataSets.Count==0)
					{						
						RDLExceptionHelper.ThrowNoDatasetsDefinedAndUsingDataRegion(this);						
					}
					// Linear search using ordinal, case-sensitive string equality; the first match
					// is stored and announced.
					foreach (DataSet d in OwnerReport.DataSets)
					{
						if (d.Name==value)
						{							
							this._DataSetName = value;		
							this.OnPropertyChanged("DataSetName"); 
							return;
						}
					}
					// Reached when no data set has this exact name; the field keeps its previous
					// value.
					throw new NotSupportedException(value + " is not an existing DataSet name");	
				}
			}
		}

		/// <summary>
		/// Translates between the stored data-set Name and the display name of the matching data
		/// set in the owner report. Only the Name is stored or written to RDL by this class.
		/// </summary>
		public string DataSetDisplayName
		{
			get 
			{ 
				// Recomputed on every read by scanning all the data sets. When none matches, the
				// display name cached by an earlier read is returned; this is null if no read has
				// ever matched.
				foreach (DataSet d in OwnerReport.DataSets)
				{
					if (d.Name == _DataSetName)
					{
						// There is no break, so if several data sets share the Name, the last
						// one's display name is kept.
						_DataSetDisplayName = d.DisplayName;
					}

				}
				return this._DataSetDisplayName; 
			}
			set 
			{ 
				// Comparing against the getter rather than the field refreshes the cache before
				// deciding whether anything changes.
				if (this.DataSetDisplayName != value)
				{					
					if (OwnerReport.DataSets.Count==0)
					{						
						RDLExceptionHelper.ThrowNoDatasetsDefinedAndUsingDataRegion(this);						
					}
					foreach (DataSet d in OwnerReport.DataSets)
					{
						// Display names are compared exactly, and the first data set carrying the
						// requested display name supplies the Name that is actually stored.
						if (d.DisplayName==value)
						{	
                            // Routing through DataSetName applies that setter's checks and raises
                            // its DataSetName notification before the display-name notification
                            // below.
                            this.DataSetName = d.Name;
							this.OnPropertyChanged("DataSetDisplayName"); 
							return;
						}
					}
					// Reached when no data set carries this display name; the stored name is
					// unchanged.
					throw new NotSupportedException(value + " is not an existing DataSet name");	
				}
			}
		}

		/// <summary>
		/// Start data region on next page
		/// </summary>
		public bool PageBreakAtStart
		{
			get { return this._PageBreakAtStart; }
			set 
			{ 
				if (this._PageBreakAtStart != value)
				{
					this._PageBreakAtStart = value;
					this.OnPropertyChanged("PageBreakAtStart"); 
				}
			}
		}

		/// <summary>
		/// End data region on current page
		/// </summary>	
		public bool PageBreakAtEnd
		{
			get { return this._PageBreakAtEnd; }
			set 
			{ 
				if (this._PageBreakAtEnd!=value)
				{
					this._PageBreakAtEnd = value;
					this.OnPropertyChanged("PageBreakAtEnd"); 
				}
			}
		}

		/// <summary>
		/// Filters to apply to this report item's data set
		/// </summary>
		public Filters Filters
		{
			get 
			{ 
				// Created empty on first read. Once the object exists, WriteElementRDL passes it
				// to Filters.WriteRdl whether or not it holds any filter.
				if (this._Filters == null)
				{
					this._Filters = new Filters(this.OwnerReport, this);
				}
				return this._Filters;
			}
		}
		
		#endregion

		/// <summary>
		/// Min Height in inches
		/// </summary>
		public virtual RDLSize MinHeight()
		{
			// Virtual so that a derived region can report its own minimum; here it is a
			// default-constructed RDLSize, as is MinWidth below.
			return new RDLSize();
		}
		/// <summary>
		/// Min Width in inches
		/// </summary>
		public virtual RDLSize MinWidth()
		{			
			return new RDLSize();
		}

		/// <summary>
		/// Get the DataSet that we're dependent on
		/// </summary>
		/// <returns></returns>
		public DataSet GetDataSet()
		{
			// Looks the stored name up through the owner's DataSets indexer. A null result is
			// handed to the error helper, and if that helper returns, null comes back to the
			// caller.
			DataSet ds = OwnerReport.DataSets[this.DataSetName];
			if (ds == null)
				RDLExceptionHelper.ThrowDataRegionHasInvalidDataSet(this);
			return ds;
		}

		#region RDL Input and Output

        protected override void WritePropertyRDL(System.Xml.XmlTextWriter rdlWriter)
        {
            // Base properties are written first. Each element after them is written only when it
            // differs from its default: a true flag, a non-empty NoRows source or a non-empty
            // data-set name.
            base.WritePropertyRDL(rdlWriter);
            if (this.KeepTogether == true)
                rdlWriter.WriteElementString("KeepTogether", TorriRa.RDL.RDLUtil.ToString(this.KeepTogether));
            // Reads the field rather than NoRowsMessage, so writing never creates the expression.
            if (this._NoRows != null && !String.IsNullOrEmpty(this._NoRows.Source))
                rdlWriter.WriteElementString("NoRows", this._NoRows.Source);

			// The name is written exactly as stored, without checking it against the owner's data
			// sets.
			if (!String.IsNullOrEmpty(this.DataSetName))
                rdlWriter.WriteElementString("DataSetName", this.DataSetName);
			if (this.PageBreakAtStart == true)
                rdlWriter.WriteElementString("PageBreakAtStart", TorriRa.RDL.RDLUtil.ToString(this.PageBreakAtStart));
			if (this.PageBreakAtEnd == true)
                rdlWriter.WriteElementString("PageBreakAtEnd", TorriRa.RDL.RDLUtil.ToString(this.PageBreakAtEnd));
        }

        protected override void WriteElementRDL(System.Xml.XmlTextWriter rdlWriter)
        {
            // Filters go out after the base elements, and only if the Filters object exists,
            // meaning it was parsed, cloned or read through the Filters property.
            base.WriteElementRDL(rdlWriter);
            if (this._Filters != null)
                this._Filters.WriteRdl(rdlWriter);
        }


		#endregion
        #region Sync

        /// <summary>
        /// Name resolution depends on the report-wide ClsCompliant flag, so this method switches
        /// that flag around the display-name resolution.
        /// </summary>
        override internal void SyncNames(SyncType type) 
        {
            //DataRegions should be CLS Compliant (class definition needs the 
            //sync name).
            if (OwnerReport.ClsCompliant)
            {
                // With the flag on, the internal name is resolved under it. The flag is then
                // cleared only while the display name is resolved, and set back to true afterwards
                // so the report keeps its setting.
                if (this.ProtectedDisplayName == this.ProtectedName)
                {
                    this.ProtectedName = this.ResolveNames(type);
                    this.OwnerReport.ClsCompliant = false;
                    this.ProtectedDisplayName = this.ResolveNames(type);
                    this.OwnerReport.ClsCompliant = true;
                }
                else
                {
                    this.ProtectedName = this.ResolveNames(type);
                    this.OwnerReport.ClsCompliant = false;
                    this.ProtectedDisplayName = this.ResolveNames(type);
                    this.OwnerReport.ClsCompliant = true;                
                }
            }
            else
            {
                // A report that is not CLS compliant refreshes only the display name;
                // ProtectedName keeps its value.
                this.ProtectedDisplayName = this.ResolveNames(type);
            }
        }
        #endregion
		#region CodeModules

		/// <summary>
		/// base.Clone produces the new region, and the fields declared here are then copied onto
		/// it.
		/// </summary>
		internal override object Clone(TorriRa.BusinessLayer.Report.IReportLink reportLink, TorriRa.BusinessLayer.Report.IReportLink parentLink)
		{
			
			// Only writes a trace line naming the method that called it; it does not stop
			// execution.
			DEBUGConstraint();
			
			DataRegion obj = (DataRegion) base.Clone(reportLink, parentLink);
			obj._KeepTogether = this._KeepTogether;
			// The owned NoRows and Filters objects are cloned with the new region passed as their
			// parent. They are cloned only if they were ever created.
			if (this._NoRows != null)
				obj._NoRows = (Expression) this._NoRows.Clone(obj);
			// The data-set name is copied without any lookup. The cached display name is not
			// copied; the getter rebuilds it on its first read.
			obj._DataSetName = this._DataSetName;
			obj._PageBreakAtStart = this._PageBreakAtStart;
			obj._PageBreakAtEnd = this._PageBreakAtEnd;

			if (this._Filters != null)
				obj._Filters = (Filters) this._Filters.Clone(obj);				
			
			return obj;
		}

		/// <summary>
		/// Moves this region and the owned objects it has actually created over to ownerReport. A
		/// NoRows or Filters that was never touched does not exist yet, so it has nothing to
		/// update.
		/// </summary>
		internal override void UpdateOwner(Report ownerReport)
		{
			
			DEBUGConstraint();

			base.UpdateOwner(ownerReport);
			if (this._Filters != null)
				this._Filters.UpdateOwner(ownerReport);
			if (this._NoRows != null)
				this._NoRows.UpdateOwner(ownerReport);
		}

		/// <summary>
		/// Applies pending renames recorded on the owner report, then revalidates the owned
		/// expression and filters.
		/// </summary>
		public override void UpdateNamedReferences()
		{			
			base.UpdateNamedReferences();
            
            // Only the first DataSet replacement whose old name equals the current DataSetName is
            // applied. The assignment goes through the setter, so the new name must exist in the
            // owner's data sets. Example: replacements Sales to Revenue and then Revenue to Income
            // move a region on Sales to Revenue only.
            foreach (ObjectReplacement o in OwnerReport.ObjectReplacementList)
            {
                if (o.type == ReportElementType.DataSet && o.oldName.Equals(this.DataSetName) )
                {
                    this.DataSetName = o.newName;
                    break;
                }
			}
			
			// Revalidated only when the expression already exists; testing the field avoids
			// creating an empty one.
			if (this._NoRows != null)
				this.NoRowsMessage.Validate(true);
			if (this._Filters != null)
				this.Filters.UpdateNamedReferences();
		}
		#endregion		
		 
		protected override void DEBUGConstraint()
		{
			// Frame 1 of a fresh stack trace is the method that called this one, such as Clone or
			// UpdateOwner. Its name is written to the trace output together with this region's
			// tag.
			string name = new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().Name;
			System.Diagnostics.Trace.WriteLine("Entering Check Constraint for " + GetTag() + " called by " + name);
		}

        #region Apply Border Style

        /// <summary>
        /// The data region is found from the container behind the first selected cell. Every
        /// selected and neighbour cell's current border sources are then saved for undo, and each
        /// edge named in border is applied in a fixed order.
        /// </summary>
        public static UIStyledCells ApplyBorderStyle(UIStyledCells UIStyledCells, Border border, BorderType borderType, string borderColor, string borderWidth)
        {
            DataRegion dataRegion = null;
            StyledCell[][] StyledCellArr = UIStyledCells.SelectedStyledCells;

            if (UIStyledCells.SelectedStyledCells != null && UIStyledCells.SelectedStyledCells.Length > 0)
            {
                // The first cell of the first row decides which data region governs the whole
                // edit.
                RDLOneItemContainer RDLOneItemContainer = UIStyledCells.SelectedStyledCells[0][0].RDLOneItemContainer;
                if (RDLOneItemContainer != null)
                {
                    dataRegion = RDLOneItemContainer.DataRegion;
                }
            }

            // If the first cell has no data region behind it, nothing is changed or saved, and the
            // caller gets the same object back.
            if (dataRegion == null)
            {
                return UIStyledCells;
            }

            // The snapshot must be taken before any edit, so that UndoApplyBorderStyle restores
            // the state that existed before this call.
            dataRegion.MaintainPreviousStyle(UIStyledCells);

            // None is matched by equality and clears both the inside and the outside edges. It
            // uses BorderType.None in place of borderType, while colour and width are still passed
            // through.
            if (border == Border.None)
            {
                dataRegion.ApplyBasicStyle(UIStyledCells, Border.None, borderType, borderColor , borderWidth);
            }

            // Each flag is tested and applied in turn, so a combined value works edge by edge. For
            // example, Top | Left runs SetTopStyle and then SetLeftStyle.
            if ((border & Border.Top) == Border.Top)
            {
                dataRegion.ApplyBasicStyle(UIStyledCells, Border.Top, borderType, borderColor, borderWidth );
            }

            if ((border & Border.Bottom) == Border.Bottom)
            {
                dataRegion.ApplyBasicStyle(UIStyledCells,Border.Bottom, borderType, borderColor, borderWidth);
            }

            if ((border & Border.Left) == Border.Left)
            {
                dataRegion.ApplyBasicStyle(UIStyledCells,Border.Left, borderType, borderColor, borderWidth);
            }

            if ((border & Border.Right) == Border.Right)
            {
                dataRegion.ApplyBasicStyle(UIStyledCells, Border.Right, borderType, borderColor, borderWidth);
            }

            // The inside edges change only selected cells, never neighbours.
            if ((border & Border.InsideHorizontal) == Border.InsideHorizontal)
            {
                dataRegion.ApplyBasicStyle(UIStyledCells, Border.InsideHorizontal, borderType, borderColor, borderWidth);
            }

            if ((border & Border.InsideVertical) == Border.InsideVertical)
            {
                dataRegion.ApplyBasicStyle(UIStyledCells, Border.InsideVertical, borderType, borderColor, borderWidth);
            }

            // The result is built from the input's selected and neighbour arrays and its start and
            // end cells.
            return new UIStyledCells(UIStyledCells.SelectedStyledCells, UIStyledCells.NeighborStyledCells, UIStyledCells.StartCell, UIStyledCells.EndCell);
        }

        /// <summary>
        /// Performs the same lookup as ApplyBorderStyle and returns null when there is no data
        /// region. The edge methods use it to skip neighbour updates for a Matrix.
        /// </summary>
        private DataRegion RDLOneItemContainerAncestor(StyledCell[][] selectedStyledCells)
        {
            DataRegion dataRegion = null;
            if (selectedStyledCells != null && selectedStyledCells.Length > 0)
            {
                RDLOneItemContainer RDLOneItemContainer = selectedStyledCells[0][0].RDLOneItemContainer;
                if (RDLOneItemContainer != null)
                {
                    dataRegion = RDLOneItemContainer.DataRegion;
                }
            }
            return dataRegion;
        }

        /// <summary>
        /// Sends one edge value to its setter. A value with several flags set matches no case and
        /// does nothing, which is why ApplyBorderStyle passes single flags.
        /// </summary>
        private void ApplyBasicStyle(UIStyledCells styledCells, Border border, BorderType borderType, string borderColor, string borderWidth)
        {
            // A null object or a null selection is ignored.
            if (styledCells == null || styledCells.SelectedStyledCells == null)
            {
                return;
            }

            StyledCell[][] selectedStyledCells = styledCells.SelectedStyledCells;
            StyledCell[][] neighborStyledCells = styledCells.NeighborStyledCells;

            switch (border)
            {
                case Border.None:
                    SetNoneStyle(selectedStyledCells, neighborStyledCells, BorderType.None, borderColor, borderWidth);
                    break;

                case Border.Top:
                    SetTopStyle(selectedStyledCells, neighborStyledCells, borderType, borderColor, borderWidth);
                    break;

                case Border.Bottom:
                    SetBottomStyle(selectedStyledCells, neighborStyledCells, borderType, borderColor, borderWidth);
                    break;

                case Border.Left:
                    SetLeftStyle(selectedStyledCells, neighborStyledCells, borderType, borderColor, borderWidth);
                    break;

                case Border.Right:
                    SetRightStyle(selectedStyledCells, neighborStyledCells, borderType, borderColor, borderWidth);
                    break;

                case Border.InsideHorizontal:
                    this.SetInsideHorizontalStyle(selectedStyledCells, borderType, borderColor, borderWidth);
                    break;

                case Border.InsideVertical:
                    SetInsideVerticalStyle(selectedStyledCells, borderType, borderColor, borderWidth);
                    break;

            }


        }

        /// <summary>
        /// Clears the inside edges first, then the four outer edges, including the facing sides of
        /// the neighbours.
        /// </summary>
        private void SetNoneStyle(StyledCell[][] selectedStyledCells, StyledCell[][] neighborStyledCells,BorderType borderType, string borderColor, string borderWidth)
        {
            SetInsideStyle(selectedStyledCells, borderType, borderColor, borderWidth);
            SetOutStyle(selectedStyledCells, neighborStyledCells, borderType, borderColor, borderWidth);
        }

        /// <summary>
        /// Sets the Top edge of each cell in the first selected row that has a container. Outside a
        /// Matrix, it then sets the Bottom edge of the neighbour row above, so the shared line
        /// matches from both sides.
        /// </summary>
        private void SetTopStyle(StyledCell[][] selectedStyledCells, StyledCell[][] neighborStyledCells, BorderType borderType, string borderColor, string borderWidth)
        {
            int i;

            // apply the selected cells
            for (i = 0; i < selectedStyledCells[0].Length; i++)
            {
                // Cells without a container have no report item to style and are skipped.
                if (selectedStyledCells[0][i].RDLOneItemContainer == null)
                    continue;

                selectedStyledCells[0][i].RDLOneItemContainer.ReportItem.Style.BorderStyle.Top.SetSourceAndValidate(borderType.ToString());
                selectedStyledCells[0][i].RDLOneItemContainer.ReportItem.Style.BorderColor.Top.SetSourceAndValidate(borderColor);
                selectedStyledCells[0][i].RDLOneItemContainer.ReportItem.Style.BorderWidth.Top.SetSourceAndValidate(borderWidth);
            }

            // apply the neighbor cells
            DataRegion dataRegion = RDLOneItemContainerAncestor(selectedStyledCells);

            // A Matrix selection never updates neighbours in this method.
            if (dataRegion is Matrix) return;

            // There is nothing to match when the row above is missing or empty.
            if (neighborStyledCells[this.top] == null || neighborStyledCells[this.top].Length <= 0)
            {
                return;
            }

            // The check is decided once, from the first neighbour cell, and applies to the whole
            // row.
            RDLOneItemContainer RDLOneItemContainer = neighborStyledCells[this.top][0].RDLOneItemContainer;

            if (this.TopOrBottomApplied(RDLOneItemContainer, true))   // only if Top() applied
            {
                for (int j = 0; j < neighborStyledCells[this.top].Length; j++)
                {
                    if (neighborStyledCells[this.top][j].RDLOneItemContainer != null)
                    {
                        neighborStyledCells[this.top][j].RDLOneItemContainer.ReportItem.Style.BorderStyle.Bottom.SetSourceAndValidate(borderType.ToString());
                        neighborStyledCells[this.top][j].RDLOneItemContainer.ReportItem.Style.BorderColor.Bottom.SetSourceAndValidate(borderColor);
                        neighborStyledCells[this.top][j].RDLOneItemContainer.ReportItem.Style.BorderWidth.Bottom.SetSourceAndValidate(borderWidth);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the Bottom edge of the last selected row, or of the row above it when the last row
        /// is null or empty. Example: three rows whose third is an empty array put the Bottom edges
        /// on row 1. The fallback reads index lastRow - 2, so it needs at least two rows.
        /// </summary>
        private void SetBottomStyle(StyledCell[][] selectedStyledCells, StyledCell[][] neighborStyledCells, BorderType borderType, string borderColor, string borderWidth)
        {
            // apply the selected cells
            int lastRow = selectedStyledCells.Length;
            int CellNumber = 0;
            // A null last row leaves CellNumber at 0, which also selects the fallback row.
            if (selectedStyledCells[lastRow - 1] != null)
            {
                CellNumber = selectedStyledCells[lastRow - 1].Length;
            }

            int i, j;

            if (CellNumber > 0)
            {
                for (i = 0; i < CellNumber; i++)
                {
                    if (selectedStyledCells[lastRow - 1][i].RDLOneItemContainer != null)
                    {
                        selectedStyledCells[lastRow - 1][i].RDLOneItemContainer.ReportItem.Style.BorderStyle.Bottom.SetSourceAndValidate(borderType.ToString());
                        selectedStyledCells[lastRow - 1][i].RDLOneItemContainer.ReportItem.Style.BorderColor.Bottom.SetSourceAndValidate(borderColor);
                        selectedStyledCells[lastRow - 1][i].RDLOneItemContainer.ReportItem.Style.BorderWidth.Bottom.SetSourceAndValidate(borderWidth);
                    }
                }
            }
            else
            {
                for (j = 0; j < selectedStyledCells[lastRow - 2].Length; j++)
                {
                    if (selectedStyledCells[lastRow - 2][j].RDLOneItemContainer != null)
                    {
                        selectedStyledCells[lastRow - 2][j].RDLOneItemContainer.ReportItem.Style.BorderStyle.Bottom.SetSourceAndValidate(borderType.ToString());
                        selectedStyledCells[lastRow - 2][j].RDLOneItemContainer.ReportItem.Style.BorderColor.Bottom.SetSourceAndValidate(borderColor);
                        selectedStyledCells[lastRow - 2][j].RDLOneItemContainer.ReportItem.Style.BorderWidth.Bottom.SetSourceAndValidate(borderWidth);
                    }
                }
            }



            // apply the neighbor cells
            DataRegion dataRegion = RDLOneItemContainerAncestor(selectedStyledCells);
            if (dataRegion is Matrix) return;

            if (neighborStyledCells[this.bottom] == null || neighborStyledCells[this.bottom].Length <= 0)
            {
                return;
            }

            RDLOneItemContainer RDLOneItemContainer = neighborStyledCells[this.bottom][0].RDLOneItemContainer;

            // Neighbours below get their Top edge, with dummy cells skipped, but only when
            // TopOrBottomApplied allows it for the first neighbour.
            if (this.TopOrBottomApplied(RDLOneItemContainer, false))  // only if Bottom() applied
            {
                for (i = 0; i < neighborStyledCells[this.bottom].Length; i++)
                {
                    if (neighborStyledCells[this.bottom][i].IsDummyCell)
                        continue;

                    if (neighborStyledCells[this.bottom][i].RDLOneItemContainer != null)
                    {
                        neighborStyledCells[this.bottom][i].RDLOneItemContainer.ReportItem.Style.BorderStyle.Top.SetSourceAndValidate(borderType.ToString());
                        neighborStyledCells[this.bottom][i].RDLOneItemContainer.ReportItem.Style.BorderColor.Top.SetSourceAndValidate(borderColor);
                        neighborStyledCells[this.bottom][i].RDLOneItemContainer.ReportItem.Style.BorderWidth.Top.SetSourceAndValidate(borderWidth);
                    }
                }
            }

        }

        /// <summary>
        /// Gives each selected row a Left edge on its first non-dummy cell, and the break stops
        /// after that one cell. Non-dummy cells are used without a null check on their container,
        /// so they are expected to have one.
        /// </summary>
        private void SetLeftStyle(StyledCell[][] selectedStyledCells, StyledCell[][] neighborStyledCells, BorderType borderType, string borderColor, string borderWidth)
        {

            int i, j;

            // apply the selected cells
            for (i = 0; i < selectedStyledCells.Length; i++)
            {
                if (selectedStyledCells[i] == null)
                {
                    continue;
                }
                for (j = 0; j < selectedStyledCells[i].Length; j++)
                {
                    if (!selectedStyledCells[i][j].IsDummyCell)
                    {
                        selectedStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderStyle.Left.SetSourceAndValidate(borderType.ToString());
                        selectedStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderColor.Left.SetSourceAndValidate(borderColor);
                        selectedStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderWidth.Left.SetSourceAndValidate(borderWidth);
                        break;
                    }
                }


            }

            // apply the neighbor cells
            DataRegion dataRegion = RDLOneItemContainerAncestor(selectedStyledCells);
            if (dataRegion is Matrix) return;

            // Unlike the other three sides, left neighbours are not filtered by an applied check.
            // Each one with a container gets its Right edge, and an empty row simply skips the
            // loop.
            if (neighborStyledCells[this.left] == null) return;
            for (i = 0; i < neighborStyledCells[this.left].Length; i++)
            {
                if (neighborStyledCells[this.left][i].RDLOneItemContainer != null)
                {
                    neighborStyledCells[this.left][i].RDLOneItemContainer.ReportItem.Style.BorderStyle.Right.SetSourceAndValidate(borderType.ToString());
                    neighborStyledCells[this.left][i].RDLOneItemContainer.ReportItem.Style.BorderColor.Right.SetSourceAndValidate(borderColor);
                    neighborStyledCells[this.left][i].RDLOneItemContainer.ReportItem.Style.BorderWidth.Right.SetSourceAndValidate(borderWidth);
                }
            }
        }

        /// <summary>
        /// Sets the Right edge of each row's last cell unless that cell is a dummy, and records
        /// whether any selected row is an empty array.
        /// </summary>
        private void SetRightStyle(StyledCell[][] selectedStyledCells, StyledCell[][] neighborStyledCells, BorderType borderType, string borderColor, string borderWidth)
        {
            bool emptySelectedCell = false;
            // apply the selected cells
            int i, j;
            int totalCells;
            for (i = 0; i < selectedStyledCells.Length; i++)
            {
                if (selectedStyledCells[i] == null)
                {
                    continue;
                }

                totalCells = selectedStyledCells[i].Length;
                // An empty row later stops Subtotal neighbours from receiving the Left edge.
                if (totalCells == 0)
                {
                    emptySelectedCell = true;
                }

                if (totalCells > 0 && !selectedStyledCells[i][totalCells - 1].IsDummyCell)
                {
                    selectedStyledCells[i][totalCells - 1].RDLOneItemContainer.ReportItem.Style.BorderStyle.Right.SetSourceAndValidate(borderType.ToString());
                    selectedStyledCells[i][totalCells - 1].RDLOneItemContainer.ReportItem.Style.BorderColor.Right.SetSourceAndValidate(borderColor);
                    selectedStyledCells[i][totalCells - 1].RDLOneItemContainer.ReportItem.Style.BorderWidth.Right.SetSourceAndValidate(borderWidth);
                }
            }

            // apply the neighbor cells
            DataRegion dataRegion = RDLOneItemContainerAncestor(selectedStyledCells);
            if (dataRegion is Matrix) return;

            if (neighborStyledCells[this.right] == null || neighborStyledCells[this.right].Length <= 0)
            {
                return;
            }

            RDLOneItemContainer RDLOneItemContainer = neighborStyledCells[this.right][0].RDLOneItemContainer;

            // RightApplied is evaluated only for the first neighbour. It is false when that cell
            // is the first MatrixCell in its collection.
            if (this.RightApplied(RDLOneItemContainer))  // only if right() applied
            {
                for (j = 0; j < neighborStyledCells[this.right].Length; j++)
                {
                    if (neighborStyledCells[this.right][j].RDLOneItemContainer != null)
                    {
                        // Subtotal neighbours keep their Left edge when any selected row was
                        // empty; every other neighbour with a container is styled.
                        if (!(emptySelectedCell && neighborStyledCells[this.right][j].RDLOneItemContainer is Subtotal))
                        {
                            neighborStyledCells[this.right][j].RDLOneItemContainer.ReportItem.Style.BorderStyle.Left.SetSourceAndValidate(borderType.ToString());
                            neighborStyledCells[this.right][j].RDLOneItemContainer.ReportItem.Style.BorderColor.Left.SetSourceAndValidate(borderColor);
                            neighborStyledCells[this.right][j].RDLOneItemContainer.ReportItem.Style.BorderWidth.Left.SetSourceAndValidate(borderWidth);
                        }
                    }
                }
            }


        }

        /// <summary>
        /// Draws the lines between rows. Example with 4 rows: row 0 gets Bottom, row 1 gets Top and
        /// Bottom, row 2 gets Top only, and row 3 gets Top. With a single row, the middle loop is
        /// empty and row 0 receives both Bottom and Top.
        /// </summary>
        private void SetInsideHorizontalStyle(StyledCell[][] selectedStyledCells, BorderType borderType, string borderColor, string borderWidth)
        {
            int lastRow = selectedStyledCells.Length;
            int i;
            int j;
            for (i = 1; i < lastRow - 1; i++)
            {
                for (j = 0; j < selectedStyledCells[i].Length; j++)
                {
                    // Corner containers in the middle rows are skipped; dummy cells there are not
                    // tested.
                    if (selectedStyledCells[i][j].RDLOneItemContainer is Corner)
                        continue;

                    // Row lastRow - 2 keeps its Bottom edge; the line below it comes from the Top
                    // edge that the last row receives.
                    if (i != lastRow - 2)
                    {
                        selectedStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderStyle.Bottom.SetSourceAndValidate(borderType.ToString());
                        selectedStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderColor.Bottom.SetSourceAndValidate(borderColor);
                        selectedStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderWidth.Bottom.SetSourceAndValidate(borderWidth);
                    }

                    selectedStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderStyle.Top.SetSourceAndValidate(borderType.ToString());
                    selectedStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderColor.Top.SetSourceAndValidate(borderColor);
                    selectedStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderWidth.Top.SetSourceAndValidate(borderWidth);
                }
            }

            // Row 0 is used without a null check, unlike the last row, which is checked below.
            for (i = 0; i < selectedStyledCells[0].Length; i++)
            {
                if (selectedStyledCells[0][i].IsDummyCell)
                    continue;

                selectedStyledCells[0][i].RDLOneItemContainer.ReportItem.Style.BorderStyle.Bottom.SetSourceAndValidate(borderType.ToString());
                selectedStyledCells[0][i].RDLOneItemContainer.ReportItem.Style.BorderColor.Bottom.SetSourceAndValidate(borderColor);
                selectedStyledCells[0][i].RDLOneItemContainer.ReportItem.Style.BorderWidth.Bottom.SetSourceAndValidate(borderWidth);
            }

            // k is the last row index; for a one-row selection it is 0, so row 0 is styled again
            // here, this time on its Top edge.
            int k = lastRow - 1;
            if (selectedStyledCells[k] != null)
            {
                for (i = 0; i < selectedStyledCells[k].Length; i++)
                {
                    if (selectedStyledCells[k][i].IsDummyCell)
                        continue;

                    selectedStyledCells[k][i].RDLOneItemContainer.ReportItem.Style.BorderStyle.Top.SetSourceAndValidate(borderType.ToString());
                    selectedStyledCells[k][i].RDLOneItemContainer.ReportItem.Style.BorderColor.Top.SetSourceAndValidate(borderColor);
                    selectedStyledCells[k][i].RDLOneItemContainer.ReportItem.Style.BorderWidth.Top.SetSourceAndValidate(borderWidth);
                }
            }


        }

        /// <summary>
        /// Draws the lines between columns within each non-null, non-empty row. Example with 3
        /// cells: cell 0 gets Right, cell 1 gets Left and Right, and cell 2 gets Left. A one-cell
        /// row gets both Right and Left on that cell, because it is both first and last.
        /// </summary>
        private void SetInsideVerticalStyle(StyledCell[][] selectedStyledCells, BorderType borderType, string borderColor, string borderWidth)
        {
            int lastRow = selectedStyledCells.Length;
            int i;

            for (i = 0; i < lastRow; i++)
            {
                int j;
                int lastCol;

                if (selectedStyledCells[i] == null)
                    continue;

                lastCol = selectedStyledCells[i].Length;

                if (selectedStyledCells[i].Length > 0)
                {
                    // In the middle cells, dummy, Corner and DynamicColumns cells are skipped; the
                    // first and last cells below test only for dummies.
                    for (j = 1; j < lastCol - 1; j++)
                    {

                        if (selectedStyledCells[i][j].IsDummyCell)
                            continue;
                        if (selectedStyledCells[i][j].RDLOneItemContainer is Corner)
                            continue;
                        if (selectedStyledCells[i][j].RDLOneItemContainer is DynamicColumns )
                            continue;

                        selectedStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderStyle.Right.SetSourceAndValidate(borderType.ToString());
                        selectedStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderColor.Right.SetSourceAndValidate(borderColor);
                        selectedStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderWidth.Right.SetSourceAndValidate(borderWidth);

                        selectedStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderStyle.Left.SetSourceAndValidate(borderType.ToString());
                        selectedStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderColor.Left.SetSourceAndValidate(borderColor);
                        selectedStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderWidth.Left.SetSourceAndValidate(borderWidth);
                    }

                    if (!(selectedStyledCells[i][0].IsDummyCell))
                    {
                        selectedStyledCells[i][0].RDLOneItemContainer.ReportItem.Style.BorderStyle.Right.SetSourceAndValidate(borderType.ToString());
                        selectedStyledCells[i][0].RDLOneItemContainer.ReportItem.Style.BorderColor.Right.SetSourceAndValidate(borderColor);
                        selectedStyledCells[i][0].RDLOneItemContainer.ReportItem.Style.BorderWidth.Right.SetSourceAndValidate(borderWidth);
                    }

                    if (!(selectedStyledCells[i][lastCol - 1].IsDummyCell))
                    {
                        selectedStyledCells[i][lastCol - 1].RDLOneItemContainer.ReportItem.Style.BorderStyle.Left.SetSourceAndValidate(borderType.ToString());
                        selectedStyledCells[i][lastCol - 1].RDLOneItemContainer.ReportItem.Style.BorderColor.Left.SetSourceAndValidate(borderColor);
                        selectedStyledCells[i][lastCol - 1].RDLOneItemContainer.ReportItem.Style.BorderWidth.Left.SetSourceAndValidate(borderWidth);
                    }

                }
            }
        }

        private void SetInsideStyle(StyledCell[][] selectedStyledCells, BorderType borderType, string borderColor, string borderWidth)
        {
            // 1. Inside horizontal cells
            this.SetInsideHorizontalStyle(selectedStyledCells, borderType, borderColor, borderWidth);
                        
            // 2. Inside vertical cells
            this.SetInsideVerticalStyle(selectedStyledCells, borderType, borderColor, borderWidth);
        }

        /// <summary>
        /// Applies top, bottom, left and right in that order, each also updating its matching
        /// neighbours.
        /// </summary>
        private void SetOutStyle(StyledCell[][] selectedStyledCells, StyledCell[][] neighborStyledCells, BorderType borderType,string borderColor, string borderWidth)
        {
            SetTopStyle(selectedStyledCells, neighborStyledCells, borderType, borderColor, borderWidth);
            SetBottomStyle(selectedStyledCells, neighborStyledCells, borderType, borderColor, borderWidth);
            SetLeftStyle(selectedStyledCells, neighborStyledCells, borderType, borderColor, borderWidth);
            SetRightStyle(selectedStyledCells, neighborStyledCells, borderType, borderColor, borderWidth);
        }

        /// <summary>
        /// Decides whether a neighbour row should receive the mirrored edge. It returns true unless
        /// the container sits at the excluded end of a table details row set, or is a MatrixCell in
        /// the first MatrixRow. A null container gives true.
        /// </summary>
        private bool TopOrBottomApplied(RDLOneItemContainer RDLOneItemContainer, bool isTop)
        {
            bool applied = true;
            DataRegion dataRegion = null;
            IReportLink tmpRL = null;

            if (RDLOneItemContainer != null)
            {
                dataRegion = RDLOneItemContainer.DataRegion;
            }

            if (dataRegion is Table)
            {
                // Four ParentElement steps up from a table cell's container reach Details only for
                // cells in detail rows. Two steps up is the TableRow, whose parent is the
                // TableRows collection.
                tmpRL = RDLOneItemContainer.ParentElement.ParentElement.ParentElement.ParentElement;
                if (tmpRL is Details)
                {
                    // already here, then must be in detail row and cells
                    TableRow RDLOneItemRow = (TableRow)RDLOneItemContainer.ParentElement.ParentElement;
                    TableRows rows = (TableRows)RDLOneItemRow.ParentElement;
                    int i = rows.IndexOf(RDLOneItemRow);
                    // For a row above the selection, the last details row is refused; for a row
                    // below it, the first is refused. Example: with three details rows, the row at
                    // index 2 is refused as a top neighbour and the row at index 0 as a bottom
                    // neighbour.
                    if (isTop)
                    {
                        if (i == rows.Count - 1)
                        {
                            applied = false;
                        }
                    }
                    else
                    {
                        if (i == 0)
                        {
                            applied = false;
                        }
                    }

                }
            }
            else if (dataRegion is Matrix && RDLOneItemContainer is MatrixCell)
            {
                // if outside group cell, it must be MatrixRowCell or MatrixColumnCell
                MatrixCell RDLOneItemMatrixCell = (MatrixCell)RDLOneItemContainer;
                // The MatrixRow is two levels above the cell, and index 0 refuses the edge
                // whichever side is asked for.
                MatrixRow RDLOneItemRow = (MatrixRow)RDLOneItemMatrixCell.ParentElement.ParentElement;
                MatrixRows rows = (MatrixRows)RDLOneItemRow.ParentElement;
                int i = rows.IndexOf(RDLOneItemRow);
                if (i == 0)
                {
                    applied = false;
                }
            }

            return (applied);
        }

        /// <summary>
        /// Returns true unless the container is a MatrixCell in a Matrix and is the first entry of
        /// its parent MatrixCells collection. A null container gives true.
        /// </summary>
        private bool RightApplied(RDLOneItemContainer RDLOneItemContainer)
        {
            bool applied = true;
            DataRegion dataRegion = null;
            MatrixCell RDLOneItemMatrixCell = null;

            if (RDLOneItemContainer != null)
            {
                dataRegion = RDLOneItemContainer.DataRegion;
            }

            if (dataRegion is Matrix && RDLOneItemContainer is MatrixCell)
            {
                // if outside group cell, it must be MatrixCell
                RDLOneItemMatrixCell = (MatrixCell)RDLOneItemContainer;
                MatrixCells cols = (MatrixCells)RDLOneItemContainer.ParentElement;
                int i = cols.IndexOf(RDLOneItemMatrixCell);
                if (i == 0)
                {
                    applied = false;
                }
            }

            return applied;
        }

        /// <summary>
        /// Copies fifteen strings per cell into that cell's Previous fields: the Default, Top,
        /// Bottom, Left and Right sources of border style, colour and width. It does this for each
        /// selected and neighbour cell that has a container; cells without one keep whatever
        /// Previous values they already had.
        /// </summary>
        private void MaintainPreviousStyle(UIStyledCells styledCells)
        {
            int i;
            int j;

            if (styledCells != null && styledCells.SelectedStyledCells != null)
            {

                for (i = 0; i < styledCells.SelectedStyledCells.Length; i++)
                {
                    if (styledCells.SelectedStyledCells[i] != null)
                    {
                        for (j = 0; j < styledCells.SelectedStyledCells[i].Length; j++)
                        {
                            if (styledCells.SelectedStyledCells[i][j].RDLOneItemContainer != null)
                            {
                                styledCells.SelectedStyledCells[i][j].PreviousBorderStyleDefault = styledCells.SelectedStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderStyle.Default.Source.ToString();
                                styledCells.SelectedStyledCells[i][j].PreviousBorderStyleTop = styledCells.SelectedStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderStyle.Top.Source.ToString();
                                styledCells.SelectedStyledCells[i][j].PreviousBorderStyleBottom = styledCells.SelectedStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderStyle.Bottom.Source.ToString();
                                styledCells.SelectedStyledCells[i][j].PreviousBorderStyleLeft = styledCells.SelectedStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderStyle.Left.Source.ToString();
                                styledCells.SelectedStyledCells[i][j].PreviousBorderStyleRight = styledCells.SelectedStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderStyle.Right.Source.ToString();

                                styledCells.SelectedStyledCells[i][j].PreviousBorderColorDefault = styledCells.SelectedStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderColor.Default.Source.ToString();
                                styledCells.SelectedStyledCells[i][j].PreviousBorderColorTop = styledCells.SelectedStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderColor.Top.Source.ToString();
                                styledCells.SelectedStyledCells[i][j].PreviousBorderColorBottom = styledCells.SelectedStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderColor.Bottom.Source.ToString();
                                styledCells.SelectedStyledCells[i][j].PreviousBorderColorLeft = styledCells.SelectedStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderColor.Left.Source.ToString();
                                styledCells.SelectedStyledCells[i][j].PreviousBorderColorRight = styledCells.SelectedStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderColor.Right.Source.ToString();

                                styledCells.SelectedStyledCells[i][j].PreviousBorderWidthDefault = styledCells.SelectedStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderWidth.Default.Source.ToString();
                                styledCells.SelectedStyledCells[i][j].PreviousBorderWidthTop = styledCells.SelectedStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderWidth.Top.Source.ToString();
                                styledCells.SelectedStyledCells[i][j].PreviousBorderWidthBottom = styledCells.SelectedStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderWidth.Bottom.Source.ToString();
                                styledCells.SelectedStyledCells[i][j].PreviousBorderWidthLeft = styledCells.SelectedStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderWidth.Left.Source.ToString();
                                styledCells.SelectedStyledCells[i][j].PreviousBorderWidthRight = styledCells.SelectedStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderWidth.Right.Source.ToString();
                            }
                        } // for j

                    }
                } // for i

                // Neighbour cells are saved too, because the edge methods change their facing
                // sides.
                if (styledCells.NeighborStyledCells != null)
                {
                    for (i = 0; i < styledCells.NeighborStyledCells.Length; i++)
                    {
                        if (styledCells.NeighborStyledCells[i] != null)
                        {
                            for (j = 0; j < styledCells.NeighborStyledCells[i].Length; j++)
                            {
                                if (styledCells.NeighborStyledCells[i][j].RDLOneItemContainer != null)
                                {
                                    styledCells.NeighborStyledCells[i][j].PreviousBorderStyleDefault = styledCells.NeighborStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderStyle.Default.Source.ToString();
                                    styledCells.NeighborStyledCells[i][j].PreviousBorderStyleTop = styledCells.NeighborStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderStyle.Top.Source.ToString();
                                    styledCells.NeighborStyledCells[i][j].PreviousBorderStyleBottom = styledCells.NeighborStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderStyle.Bottom.Source.ToString();
                                    styledCells.NeighborStyledCells[i][j].PreviousBorderStyleLeft = styledCells.NeighborStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderStyle.Left.Source.ToString();
                                    styledCells.NeighborStyledCells[i][j].PreviousBorderStyleRight = styledCells.NeighborStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderStyle.Right.Source.ToString();

                                    styledCells.NeighborStyledCells[i][j].PreviousBorderColorDefault = styledCells.NeighborStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderColor.Default.Source.ToString();
                                    styledCells.NeighborStyledCells[i][j].PreviousBorderColorTop = styledCells.NeighborStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderColor.Top.Source.ToString();
                                    styledCells.NeighborStyledCells[i][j].PreviousBorderColorBottom = styledCells.NeighborStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderColor.Bottom.Source.ToString();
                                    styledCells.NeighborStyledCells[i][j].PreviousBorderColorLeft = styledCells.NeighborStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderColor.Left.Source.ToString();
                                    styledCells.NeighborStyledCells[i][j].PreviousBorderColorRight = styledCells.NeighborStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderColor.Right.Source.ToString();

                                    styledCells.NeighborStyledCells[i][j].PreviousBorderWidthDefault = styledCells.NeighborStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderWidth.Default.Source.ToString();
                                    styledCells.NeighborStyledCells[i][j].PreviousBorderWidthTop = styledCells.NeighborStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderWidth.Top.Source.ToString();
                                    styledCells.NeighborStyledCells[i][j].PreviousBorderWidthBottom = styledCells.NeighborStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderWidth.Bottom.Source.ToString();
                                    styledCells.NeighborStyledCells[i][j].PreviousBorderWidthLeft = styledCells.NeighborStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderWidth.Left.Source.ToString();
                                    styledCells.NeighborStyledCells[i][j].PreviousBorderWidthRight = styledCells.NeighborStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderWidth.Right.Source.ToString();
                                }
                            } // for j
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works in two passes: count the cells to keep, allocate an array of exactly that size,
        /// then copy them over in order. Example: A with a container, null, B with neither, and D a
        /// dummy gives A and D. Null input returns null, and an empty input gives an empty array.
        /// </summary>
        internal StyledCell[] RemoveEmptyCells(StyledCell[] styledCellArr)
        {
            int i;
            int j;

            if (styledCellArr == null)
            {
                return null;
            }

            int cellCount = 0;
            for (i = 0; i < styledCellArr.Length; i++)
            {
                if (styledCellArr[i] != null)
                {
                    // A cell is kept when it is a dummy or has a container; both passes must use
                    // the same test, or the copy would overrun or underfill the array.
                    if (styledCellArr[i].IsDummyCell || styledCellArr[i].RDLOneItemContainer != null)
                    {
                        cellCount++;
                    }
                }
            }

            StyledCell[] newStyledCellArr = new StyledCell[cellCount];
            j = 0;
            for (i = 0; i < styledCellArr.Length; i++)
            {
                if (styledCellArr[i] != null)
                {
                    if (styledCellArr[i].IsDummyCell || styledCellArr[i].RDLOneItemContainer != null)
                    {
                        newStyledCellArr[j++] = styledCellArr[i];
                    }
                }
            }

            return newStyledCellArr;
        }

        /// <summary>
        /// Writes back, through SetSourceAndValidate, the fifteen border sources that
        /// MaintainPreviousStyle saved, for each selected and neighbour cell with a container.
        /// Unlike the snapshot method, it does not test styledCells or its two arrays for null, so
        /// it expects a fully populated object on which ApplyBorderStyle has taken a snapshot.
        /// </summary>
        public static void UndoApplyBorderStyle(UIStyledCells styledCells)
        {
            int i;
            int j;

            for (i = 0; i < styledCells.SelectedStyledCells.Length; i++)
            {
                if (styledCells.SelectedStyledCells[i] != null)
                {
                    for (j = 0; j < styledCells.SelectedStyledCells[i].Length; j++)
                    {
                        if (styledCells.SelectedStyledCells[i][j].RDLOneItemContainer != null)
                        {
                            styledCells.SelectedStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderStyle.Default.SetSourceAndValidate(styledCells.SelectedStyledCells[i][j].PreviousBorderStyleDefault);
                            styledCells.SelectedStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderStyle.Top.SetSourceAndValidate(styledCells.SelectedStyledCells[i][j].PreviousBorderStyleTop);
                            styledCells.SelectedStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderStyle.Bottom.SetSourceAndValidate(styledCells.SelectedStyledCells[i][j].PreviousBorderStyleBottom);
                            styledCells.SelectedStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderStyle.Left.SetSourceAndValidate(styledCells.SelectedStyledCells[i][j].PreviousBorderStyleLeft);
                            styledCells.SelectedStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderStyle.Right.SetSourceAndValidate(styledCells.SelectedStyledCells[i][j].PreviousBorderStyleRight);

                            styledCells.SelectedStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderColor.Default.SetSourceAndValidate(styledCells.SelectedStyledCells[i][j].PreviousBorderColorDefault);
                            styledCells.SelectedStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderColor.Top.SetSourceAndValidate(styledCells.SelectedStyledCells[i][j].PreviousBorderColorTop);
                            styledCells.SelectedStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderColor.Bottom.SetSourceAndValidate(styledCells.SelectedStyledCells[i][j].PreviousBorderColorBottom);
                            styledCells.SelectedStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderColor.Left.SetSourceAndValidate(styledCells.SelectedStyledCells[i][j].PreviousBorderColorLeft);
                            styledCells.SelectedStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderColor.Right.SetSourceAndValidate(styledCells.SelectedStyledCells[i][j].PreviousBorderColorRight);

                            styledCells.SelectedStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderWidth.Default.SetSourceAndValidate(styledCells.SelectedStyledCells[i][j].PreviousBorderWidthDefault);
                            styledCells.SelectedStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderWidth.Top.SetSourceAndValidate(styledCells.SelectedStyledCells[i][j].PreviousBorderWidthTop);
                            styledCells.SelectedStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderWidth.Bottom.SetSourceAndValidate(styledCells.SelectedStyledCells[i][j].PreviousBorderWidthBottom);
                            styledCells.SelectedStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderWidth.Left.SetSourceAndValidate(styledCells.SelectedStyledCells[i][j].PreviousBorderWidthLeft);
                            styledCells.SelectedStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderWidth.Right.SetSourceAndValidate(styledCells.SelectedStyledCells[i][j].PreviousBorderWidthRight);
                        }
                    } // for j
                }
            } // for i

            // Neighbours are restored after the selection, so all fifteen saved sides of each one
            // go back, including those the edge methods never changed.
            for (i = 0; i < styledCells.NeighborStyledCells.Length; i++)
            {
                if (styledCells.NeighborStyledCells[i] != null)
                {
                    for (j = 0; j < styledCells.NeighborStyledCells[i].Length; j++)
                    {
                        if (styledCells.NeighborStyledCells[i][j].RDLOneItemContainer != null)
                        {
                            styledCells.NeighborStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderStyle.Default.SetSourceAndValidate(styledCells.NeighborStyledCells[i][j].PreviousBorderStyleDefault);
                            styledCells.NeighborStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderStyle.Top.SetSourceAndValidate(styledCells.NeighborStyledCells[i][j].PreviousBorderStyleTop);
                            styledCells.NeighborStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderStyle.Bottom.SetSourceAndValidate(styledCells.NeighborStyledCells[i][j].PreviousBorderStyleBottom);
                            styledCells.NeighborStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderStyle.Left.SetSourceAndValidate(styledCells.NeighborStyledCells[i][j].PreviousBorderStyleLeft);
                            styledCells.NeighborStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderStyle.Right.SetSourceAndValidate(styledCells.NeighborStyledCells[i][j].PreviousBorderStyleRight);

                            styledCells.NeighborStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderColor.Default.SetSourceAndValidate(styledCells.NeighborStyledCells[i][j].PreviousBorderColorDefault);
                            styledCells.NeighborStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderColor.Top.SetSourceAndValidate(styledCells.NeighborStyledCells[i][j].PreviousBorderColorTop);
                            styledCells.NeighborStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderColor.Bottom.SetSourceAndValidate(styledCells.NeighborStyledCells[i][j].PreviousBorderColorBottom);
                            styledCells.NeighborStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderColor.Left.SetSourceAndValidate(styledCells.NeighborStyledCells[i][j].PreviousBorderColorLeft);
                            styledCells.NeighborStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderColor.Right.SetSourceAndValidate(styledCells.NeighborStyledCells[i][j].PreviousBorderColorRight);

                            styledCells.NeighborStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderWidth.Default.SetSourceAndValidate(styledCells.NeighborStyledCells[i][j].PreviousBorderWidthDefault);
                            styledCells.NeighborStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderWidth.Top.SetSourceAndValidate(styledCells.NeighborStyledCells[i][j].PreviousBorderWidthTop);
                            styledCells.NeighborStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderWidth.Bottom.SetSourceAndValidate(styledCells.NeighborStyledCells[i][j].PreviousBorderWidthBottom);
                            styledCells.NeighborStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderWidth.Left.SetSourceAndValidate(styledCells.NeighborStyledCells[i][j].PreviousBorderWidthLeft);
                            styledCells.NeighborStyledCells[i][j].RDLOneItemContainer.ReportItem.Style.BorderWidth.Right.SetSourceAndValidate(styledCells.NeighborStyledCells[i][j].PreviousBorderWidthRight);
                        }
                    } // for j
                }
            }
        }
        #endregion
       
	}
}
