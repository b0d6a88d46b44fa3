using System;
using System.Drawing;
using System.Windows.Forms;

namespace DravoTec.WinForms.Internal {

public sealed partial class PaintXP {

	/// <summary>
	/// Takes the item colours from the system: the office-like gradients of the professional colour
	/// table, or plain system colours under high contrast (the classic look). The shared default
	/// CommandPaint used by owner-drawn menu items is filled on first use or when forced. Without
	/// force, colours already synced are kept.
	/// </summary>
	public void SyncSystem(bool force, DravoTec.WinForms.CommandStyles style) {
		if (this.colorsSynced && !force && this.brushPressed != null && defaultCmdPaint.brushBack != null)
			return;

		this.mode = SystemInformation.HighContrast ? VisualTheme.Classic : VisualTheme.FixWhite;

		if (this.mode == VisualTheme.Classic) {
			this.colorBackground = SystemColors.Control;
			this.colorMin = Color.Empty;
			this.colorMax = SystemColors.Control;
			this.colorHilite = SystemColors.ControlLight;
			this.colorHiliteMin = this.colorHiliteMax = Color.Empty;
			this.colorPressed = SystemColors.ControlDark;
			this.colorPressedMin = this.colorPressedMax = Color.Empty;
			this.colorChecked = SystemColors.ControlLightLight;
		}
		else {
			this.colorBackground = ProfessionalColors.ImageMarginGradientBegin;
			this.colorMin = ProfessionalColors.ImageMarginGradientMiddle;
			this.colorMax = ProfessionalColors.ImageMarginGradientEnd;
			this.colorHilite = ProfessionalColors.ButtonSelectedGradientBegin;
			this.colorHiliteMin = ProfessionalColors.ButtonSelectedGradientMiddle;
			this.colorHiliteMax = ProfessionalColors.ButtonSelectedGradientEnd;
			this.colorPressed = ProfessionalColors.ButtonPressedGradientBegin;
			this.colorPressedMin = ProfessionalColors.ButtonPressedGradientMiddle;
			this.colorPressedMax = ProfessionalColors.ButtonPressedGradientEnd;
			this.colorChecked = ProfessionalColors.ButtonCheckedGradientBegin;
		}

		ReleaseSyncedObjects();
		this.brushHilite = new SolidBrush(this.colorHilite);
		this.brushPressed = new SolidBrush(this.colorPressed);
		this.brushChecked = new SolidBrush(this.colorChecked);
		this.penBorder = new Pen(this.mode == VisualTheme.Classic ? SystemColors.ControlDark : ProfessionalColors.ButtonSelectedBorder);

		if (force || defaultCmdPaint.brushBack == null) {
			defaultCmdPaint.Dispose();
			defaultCmdPaint.brushBack = new SolidBrush(this.mode == VisualTheme.Classic ? SystemColors.Menu : ProfessionalColors.ToolStripDropDownBackground);
			defaultCmdPaint.brushText = SystemBrushes.MenuText;
			defaultCmdPaint.brushTextDisabled = new SolidBrush(SystemColors.GrayText);
			defaultCmdPaint.fontText = this.wFont != null ? this.wFont : SystemInformation.MenuFont;
			defaultCmdPaint.xGapText = this.ListGapText;
			defaultCmdPaint.cmdStyle = style;
		}

		// The cached highlight image was tinted with the old colours.
		Cleanup();
		this.colorsSynced = true;
	}

	void ReleaseSyncedObjects() {
		if (this.brushHilite != null) {
			this.brushHilite.Dispose();
			this.brushHilite = null;
		}
		if (this.brushPressed != null) {
			this.brushPressed.Dispose();
			this.brushPressed = null;
		}
		if (this.brushChecked != null) {
			this.brushChecked.Dispose();
			this.brushChecked = null;
		}
		if (this.penBorder != null) {
			this.penBorder.Dispose();
			this.penBorder = null;
		}
	}
}
}
