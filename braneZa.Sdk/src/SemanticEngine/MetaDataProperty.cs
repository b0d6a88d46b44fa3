/*
 * Holds one named metadata property with a description, two custom flags and a list of values, and
 * maps it to a "property" XML element whose "value" children become MetaDataValue items. The
 * public constructors set both flags true, while the XML constructor sets each flag only when its
 * attribute reads exactly "true". WriteXml writes the flags as XML booleans, so they read back
 * unchanged.
 */
using System;
using System.Xml;
using TorriRa.BusinessLayer.Repository;

namespace TorriRa.SemanticEngine
{
  internal class MetaDataProperty : IMetaDataProperty
  {
    internal const String _propertyTag = "property";
    internal const String _nameTag = "name";
    internal const String _descriptionTag = "description";
    internal const String _customPropertyTag = "customproperty";
    internal const String _customValuesTag = "customvalues";

    private Boolean _customProperty;
    private Boolean _customValues;
    /// <summary>
    /// Created along with the object, so Values is never null and the XML constructor can add to it
    /// directly.
    /// </summary>
    private IMetaDataValues _values = new MetaDataValues();

    public MetaDataProperty()
    {
      _customProperty = true;
      _customValues = true;
    }

    public MetaDataProperty(String name, String description)
    {
      _name = name;
      _description = description;
      _customProperty = true;
      _customValues = true;
    }

    internal MetaDataProperty(XmlNode propertyNode)
    {
      // The name and description attributes are required; the custom flags and the value children
      // are optional.
      _name = propertyNode.Attributes[_nameTag].Value;
      _description = propertyNode.Attributes[_descriptionTag].Value;

      XmlAttribute customPropertyAttribute = propertyNode.Attributes[_customPropertyTag];
      // The comparison is exact and case-sensitive, so "True" or "1" leaves the flag false.
      if ((customPropertyAttribute != null) && (customPropertyAttribute.Value.Equals("true")))
      {
        _customProperty = true;
      }

      XmlAttribute customValuesAttribute = propertyNode.Attributes[_customValuesTag];
      if ((customValuesAttribute != null) && (customValuesAttribute.Value.Equals("true")))
      {
        _customValues = true;
      }

      XmlNodeList valueNodeList = propertyNode.SelectNodes(MetaDataValue._valueTag);

      foreach (XmlNode metaDataValueNode in valueNodeList)
      {
        _values.Add(new MetaDataValue(metaDataValueNode));
      }
    }

    internal MetaDataProperty(String name, String description, Boolean customProperty, Boolean customValues)
    {
      _name = name;
      _description = description;
      _customProperty = customProperty;
      _customValues = customValues;
    }

    public IMetaDataValue Value
    {
      get
      {
        // An empty property gets an empty value here, so reading Value adds that empty entry to
        // Values as a side effect.
        if (this.Values.Count == 0)
        {
          this.Values.Add("");
        }

        return this.Values[0];
      }

      internal set
      {
        // Replaces every existing value with the single given one.
        this.Values.Clear();
        this.Values.Add(value);
      }
    }

    public IMetaDataValues Values
    {
      get
      {
        return _values;
      }
    }

    private String _name = "";
    public String Name
    {
      get
      {
        return _name;
      }
      internal set
      {
        _name = value;
      }
    }

    private String _description = "";
    public String Description
    {
      get
      {
        return _description;
      }
      internal set
      {
        _description = value;
      }
    }

    public Boolean CustomProperty
    {
      get
      {
        return _customProperty;
      }
      internal set
      {
        _customProperty = value;
      }
    }

    public Boolean CustomValues
    {
      get
      {
        return _customValues;
      }
      internal set
      {
        _customValues = value;
      }
    }

    internal void WriteXml(XmlWriter xmlWriter)
    {
      xmlWriter.WriteStartElement(_propertyTag);
      xmlWriter.WriteAttributeString(_nameTag, this.Name);
      xmlWriter.WriteAttributeString(_descriptionTag, this.Description);

      // WriteValue on a Boolean writes "true" or "false", which matches the exact "true" test in
      // the XML constructor.
      xmlWriter.WriteStartAttribute(_customValuesTag);
      xmlWriter.WriteValue(this.CustomValues);
      xmlWriter.WriteEndAttribute();

      xmlWriter.WriteStartAttribute(_customPropertyTag);
      xmlWriter.WriteValue(this.CustomProperty);
      xmlWriter.WriteEndAttribute();

      // Each value is cast to MetaDataValue, so Values must hold only that type when writing.
      foreach (MetaDataValue metaDataValue in Values)
      {
        metaDataValue.WriteXml(xmlWriter);
      }

      xmlWriter.WriteEndElement();
    }
  }
}
