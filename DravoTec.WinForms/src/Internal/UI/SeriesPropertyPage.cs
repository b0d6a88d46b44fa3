namespace DravoTec.WinForms.Internal.UI
{
	using System;
	using System.Resources;
	using System.Windows.Forms;

	/// <summary>
	/// The page of the property dialog for a series: its gallery, whether it is shown, and its
	/// point labels. The series is the one the dialog was opened on, or the first.
	/// </summary>
	internal sealed class SeriesPropertyPage : AxisPageBase
	{
		readonly ResourceSet resources;
		Chart chart;
		SeriesAttributes series;
		ComboBox comboGallery;
		CheckBox checkVisible, checkLabels;

		public SeriesPropertyPage(ResourceSet resources)
		{
			this.resources = resources;
		}

		public override void Bind(object chartObject, IUIObject uiObject, ControlFactory factory)
		{
			chart = (Chart) chartObject;
			int index = 0;
			if (uiObject != null && uiObject.GetValue(UIValue.SeriesIndex) is int)
				index = Math.Max(0, (int) uiObject.GetValue(UIValue.SeriesIndex));
			series = chart.Series.Count > index ? chart.Series[index] : null;
			Text = string.Format(((IAmbient) chart).Culture, ((IAmbient) chart).GetStringFromTable("LegMask.Series"), index + 1);
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			if (!Visible || Controls.Count != 0 || series == null)
				return;
			ResourceFormLoader loader = new ResourceFormLoader(resources, typeof(SeriesPropertyPage));
			FlowLayoutPanel panel = new FlowLayoutPanel();
			panel.Dock = DockStyle.Fill;
			panel.FlowDirection = FlowDirection.TopDown;
			comboGallery = ControlFactory.CreateComboBox(loader, "cbGallery");
			foreach (Gallery gallery in Enum.GetValues(typeof(Gallery)))
				if (gallery != Gallery.None && !comboGallery.Items.Contains(gallery))
					comboGallery.Items.Add(gallery);
			checkVisible = ControlFactory.CreateCheckBox(loader, "checkVisible");
			checkLabels = ControlFactory.CreateCheckBox(loader, "checkLabels");
			if (checkVisible.Text.Length == 0)
				checkVisible.Text = "Visible";
			if (checkLabels.Text.Length == 0)
				checkLabels.Text = "Point labels";
			comboGallery.SelectedItem = series.Gallery;
			checkVisible.Checked = series.Visible;
			checkLabels.Checked = series.PointLabels.Visible;
			panel.Controls.AddRange(new Control[] { comboGallery, checkVisible, checkLabels });
			Controls.Add(panel);
		}

		/// <summary>Applies the page's values to the series; called on OK, so Cancel keeps the series as it was.</summary>
		public override void Refresh()
		{
			if (comboGallery.SelectedItem != null && (Gallery) comboGallery.SelectedItem != series.Gallery)
				series.Gallery = (Gallery) comboGallery.SelectedItem;
			if (checkVisible.Checked != series.Visible)
				series.Visible = checkVisible.Checked;
			if (checkLabels.Checked != series.PointLabels.Visible)
				series.PointLabels.Visible = checkLabels.Checked;
		}
	}
}
