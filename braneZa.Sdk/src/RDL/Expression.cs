/*
 * Keeps a report expression both as source text and as a parsed tree, and keeps the two in step.
 * Setting the source clears the tree. Validate rebuilds it: text not starting with "=" becomes a
 * constant node, while "=" text goes through ExpressionParser, gets the owner report's pending
 * renames applied, is written back as canonical source and is classified into a SubType. The
 * aggregate members wrap, swap or unwrap an aggregate node around the tree, then serialize it and
 * validate again. The scope helpers walk the ParentElement chain to find the enclosing data
 * region, grouping and dataset, which GetFieldScope uses to list the fields an expression may
 * reference.
 */
#region Using directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

using TorriRa.BusinessLayer.Report;

#endregion

namespace TorriRa.RDL
{
	[Serializable]
    public class Expression : ReportLink
	{
		#region Variables
        /// <summary>
        /// Replaced by the parser's list on each successful parse; renames applied afterwards
        /// rewrite its entries in place. The internal constructors do not create this list or the
        /// aggregate list; only the public constructor does.
        /// </summary>
        private List<ObjectDependency> _ObjectDependencyList;
		/// <summary>
		/// Null means the current source has not been parsed, for example after the Source setter
		/// ran or after a parse error on the factory report.
		/// </summary>
		private	IInternalExpression _Expression;													//Expression
		/// <summary>
		/// Dataset or scope name used when the expression names none; set lazily from
		/// GetScopesDataSet the first time it is empty.
		/// </summary>
		private	string _DefaultScope;
		private string _ExpressionSource;													//Expression as string
		private bool _IsConstant;															
		private	ExpressionType _ExpectedType;														
		private	ExpressionSubType _SubType;															
		List<string> _AggregateFunctionsList;												
		/// <summary>
		/// Set by AggregateType and CreateAggregate, then reset from the parsed node's class on
		/// every successful parse through SetSubType.
		/// </summary>
		private string _AggregateFunctionType;
        /// <summary>
        /// Set by SetParentGrouping to the ancestor where its upward walk stopped, or to null when
        /// no stopping container was found.
        /// </summary>
        private IReportLink parentDataRegion;
        private Grouping parentGrouping;
        /// <summary>
        /// When true, Source changes raise no property-changed notification; exposed as
        /// IgnorePropertyChanges.
        /// </summary>
        private bool _IgnoreChanges = false;
		#endregion
		#region Public Interface

		#region Constructor

        internal Expression(Report r, IReportLink p)
            : base(r, p)
		{
		}

        internal Expression(Report r, IReportLink p, XmlNode xNode)
            : base(r, p)
		{
			Source = xNode.InnerText;
		}
        
		public Expression(Report r, IReportLink p, string expression, ExpressionType expectedType)
            : base(r, p)
		{
            _ObjectDependencyList = new List<ObjectDependency>();
			_ExpectedType = expectedType;
			_AggregateFunctionsList = new List<string>();
			InitializeAggregateFunctionsList(_ExpectedType);
            // Parse errors are suppressed here, so a constructor call never throws on bad
            // expression text and only the SubType records the failure.
            SetSourceAndValidate(expression);
		}

        public Expression(Report r, IReportLink p, string expression)
            : this(r, p, expression, ExpressionType.Variant)
		{
		}

        internal bool IgnorePropertyChanges
        {
            get { return _IgnoreChanges; }
            set { _IgnoreChanges = value; }
        }

		#endregion

		#region Properties
        /// <summary>
        /// Only stores the text and clears the tree; nothing is parsed until Validate or Evaluate
        /// runs.
        /// </summary>
        public new string Source
		{
            get{return _ExpressionSource;}
            set
            {
                _ExpressionSource = value;
                _Expression = null;
                if (!_IgnoreChanges)
                {
                    base.OnPropertyChanged("Source");
                }
            }
		}

		public ExpressionType ExpectedType									//Expected result Type
		{
			get{return _ExpectedType;}
            protected set{_ExpectedType = value;}
		}
		public ExpressionSubType SubType								//Expression subtype
		{
			get{return _SubType;}
			set
			{
				if(_SubType != value)
				{
					_SubType = value;
					base.OnPropertyChanged("SubType");
				}
			}
		}

        public IDictionary FieldScope
        {
            get { return GetFieldScope(); }
        }

        public IInternalExpression InternalExpression
        {
            get{return _Expression;}
        }

        public List<ObjectDependency> ObjectDependencyList
        {
            get { return _ObjectDependencyList; }
        }

		#endregion
		#region Methods

