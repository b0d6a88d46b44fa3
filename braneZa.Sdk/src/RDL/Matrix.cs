using System;
using System.Xml;
using System.Diagnostics;
#if DEBUG
using System.Text;
using System.Collections.Specialized;
using System.ComponentModel;
#endif

using TorriRa.BusinessLayer.Report;
using Common = TorriRa.Common;

namespace TorriRa.RDL
{
	/// <summary>
	/// Summary description for Matrix.
	/// </summary>
	public sealed class Matrix : DataRegion
	{
        private Corner _Corner;
        private ColumnGroupings _ColumnGroupings;
        private RowGroupings _RowGroupings;
		private MatrixRows _MatrixRows;
        private MatrixColumns _MatrixColumns;
        private Direction _LayoutDirection;
        private int _GroupsBeforeRowHeaders;
        private string _CellDataElementName;
        private DataElementOutputNormal _CellDataElementOutput;

        // Support for Height on MatrixRow and Width on MatrixColumn changing
		private bool _SizeChanging=false;

        StyledCell[][] _SelectedStyledCell;
        StyledCell[][] _NeighborStyledCell;
        int _SelectedStyledRowCount = 0;
        
        StyledCell[][] _MatrixTotalContainers;
        StyledCell[] _LeftNeighborCells;
        int _LeftNeighborCellsCount = 0;
        StyledCell[] _RightNeighborCells;
        int _RightNeighborCellsCount = 0;
        
        int top = Convert.ToInt32(NeighborCells.Top);
        int bottom = Convert.ToInt32(NeighborCells.Bottom);
        int left = Convert.ToInt32(NeighborCells.Left);
        int right = Convert.ToInt32(NeighborCells.Right);
        
        UIStyledCells _UICells;
        
        internal Matrix(Report r, IReportLink p): 
            base(r, p) 
        {
            DefaultInitialize();
        }
        internal Matrix(Report r, IReportLink p, XmlNode xNode): 
            base(r, p, xNode)
		{
            // MatrixRows must be defined before MatrixCells (which are tied to Table rows)
            // ColumnGroupings must be defined after Table columns
			foreach (XmlNode xNodeLoop in xNode.ChildNodes)
			{
				if (xNodeLoop.NodeType == XmlNodeType.Element)
				{
					switch (xNodeLoop.Name)
					{
						case "MatrixRows":
							this.MatrixRows = new MatrixRows(r, this, xNodeLoop);
							break;
						case "MatrixColumns":
							this.MatrixColumns = new MatrixColumns(r, this, xNodeLoop);
							break;
					}
				}
			}
            //  Next Delayed Loading Pass
			foreach (XmlNode xNodeLoop in xNode.ChildNodes)
			{
				if (xNodeLoop.NodeType == XmlNodeType.Element)
				{
					switch (xNodeLoop.Name)
					{
						case "MatrixRows":
                            // handled above
                            break;
						case "MatrixColumns":
                            // handled above
                            break;
						case "Corner":
							this._Corner = new Corner(r, this, xNodeLoop);
							break;
						case "ColumnGroupings":
							this.ColumnGroupings = new ColumnGroupings(r, this, xNodeLoop);
							break;
						case "RowGroupings":
							this.RowGroupings = new RowGroupings(r, this, xNodeLoop);
							break;
						case "LayoutDirection":
							this._LayoutDirection = RDLUtil.ConvertToDirection(xNodeLoop.InnerText.Trim());
							break;
						case "GroupsBeforeRowHeaders":
							this._GroupsBeforeRowHeaders = RDLUtil.Integer(xNodeLoop.InnerText.Trim());
							break;
						case "CellDataElementName":
							this.CellDataElementName = xNodeLoop.InnerText.Trim();
							break;
						case "CellDataElementOutput":
							this._CellDataElementOutput = RDLUtil.ConvertToEnum<DataElementOutputNormal>(xNodeLoop);
							break;
						default:
							ParseDataRegionElement(xNodeLoop);
							break;
					} //switch
				} //if
			} //foreach

            UpdateHeight();
            UpdateWidth();
            if (this._ColumnGroupings == null) {
                RDLExceptionHelper.WriteTagNotSpecifiedLoggingException ("ColumnGroupings", this.GetType().Name);
            }
            if (this._RowGroupings == null) {
                RDLExceptionHelper.WriteTagNotSpecifiedLoggingException ("RowGroupings", this.GetType().Name);
            }
            if (this._MatrixRows == null) {
                RDLExceptionHelper.WriteTagNotSpecifiedLoggingException ("MatrixRows", this.GetType().Name);
            }
            if (this._MatrixColumns == null) {
                RDLExceptionHelper.WriteTagNotSpecifiedLoggingException ("MatrixColumns", this.GetType().Name);
            }

            if (string.IsNullOrEmpty (this.ProtectedDisplayName)) {
                this.DisplayName = this.Name;
            }
            this.UpdateTextBoxWith ();

		}

