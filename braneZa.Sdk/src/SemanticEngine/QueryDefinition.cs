/*
 * Builds T-SQL text for querying repository objects, whose XML Metadata column is expanded with
 * CROSS APPLY over Metadata.nodes. QueryString joins SelectClause, FromClause and WhereClause,
 * each rebuilt on every read from the selected Fields, the Filters, SearchString and SearchFields,
 * with field names resolved through the shared RepositoryFields map. Search terms and filter
 * values reach the SQL through _parameters, whose entries FillParameterCollection copies into the
 * query's parameter collection, so QueryEngine reads QueryString first.
 */
using System;
using System.Collections.Generic;
using TorriRa.BusinessLayer.Repository;
using TorriRa.Repository;

namespace TorriRa.SemanticEngine
{
  public class QueryDefinition : IQueryDefinition
  {
    #region Constants

    private const String _selectKeyword = "SELECT ";
    private const String _distinctKeyword = "DISTINCT ";
    private const String _fromClause = " FROM Objects";
    private const String _fieldWildcard = " Objects.*";
    private const String _xmlAuto = " FOR XML AUTO";
    private const String _allValues = "AllValues";

    #endregion

    private String _searchString = String.Empty;

    private List<String> _fields;
    private QueryFilters _filters;

    private RepositoryFields _repositoryFields;
    /// <summary>
    /// Used by Filters.GetFilterString and WhereClause to turn values into SQL variable names; each
    /// key is a value and its entry the name used in sql:variable.
    /// </summary>
    private ParameterDict _parameters = new ParameterDict();
    private Guid _repositoryID;
    /// <summary>
    /// Set only through the constructor; it adds FOR XML AUTO and suppresses the automatic Guid
    /// column.
    /// </summary>
    private Boolean _metaQuery;

    private Boolean _selectDistinct;


    private QueryType _type;
    private IList<Guid> _target;

    private IList<IMetaDataField> _searchFields;

    private Boolean _asyncQuery;

    public QueryDefinition(Guid repositoryID, RepositoryFields repositoryFields)
    {
      _repositoryID = repositoryID;
      _repositoryFields = repositoryFields;
      _fields = new List<String>();
      // Every filter key and every entry of Fields must be a key of this map, because
      // UsedXMLFields and SelectClause index it directly.
      _filters = new QueryFilters(_repositoryFields);
    }

    public QueryDefinition(Guid repositoryID, RepositoryFields repositoryFields, Boolean metaQuery)
      : this(repositoryID, repositoryFields)
    {
      _metaQuery = metaQuery;
    }

    #region IQueryDefinition Members

    public Boolean AsyncQuery
    {
      get { return _asyncQuery; }
      set { _asyncQuery = value; }
    }

    public IList<IMetaDataField> SearchFields
    {
      get { return _searchFields; }
      set { _searchFields = value; }
    }

    public IList<String> Fields
    {
      get { return _fields; }
    }

    public QueryFilters Filters
    {
      get { return _filters; }
      set { _filters = value; }
    }

    internal String FromClause
    {
      get
      {
        String crossOuterApply = String.Empty;

        // Adds one CROSS APPLY for each XML field used by the filters or the selection, aliased by
        // the field's Name so later clauses can refer to Name.Value.
        foreach (String fieldName in UsedXMLFields)
        {
          crossOuterApply = crossOuterApply + " CROSS APPLY " +
            "Metadata.nodes('" + (this._repositoryFields[fieldName] as QueryField).FieldPath + "') as " +
            this._repositoryFields[fieldName].Name + "(Value)";
        }

        if (!String.IsNullOrEmpty(SearchString))
        {
          // Without SearchFields the search covers every property value; the AllValues alias is
          // what WhereClause tests.
          if (SearchFields == null || SearchFields.Count == 0)
          {
            crossOuterApply += " CROSS APPLY Metadata.nodes('" +
              "metadata/properties/property/value') as " + _allValues + "(Value)";
          }
          else
          {
            String crossOuterApplyValue = "";

            crossOuterApply += " CROSS APPLY " +
              "Metadata.nodes('metadata/properties/property[";

            foreach (IMetaDataField @field in SearchFields)
            {
              if (!String.IsNullOrEmpty(crossOuterApplyValue))
              {
                crossOuterApplyValue += " or ";
              }
              // Quotes are doubled for the XPath double-quoted literal and the SQL single-quoted
              // literal, e.g. names Region and O'Neil give property[@name="Region" or
              // @name="O''Neil"].
              String searchFieldName = (@field.Name ?? String.Empty).Replace("\"", "\"\"").Replace("'", "''");
              crossOuterApplyValue += "@name=\"" + searchFieldName + "\"";
            }

            crossOuterApply += crossOuterApplyValue;
            crossOuterApply += "]/value') as " + _allValues + "(Value)";
          }
        }

        return _fromClause + crossOuterApply;
      }
    }

    public String QueryString
    {
      get
      {
        String queryString = "";

        // Meta queries always use the direct form, even when there is a search or there are XML
        // fields.
        if (_metaQuery)
        {
          queryString = this.SelectClause + this.FromClause + this.WhereClause + _xmlAuto;
        }
        else if (String.IsNullOrEmpty(SearchString) &&
          UsedXMLFields.Count == 0)
        {
          queryString = this.SelectClause + this.FromClause + this.WhereClause;
        }
        else
        {
          // we have to wrap it in a less efficient filter so we don't accidently filter all of the values
          queryString = this.SelectClause + _fromClause + SelectedXMLFieldsApply() + " WHERE GUID IN (SELECT DISTINCT GUID " +
            this.FromClause + this.WhereClause + ")";
        }

        return queryString;
      }
    }