        /// <summary>
        /// Worked case: with tree Sum(x) and value "Avg", the operand x and the scope are moved
        /// into a new Avg node, which is written as "=Avg(...)" and validated again. A tree that is
        /// not an aggregate is wrapped instead, through CreateAggregate.
        /// </summary>
        public string AggregateType
        {
            get { return _AggregateFunctionType; }
            set
            {
                // An unchanged value returns early, so no reparse and no notification happen.
                if (_AggregateFunctionType == value)
                {
                    return;
                }
                if (_Expression is FunctionAggr)
                {
                    switch (value)
                    {
                        case "Sum":
                            _Expression = new FunctionAggrSum(((FunctionAggr)_Expression)._Expr, ((FunctionAggr)_Expression)._Scope);
                            _AggregateFunctionType = "Sum";
                            break;
                        case "Avg":
                            _Expression = new FunctionAggrAvg(((FunctionAggr)_Expression)._Expr, ((FunctionAggr)_Expression)._Scope);
                            _AggregateFunctionType = "Avg";
                            break;
                        case "Max":
                            _Expression = new FunctionAggrMax(((FunctionAggr)_Expression)._Expr, ((FunctionAggr)_Expression)._Scope);
                            _AggregateFunctionType = "Max";
                            break;
                        case "Min":
                            _Expression = new FunctionAggrMin(((FunctionAggr)_Expression)._Expr, ((FunctionAggr)_Expression)._Scope);
                            _AggregateFunctionType = "Min";
                            break;
                        case "Count":
                            _Expression = new FunctionAggrCount(((FunctionAggr)_Expression)._Expr, ((FunctionAggr)_Expression)._Scope);
                            _AggregateFunctionType = "Count";
                            break;
                        case "CountDistinct":
                            _Expression = new FunctionAggrCountDistinct(((FunctionAggr)_Expression)._Expr, ((FunctionAggr)_Expression)._Scope);
                            _AggregateFunctionType = "CountDistinct";
                            break;
                        case "StDev":
                            _Expression = new FunctionAggrStdev(((FunctionAggr)_Expression)._Expr, ((FunctionAggr)_Expression)._Scope);
                            _AggregateFunctionType = "StDev";
                            break;
                        case "StDevP":
                            _Expression = new FunctionAggrStdevp(((FunctionAggr)_Expression)._Expr, ((FunctionAggr)_Expression)._Scope);
                            _AggregateFunctionType = "StDevp";
                            break;
                        case "Var":
                            _Expression = new FunctionAggrVar(((FunctionAggr)_Expression)._Expr, ((FunctionAggr)_Expression)._Scope);
                            _AggregateFunctionType = "Var";
                            break;
                        case "VarP":
                            _Expression = new FunctionAggrVarp(((FunctionAggr)_Expression)._Expr, ((FunctionAggr)_Expression)._Scope);
                            _AggregateFunctionType = "VarP";
                            break;
                        case "First":
                            _Expression = new FunctionAggrFirst(((FunctionAggr)_Expression)._Expr, ((FunctionAggr)_Expression)._Scope);
                            _AggregateFunctionType = "First";
                            break;
                        case "Last":
                            _Expression = new FunctionAggrLast(((FunctionAggr)_Expression)._Expr, ((FunctionAggr)_Expression)._Scope);
                            _AggregateFunctionType = "Last";
                            break;
                        case "Previous":
                            _Expression = new FunctionAggrPrev(((FunctionAggr)_Expression)._Expr, ((FunctionAggr)_Expression)._Scope);
                            _AggregateFunctionType = "Previous";
                            break;
                        default:
                            // An unknown name is handed to RDLExceptionHelper and the tree is left
                            // as it was.
                            RDLExceptionHelper.WriteWrongAggragateType(value);
                            break;
                    }
                    // Reparsing rebuilds the tree from the new text, so the node built above is
                    // replaced by the parser's node. SetSubType then sets _AggregateFunctionType
                    // again from that node's class.
                    this.SetSourceAndValidate("=" + _Expression.WriteSource());
                }
                else
                {
                    CreateAggregate(value);
                }
            }
        }
		

