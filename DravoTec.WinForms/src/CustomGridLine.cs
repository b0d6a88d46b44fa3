namespace DravoTec.WinForms
{
	using System.ComponentModel;
	using System.Drawing;
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// A line drawn across the plot area at a value of an axis, with an optional text shown in the
	/// legend.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class CustomGridLine : Line, ILegendItem, ILabelStoreHost, IUIObject
	{
		double value;
		string text;
		bool showInLegend;
		readonly CustomGridLineHighlight highlight;
		PointAttributes attributes;
		IAttributesCollection owner;
		internal Axis axis;

		public CustomGridLine()
		{
			highlight = new CustomGridLineHighlight();
		}

		public CustomGridLine(double value, string text) : this()
		{
			this.value = value;
			this.text = text;
		}

		void IOwnerAware.SetOwner(IAttributesCollection owner)
		{
			this.owner = owner;
		}

		/// <summary>The axis value where the line is drawn.</summary>
		[NotifyParentProperty(true)]
		public double Value
		{
			get { return value; }
			set
			{
				this.value = value;
				Invalidate();
			}
		}

		/// <summary>Text of the line in the legend.</summary>
		[DefaultValue(null), NotifyParentProperty(true)]
		public string Text
		{
			get { return text; }
			set
			{
				text = value;
				Invalidate();
			}
		}

		/// <summary>Whether the line has an entry in the legend.</summary>
		[DefaultValue(false), NotifyParentProperty(true)]
		public bool ShowInLegend
		{
			get { return showInLegend; }
			set
			{
				showInLegend = value;
				Invalidate();
			}
		}

		/// <summary>How the line takes part in highlighting.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), NotifyParentProperty(true)]
		public CustomGridLineHighlight Highlight
		{
			get { return highlight; }
		}

		/// <summary>The axis the line belongs to.</summary>
		[Browsable(false)]
		public Axis Axis
		{
			get { return axis; }
		}

		PointAttributes ILegendItem.Attributes
		{
			get
			{
				if (attributes == null)
					attributes = new PointAttributes();
				attributes.Color = Color;
				attributes.Text = text;
				attributes.MarkerShape = MarkerShape.None;
				return attributes;
			}
		}

		protected override void Serialize(bool saving, IPersistBase persist)
		{
			base.Serialize(saving, persist);
			persist.Serialize("Value", ref value, 0.0);
			persist.Serialize("Text", ref text);
			persist.Serialize("ShowInLegend", ref showInLegend, false);
			persist.Serialize("Highlight", highlight, "CustomGridLineHighlight", ObjFlags.None);
		}

		/// <summary>
		/// Draws the line; returns its pixel on the axis, or -1 when it lies outside the plot area.
		/// </summary>
		internal int Paint(SeriesMarkPainter painter, Axis axis, bool back, bool draw)
		{
			HighlightState state = HighlightState.Normal;
			if (painter.m_highlightManager != null && painter.m_modeHighlight != Internal.Highlight.HighlightModes.None)
				state = painter.m_highlightManager.GetState(Internal.Highlight.HighlightType.CustomGridLine, this);
			return painter.DrawGridLine(back, value, axis, axis.IsHorizontal(painter.m_scaleInfo), this, draw, state);
		}

		#region IUIObject
		HitType IHitTestElement.HitType
		{
			get { return HitType.Element; }
		}

		object IHitTestElement.ContextData
		{
			get { return axis; }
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
			return key == UIString.ToolTipText ? text : null;
		}

		object IUIObject.GetValue(UIValue key)
		{
			return key == UIValue.Color ? Color : null;
		}

		bool IUIObject.MouseTrack(int x, int y)
		{
			return false;
		}
		#endregion
	}
}
