/*
 * Builds and runs an axis settings tab with grid-line, scale, log and label-angle editors. Bind
 * picks the chart and axis and sets the tab title. The page builds its controls the first time it
 * is shown, then LoadValues copies the axis state into them and into a cloned ValueFormat. Format
 * and decimals edits convert the scale text boxes through that clone. Refresh is the only step
 * that writes back to the axis, and it ends by repainting the chart.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DravoTec.WinForms.Internal.UI;

internal sealed class AxisSettingsPage : AxisPageBase
{
    private const RepaintFlags RepaintAll = (RepaintFlags)2035744;

    private System.Resources.ResourceSet resources;

    private Chart chart;

    private IAmbient ambient;

    private Axis axis;

    private GroupBox groupGridlines;

    private Label labelTickmark;

    private Label labelGridColor;

    private Label labelGridStyle;

    private Label labelGridWeight;

    private CommandPickerControl gridColorPicker;

    private ComboBox comboTickmark;

    private ComboBox comboGridStyle;

    private ComboBox comboGridWeight;

    private CheckBox checkGridlines;

    private TextBox textStep;

    private Label labelStep;

    private Label labelMin;

    private TextBox textMin;

    private Label labelMax;

    private TextBox textMax;

    private Label labelDecimals;

    private NumericUpDown upDownDecimals;

    private Label labelFormat;

    private ComboBox comboFormat;

    private CheckBox checkInterlaced;

    private CheckBox checkTwoLevels;

    private ComboBox comboLabelAngle;

    private Label labelLabelAngle;

    private CheckBox checkLog;

    private CommandPickerControl interlacedColorPicker;

    private GroupBox groupLabels;

    private Label labelInterlacedColor;

    private GroupBox groupScale;

    private Brush selectionBrush;

    private Color gridColor;

    private ValueFormat format;

    public AxisSettingsPage(System.Resources.ResourceSet resourceSet)
    {
        resources = resourceSet;
    }

    public override void Bind(object chartObject, IUIObject uiObject, ControlFactory factory)
    {
        // The chart also serves as the IAmbient used for localized strings and palette colors.
        chart = (Chart)chartObject;
        ambient = chart;
        // A uiObject that is not an Axis falls back to the chart's Y axis, so axis is never left
        // unset here.
        Axis selected = uiObject as Axis;
        if (selected != null)
            axis = selected;
        else
            axis = chart.AxisY;
        Text = ambient.GetStringFromTable(axis.YAxis ? "YAxis" : "XAxis");
    }

    public override bool IsValid()
    {
        return true;
    }

    protected override void OnVisibleChanged(System.EventArgs ev)
    {
        // Controls are built lazily on the first visible change; once CreateControls adds the
        // three groups, Count is non-zero and the loop ends.
        while (Visible && Controls.Count == 0)
            CreateControls();
    }

    protected override void OnHandleDestroyed(System.EventArgs e)
    {
        base.OnHandleDestroyed(e);
        // The brush is created once in CreateControls and is released with the page handle.
        if (selectionBrush != null)
            selectionBrush.Dispose();
    }

    private void CreateControls()
    {
        // Positions and text for each control come from the resource set, keyed by the names
        // passed to ControlFactory.
        ResourceFormLoader loader = new ResourceFormLoader(resources, typeof(AxisSettingsPage));
        CommandCollection commands = chart.Commands;
        SuspendLayout();
        labelTickmark = ControlFactory.CreateLabel(loader, "lbTickmark");
        labelGridColor = ControlFactory.CreateLabel(loader, "lbGridColor");
        labelGridStyle = ControlFactory.CreateLabel(loader, "lbGridStyle");
        labelGridWeight = ControlFactory.CreateLabel(loader, "lbGridWeight");
        comboTickmark = ControlFactory.CreateComboBox(loader, "cbTickmark");
        // Both color pickers start from the axis's current ARGB values.
        gridColorPicker = ControlFactory.CreateCommandPicker(loader, "cbGridColor", commands, 0x13, axis.Grids.Major.Color.ToArgb());
        comboGridStyle = ControlFactory.CreateComboBox(loader, "cbGridStyle");
        comboGridWeight = ControlFactory.CreateComboBox(loader, "cbGridWeight");
        checkGridlines = ControlFactory.CreateCheckBox(loader, "checkGridlines");
        checkInterlaced = ControlFactory.CreateCheckBox(loader, "checkInterlaced");
        labelInterlacedColor = ControlFactory.CreateLabel(loader, "lbInterlacedColor");
        interlacedColorPicker = ControlFactory.CreateCommandPicker(loader, "cbInterlacedColor", commands, 0x13, axis.Grids.InterlacedColor.ToArgb());
        groupGridlines = ControlFactory.CreateGroupBox(loader, "groupGridlines", checkGridlines, labelTickmark, comboTickmark, labelGridColor, gridColorPicker, labelGridStyle, comboGridStyle, labelGridWeight, comboGridWeight, checkInterlaced, labelInterlacedColor, interlacedColorPicker);
        labelStep = ControlFactory.CreateLabel(loader, "lbStep");
        labelMin = ControlFactory.CreateLabel(loader, "lbMin");
        labelMax = ControlFactory.CreateLabel(loader, "lbMax");
        labelFormat = ControlFactory.CreateLabel(loader, "lbFormat");
        labelDecimals = ControlFactory.CreateLabel(loader, "lbDecimals");
        textStep = ControlFactory.CreateTextBox(loader, "textStep");
        textMin = ControlFactory.CreateTextBox(loader, "textMin");
        textMax = ControlFactory.CreateTextBox(loader, "textMax");
        upDownDecimals = ControlFactory.CreateUpDown(loader, "udDecimals");
        comboFormat = ControlFactory.CreateComboBox(loader, "cbFormat");
        checkLog = ControlFactory.CreateCheckBox(loader, "checkLog");
        groupScale = ControlFactory.CreateGroupBox(loader, "groupScale", labelStep, textStep, labelMin, textMin, labelMax, textMax, labelDecimals, upDownDecimals, labelFormat, comboFormat, checkLog);
        checkTwoLevels = ControlFactory.CreateCheckBox(loader, "check2Levels");
        comboLabelAngle = ControlFactory.CreateComboBox(loader, "cbLabelAngle");
        labelLabelAngle = ControlFactory.CreateLabel(loader, "lbLabelAngle");
        groupLabels = ControlFactory.CreateGroupBox(loader, "groupLabels", checkTwoLevels, labelLabelAngle, comboLabelAngle);
        DrawingHelpers.FillComboWithEnum(comboGridStyle, typeof(System.Drawing.Drawing2D.DashStyle));
        // The last DashStyle member (Custom) is dropped, so the indices 0–4 match the DashStyle
        // values, and Refresh and the preview can cast SelectedIndex directly.
        comboGridStyle.Items.RemoveAt(comboGridStyle.Items.Count - 1);
        // Widths 1–5 sit at indices 0–4, so width = index + 1 throughout the page.
        DrawingHelpers.FillComboWithRange(comboGridWeight, 1, 5);
        DrawingHelpers.FillComboWithEnum(comboTickmark, typeof(TickMark));
        // The three label-angle entries are read by index: 0 is 0°, 1 is 90° and 2 is 45°.
        DrawingHelpers.FillComboFormatted(comboLabelAngle, chart, "Label{0}", 3);
        // Every combo is owner-drawn so that it can use the shared background and show previews or
        // localized text.
        comboGridStyle.DrawMode = DrawMode.OwnerDrawFixed;
        comboGridWeight.DrawMode = DrawMode.OwnerDrawFixed;
        comboFormat.DrawMode = DrawMode.OwnerDrawFixed;
        comboLabelAngle.DrawMode = DrawMode.OwnerDrawFixed;
        comboTickmark.DrawMode = DrawMode.OwnerDrawFixed;
        comboGridStyle.DrawItem += OnDrawGridStyleItem;
        comboGridWeight.DrawItem += OnDrawGridWeightItem;
        comboFormat.DrawItem += OnDrawFormatItem;
        comboFormat.SelectedIndexChanged += OnFormatSelectedIndexChanged;
        comboLabelAngle.DrawItem += OnDrawLabelAngleItem;
        comboTickmark.DrawItem += OnDrawTickmarkItem;
        gridColorPicker.SelectionChanged += OnGridColorChanged;
        checkInterlaced.CheckedChanged += OnInterlacedCheckedChanged;
        upDownDecimals.ValueChanged += OnDecimalsChanged;
        // The selection color is the system highlight at alpha 64, so selected items are tinted
        // rather than fully covered.
        if (selectionBrush == null)
            selectionBrush = new SolidBrush(Color.FromArgb(64, SystemColors.Highlight.R, SystemColors.Highlight.G, SystemColors.Highlight.B));
        Controls.AddRange(new Control[]
        {
            groupGridlines,
            groupScale,
            groupLabels
        });
        // Values are loaded while layout is still suspended, before the handlers can affect
        // anything visible.
        LoadValues();
        ResumeLayout(false);
    }

    /// <summary>
    /// Relies on CreateControls and LoadValues having run, since it reads every control and the
    /// cloned format.
    /// </summary>
    public override void Refresh()
    {
        // gridColor tracks the picker through OnGridColorChanged and reaches the axis only here.
        if (gridColor != axis.Grids.Major.Color)
            axis.Grids.Major.Color = gridColor;
        int selectedId = interlacedColorPicker.SelectedId;
        // A palette id of 0 or more takes the palette color but keeps the axis's current alpha;
        // otherwise the picker's Index holds a full ARGB value.
        Color interlacedColor = ((selectedId >= 0) ? Color.FromArgb(axis.Grids.InterlacedColor.A, ambient.GetPaletteColor(selectedId)) : Color.FromArgb(interlacedColorPicker.Index));
        if (interlacedColor != axis.Grids.InterlacedColor)
            axis.Grids.InterlacedColor = interlacedColor;
        GridLine major = axis.Grids.Major;
        major.TickMark = (TickMark)comboTickmark.SelectedIndex;
        major.Style = (DashStyle)comboGridStyle.SelectedIndex;
        major.Width = (short)(comboGridWeight.SelectedIndex + 1);
        major.Visible = checkGridlines.Checked;
        axis.Grids.Interlaced = checkInterlaced.Checked;
        axis.Staggered = checkTwoLevels.Checked;
        ValueFormat labelsFormat = axis.LabelsFormat;
        // The edited clone is copied field by field into the axis's own LabelsFormat.
        labelsFormat.Decimals = format.Decimals;
        labelsFormat.Format = format.Format;
        ApplyScale();
        // Indeterminate means the axis had a base other than 0 or 10; leaving it untouched keeps
        // that base.
        if (checkLog.CheckState != CheckState.Indeterminate)
            axis.LogBase = ((checkLog.CheckState == CheckState.Checked) ? 10 : 0);
        int index = comboLabelAngle.SelectedIndex;
        // This inverts the combo mapping: index 1 gives 90, index 0 gives 0, and any other index
        // gives 45.
        axis.LabelAngle = (short)((index != 1) ? ((index != 0) ? 45 : 0) : 90);
        chart.Repaint(RepaintAll);
    }

    private void LoadValues()
    {
        GridLine major = axis.Grids.Major;
        gridColor = major.Color;
        comboTickmark.SelectedIndex = (int)major.TickMark;
        comboGridStyle.SelectedIndex = (int)major.Style;
        comboGridWeight.SelectedIndex = major.Width - 1;
        checkGridlines.Checked = major.Visible;
        checkInterlaced.Checked = axis.Grids.Interlaced;
        checkTwoLevels.Checked = axis.Staggered;
        // Edits go to this clone, so the axis format stays unchanged until Refresh.
        format = axis.LabelsFormat.Clone();
        ValueFormat labelsFormat = axis.LabelsFormat;
        bool isDateTime = labelsFormat.IsDateTime;
        // Number formats show AxisFormat values 0–4 and date-time formats show 5–8.
        if (!isDateTime)
            DrawingHelpers.FillComboWithRange(comboFormat, 0, 4);
        else
            DrawingHelpers.FillComboWithRange(comboFormat, 5, 8);
        // The handler is detached so that setting the initial selection does not start a format
        // conversion.
        comboFormat.SelectedIndexChanged -= OnFormatSelectedIndexChanged;
        // For date-time formats the index is offset by 5; for example Format 6 selects index 1.
        comboFormat.SelectedIndex = (int)(isDateTime ? (AxisFormat)((int)labelsFormat.Format - 5) : labelsFormat.Format);
        comboFormat.SelectedIndexChanged += OnFormatSelectedIndexChanged;
        // The scale text is shown before Decimals is set, because a ValueChanged from that
        // assignment runs ChangeFormat, which reads the text boxes back.
        ShowScale();
        upDownDecimals.Enabled = !isDateTime;
        upDownDecimals.Value = labelsFormat.Decimals;
        checkLog.Enabled = chart.IsChangeAllowed(AllowChanges.LogarithmicScale);
        // Base 0 means linear and base 10 checked; any other base shows as indeterminate.
        checkLog.CheckState = ((axis.LogBase == 0.0) ? CheckState.Unchecked : ((axis.LogBase == 10.0) ? CheckState.Checked : CheckState.Indeterminate));
        // Three-state is allowed only when the current base already needs it, so the user cannot
        // click into indeterminate.
        checkLog.ThreeState = checkLog.CheckState == CheckState.Indeterminate;
        int labelAngle = axis.LabelAngle;
        // 90 maps to index 1 and 0 to index 0; every other angle shows as the 45° entry.
        comboLabelAngle.SelectedIndex = ((labelAngle != 90) ? ((labelAngle == 0) ? 0 : 2) : 1);
        textStep.Enabled = chart.IsChangeAllowed(AllowChanges.AxisStep);
        bool canChangeScale = chart.IsChangeAllowed(AllowChanges.AxisScale);
        textMin.Enabled = canChangeScale;
        textMax.Enabled = canChangeScale;
        UpdateInterlacedState();
    }

    private void ApplyScale()
    {
        // These sentinels mean "not entered": a min or max still at its sentinel after ReadScale
        // leaves the axis value unchanged.
        double min = double.MaxValue;
        double max = double.MinValue;
        double step = 0.0;
        ReadScale(ref min, ref max, ref step);
        // A blank, Auto or unparsable step stays 0.0 and is still written; ShowScale shows a step
        // of 0 or less as Auto.
        if (step != double.MaxValue)
            axis.Step = step;
        if (min != double.MaxValue)
            axis.Min = min;
        if (max != double.MinValue)
            axis.Max = max;
    }

    /// <summary>
    /// Each box is parsed on its own, so a FormatException in one leaves that ref value as passed
    /// in and does not block the others.
    /// </summary>
    private void ReadScale(ref double min, ref double max, ref double step)
    {
        string autoText = ambient.GetStringFromTable("Auto");
        // Typed values are in display units and are multiplied by ScaleUnit; for example, "5" with
        // ScaleUnit 1000 gives 5000.
        double scaleUnit = axis.ScaleUnit;
        try
        {
            string value = textStep.Text;
            // "Auto" is matched case-insensitively in the format's culture, as is an empty box.
            if (value.Length != 0 && string.Compare(value, autoText, true, format.Culture) != 0)
            {
                if (!format.IsDateTime)
                    step = format.Parse(value) * scaleUnit;
                else if (format.IsTime)
                {
                    // A time step is stored in days, so "12:00:00" gives 0.5 × ScaleUnit.
                    step = TimeSpan.Parse(value).TotalDays * scaleUnit;
                }
                else
                    step = int.Parse(value, format.Culture) * scaleUnit;
            }
            else
                step = 0.0;
        }
        catch (FormatException)
        {
        }
        try
        {
            string value = textMin.Text;
            if (value.Length != 0 && string.Compare(value, autoText, true, format.Culture) != 0)
                min = format.Parse(value) * scaleUnit;
        }
        catch (FormatException)
        {
        }
        try
        {
            string value = textMax.Text;
            if (value.Length != 0 && string.Compare(value, autoText, true, format.Culture) != 0)
                max = format.Parse(value) * scaleUnit;
        }
        catch (FormatException)
        {
        }
    }

    private void ShowScale()
    {
        // With AutoScale on, the sentinels make FormatValue show Auto for min and max.
        double min = (axis.AutoScale ? double.MaxValue : axis.Min);
        double max = (axis.AutoScale ? double.MinValue : axis.Max);
        ShowScale(min, max, axis.Step);
    }

    private void ShowScale(double min, double max, double step)
    {
        if (!format.IsDateTime)
        {
            // A step of 0 or less means automatic for a number format and shows as Auto.
            textStep.Text = FormatValue(Math.Abs(step), step <= 0.0, format);
        }
        else if (step <= 0.0)
        {
            textStep.Text = FormatValue(0.0, true, null);
        }
        else if (format.IsTime)
        {
            // Days are converted to 100-ns ticks; for example, a step of 0.5 becomes
            // 432,000,000,000 ticks and shows as 12:00:00.
            textStep.Text = new TimeSpan((long)(step * 24.0 * 3600.0 * 10000000.0)).ToString();
        }
        else
        {
            // Date steps that are not times show as whole days in the chart culture.
            textStep.Text = ((int)step).ToString(chart.Culture);
        }

        textMin.Text = FormatValue(min, min == double.MaxValue, format);
        textMax.Text = FormatValue(max, max == double.MinValue, format);
    }

    /// <summary>
    /// Reads the boxes with the old format, switches the clone, then redisplays with the new one,
    /// so the text follows a format or decimals change.
    /// </summary>
    private void ChangeFormat(AxisFormat axisFormat)
    {
        double min = double.MaxValue;
        double max = double.MinValue;
        double step = 0.0;
        ReadScale(ref min, ref max, ref step);
        format.Format = axisFormat;
        ShowScale(min, max, step);
    }

    private void UpdateInterlacedState()
    {
        interlacedColorPicker.Enabled = checkInterlaced.Checked;
    }

    /// <summary>
    /// This is the reverse of ReadScale: the stored value is divided by ScaleUnit before
    /// formatting; auto values skip valueFormat entirely.
    /// </summary>
    private string FormatValue(double value, bool isAuto, ValueFormat valueFormat)
    {
        if (!isAuto)
            return valueFormat.FormatWithPattern(value / axis.ScaleUnit);
        return ambient.GetStringFromTable("Auto");
    }

    private void DrawItemBackground(object sender, DrawItemEventArgs e)
    {
        // Disabled combos use the control color, selected items the translucent highlight, and all
        // others the window color.
        e.Graphics.FillRectangle((((Control)sender).Enabled) ? (((e.State & DrawItemState.Selected) != 0) ? selectionBrush : SystemBrushes.Window) : SystemBrushes.Control, e.Bounds);
    }

    private void OnDrawGridStyleItem(object sender, DrawItemEventArgs e)
    {
        DrawItemBackground(sender, e);
        // Each item previews its dash style as a 2-pixel line in the pending grid color, centered
        // vertically and inset by 2 pixels.
        Pen pen = new Pen(gridColor, 2f);
        pen.DashStyle = (DashStyle)e.Index;
        int y = (e.Bounds.Y + e.Bounds.Bottom) / 2;
        e.Graphics.DrawLine(pen, e.Bounds.X + 2, y, e.Bounds.Right - 2, y);
        pen.Dispose();
    }

    private void OnDrawGridWeightItem(object sender, DrawItemEventArgs e)
    {
        DrawItemBackground(sender, e);
        // Pen width index + 1 previews the same width that Refresh will store.
        Pen pen = new Pen(gridColor, e.Index + 1);
        int y = (e.Bounds.Y + e.Bounds.Bottom) / 2;
        e.Graphics.DrawLine(pen, e.Bounds.X + 2, y, e.Bounds.Right - 2, y);
        pen.Dispose();
    }

    private void OnGridColorChanged(object sender, System.EventArgs e)
    {
        int selectedId = gridColorPicker.SelectedId;
        // Uses the same palette-or-ARGB rule as the interlaced color in Refresh, but keeps the
        // alpha of the pending gridColor.
        gridColor = ((selectedId < 0) ? Color.FromArgb(gridColorPicker.Index) : Color.FromArgb(gridColor.A, ambient.GetPaletteColor(selectedId)));
        // The style and weight previews are redrawn so they show the new color.
        comboGridWeight.Invalidate();
        comboGridStyle.Invalidate();
    }

    private void OnDrawFormatItem(object sender, DrawItemEventArgs e)
    {
        DrawItemBackground(sender, e);
        StringFormat stringFormat = new StringFormat();
        stringFormat.LineAlignment = StringAlignment.Center;
        // The items are AxisFormat values, and each name is looked up in the string table for
        // display.
        AxisFormat item = (AxisFormat)comboFormat.Items[e.Index];
        e.Graphics.DrawString(ambient.GetStringFromTable(item.ToString()), e.Font, SystemBrushes.WindowText, e.Bounds, stringFormat);
    }

    private void OnDrawLabelAngleItem(object sender, DrawItemEventArgs e)
    {
        DrawItemBackground(sender, e);
        StringFormat stringFormat = new StringFormat();
        stringFormat.LineAlignment = StringAlignment.Center;
        // These items already hold display text, so they are drawn as they are.
        e.Graphics.DrawString(comboLabelAngle.Items[e.Index].ToString(), e.Font, SystemBrushes.WindowText, e.Bounds, stringFormat);
    }

    private void OnDrawTickmarkItem(object sender, DrawItemEventArgs e)
    {
        DrawItemBackground(sender, e);
        StringFormat stringFormat = new StringFormat();
        stringFormat.LineAlignment = StringAlignment.Center;
        // Tick-mark enum names are localized through the string table.
        e.Graphics.DrawString(ambient.GetStringFromTable(comboTickmark.Items[e.Index].ToString()), e.Font, SystemBrushes.WindowText, e.Bounds, stringFormat);
    }

    private void OnInterlacedCheckedChanged(object sender, System.EventArgs e)
    {
        UpdateInterlacedState();
    }

    private void OnDecimalsChanged(object sender, System.EventArgs e)
    {
        // The new decimal count is applied to the clone and the scale text is reformatted with it.
        format.Decimals = Convert.ToInt16(upDownDecimals.Value, chart.Culture);
        ChangeFormat(format.Format);
    }

    private void OnFormatSelectedIndexChanged(object sender, System.EventArgs e)
    {
        // The item itself is used, not the index, so the date-time offset of 5 needs no handling
        // here.
        AxisFormat selectedFormat = (AxisFormat)comboFormat.Items[comboFormat.SelectedIndex];
        ChangeFormat(selectedFormat);
    }
}