		/// <summary>
		/// Result: _Expression holds a constant node, a parsed tree or null, _ExpressionSource is
		/// rewritten in canonical form, and SubType is updated.
		/// </summary>
		public void Validate()
		{
			_Expression = null;
            // The tree was cleared just above, so ComposedByConstant gets null and returns false.
            // On the clone report every non-empty source starting with "=" is therefore left
            // unparsed.
            if (OwnerReport == Report.ReportForClone &&
                !ComposedByConstant(InternalExpression) &&
                !string.IsNullOrEmpty(_ExpressionSource) &&
                _ExpressionSource.StartsWith("="))
                return;
            if (_ExpressionSource == null)
                return;
			// Empty or whitespace text, or text whose first non-blank character is not "=", is
			// plain text. For example "Total:" becomes a ConstantNonExpression.
			if(_ExpressionSource.Trim() == "" || _ExpressionSource.Trim().Substring(0,1) != "=")
			{
                _Expression = new ConstantNonExpression(_ExpressionSource);
				_IsConstant = true;
				// An existing Calculation subtype is kept; any other subtype becomes Text.
				if(_SubType != ExpressionSubType.Calculation) SubType = ExpressionSubType.Text;
				return;
			}
			ExpressionParser parser = new ExpressionParser();
            TraverseAndReplace(_Expression);
			
			// Must run before parsing because the parser takes parentGrouping, _DefaultScope and
			// parentDataRegion, which this call fills in.
			SetParentGrouping();
			try
			{
				_Expression = parser.Parse(_ExpressionSource, parentGrouping, _DefaultScope, this, this.parentDataRegion);
                // In a Title, a bare field reference is reported unless the report has exactly one
                // dataset; the position passed is 1 and the length is that of the rewritten
                // source.
                if (parentDataRegion is Title && _Expression is FunctionField &&
                    OwnerReport.DataSets.Count != 1)
                    RDLExceptionHelper.WriteNoDirectFieldReferenceInTitle("", 1, _Expression.WriteSource().Length);
				// The dependency list is taken from the parser before renaming, so
				// UpdateDependencyList rewrites names in this fresh list.
				_ObjectDependencyList = parser.ObjectDependencyList;
				TraverseAndReplace(_Expression);
				// Replaces the user's text with the tree's own serialization, so after validation
				// the source is in canonical form.
				ReplaceSource(_Expression);
                SetSubType();
			}
			catch(ExpressionParserException)
			{
                // On the factory report a parse error is swallowed and the tree stays null. On any
                // other report it propagates.
                if (OwnerReport == Report.ReportForFactory)
                    return;
				throw;
			}
		}

        /// <summary>
        /// With suppressExceptions set, a parse error does not escape. Instead SubType becomes
        /// Calculation when the text starts with "=", otherwise Text.
        /// </summary>
        internal void Validate(bool suppressExceptions)
        {
            if (suppressExceptions)
            {
				try
				{
					Validate();
				}
				catch (ExpressionParserException)
				{
					if (_ExpressionSource.Substring(0, 1) == "=")
						SubType = ExpressionSubType.Calculation;
					else
						SubType = ExpressionSubType.Text;
				}
            }
            else
                Validate();

        }

        /// <summary>
        /// The Source setter and this method each raise "Source", so listeners are told twice
        /// unless changes are ignored.
        /// </summary>
        public void SetSourceAndValidate(string source)
        {
            this.Source = source;
            Validate(true);
            if (!_IgnoreChanges)
                OnPropertyChanged("Source");
        }

        /// <summary>
        /// When loading, the field is written directly, bypassing the setter, so only one "Source"
        /// notification is raised, and only after validation.
        /// </summary>
        public void SetSourceAndValidate(string source, bool IsOnLoad)
        {
            if (IsOnLoad)
            {
                this._ExpressionSource = source;
                Validate(true);
                if (!_IgnoreChanges)
                    OnPropertyChanged("Source");

            }
            else
            {
                SetSourceAndValidate(source);
            }
        }

        /// <summary>
        /// Walks up from the parent. Each ISortable on the way overwrites parentGrouping, so the
        /// one nearest the stopping container wins. The walk stops at a DataRegion, DataSet, Body,
        /// PageHeaderOrFooter or Title, which is left in parentDataRegion.
        /// </summary>
        public void SetParentGrouping()
        {
            this.parentDataRegion = this.ParentElement;
            // With no parent, the method returns before clearing parentGrouping, so any earlier
            // value is kept.
            if (this.parentDataRegion == null)
                return;
            this.parentGrouping = null;
            while (this.parentDataRegion != null)
            {
                if (this.parentDataRegion is ISortable)
                {
                    this.parentGrouping = ((ISortable)this.parentDataRegion).Grouping;
                }
                else if (this.parentDataRegion is DataRegion
                    || this.parentDataRegion is DataSet
                    || this.parentDataRegion is Body
                    || this.parentDataRegion is PageHeaderOrFooter
                    || this.parentDataRegion is Title)
                {
                    break;
                }
                this.parentDataRegion = this.parentDataRegion.ParentElement;
            }
            if (string.IsNullOrEmpty(_DefaultScope))
                _DefaultScope = GetScopesDataSet();
        }