        public Corner Corner
        {
            get {return this._Corner;}
        }
        public ColumnGroupings ColumnGroupings
        {
            get{return this._ColumnGroupings;}
            private set
            {
                this._ColumnGroupings = value;
                this.SubElementHeightPropertyChanged(null, null);
                this._ColumnGroupings.CollectionChanged += 
                    new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.SubElementHeightPropertyChanged);
            }
        }
        public RowGroupings RowGroupings
        {
            get
            {
                if (this._RowGroupings == null) {
                    _RowGroupings = new RowGroupings(this.OwnerReport, this);
                }
                return this._RowGroupings;
            }
            private set
            {
                this._RowGroupings = value;
                // force initial Width to properly size object
                SubElementWidthPropertyChanged(null, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
                this._RowGroupings.CollectionChanged += 
                    new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.SubElementWidthPropertyChanged);
            }
        }
        public MatrixRows MatrixRows
        {
            get{return this._MatrixRows;}
            private set
            {
                this._MatrixRows = value;
                this._MatrixRows.CollectionChanged += 
                    new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.SubElementHeightPropertyChanged);
            }
        }
        public MatrixColumns MatrixColumns
        {
            get{return this._MatrixColumns;}
            private set
            {
                this._MatrixColumns = value;
                this._MatrixColumns.CollectionChanged += 
                    new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.SubElementWidthPropertyChanged);
            }
        }
        public Direction LayoutDirection
        {
            get
            {
                return this._LayoutDirection;
            }
            set
            {
                if (this._LayoutDirection != value)
                {
                    this._LayoutDirection = value;
					this.OnPropertyChanged("LayoutDirection");
                }
            }
        }
        public int GroupsBeforeRowHeaders
        {
            get{return this._GroupsBeforeRowHeaders;}
            set
			{
				if (this._GroupsBeforeRowHeaders != value)
				{
					this._GroupsBeforeRowHeaders = value;
					this.OnPropertyChanged("GroupsBeforeRowHeaders");
				}
			}
        }
        public string CellDataElementName
        {
            get{return this._CellDataElementName;}
            set
			{
				if (this._CellDataElementName == value)
				{
					return;		// no change
				}
				ClsCompliantIdentifier.Check(value);
				this._CellDataElementName = value;
				this.OnPropertyChanged("CellDataElementName");
			}
        }
        public DataElementOutputNormal CellDataElementOutput
        {
            get{return this._CellDataElementOutput;}
            set
			{
				if (this._CellDataElementOutput != value)
				{
					this._CellDataElementOutput = value;
					this.OnPropertyChanged("CellDataElementOutput");
				}
			}
        }
        
		protected override void HeightPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (this._SizeChanging)
				return;
			this._SizeChanging = true;
            double ratio = ((RDLSizePropertyChangedEventArgs) e).Ratio;

			// Adjust row sizes to the new height 
            // (This will cause the modification to these sizes which calls this function but size change is skipped)
            this._MatrixRows.ScaleHeight(ratio);
            this._ColumnGroupings.ScaleHeight(ratio);


            this.UpdateHeight();
			this.OnPropertyChanged("Height");
			this._SizeChanging = false;
		}

        protected override void WidthPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (this._SizeChanging)
				return;
			this._SizeChanging = true;

            double ratio = ((RDLSizePropertyChangedEventArgs) e).Ratio;

			// Adjust MatrixColumn sizes to the new width 
            // (This will cause the modification to these sizes which calls this function but size change is skipped)
            this._MatrixColumns.ScaleWidth(ratio);
            this._RowGroupings.ScaleWidth(ratio);
            this._ColumnGroupings.ScaleWidth(ratio);

            this.UpdateWidth();
			this.OnPropertyChanged("Width");
            this.UpdateTextBoxWith();

			this._SizeChanging = false;
		}
		
		/// <summary>
		/// Called if a MatrixRow is added/deleted/modified
		/// </summary>
		private void SubElementHeightPropertyChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			if (this._SizeChanging)
				return;
			this._SizeChanging = true;
            this.UpdateHeight();
		    this._SizeChanging = false;
		}

        private void SubElementWidthPropertyChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			if (this._SizeChanging)
				return;
			this.UpdateWidth();
            
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset) {
                this.UpdateTextBoxWith ();
            }
            this._SizeChanging = false;
		}

		public override RDLSize MinHeight()
		{
			double minScaleFactor = 0;

            int i;
            int j;
            StaticRow staticRow;

            // loop on Matrix Rows
            for (i = 0; i < this._MatrixRows.Count; i++)
			{
                for (j = 0; j < this._RowGroupings.Count; j++)
                {
                    if (this._RowGroupings[j].StaticRows != null)
                    {
                        staticRow = this._RowGroupings[j].StaticRows[i];
                        minScaleFactor = (staticRow.MinHeight() / this._MatrixRows[i].Height) > minScaleFactor ? (staticRow.MinHeight() / this._MatrixRows[i].Height) : minScaleFactor;
                    }
                }

                minScaleFactor = (this._MatrixRows[i].MinHeight() / this._MatrixRows[i].Height) > minScaleFactor ? (this._MatrixRows[i].MinHeight() / this._MatrixRows[i].Height) : minScaleFactor;
            }
            

            DynamicRows dynRows;
            // Loop thru row groupings
            foreach(RowGrouping rg in this._RowGroupings)
            {
                if (rg.DynamicRows != null)
                {
                    dynRows = rg.DynamicRows;
                    minScaleFactor = (dynRows.MinHeight() / dynRows.Height) > minScaleFactor ? (dynRows.MinHeight() / dynRows.Height) : minScaleFactor;
                }
            }

            // Loop thru column groupings
            foreach(ColumnGrouping cg in this._ColumnGroupings)
            {
                minScaleFactor = (cg.MinHeight() / cg.Height) > minScaleFactor ? (cg.MinHeight() / cg.Height) : minScaleFactor;
            }


            if (this._Corner != null)
            {
                minScaleFactor = (this._Corner.MinHeight() / this._Corner.Height) > minScaleFactor ? (this._Corner.MinHeight() / this._Corner.Height) : minScaleFactor;
            }
            // Scale factor to fit DynamicRows with a TextBox making it higher 
            // than when DynamicRow initially loaded
			return this.Height * minScaleFactor;
		}

		public override RDLSize MinWidth()
		{
			double minScaleFactor;

            // Scale factor to fit RowHeader with a TextBox making it wider 
            // than when RowHeader initially loaded
            minScaleFactor = 0;
            foreach(RowGrouping rg in this._RowGroupings)
            {
                minScaleFactor = (rg.MinWidth() / rg.Width) > minScaleFactor ? (rg.MinWidth() / rg.Width) : minScaleFactor;
            }

            int i;
            int j;
            MatrixCell matrixCell;
            StaticColumn staticCol;
            DynamicColumns dynColumn;
			
            // Loop columns and loop rows for each column
            for (i = 0; i < this._MatrixColumns.Count; i++)
			{
                for (j = 0; j < this._MatrixRows.Count; j++)
                {
                    matrixCell = this._MatrixRows[j].MatrixCells[i];
                    minScaleFactor = (matrixCell.MinWidth() / this._MatrixColumns[i].Width) > minScaleFactor ? (matrixCell.MinWidth() / this._MatrixColumns[i].Width) : minScaleFactor;
                }

                for(j =0; j < this._ColumnGroupings.Count; j++)
                {
                    if (this._ColumnGroupings[j].StaticColumns != null)
                    {
                        staticCol = this._ColumnGroupings[j].StaticColumns[i];
                        minScaleFactor = (staticCol.MinWidth() / this._MatrixColumns[i].Width) > minScaleFactor ? (staticCol.MinWidth() / this._MatrixColumns[i].Width) : minScaleFactor;
                    }
                }
			}

            // LOOP on ColumnGroupings
            foreach(ColumnGrouping cgLoop in this._ColumnGroupings)
            {
                dynColumn = cgLoop.DynamicColumns;
                if (dynColumn != null)
                {
                    minScaleFactor = (dynColumn.MinWidth() / dynColumn.Width) > minScaleFactor ? (dynColumn.MinWidth() / dynColumn.Width) : minScaleFactor;
                }
            }

            if (this._Corner != null)
            {
                minScaleFactor = (this._Corner.MinWidth() / this._Corner.Width) > minScaleFactor ? (this._Corner.MinWidth() / this._Corner.Width) : minScaleFactor;
            }

            return this.Width * minScaleFactor;
		}

        /// <summary>
        /// Used to update MatrixColumn width and MatrixRow height to accomidate the longest TextBox
        /// </summary>
        private void UpdateTextBoxWith()
        {
            int i;
            if (this._MatrixRows != null)
            {
                foreach(MatrixRow matrixRow in this._MatrixRows)
                {
                    for (i = 0; i < this.MatrixColumns.Count; i++)
                    {
                        matrixRow.MatrixCells[i].UpdateTextBoxWith(this.MatrixColumns[i].Width);
                    }
                }
            }
           

            if (this._RowGroupings != null)
            {
                foreach(RowGrouping rg in this._RowGroupings)
                {
                    if (rg.DynamicRows != null)
                    {
                        rg.DynamicRows.UpdateTextBoxWith(rg.Width);
                        if (rg.DynamicRows.HasSubtotal)
                        {
                            rg.DynamicRows.Subtotal.UpdateTextBoxWith(rg.Width);
                        }
                    }
                    else
                    {
                        foreach(StaticRow staticRow in rg.StaticRows)
                        {
                            staticRow.UpdateTextBoxWith(rg.Width);
                        }
                    }
                }
            }

            if (this._ColumnGroupings != null)
            {
                foreach(ColumnGrouping cg in this._ColumnGroupings)
                {
                    if (cg.DynamicColumns != null)
                    {
                        cg.DynamicColumns.UpdateTextBoxWith(this.MatrixColumns.Width);
                        if (cg.DynamicColumns.HasSubtotal)
                        {
                            cg.DynamicColumns.Subtotal.UpdateTextBoxWith(this.MatrixColumns.Width);
                        }
                    }
                    else
                    {
                        for (i = 0; i < this.MatrixColumns.Count; i++)
                        {
                            cg.StaticColumns[i].Width.Import(this.MatrixColumns[i].Width);
                        }
                    }
                }
            }
        }
		
        /// <summary>
        /// Updates the height based on all the MatrixRows
        /// </summary>
        internal void UpdateHeight()
        {
            RDLSize calcHeight = new RDLSize ();
            calcHeight.UnitType = this.Height.UnitType;
            
            if (this._MatrixRows != null)
            {           
                foreach(MatrixRow matrixRow in this._MatrixRows)
                {
                    calcHeight += matrixRow.Height;
                }
            }

            if (this._RowGroupings != null)
            {
                foreach(RowGrouping rg in this._RowGroupings)
                {
                    if (rg.DynamicRows != null)
                    {
                        if (rg.DynamicRows.HasSubtotal)
                        {
                            calcHeight *= 2;
                            break;
                        }
                    }
                }
            }

            if (this._ColumnGroupings != null)
            {
                foreach(ColumnGrouping cg in ColumnGroupings)
                {
                    calcHeight += cg.Height;
                }
            }

            this.Height.Import(calcHeight);
        }

        /// <summary>
        /// Updates the Width based on all the MatrixColumns
        /// </summary>
        internal void UpdateWidth()
        {
            RDLSize calcWidth = new RDLSize ();
            calcWidth.UnitType = this.Height.UnitType;
            if (this._MatrixColumns != null)
            {           
                foreach(MatrixColumn matrixColumn in this._MatrixColumns)
                {
                    calcWidth += matrixColumn.Width;
                }
            }

            if (this._ColumnGroupings != null)
            {
                foreach(ColumnGrouping cg in this._ColumnGroupings)
                {
                    if (cg.DynamicColumns != null)
                    {
                        if (cg.DynamicColumns.HasSubtotal)
                        {
                            calcWidth *= 2;
                            break;
                        }
                    }
                }
            }

            if (this._RowGroupings != null)
            {
                foreach(RowGrouping rg in this._RowGroupings)
                {
                    calcWidth += rg.Width;
                }
            }

            this.Width.Import(calcWidth);
        }

        public void SwapIntersectionCells(int fromCellColumnIndex, int fromCellRowIndex, int toCellColumnIndex, int toCellRowIndex)
        {
            if (fromCellColumnIndex >= this.MatrixColumns.Count) {
                throw new IndexOutOfRangeException("fromCellColumnIndex");
            }
            if (fromCellRowIndex >= this.MatrixRows.Count) {
                throw new IndexOutOfRangeException("fromCellRowIndex");
            }
            if (toCellColumnIndex >= this.MatrixColumns.Count) {
                throw new IndexOutOfRangeException("toCellColumnIndex");
            }
            if (toCellRowIndex >= this.MatrixRows.Count) {
                throw new IndexOutOfRangeException("toCellRowIndex");
            }

            RDLOneItemContainer cell1 = this.MatrixRows[fromCellRowIndex].MatrixCells[fromCellColumnIndex];
            RDLOneItemContainer cell2 = this.MatrixRows[toCellRowIndex].MatrixCells[toCellColumnIndex];

            SwapCells(cell1, cell2);
        }
        /// <summary>
        /// Swaps the static row cells with the static column cells.
        /// </summary>
        /// <exception cref="NotSupportedException">
        /// Thrown if there are no static containers or if the row and column
        /// containers do not match in count.
        /// </exception>
        public void SwapStaticRowAndStaticColumnCells()
        {
            RowGrouping staticRowGrouping = GetStaticRowGrouping();
            ColumnGrouping staticColumnGrouping = GetStaticColumnGrouping();

            string notSupportedReason;
            if (! IsSwapStaticRowAndStaticColumnCellsSupported(staticRowGrouping, staticColumnGrouping, out notSupportedReason)) {
                throw new NotSupportedException(notSupportedReason);
            }

            int cellCount = staticRowGrouping.StaticRows.Count;
            for (int i = 0; i < cellCount; ++i)
            {
                SwapCells(staticRowGrouping.StaticRows[i],
                                staticColumnGrouping.StaticColumns[i]);
            }
        }

        public bool IsSwapStaticRowAndStaticColumnCellsSupported()
        {
            string notSupportedReason;
            return IsSwapStaticRowAndStaticColumnCellsSupported(out notSupportedReason);
        }

        public bool IsSwapStaticRowAndStaticColumnCellsSupported(out string notSupportedReason)
        {
            notSupportedReason = null;
            return IsSwapStaticRowAndStaticColumnCellsSupported(GetStaticRowGrouping(), GetStaticColumnGrouping(), out notSupportedReason);
        }

        void DefaultInitialize()
        {
            this.MatrixColumns = new MatrixColumns(this.OwnerReport, this);
            this.MatrixRows = new MatrixRows(this.OwnerReport, this);

            this.ColumnGroupings = new ColumnGroupings(this.OwnerReport, this);
            this.RowGroupings = new RowGroupings(this.OwnerReport, this);

            this._ColumnGroupings.InsertDynamicColumn(
                    "0.25in", 
                    this.OwnerReport.DefaultGroupingName(
                        IdentifiableKeyType.Name,
                        GroupingElementType.ColumnGrouping,
                        this.Name), 
                    ExpressionFactory.CreateExpression(""));
            this._RowGroupings.InsertDynamicRows(
                    "1in", 
                    this.OwnerReport.DefaultGroupingName(
                        IdentifiableKeyType.Name,
                        GroupingElementType.RowGrouping,
                        this.Name),
                    ExpressionFactory.CreateExpression(""));
        }

        static bool IsSwapStaticRowAndStaticColumnCellsSupported(
            RowGrouping staticRowGrouping, 
            ColumnGrouping staticColumnGrouping,
            out string notSupportedReason)
        {
            notSupportedReason = null;

            if (staticRowGrouping == null || staticColumnGrouping == null)
            {
                notSupportedReason = Common.CommonResources.GetString("RDLEngine.RDLObjects.Matrix.SwapNotSupported.NeedBothStaticRowAndColumn");
                return false;
            }
            if (staticRowGrouping.StaticRows.Count != staticColumnGrouping.StaticColumns.Count)
            {
                notSupportedReason = Common.CommonResources.GetString("RDLEngine.RDLObjects.Matrix.SwapNotSupported.NeedSameCellCounts");
                return false;
            }

            return true;
        }

        protected override void InitializeProperties()
        {
            this.ActionEnabled = false;
            this.BookmarkEnabled = true;
            this.CustomEnabled = true;
            this.DataElementNameEnabled = true;
            this.DataElementOutputEnabled = true;
            this.LabelEnabled = true;
            this.LinkToChildEnabled = false;
            this.RepeatWidthEnabled = false;
            this.ToolTipEnabled = true;
            this.WidthEnabled = false;
        }
        protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
        {
            						
			base.WritePropertyRDL(rdlWriter);
			
            if (this._LayoutDirection != TorriRa.BusinessLayer.Report.Direction.LeftToRight)
            {
                rdlWriter.WriteElementString("LayoutDirection", RDLUtil.ConvertToString(this.LayoutDirection));
            }
            if (this._GroupsBeforeRowHeaders != 0)
            {
                rdlWriter.WriteElementString("GroupsBeforeRowHeaders", this._GroupsBeforeRowHeaders.ToString());
            }
            if (!string.IsNullOrEmpty(this._CellDataElementName))
            {
                rdlWriter.WriteElementString("CellDataElementName", this._CellDataElementName);
            }
            if (this._CellDataElementOutput != DataElementOutputNormal.Output)
            {
                rdlWriter.WriteElementString("CellDataElementOutput", this._CellDataElementOutput.ToString());
            }
                        
		}
		protected override void WriteElementRDL(XmlTextWriter rdlWriter)
		{
						
			base.WriteElementRDL(rdlWriter);
			
            if (this._Corner != null)
            {
                this._Corner.WriteRdl(rdlWriter);
            }
            this._MatrixColumns.WriteRdl(rdlWriter);
            this._RowGroupings.WriteRdl(rdlWriter);
            this._ColumnGroupings.WriteRdl(rdlWriter);
            this._MatrixRows.WriteRdl(rdlWriter);
            
		}

        /// <summary>
        /// Method to get the styled cells of the column cells along with 
        /// the cell neighboring the selection
        /// </summary>
        /// <param name="index">int type parameter which indicates the index of the selected column</param>
        /// <returns>UIStyledCells containing the selected cells along with left and right cells</returns>
        public UIStyledCells GetColumnCells (int index)
        {
            InitializeMatrixTotalContainers ();
            int staticColumnsTotal = this.RowGroupings.Count;
            int dynamicColumnsTotal = this.MatrixColumns.Count;
            int totalColumnContainers = staticColumnsTotal + dynamicColumnsTotal + 1;
            _SelectedStyledCell = new StyledCell[_MatrixTotalContainers.Length][];
            _NeighborStyledCell = new StyledCell[4][];
            _LeftNeighborCells = new StyledCell[_MatrixTotalContainers.Length];
            _RightNeighborCells = new StyledCell[_MatrixTotalContainers.Length];

            if (index < 0 || index > totalColumnContainers - 1)
            {
                RDLExceptionHelper.WriteInvalidIndexMessage (this.GetType ().Name);
            }
            
            for (int height = 0; height < _MatrixTotalContainers.Length; height++)
            {
                if (index < _MatrixTotalContainers[height].Length)
                {
                    GetRowStartCell(index, index, _MatrixTotalContainers[height], false);
                }
            }
            _NeighborStyledCell[left] = _LeftNeighborCells;
            _NeighborStyledCell[right] = _RightNeighborCells;
                        
            RemoveEmptyCells (_NeighborStyledCell[top]);
            RemoveEmptyCells (_NeighborStyledCell[bottom]);
            RemoveEmptyCells (_NeighborStyledCell[left]);
            RemoveEmptyCells (_NeighborStyledCell[right]);

            RDLOneItemContainer startContainer = null;
            if (this._SelectedStyledCell.Length > 0) {
                startContainer = this._SelectedStyledCell[0][0].RDLOneItemContainer;
            }
            _UICells = new UIStyledCells (this._SelectedStyledCell, _NeighborStyledCell, startContainer, null);
            return this._UICells;
        }
        
        /// <summary>
        /// Method to get the styled cells of the row cells along with 
        /// the cell neighboring the selection
        /// </summary>
        /// <param name="index">int type parameter which indicates the index of the selected row</param>
        /// <returns>UIStyledCells containing the selected cells along with top and bottom cells</returns>
        public UIStyledCells GetRowCells (int index)
        {   
            InitializeMatrixTotalContainers ();
            
            if (index < 0 || index > (this._MatrixTotalContainers.Length - 1))
            {
                RDLExceptionHelper.WriteInvalidIndexMessage (this.GetType ().Name);
            }

            _SelectedStyledCell = new StyledCell[1][];
            _NeighborStyledCell = new StyledCell[4][];

            for (int height = 0; height < _MatrixTotalContainers.Length; height++)
                if (height == index)
                {
                    StyledCell[] selectedStyledRowCells = new StyledCell[_MatrixTotalContainers[height].Length];
                    for (int i = 0; i < _MatrixTotalContainers[height].Length; i++)
                    {
                        StyledCell sc = new StyledCell (_MatrixTotalContainers[height][i].RDLOneItemContainer);
                        selectedStyledRowCells[i] = sc;
                    }
                    this._SelectedStyledCell[0] = selectedStyledRowCells;
                    
                    if (height > 0)
                    {    
                        GetRowStartCell(0, _MatrixTotalContainers[height].Length-1, _MatrixTotalContainers[height - 1], true, "Top");
                    }
                    if (height < _MatrixTotalContainers.Length - 1)
                    {
                        GetRowStartCell(0, _MatrixTotalContainers[height].Length-1, _MatrixTotalContainers[height + 1], true, "Bottom");
                    }

                    RemoveEmptyCells (_NeighborStyledCell[top]);
                    RemoveEmptyCells (_NeighborStyledCell[bottom]);
                    RemoveEmptyCells (_NeighborStyledCell[left]);
                    RemoveEmptyCells (_NeighborStyledCell[right]);
                }

            RDLOneItemContainer startContainer = null;
            if (this._SelectedStyledCell.Length > 0) {
                startContainer = this._SelectedStyledCell[0][0].RDLOneItemContainer;
            }
            this._UICells = new UIStyledCells (this._SelectedStyledCell, _NeighborStyledCell, startContainer, null);
            return this._UICells;
        }
        
        /// <summary>
        /// Method to get all styled cells of the matrix control
        /// </summary>
        /// <returns>UIStyledCells containing all the matrix cells</returns>
        public UIStyledCells GetAllCells ()
        {
            InitializeMatrixTotalContainers ();
            _NeighborStyledCell = new StyledCell[4][];
            
            RDLOneItemContainer startContainer = null;
            if (_MatrixTotalContainers.Length > 0) {
                startContainer = _MatrixTotalContainers[0][0].RDLOneItemContainer;
            }
            _UICells = new UIStyledCells (this._MatrixTotalContainers, _NeighborStyledCell, startContainer, null);
            return _UICells;
        }

        /// <summary>
        /// Method to get the UIStyledCells
        /// for the cells falling within the second selection
        /// if falling in the same region
        /// </summary>
        /// <param name="startingContainer">OneItemContainer type parameter indicating the starting container selected</param>
        /// <param name="endingContainer">OneItemContainer type parameter indicating the ending container selected</param>
        /// <returns>UIStyledCells containing the selected cells along with top, bottom, left and right cells</returns>
        public UIStyledCells GetSelectedCells (RDLOneItemContainer startingContainer, RDLOneItemContainer endingContainer)
        {
            InitializeMatrixTotalContainers ();
            RDLOneItemContainer startContainer = startingContainer;
            RDLOneItemContainer endContainer = endingContainer;
            int startHeightIndex = 0;
            int endHeightIndex = 0;
            int tempIndex = 0;

            bool isStart = false;
            bool isEnd = false;

            int startWidthIndex = 0;
            int endWidthIndex = 0;

            for (int i = 0; i < _MatrixTotalContainers.Length; i++)
            {
                for (int j = 0; j < _MatrixTotalContainers[i].Length; j++)
                {
                    if (!isStart && _MatrixTotalContainers[i][j].RDLOneItemContainer == startContainer)
                    {
                        startHeightIndex = i;
                        startWidthIndex = j;
                        isStart = true;
                    }
                    if (!isEnd && _MatrixTotalContainers[i][j].RDLOneItemContainer == endContainer)
                    {
                        endHeightIndex = i;
                        endWidthIndex = j;
                        isEnd = true;
                    }
                }
            }
            int tempSWI = startWidthIndex;
            int tempEWI = endWidthIndex;
            int tempWI = 0;

            if ((startHeightIndex > endHeightIndex && startWidthIndex >= endWidthIndex && !(endingContainer is DynamicColumns)) 
                || (startHeightIndex == endHeightIndex && startWidthIndex > endWidthIndex))
            {
                tempIndex = startHeightIndex;
                startHeightIndex = endHeightIndex;
                endHeightIndex = tempIndex;

                tempWI = tempSWI;
                tempSWI = tempEWI;
                tempEWI = tempWI;
            }
            else if (startHeightIndex > endHeightIndex && startWidthIndex < endWidthIndex)
            {
                tempIndex = startHeightIndex;
                startHeightIndex = endHeightIndex;
                endHeightIndex = tempIndex;
            }
            else if (startHeightIndex < endHeightIndex && startWidthIndex > endWidthIndex)
            {
                tempWI = tempSWI;
                tempSWI = tempEWI;
                tempEWI = tempWI;
            }
            else if (startHeightIndex > endHeightIndex && (endingContainer is DynamicColumns))
            {
                tempIndex = startHeightIndex;
                startHeightIndex = endHeightIndex;
                endHeightIndex = tempIndex;
                tempEWI = tempSWI;
            }
            else if (startHeightIndex < endHeightIndex && (startingContainer is DynamicColumns))
            {
                tempEWI = tempSWI + this.MatrixColumns.Count - 1;
            }

            int totalRows = (endHeightIndex - startHeightIndex) + 1;
            _SelectedStyledCell = new StyledCell[totalRows][];
            _NeighborStyledCell = new StyledCell[4][];
            _LeftNeighborCells = new StyledCell[totalRows];
            _RightNeighborCells = new StyledCell[totalRows];
			
            for (int height = startHeightIndex; height < endHeightIndex + 1; height++)
            {
                GetRowStartCell(tempSWI, tempEWI, _MatrixTotalContainers[height], false);
            }
            if (startHeightIndex > 0)
            {
                GetRowStartCell(tempSWI, tempEWI, _MatrixTotalContainers[startHeightIndex-1], true, "Top");
            }
            if (endHeightIndex < _MatrixTotalContainers.Length - 1)
            {
                GetRowStartCell(tempSWI, tempEWI, _MatrixTotalContainers[endHeightIndex+1], true, "Bottom");
            }

            _NeighborStyledCell[left] = _LeftNeighborCells;
            _NeighborStyledCell[right] = _RightNeighborCells;

            RemoveEmptyCells (_NeighborStyledCell[top]);
            RemoveEmptyCells (_NeighborStyledCell[bottom]);
            RemoveEmptyCells (_NeighborStyledCell[left]);
            RemoveEmptyCells (_NeighborStyledCell[right]);
            
            _UICells = new UIStyledCells (this._SelectedStyledCell, _NeighborStyledCell, startingContainer, endingContainer);
            return this._UICells;
        }
        
        private void InitializeStyleVariables ()
        {
            _UICells = null;
            _SelectedStyledCell = null;
            _NeighborStyledCell = null;
            _SelectedStyledRowCount = 0;
            _LeftNeighborCellsCount = 0;
            _RightNeighborCellsCount = 0;
        }
        
        /// <summary>
        /// Method to create a collection of cells for each row.
        /// If there are StaticContainers, the subtotal column is included
        /// whether or not it exists.
        /// </summary>
        private void InitializeMatrixTotalContainers()
        {
            InitializeStyleVariables ();
            
            int totalColumnGroup = this._ColumnGroupings.Count;
            int totalRowGroup = this._RowGroupings.Count;
            int totalMatrixRow = this._MatrixRows.Count;
            int totalMatrixColumn = this._MatrixColumns.Count;
            
            int totalStaticColumns = totalRowGroup + totalMatrixColumn;
            int totalStaticRows = totalColumnGroup + totalMatrixRow;
            totalStaticColumns++;
            totalStaticRows++;
                        
            this._MatrixTotalContainers = new StyledCell [totalStaticRows][];
            for (int i = 0; i < totalStaticRows; i++)
            {
                // each column in this row.
                StyledCell[] styledCellColumnArray = new StyledCell [totalStaticColumns];
                // True if this row contains ColumnGrouping DynamicColumns or StaticColumns
                if (i < totalColumnGroup)
                {
                    for (int j = 0; j < totalStaticColumns; j++)
                    {
                        if (j < totalRowGroup)
                        {
                            if (this._Corner != null)
                            {
                                StyledCell sc = new StyledCell (this._Corner);
                                styledCellColumnArray[j] = sc;
                            }
                        }
                        else 
                        {
                            if (this._ColumnGroupings[i].DynamicColumns != null )
                            {
                                StyledCell sc = new StyledCell (this._ColumnGroupings[i].DynamicColumns);
                                styledCellColumnArray[j] = sc;
                                if (j == totalStaticColumns - 1 
                                    && this._ColumnGroupings[i].DynamicColumns.Subtotal != null) 
                                { 
                                    StyledCell sc1 = new StyledCell (this._ColumnGroupings[i].DynamicColumns.Subtotal);
                                    styledCellColumnArray[j] = sc1;
                                }
                            }
                            else if (j != totalStaticColumns - 1)
                            {   
                                StyledCell sc = new StyledCell (this._ColumnGroupings[i].StaticColumns[j-totalRowGroup]);
                                styledCellColumnArray[j] = sc;
                            }
                        }
                    }
                }
                else
                {
                    for (int j = 0; j < totalStaticColumns; j++)
                    {
                        if (j < totalRowGroup)
                        {
                            // the last row index
                            if (i == totalStaticRows - 1)
                            {
                                if (this._RowGroupings[j].DynamicRows != null && this._RowGroupings[j].DynamicRows.Subtotal != null)
                                {
                                    StyledCell sc = new StyledCell (this._RowGroupings[j].DynamicRows.Subtotal);
                                    styledCellColumnArray[j] = sc;
                                }
                                else
                                {
                                    StyledCell sc = new StyledCell (true);
                                    styledCellColumnArray[j] = sc;
                                }
                            }
                            else if (this._RowGroupings[j].DynamicRows != null)
                            {
                                if (this._RowGroupings[j].DynamicRows != null)
                                {
                                    StyledCell sc = new StyledCell (this._RowGroupings[j].DynamicRows);
                                    styledCellColumnArray[j] = sc;
                                }
                            }
                            else
                            {
                                StyledCell sc = new StyledCell (this._RowGroupings[j].StaticRows[i - totalColumnGroup]);
                                styledCellColumnArray[j] = sc;
                            }
                        }
                        else if (i !=  totalStaticRows - 1 && j != totalStaticColumns - 1)
                        {
                            
                            StyledCell sc = new StyledCell (this._MatrixRows[i-totalColumnGroup].MatrixCells[j-totalRowGroup]);
                            styledCellColumnArray[j] = sc;
                        }
                    }
                }
                this._MatrixTotalContainers[i] = RemoveEmptyCells(styledCellColumnArray);
            }
        }

        /// <summary>
        /// Method to find the start cell of the designated rows 
        /// </summary>
        /// <param name="startingContainerRowIndex">int type parameter which indicates the start row index</param>
        /// <param name="endingContainerRowIndex">int type parameter which indicates the end row index</param>
        /// <param name="matrixContainersRow">OneItemContainer[] type parameter which associates the row to the container</param>
        /// <param name="isForNeighborCells">bool type parameter which indicates whether to the adding the cells to the left or right or top or bottom neighbor</param>
        /// <param name="DirectionOrColumnBasedIndex">params object[] type parameter which is associated with the striped cells</param>
        private void GetRowStartCell(int startingContainerRowIndex, int endingContainerRowIndex, StyledCell[] matrixContainersRow, bool isForNeighborCells, params object[] DirectionOrColumnBasedIndex)
        {
            AddRowCellsToSelection (startingContainerRowIndex, endingContainerRowIndex, matrixContainersRow, isForNeighborCells, DirectionOrColumnBasedIndex);
        }
        
        /// <summary>
        /// Method to set the cells for the selected rows
        /// </summary>
        /// <param name="startingContainerRowIndex">int type parameter which indicates the start row index</param>
        /// <param name="endingContainerRowIndex">int type parameter which indicates the end row index</param>
        /// <param name="matrixContainersRow">OneItemContainer[] type parameter which associates the row to the container</param>
        /// <param name="isForTopOrBottomNeighborCells">bool type parameter which indicates whether to the adding the cells to the left or right or top or bottom neighbor</param>
        /// <param name="DirectionOrCellIndexMargin">params object[] type parameter which is associated with the striped cells</param>
        private void AddRowCellsToSelection(int startingContainerRowIndex, int endingContainerRowIndex, StyledCell[] matrixContainersRow, bool isForTopOrBottomNeighborCells, params object[] DirectionOrCellIndexMargin)
        {
            StyledCell[] temporaryStyledCells = new StyledCell[endingContainerRowIndex - startingContainerRowIndex + 1];
            bool isForRowSelectionLimit = false;
            
            if (!isForTopOrBottomNeighborCells)
            {
                // Selected Rows
                for (int i = startingContainerRowIndex; i < matrixContainersRow.Length; i++)
                {
                    if (i <= endingContainerRowIndex)
                    {
                        if (matrixContainersRow[i].RDLOneItemContainer != null)
                        {
                            // Add to the current row of selected cells
                            StyledCell sc = new StyledCell (matrixContainersRow[i].RDLOneItemContainer);
                            temporaryStyledCells[i-startingContainerRowIndex] = sc;
                        }
                    }
                    else if (!isForRowSelectionLimit && matrixContainersRow[i].RDLOneItemContainer != null)
                    {
                        // Capture Right Neighbor for this row
                        StyledCell sc = new StyledCell (matrixContainersRow[i].RDLOneItemContainer);
                        _RightNeighborCells[this._RightNeighborCellsCount] = sc;
                        this._RightNeighborCellsCount++;
                        isForRowSelectionLimit = true;
                    }
                }
                this._SelectedStyledCell[this._SelectedStyledRowCount] = RemoveEmptyCells(temporaryStyledCells);
                this._SelectedStyledRowCount++;
            }
            else
            {
                // for Top or Bottom Neighbor Row
                for (int i = startingContainerRowIndex; i < matrixContainersRow.Length; i++)
                {
                        if (i <= endingContainerRowIndex)
                        {
                            if (matrixContainersRow[i].RDLOneItemContainer != null)
                        {
                            // Add to the current row of selected cells
                                StyledCell sc = new StyledCell (matrixContainersRow[i].RDLOneItemContainer);
                                temporaryStyledCells[i-startingContainerRowIndex] = sc;
                            }
                        }
                    }
                switch (DirectionOrCellIndexMargin[0].ToString())
                        {
                    case "Top":
                        _NeighborStyledCell[this.top] = RemoveEmptyCells(temporaryStyledCells);
                                break;
                    case "Bottom":
                        _NeighborStyledCell[this.bottom] = RemoveEmptyCells(temporaryStyledCells);
                                break;
                            }
                            
                        }
            // Capture Left Neighbor for this row
            if (!isForTopOrBottomNeighborCells)
            {
                if (startingContainerRowIndex > 0 && matrixContainersRow[startingContainerRowIndex - 1].RDLOneItemContainer != null)
                {
                    StyledCell sc = new StyledCell (matrixContainersRow[startingContainerRowIndex - 1].RDLOneItemContainer);
                    _LeftNeighborCells[this._LeftNeighborCellsCount] = sc;
                    this._LeftNeighborCellsCount++;
                }
            }
        }       
		
		#region Corner
		public void ShowCorner(bool On)
		{
			if (On)
			{
				if (this._Corner != null)
					this._Corner.SyncNames(SyncType.Resolve);
				this._Corner = new Corner(this.OwnerReport, this);
			}
			else
			{
				if (this._Corner != null)
					this._Corner.SyncNames(SyncType.Resolve);
				this._Corner = null;
			}
		}
		#endregion
				
		#region Column
        /// <summary>
        /// Adds a column to the end of the matrix.
        /// </summary>
        /// <param name="columnWidth"> Width of the newly added Column</param>
        /// <returns>MatrixColumn. The newly added column</returns>
        public MatrixColumn AddColumn(string columnWidth)
        {
            return AddColumn(this.MatrixColumns.Count, columnWidth);
        }
        
        /// <summary>
        /// Adds a Column at the specified index.
        /// </summary>
        /// <param name="index">The index at which the column is inserted.</param>
        /// <param name="columnWidth">The width of the colum.</param>
        /// <returns>MatrixColumn. The newly added column.</returns>
        public MatrixColumn AddColumn(int index, string columnWidth)
        {
            return AddColumn(null, index, columnWidth);
        }

        public MatrixColumn AddColumn (MatrixColumn matrixColumn, int index, string columnWidth) 
        {
            // add MatrixRows
            if (matrixColumn == null) {
                matrixColumn = new MatrixColumn(this.OwnerReport, 
                                                    this.MatrixColumns,
                                                    columnWidth);
            }
            ((IInternalCollection<MatrixColumn>)this.MatrixColumns).Insert(index, matrixColumn);
            
            // add StaticColumn in ColumnGroupings
            foreach(ColumnGrouping cg in this.ColumnGroupings)
            {
                if (cg.StaticColumns != null)
                {
                    StaticColumn staticColumn = new StaticColumn(this.OwnerReport, 
                                                                        cg.StaticColumns);
                    ((IInternalCollection<StaticColumn>)cg.StaticColumns).Insert(index, staticColumn);
                }
            }
            // Add MatrixCell for each row in MatrixRows
            foreach(MatrixRow mr in this.MatrixRows)
            {
                ((IInternalCollection<MatrixCell>)mr.MatrixCells).Insert(index, new MatrixCell(this.OwnerReport, 
                                                                                                        mr.MatrixCells));
            }
            matrixColumn.RevertReportItems();
            return matrixColumn;
        }
        
        public MatrixColumn RemoveColumn(int index)
        {
            // extract out all the report items to store them in cache
            MatrixColumn column = this.MatrixColumns[index];
            column.CachReportItems ();

            // remove StaticColumns in ColumnGroupings
            foreach(ColumnGrouping cg in this.ColumnGroupings)
            {
                if (cg.StaticColumns != null)
                {
                    ((IInternalCollection<StaticColumn>)cg.StaticColumns).RemoveAt(index);
                }
            }
            // Remove MatrixCell for each row in MatrixRows
            foreach(MatrixRow mr in this.MatrixRows)
            {
                ((IInternalCollection<MatrixCell>)mr.MatrixCells).RemoveAt(index);
            }

            ((IInternalCollection<MatrixColumn>)this.MatrixColumns).RemoveAt(index);

            return column;
        }
		#endregion
		#region Row
        /// <summary>
        /// Adds a row to the end of the matrix.
        /// </summary>
        /// <param name="rowHeight"> Height of the newly added Row</param>
        /// <returns>MatrixRow. The newly added row.</returns>
        public MatrixRow AddRow(string rowHeight)
        {
            return AddRow(this.MatrixRows.Count, rowHeight);
        }

        /// <summary>
        /// Adds a Row at the specified index.
        /// </summary>
        /// <param name="index">The index at which the row is inserted.</param>
        /// <param name="rowHeight">The height of the row.</param>
        /// <returns>MatrixRow. The newly added row.</returns>
        public MatrixRow AddRow(int index, string rowHeight)
        {
            return AddRow(null, index, rowHeight);
        }
        
        public MatrixRow AddRow(MatrixRow matrixRow, int index, string rowHeight)
        {
            if (index < 0 || index > this.MatrixRows.Count)
            {
                throw new ArgumentOutOfRangeException("index is out of boundary");
            }

            // add MatrixRows
            if (matrixRow == null) {
                matrixRow = new MatrixRow(this.OwnerReport, 
                                                    this.MatrixRows,
                                                    rowHeight,
                                                    this.MatrixRows.Count > 0 ? this.MatrixRows[0].MatrixCells.Count : this.MatrixColumns.Count);
            }
            ((IInternalCollection<MatrixRow>)this.MatrixRows).Insert(index, matrixRow);

            // add StaticRows in RowGroupings
            foreach(RowGrouping rg in this.RowGroupings)
            {
                if (rg.StaticRows != null)
                {
                    rg.StaticRows.Add(index);
                }
            }

            if (matrixRow != null) {
                matrixRow.RevertReportItems();
            }
            return matrixRow;
        }
        
        public MatrixRow RemoveRow(int index)
        {
            if (index < 0 || index >= this.MatrixRows.Count)
            {
                throw new ArgumentOutOfRangeException("index is out of boundary");
            }
            // extract out all the report items to store them in cache
            MatrixRow row = this.MatrixRows[index];
            row.CachReportItems ();
            // remove StaticRows in RowGroupings
            foreach(RowGrouping rg in this.RowGroupings)
            {
                if (rg.StaticRows != null)
                {
                    ((IInternalCollection<StaticRow>)rg.StaticRows).RemoveAt(index);
                }
            }
            ((IInternalCollection<MatrixRow>)this.MatrixRows).RemoveAt(index);

            return row;
        }
		#endregion
		
        #region Static Rows and Columns groupings
        /// <returns>True if the Row Grouping has static rows.
        /// False otherwise.</returns>
        public bool HasStaticRowGrouping()
        {
            return null != GetStaticRowGrouping();
        }
        /// <returns>Null if there are no static row grouping.</returns>
        public RowGrouping GetStaticRowGrouping()
        {
            RowGrouping staticRowGrouping;
            int staticRowIndex;

            if (this.RowGroupings.FindStaticRowGrouping(
                    out staticRowGrouping,
                    out staticRowIndex))
            {
                return staticRowGrouping;
            }
            return null;
        }

        /// <returns>True if the Column Grouping has static columns.
        /// False otherwise.</returns>
        public bool HasStaticColumnGrouping()
        {
            return null != GetStaticColumnGrouping();
        }
        /// <returns>Null if there are no static column grouping.</returns>
        public ColumnGrouping GetStaticColumnGrouping()
        {
            ColumnGrouping staticColumnGrouping;
            int staticColumnIndex;

            if (this.ColumnGroupings.FindStaticColumnGrouping(
                    out staticColumnGrouping,
                    out staticColumnIndex))
            {
                return staticColumnGrouping;
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Collection-specific Swap.
        /// </summary>

        internal void SwapCells(RDLOneItemContainer cell1, RDLOneItemContainer cell2)
        {
            ReportItem reportItem1 = cell1.ReportItem;
            ReportItem reportItem2 = cell2.ReportItem;

            string name1 = reportItem1.Name;
            string name2 = reportItem2.Name;
            string reportItemName1 = reportItem1.DisplayName;
            string reportItemName2 = reportItem2.DisplayName;

            reportItem1.MoveTo(Report.ReportForFactory.Body);
            reportItem2.MoveTo(cell1);
            reportItem1.MoveTo(cell2);

            // [The sequence of operations are specified to avoid the name conflict problem]

            // [Swap Name]
            string tempName = this.OwnerReport.DefaultName(
                IdentifiableKeyType.Name,
                IdentifiableElementType.Textbox,
                "RDL_MoveTo_TEMP_NAME");

            reportItem1.Name = tempName;
            reportItem2.Name = name2;
            reportItem1.Name = name1;

            // [Swap DisplayName]
            string tempReportItemName = this.OwnerReport.DefaultName(
                IdentifiableKeyType.DisplayName,
                IdentifiableElementType.Textbox,
                "RDL_MoveTo_TEMP_NAME");

            reportItem1.DisplayName = tempReportItemName;
            reportItem2.DisplayName = reportItemName2;
            reportItem1.DisplayName = reportItemName1;
        }

        #region Clone
		override internal void SyncNames(SyncType type)
		{
			// Add In reports new names
            this._RowGroupings.SyncNames(type);
			this._ColumnGroupings.SyncNames(type);
			this._MatrixRows.SyncNames(type);
            // MatrixColumns doesn't have a Name attribute (only displayName)
			base.SyncNames(type);
            
    		if (this._Corner != null)
				this._Corner.SyncNames(type);
        }

        override internal IPersistible FindBy(object key)
        {
            IPersistible result = base.FindBy (key);
            if (result == null) {
                result = this._MatrixRows.FindBy (key);
            }
            if (result == null) {
                result = this._ColumnGroupings.FindBy (key);
            }
            if (result == null) {
                result = this._RowGroupings.FindBy (key);
            }
            if (result == null && this._Corner != null) {
                result = this._Corner.FindBy (key);
            }
            return result;
        }

        override internal object Clone(IReportLink parentLink)
        {
            this.DEBUGConstraint();

            Matrix clone = new Matrix(Report.ReportForClone, parentLink);
            clone = (Matrix)base.Clone(clone, parentLink);
            if (this._Corner != null)
                clone._Corner = (Corner) this._Corner.Clone(clone);
            clone.MatrixRows= (MatrixRows)this._MatrixRows.Clone(clone);
            clone.MatrixColumns = (MatrixColumns)this._MatrixColumns.Clone(clone);
            clone.ColumnGroupings = (ColumnGroupings)this._ColumnGroupings.Clone(clone);
            clone.RowGroupings = (RowGroupings)this._RowGroupings.Clone(clone);
            clone._LayoutDirection = this._LayoutDirection;
            clone._GroupsBeforeRowHeaders = this._GroupsBeforeRowHeaders;
            clone._CellDataElementName = this._CellDataElementName;
            clone._CellDataElementOutput = this._CellDataElementOutput;

            return clone;
        }

        internal override void UpdateOwner (Report ownerReport)
        {
            this.DEBUGConstraint ();
            
            base.UpdateOwner (ownerReport);
            if (this._Corner != null ) {
                this._Corner.UpdateOwner (ownerReport);
            }
            this._ColumnGroupings.UpdateOwner (ownerReport);
            this._RowGroupings.UpdateOwner (ownerReport);
            this._MatrixRows.UpdateOwner (ownerReport);
            this._MatrixColumns.UpdateOwner (ownerReport);
        }
        #endregion

        public override void UpdateNamedReferences()
        {
            base.UpdateNamedReferences ();
            if (this._Corner != null) {
                if (this.Corner != null) {
                    this.Corner.UpdateNamedReferences ();
                }
            }
            if (this._ColumnGroupings != null) {
                if (this.ColumnGroupings != null) {
                    this.ColumnGroupings.UpdateNamedReferences ();
                }
            }
            if (this._RowGroupings != null) {
                if (this.RowGroupings != null) {
                    this.RowGroupings.UpdateNamedReferences ();
                }
            }
            if (this._MatrixRows != null) {
                if (this.MatrixRows != null) {
                    this.MatrixRows.UpdateNamedReferences ();
                }
            }
            if (this._MatrixColumns != null) {
                if (this.MatrixColumns != null) {
                    this.MatrixColumns.UpdateNamedReferences ();
                }
            }
            // this.Width and this.Height will be taken care of in the upper level
        }

        #region Design Constraints
        override protected void DEBUGConstraint()
		{
            base.DEBUGConstraint();
			// Get the name of the calling routine
			System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
			System.Diagnostics.StackFrame sf = st.GetFrame(1);
			string cname = sf.GetMethod().Name;
			System.Diagnostics.Trace.WriteLine("Entering Check Constraint for " + this.GetTag() + " called by " + cname);
		}
        #endregion
	}


}
