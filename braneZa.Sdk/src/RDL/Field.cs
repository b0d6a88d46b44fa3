/*
 * Models one dataset field, whose data comes either from a DataField name or from a Value
 * expression; the two are kept mutually exclusive. A field is built from arguments or from an XML
 * node. Name and DisplayName are resolved through the parent Fields collection. Changes to Name,
 * DataField and Value mark the grandparent DataSet's HasLatestData as false. The Value expression
 * is created lazily and wired to Value_PropertyChanged, which clears DataField and derives
 * TypeName from the expression whenever DataField is empty.
 */
using System;
using System.Xml;
using System.Data;
using System.Diagnostics;

using TorriRa.BusinessLayer.Report;
using TorriRa.RDLReportEngine.DataAccess;

namespace TorriRa.RDL
{
	[Serializable]
	public sealed class Field : ReportLink, IIdentifiable
	{
		private string _Name;
		private string _DataField;
		private Expression _Value;
		private string _TypeName;
		private string _DisplayName;
		/// <summary>
		/// -1 means the length is unset. WritePropertyRDL writes Length only when it is greater
		/// than 0.
		/// </summary>
		private int _Length = -1;

		internal Field(Report r, IReportLink p, string name, string dataField, string value) : base(r, p)
		{
			Name = name;
			_DataField = dataField;
			// Reading Value creates the expression and hooks Value_PropertyChanged. Any change
			// event it raises expects ParentElement.ParentElement to be a DataSet.
			Value.SetSourceAndValidate(value);

			DisplayName = _Name;

		}

		public Field(Report r, IReportLink p, XmlNode xNode) : base(r,p)
		{
			// A null node leaves a field with every member at its default and no name.
			if (xNode == null)
				return;

			foreach (XmlAttribute xAttr in xNode.Attributes)
			{
				switch(xAttr.Name)
				{
					case "Name":
						Name = xAttr.Value.ToString();
						break;
					default:
						ProcessUnknownAttribute(xAttr);
						break;
				}
			}

			//loop thru all child nodes
			foreach(XmlNode xNodeLoop in xNode.ChildNodes)
			{
				if (xNodeLoop.NodeType == XmlNodeType.Element)
				{
					switch (xNodeLoop.Name)
					{
						case "DataField":
							_DataField = xNodeLoop.InnerText.Trim();
						break;
						case "Value":
							Value.SetSourceAndValidate(xNodeLoop.InnerText.Trim());
							break;
						case "DisplayName":
						case "nds:DisplayName":
							DisplayName = xNodeLoop.InnerText.Trim();
							break;
                        case "TypeName":
                        case "nds:TypeName":
							_TypeName = xNodeLoop.InnerText.Trim();
							break;
                        case "Length":
                        case "nds:Length":
							// Convert.ToInt32 throws FormatException for non-numeric text.
							_Length = Convert.ToInt32(xNodeLoop.InnerText.Trim());
							break;
						// rd:TypeName is used only if no TypeName has been read yet. A TypeName
						// element that comes later still overwrites it.
						case "rd:TypeName":
							if (string.IsNullOrEmpty(_TypeName)) 
								_TypeName = xNodeLoop.InnerText.Trim();
							ProcessUnknownElement(xNodeLoop);
							break;
						default:
							ProcessUnknownElement(xNodeLoop);
							break;
					}
				}
			}

			if (Name == null)
				RDLExceptionHelper.WriteTagNotSpecifiedLoggingException("Name", GetType().Name);

			// For example, a field named "Amount" with no display name gets the display name
			// "Amount", after resolution.
			if (string.IsNullOrEmpty(_DisplayName))
				DisplayName = _Name;
			
		}

		#region Private Section
		private void Value_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			switch(e.PropertyName)
			{
				case "Source":
				// Setting a non-empty source clears DataField, keeping the two exclusive.
				if (string.IsNullOrEmpty(((Expression)sender).Source) && string.IsNullOrEmpty(DataField))
					RDLExceptionHelper.WriteEitherOrExistingMessage("Value", "DataField", "Field");
				else if (!string.IsNullOrEmpty(((Expression)sender).Source))
					DataField = null;
				break;
			
		
			}

			// This runs for every property change of the expression, not only Source. While
			// DataField is empty, TypeName follows the expression's type code.
			if (string.IsNullOrEmpty(DataField))
			{
				// As soon as DataField empty as the type code
				string code = _Value.TypeCode();
				if (!string.Equals(code, TypeName))
					TypeName = code;
			}

			
			((DataSet)ParentElement.ParentElement).HasLatestData = false;

		}

		#endregion 

		#region Public Section
		public int Length
		{
			get {return _Length;}
			set 
			{
				_Length = value;
			}
		}