        /// <summary>
        /// Builds a Hashtable from field name to Field object. Datasets are added in a fixed order,
        /// and the first dataset to add a given name keeps that entry.
        /// </summary>
        public IDictionary GetFieldScope()
		{
			IDictionary _fieldsDict = null; // dictionary for fields in dataset scope
			_fieldsDict = new Hashtable();
			// An expression nested inside a dataset sees that dataset's fields first.
			if(RDLUtil.ItemIsIn<DataSet>(this) == true)
			{
				AddFieldtoDict(_fieldsDict, RDLUtil.GetFirstAncestor<DataSet>(this));
			}
			
			if(OwnerReport.DataSets.Count > 0)
			{
				string destDataSetName = string.Empty;
				if(string.IsNullOrEmpty(_DefaultScope))
					_DefaultScope = GetScopesDataSet();
				if(this.parentDataRegion is DataSet)
					AddFieldtoDict(_fieldsDict, ((DataSet)this.parentDataRegion).Name);
				else
					AddFieldtoDict(_fieldsDict, _DefaultScope);
				// When the scope object is the data region named by the default scope, its dataset
				// is used. Otherwise the top-level body items are searched for a data region with
				// that name.
				if (this.GetScopeObject() is DataRegion
                    && ((DataRegion)this.GetScopeObject()).Name == _DefaultScope)
                    AddFieldtoDict(_fieldsDict, ((DataRegion)this.GetScopeObject()).DataSetName);
                else
                {
                    foreach(ReportItem ri in OwnerReport.Body.ReportItems)
                    {
                        if (ri is DataRegion &&
                            ri.Name == _DefaultScope)
                            AddFieldtoDict(_fieldsDict, ((DataRegion)ri).DataSetName);
                    }
                }
				if(this.GetScopeObject() is Grouping)
				{
					IReportLink node = null;
					// Walks all the way to the root, so the outermost DataRegion or CustomData
					// with a dataset name decides destDataSetName.
					for(node = this.GetScopeObject().ParentElement; node != null; node = node.ParentElement)
					{
						if(node is DataRegion)
						{
							destDataSetName = ((DataRegion)node).DataSetName;
						}
						else if(node is CustomData)
						{
							destDataSetName = ((CustomData)node).DataSetName;
						}
					}
					if(string.IsNullOrEmpty(destDataSetName) == false)
					{
						AddFieldtoDict(_fieldsDict, destDataSetName);
					}
				}
			}
			// A field's own expression is not offered its own name as a field.
			if(this.ParentElement is Field)
			{
				_fieldsDict.Remove(((Field)this.ParentElement).Name);
			}
			return _fieldsDict;
		}

		public string GetScopesDataSet()
		{
			return RDLUtil.GetDataSetNameFromScope(this.GetScopeObject(), this.ParentElement);
		}

		/// <summary>
		/// Returns the name of the scope object when there is one. With no scope object and a
		/// Textbox parent, it returns the aggregate scope found in the tree. Otherwise it returns
		/// the empty string.
		/// </summary>
		public string GetScope()
		{
			IReportLink scopeObj = GetScopeObject();
			if(scopeObj != null)
			{
				if(scopeObj is DataRegion)
					return ((DataRegion)scopeObj).Name;
				else if(scopeObj is Grouping)
					return ((Grouping)scopeObj).Name;
				else if(scopeObj is DataSet)
					return ((DataSet)scopeObj).Name;
			}
            else if (this.ParentElement is Textbox)
                return GetExpressionScope(this.InternalExpression, OwnerReport);
			return string.Empty;
		}

		private void AddFieldtoDict(IDictionary fieldsDict, string dataSetName)
		{
			Fields fields = null;
			// An empty dataset name is resolved only when the report has exactly one dataset.
			// Otherwise a dataset is looked up by name, and if several share that name the last
			// one wins.
			if(string.IsNullOrEmpty(dataSetName) &&
				OwnerReport.DataSets.Count == 1)
			{
				dataSetName = OwnerReport.DataSets[0].Name;
				fields = OwnerReport.DataSets[0].Fields;
			}
			else
			{
			    foreach(DataSet ds in OwnerReport.DataSets)
			    {
				    if(ds.Name == dataSetName)
				    {
					    fields = ds.Fields;
				    }
			    }
			}
			
            if (fields != null)
                for (int i = 0; i < fields.Count; i++)
                {
                    // Existing keys are skipped, so fields added earlier take priority over
                    // same-named fields from later datasets.
                    if(!fieldsDict.Contains(fields[i].Name))
					    fieldsDict.Add(fields[i].Name, fields[i]);
                }
		}
        private void AddFieldtoDict(IDictionary fieldsDict, DataSet dataSet)
        {
            Fields fields = null;
            fields = dataSet.Fields;
 
            if (fields != null)
                for (int i = 0; i < fields.Count; i++)
                {
                    if (!fieldsDict.Contains(fields[i].Name))
                        fieldsDict.Add(fields[i].Name, fields[i]);
                }
        }
      
