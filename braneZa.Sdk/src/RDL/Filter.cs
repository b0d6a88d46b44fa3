/*
 * Represents one report filter: an expression, a comparison operator and a collection of value
 * expressions. It is built either from arguments or from an RDL XML node, and written back out as
 * RDL. The XML constructor fills the fields from child elements, then checks that the expression
 * and values exist and that the value count fits the operator. Changes to the expression source,
 * the operator or the values call CacheChanged, which marks the owning DataSet's data as stale.
 * Clone, UpdateOwner and UpdateNamedReferences pass the same operation on to the expression and
 * the values.
 */
using System;
using System.ComponentModel;
using System.Xml;
using BL = TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
    [Serializable]
    public sealed class Filter : ReportLink
	{
		/// <summary>
		/// Created lazily by the FilterExpression getter, which also subscribes the change handler;
		/// both constructors go through that getter, so the field is set once construction ends.
		/// </summary>
		private Expression _FilterExpression;
		private BL.FilterOperator _Operator;
		private FilterValues _FilterValues;

        /// <summary>
        /// The expression is created through the getter and its source validated at once; the
        /// values collection stays unset until it is first read.
        /// </summary>
        public Filter(Report r, BL.IReportLink p, string filterExpression, BL.FilterOperator filterOperator) : base(r, p)
		{
            FilterExpression.SetSourceAndValidate(filterExpression);
			_Operator = filterOperator;
		}

		/// <summary>
		/// Filter for RDL string
		/// </summary>
		/// <param name="r">Report</param>
		/// <param name="p">Parent ReportLink calling this constructor</param>
		/// <param name="xNode">XmlNode with definition of Filter</param>
		public Filter(Report r, BL.IReportLink p, XmlNode xNode) : base(r, p) 
		{
			// Only element children are read, so text, comment and whitespace nodes are skipped;
			// an unknown element name goes to ProcessUnknownElement instead of stopping the parse.
			foreach (XmlNode xNodeLoop in xNode.ChildNodes)
			{
				if (xNodeLoop.NodeType == XmlNodeType.Element)
				{
					switch (xNodeLoop.Name)
					{
						case "FilterExpression":
                            FilterExpression.SetSourceAndValidate(xNodeLoop.InnerText.Trim());
							break;
						case "Operator":
							_Operator = RDLUtil.ConvertToEnum<BL.FilterOperator>(xNodeLoop);
							break;
						case "FilterValues":
							_FilterValues = new FilterValues(r, this, xNodeLoop);
							break;
						default:
							ProcessUnknownElement(xNodeLoop);
							break;
					}					
				}
			}
			#region Required Element Checks
			if (FilterExpression == null)
			{
				RDLExceptionHelper.WriteTagNotSpecifiedLoggingException("FilterExpression", this.GetType().Name);
			}
			if (FilterValues == null)
			{
				RDLExceptionHelper.WriteTagNotSpecifiedLoggingException("FilterValues", this.GetType().Name);
			}
			#endregion
			#region Filter Count Checks
			// Operators other than In and Between need exactly one value, Between needs exactly
			// two, and In takes any count; for example Between with the values 1, 5 and 9 has a
			// count of 3 and is reported.
			if (Operator.ToString() != BL.FilterOperator.In.ToString() 
				&& Operator.ToString() != BL.FilterOperator.Between.ToString())
			{
				if (FilterValues.Count != 1)
				{
					RDLExceptionHelper.WriteOneFilterValueMessage("Operator", "FilterValues", this.GetType().Name);
				}
			}
            if (Operator.ToString() == BL.FilterOperator.Between.ToString()
				&& FilterValues.Count != 2)
			{
				RDLExceptionHelper.WriteTwoFilterValueMessage("Operator", "FilterValues", this.GetType().Name);
			}
			#endregion
		}

		/// <summary>
		/// Only a change of the expression's Source affects the filtered data, so other property
		/// changes on the expression are ignored here.
		/// </summary>
		private void FilterExpression_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Source")
				CacheChanged();
		}

		#region Properties

        public Expression FilterExpression
		{
			get 
			{				
				if (_FilterExpression == null)
				{
					_FilterExpression = new Expression(OwnerReport, this, "", BL.ExpressionType.Variant);
					_FilterExpression.ParentElement = this;
					_FilterExpression.PropertyChanged += new PropertyChangedEventHandler(FilterExpression_PropertyChanged);
				}

				return _FilterExpression; 
			}
		}
		
		/// <summary>
		/// Operator of the filter.  Valid Values are: Equal, Like, GreaterThan, GreaterThanOrEqual, LessThan, 
		/// LessThanOrEqual, Top, Bottom, TopPercent, BottomPercent
		/// </summary>
        public BL.FilterOperator Operator
		{
			get {return _Operator; }
			set 
			{
				// Assigning the current value does nothing, so a no-op set raises no notification
				// and leaves the cache alone.
				if (_Operator != value)
				{
					_Operator = value;
					OnPropertyChanged("Operator");
					CacheChanged();
				}
			}
		}

		/// <summary>
		/// Values of the filter.
		/// </summary>
		public FilterValues FilterValues
		{
			get 
			{ 
				if (_FilterValues == null)
				{
					_FilterValues = new FilterValues(OwnerReport, this);
				}
				return _FilterValues; 
			}
		}

		#endregion

		#region Methods
        public void SetOperatorsAndValues(BL.FilterOperator filterOperator, params string[] filterValues)
		{
			// The new values are built into a separate collection first, so the current values
			// stay in place if the operator is not one of the accepted cases.
			FilterValues fvs = new FilterValues(OwnerReport, this);
			foreach(string s in filterValues)
				fvs.Add(s);

			#region validate
			switch(filterOperator)
			{
				// one filter value
                case BL.FilterOperator.BottomN:
                case BL.FilterOperator.BottomPercent:
                case BL.FilterOperator.Equal:
                case BL.FilterOperator.LessThan:
                case BL.FilterOperator.LessThanOrEqual:
                case BL.FilterOperator.Like:
                case BL.FilterOperator.NotEqual:
                case BL.FilterOperator.GreaterThan:
                case BL.FilterOperator.GreaterThanOrEqual:
                case BL.FilterOperator.TopN:
                case BL.FilterOperator.TopPercent:
					// The operator is assigned through the property, so changing it raises a
					// change notification and invalidates the cache. Replacing the values does
					// the same.
					_FilterValues = fvs;
					OnPropertyChanged("FilterValues");
					CacheChanged();
					Operator = filterOperator;
					break;
                case BL.FilterOperator.In:
					_FilterValues = fvs;
					OnPropertyChanged("FilterValues");
					CacheChanged();
					Operator = filterOperator;
					break;
                case BL.FilterOperator.Between:
					_FilterValues = fvs;
					OnPropertyChanged("FilterValues");
					CacheChanged();
					Operator = filterOperator;
					break;
				// An operator outside the listed cases leaves both the operator and the values
				// unchanged and discards the new collection.
				default:
					break;
			};
			#endregion
		}

        protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
        {
            // Source is written as stored, so an empty expression still produces an empty
            // FilterExpression element; the operator text comes from RDLUtil.ToString.
            rdlWriter.WriteElementString("FilterExpression", FilterExpression.Source);
            rdlWriter.WriteElementString("Operator", RDLUtil.ToString(Operator));
        }

        protected override void WriteElementRDL(XmlTextWriter rdlWriter)
        {
            // The getter creates an empty collection if none exists yet.
            FilterValues.WriteRdl(rdlWriter);
        }

        internal override void UpdateOwner(Report ownerReport)
        {
            DEBUGConstraint();
            base.UpdateOwner(ownerReport);
            // The values may not exist yet; the expression is always created by the constructors.
            if (_FilterValues != null)
                _FilterValues.UpdateOwner(ownerReport);
            _FilterExpression.UpdateOwner(ownerReport);
        }

        internal override object Clone(BL.IReportLink parentLink)
        {
            DEBUGConstraint();
            // The placeholder expression and Equal operator only satisfy the constructor; all
            // three fields are then overwritten directly, so no change notification or cache
            // invalidation runs on the clone.
            Filter f = new Filter(Report.ReportForClone, parentLink, "dummyFilterExpression", BL.FilterOperator.Equal);
            f._FilterExpression = (Expression) _FilterExpression.Clone(f);
            f._FilterValues = _FilterValues == null ? null : (FilterValues) _FilterValues.Clone(f);
            f._Operator = Operator;
            return f;
        }


        #endregion

        public override void UpdateNamedReferences()
        {
            base.UpdateNamedReferences();
            // The fields are tested instead of the properties so that these checks never create an
            // empty expression or values collection as a side effect.
            if (_FilterExpression != null)
                FilterExpression.Validate(true);   // update: validate with recursive=true
            if (_FilterValues != null)
                FilterValues.UpdateNamedReferences();
        }

        protected override void DEBUGConstraint()
		{
            // Tracing is skipped for filters owned by the clone report; otherwise the caller's
            // method name is taken from the stack frame one level up and written to the trace
            // output.
            if (OwnerReport != Report.ReportForClone)
			{
				string callingMethod = new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().Name;
				System.Diagnostics.Trace.WriteLine("Entering Check Constraint for " + GetTag() +
					" called by " + callingMethod);
			}
        }

		private void CacheChanged()
		{
			// A filter added through Filters.Add has that collection as its parent, so the
			// grandparent is the element holding the collection; only when that is a DataSet is
			// its HasLatestData flag cleared, and filters held elsewhere, such as in a Grouping,
			// change nothing here.
			if (ParentElement.ParentElement is DataSet)
				((DataSet) ParentElement.ParentElement).HasLatestData = false;
		}
    }
}
