/*
 * Design-time type converters for chart properties shown in the Windows Forms property grid and
 * written out by the designer's code serializer. Axis and pane converters turn a value into
 * display text or into an InstanceDescriptor that rebuilds it from its integer Index. They turn
 * text back into an object by looking it up in the chart reached through the SeriesAttributes
 * context instance and its Ambient, or by building a new indexed object when there is no context.
 * Numeric converters map sentinel values to the words "Auto" and "All", and Color arrays
 * round-trip through comma-separated hex text. An index-only enumerator and a description
 * attribute complete the set; the attribute reads an XML file once into a static dictionary that
 * every instance shares.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Reflection;

namespace DravoTec.WinForms.Internal
  {
  public class InstanceDescriptorConverter : ExpandableObjectConverter
    {
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
      {
      if (destinationType == typeof(InstanceDescriptor))
        return true;
      return base.CanConvertTo(context, destinationType);
      }
    public override object ConvertTo(
      ITypeDescriptorContext context,
      CultureInfo culture,
      object value,
      Type destinationType)
      {
      if (destinationType == typeof(InstanceDescriptor))
        {
        // Needs a public parameterless constructor on the value's runtime type. Passing false as
        // isComplete tells the code serializer that the constructor call alone does not restore
        // the object, so the object's properties are serialized after it.
        ConstructorInfo ctr = value.GetType().GetConstructor(Type.EmptyTypes);
        return new InstanceDescriptor(ctr, null, false);
        }
      return base.ConvertTo(context, culture, value, destinationType);
      }
    }  // class InstanceDescriptorConverter
  // For enumeration-like properties.
  public class AxisSelectionConverter : ReferenceConverter
    {
    /// <summary>
    /// The type passed to the base class is the component type that ReferenceConverter looks for.
    /// </summary>
    public AxisSelectionConverter(Type type) : base(type) { }
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
      {
      if (destinationType == typeof(InstanceDescriptor))
        return true;
      if (destinationType == typeof(string))
        return true;
      return base.CanConvertTo(context, destinationType);
      }
    public override object ConvertTo(
      ITypeDescriptorContext context,
      CultureInfo culture,
      object value,
      Type destinationType)
      {
      if (destinationType == typeof(InstanceDescriptor))
        {
        // The value's runtime type must have a public constructor taking one int. Generated code
        // then rebuilds the axis as a constructor call with its Index, for example index 1 becomes
        // a call with argument 1.
        ConstructorInfo ctr = value.GetType().GetConstructor(new Type[] { typeof(int) });
        return new InstanceDescriptor(ctr, new object[] { ((Axis)value).Index });
        }
      if (destinationType == typeof(string))
        return value.ToString();
      return base.ConvertTo(context, culture, value, destinationType);
      }
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
      {
      if (sourceType == typeof(string))
        return true;
      return base.CanConvertFrom(context, sourceType);
      }
    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
      {
      string strValue = value as string;
      if (strValue != null)
        {
        // Without a context there is no chart to search, so a new AxisY is built and only its
        // index is set. Text such as "Main Y" gives index 0, and any other text gives 1.
        if (context == null)
          {
          AxisY y = new AxisY();
          if (strValue.StartsWith("Main"))
            ((IRequiresIndex)y).SetIndex(0);
          else ((IRequiresIndex)y).SetIndex(1);
          return y;
          }
        // With a context, the instance must be a SeriesAttributes whose Ambient is the Chart. Text
        // beginning with "Main" returns the pane's own AxisY, and any other text returns the
        // chart's AxisY2, so the property receives the existing axis object.
        SeriesAttributes sa = (SeriesAttributes)context.Instance;
        Chart ch = (Chart)sa.Ambient;
        if (strValue.StartsWith("Main"))
          return sa.Pane.AxisY;
        return ch.AxisY2;
        }
      return base.ConvertFrom(context, culture, value);
      }
    public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
      {
      SeriesAttributes sa = ((SeriesAttributes)context.Instance);
      Chart ch = (Chart)sa.Ambient;
      ICollection theCollection = null;
      // The first pane offers the chart's AxisY and AxisY2; any other pane offers only its own
      // AxisY.
      if (sa.Pane.Index == 0)
        {  // secondary axes defined only in the 1st pane
        theCollection = new AxisY[] { ch.AxisY, ch.AxisY2 };
        }
      else theCollection = new AxisY[] { sa.Pane.AxisY };
      return new TypeConverter.StandardValuesCollection(theCollection);
      }
    public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
      {
      return true; //don't allow the user to enter arbitrary values in the property editor box
      }
    }  // class AxisSelectionConverter
  // For panes keeping at least once series
  public class PanesSelectionConverter : ReferenceConverter
    {
    public PanesSelectionConverter(Type type) : base(type) { }
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
      {
      if (destinationType == typeof(InstanceDescriptor))
        return true;
      if (destinationType == typeof(string))
        return true;
      return base.CanConvertTo(context, destinationType);
      }
    public override object ConvertTo(
      ITypeDescriptorContext context,
      CultureInfo culture,
      object value,
      Type destinationType)
      {
      if (destinationType == typeof(InstanceDescriptor))
        {
        // Same scheme as for axes: the pane type needs a public constructor taking an int, and the
        // pane's Index is its argument.
        ConstructorInfo ctr = value.GetType().GetConstructor(new Type[] { typeof(int) });
        return new InstanceDescriptor(ctr, new object[] { ((Pane)value).Index });
        }
      if (destinationType == typeof(string))
        return value.ToString();
      return base.ConvertTo(context, culture, value, destinationType);
      }
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
      {
      if (sourceType == typeof(string))
        return true;
      return base.CanConvertFrom(context, sourceType);
      }
    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
      {
      string strValue = value as string;
      int index;
      if (strValue != null)
        {
        // The number after the first '#' is a 1-based pane number, read with the current culture;
        // for example "Pane #2" gives 2 and selects Panes[1]. Without a '#', IndexOf returns -1
        // and the whole string is parsed, so "3" gives 3. Text that is not numeric makes int.Parse
        // throw a FormatException.
        index = strValue.IndexOf('#');
        index = int.Parse(strValue.Substring(index + 1), CultureInfo.CurrentCulture);
        if (context == null)
          {
          Pane pane = new Pane();
          ((IRequiresIndex)pane).SetIndex(index - 1);
          return pane;
          }
        SeriesAttributes sa = (SeriesAttributes)context.Instance;
        Chart ch = (Chart) sa.Ambient;
        // Returns the chart's existing pane at the 0-based position.
        return ch.Panes[index - 1];
        }
      return base.ConvertFrom(context, culture, value);
      }
    public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
      {
      SeriesAttributes sa = ((SeriesAttributes)context.Instance);
      Chart ch = (Chart)sa.Ambient;
      // Offers the chart's Panes collection as the pick list.
      return new TypeConverter.StandardValuesCollection(ch.Panes); 
      }
    public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
      {
      return true; //don't allow the user to enter arbitrary values in the property editor box
      }
    } // class PanesSelectionConverter
  /// <summary>
  /// Converter for Double min and max. Converts to/from Auto.
  /// </summary>
  public sealed class MinMaxConverter : DoubleConverter
    {
    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo cultInfo, object value, Type destinationType)
      {
      if (destinationType == typeof(string))
        {
        // The text shows "Auto" when the context instance, which must be an Axis, has AutoScale
        // set, or when the value is double.MinValue or double.MaxValue. Without a context only the
        // sentinel check applies. Any other value, for example 10.5, is formatted by
        // DoubleConverter.
        bool autoScale = false;
        if (context != null)
          {
          Axis axis = (Axis)context.Instance;
          autoScale = axis.AutoScale;
          }
        if (autoScale)
          return "Auto";
        if (((double)value == double.MinValue)
          || ((double)value == double.MaxValue))
          return "Auto";
        }
      return base.ConvertTo(context, cultInfo, value, destinationType);
      }
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
      {
      if (sourceType == typeof(string))
        return true;
      return base.CanConvertFrom(context, sourceType);
      }
    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo cultInfo, object value)
      {
      if (value is string)
        {
        string strValue = (string)value;
        // The match is case-sensitive. Both "Auto" and empty text give double.MaxValue, and any
        // other text goes to DoubleConverter for culture-aware parsing.
        if ((strValue == "Auto") || (strValue == string.Empty))
          return double.MaxValue;
        }
      return base.ConvertFrom(context, cultInfo, value);
      }
    }  // class MinMaxConverter
  /// <summary>
  /// A negative series index means all series. For example, -5 is shown as "All", and "All" or
  /// empty text is read back as -1.
  /// </summary>
  public sealed class SeriesIndexConverter : Int32Converter
    {
    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo cultInfo, object value, Type destinationType)
      {
      if (destinationType == typeof(string))
        {
        // Unboxing requires the value to be a boxed int.
        int val = (int)value;
        if (val < 0)
          return "All";
        return val.ToString(cultInfo);
        }
      return base.ConvertTo(context, cultInfo, value, destinationType);
      }
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
      {
      if (sourceType == typeof(string))
        return true;
      return base.CanConvertFrom(context, sourceType);
      }
    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo cultInfo, object value)
      {
      if (value is string)
        {
        string strValue = (string)value;
        if ((strValue == "All") || (strValue == string.Empty))
          return -1;
        }
      return base.ConvertFrom(context, cultInfo, value);
      }
    }  // class SeriesIndexConverter
  // ColorArrayConverter, which provides proper serialization of Color[] objects, etc.
  public class ColorArrayConverter : ReferenceConverter
    {
    /// <summary>
    /// Color arrays are written as #RRGGBB items separated by commas, and read back by splitting on
    /// the commas.
    /// </summary>
    public ColorArrayConverter(Type type) : base(type) { }
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
      {
      if (destinationType == typeof(InstanceDescriptor))
        return true;
      if (destinationType == typeof(string))
        return true;
      return base.CanConvertTo(context, destinationType);
      }
    public override object ConvertTo(
      ITypeDescriptorContext context,
      CultureInfo culture,
      object value,
      Type destinationType)
      {
      if (destinationType == typeof(InstanceDescriptor))
        {
        // An array type has no constructor that takes its items, so the array is recreated by
        // the static Enumerable.ToArray, with the value itself passed as the argument.
        MethodInfo toArray = typeof(System.Linq.Enumerable).GetMethod("ToArray").MakeGenericMethod(typeof(Color));
        return new InstanceDescriptor(toArray, new object[] { value });
        }
      if (destinationType == typeof(string))
        {
        // Each color is written from its R, G and B bytes only, so alpha is dropped; for example
        // red becomes "#FF0000". A null array, an empty array, or a value that is not a Color[]
        // gives an empty string.
        Color[] colors = value as Color[];
        StringBuilder sb = new StringBuilder();
        if (colors != null)
          foreach (Color color in colors)
            sb.AppendFormat("#{0:X2}{1:X2}{2:X2},", color.R, color.G, color.B);
        if (sb.Length > 0)
          sb.Length -= 1; //remove last comma
        return sb.ToString();
        }
      return base.ConvertTo(context, culture, value, destinationType);
      }
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
      {
      if (sourceType == typeof(string))
        return true;
      return base.CanConvertFrom(context, sourceType);
      }
    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
      {
      string strValue = value as string;
      if (strValue != null)
        {
        // An empty string splits into one empty item, so the array has one element rather than
        // none. Text around the commas, such as spaces, is passed to ParseColor unchanged.
        string[] items = strValue.Split(',');
        Color[] colors = new Color[items.Length];
        int i = 0;
        foreach (string s in items)
          {
          colors[i] = DrawingHelpers.ParseColor(s);
          i++;
          }
        return colors;
        }
      return base.ConvertFrom(context, culture, value);
      }
    }  // class ColorArrayConverter
  //Command section enumerator.
  public sealed class CommandVirtualList : IEnumerator
    {
    /// <summary>
    /// Counts the positions 0 to count-1 without holding a list. Current is -1 until the first
    /// MoveNext and again after Reset.
    /// </summary>
    internal CommandVirtualList(int count)
      {
      m_Count = count;
      m_Current = -1;
      }
    object IEnumerator.Current
      {
      get { return m_Current; }
      }
    private int Current
      {
      get { return m_Current; }
      }
    bool IEnumerator.MoveNext()
      {
      // With count 3, MoveNext yields 0, 1 and 2, then returns false and leaves Current at 2. With
      // a count of 0 or less, MoveNext returns false at once.
      if (m_Current < m_Count - 1)
        {
        m_Current++;
        return true;
        }
      return false;
      }
    void IEnumerator.Reset()
      {
      m_Current = -1;
      }
    int m_Count;
    int m_Current;
    }  // class CommandVirtualList
  /// <summary>
  /// Retrieves a description of the given property from the assembly's XML documentation file.
  /// </summary>
  /// <include file='..\Includes\DocComments.xml' path='DocComments/Item[@name="CfxDescriptionAttribute"]/*' />
  [AttributeUsage(AttributeTargets.Property)]
  public sealed class EldevexDescriptionAttribute : DescriptionAttribute
    {
    #region Constructors and Destructors
    /// <include file='..\Includes\DocComments.xml' path='DocComments/Item[@name="CfxDescriptionAttributeCtor"]/*' />
    public EldevexDescriptionAttribute()
      {
      }
    /// <summary>
    /// The description is resolved once, when the attribute is constructed, from a key of the form
    /// "Type.Property". That key is what Init stores.
    /// </summary>
    public EldevexDescriptionAttribute(string s) : base()
      {
      DescriptionValue = GetValue(s);
      }
    void Init()
      {
      // The descriptions come from an XML file named after the assembly, for example
      // "DravoTec.WinForms.xml". If that file is missing, the dictionary stays empty and every
      // lookup returns its key.
      string filename = ProductInfo.GetFullPath(Assembly.GetAssembly(GetType()).GetName().Name + ".xml", false);
      if (!System.IO.File.Exists(filename))
        return;
      System.Collections.Specialized.StringDictionary dictionary = Dictionary;
      System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
      // With no resolver, the document is loaded without fetching any external resources it refers
      // to.
      doc.XmlResolver = null;
      doc.Load(filename);
      // Only child elements of the root named "members" are scanned. Within them, only entries
      // whose name attribute starts with "P:", the property entries in the .NET XML documentation
      // format, are kept.
      foreach (System.Xml.XmlNode fieldGroup in doc.DocumentElement.ChildNodes)
        if (fieldGroup.Name == "members")
          {
          foreach (System.Xml.XmlNode field in fieldGroup.ChildNodes)
            {
            System.Xml.XmlAttribute nameAttrib = field.Attributes["name"];
            if (nameAttrib != null)
              {
              string nameValue = nameAttrib.Value;
              if (nameValue != null)
                {
                if (nameValue.StartsWith("P:"))
                  {
                  // Keeps the last two dot-separated parts, so
                  // "P:DravoTec.WinForms.Axis.AutoScale" becomes "Axis.AutoScale". A "ChartCore."
                  // prefix is renamed so that "ChartCore.Title" is stored as "Chart.Title".
                  int lastDot = nameValue.LastIndexOf('.');
                  lastDot = nameValue.LastIndexOf('.', lastDot - 1);
                  nameValue = nameValue.Substring(lastDot + 1);
                  if (nameValue.StartsWith("ChartCore."))
                    nameValue = nameValue.Replace("ChartCore.", "Chart.");
                  try
                    {
                    // The text of the member's first child node, with its markup removed, becomes
                    // the description. StringDictionary keys are case-insensitive, and a duplicate
                    // key makes Add throw ArgumentException, which is ignored, so the first entry
                    // wins.
                    dictionary.Add(nameValue, field.ChildNodes[0].InnerText);
                    }
                  catch (ArgumentException)
                    {
                    }
                  }
                }
              }
            }
          }
      }

    string GetValue(string key)
      {
      // The dictionary is created before Init runs, so if loading stops with an XmlException the
      // partly filled dictionary stays and loading is not tried again. A key with no entry returns
      // the key itself; for example, "Axis.Foo" becomes the description "Axis.Foo".
      if (Dictionary == null)
        {
        Dictionary = new System.Collections.Specialized.StringDictionary();
        try
          {
          Init();
          }
        catch (System.Xml.XmlException)
          {
          }
        }
      string res = Dictionary[key];
      if (res == null)
        return key;
      return res;
      }
    public System.Collections.Specialized.StringDictionary Dictionary
      {
      get { return m_Dictionary; } set { m_Dictionary = value; }
      }
    #endregion
    /// <summary>
    /// Static, so it is shared by every instance of the attribute. Setting Dictionary replaces it
    /// for all of them, and setting it to null makes the next lookup load the file again.
    /// </summary>
    static System.Collections.Specialized.StringDictionary m_Dictionary = null;
    } // class EldevexDescriptionAttribute
  } // namespace DravoTec.WinForms.Internal