        /// <summary>
        /// An aggregate with an explicit scope returns that scope object. The scope "Nothing",
        /// compared case-insensitively, means the outermost data region above the parent. Otherwise
        /// the nearest DataRegion or Grouping ancestor is returned, or null when there is none.
        /// </summary>
        private IReportLink GetScopeObject()
        {
            if(_Expression is FunctionAggr)
            {
                if (((FunctionAggr)(_Expression)).Scope != null 
                    && ((FunctionAggr)(_Expression)).Scope.ToString().ToLower() != "nothing")
                    return (IReportLink)((FunctionAggr)(_Expression)).Scope;
                else
                    if (((FunctionAggr)(_Expression)).Scope != null 
                        && ((FunctionAggr)(_Expression)).Scope.ToString().ToLower() == "nothing")
                        return RDLUtil.outerMostDataRegion(ParentElement);
            }

            for (IReportLink parentReportElement = this.ParentElement; parentReportElement != null; parentReportElement = parentReportElement.ParentElement)
            {
                if (parentReportElement is DataRegion || parentReportElement is Grouping)
                {
                    return parentReportElement;
                }
            }
            return null;

        }

       /// <summary>
       /// Aggregate scope names count only when they are keys of the report's ReportItemsAggrDict.
       /// </summary>
       private static string GetExpressionScope(IInternalExpression internalExpression, Report rpt)
        {
            string scopeName;
            if (internalExpression is FunctionBinary)
            {
                scopeName = (GetExpressionScope(((FunctionBinary)(internalExpression)).Lhs, rpt));

                // A binary node gives a scope only when its left side does, and then returns its
                // right side's scope. For example, Sum(a,"T1") + Sum(b,"T2") gives "T2", provided
                // both names are registered.
                if (string.IsNullOrEmpty(scopeName))
                    return scopeName;
                scopeName = (GetExpressionScope(((FunctionBinary)(internalExpression)).Rhs, rpt));
                return scopeName;
            }
            else 
                if(internalExpression is FunctionUnary)
            {
                    return (GetExpressionScope(((FunctionUnary)(internalExpression)).Rhs,rpt));
            }
            else
                if (internalExpression is FunctionAggr)
            {
                scopeName = ((FunctionAggr)(internalExpression)).GetScope();
                if (!rpt.ReportItemsAggrDict.ContainsKey(scopeName))
                    scopeName = string.Empty;
                return scopeName;
            }
            return string.Empty;
        }

		/// <summary>
		/// Constant text is written back without "=", and every other tree is written back with a
		/// leading "=".
		/// </summary>
		private void ReplaceSource(IInternalExpression node)
		{
			if(node is ConstantNonExpression)
			{
                _ExpressionSource = node.WriteSource();
				return;
			}
            _ExpressionSource = "=" + node.WriteSource();
			return;
		}

		/// <summary>
		/// Applies the owner report's ObjectReplacementList to the tree in place. Report parameter
		/// names, textbox names and aggregate scopes are renamed, and only the first matching
		/// replacement is used for each node. Leaves such as constants and global values have
		/// nothing to rename.
		/// </summary>
		private void TraverseAndReplace(IInternalExpression node)
		{
            if (node is Constant
                || node is ConstantInteger
                || node is ConstantString
                || node is ConstantDouble
                || node is ConstantBoolean
                || node is ConstantDateTime
                || node is ConstantDateTime
                || node is FunctionPageNumber
                || node is FunctionExecutionTime
                || node is FunctionReportFolder
                || node is FunctionReportName
                || node is FunctionUserID
                || node is FunctionUserLanguage)
            {
                return;
            }
			else if(node is FunctionReportParameter)
			{
				foreach(ObjectReplacement objReplace in OwnerReport.ObjectReplacementList)
				{
					if(objReplace.type == ReportElementType.ReportParameter && 
						((FunctionReportParameter)node).Name == objReplace.oldName)
					{
						((FunctionReportParameter)node).Name = objReplace.newName;
						UpdateDependencyList(node, objReplace);
						break;
					}
				}
				return;
			}
			else if(node is FunctionTextbox)
			{
				foreach(ObjectReplacement objReplace in OwnerReport.ObjectReplacementList)
				{
					if(objReplace.type == ReportElementType.ReportItem && 
						((FunctionTextbox)node).Textbox.Name == objReplace.oldName)
					{
						((FunctionTextbox)node).Textbox.Name = objReplace.newName;
						UpdateDependencyList(node, objReplace);
						break;
					}
				}
				return;
			}
			else if(node is FunctionBinary)
			{
				TraverseAndReplace(((FunctionBinary)node).Lhs);
				TraverseAndReplace(((FunctionBinary)node).Rhs);
			}
			
			
			// The aggregate's operand is renamed first; its scope is then re-pointed to the
			// ReportItemsAggrDict entry under the new name.
			if(node is FunctionAggr)
			{
				TraverseAndReplace(((FunctionAggr)node).Expr);
				foreach(ObjectReplacement objReplace in OwnerReport.ObjectReplacementList)
				{
					if(((FunctionAggr)node).GetScopeAsString() == objReplace.oldName)
					{
						((FunctionAggr)node).Scope = OwnerReport.ReportItemsAggrDict[objReplace.newName];
						UpdateDependencyList(node, objReplace);
						// Returning here skips the system-function and unary-minus checks below
						// for this node.
						return;
					}
				}
				
			}
			
			if(node is FunctionSystem && ((FunctionSystem)node).Args != null)
			{
				for(int i = 0; i < ((FunctionSystem)node).Args.Length; i++)
				{
					TraverseAndReplace(((FunctionSystem)node).Args[i]);
				}
			}
			if(node is FunctionUnaryMinus || node is FunctionUnaryMinusInteger)
			{
				TraverseAndReplace(((FunctionUnary)node).Rhs);
			}
		}

