/*
 * Paints command items in several visual themes: toolbar buttons, list and menu rows, combo
 * entries and separators. Paint is the central routine: it fills the list image column, draws a
 * separator and returns when there is no command, applies the hot, pressed or checked fill through
 * FillItem, then draws an owner-drawn item, an image cell, a check glyph or a selector arrow, and
 * finally the text. SetImage supplies the image strip and cell size from which CX, CY and dx are
 * derived. Image attributes and the highlight bitmap are cached per instance, while the string
 * formats and defaultCmdPaint are static and shared by all instances.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using DravoTec.WinForms;

namespace DravoTec.WinForms.Internal {

public sealed partial class PaintXP : ICommandPaint, IUIPaint {
	/// <summary>
	/// Glyph strip loaded from a resource on the first DrawGlyph call; each glyph is a 7x6 cell
	/// starting at 7 times the GlyphKind value.
	/// </summary>
	internal System.Drawing.Bitmap checkBitmap;

	/// <summary>
	/// Width in pixels reserved at the right edge of an item for the selector arrow; it is also
	/// taken off the width given to owner-draw callbacks.
	/// </summary>
	const int kImageGapFix = 11;

	/// <summary>
	/// Padding around an image, used whenever the caller's gap is negative and when SetImage
	/// derives the cell size.
	/// </summary>
	int defaultGap = 2;
	/// <summary>
	/// Separator spacing; separator lines are offset by half of it.
	/// </summary>
	int GapSep = 4;

	/// <summary>
	/// Full item cell size: 22x22 until SetImage sets it to the image size plus 2*gap+2, e.g. 16x16
	/// with gap 2 gives 22x22.
	/// </summary>
	int CX, CY;
	/// <summary>
	/// Width of the image column in list rows; wherever it is set it equals CX + 2.
	/// </summary>
	int dx=0;
	int wImg;
	int hImg;

	/// <summary>
	/// Copy of the image strip used for the highlight overlay; Cleanup drops it so it is rebuilt
	/// from the current strip.
	/// </summary>
	Bitmap cacheBitmapHighlight = null;
	Image	dibDown = null;
	System.Drawing.Font wFont = null;

	CommandPaintStyle style = CommandPaintStyle.XP;
	/// <summary>
	/// One ImageAttributes per ImageState, built on first use and then reused; slot 0 also serves
	/// as the plain attributes for the highlight overlay.
	/// </summary>
	ImageAttributes[] attrs = new ImageAttributes[3];

	Brush	brushHilite = null;
	Brush	brushPressed = null;
	Brush	brushChecked = null;

	/// <summary>
	/// An empty max color makes FillItem use a solid brush, and an empty min color gives a two-stop
	/// gradient.
	/// </summary>
	Color   colorAux1			= Color.Empty;
	Color   colorHilite			= Color.Empty;
	Color   colorAux2			= Color.Empty;
	Color   colorHiliteMin		= Color.Empty;
	Color   colorHiliteMax		= Color.Empty;
	Color   colorPressed		= Color.Empty;
	Color   colorPressedMin		= Color.Empty;
	Color   colorPressedMax		= Color.Empty;
	Color   colorBackground		= Color.Empty;
	Color   colorMin			= Color.Empty;
	Color   colorMax			= Color.Empty;
	Color   colorChecked		= Color.Empty;

	System.Drawing.Pen   penBorder = null;

	/// <summary>
	/// Checked by PaintImage before it fills a hot or checked background.
	/// </summary>
	bool colorsSynced = false;

	VisualTheme mode = VisualTheme.FixWhite;

	/// <summary>
	/// Created on the first text draw and shared by every instance.
	/// </summary>
	static System.Drawing.StringFormat ctxStringFormatMainAligned;
	static System.Drawing.StringFormat ctxStringFormatMainTransposed;
	static System.Drawing.StringFormat ctxStringFormatText;
	/// <summary>
	/// Paint state used by OnDrawItem for every instance; SyncSystem(true, ...) runs while its back
	/// brush is null.
	/// </summary>
	static CommandPaint defaultCmdPaint;
	static int measureWidthAdjust;
	/// <summary>
	/// Supplies the menu font in OnMeasureItem when no Font has been set, so it must be assigned
	/// before that call.
	/// </summary>
	internal static ICommandUI commandUi;

/// <summary>
/// Starts with a 22x22 cell and a 24-pixel image column until SetImage recomputes them.
/// </summary>
public PaintXP() {
	CX = CY = 22;
	dx = CX + 2;
}


/// <summary>
/// Releases the cached highlight bitmap and the check glyph bitmap.
/// </summary>
public void Dispose() {
	Cleanup();
	if (checkBitmap != null)
		checkBitmap.Dispose(); checkBitmap = null;
}

/// <summary>
/// Drops the highlight cache so the next highlighted draw rebuilds it from the current image strip.
/// </summary>
void Cleanup() {
	if (cacheBitmapHighlight != null) {
		cacheBitmapHighlight.Dispose();
		cacheBitmapHighlight = null;
	}
}

// --

System.Drawing.Font ICommandPaint.Font {
	get {
		return this.wFont;
	}
	set {
		this.wFont = value;
	}
}

CommandPaintStyle ICommandPaint.Style {
	get {
		return this.style;	
	}
	set {
		this.style = value;	
	}
}


/// <summary>
/// Paints one image cell into rect, with a background that depends on hilite; an index of -1 paints
/// the background only. The fill comes first so the image lands on top, and the selector arrow
/// comes last.
/// </summary>
void IUIPaint.PaintImage(IGraphicsEx gx, int iIconOrImage, HiliteFlags hilite, CommandStates state, ref System.Drawing.Rectangle rect, ref CommandPaint cmdPaint) {
	bool bOn		= (hilite &  HiliteFlags.On) != 0;
	bool bPressed	= (hilite & HiliteFlags.Pushed) != 0;

	bool bChecked	= (state & CommandStates.Checked) != 0;
	bool bDisabled	= (state & CommandStates.Disabled) != 0;

	// FillItem reads the synced colors and brushes, so they are loaded before the first hot or
	// checked fill.
	if (bOn || bChecked) {
		if (!this.colorsSynced)
			SyncSystem(false, DravoTec.WinForms.CommandStyles.None);

		this.FillItem(gx, rect.X, rect.Y, rect.Width, rect.Height, bOn, bPressed, bChecked, false);
	}
	else if ((hilite & HiliteFlags.Off) != 0) {
		// The background is painted one pixel larger and then restored, so the caller's ref
		// rectangle comes back unchanged.
		rect.Width += 1;
		rect.Height += 1;
		cmdPaint.DrawBackground(gx, rect);
		rect.Width -= 1;
		rect.Height -= 1;
	}

	if (iIconOrImage == -1)
		return;

	int gap = cmdPaint.imageGap;
	if (gap < 0)
		gap = defaultGap;

	// --

	{
		// The image sits gap+1 inside rect, matching the 2*gap+2 padding in CalcSize; rect at
		// (10,10) with gap 2 puts it at (13,13).
		System.Drawing.Rectangle rc = 
			new System.Drawing.Rectangle(gap + rect.X + 1, gap + rect.Y + 1, this.wImg, this.hImg);

		// Images lie side by side in one strip, so index 3 with 16-pixel cells starts at x 48.
		int xSrc = iIconOrImage * this.wImg;

		ImageState imageState = ImageState.Normal;
		if (bDisabled) imageState = ImageState.Disabled;
		
		this.DrawImage(gx, ref rc, xSrc, imageState);
	}

	if ((state & CommandStates.Selector) != 0)
		this.DrawSelector(null, gx, rect.X, rect.Y, rect.Width, rect.Height, bOn, bDisabled);
}

/// <summary>
/// A non-negative argument is taken as the gap and a negative one selects defaultGap; for a 16x16
/// image, 3 gives 24x24 and -1 gives 22x22.
/// </summary>
System.Drawing.Size IUIPaint.CalcSize(int iIconOrImage) {
	int gap;
	if (iIconOrImage >= 0) {
		gap = iIconOrImage;
	}
	else {
		gap = defaultGap;
	}
	return CalcSize(gap);
}

private System.Drawing.Size CalcSize(int gap) {
	return new System.Drawing.Size(this.wImg + 2*gap + 2, this.hImg + 2*gap + 2);
}

/// <summary>
/// DrawImage and NewBitmap read dibDown, wImg and hImg, so this call must come before any image is
/// drawn. The highlight cache is dropped because it was built from the old strip.
/// </summary>
public void SetImage(System.Drawing.Image img, int wImg, int hImg) {
	this.dibDown = img;
	this.wImg = wImg;
	this.hImg = hImg;

	System.Drawing.Size size = this.CalcSize(this.defaultGap);
	this.CX = size.Width; this.CY = size.Height;
	this.dx = this.CX + 2;

	this.Cleanup();
}

// --

	private void DrawSelector(ICommandCollection cmds, IGraphicsEx gx, int xClient, int yClient, int wClient, int hClient, bool bOn, bool bDisabled) {
		// The arrow occupies the rightmost 11 pixels (x 29 for an item at 0 that is 40 wide), and
		// the divider at its left edge is drawn only while the item is hot.
		int xLine = xClient + wClient - kImageGapFix;
		this.DrawGlyph(cmds, gx, GlyphKind.Arrow, xLine, yClient, kImageGapFix, hClient, bDisabled);

		if (bOn) {
			gx.DrawLine(this.penBorder, xLine, yClient, xLine, yClient + hClient);
		}
	}

	/// <summary>
	/// Draws the dark line, and in FixWhite mode a light line one pixel down and right of it,
	/// giving a two-tone separator.
	/// </summary>
	private void DrawBottomLine(IGraphicsEx gx, int x1, int y1, int x2, int y2, ref CommandPaint cmdPaint) {
		gx.DrawLine(cmdPaint.penSeparatorDark, x1, y1, x2, y2);

		if (this.mode == VisualTheme.FixWhite) {
			x1 ++; x2 ++; y1 ++; y2 ++;

			gx.DrawLine(cmdPaint.penSeparatorLight, x1, y1, x2, y2);
		}
	}

	
/// <summary>
/// The steps run in order: list image column, separator when cmd is null, highlight fill, owner
/// draw or image or check glyph, selector arrow, and text. nCmd is the default item index for owner
/// draw, and nParam is passed through to it.
/// </summary>
public void Paint(ICommandCollection cmds, IGraphicsEx gx, ref System.Drawing.Rectangle r, CommandPaintFlags flags, ICommand cmd, HiliteFlags hiliteFlags, ref CommandPaint cmdPaint, int nCmd, int nParam) {
	int xClient = r.X;
	int yClient = r.Y;
	int wClient = r.Width;
	int hClient = r.Height;

	bool bList				= (flags & CommandPaintFlags.List) != 0;
	bool bCombo				= (flags & CommandPaintFlags.Combo) != 0;
	bool bComboEdit			= (flags & CommandPaintFlags.ComboEdit) != 0;

// --

	if (bList) {
		// Only the image column is filled here, except with MenuFixes, where the row is moved 4
		// pixels left and filled across its full width.
		int wBlit = this.dx;

		if ((flags & CommandPaintFlags.MenuFixes) != 0) {
			xClient -= 4;
			wClient += 4;
			wBlit = wClient + 1;
		}

		System.Drawing.Brush brush;
		bool fDispose = false;
		// A gradient brush built here is owned and disposed after the fill, whereas system and
		// cmdPaint brushes are only borrowed.
		if ((flags & CommandPaintFlags.MenuBar) != 0) {
			if (this.mode != VisualTheme.Classic) {
				fDispose = true;
				brush = this.MakeBrush(false, xClient, yClient, wBlit, hClient, this.colorBackground, this.colorMin, this.colorMax);
			}
			else {
				brush = SystemBrushes.Control;
			}
		}
		else {
			brush = cmdPaint.brushBack;
		}

		gx.FillRectangle(brush, xClient, yClient, wBlit, hClient);
		if (fDispose) {	
			brush.Dispose();
		}
	}

	// --

	if (cmd == null) {
		// Separator pens are created once into the caller's cmdPaint and then reused; in Classic
		// mode only the dark pen is created.
		if (cmdPaint.penSeparatorDark == null) {
			if (this.mode != VisualTheme.Classic) {
				cmdPaint.penSeparatorDark = new System.Drawing.Pen(ProfessionalColors.SeparatorDark);
				cmdPaint.penSeparatorLight = new System.Drawing.Pen(ProfessionalColors.SeparatorLight);
			}
			else {
				cmdPaint.penSeparatorDark = new System.Drawing.Pen(SystemColors.ControlDark);
			}
		}

		if (bList) {
			int x = xClient + this.dx;
			{
				System.Drawing.Rectangle rc = new System.Drawing.Rectangle(x, yClient, wClient - x + 1, hClient + 1);
				gx.FillRectangle(cmdPaint.brushBack, rc);
			}

			if ((flags & CommandPaintFlags.Text) != 0) {
				gx.DrawLine(cmdPaint.penSeparatorDark, xClient + cmdPaint.xGapText, yClient, r.Right, yClient);
			}
		}
		else if ((flags & CommandPaintFlags.Horz) != 0) {
			// With Horz the separator is a vertical line at x+2 (GapSep 4) running from y+3 to
			// y+CY-5.
			int x = xClient + this.GapSep/2;
			this.DrawBottomLine(gx, x, yClient + 3, x, yClient + this.CY - 5, ref cmdPaint);
		}
		else {
			// Otherwise it is a horizontal line at y+2 spanning the cell width CX.
			int y = yClient + this.GapSep/2;
			this.DrawBottomLine(gx, xClient, y, xClient + this.CX, y, ref cmdPaint);
		}
		return;
	}

	// --

	if (!bCombo)
		hClient -= 2;

	DravoTec.WinForms.CommandStyles cmdStyle = cmd.Style;
	CommandStates state = cmd.State;
	ISubCommandList list = cmd.SubCommands;

	// NoCheck suppresses the checked look and ForceDisabled forces the disabled one.
	bool bChecked	= (state & CommandStates.Checked) != 0 && (flags & CommandPaintFlags.NoCheck) == 0;
	bool bDisabled	= (state & CommandStates.Disabled) != 0 || (flags & CommandPaintFlags.ForceDisabled) != 0;
	bool bOn		= (hiliteFlags & HiliteFlags.On) != 0;
	bool bPressed	= (hiliteFlags & HiliteFlags.Pushed) != 0;
	bool bSelector	= (cmdStyle & DravoTec.WinForms.CommandStyles.Selector) != 0 && (flags & CommandPaintFlags.NoSelector) == 0;

	// A disabled item is never shown hot.
	if (bDisabled)
		bOn = false;

	if (bOn || bChecked) {
		if (this.brushPressed == null)
			SyncSystem(false, DravoTec.WinForms.CommandStyles.None);

		// Checked list rows fill the whole row only when hot and otherwise clear the area right of
		// the image column. The check fill then covers a square of min(width, height), so only the
		// image square is marked.
		if (bChecked && bList) {
			if (bOn) {
				this.FillItem(gx, xClient, yClient, wClient, hClient, true, false, false, bCombo);
			}
			else {
				gx.FillRectangle(cmdPaint.brushBack, xClient + this.dx, yClient, wClient + 1 - this.dx, hClient + 1);
			}

			this.FillItem(gx, xClient, yClient, Math.Min(wClient, hClient), hClient, bOn, false, bChecked, bCombo);
		}
		else {
			cmdPaint.DrawBackground(gx, r);
			this.FillItem(gx, xClient, yClient, wClient, hClient, bOn, bPressed, bChecked, bCombo);
		}
	}
	else if ((hiliteFlags & HiliteFlags.Off) != 0) {
		// Off state repaints the background one pixel wider; in lists it skips the image column,
		// which was already filled above.
		System.Drawing.Rectangle rc = new System.Drawing.Rectangle(xClient, yClient, r.Width + 1, r.Height);
		if (bList) {
			rc.X += this.dx;
			rc.Width -= this.dx;
		}
		cmdPaint.DrawBackground(gx, rc);
	}

	// --

	bool bText = (flags & CommandPaintFlags.Text) != 0;

	// ShowTextOnly on the paint state skips owner draw, images and the selector, and always draws
	// text.
	if ((cmdPaint.cmdStyle & DravoTec.WinForms.CommandStyles.ShowTextOnly) != 0) {
		bText = true;
	}
	else {
		// ChildImage items pass the sub-list entry at the selected index as the item index.
		// Virtual-list combo edits pass the selected index itself unless NoListSel is set.
		if ((cmdStyle & DravoTec.WinForms.CommandStyles.OwnerDraw) != 0 || (flags & CommandPaintFlags.ForceOwnerDraw) != 0) {
			int idxItem = nCmd;

			DrawItemCmdState itemState = DrawItemCmdState.Default;
			if (bOn) itemState |= DrawItemCmdState.Selected;
			if ((flags & CommandPaintFlags.Toolbar) != 0) itemState |= DrawItemCmdState.Toolbar;

			if ((cmdStyle & DravoTec.WinForms.CommandStyles.ChildImage) != 0) {
				idxItem = list[list.SelectedIndex];
			}
			else if ((cmdStyle & DravoTec.WinForms.CommandStyles.VirtualList) != 0 && bComboEdit) {
				if ((flags & CommandPaintFlags.NoListSel) == 0) {
					idxItem = list.SelectedIndex;
				}
				itemState |= DrawItemCmdState.ComboBoxEdit;
			}

			if (bDisabled)
				itemState |= DrawItemCmdState.Disabled;

			// The callback gets a width that excludes the selector area; the width is restored so
			// the selector drawn afterwards gets the full width.
			if (bSelector) wClient -= kImageGapFix;
			cmds.OnDrawItem(gx.Graphics, cmdPaint.fontText, cmd.ID, idxItem, xClient, yClient, wClient, hClient, itemState, nParam);
			if (bSelector) wClient += kImageGapFix;
		}

		int IdxImg = cmd.ImageIndex;
		if ((flags & CommandPaintFlags.NoImage) != 0) {
			IdxImg = -1;
		}

		if (IdxImg != -1) {
			int xGap, yGap;
			// Combo images use a horizontal offset of 1 in edit mode or 3 otherwise, with no
			// vertical offset; other items are offset defaultGap+1 both ways, e.g. 3 for gap 2.
			if (bCombo) {
				xGap = bComboEdit ? 1 : 3;
				yGap = 0;
			}
			else {
				xGap = this.defaultGap + 1;
				yGap = this.defaultGap + 1;
			}

			System.Drawing.Rectangle rc = new System.Drawing.Rectangle(xClient + xGap, yClient + yGap, this.wImg, this.hImg);

			ImageState imageState = ImageState.Normal;
			if (bDisabled) imageState = ImageState.Disabled;

			this.DrawImage(gx, ref rc, IdxImg*this.wImg, imageState);
			this.MapCommandRegion(cmds, gx, cmd, rc, bSelector, xClient, yClient);
		}
		else {
			// With no image, a checked list row shows the check glyph centered in a CX by CY cell,
			// and a non-owner-drawn item falls back to text.
			if (bList && bChecked) {
				this.DrawGlyph(cmds, gx, GlyphKind.Check, xClient, yClient, this.CX, this.CY, bDisabled);
			}

			if ((cmdStyle & DravoTec.WinForms.CommandStyles.OwnerDraw) == 0) {
				bText = true;
			}
		}

		if (bSelector) {
			this.DrawSelector(cmds, gx, xClient, yClient, wClient, hClient, bOn, bDisabled);
		}
	}

	if (!bText)
		return;

	string text = cmd.Text;
	// Text is grayed only when the item is disabled and not Default, so a disabled default item
	// keeps the normal brush.
	bool bGrayText = (state & (CommandStates.Disabled | CommandStates.Default)) == CommandStates.Disabled;

	if (bList) {
		if (ctxStringFormatText == null) {
			ctxStringFormatText = new System.Drawing.StringFormat();
			ctxStringFormatText.LineAlignment = System.Drawing.StringAlignment.Center;
			ctxStringFormatText.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
		}

		// Text starts at 20 or 21 in combos, at the text gap on menu bars, and otherwise just past
		// the image column; IndentText adds 12, e.g. 24 becomes 36.
		int xStart;
		if (bCombo) {
			xStart = bComboEdit ? 20 : 21;
		}
		else if ((flags & CommandPaintFlags.MenuBar) != 0) {
			xStart = cmdPaint.xGapText;
		}
		else {
			xStart = this.dx;
		}

		if ((flags & CommandPaintFlags.IndentText) != 0) {
			xStart += 12;
		}

		// Default items get a bold copy of the font, which is disposed after drawing; the cmdPaint
		// font itself is never disposed here.
		System.Drawing.Font fontDraw = cmdPaint.fontText;
		if ((state & CommandStates.Default) != 0) {
			fontDraw = new System.Drawing.Font(fontDraw, FontStyle.Bold);
		}

		// The y position is the middle of the row, and the format's Center line alignment centers
		// the text on it.
		gx.DrawString(text, fontDraw, bGrayText?cmdPaint.brushTextDisabled:cmdPaint.brushText, xClient + xStart, yClient + r.Height/2, ctxStringFormatText);
		if ((state & CommandStates.Default) != 0) fontDraw.Dispose();
	}
	else {
		// Both formats are built together; the transposed one copies the centered format and adds
		// vertical direction, and it is used whenever Horz is absent.
		if (ctxStringFormatMainAligned == null) {
			ctxStringFormatMainAligned = new System.Drawing.StringFormat();
			ctxStringFormatMainAligned.LineAlignment = System.Drawing.StringAlignment.Center;
			ctxStringFormatMainAligned.Alignment = System.Drawing.StringAlignment.Center;
			ctxStringFormatMainAligned.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
			
			ctxStringFormatMainTransposed = new System.Drawing.StringFormat(ctxStringFormatMainAligned);
			ctxStringFormatMainTransposed.FormatFlags |= System.Drawing.StringFormatFlags.DirectionVertical;
		}
		
		gx.DrawString(
			text,
			cmdPaint.fontText,
			bGrayText?cmdPaint.brushTextDisabled:cmdPaint.brushText,
			r,
			(flags & CommandPaintFlags.Horz) != 0?ctxStringFormatMainAligned:ctxStringFormatMainTransposed);

		if (bSelector) {
			this.DrawSelector(cmds, gx, xClient, yClient, wClient, hClient, bOn, bDisabled);
		}
	}
}

		/// <summary>
		/// The region covers the image plus SelectorBox when a selector is shown. RenderCommand
		/// runs only for interactive collections, before the transparent fill, and CurrentObject is
		/// cleared afterwards.
		/// </summary>
		private void MapCommandRegion(ICommandCollection cmds, IGraphicsEx gx, ICommand cmd, System.Drawing.Rectangle rcImage, bool bSelector, int xClient, int yClient) {
			System.Drawing.Rectangle rc = rcImage;
			if (bSelector) {
				rc.Width += SelectorBox;
			}

			if (cmds.Interactive) {
				gx.RenderCommand(cmd.ID, null, xClient, yClient);
			}

			gx.FillRectangle(Brushes.Transparent, rc);
			gx.CurrentObject = null;
		}

		/// <summary>
		/// Separators measure 3x3. Text items are CY+1 high and as wide as their prefix plus the
		/// truncated text width, where the menu-bar prefix is ListGapText+12 (44 for dx 24 and wImg
		/// 16). Other items take the owner-draw or CX by CY size, minus measureWidthAdjust and 4 in
		/// width.
		/// </summary>
		public void OnMeasureItem(ICommandCollection cmds, MeasureItemCmdEventArgs e, CommandPaintFlags flags, ICommand cmd, int nCmd) {
			if (this.wFont != null) {
				e.font = this.wFont;
			}
			else {
				e.font = commandUi.MenuFont;
			}

			if (cmd == null) {
				e.ItemHeight = 3;
				e.ItemWidth = 3;
				return;
			}

			if ((flags & CommandPaintFlags.Text) != 0) {
				e.ItemHeight = this.CY + 1;

				if ((flags & CommandPaintFlags.MenuBar) != 0) {
					e.ItemWidth = this.ListGapText + 12;
				}
				else {
					e.ItemWidth = this.dx;
				}

				e.ItemWidth += (int) e.Graphics.MeasureString(cmd.Text, e.Font).Width;
				return;
			}

			System.Drawing.Size size;
			if ((cmd.Style & DravoTec.WinForms.CommandStyles.OwnerDraw) != 0) {
				cmds.OnMeasureItem(e);
				size = new System.Drawing.Size(e.ItemWidth, e.ItemHeight);
			}
			else {
				size = new System.Drawing.Size(this.CX, this.CY);
			}

			e.ItemWidth = size.Width - measureWidthAdjust - 4;
			e.ItemHeight = size.Height;
		}

		/// <summary>
		/// Maps a Selected state to On and anything else to Off, narrows non-combo bounds by one
		/// pixel, syncs the shared paint state once, and paints it through Paint with nParam 0.
		/// </summary>
		public void OnDrawItem(ICommandCollection cmds, DrawItemCmdEventArgs e, CommandPaintFlags flags, ICommand cmd, int nCmd) {
			System.Drawing.Rectangle rc = e.Bounds;

			HiliteFlags hilite;
			if ((e.State & DrawItemCmdState.Selected) != 0) {
				hilite = HiliteFlags.On;
			}
			else {
				hilite = HiliteFlags.Off;
			}

			if ((flags & CommandPaintFlags.Combo) == 0) {
				rc.Width -= 1;
			}

			if (defaultCmdPaint.brushBack == null) {
				SyncSystem(true, DravoTec.WinForms.CommandStyles.None);
			}

			Paint(cmds, new GraphicsEx(e.Graphics), ref rc, flags, cmd, hilite, ref defaultCmdPaint, nCmd, 0);
		}

		/// <summary>
		/// Image column plus half an image, e.g. 24 + 16/2 = 32.
		/// </summary>
		public int ListGapText
		{
			get 
			{
				return this.dx + this.wImg/2;
			}
		}

		public System.Drawing.Size SizeFull
		{
			get 
			{
				return new System.Drawing.Size(this.CX, this.CY); 
			}
		}

		public System.Drawing.Size SizeGap
		{
			get 
			{
				return new System.Drawing.Size(defaultGap, defaultGap);
			}
		}

		public int SeparatorGap
		{
			get 
			{
				return GapSep;
			}
		}

		public int SelectorBox
		{
			get 
			{
				return 11;
			}
		}

		private void DrawGlyph(ICommandCollection cmds, IGraphicsEx gx, int xClient, int yClient, int cxClient, int cyClient, bool disabled) {
			this.DrawGlyph(cmds, gx, GlyphKind.Check, xClient, yClient, cxClient, cyClient, disabled);
		}

		/// <summary>
		/// The 7x6 glyph is centered in the given box, e.g. (22-7)/2 = 7 for a 22-wide box. When
		/// disabled, the matrix translation row adds the GrayText components to each channel, so
		/// black glyph pixels come out as GrayText.
		/// </summary>
		private void DrawGlyph(ICommandCollection cmds, IGraphicsEx gx, GlyphKind t, int xClient, int yClient, int cxClient, int cyClient, bool disabled) {
			System.Drawing.Imaging.ImageAttributes attr;
			System.Drawing.Imaging.ColorMatrix matrix;
			System.Drawing.Color c;

			if (this.checkBitmap == null) {
				this.checkBitmap = new System.Drawing.Bitmap(typeof(DravoTec.WinForms.Chart), "Res.Check.png");
			}

			if (disabled) {
				attr = new System.Drawing.Imaging.ImageAttributes();
				matrix = new System.Drawing.Imaging.ColorMatrix();
				c = SystemColors.GrayText;
				matrix.Matrix40 = c.R/255.0F;
				matrix.Matrix41 = c.G/255.0F;
				matrix.Matrix42 = c.B/255.0F;
				attr.SetColorMatrix(matrix, System.Drawing.Imaging.ColorMatrixFlag.Default, System.Drawing.Imaging.ColorAdjustType.Bitmap);
				gx.DrawImage(
					this.checkBitmap,
					new System.Drawing.Rectangle(xClient + (cxClient-7)/2, yClient + (cyClient - 6)/2, 7, 6),
					7*(int) t, 0, 7, 6, GraphicsUnit.Pixel, attr
					);
				attr.Dispose();
			}
			else {
				gx.DrawImage(
					this.checkBitmap,
					xClient + (cxClient-7)/2, yClient + (cyClient - 6)/2,
					new System.Drawing.Rectangle(7*(int) t, 0, 7, 6)
					);
			}
		}

		/// <summary>
		/// Blends from colorBg to colorMax. When colorMin is set, three stops at 0, 0.5 and 1 run
		/// from bg through min to max. The caller disposes the brush.
		/// </summary>
		private Brush MakeBrush(bool vertical, int xClient, int yClient, int wClient, int hClient, Color colorBg, Color colorMin, Color colorMax) {
			System.Drawing.Drawing2D.LinearGradientBrush b;

			System.Drawing.Rectangle rcFill = new System.Drawing.Rectangle(xClient, yClient, wClient, hClient);

			System.Drawing.Drawing2D.LinearGradientMode gradientMode;
			if (vertical) {
				gradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			}
			else {
				gradientMode = System.Drawing.Drawing2D.LinearGradientMode.Horizontal;
			}
			b = new System.Drawing.Drawing2D.LinearGradientBrush(rcFill, colorBg, colorMax, gradientMode);

			if (!colorMin.IsEmpty) {
				System.Drawing.Drawing2D.ColorBlend gblend = new System.Drawing.Drawing2D.ColorBlend(3);
				gblend.Colors = new Color[] { colorBg, colorMin, colorMax };
				gblend.Positions = new float[] { 0.0f, 0.5f, 1.0f };

				b.InterpolationColors = gblend;
			}
			return b;
		}

		/// <summary>
		/// Classic mode uses preset brushes: checked when not hot, hilite when hot, pressed when
		/// hot and pushed. Other themes choose colors with pressed first, then hot, then checked,
		/// and use a vertical gradient only when a max color exists. Combos get no border.
		/// </summary>
		private void FillItem(IGraphicsEx gx, int xClient, int yClient, int cxClient, int cyClient, bool bOn, bool bPressed, bool bChecked, bool bCombo) {
			System.Drawing.Brush brush;
			bool fDispose = false;

			if (this.mode == VisualTheme.Classic) {
				if (!bOn) {
					brush = this.brushChecked;
				}
				else if (!bPressed) {
					brush = this.brushHilite;
				}
				else {
					brush = this.brushPressed;
				}
			}
			else {
				Color colorBg, colorMinimum, colorMaximum;

				if (bPressed) {
					colorBg = this.colorPressed;
					colorMinimum = this.colorPressedMin;
					colorMaximum = this.colorPressedMax;
				}
				else if (bOn) {
					colorBg = this.colorHilite;
					colorMinimum = this.colorHiliteMin;
					colorMaximum = this.colorHiliteMax;
				}
				else {
					colorBg = this.colorChecked;
					colorMinimum = Color.Empty;
					colorMaximum = Color.Empty;
				}

				fDispose = true;
				if (!colorMaximum.IsEmpty) {
					brush = this.MakeBrush(true, xClient, yClient, cxClient, cyClient, colorBg, colorMinimum, colorMaximum);
				}
				else {
					brush = new SolidBrush(colorBg);
				}
			}

			gx.FillRectangle(brush, xClient, yClient, cxClient, cyClient);

			if (!bCombo) {
				gx.DrawRectangle(this.penBorder, xClient, yClient, cxClient, cyClient);
			}

			if (fDispose) {
				brush.Dispose();
			}
		}

		/// <summary>
		/// Renders the full strip width by hImg through the given attributes into a new bitmap that
		/// the caller owns.
		/// </summary>
		Bitmap NewBitmap(Image _img, ImageAttributes f) {
			int w = this.dibDown.Size.Width;
			Rectangle bl = new Rectangle(0, 0, w, this.hImg);
			Bitmap temp = new Bitmap(w, this.hImg);
			Graphics g = Graphics.FromImage(temp);

			g.DrawImage(_img, bl, 0, 0, w, this.hImg, GraphicsUnit.Pixel, f);
			g.Dispose();

			return temp;
		}

		/// <summary>
		/// Replaces the remap table of destination with a single old-to-new color mapping.
		/// </summary>
		void SetRemapColor(ImageAttributes destination, Color oldColor, Color newColor) {
			ColorMap[] _attr = new ColorMap[1];

			_attr[0] = new ColorMap();

			_attr[0].OldColor = oldColor;
			_attr[0].NewColor = newColor;

			destination.SetRemapTable(_attr);
		}

		/// <summary>
		/// Without the XP style flag, Highlighted is drawn as Normal. Disabled images turn gray
		/// with luminance weights and half alpha, so pure red becomes 0.3 gray at 50% opacity.
		/// Highlighted draws at 75% alpha and then lays the color-keyed cached copy over it using
		/// the plain attributes in slot 0.
		/// </summary>
		private void DrawImage(IGraphicsEx gx, ref Rectangle rect, int xSrc, ImageState imageState) {

			if (imageState == ImageState.Highlighted && (this.style & CommandPaintStyle.XP) == 0) {
				imageState = ImageState.Normal;
			}

			ImageAttributes attr = this.attrs[(int) imageState];
			if (attr == null) {
				ColorMatrix matrix = null;
				attr = new ImageAttributes();

				switch (imageState) {
					case ImageState.Highlighted:
						matrix = new ColorMatrix();
						matrix.Matrix00 = 1;
						matrix.Matrix11 = 1;
						matrix.Matrix22 = 1;
						matrix.Matrix33 = 0.75f;
						matrix.Matrix44 = 1;
						break;

					case ImageState.Disabled:
						matrix = new ColorMatrix(new float[][] {
							new float[] { 0.3f, 0.3f, 0.3f, 0, 0 },
							new float[] { 0.59f, 0.59f, 0.59f, 0, 0 },
							new float[] { 0.11f, 0.11f, 0.11f, 0, 0 },
							new float[] { 0, 0, 0, 1, 0, 0 },
							new float[] { 0, 0, 0, 0, 1, 0 },
							new float[] { 0, 0, 0, 0, 0, 1 }
						});
						matrix.Matrix33 = 0.5f;
						break;
				}

				if (matrix != null) {
					attr.SetColorMatrix(matrix, System.Drawing.Imaging.ColorMatrixFlag.Default, System.Drawing.Imaging.ColorAdjustType.Bitmap);

					// Slot 0 is filled here so that the highlight overlay has attributes even
					// before a Normal image has been drawn.
					if (this.attrs[0] == null) {
						this.attrs[0] = new ImageAttributes();
					}
				}

				this.attrs[(int) imageState] = attr;
			}

			gx.DrawImage(this.dibDown, rect, xSrc, 0, this.wImg, this.hImg, GraphicsUnit.Pixel, attr);

			if (imageState == ImageState.Highlighted) {
				if (this.cacheBitmapHighlight == null) {
					ImageAttributes keyAttr = new ImageAttributes();
					// Pixels whose components fall inside this key range become transparent in the
					// cached copy.
					keyAttr.SetColorKey(Color.Black, Color.FromArgb(255, 255, 248));
					this.cacheBitmapHighlight = this.NewBitmap(this.dibDown, keyAttr);
					keyAttr.Dispose();
				}

				gx.DrawImage(this.cacheBitmapHighlight, rect, xSrc, 0, this.wImg, this.hImg, GraphicsUnit.Pixel, this.attrs[0]);
			}
		}

		/// <summary>
		/// Blends toward white by shade: 255 keeps the color and 0 gives white; R 100 with shade
		/// 128 gives 50 + 127 = 177. The result is fully opaque.
		/// </summary>
		private static Color LightenColor(Color color, int shade) {
			return Color.FromArgb(color.R * shade / 255 + 255 - shade, color.G * shade / 255 + 255 - shade, color.B * shade / 255 + 255 - shade);
		}

		private SolidBrush MakeLightBrush(Color color, int shade) {
			return new SolidBrush(LightenColor(color, shade));
		}

		/// <summary>
		/// Returns the same RGB values with alpha forced to fully opaque.
		/// </summary>
		private Color NoClrs(Color colorList) {

			int red = colorList.R;
			int green = colorList.G;
			int blue = colorList.B;

			return Color.FromArgb(red, green, blue);
		}

		/// <summary>
		/// The numeric values index the attrs array.
		/// </summary>
		private enum ImageState {
			Normal,
			Highlighted,
			Disabled,
			Pressed
		}
	}
}