    private String SelectedXMLFieldsApply()
    {
      String crossApply = String.Empty;
      List<String> applied = new List<String>();

      // Skips database columns and names already seen, so a field listed twice is applied once.
      foreach (String fieldName in _fields)
      {
        QueryField field = this._repositoryFields[fieldName] as QueryField;
        if (field.FieldType != QueryField.QueryFieldType.DatabaseField && !applied.Contains(fieldName))
        {
          applied.Add(fieldName);
          crossApply += " CROSS APPLY Metadata.nodes('" + field.FieldPath + "') as " +
            this._repositoryFields[fieldName].Name + "(Value)";
        }
      }

      return crossApply;
    }

    public Guid RepositoryID
    {
      get { return _repositoryID; }
      set { _repositoryID = value; }
    }

    public String SearchString
    {
      get { return _searchString; }
      set { _searchString = value; }
    }

    public String SelectClause
    {
      get
      {
        String selectClause = "";
        // With no fields every Objects column is selected, and the automatic Guid column is not
        // added.
        if (_fields.Count == 0)
        {
          selectClause = _fieldWildcard;
        }
        else
        {
          foreach (String fieldName in _fields)
          {
            if (!String.IsNullOrEmpty(selectClause))
            {
              selectClause += ", ";
            }

            QueryField item = _repositoryFields[fieldName] as QueryField;

            switch(item.FieldType)
            {
              default:
              case QueryField.QueryFieldType.DatabaseField :
                selectClause += fieldName;
                break;
              case QueryField.QueryFieldType.XMLMetadataValueField :
                // An XML field is read as the string of its display attribute from the applied
                // node, e.g. Category with DisplayAttribute x becomes
                // Category.Value.query('string(@x)').
                selectClause += fieldName + ".Value.query('string(@" + item.DisplayAttribute + ")')";
                break;
            }
          }

          if (!_metaQuery)
          {
            // Non-meta queries always return Guid when fields are listed, e.g. fields Name and
            // Owner give "SELECT Name, Owner, Guid".
            if (!_fields.Contains("Guid"))
            {
              selectClause += ", Guid";
            }
          }
        }

        if (SelectDistinct)
        {
          // DISTINCT goes right after SELECT, e.g. "SELECT DISTINCT Name, Guid".
          selectClause = _distinctKeyword + selectClause;
        }

        return _selectKeyword + selectClause;
      }
    }

    public Boolean SelectDistinct
    {
      get { return _selectDistinct; }
      set { _selectDistinct = value; }
    }

    public IList<Guid> Target
    {
      get
      {
        // Created on first read, so Target is never null unless it is set to null.
        if (_target == null)
        {
          _target = new List<Guid>();
        }
        return _target;
      }
      set
      {
        _target = value;
      }
    }

    public QueryType Type
    {
      get { return _type; }
      set { _type = value; }
    }

    public List<String> UsedXMLFields
    {
      get
      {
        List<String> usedFields = new List<String>();

        // go through the filters to find out which fields are used
        foreach (String filterField in Filters.Keys)
        {
          QueryField usedField = this._repositoryFields[filterField] as QueryField;
          // A filter counts only when its filter string is non-empty, so an empty filter adds no
          // apply; selected XML fields always count, with duplicates removed.
          if(usedField.FieldType != QueryField.QueryFieldType.DatabaseField &&
            !String.IsNullOrEmpty(Filters[filterField].GetFilterString(this._parameters)))
          {
            usedFields.Add(filterField);
          }
        }

        // go through the selected fields to find out which fields are used
        foreach (String @field in Fields)
        {
          QueryField usedField = this._repositoryFields[@field] as QueryField;
          if (usedField.FieldType != QueryField.QueryFieldType.DatabaseField &&
            !usedFields.Contains(@field))
          {
            usedFields.Add(@field);
          }
        }

        return usedFields;
      }
    }

    internal String WhereClause
    {
      get
      {
        String whereClause = Filters.GetFilterString(this._parameters);

        if (!String.IsNullOrEmpty(SearchString))
        {
          // The string is split on single spaces and every term is ANDed, so all terms must match;
          // two adjacent spaces yield an empty term, which is still added. Terms are upper-cased
          // to match the stored search form.
          String[] searchTerms = SearchString.Split(' ');

          foreach (String searchTerm in searchTerms)
          {
            if (!String.IsNullOrEmpty(whereClause))
            {
              whereClause += " AND ";
            }

            whereClause += _allValues + ".Value.value('contains(@search, " +
              "sql:variable(\"" + this._parameters[searchTerm.ToUpperInvariant()] + "\"))', 'bit') = 1";
          }
        }

        if (!String.IsNullOrEmpty(whereClause))
        {
          whereClause += " AND ";
        }

        // Always added, so the clause is never empty and only objects whose Type begins with
        // "RDL." are returned.
        whereClause += "Type LIKE 'RDL.%' ";

        if (!String.IsNullOrEmpty(whereClause))
        {
          whereClause = " WHERE " + whereClause;
        }

        return whereClause;
      }
    }

    #endregion

    /// <summary>
    /// Replaces the target collection's content with each value and name pair gathered while the
    /// clauses were built.
    /// </summary>
    internal void FillParameterCollection(IParameters parameters)
    {
      parameters.Clear();

      foreach (String key in this._parameters.Keys)
      {
        parameters.Add(this._parameters[key], key);
      }
    }
  }
}
