namespace DravoTec.WinForms.Internal.UI
{
	using System;
	using System.Drawing;
	using System.Resources;
	using System.Windows.Forms;

	/// <summary>
	/// Builds the controls of the chart's dialogs, placed by their layout resources, and shows the
	/// property dialog with the pages of the chart.
	/// </summary>
	internal sealed class ControlFactory
	{
		readonly Chart chart;

		ControlFactory(Chart chart)
		{
			this.chart = chart;
		}

		/// <summary>The chart the dialog edits.</summary>
		internal Chart Chart
		{
			get { return chart; }
		}

		static T Create<T>(ResourceFormLoader loader, string name) where T : Control, new()
		{
			T control = new T();
			loader.Apply(control, name);
			return control;
		}

		internal static Label CreateLabel(ResourceFormLoader loader, string name)
		{
			Label label = Create<Label>(loader, name);
			label.AutoSize = label.Size.IsEmpty;
			return label;
		}

		internal static ComboBox CreateComboBox(ResourceFormLoader loader, string name)
		{
			ComboBox combo = Create<ComboBox>(loader, name);
			combo.DropDownStyle = ComboBoxStyle.DropDownList;
			return combo;
		}

		/// <summary>
		/// A combo box listing commands: the sub-commands of the command at <paramref name="index"/>,
		/// or <paramref name="count"/> commands from <paramref name="first"/> (-1 for a whole group).
		/// </summary>
		internal static CommandComboBox CreateCommandComboBox(ResourceFormLoader loader, string name, ICommandCollection commands, int index, int first, int count)
		{
			CommandComboBox combo = new CommandComboBox(commands);
			loader.Apply(combo, name);
			combo.DropDownStyle = ComboBoxStyle.DropDownList;
			combo.FillItems(index, first, count);
			return combo;
		}

		/// <summary>
		/// A button that opens the picker of the command at <paramref name="index"/>, showing the
		/// color <paramref name="current"/> (as ARGB).
		/// </summary>
		internal static CommandPickerControl CreateCommandPicker(ResourceFormLoader loader, string name, ICommandCollection commands, int index, int current)
		{
			CommandPickerControl picker = new CommandPickerControl(commands, index, current);
			loader.Apply(picker, name);
			return picker;
		}

		internal static CheckBox CreateCheckBox(ResourceFormLoader loader, string name)
		{
			return Create<CheckBox>(loader, name);
		}

		internal static RadioButton CreateRadioButton(ResourceFormLoader loader, string name)
		{
			return Create<RadioButton>(loader, name);
		}

		internal static Button CreateButton(ResourceFormLoader loader, string name)
		{
			return Create<Button>(loader, name);
		}

		internal static TextBox CreateTextBox(ResourceFormLoader loader, string name)
		{
			return Create<TextBox>(loader, name);
		}

		internal static NumericUpDown CreateUpDown(ResourceFormLoader loader, string name)
		{
			NumericUpDown upDown = Create<NumericUpDown>(loader, name);
			upDown.Minimum = -360;
			upDown.Maximum = 360;
			return upDown;
		}

		internal static PictureBox CreatePictureBox(ResourceFormLoader loader, string name)
		{
			PictureBox picture = Create<PictureBox>(loader, name);
			object image = loader.GetObject(name + ".Image");
			if (image is Image)
				picture.Image = (Image) image;
			return picture;
		}

		internal static GroupBox CreateGroupBox(ResourceFormLoader loader, string name, params Control[] controls)
		{
			GroupBox group = Create<GroupBox>(loader, name);
			group.Controls.AddRange(controls);
			return group;
		}

		/// <summary>
		/// Applies the form's own layout: its text and client size.
		/// </summary>
		internal static void ApplyFormResources(ResourceFormLoader loader, Form form)
		{
			string text = loader.GetString("$this.Text");
			if (text != null)
				form.Text = text;
			object size = loader.GetObject("$this.ClientSize");
			if (size is Size)
				form.ClientSize = (Size) size;
		}

		/// <summary>
		/// Shows the pages of <paramref name="owner"/> in a dialog, the page
		/// <paramref name="pageNumber"/> first. True when the user closed it with OK.
		/// </summary>
		internal static bool ShowPropertyFrame(Control owner, Chart chart, IUIObject context, int pageNumber, ResourceSet resources)
		{
			IPropertyPageProvider provider = owner as IPropertyPageProvider;
			if (provider == null)
				return false;
			ControlFactory factory = new ControlFactory(chart);
			ResourceFormLoader loader = new ResourceFormLoader(resources, typeof(ControlFactory));
			using (Form form = new Form())
			{
				form.FormBorderStyle = FormBorderStyle.FixedDialog;
				form.MaximizeBox = form.MinimizeBox = form.ShowInTaskbar = false;
				form.StartPosition = FormStartPosition.CenterParent;
				form.ClientSize = new Size(420, 400);
				ApplyFormResources(loader, form);
				TabControl tabs = new TabControl();
				tabs.Dock = DockStyle.Fill;
				AxisPageBase[] pages = provider.CreatePages(factory);
				foreach (AxisPageBase page in pages)
				{
					page.Bind(chart, context, factory);
					tabs.TabPages.Add(page);
				}
				if (pageNumber >= 0 && pageNumber < tabs.TabPages.Count)
					tabs.SelectedIndex = pageNumber;
				FlowLayoutPanel buttons = new FlowLayoutPanel();
				buttons.Dock = DockStyle.Bottom;
				buttons.FlowDirection = FlowDirection.RightToLeft;
				buttons.Height = 36;
				Button cancel = CreateButton(loader, "cancel");
				cancel.Text = cancel.Text.Length == 0 ? "Cancel" : cancel.Text;
				cancel.DialogResult = DialogResult.Cancel;
				Button ok = CreateButton(loader, "ok");
				ok.Text = ok.Text.Length == 0 ? "OK" : ok.Text;
				ok.Click += delegate
				{
					foreach (AxisPageBase page in pages)
						if (!page.IsValid())
							return;
					foreach (AxisPageBase page in pages)
						if (page.Controls.Count != 0)
							page.Refresh();
					form.DialogResult = DialogResult.OK;
				};
				buttons.Controls.AddRange(new Control[] { cancel, ok });
				form.Controls.Add(tabs);
				form.Controls.Add(buttons);
				form.AcceptButton = ok;
				form.CancelButton = cancel;
				return form.ShowDialog(owner) == DialogResult.OK;
			}
		}
	}
}