		public string Name
		{
			get {return _Name;}
			set 
			{
				// This compares the raw value, so "Order Id" differs from a stored "OrderId" and
				// goes through resolution again.
				if (_Name == value) return;

				// For example, "Order Date" becomes "OrderDate" before the identifier check and
				// the resolution through the parent Fields collection.
				string tmp = value.Replace(" ", "");
				ClsCompliantIdentifier.Check(tmp);
				_Name = ((Fields)ParentElement).ResolveName(tmp);

				((DataSet)ParentElement.ParentElement).HasLatestData = false;
			}
		}

		public string DisplayName
		{
			get {return _DisplayName;}
			set 
			{
                if (_DisplayName == value) return;

				OwnerReport.ClsCompliant = false;				
				_DisplayName = ((Fields)ParentElement).ResolveName(value);
				OwnerReport.ClsCompliant = true;
			}
		}

		public string DataField
		{
			get {return _DataField;}
			set 
			{
				// A non-empty DataField discards the Value expression; null or empty clears
				// DataField.
				if (_DataField != value)
				{
					// Setting a non-empty DataField discards the expression, so the next read of
					// Value creates a fresh empty one with the handler attached. Setting null or
					// empty leaves the current expression in place.
					_DataField = value;
					if (!string.IsNullOrEmpty(value))
						_Value = null;
					((DataSet)ParentElement.ParentElement).HasLatestData = false;
				}
			}
		}

		/// <summary>
		/// Special Value we need watch. As soon as Value becomes empty we need to Refresh
		/// our TypeName becuase DataField and Value are an exclusive pair.
		/// </summary>
		public Expression Value
		{
			get 
			{ 
				if (_Value == null)
				{
                    // The handler is attached only here, so every expression reached through Value
                    // reports its changes back to this field.
                    _Value = new Expression(OwnerReport, this, "", ExpressionType.Variant);
					_Value.PropertyChanged +=new System.ComponentModel.PropertyChangedEventHandler(Value_PropertyChanged);
				}
				return _Value;
			}
		}

		/// <summary>
		/// Data Type Name of the Field. In sample XML can consists, raw C# Data types, plus
		/// extended DOT.NET types.
		/// 
		/// Sample Usage - System.String
		/// </summary>		
		public string TypeName
		{
			get {return _TypeName;}
			set 
			{
				//just checking.
				Type t = Type.GetType(value);

				_TypeName = value;
			}
		}

		public TypeCode TypeCode()
		{
			return RDLUtil.TypeCode(_TypeName);
		}

		#endregion

		#region Protected Section
		
		protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
		{
			//NAME
			rdlWriter.WriteAttributeString("Name", _Name);

			//DATA-FIELD
			
			if (!string.IsNullOrEmpty(_DataField))
				rdlWriter.WriteElementString("DataField", _DataField);

			//VALUE
			if (_Value != null && !string.IsNullOrEmpty(_Value.Source) ) 
					rdlWriter.WriteElementString("Value", _Value.Source);
				
			//---------------
			//RDL EXTENTIONS
			//---------------

            rdlWriter.WriteElementString(OwnerReport.NDSNamespace + "DisplayName", _DisplayName);

			//TYPE-NAME
			if (!string.IsNullOrEmpty(_TypeName))
                rdlWriter.WriteElementString(OwnerReport.NDSNamespace + "TypeName", _TypeName);

			//LENGTH
			if ( _Length > 0)
                rdlWriter.WriteElementString(OwnerReport.NDSNamespace + "Length", _Length.ToString());
		}

		#endregion

		#region Internal Section

		internal override void UpdateOwner(Report ownerReport)
		{
			DEBUGConstraint();

			base.UpdateOwner(ownerReport);

			if (_Value != null)
				_Value.UpdateOwner(ownerReport);
		}


		#endregion
		
		#region Public Section
		
		public override void UpdateNamedReferences()
		{
			base.UpdateNamedReferences ();

			// Checking the field first avoids creating an empty expression just to validate it.
			if (_Value != null)
				Value.Validate(true);
		}

		/// <summary>
		/// Get Sample Field Data
		/// </summary>
		/// <returns>System.Data.DataTable containing runtime data</returns>
		public DataTable GetSampleData()
		{
            // Sample data is fetched from the shared DataAccessEngineImpl instance, with this
            // field passed in.
            DataTable data = DataAccessEngineImpl.Instance.GetSampleFieldData(this);

			return data;
		}

		public System.Collections.IEnumerable GetSampleUniqueValues(bool sortValues)
		{
            return DataAccessEngineImpl.Instance.GetUniqueSampleFieldData(this, sortValues);
		}
		#endregion


		#region Debug Section
		protected override void DEBUGConstraint()
		{
			// Remember Stack Trace is Expensive it can double time there for 
			// Stack Trace Debuging Info should be turned off in RELEASE MODE

			string callingMethod = new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().Name;
			// The caller's name comes from stack frame 1, which is the method that called
			// DEBUGConstraint.
			System.Diagnostics.Trace.WriteLine("Entering Check Constraint for "+this.GetTag()+" called by "+callingMethod);
		}		
		#endregion

	}
}