		/// <summary>
		/// Every dependency with the old name and the same element type is replaced by a new entry
		/// with the new name; its type and scope are kept.
		/// </summary>
		private void UpdateDependencyList(IInternalExpression expression, ObjectReplacement objReplace)
		{
			for(int i = 0; i < _ObjectDependencyList.Count; i ++)
			{
				ObjectDependency objDepeded = _ObjectDependencyList[i];
				if(objDepeded.Name == objReplace.oldName && objDepeded.Type == objReplace.type)
				{
					_ObjectDependencyList[i] = new ObjectDependency(_ObjectDependencyList[i].Type, objReplace.newName, _ObjectDependencyList[i].Scope);
				}
			}
		}

		/// <summary>
		/// Nothing is added for an expression owned by a Field. For Float, Integer or Variant the
		/// sorted list has 13 names, from Avg, Count, CountDistinct ... up to Var, VarP. For
		/// DateTime and other types only the seven common names remain.
		/// </summary>
		private void InitializeAggregateFunctionsList(ExpressionType expectedType)
		{
			if(ParentElement is Field == false)
			{
				switch (expectedType)
				{
					case ExpressionType.Float:
						AddNumericOnlyFunctions();
						break;
					case ExpressionType.Integer:
						AddNumericOnlyFunctions();
						break;
					case ExpressionType.Variant:
						AddNumericOnlyFunctions();
						break;
					case ExpressionType.DateTime:
						break;
					default :
						break;
				}
				_AggregateFunctionsList.Add("Max");
				_AggregateFunctionsList.Add("Min");
				_AggregateFunctionsList.Add("CountDistinct");
				_AggregateFunctionsList.Add("Count");
				_AggregateFunctionsList.Add("First");
				_AggregateFunctionsList.Add("Previous");
				_AggregateFunctionsList.Add("Last");
				_AggregateFunctionsList.Sort();
			}
		}

		internal void AddNumericOnlyFunctions()
		{
			_AggregateFunctionsList.Add("Sum");
			_AggregateFunctionsList.Add("Avg");
			_AggregateFunctionsList.Add("StDev");
			_AggregateFunctionsList.Add("StDevP");
			_AggregateFunctionsList.Add("Var");
			_AggregateFunctionsList.Add("VarP");
		}

		public List<string> AggregateFunctionsList
		{
			get{return _AggregateFunctionsList;}
		}

		/// <summary>
		/// Replaces the aggregate with its operand and revalidates. Reparsing then sets
		/// _AggregateFunctionType from the new top node, for example to "" when that node is a
		/// field.
		/// </summary>
		public void RemoveAggregate()
		{
			if(_Expression is FunctionAggr)
			{
				_Expression = ((FunctionAggr)_Expression)._Expr;
				SetSourceAndValidate("=" + _Expression.WriteSource());
			}

		}

		/// <summary>
		/// The scope comes from the existing aggregate when there is one; otherwise it comes from
		/// GetScopeObject and may be null.
		/// </summary>
		private void CreateAggregate(string aggregateType)
		{
			object Scope = "";
			if (_Expression is FunctionAggr)
			{
				Scope = ((FunctionAggr)_Expression).Scope;
			}
			else
			{
				Scope = GetScopeObject();
			}

			switch (aggregateType)
			{
				case "Sum":
					_Expression = new FunctionAggrSum(_Expression, Scope);
					_AggregateFunctionType = "Sum";
					break;
				case "Avg":
					_Expression = new FunctionAggrAvg(_Expression, Scope);
					_AggregateFunctionType = "Avg";
					break;
				case "Max":
					_Expression = new FunctionAggrMax(_Expression, Scope);
					_AggregateFunctionType = "Max";
					break;
				case "Min":
					_Expression = new FunctionAggrMin(_Expression, Scope);
					_AggregateFunctionType = "Min";
					break;
				case "Count":
					_Expression = new FunctionAggrCount(_Expression, Scope);
					_AggregateFunctionType = "Count";
					break;
				case "CountDistinct":
					_Expression = new FunctionAggrCountDistinct(_Expression, Scope);
					_AggregateFunctionType = "CountDistinct";
					break;
				case "StDev":
					_Expression = new FunctionAggrStdev(_Expression, Scope);
					_AggregateFunctionType = "StDev";
					break;
				case "StDevP":
					_Expression = new FunctionAggrStdevp(_Expression, Scope);
					_AggregateFunctionType = "StDevp";
					break;
				case "Var":
					_Expression = new FunctionAggrVar(_Expression, Scope);
					_AggregateFunctionType = "Var";
					break;
				case "VarP":
					_Expression = new FunctionAggrVarp(_Expression, Scope);
					_AggregateFunctionType = "VarP";
					break;
				case "First":
					_Expression = new FunctionAggrFirst(_Expression, Scope);
					_AggregateFunctionType = "First";
					break;
				case "Last":
					_Expression = new FunctionAggrLast(_Expression, Scope);
					_AggregateFunctionType = "Last";
					break;
				case "Previous":
					_Expression = new FunctionAggrPrev(_Expression, Scope);
					_AggregateFunctionType = "Previous";
					break;
				default :
					RDLExceptionHelper.WriteWrongAggragateType(aggregateType);
					break;
			}
			// The wrapped tree is serialized and reparsed, so the parser's result replaces the
			// node built above.
			SetSourceAndValidate("=" + _Expression.WriteSource());
		}

