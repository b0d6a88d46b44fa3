using System;
using System.Xml;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
    ///<summary>
    /// Represents the Chart description defined by the ReportDefinition schema.
    ///</summary>
    public sealed class Chart : DataRegion
    {
        #region Fields
        ///<summary>
        /// Required <see cref="ChartType"/> Type of Chart.
        ///</summary>
        private ChartType _Type;
        ///<summary>
        /// Optional <see cref="ChartSubtype"/> Subtype of Chart. Default ChartSubtype.Plain
        ///</summary>
        private ChartSubtype _Subtype;
        ///<summary>
        /// Required <see cref="SeriesGroupings"/> Console definitions for display of sets of series data. Available when in design mode.
        ///</summary>
        private SeriesGroupings _SeriesGroupings;
        ///<summary>
        /// Required <see cref="CategoryGroupings"/> Console definitions for display of sets of category data.  Available when in design mode.
        ///</summary>
        private CategoryGroupings _CategoryGroupings;
        ///<summary>
        /// Series/DataPoint/DataValue tree describing this Chart.
        ///</summary>
        private ChartData _ChartData;
        ///<summary>
        /// Optional <see cref="Legend"/> The legend of the chart.
        ///</summary>
        private Legend _Legend;
        ///<summary>
        /// Optional <see cref="CategoryAxis"/> Configuration information for the category axis of the chart.
        ///</summary>
        private CategoryAxis _CategoryAxis;
        ///<summary>
        /// Optional <see cref="ValueAxis"/> Configuration information for the category axis of the chart.
        ///</summary>
        private ValueAxis _ValueAxis;
        ///<summary>
        /// Optional <see cref="Title"/> Title of the chart.
        ///</summary>
        private Title _Title;
        ///<summary>
        /// Integer Value representing the absolute width in CSS units of 
        /// each data point along the category axis. Should be a non-negative integer. Default 0. 
        ///</summary>
        private int _PointWidth = -1;
        ///<summary>
        /// The default palette to use for data points in the chart.  Default Palette.Default.
        ///</summary>
        private Palette _Palette;
        ///<summary>
        /// Optional <see cref="ThreeDProperties"/> Configuration information for 3D layout.
        ///</summary>
        private ThreeDProperties _ThreeDProperties;
        ///<summary>
        /// Optional <see cref="PlotArea"/> Configuration information how to display the area of plot of the chart.
        ///</summary>
        private PlotArea _PlotArea;
        ///<summary>
        /// Optional <see cref="DataElementOutputNormal"/>. Default: Output.
        ///</summary>
        private DataElementOutputNormal _ChartElementOutput;
        #endregion Fields

        #region Constructors
        ///<summary>
        /// Only for use by RDL, since it does not create an enclosed report link (ie. a textbox).
        ///</summary>
        ///<param name="r"><see cref="Report"/> that will own this instance.</param>
        ///<param name="p"><see cref="IReportLink"/> that will be the parent to this instance.</param>
        internal Chart(Report r, IReportLink p) : base(r, p)
        {
        }

        ///<summary>
        /// This is the constructor called when load a Chart.
        ///</summary>
        ///<param name="r"><see cref="Report"/> that will own this instance.</param>
        ///<param name="p"><see cref="IReportLink"/> that will be the parent to this instance.</param>
        ///<param name="xNode"><see cref="XmlNode"/> XmlNode to create this element from.</param>
        public Chart(Report r, IReportLink p, XmlNode xNode) : base(r, p, xNode)
        {
            //Traverse through each Node attached to current XmlNode, store the value if matched
            foreach (XmlNode xNodeLoop in xNode.ChildNodes)
            {
                if (xNodeLoop.NodeType == XmlNodeType.Element)
                {
                    switch (xNodeLoop.Name)
                    {
                        case "Type":
                            Type = RDLUtil.ConvertToEnum<ChartType>(xNodeLoop);
                            break;
                        case "Subtype":
                            Subtype = RDLUtil.ConvertToEnum<ChartSubtype>(xNodeLoop);
                            break;
                        case "SeriesGroupings":
                            _SeriesGroupings = new SeriesGroupings(r, this, xNodeLoop);
                            break;
                        case "CategoryGroupings":
                            _CategoryGroupings = new CategoryGroupings(r, this, xNodeLoop);
                            break;
                        case "ChartData":
                            _ChartData = new ChartData(r, this, xNodeLoop);
                            break;
                        case "Legend":
                            _Legend = new Legend(r, this, xNodeLoop);
                            break;
                        case "CategoryAxis":
                            _CategoryAxis = new CategoryAxis(r, this, xNodeLoop);
                            break;
                        case "ValueAxis":
                            _ValueAxis = new ValueAxis(r, this, xNodeLoop);
                            break;
                        case "Title":
                            _Title = new Title(r, this, xNodeLoop);
                            break;
                        case "PointWidth":
                            PointWidth = RDLUtil.Integer(xNodeLoop.InnerText.Trim());
                            break;
                        case "Palette":
                            Palette = RDLUtil.ConvertToEnum<Palette>(xNodeLoop);
                            break;
                        case "ThreeDProperties":
                            _ThreeDProperties = new ThreeDProperties(r, this, xNodeLoop);
                            break;
                        case "PlotArea":
                            _PlotArea = new PlotArea(r, this, xNodeLoop);
                            break;
                        case "ChartElementOutput":
                            ChartElementOutput = RDLUtil.ConvertToEnum<DataElementOutputNormal>(xNodeLoop);
                            break;
                        default:
                            //Call up parse element for sub elements
                            ParseDataRegionElement(xNodeLoop);
                            break;
                    } // switch
                } // if
            } // foreach
            // Runs before CheckConstraint so that a chart loaded with neither a StaticSeries nor
            // StaticCategories still gets one static series label, which the checks below then
            // compare against ChartData.
            MakeUpAtLeastOneStaticLabel();

            // Validation happens after every child element is parsed; a definition that breaks a
            // rule is logged and then rejected with the first message CheckConstraint returns.
            string errorMessage = CheckConstraint();
            if (errorMessage != null)
            {
                LOGGER.Error(errorMessage);
                throw new Exception(errorMessage);
            }

            //Overwrite DisplayName
            if (string.IsNullOrEmpty(ProtectedDisplayName))
                DisplayName = Name;
        }
        #endregion Constructors

        #region Properties
        ///<summary>
        /// Required <see cref="ChartType"/> Type of Chart.
        ///</summary>
        public ChartType Type
        {
            get { return this._Type; }
            set
            {
                if (_Type == value)
                    return;

                _Type = value;
                UpdateDataValueCollection();
                OnPropertyChanged("Type");
            }
        }
        /// <summary>
        /// Pads every DataPoint with empty DataValues until each one holds as many values as the
        /// current Type and Subtype need. For example, going from Column (1 value) to Bubble (3)
        /// adds two empty strings to each DataPoint. It only ever adds: switching back to a type
        /// that needs fewer values leaves the extra values in place.
        /// </summary>
        private void UpdateDataValueCollection()
        {
            if (_ChartData == null || _ChartData.Count == 0)
                return;

            // The shortfall is measured on the first DataPoint of the first series only, on the
            // assumption that every DataPoint holds the same number of values. If the first series
            // has no DataPoints, indexing [0] fails.
            int dataValueNumber = DataValueNumber(_Type, _Subtype)
                - _ChartData[0].DataPoints[0].DataValues.Count;
            // The post-decrement runs the loop exactly dataValueNumber times; a zero or negative
            // difference skips it.
            while (dataValueNumber-- > 0)
            {
                foreach (ChartSeries chartSeries in _ChartData)
                {
                    foreach (DataPoint dataPoint in chartSeries.DataPoints)
                    {
                        dataPoint.DataValues.Add(string.Empty);
                    }
                }
            }
        }
        ///<summary>
        /// Optional <see cref="ChartSubtype"/> Subtype of Chart. Default ChartSubtype.Plain
        ///</summary>
        public ChartSubtype Subtype
        {
            get { return this._Subtype; }
            set
            {
                if (_Subtype == value)
                    return;

                _Subtype = value;
                UpdateDataValueCollection();
                OnPropertyChanged("Subtype");
            }
        }

        ///<summary>
        /// Integer Value representing the absolute width in CSS units of 
        /// each data point along the category axis. Should be a non-negative integer. Default 0. 
        ///</summary>
        public int PointWidth
        {
            get
            {
                // A stored value below zero (the field starts at -1) reads back as 0 and is
                // written back to the field, so the default of 0 is what callers see.
                _PointWidth = _PointWidth >= 0 ? _PointWidth : 0;
                return this._PointWidth;
            }
            set
            {
                // Negative input is clamped to 0 before the comparison, so setting -5 when the
                // width is already 0 raises no change notification.
                int pointWidth = value >= 0 ? value : 0;
                if (_PointWidth != pointWidth)
                {
                    _PointWidth = pointWidth;
                    OnPropertyChanged("PointWidth");
                }
            }
        }

        ///<summary>
        /// The default palette to use for data points in the chart. Default <see cref="Palette.Default"/>
        ///</summary>
        public Palette Palette
        {
            get { return this._Palette; }
            set
            {
                if (_Palette != value)
                {
                    _Palette = value;
                    OnPropertyChanged("Palette");
                }
            }
        }

        ///<summary>
        /// Optional <see cref="DataElementOutputNormal"/>. Default: Output.
        ///</summary>
        public DataElementOutputNormal ChartElementOutput
        {
            get { return this._ChartElementOutput; }
            set
            {
                if (_ChartElementOutput != value)
                {
                    _ChartElementOutput = value;
                    OnPropertyChanged("ChartElementOutput");
                }
            }
        }

        ///<summary>
        /// StaticSeries is one member of SeriesGroupings
        ///</summary>
        public StaticSeries StaticSeries
        {
            // Returns the first StaticSeries found across the groupings; any later grouping that
            // also has one is not returned.
            get 
            {
                if (_SeriesGroupings == null)
                    return null;

                foreach (SeriesGrouping sg in _SeriesGroupings)
                {
                    if (sg.StaticSeries != null)
                        return sg.StaticSeries;
                }
                return null;
            }
        }
        ///<summary>
        /// StaticCategories is one member of CategoryGroupings
        ///</summary>
        public StaticCategories StaticCategories
        {
            get
            {
                if (_CategoryGroupings == null)
                    return null;

                foreach (CategoryGrouping cg in _CategoryGroupings)
                {
                    if (cg.StaticCategories != null)
                        return cg.StaticCategories;
                }
                return null;
            }
        }

        ///<summary>
        /// Required <see cref="SeriesGroupings"/> Console definitions for display of sets of series data.
        ///</summary>
        public SeriesGroupings SeriesGroupings
        {
            get
            {
                if (_SeriesGroupings == null)
                    _SeriesGroupings = new SeriesGroupings(OwnerReport, this);
                return this._SeriesGroupings;
            }
        }
        ///<summary>
        /// Required <see cref="CategoryGroupings"/> Console definitions for display of sets of category data. 
        ///</summary>
        public CategoryGroupings CategoryGroupings
        {
            get 
            {
                if (_CategoryGroupings == null)
                    _CategoryGroupings = new CategoryGroupings(OwnerReport, this);
                return this._CategoryGroupings; 
            }
        }

        ///<summary>
        /// Series/DataPoint/DataValue tree describing this Chart. ChartData must exists when get.
        ///</summary>
        public ChartData ChartData
        {
            // Unlike the other child accessors, this one does not create an empty instance, so it
            // returns null until data has been loaded or a series has been added.
            get { return _ChartData; }
        }

        ///<summary>
        /// Return true when Legend exists
        ///</summary>
        public bool HasLegend
        {
            get { return _Legend != null; }
        }

        ///<summary>
        /// Optional <see cref="Legend"/> The legend of the chart.
        ///</summary>
        public Legend Legend
        {
            get
            {
                if (_Legend == null)
                    _Legend = new Legend(OwnerReport, this);
                return this._Legend;
            }
        }

        ///<summary>
        /// Return true when CategoryAxis exists
        ///</summary>
        public bool HasCategoryAxis
        {
            get { return _CategoryAxis != null; }
        }

        ///<summary>
        /// Optional <see cref="CategoryAxis"/> Configuration information for the category axis of the chart.
        ///</summary>
        public CategoryAxis CategoryAxis
        {
            get
            {
                if (_CategoryAxis == null)
                    _CategoryAxis = new CategoryAxis(OwnerReport, this);
                return this._CategoryAxis;
            }
        }

        ///<summary>
        /// Return true when ValueAxis exists
        ///</summary>
        public bool HasValueAxis
        {
            get { return _ValueAxis != null; }
        }
        ///<summary>
        /// Optional <see cref="ValueAxis"/> Configuration information for the category axis of the chart.
        ///</summary>
        public ValueAxis ValueAxis
        {
            get
            {
                if (_ValueAxis == null)
                    _ValueAxis = new ValueAxis(OwnerReport, this);
                return this._ValueAxis;
            }
        }

        ///<summary>
        /// Return true when Title exists
        ///</summary>
        public bool HasTitle
        {
            get { return _Title != null; }
        }
        ///<summary>
        /// Optional <see cref="Title"/> Title of the chart.
        ///</summary>
        public Title Title
        {
            get
            {
                if (_Title == null)
                    _Title = new Title(OwnerReport, this);
                return this._Title;
            }
        }

        ///<summary>
        /// Optional <see cref="ThreeDProperties"/> Configuration information for 3D layout.
        ///</summary>
        public ThreeDProperties ThreeDProperties
        {
            get
            {
                if (_ThreeDProperties == null)
                    _ThreeDProperties = new ThreeDProperties(OwnerReport, this);
                return this._ThreeDProperties;
            }
        }

        ///<summary>
        /// Return true when PlotArea exists
        ///</summary>
        public bool HasPlotArea
        {
            get { return _PlotArea != null; }
        }
        ///<summary>
        /// Optional <see cref="PlotArea"/> Configuration information how to display the area of plot of the chart.
        ///</summary>
        public PlotArea PlotArea
        {
            get
            {
                if (_PlotArea == null)
                    _PlotArea = new PlotArea(OwnerReport, this);
                return this._PlotArea;
            }
        }
        #endregion Properties

        #region Methods

        /// <summary>
        /// Propagates the name sync to the groupings only; ChartData and the other child elements
        /// are not visited here.
        /// </summary>
        internal override void SyncNames(SyncType type)
        {
            base.SyncNames(type);
            if (_SeriesGroupings != null)
                _SeriesGroupings.SyncNames(type);
            if (_CategoryGroupings != null)
                _CategoryGroupings.SyncNames(type);
        }
        ///<summary>
        /// Deep copies a Chart instance.
        ///</summary>
        ///<param name="parentLink"><see cref="IReportLink"/> that will be the parent to this object. </param>
        ///<returns>A new deep copied instance.</returns>
        internal override object Clone(IReportLink parentLink)
        {
            DEBUGConstraint();
            // This constructor skips the parsing and validation in the public one, and fields are
            // copied directly rather than through properties so that the clone raises no change
            // events and does not pad DataValues.
            Chart chart = new Chart(Report.ReportForClone, parentLink);
            chart = (Chart)base.Clone(chart, parentLink);
            chart._Type = _Type;
            chart._Subtype = _Subtype;
            if (_SeriesGroupings != null)
                chart._SeriesGroupings = (SeriesGroupings)_SeriesGroupings.Clone(chart);
            if (_CategoryGroupings != null)
                chart._CategoryGroupings = (CategoryGroupings)_CategoryGroupings.Clone(chart);
            if (_ChartData != null)
                chart._ChartData = (ChartData)_ChartData.Clone(chart);
            if (_Legend != null)
                chart._Legend = (Legend)_Legend.Clone(chart);
            if (_CategoryAxis != null)
                chart._CategoryAxis = (CategoryAxis)_CategoryAxis.Clone(chart);
            if (_ValueAxis != null)
                chart._ValueAxis = (ValueAxis)_ValueAxis.Clone(chart);
            if (_Title != null)
                chart._Title = (Title)_Title.Clone(chart);
            // Copies the raw field, which can still be -1 if PointWidth was never read or set.
            chart._PointWidth = _PointWidth;
            chart._Palette = _Palette;
            if (_ThreeDProperties != null)
                chart._ThreeDProperties = (ThreeDProperties)_ThreeDProperties.Clone(chart);
            if (_PlotArea != null)
                chart._PlotArea = (PlotArea)_PlotArea.Clone(chart);
            chart._ChartElementOutput = _ChartElementOutput;

            return chart;
        }

        /// <summary>
        /// Each child that exists is re-pointed to the new owner; children created lazily later
        /// take OwnerReport at that point.
        /// </summary>
        internal override void UpdateOwner(Report ownerReport)
        {
            DEBUGConstraint();
            base.UpdateOwner(ownerReport);
            if (_SeriesGroupings != null)
                _SeriesGroupings.UpdateOwner(ownerReport);
            if (_CategoryGroupings != null)
                _CategoryGroupings.UpdateOwner(ownerReport);
            if (_ChartData != null)
                _ChartData.UpdateOwner(ownerReport);
            if (_Legend != null)
                _Legend.UpdateOwner(ownerReport);
            if (_CategoryAxis != null)
                _CategoryAxis.UpdateOwner(ownerReport);
            if (_ValueAxis != null)
                _ValueAxis.UpdateOwner(ownerReport);
            if (_Title != null)
                _Title.UpdateOwner(ownerReport);
            if (_ThreeDProperties != null)
                _ThreeDProperties.UpdateOwner(ownerReport);
            if (_PlotArea != null)
                _PlotArea.UpdateOwner(ownerReport);
        }

        /// <summary>
        /// Set default flags
        /// </summary>
        protected override void InitializeProperties()
        {
            ActionEnabled = false;
            BookmarkEnabled = true;
            CustomEnabled = true;
            DataElementNameEnabled = true;
            DataElementOutputEnabled = true;
            LabelEnabled = true;
            LinkToChildEnabled = false;
            RepeatWidthEnabled = false;
            ToolTipEnabled = true;
            WidthEnabled = true;
        }

        /// <summary>
        /// Return this object's content in form of Xml text in RDL format.
        /// </summary>
        /// <param name="rdlWriter">The stream this object will output to.</param>
        protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
        {
            base.WritePropertyRDL(rdlWriter);

            // Values equal to their defaults (Column, Plain, 0, Default, Output) are left out of
            // the output, so reading the file back produces the same values.
            if (Type != ChartType.Column)
                rdlWriter.WriteElementString("Type", RDLUtil.ToString(Type));
            if (Subtype != ChartSubtype.Plain)
                rdlWriter.WriteElementString("Subtype", RDLUtil.ToString(Subtype));
            if (PointWidth > 0)
                rdlWriter.WriteElementString("PointWidth", RDLUtil.ToString(PointWidth));
            if (Palette != Palette.Default)
                rdlWriter.WriteElementString("Palette", RDLUtil.ToString(Palette));
            if (ChartElementOutput != DataElementOutputNormal.Output)
                rdlWriter.WriteElementString("ChartElementOutput", RDLUtil.ToString(ChartElementOutput));
        }

        /// <summary>
        /// Return this object's content in form of Xml text in RDL format.
        /// </summary>
        /// <param name="rdlWriter">The stream this object will output to.</param>
        protected override void WriteElementRDL(XmlTextWriter rdlWriter)
        {
            base.WriteElementRDL(rdlWriter);

            if (_SeriesGroupings != null)
                _SeriesGroupings.WriteRdl(rdlWriter);
            if (_CategoryGroupings != null)
                _CategoryGroupings.WriteRdl(rdlWriter);
            if (_ChartData != null)
                _ChartData.WriteRdl(rdlWriter);
            if (_Legend != null)
                _Legend.WriteRdl(rdlWriter);
            if (_CategoryAxis != null)
                _CategoryAxis.WriteRdl(rdlWriter);
            if (_ValueAxis != null)
                _ValueAxis.WriteRdl(rdlWriter);
            if (_Title != null)
                _Title.WriteRdl(rdlWriter);
            if (_ThreeDProperties != null)
                _ThreeDProperties.WriteRdl(rdlWriter);
            if (_PlotArea != null)
                _PlotArea.WriteRdl(rdlWriter);
        }

        /// <summary>
        /// Assert the element has all neccesary object to consist the RDL
        /// should be called when Get/Write RDL
        /// </summary>
        protected override void DEBUGConstraint()
        {
            base.DEBUGConstraint();

            // Frame 1 of the stack trace is the method that called DEBUGConstraint; it is used
            // only for the trace message.
            string parentMethod = new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().Name;
            System.Diagnostics.Trace.WriteLine("Entering Check Constraint for " + GetTag() + " called by "
                + parentMethod);
            // SeriesGroupings and CategoryGroupings are the sub-elements this chart checks for
            // here.
            HasSubElement(_SeriesGroupings);
            HasSubElement(_CategoryGroupings);
        }

        /// <summary>
        /// Ensures the invariant that a chart has at least one static label. If neither static
        /// member exists, a static series grouping is created with one empty-label member, matching
        /// the single ChartSeries that CheckConstraint then requires.
        /// </summary>
        private void MakeUpAtLeastOneStaticLabel()
        {
            if (this.StaticSeries == null && this.StaticCategories == null)
            {
                if(_SeriesGroupings == null)
                    _SeriesGroupings = new SeriesGroupings(OwnerReport, this);
                _SeriesGroupings.AddStaticSeriesGrouping();
                this.StaticSeries.Add(string.Empty);
            }
        }
        #region Methods - StaticCategoryMember
        ///<summary>
        /// Add a new Category for this Chart.
        ///</summary>
        ///<param name="label">Category name of this Category</param>
        ///<param name="dataValues">dataValues to append to each Series of the Category</param>
        public void AddStaticCategoryMember(string label, System.Collections.Generic.ICollection<string> dataValues)
        {
            // Every DataPoint must carry exactly as many values as the chart type needs; a Scatter
            // chart, for example, needs 2.
            if(dataValues.Count != Chart.DataValueNumber(_Type, _Subtype))
                throw new ArgumentException("DataValues number not match with this chart type.");

            if (_CategoryGroupings == null)
                _CategoryGroupings = new CategoryGroupings(OwnerReport, this);
            bool firstCategory = this.StaticCategories == null;
            if (this.StaticCategories == null)
                _CategoryGroupings.AddStaticCategoryGrouping();
            this.StaticCategories.Add(label);

            // Adds one DataPoint to every series so that the series keep the same DataPoint count
            // as StaticCategories. This throws if _ChartData is null.
            foreach (ChartSeries chartSeries in _ChartData)
            {
                // The single existing DataPoint of a chart without static categories becomes the
                // DataPoint of the first category.
                if (firstCategory && chartSeries.DataPoints.Count == 1)
                    continue;
                DataPoint dataPoint = new DataPoint(OwnerReport, chartSeries.DataPoints);
                ((IInternalCollection<DataPoint>)chartSeries.DataPoints).Add(dataPoint);
                foreach (string s in dataValues)
                {
                    dataPoint.DataValues.Add(s);
                }
            }
        }
        ///<summary>
        /// Remove a Category from this Chart
        ///</summary>
        ///<param name="index">Index number of Category to remove</param>
        public void RemoveStaticCategoryMember(int index)
        {
            if(_ChartData == null || _CategoryGroupings == null)
                throw new NotSupportedException();
            // This check runs before the label is removed, so throwing here leaves labels and
            // data in step.
            if (_ChartData.Count == 1 && _SeriesGroupings == null)
                throw new Exception();
            // Removing the last category drops the whole static category grouping instead of
            // leaving it empty. In that case index is not used to remove the label.
            if(this.StaticCategories.Count == 1)
                ((IInternalCollection<CategoryGrouping>)_CategoryGroupings).Remove((CategoryGrouping)this.StaticCategories.ParentElement);
            else
                ((IInternalCollection<StaticMember>)this.StaticCategories).RemoveAt(index);

            foreach (ChartSeries chartSeries in _ChartData)
            {
                // A series is never left with zero DataPoints. When only one remains, it is kept
                // to match the chart with no static categories, which needs exactly one DataPoint.
                if(chartSeries.DataPoints.Count > 1)
                    ((IInternalCollection<DataPoint>)chartSeries.DataPoints).RemoveAt(index);
            }
        }
        #endregion Methods - StaticCategoryMember

        #region Methods - StaticSeriesMember
        ///<summary>
        ///Add a new Series for this Chart.
        ///</summary>
        ///<param name="chartStaticMember"></param>
        /// <returns>The index position of added Series.</returns>
        public int AddStaticSeriesMember(ChartStaticMember chartStaticMember)
        {
            // Re-inserts a member taken out earlier by RemoveStaticSeriesMember at its original
            // index. StaticMember and ChartSeries go in at the same position so the label and its
            // data line up.
            int index = chartStaticMember.Index;
            if (_ChartData == null)
                _ChartData = new ChartData(OwnerReport, this);
            if (_SeriesGroupings == null)
                _SeriesGroupings = new SeriesGroupings(OwnerReport, this);
            if (this.StaticSeries == null)
                _SeriesGroupings.AddStaticSeriesGrouping();
            ((IInternalCollection<StaticMember>)this.StaticSeries).Insert(index, chartStaticMember.StaticMember);
            ((IInternalCollection<ChartSeries>)_ChartData).Insert(index, chartStaticMember.ChartSeries);
            return chartStaticMember.Index;
        }
        ///<summary>
        ///Add a new Series for this Chart.
        ///</summary>
        ///<param name="label">Series name of this Series</param>
        ///<param name="dataValues">dataValues to append to each Category of the Series</param>
        /// <returns>The index position of added Series.</returns>
        public int AddStaticSeriesMember(string label, System.Collections.Generic.ICollection<string> dataValues)
        {
            if (dataValues.Count != Chart.DataValueNumber(_Type, _Subtype))
                throw new ArgumentException("DataValues number not match with this chart type.");

            if (_SeriesGroupings == null)
                _SeriesGroupings = new SeriesGroupings(OwnerReport, this);
            if (this.StaticSeries == null)
                _SeriesGroupings.AddStaticSeriesGrouping();
            this.StaticSeries.Add(label);

            // A new series gets as many DataPoints as the first existing series, or one if there
            // is no data yet. Because ChartData.Add creates a series with one DataPoint, the first
            // loop adds the remaining count minus one.
            int dataPointNumber = _ChartData == null ? 1 : _ChartData[0].DataPoints.Count;
            if(_ChartData == null)
                _ChartData = new ChartData(OwnerReport, this);
            ChartSeries chartSeries = _ChartData.Add();
            for (int n = 0; n < dataPointNumber - 1; n++)
            {
                DataPoint dataPoint = new DataPoint(OwnerReport, chartSeries.DataPoints);
                ((IInternalCollection<DataPoint>)chartSeries.DataPoints).Add(dataPoint);
            }
            // Every DataPoint of the new series receives a copy of the same values. With 3
            // categories and a Bubble chart, that means 3 DataPoints of 3 values each.
            for (int n = 0; n < dataPointNumber; n++)
            {
                foreach (string s in dataValues)
                {
                    chartSeries.DataPoints[n].DataValues.Add(s);
                }
            }

            // The new series is always appended, so its index is the last one.
            return _ChartData.Count - 1;
        }
        ///<summary>
        /// Remove a Series from this Chart
        ///</summary>
        ///<param name="index">Index number of Series to remove</param>
        public ChartStaticMember RemoveStaticSeriesMember(int index)
        {
            if (_ChartData == null || _SeriesGroupings == null)
                throw new NotSupportedException();
            // The last series cannot be removed when there are no category groupings, because the
            // chart would then have no data region at all.
            if (_ChartData.Count == 1 && _CategoryGroupings == null)
                throw new Exception();

            StaticMember staticMember = this.StaticSeries[index];
            ((IInternalCollection<StaticMember>)this.StaticSeries).RemoveAt(index);

            ChartSeries chartSeries = null;
            // The final series is never removed from ChartData; only its label and its series
            // grouping go. In that case the returned ChartStaticMember carries a null ChartSeries.
            if (_ChartData.Count > 1)
            {
                chartSeries = _ChartData[index];
                ((IInternalCollection<ChartSeries>)_ChartData).RemoveAt(index);
            }
            else if (this.StaticCategories != null)// -> (ChartData.Count == 1)
            {
                ((IInternalCollection<SeriesGrouping>)_SeriesGroupings).Remove((SeriesGrouping)this.StaticSeries.ParentElement);
            }

            // An emptied groupings collection is set back to null so that it is neither written
            // out nor counted as present.
            if (_SeriesGroupings.Count == 0)
                _SeriesGroupings = null;

            return new ChartStaticMember(staticMember, chartSeries, index);
        }
        #endregion Methods - StaticSeriesMenber

        #region Methods - CategoryGrouping
        ///<summary>
        /// Add a <see cref="CategoryGrouping"/>
        ///</summary>
        ///<param name="groupingName">When run in preview, the grouping name to use. CAN BE NULL.</param>
        ///<param name="groupExpression"><see cref="Expression"/> for grouping names.</param>
        ///<param name="label">LABEL of this group.</param>
        ///<returns>The added CategoryGrouping.</returns>
        public CategoryGrouping AddCategoryGrouping(string groupingName, Expression groupExpression, string label)
        {
            // Goes through the CategoryGroupings property, which creates the collection on first
            // use.
            return CategoryGroupings.AddDynamicCategoryGrouping(groupingName, groupExpression, label);
        }

        ///<summary>
        /// Add a <see cref="CategoryGrouping"/>
        ///</summary>
        ///<param name="categoryGrouping"></param>
        public void AddCategoryGrouping(CategoryGrouping categoryGrouping)
        {
            ((IInternalCollection<CategoryGrouping>)this.CategoryGroupings).Add(categoryGrouping);
        }

        ///<summary>
        /// Remove a <see cref="CategoryGrouping"/>
        ///</summary>
        ///<param name="categoryGrouping"></param>
        public void RemoveCategoryGrouping(CategoryGrouping categoryGrouping)
        {
            ((IInternalCollection<CategoryGrouping>)_CategoryGroupings).Remove(categoryGrouping);
        }
        #endregion Methods - Category Grouping

        #region Methods - SeriesGrouping
        ///<summary>
        /// Add a <see cref="SeriesGrouping"/>
        ///</summary>
        ///<param name="groupingName">When run in preview, the grouping name to use. CAN BE NULL.</param>
        ///<param name="groupExpression"><see cref="Expression"/> for grouping names.</param>
        ///<param name="label">Expression for the LABEL of this group.</param>
        ///<returns>The added SeriesGrouping.</returns>
        public SeriesGrouping AddSeriesGrouping(string groupingName, Expression groupExpression, string label)
        {
            return SeriesGroupings.AddDynamicSeriesGrouping(groupingName, groupExpression, label);
        }

        ///<summary>
        /// Add a <see cref="SeriesGrouping"/>
        ///</summary>
        ///<param name="seriesGrouping"></param>
        public void AddSeriesGrouping(SeriesGrouping seriesGrouping)
        {
            ((IInternalCollection<SeriesGrouping>)this.SeriesGroupings).Add(seriesGrouping);
        }

        ///<summary>
        /// Remove a <see cref="SeriesGrouping"/>
        ///</summary>
        ///<param name="seriesGrouping"></param>
        public void RemoveSeriesGrouping(SeriesGrouping seriesGrouping)
        {
            ((IInternalCollection<SeriesGrouping>)_SeriesGroupings).Remove(seriesGrouping);
        }
        #endregion Methods - SeriesGrouping

        /// <summary>
        /// Update collection depends on ReportLink
        /// </summary>
        public override void UpdateNamedReferences()
        {
            base.UpdateNamedReferences();

            if (_SeriesGroupings != null)
                this.SeriesGroupings.UpdateNamedReferences();
            if (_CategoryGroupings != null)
                this.CategoryGroupings.UpdateNamedReferences();
            if (_ChartData != null)
                this.ChartData.UpdateNamedReferences();
            if (_Legend != null)
                this.Legend.UpdateNamedReferences();
            if (_CategoryAxis != null)
                this.CategoryAxis.UpdateNamedReferences();
            if (_ValueAxis != null)
                this.ValueAxis.UpdateNamedReferences();
            if (_Title != null)
                this.Title.UpdateNamedReferences();
            if (_ThreeDProperties != null)
                this.ThreeDProperties.UpdateNamedReferences();
            if (_PlotArea != null)
                this.PlotArea.UpdateNamedReferences();
        }
        
        ///<summary>
        /// Swap two positions of static collection members(StaticSeriesMember / StaticCategoryMember).
        ///</summary>
        ///<param name="index1">Index number of first member to swap</param>
        ///<param name="index2">Index number of second member to swap</param>
        /// <exception cref="IndexOutOfRangeException">If supplied index is out of bounds.</exception>
        public void SwapChartStaticMember(int index1, int index2)
        {
            // Indexes are checked against the ChartData series count, so this swaps static series
            // only, never categories. The label and its series move together.
            if (index1 < 0 || index2 < 0 || index1 >= _ChartData.Count || index2 >= _ChartData.Count)
                throw new IndexOutOfRangeException();

            if (index1 == index2)
                return;

            ((IInternalCollection<StaticMember>)this.StaticSeries).Swap(index1, index2);
            if (_ChartData != null)
                ((IInternalCollection<ChartSeries>)_ChartData).Swap(index1, index2);
        }
        ///<summary>
        /// Swap two positions of dynamic collection members(SeriesGrouping).
        ///</summary>
        ///<param name="index1">Index number of first member to swap</param>
        ///<param name="index2">Index number of second member to swap</param>
        /// <exception cref="IndexOutOfRangeException">If supplied index is out of bounds.</exception>
        public void SwapDynamicSeries(int index1, int index2)
        {
            // The bound uses the full Count, which includes the static grouping, so an index
            // shifted past it can reach Count.
            if (index1 < 0 || index2 < 0 || index1 >= _SeriesGroupings.Count || index2 >= _SeriesGroupings.Count)
                throw new IndexOutOfRangeException();

            if (index1 == index2)
                return;

            // Callers give indexes that count dynamic groupings only. Each index at or past the
            // static grouping's position is moved up by one to skip over it. For example, with the
            // static grouping at 1, indexes (0, 1) become (0, 2).
            int staticSeriesIndex = -1;
            for (int n = 0; n < _SeriesGroupings.Count; n++)
            {
                if (_SeriesGroupings[n].StaticSeries != null)
                {
                    staticSeriesIndex = n;
                    break;
                }
            }
            if (staticSeriesIndex >= 0)
            {
                if (index1 >= staticSeriesIndex)
                    index1++;
                if (index2 >= staticSeriesIndex)
                    index2++;
            }
            ((IInternalCollection<SeriesGrouping>)_SeriesGroupings).Swap(index1, index2);
        }
        ///<summary>
        /// Swap two positions of dynamic collection members(CategoryGrouping).
        ///</summary>
        ///<param name="index1">Index number of first member to swap</param>
        ///<param name="index2">Index number of second member to swap</param>
        /// <exception cref="IndexOutOfRangeException">If supplied index is out of bounds.</exception>
        public void SwapDynamicCategories(int index1, int index2)
        {
            if (index1 < 0 || index2 < 0 || index1 >= _CategoryGroupings.Count || index2 >= _CategoryGroupings.Count)
                throw new IndexOutOfRangeException();

            if (index1 == index2)
                return;

            // Same mapping as SwapDynamicSeries: category indexes count dynamic groupings only and
            // step over the static one.
            int staticCategoyIndex = -1;
            for (int n = 0; n < _CategoryGroupings.Count; n++)
            {
                if (_CategoryGroupings[n].StaticCategories != null)
                {
                    staticCategoyIndex = n;
                    break;
                }
            }
            if (staticCategoyIndex >= 0)
            {
                if (index1 >= staticCategoyIndex)
                    index1++;
                if (index2 >= staticCategoyIndex)
                    index2++;
            }
            ((IInternalCollection<CategoryGrouping>)_CategoryGroupings).Swap(index1, index2);
        }

        ///<summary>
        /// Return an error message if the chart breaks the RDL rule.
        /// Return 'null' if there is no problem.
        ///</summary>
        public string CheckConstraint()
        {
            // The rules are checked in order and only the first failure is reported. They are:
            // data exists, all series have the same DataPoint count, static labels match the
            // counts, and where there is no static dimension the count is exactly 1.
            string errorMessage = "At least one DataPoint should be exist";
            if (_ChartData == null || _ChartData.Count == 0)
                return errorMessage;

            errorMessage = "Should be same number of DataPoint inside each ChartSeries";
            int dataPointCount = _ChartData[0].DataPoints.Count;
            for (int n = 1; n < _ChartData.Count; n++)
            {
                if (dataPointCount != _ChartData[n].DataPoints.Count)
                    return errorMessage;
            }

            errorMessage = "Must be one ChartSeries and one DataPoint xist if both StaticSeries and StaticCategories not exist";
            // With no static members on either axis, the data must be exactly one series of one
            // DataPoint.
            if (this.StaticSeries == null && this.StaticCategories == null)
            {
                if (_ChartData.Count != 1 || dataPointCount != 1)
                    return errorMessage;
            }
            errorMessage = "StaticCategories - There must be a corresponding DataPoint for each StaticCategories member";
            if (this.StaticCategories != null && dataPointCount != this.StaticCategories.Count)
                return errorMessage;
            errorMessage = "ChartData - There must be a corresponding ChartSeries for each StaticSeries element";
            if (this.StaticSeries != null && this.ChartData.Count != this.StaticSeries.Count)
                return errorMessage;
            errorMessage = "At least one DataPoint should be exist if no StaticCategories exist";
            if (this.StaticCategories == null && dataPointCount != 1)
                return errorMessage;
            errorMessage = "At least one ChartSeries should be exist if no StaticSeries exist";
            if (this.StaticSeries == null && this.ChartData.Count != 1)
                return errorMessage;

            return null;
        }
        #endregion Methods

        #region Static Methods

        ///<summary>
        /// Calculate Data Values number for each child <see cref="DataPoint"/>
        /// depending on Type and SubType of Chart.
        ///</summary>
        ///<param name="type">ChartType for calculation.</param>
        ///<param name="subType">ChartSubtype for calculation.</param>
        ///<returns>Returns number of DataValue for specified combination
        /// of Type and SubType of Chart.</returns>
        public static int DataValueNumber(ChartType type, ChartSubtype subType)
        {
            // Values per DataPoint: Bubble needs 3, Scatter 2, Stock 4 for OpenHighLowClose and
            // Candlestick or 3 otherwise, and every other type 1. DataValueLabels must return the
            // same number of labels for each case.
            int dataValueNumber = 1;
            switch (type)
            {
                case ChartType.Bubble:
                    dataValueNumber = 3;
                    break;
                case ChartType.Scatter:
                    dataValueNumber = 2;
                    break;
                case ChartType.Stock:
                    switch (subType)
                    {
                        case ChartSubtype.OpenHighLowClose:
                        case ChartSubtype.Candlestick:
                            dataValueNumber = 4;
                            break;
                        default:
                            dataValueNumber = 3;
                            break;
                    }
                    break;
            }
            return dataValueNumber;
        }

        ///<summary>
        /// Return labels for each <see cref="DataPoint"/> depending on
        /// Type and SubType of Chart.
        ///</summary>
        ///<returns>Returns labels for specified combination
        /// of Type and SubType of Chart.</returns>
        public string[] DataValueLabels()
        {
            // The label counts match DataValueNumber for the current Type and Subtype. They give
            // the order in which DataValues are expected in each DataPoint.
            string[] labels = null;
            switch (_Type)
            {
                case ChartType.Bubble:
                    labels = new string[] { "X:", "Y:", "Size:" };
                    break;
                case ChartType.Scatter:
                    labels = new string[] { "X:", "Y:" };
                    break;
                case ChartType.Stock:
                    switch (_Subtype)
                    {
                        case ChartSubtype.OpenHighLowClose:
                        case ChartSubtype.Candlestick:
                            labels = new string[] { "High:", "Low:", "Open:", "Close:" };
                            break;
                        default:
                            labels = new string[] { "High:", "Low:", "Close:" };
                            break;
                    }
                    break;
                default:
                    labels = new string[] { "Value:" };
                    break;
            }
            return labels;
        }
        #endregion Static Methods
    }

    /// <summary>
    /// This class is used to store chart's static collection member
    /// for cut/copy/paste operation. This class does not deep copy.
    /// This class is not for outside use.
    /// -> Two visibilities (Public/Internal) only for Property assign of RIL
    /// </summary>
    public sealed class ChartStaticMember
    {
        private StaticMember _StaticMember;
        private ChartSeries _ChartSeries;
        private int _Index;

        /// <summary>
        /// Holds references only and copies nothing; chartSeries is null when the removed series
        /// was the last one and stayed in ChartData.
        /// </summary>
        internal ChartStaticMember(StaticMember staticMember, ChartSeries chartSeries, int index)
        {
            _StaticMember = staticMember;
            _ChartSeries = chartSeries;
            _Index = index;
        }
        internal StaticMember StaticMember
        {
            get
            {
                return _StaticMember;
            }
            set
            {
                _StaticMember = value;
            }
        }
        internal ChartSeries ChartSeries
        {
            get
            {
                return _ChartSeries;
            }
            set
            {
                _ChartSeries = value;
            }
        }
        internal int Index
        {
            get
            {
                return _Index;
            }
            set
            {
                _Index = value;
            }
        }
    }
}
