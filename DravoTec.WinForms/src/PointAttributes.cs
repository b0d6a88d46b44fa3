namespace DravoTec.WinForms
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// Appearance of a data point or a series: colors, border, line, marker, point labels.
	/// Only the values set here are stored; every other value is read from the fallback attributes,
	/// which are the chart's global attributes.
	/// </summary>
	[TypeConverter(typeof(InstanceDescriptorConverter))]
	public class PointAttributes : IUIObject
	{
		static AttributesBase defaultAttributes;

		IAmbient ambient;
		Hashtable values;
		int series;
		BorderAttributes border;
		LineAttributes line;
		PointLabelAttributes pointLabels;

		internal IGalleryType galleryType;
		internal IGalleryTypeEx galleryTypeEx;
		internal int galleryIndex;

		/// <summary>
		/// Creates attributes with no value set.
		/// </summary>
		public PointAttributes()
		{
			series = -1;
		}

		protected internal PointAttributes(IAmbient ambient) : this()
		{
			this.ambient = ambient;
		}

		protected internal IAmbient Ambient
		{
			get { return ambient; }
		}

		protected internal void SetAmbient(IAmbient ambient)
		{
			this.ambient = ambient;
		}

		/// <summary>
		/// Index of the series these attributes belong to; -1 when they belong to no series.
		/// </summary>
		internal int Series
		{
			get { return series; }
			set { series = value; }
		}

		/// <summary>
		/// The attributes that supply every value not set here.
		/// </summary>
		internal AttributesBase FallBackAttributes
		{
			get
			{
				if (ambient != null && ambient.GlobalAttributes != null)
					return ambient.GlobalAttributes;
				if (defaultAttributes == null)
					defaultAttributes = new AttributesBase();
				return defaultAttributes;
			}
		}

		/// <summary>
		/// Gets an attribute set here or, with <paramref name="fallback"/>, the value it falls back to.
		/// Returns null when the attribute is not set and no fallback is asked for.
		/// </summary>
		protected internal virtual object GetAttribute(AttributeCode attributeCode, bool fallback)
		{
			object value = values == null ? null : values[attributeCode];
			if (value == null && fallback)
				value = FallBackAttributes.GetAttribute(attributeCode);
			return value;
		}

		/// <summary>
		/// Stores an attribute; a null value removes it.
		/// </summary>
		protected internal virtual bool SetAttribute(AttributeCode attributeCode, object attributeValue)
		{
			if (attributeValue == null)
				return RemoveAttribute(attributeCode);
			if (values == null)
				values = new Hashtable();
			values[attributeCode] = attributeValue;
			MarkMultiFlag(attributeCode);
			return true;
		}

		/// <summary>
		/// Removes an attribute, so that its value falls back again. False when it was not set.
		/// </summary>
		protected internal virtual bool RemoveAttribute(AttributeCode attributeCode)
		{
			if (values == null || !values.ContainsKey(attributeCode))
				return false;
			values.Remove(attributeCode);
			return true;
		}

		/// <summary>
		/// Records in the global multi mask that a series holds its own value for the attribute.
		/// </summary>
		void MarkMultiFlag(AttributeCode attributeCode)
		{
			if (series == -1 || ambient == null || ambient.GlobalAttributes == null)
				return;
			ambient.GlobalAttributes.multiMask |= AttributesBase.AttributeCodeToMultiFlag(attributeCode);
		}

		/// <summary>
		/// Records every attribute set here in the global multi mask; called when a series joins the chart.
		/// </summary>
		internal void RegisterMultiFlags()
		{
			if (values == null)
				return;
			foreach (AttributeCode code in values.Keys)
				MarkMultiFlag(code);
		}

		/// <summary>
		/// Gets an attribute as the chart draws it for a series and point, these attributes applied last.
		/// </summary>
		internal object GetInheritedAttribute(AttributeCode attributeCode, int seriesIndex, int pointIndex, object extra)
		{
			IContainerX container = ambient as IContainerX;
			AttributesBase attributes = container == null ? null : container.GetAttributesBase(seriesIndex, pointIndex, extra as PointAttributes);
			if (attributes == null)
				return GetAttribute(attributeCode, true);
			return attributes.GetAttribute(attributeCode);
		}

		/// <summary>
		/// Not utilized by the end user. For internal use only.
		/// </summary>
		/// <param name="attributes">The attributes that receive every value set here</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual bool Apply(AttributesBase attributes)
		{
			if (values == null || values.Count == 0)
				return false;
			foreach (DictionaryEntry entry in values)
				attributes.SetAttribute((AttributeCode) entry.Key, entry.Value);
			return true;
		}

		protected virtual void Dispose()
		{
			values = null;
		}

		protected internal void Invalidate(RepaintFlags flags)
		{
			if (ambient != null)
				ambient.Repaint(flags | RepaintFlags.PointAttributes);
		}

		protected internal void InvalidateLayout(RepaintFlags flags)
		{
			Invalidate(flags | RepaintFlags.RecalcLayout);
		}

		/// <summary>
		/// Writes or reads the attributes set here, each under its code name. An axis is kept as its
		/// location: X is the pane index and Y the axis index within the pane (or within AxesX).
		/// </summary>
		protected void SerializeAttributes(bool saving, IPersistBase persist)
		{
			AttributesBase defaults = new AttributesBase();
			// A named (XML) store can tell whether a value was written; a binary stream has no
			// names, so there each code is preceded by whether it is present.
			bool named = (persist.Flags & (PersFlags) 2) != 0;
			foreach (AttributeCode code in Enum.GetValues(typeof(AttributeCode)))
			{
				string name = code.ToString();
				object value = GetAttribute(code, false);
				if (named)
				{
					if (saving ? value == null : !persist.CanSerialize(name))
						continue;
				}
				else
				{
					bool present = value != null;
					persist.Serialize(name + "_Set", ref present, false);
					if (!present)
						continue;
				}
				switch (code)
				{
					case AttributeCode.Link:
						value = Link.Deserialize(saving, persist, value);
						break;
					case AttributeCode.AxisX:
					case AttributeCode.AxisY:
						Point location = value is Point ? (Point) value : AxisLocation(value as Axis);
						persist.Serialize(name, ref location);
						value = saving ? value : location;
						break;
					case AttributeCode.Text:
					case AttributeCode.PointLabels_Format:
						string text = (string) value;
						persist.Serialize(name, ref text);
						value = text;
						break;
					case AttributeCode.MarkerFont:
					case AttributeCode.PointLabels_Font:
						Font font = (Font) value;
						persist.Serialize(name, ref font);
						value = font;
						break;
					case AttributeCode.Image:
						Image image = (Image) value;
						persist.Serialize(name, ref image);
						value = image;
						break;
					default:
						value = SerializeValue(persist, name, value ?? defaults.GetAttribute(code));
						break;
				}
				if (!saving && value != null)
					SetAttribute(code, value);
			}
		}

		static object SerializeValue(IPersistBase persist, string name, object value)
		{
			// When writing, only values set here come this far; each default differs from the
			// value, since the XML writer leaves out a value equal to its default.
			if (value is Enum)
				return persist.Serialize(name, (Enum) value, null);
			if (value is Color)
			{
				Color color = (Color) value;
				persist.Serialize(name, ref color);
				return color;
			}
			if (value is short)
			{
				short number = (short) value;
				persist.Serialize(name, ref number, (short) ~number);
				return number;
			}
			if (value is bool)
			{
				bool flag = (bool) value;
				persist.Serialize(name, ref flag, !flag);
				return flag;
			}
			if (value is Point)
			{
				Point point = (Point) value;
				persist.Serialize(name, ref point);
				return point;
			}
			return null;
		}

		Point AxisLocation(Axis axis)
		{
			Chart chart = ambient as Chart;
			if (axis == null || chart == null)
				return Point.Empty;
			if (axis is AxisX)
				return new Point(0, chart.AxesX.IndexOf((AxisX) axis));
			Pane pane = ((AxisY) axis).Pane;
			return new Point(chart.Panes.IndexOf(pane), pane.Axes.IndexOf(axis));
		}

		#region IUIObject
		HitType IHitTestElement.HitType
		{
			get { return HitType.Series; }
		}

		object IHitTestElement.ContextData
		{
			get { return series; }
		}

		int IUIObject.GetCommandMenu()
		{
			return -1;
		}

		void IUIObject.OnCommandEvent(object source, CommandsEventArgs e, ref bool done)
		{
			e.bContinue = true;
		}

		string IUIObject.GetString(UIString key)
		{
			return key == UIString.ItemName ? Text : null;
		}

		object IUIObject.GetValue(UIValue key)
		{
			switch (key)
			{
				case UIValue.SeriesIndex:
					return series;
				case UIValue.Color:
					return Color;
				case UIValue.Link:
					return GetAttribute(AttributeCode.Link, true);
				default:
					return null;
			}
		}

		bool IUIObject.MouseTrack(int x, int y)
		{
			return false;
		}
		#endregion

		#region Properties
		/// <summary>Text of the series or point, shown in the legend.</summary>
		[DefaultValue(null), NotifyParentProperty(true)]
		public string Text
		{
			get { return (string) GetAttribute(AttributeCode.Text, false); }
			set
			{
				SetAttribute(AttributeCode.Text, value);
				Invalidate(RepaintFlags.UpdateLegend | RepaintFlags.WithoutAnimation);
			}
		}

		/// <summary>Fill color.</summary>
		[NotifyParentProperty(true)]
		public virtual Color Color
		{
			get { return (Color) GetAttribute(AttributeCode.Color, true); }
			set
			{
				SetAttribute(AttributeCode.Color, value.IsEmpty ? null : value);
				Invalidate(RepaintFlags.RepaintSeriesLegend | RepaintFlags.WithoutAnimation);
			}
		}

		/// <summary>Second color of gradients and patterns.</summary>
		[NotifyParentProperty(true)]
		public Color AlternateColor
		{
			get { return (Color) GetAttribute(AttributeCode.AlternateColor, true); }
			set
			{
				SetAttribute(AttributeCode.AlternateColor, value.IsEmpty ? null : value);
				Invalidate(RepaintFlags.RepaintSeriesLegend | RepaintFlags.WithoutAnimation);
			}
		}

		/// <summary>Hatch pattern of the fill.</summary>
		[NotifyParentProperty(true)]
		public HatchStyle Pattern
		{
			get { return (HatchStyle) GetAttribute(AttributeCode.Pattern, true); }
			set
			{
				SetAttribute(AttributeCode.Pattern, value);
				Invalidate(RepaintFlags.RepaintSeriesLegend | RepaintFlags.WithoutAnimation);
			}
		}

		/// <summary>How the area is filled: solid, gradient, pattern or image.</summary>
		[NotifyParentProperty(true)]
		public FillMode FillMode
		{
			get { return (FillMode) GetAttribute(AttributeCode.FillMode, true); }
			set
			{
				SetAttribute(AttributeCode.FillMode, value);
				Invalidate(RepaintFlags.RepaintSeriesLegend | RepaintFlags.WithoutAnimation);
			}
		}

		/// <summary>Picture used by the image fill mode.</summary>
		[DefaultValue(null), NotifyParentProperty(true)]
		public Image Image
		{
			get { return (Image) GetAttribute(AttributeCode.Image, true); }
			set
			{
				SetAttribute(AttributeCode.Image, value);
				Invalidate(RepaintFlags.RepaintSeriesLegend | RepaintFlags.WithoutAnimation);
			}
		}

		/// <summary>Border drawn around bars, areas and slices.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), NotifyParentProperty(true)]
		public BorderAttributes Border
		{
			get
			{
				if (border == null)
					border = new BorderAttributes(this);
				return border;
			}
		}

		/// <summary>Pen of the lines drawn by line galleries.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), NotifyParentProperty(true)]
		public LineAttributes Line
		{
			get
			{
				if (line == null)
					line = new LineAttributes(this);
				return line;
			}
		}

		/// <summary>The labels drawn beside the points.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), NotifyParentProperty(true)]
		public PointLabelAttributes PointLabels
		{
			get
			{
				if (pointLabels == null)
					pointLabels = new PointLabelAttributes(this);
				return pointLabels;
			}
		}

		/// <summary>Shape of the markers.</summary>
		[NotifyParentProperty(true)]
		public MarkerShape MarkerShape
		{
			get { return (MarkerShape) GetAttribute(AttributeCode.MarkerShape, true); }
			set
			{
				SetAttribute(AttributeCode.MarkerShape, value);
				Invalidate(RepaintFlags.RepaintSeriesLegend | RepaintFlags.WithoutAnimation);
			}
		}

		/// <summary>Radius of the markers in pixels.</summary>
		[NotifyParentProperty(true)]
		public short MarkerSize
		{
			get { return (short) GetAttribute(AttributeCode.MarkerSize, true); }
			set
			{
				SetAttribute(AttributeCode.MarkerSize, value);
				Invalidate(RepaintFlags.RecalcScales | RepaintFlags.WithoutAnimation);
			}
		}

		/// <summary>Shape of bars drawn in 3D.</summary>
		[NotifyParentProperty(true)]
		public BarShape BarShape
		{
			get { return (BarShape) GetAttribute(AttributeCode.BarShape, true); }
			set
			{
				SetAttribute(AttributeCode.BarShape, value);
				Invalidate(RepaintFlags.WithoutAnimation);
			}
		}

		/// <summary>Percentage of the available room a bar takes.</summary>
		[NotifyParentProperty(true)]
		public short Volume
		{
			get { return (short) GetAttribute(AttributeCode.Volume, true); }
			set
			{
				SetAttribute(AttributeCode.Volume, value);
				Invalidate(RepaintFlags.VolumeAttrib | RepaintFlags.WithoutAnimation);
			}
		}

		/// <summary>Distance, in percent of the radius, a pie slice is pulled out of the pie.</summary>
		[NotifyParentProperty(true)]
		public short SeparateSlice
		{
			get { return (short) GetAttribute(AttributeCode.SeparateSlice, true); }
			set
			{
				SetAttribute(AttributeCode.SeparateSlice, value);
				Invalidate(RepaintFlags.WithoutAnimation);
			}
		}
		#endregion

		#region ShouldSerialize
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual bool ShouldSerializeColor()
		{
			return GetAttribute(AttributeCode.Color, false) != null;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual bool ShouldSerializeAlternateColor()
		{
			return GetAttribute(AttributeCode.AlternateColor, false) != null;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual bool ShouldSerializePattern()
		{
			return GetAttribute(AttributeCode.Pattern, false) != null;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual bool ShouldSerializeFillMode()
		{
			return GetAttribute(AttributeCode.FillMode, false) != null;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual bool ShouldSerializeMarkerShape()
		{
			return GetAttribute(AttributeCode.MarkerShape, false) != null;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual bool ShouldSerializeMarkerSize()
		{
			return GetAttribute(AttributeCode.MarkerSize, false) != null;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual bool ShouldSerializeBarShape()
		{
			return GetAttribute(AttributeCode.BarShape, false) != null;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual bool ShouldSerializeVolume()
		{
			return GetAttribute(AttributeCode.Volume, false) != null;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeSeparateSlice()
		{
			return GetAttribute(AttributeCode.SeparateSlice, false) != null;
		}
		#endregion
	}
}