		/// <summary>
		/// Reads the class name of _Expression, not of the argument. Any non-aggregate class gives
		/// "". CountRows can appear here even though the aggregate list does not offer it.
		/// </summary>
		private void SetExpressionAggrFunctionType(IInternalExpression expression)
		{
			switch(_Expression.GetType().Name)
			{
				case ("FunctionAggrSum"):
					_AggregateFunctionType = "Sum";
					break;
				case ("FunctionAggrAvg"):
					_AggregateFunctionType = "Avg";
					break;
				case ("FunctionAggrMax"):
					_AggregateFunctionType = "Max";
					break;
				case ("FunctionAggrMin"):
					_AggregateFunctionType = "Min";
					break;
				case ("FunctionAggrCount"):
					_AggregateFunctionType = "Count";
					break;
				case ("FunctionAggrCountDistinct"):
					_AggregateFunctionType = "CountDistinct";
					break;
				case ("FunctionAggrCountRows"):
					_AggregateFunctionType = "CountRows";
					break;
				case ("FunctionAggrStdev"):
					_AggregateFunctionType = "StDev";
					break;
				case ("FunctionAggrStdevp"):
					_AggregateFunctionType = "StDevP";
					break;
				case ("FunctionAggrVar"):
					_AggregateFunctionType = "Var";
					break;
				case ("FunctionAggrVarp"):
					_AggregateFunctionType = "VarP";
					break;
				case ("FunctionAggrFirst"):
					_AggregateFunctionType = "First";
					break;
				case ("FunctionAggrLast"):
					_AggregateFunctionType = "Last";
					break;
				case ("FunctionAggrPrev"):
					_AggregateFunctionType = "Previous";
					break;
				default:
					_AggregateFunctionType = "";
					break;
			}
			
		}

		/// <summary>
		/// Example: a tree whose TypeCode() is Int32 gives "System.Int32". With no tree the result
		/// is "System.String".
		/// </summary>
		public string TypeCode()
		{
			if(_Expression != null)
				return "System." + _Expression.TypeCode().ToString();
			else 
				return "System.String";
		}

		public bool IsConstant()
		{
			return _IsConstant;
		}

		public override string ToString()
		{
			return _ExpressionSource;
		}

		public string GetDisplayText()
		{
            string strName = string.Empty;
            if (this.ParentElement is Textbox)
                strName = ((Textbox)this.ParentElement).DisplayName;
             return RDLUtil.GetDisplayText(_SubType, _Expression, _ExpressionSource, strName);

		}

		/// <summary>
		/// Parses lazily on first use, with parse errors suppressed. Null is returned when there is
		/// no source at all, for a non-constant tree on the clone report, or for an internal report
		/// whose tree could not be built.
		/// </summary>
		public object Evaluate()
		{
            if (InternalExpression == null && _ExpressionSource == null)
                return null;
            if(InternalExpression == null)
                Validate(true);
            else if (OwnerReport == Report.ReportForClone && !ComposedByConstant(InternalExpression))
                return null;
            if (RDLUtil.IsInInternalReport(this) && InternalExpression == null)
                return null;
            // Past this point a missing tree is reported through RDLExceptionHelper instead of
            // being evaluated.
            if (InternalExpression == null)
                RDLExceptionHelper.WriteInternalExpressionNull();
			return InternalExpression.Evaluate();
		}

        public Dictionary<string, IReportLink> ReportItemsDict
        {
            get { return OwnerReport.ReportItemsDict; }
        }
        
