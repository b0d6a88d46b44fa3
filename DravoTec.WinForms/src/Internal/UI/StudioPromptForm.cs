/*
 * Shows a fixed dialog with four message labels and two choices, loaded from the chart's
 * resources. OK stays disabled until one radio button is clicked. OK_Click then records the choice
 * in ShowMoreInfo and closes with DialogResult.OK.
 */
namespace DravoTec.WinForms.Internal.UI
{
	using System;
	using System.Drawing;
	using System.Globalization;
	using System.Resources;
	using System.Windows.Forms;

	internal sealed class StudioPromptForm: Form
	{
		/// <summary>
		/// True when the more-information choice was selected at OK; read after the dialog closes.
		/// </summary>
		public bool ShowMoreInfo;
		RadioButton rbShowAppearance, rbMoreInfo;
		Button ok;

		public StudioPromptForm(DravoTec.WinForms.Chart chart)
		{
			ResourceSet rs = chart.LoadResourceSet("UI.DevStudioPrompt", typeof(ResourceSetOptimized));
			ResourceFormLoader loader = new ResourceFormLoader(rs, typeof(StudioPromptForm));

			ControlFactory.ApplyFormResources(loader, this);

			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
            
			SuspendLayout();
			// Label resource names run from lbMsg1 to lbMsg4, built with invariant formatting.
			for (int i = 1; i <= 4; i ++)
				Controls.Add(ControlFactory.CreateLabel(loader, string.Format(CultureInfo.InvariantCulture, "lbMsg{0}", i)));
			rbShowAppearance = ControlFactory.CreateRadioButton(loader, "rbShowChart");
			rbMoreInfo = ControlFactory.CreateRadioButton(loader, "rbMoreInfo");
			ok = ControlFactory.CreateButton(loader, "ok");
			ok.Enabled = false;

			EventHandler eh = new EventHandler(Style_Click);
			rbShowAppearance.Click += eh;
			rbMoreInfo.Click += eh;
			ok.Click += new EventHandler(OK_Click);
			Controls.AddRange(new Control[] {rbShowAppearance, rbMoreInfo, ok});

			ResumeLayout();
		}
		void Style_Click(object sender, EventArgs e)
		{
			// Any click on either choice enables OK, and it is never disabled again.
			ok.Enabled = true;
		}
		void OK_Click(object sender, EventArgs e)
		{
			ShowMoreInfo = rbMoreInfo.Checked;
			DialogResult = DialogResult.OK;
			Close();
		}
		void InitializeComponent()
		{
			SuspendLayout();
			ClientSize = new Size(292, 266);
			ControlBox = false;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			Name = "DevStudioPrompt";
			Opacity = 0.75;
			ShowInTaskbar = false;
			ResumeLayout(false);
		}	
	}

}
