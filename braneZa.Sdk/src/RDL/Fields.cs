using System;
using System.Xml;

using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
	/// <summary>
	/// Field collection of a dataset, with case-insensitive lookup by name.
	/// </summary>
	public sealed class Fields : ReportLinkCollection<Field>
	{
		internal Fields(Report r, ReportLink p) : base(r, p)
		{
		}

		internal Fields(Report r, ReportLink p, XmlNode xNode) : base (r, p, xNode)
		{
		}

		protected override Field CreateItem(Report r, IReportLink p, XmlNode xNode)
		{
			return new Field(r,p, xNode);
		}

		#region NEW Section
		/// <summary>
		/// Quick Accessor method provides by name access. Being a collection class this
		/// class already has ItemByIndexOP ([Index]), and ItemByName ([string]) would be 
		/// great addition.
		/// </summary>
		/// <remarks>
		/// More Information is in the RDL
		/// </remarks>
		/// <value>This property is read/write.</value>
		public Field this[string name]
		{
			get { return find(name); }
			set 
			{	  
				// implement readonly for now because we don't a way to override the
				// category of this method call [Index] for ItemByIndexOP collection.
				find(name);
			}
		}


		private Field find(string name)
		{
			foreach (Field f in this)
				if (System.Threading.Thread.CurrentThread.CurrentUICulture.CompareInfo.Compare(f.Name, name, System.Globalization.CompareOptions.IgnoreCase) == 0) 
					return f;
			return null;
		}
		#endregion


		#region Public Section

		/// <summary>
		/// Factory Method creates Field object provided the parameters
		/// </summary>
		/// <param name="rdlname">valid RDL Field name string compilant</param>
		/// <param name="dataField">DataField path. (This is a turple field name + path). 
		/// 
		/// Sample Usage - FieldName->thepathString. For none.path situation use FieldName only</param>
		/// <param name="value">Value string which can be a valid expression</param>
		/// <returns></returns>
		public Field Add(string rdlname, string dataField, string value)
		{
			//dataField and value must be mutually exclusive
			if (Convert.ToInt32(string.IsNullOrEmpty(value)) + Convert.ToInt32(string.IsNullOrEmpty(dataField)) !=1)
				throw new ArgumentNullException();	

			Field f = new Field(OwnerReport, this, rdlname, dataField, value);
			
			Items.Add(f);

			return f;
			
		}

		/// <summary>
		/// Factory Method creates Field object provided the parameters
		/// </summary>
		/// <param name="displayName">Display Name. Valid (localized RDL Name) will be created</param>
		/// <param name="dataField">DataField path. (This is a turple field name + path). 
		/// 
		/// Sample Usage - FieldName->thepathString. For none.path situation use FieldName only</param>
		/// <param name="value">Value string which can be a valid expression</param>
		/// <returns></returns>
		public Field AddUsingDisplayName(string displayName, string dataField, string value)
		{			
			// Spaces and tabs are removed to form the name, while the original text is kept as the
			// display name.
			string realName = displayName.Replace(" ", "");			
				realName = realName.Replace("\t", "");

			Field f = Add(realName, dataField, value);

			// The type is taken from Value, which may be an empty expression when only dataField
			// was given.
			f.TypeName = f.Value.TypeCode();
			f.DisplayName = displayName;
			return f;
			
		}
		#endregion
	}
}