        /// <summary>
        /// The element name comes from the parent's class: FilterValues gives FilterValue,
        /// GroupExpressions gives GroupExpression and Values gives Value. Any other parent, or no
        /// parent, writes nothing. The raw source is written as the element text.
        /// </summary>
        public override void WriteRdl(XmlTextWriter rdlWriter)
        {

            string _ExpressionName = string.Empty;
            if (ParentElement != null)
            {
            switch(ParentElement.GetType().Name)
            {
                case("FilterValues"):
                   _ExpressionName = "FilterValue";
                   break;
                case("GroupExpressions"):
                   _ExpressionName = "GroupExpression";
                   break;
                case ("Values"):
                   _ExpressionName = "Value";
                   break;
                default:
                   break;

            }
        }
          if(!string.IsNullOrEmpty(_ExpressionName))
             rdlWriter.WriteElementString(_ExpressionName, _ExpressionSource);

        }

        /// <summary>
        /// When parentLink is itself an Expression it becomes the copy target; otherwise a new
        /// empty Expression on the clone report is created. Only the source, expected type and
        /// subtype are copied. The tree, dependencies and aggregate data stay as the target had
        /// them: for a new target, the empty constant built from "".
        /// </summary>
        internal override object  Clone(IReportLink parentLink)
        {
            Expression clonedExpr;
            if (parentLink is Expression)
                clonedExpr = (Expression)parentLink;
            else
                clonedExpr = new Expression(Report.ReportForClone, parentLink, string.Empty);
            clonedExpr._ExpressionSource = this._ExpressionSource;
            clonedExpr._ExpectedType = this._ExpectedType;
            clonedExpr._SubType = this._SubType;
            return clonedExpr;
        }

        internal override void UpdateOwner(Report ownerReport)
        {
            base.UpdateOwner(ownerReport);
        }

        /// <summary>
        /// True only when every leaf reached through aggregate, binary and unary nodes is a
        /// Constant. Null and any other node type give false.
        /// </summary>
        private bool ComposedByConstant(IInternalExpression internalExp)
        {
            if (internalExp == null)
                return false;
            if (internalExp is Constant)
                return true;
            if (internalExp is FunctionAggr)
                return ComposedByConstant(((FunctionAggr)internalExp)._Expr);
            if (internalExp is FunctionBinary)
                return ComposedByConstant(((FunctionBinary)internalExp).Lhs) &&
                        ComposedByConstant(((FunctionBinary)internalExp).Rhs);
            if (internalExp is FunctionUnary)
                return ComposedByConstant(((FunctionUnary)internalExp).Rhs);
            return false;
        }

        /// <summary>
        /// Worked cases: a field reference gives Field; an aggregate over a field, parameter or
        /// global value gives SummaryField, and an aggregate over anything else gives Calculation.
        /// Page number, user and report globals give Global, and any other tree gives Calculation.
        /// </summary>
        internal void SetSubType()
        {
            SetExpressionAggrFunctionType(_Expression);
            if (_Expression is ConstantNonExpression)
            {
                if (this._ExpressionSource == null)
                {
                    SubType = ExpressionSubType.Text;
                    return;
                }
                // A ConstantNonExpression whose text does start with "=" matches no branch and
                // keeps its current subtype.
                if (_ExpressionSource.Trim() == "" || _ExpressionSource.Substring(0, 1) != "=")
                {
                    SubType = ExpressionSubType.Text;
                    return;
                }
            }
            else
                if (_Expression is FunctionField)
                {
                    SubType = ExpressionSubType.Field;
                }
                else
                    if (_Expression is FunctionReportParameter)
                    {
                        SubType = ExpressionSubType.Parameter;
                    }
                    else
                        if (_Expression is FunctionAggr)
                        {
                            if ((((FunctionAggr)(_Expression))._Expr is FunctionField)
                            || (((FunctionAggr)(_Expression))._Expr is FunctionReportParameter)
                            || (((FunctionAggr)(_Expression))._Expr is FunctionPageNumber)
                            || (((FunctionAggr)(_Expression))._Expr is FunctionTotalPages)
                            || (((FunctionAggr)(_Expression))._Expr is FunctionExecutionTime)
                            || (((FunctionAggr)(_Expression))._Expr is FunctionReportFolder)
                            || (((FunctionAggr)(_Expression))._Expr is FunctionReportName))
                                SubType = ExpressionSubType.SummaryField;
                            else
                                SubType = ExpressionSubType.Calculation;
                        }


                        else
                            if (_Expression is FunctionPageNumber
                        || _Expression is FunctionTotalPages
                        || _Expression is FunctionExecutionTime
                        || _Expression is FunctionReportFolder
                        || _Expression is FunctionReportName
                        || _Expression is FunctionUserID
                        || _Expression is FunctionUserLanguage)
                                SubType = ExpressionSubType.Global;
                        else

                            SubType = ExpressionSubType.Calculation;
        }
		 #endregion

		#endregion
    }


}
