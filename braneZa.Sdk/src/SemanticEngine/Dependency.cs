/*
 * Represents one dependency of a semantic element on a repository object, identified by Guid,
 * element type, original name and display name. It is read from and written to a "dependency" XML
 * element with nested "subdependency" children, with GetObjectType and GetObjectTypeString
 * converting the type in each direction. ReportToUse, AlternateElements and ElementToUse share
 * cached state: changing the report drops the cached alternates and the chosen element, and
 * AlternateElements fills the cache on demand through AlternateElementMatcher.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using TorriRa.Repository;
using TorriRa.BusinessLayer.Repository;
using TorriRa.BusinessLayer.Report;
using System.Collections.ObjectModel;
using TorriRa.RDL;

namespace TorriRa.SemanticEngine
{
  public class Dependency
  {
    #region Constants

    /// <summary>
    /// Element and attribute names shared by the XML constructor and WriteXml, so changing one
    /// changes the stored format in both directions.
    /// </summary>
    internal const String _dependencyTag = "dependency";
    internal const String _objectidTag = "objectid";
    internal const String _objecttypeTag = "objecttype";
    internal const String _originalNameTag = "originalname";
    internal const String _displayNameTag = "displayname";

    #endregion

    private Guid _objectId;
    private String _originalName;
    private String _displayName;
    private List<ISubDependency> _subDependencies;

    private ISemanticElement _originalElement;

    private ReportElementType _dependencyType;

    private Report _reportToUse;

    /// <summary>
    /// Cache of matches for the current ReportToUse; null means not yet computed, or no matcher was
    /// available.
    /// </summary>
    private IList<ISemanticElement> _alternateElements;

    /// <summary>
    /// Explicit choice that overrides OriginalElement; cleared whenever the report changes.
    /// </summary>
    private ISemanticElement _elementToUse;

    /// <summary>
    /// Each of the four attributes must be present, since .Value is read without a null check; the
    /// objecttype text goes through GetObjectType, so an unknown value becomes ReportItem.
    /// </summary>
    internal Dependency(XmlNode dependencyNode)
    {
      // first get the dependency info
      XmlAttribute objectIdAtt = dependencyNode.Attributes[_objectidTag];
      XmlAttribute objectTypeAtt = dependencyNode.Attributes[_objecttypeTag];
      XmlAttribute originalNameAtt = dependencyNode.Attributes[_originalNameTag];
      XmlAttribute displayNameAtt = dependencyNode.Attributes[_displayNameTag];

      _objectId = new Guid(objectIdAtt.Value);
      _dependencyType = GetObjectType(objectTypeAtt.Value);
      _originalName = originalNameAtt.Value;
      _displayName = displayNameAtt.Value;

      // Relative XPath, so only direct subdependency children of this node are read, in document
      // order.
      XmlNodeList subDependenciesNodeList = dependencyNode.SelectNodes(SubDependency._subdependencyTag);

      _subDependencies = new List<ISubDependency>();
      foreach (XmlNode subDependencyNode in subDependenciesNodeList)
      {
        _subDependencies.Add(new SubDependency(subDependencyNode));
      }
    }

    /// <summary>
    /// Only this constructor sets _originalElement; the Guid comes from the element's repository
    /// object, and sub-dependencies stay null until first asked for.
    /// </summary>
    internal Dependency(ISemanticElement element, ReportElementType type, String originalName, String displayName)
    {
      _originalElement = element;
      _objectId = element.RepositoryObject.Guid;
      _dependencyType = type;
      _originalName = originalName;
      _displayName = displayName;
    }

    internal Dependency(Guid objectId, ReportElementType type, String originalName, String displayName)
    {
      _objectId = objectId;
      _dependencyType = type;
      _originalName = originalName;
      _displayName = displayName;
    }

    public ReadOnlyCollection<ISemanticElement> AlternateElements
    {
      get
      {
        // With no report, any cached alternates and any ElementToUse override are dropped, so
        // reading this property can reset ElementToUse back to OriginalElement.
        if (_reportToUse == null)
        {
          _alternateElements = null;
          _elementToUse = null;
        }
        else
        {
          // Matches are computed once per report; a null matcher leaves the cache null, and the
          // next read tries again.
          if (_alternateElements == null)
          {
            AlternateElementMatcher alternateElementMatcher = AlternateElementMatcher.CreateMatcher(this);

            if (alternateElementMatcher != null)
            {
              _alternateElements = alternateElementMatcher.FindAlternateElements();
            }
          }
        }

        if (_alternateElements != null)
        {
          return new ReadOnlyCollection<ISemanticElement>(_alternateElements);
        }
        else
        {
          return null;
        }
      }
    }

    public Report ReportToUse
    {
      get
      {
        return _reportToUse;
      }
      set
      {
        // Any change, including to or from null, resets the cache; assigning a report equal to the
        // current one keeps the cached alternates and the chosen element.
        if ((_reportToUse == null) ||
            (!_reportToUse.Equals(value)))
        {
          _reportToUse = value;
          _alternateElements = null;
          _elementToUse = null;
        }
      }
    }

    public ISemanticElement ElementToUse
    {
      get
      {
        if (_elementToUse != null)
        {
          return _elementToUse;
        }
        else
        {
          // With no explicit choice the original element is used, and OriginalElement always
          // yields an instance, so this never returns null.
          return this.OriginalElement;
        }
      }
      set
      {
        _elementToUse = value;
      }
    }

    public Guid ObjectId
    {
      get
      {
        return _objectId;
      }
    }

    public ReportElementType DependencyType
    {
      get
      {
        return _dependencyType;
      }
    }

    public ISemanticElement OriginalElement
    {
      get
      {
        // Dependencies read from XML or built from a Guid have no element, so one is made from the
        // Guid on first use and then kept.
        if (_originalElement == null)
        {
          _originalElement = new ObjectIdSemanticElement(this.ObjectId);
        }
        return _originalElement;
      }
    }

    public String OriginalName
    {
      get
      {
        return _originalName;
      }
    }

    public String DisplayName
    {
      get
      {
        return _displayName;
      }
    }

    public ReadOnlyCollection<ISubDependency> SubDependencies
    {
      get
      {
        if(_subDependencies == null)
        {
          _subDependencies = new List<ISubDependency>();
        }
        return new ReadOnlyCollection<ISubDependency>(_subDependencies);
      }
    }

    /// <summary>
    /// Adds to the same list that the read-only views wrap, so views already handed out show the
    /// new item.
    /// </summary>
    internal ISubDependency AddSubDependency(String name, ReportElementType dependencyType)
    {
      if (_subDependencies == null)
      {
        _subDependencies = new List<ISubDependency>();
      }

      ISubDependency newSubDependency = new SubDependency(name, dependencyType);
      _subDependencies.Add(newSubDependency);
      return newSubDependency;
    }

    internal void WriteXml(XmlWriter xmlWriter)
    {
      xmlWriter.WriteStartElement(_dependencyTag);

      // The Guid is written in upper-case hyphenated form, which the XML constructor's Guid
      // parsing reads back.
      xmlWriter.WriteAttributeString(_objectidTag, this.ObjectId.ToString().ToUpper());
      xmlWriter.WriteAttributeString(_objecttypeTag, GetObjectTypeString(this.DependencyType));
      xmlWriter.WriteAttributeString(_originalNameTag, this.OriginalName);
      xmlWriter.WriteAttributeString(_displayNameTag, this.DisplayName);

      // Each item is cast to SubDependency; the XML constructor and AddSubDependency only ever
      // create that type.
      foreach (ISubDependency subDependency in this.SubDependencies)
      {
        (subDependency as SubDependency).WriteXml(xmlWriter);
      }

      xmlWriter.WriteEndElement();
    }

    /// <summary>
    /// Inverse of GetObjectType for the seven named types; any other value is written as
    /// "ReportItem" and therefore reads back as ReportItem.
    /// </summary>
    internal static String GetObjectTypeString(ReportElementType searchType)
    {
      String retString;
      switch (searchType)
      {
        case ReportElementType.Report:
          retString = "Report";
          break;
        case ReportElementType.EmbeddedImage:
          retString = "EmbeddedImage";
          break;
        case ReportElementType.DataSource:
          retString = "DataSource";
          break;
        case ReportElementType.DataSet:
          retString = "DataSet";
          break;
        case ReportElementType.ReportParameter:
          retString = "ReportParameter";
          break;
        case ReportElementType.Field:
          retString = "Field";
          break;
        case ReportElementType.ReportItem:
        default:
          retString = "ReportItem";
          break;
      }

      return retString;
    }

    /// <summary>
    /// The match is case-sensitive, so "field" or any unknown text falls to the default and yields
    /// ReportItem rather than failing.
    /// </summary>
    internal static ReportElementType GetObjectType(String searchType)
    {
      ReportElementType retType;
      switch (searchType)
      {
        case "Report":
          retType = ReportElementType.Report;
          break;
        case "EmbeddedImage":
          retType = ReportElementType.EmbeddedImage;
          break;
        case "DataSource":
          retType = ReportElementType.DataSource;
          break;
        case "DataSet":
          retType = ReportElementType.DataSet;
          break;
        case "ReportParameter":
          retType = ReportElementType.ReportParameter;
          break;
        case "Field":
          retType = ReportElementType.Field;
          break;
        case "ReportItem":
        default:
          retType = ReportElementType.ReportItem;
          break;
      }

      return retType;
    }
  }
}
