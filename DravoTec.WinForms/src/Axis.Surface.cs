namespace DravoTec.WinForms
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// Construction, persistence and ambient plumbing of the axis, and the members its partial
	/// files share.
	/// </summary>
	public abstract partial class Axis
	{
		/// <summary>
		/// Creates an axis along Y or X. The main axis of a collection sits on the near side; any
		/// other axis on the far side.
		/// </summary>
		/// <summary>
		/// A new axis scales itself, starts at zero, lays its labels out to fit and rounds its
		/// automatic step to a whole number of tens (1, 2, 5 ...).
		/// </summary>
		const double UnsetMax = double.MinValue;

		const AxisStyles DefaultStyles = AxisStyles.AutoScale | AxisStyles.ForceZero | AxisStyles.AutoLabelLayout | AxisStyles.RoundStep;

		internal Axis(bool isYAxis, bool ambientIsMain)
		{
			this.isYAxis = isYAxis;
			axisLine = new Line(null, ElementColor.Line);
			valueFormat = new ValueFormat();
			position = ambientIsMain ? AxisPosition.Near : AxisPosition.Far;
			axisStyles = DefaultStyles;
			baseValue = dataMin = double.MaxValue;
			// The same unset marker the Max setter and ResetScale store.
			defaultMax = dataMax = UnsetMax;
			minorUnit = labelValueStep = labelStep = 1d;
			extent = double.NaN;
			// Labels are laid out one and a half label heights apart, so neighbouring labels on
			// a vertical axis keep a gap between them.
			lastPhysical = 1.5d;
			Grids.Major.Visible = isYAxis;
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			SetAmbient(ambient);
			AmbientUtils.SetAmbient(axisLine, ambient);
			AmbientUtils.SetAmbient(valueFormat, ambient);
			AmbientUtils.SetAmbient(auxFormat, ambient);
			AmbientUtils.SetAmbient(title, ambient);
			AmbientUtils.SetAmbient(labelCollection, ambient);
			AmbientUtils.SetAmbient(keyLabelCollection, ambient);
			AmbientUtils.SetAmbient(customGridLines, ambient);
			AmbientUtils.SetAmbient(sections, ambient);
		}

		void IRequiresIndex.SetIndex(int index)
		{
			axisIndex = index;
		}

		void IDisposable.Dispose()
		{
			ambientFont.Dispose();
			DisposeSections();
			if (title != null)
				((IDisposable) title).Dispose();
		}

		void IPersistable.Serialize(bool saving, IPersistBase persist)
		{
			axisStyles = (AxisStyles) persist.Serialize("Style", axisStyles, DefaultStyles);
			persist.Serialize("Min", ref baseValue, double.MaxValue);
			persist.Serialize("Max", ref defaultMax, UnsetMax);
			persist.Serialize("Step", ref innerSpacing, 0d);
			persist.Serialize("MinorStep", ref autoStep, 0d);
			persist.Serialize("LogBase", ref logBase, 0d);
			persist.Serialize("ScaleUnit", ref minorUnit, 1d);
			persist.Serialize("LabelValue", ref labelValueStep, 1d);
			persist.Serialize("FirstLabel", ref firstLabelValue, 0);
			persist.Serialize("Separation", ref labelGap, 0);
			persist.Serialize("LabelAngle", ref labelAngle, 0);
			persist.Serialize("AutoScroll", ref autoScrollExtent, 0d);
			position = (AxisPosition) persist.Serialize("Position", position, AxisPosition.Near);
			ambientFont.Serialize("Font", saving, persist);
			persist.Serialize("Line", axisLine, "Line", ObjFlags.None);
			persist.Serialize("LabelsFormat", valueFormat, "ValueFormat", ObjFlags.None);
			auxFormat = (ValueFormat) persist.Serialize("DataFormat", auxFormat, "ValueFormat", ObjFlags.None);
			title = (Title) persist.Serialize("Title", title, "Title", ObjFlags.None);
			persist.Serialize("Labels", Labels, "LabelCollection", ObjFlags.None);
			persist.Serialize("KeyLabels", KeyLabels, "LabelCollection", ObjFlags.None);
			SerializeSection(saving, persist);
			customGridLines = (CustomGridLineCollection) persist.Serialize("CustomGridLines", customGridLines, null, ObjFlags.None);
			if (!saving && customGridLines != null)
				AmbientUtils.SetAmbient(customGridLines, Ambient);
		}

		object IUIObject.GetValue(UIValue key)
		{
			switch (key)
			{
				case UIValue.Color:
					return axisLine.Color;
				case UIValue.ForeColor:
					return TextColor;
				case UIValue.BackColor:
					return Grids.InterlacedColor;
				default:
					return null;
			}
		}

		/// <summary>
		/// The grid command shows or hides the major grid lines; other commands the axis does not
		/// handle go on to the next handler.
		/// </summary>
		protected virtual void OnCmdEvent(object sender, CommandsEventArgs e)
		{
			if ((CommandId)e.nID == CommandId.AxisGrid)
				Grids.Major.Visible = !Grids.Major.Visible;
			else
				e.bContinue = true;
		}

		internal bool HasStyle(AxisStyles style)
		{
			return (axisStyles & style) != 0;
		}

		bool GetStyle(AxisStyles style)
		{
			return (axisStyles & style) != 0;
		}

		internal void SetStyle(AxisStyles style, bool value)
		{
			if (value)
				axisStyles |= style;
			else
				axisStyles &= ~style;
		}

		/// <summary>
		/// Lines drawn across the plot area at chosen values of this axis.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), NotifyParentProperty(true)]
		public CustomGridLineCollection CustomGridLines
		{
			get
			{
				if (customGridLines == null)
					customGridLines = new CustomGridLineCollection(this, Ambient);
				return customGridLines;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeCustomGridLines()
		{
			return customGridLines != null && customGridLines.Count > 0;
		}

		/// <summary>
		/// Sections of the range of this axis, each drawn with its own grid and colors.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), NotifyParentProperty(true)]
		public AxisSectionCollection Sections
		{
			get
			{
				if (sections == null)
				{
					sections = new AxisSectionCollection(this);
					AmbientUtils.SetAmbient(sections, Ambient);
				}
				return sections;
			}
		}

		/// <summary>
		/// Picks the scale that places the labels: dates when the labels format dates, numbers
		/// (linear or logarithmic) otherwise. A primary X axis with X values follows those values.
		/// </summary>
		void CreateLabelFormatter(ScaleInfoBase scaleInfo)
		{
			IDataArray data = !isYAxis && scaleInfo.m_bUseXData ? scaleInfo.m_data.X : null;
			if (valueFormat.IsDate)
				labelFormatter = new DateTimeScale(this, data, 0);
			else
				labelFormatter = new LogScale(this, data, 0);
		}

		/// <summary>
		/// The scale that groups X values when data is compacted by <see cref="DataValues.CompactedBy"/>.
		/// </summary>
		internal CompactionCalculator CreateCompactionCalculator(ScaleInfoBase scaleInfo, IData sourceData)
		{
			IDataArray data = sourceData.X.HasData ? sourceData.X : null;
			if (valueFormat.IsDate)
				return new DateTimeScale(this, data, 0);
			return new LogScale(this, data, 0);
		}

		/// <summary>
		/// Sets the distance between labels of compacted data, in values of the axis.
		/// </summary>
		internal void SetCompactStep(double step)
		{
			innerSpacing = step;
			labelFormatter = null;
			Repaint(repaintFlags | RepaintFlags.Scale | RepaintFlags.Layout);
		}

		/// <summary>
		/// Scales the axis over the pixels of its pane: a horizontal axis over the width, a vertical
		/// one over the height, less the offsets the pane leaves at either end.
		/// </summary>
		internal void DrawRelative(ScaleInfoBase scaleInfo, IGraphicsEx gx, int width, int height, int offsetMin, int offsetMax)
		{
			SetMargins(offsetMin, offsetMax);
			int length = IsHorizontal(scaleInfo) ? width : height;
			if (length - offsetMin - offsetMax <= 0)
				return;
			ApplyAutoScale(scaleInfo);
			ResetScrollRange();
			// The points of a category axis are whole numbers, so its labels are never closer
			// than one point apart.
			minimumStep = ShouldMeasureRange(scaleInfo.m_bUseXData) ? 1d : 0d;
			LayoutLabels(scaleInfo, gx, length, true);
			Recalculate(scaleInfo, length, true);
			SetScaleFactor(length, true);
		}
	}
}
