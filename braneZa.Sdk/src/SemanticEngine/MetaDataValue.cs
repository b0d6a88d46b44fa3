/*
 * Stores a metadata value's display text together with an upper-cased search form, and reads and
 * writes both as attributes of a "value" XML element.
 */
using System;
using System.Xml;
using TorriRa.BusinessLayer.Repository;

namespace TorriRa.SemanticEngine
{
  internal class MetaDataValue : IMetaDataValue
  {
    internal const String _valueTag = "value";
    internal const String _displayTag = "display";
    internal const String _searchTag = "search";

    public MetaDataValue(String value)
    {
      // A null value leaves both texts empty instead of storing null.
      if (value != null)
      {
        this.DisplayValue = value;
      }
    }

    internal MetaDataValue(XmlNode propertyNode)
    {
      _displayValue = propertyNode.Attributes[_displayTag].Value;
      _searchValue = propertyNode.Attributes[_searchTag].Value;

      // Search text is kept as read, and only an empty one is rebuilt from the display text.
      if (String.IsNullOrEmpty(_searchValue))
      {
        this.FillSearchValue();
      }
    }

    private String _displayValue = "";
    public String DisplayValue
    {
      get
      {
        return _displayValue;
      }
      set
      {
        _displayValue = value;
        this.FillSearchValue();
      }
    }

    private String _searchValue = "";
    public String SearchValue
    {
      get
      {
        return _searchValue;
      }
    }

    protected void FillSearchValue()
    {
      // Uses invariant upper-casing, e.g. "Sales q1" becomes "SALES Q1", matching the upper-cased
      // terms QueryDefinition compares against @search.
      _searchValue = _displayValue.ToUpperInvariant();
    }

    internal void WriteXml(XmlWriter xmlWriter)
    {
      xmlWriter.WriteStartElement(_valueTag);
      xmlWriter.WriteAttributeString(_displayTag, this.DisplayValue);
      xmlWriter.WriteAttributeString(_searchTag, this.SearchValue);
      xmlWriter.WriteEndElement();
    }
  }
}
