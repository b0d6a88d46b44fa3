/*
 * Presents a chart's general settings (axes style, stacking, smoothing, background, plot-area and
 * palette colors, 3D and rotation options) and writes them back to the chart. Bind stores the
 * chart, the controls are built on first display, ConfigureControls loads the chart's current
 * values into them, and Refresh copies the control values back and repaints. Rotation can be set
 * with the two up-downs or by dragging a ball sprite on a virtual sphere in the picture box.
 * PictureBox_MouseMove maps a pointer position to angles and InitPictureBox maps angles back to a
 * ball position. The angles are kept in the rotateX and rotateY fields.
 */
using System;
using System.Globalization;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Resources;
using System.Windows.Forms;
using System.Security;

namespace DravoTec.WinForms.Internal.UI {
#region class ChartSettingsPanel
	internal sealed class ChartSettingsPanel: AxisPageBase {
		// ----- variables
		ResourceSet rs;		
		/// <summary>
		/// Target chart, set in Bind; every other member reads and writes settings through it.
		/// </summary>
		DravoTec.WinForms.Chart chart;
		/// <summary>
		/// The same chart object seen through IAmbient, used for string lookups and palette colors.
		/// </summary>
		IAmbient ambient;

		GroupBox groupColors;
		Label lbGrid, lbAxes, lbStacked, lbInsideColor, lbBackColor, lbPalette;	
		ComboBox cbGrid;	
		CommandComboBox axesBox;
		Label lbRotateX, lbRotateY;	
		CommandComboBox stackedBox;	
		CheckBox check3D, checkCluster, checkRotated;	
		CommandPickerControl cbBackColor, cbInsideColor;
		// ----- Palette
		ComboBox cbPalette;
		// ----- Rotate
		NumericUpDown udXAngle, udYAngle;
		PictureBox pictureRotate;
		// ----- smooth
		CheckBox checkSmooth;

		/// <summary>
		/// Radius in pixels of the virtual sphere that both the drag mapping and InitPictureBox
		/// use.
		/// </summary>
		private int rotateSize = 55;
		private int rotateX, rotateY;
		/// <summary>
		/// Side length of one ball frame, taken from the sprite's height.
		/// </summary>
		int pictRotateSize;
		Bitmap bmp;
		/// <summary>
		/// Center of the ball sprite in picture-box coordinates, computed by InitPictureBox from
		/// the angles.
		/// </summary>
		Point lastPoint;
		// ------
		bool mousePressed;
		GroupBox groupEffects, group3D;
		// ------
		public ChartSettingsPanel(ResourceSet rs) {
			this.rs = rs;
			lastPoint = new Point();
			mousePressed = false;
		}
		public override void Bind(object context, IUIObject parent, ControlFactory factory) {
			// The context must be a Chart, or the cast throws.
			chart = (DravoTec.WinForms.Chart)context;
			ambient = chart;
			Text = ambient.GetStringFromTable("General");
		}
		public override bool IsValid() {
			return true;
		}
		// ----------
		protected override void OnVisibleChanged(EventArgs ev) {
			if (!Visible)
				return;
			// Controls are built lazily on the first show; once CreateControls has added the group
			// boxes, later shows skip it.
			if (Controls.Count == 0) {
				CreateControls();
			}
		}
		// ======= private
		void CreateControls() {
			SuspendLayout();
			ResourceFormLoader loader = new ResourceFormLoader(rs, typeof(ChartSettingsPanel));
			CommandCollection commands = chart.Commands;
			// ----- controls
			lbGrid = ControlFactory.CreateLabel(loader, "lbGrid");
			cbGrid = ControlFactory.CreateComboBox(loader, "cbGrid");
			axesBox = ControlFactory.CreateCommandComboBox(loader, "cbAxes", commands, -1, 64, -1);
			lbAxes = ControlFactory.CreateLabel(loader, "lbAxes");
			stackedBox = ControlFactory.CreateCommandComboBox(loader, "cbStacked", commands, -1, 61, -1);
			lbStacked = ControlFactory.CreateLabel(loader, "lbStacked");
			checkCluster = ControlFactory.CreateCheckBox(loader, "checkCluster");
			check3D = ControlFactory.CreateCheckBox(loader, "check3D");
			checkRotated = ControlFactory.CreateCheckBox(loader, "checkRotated");
			lbInsideColor = ControlFactory.CreateLabel(loader, "lbInsideColor");
			cbBackColor = ControlFactory.CreateCommandPicker(loader, "cbBackColor", commands, 19, chart.BackColor.ToArgb());
			lbBackColor = ControlFactory.CreateLabel(loader, "lbBackColor");
			cbInsideColor = ControlFactory.CreateCommandPicker(loader, "cbInsideColor", commands, 19, chart.PlotAreaColor.ToArgb());
			// Palette
			lbPalette = ControlFactory.CreateLabel(loader, "lbPalette");
			cbPalette = ControlFactory.CreateComboBox(loader, "cbPalette");
			// rotate			
			lbRotateX = ControlFactory.CreateLabel(loader, "lbXAngle");
			udXAngle = ControlFactory.CreateUpDown(loader, "udXAngle");
			lbRotateY = ControlFactory.CreateLabel(loader, "lbYAngle");
			udYAngle = ControlFactory.CreateUpDown(loader, "udYAngle");
			pictureRotate = ControlFactory.CreatePictureBox(loader, "pictureRotate");
			// smooth
			checkSmooth = ControlFactory.CreateCheckBox(loader, "checkSmooth");
			// ====== set
			udXAngle.Increment = new Decimal(5);
			udXAngle.Maximum = new Decimal(90);
			udXAngle.Minimum = new Decimal(-90);
			udYAngle.Increment = new Decimal(5);
			udYAngle.Maximum = new Decimal(180);
			udYAngle.Minimum = new Decimal(-180);
			// ------ images
			pictureRotate.Image = DravoTec.WinForms.Chart.LoadBitmap("Rotate.png", true);
			((Bitmap)pictureRotate.Image).MakeTransparent(Color.Magenta);
			// The sprite sheet holds the ball frames side by side; its height gives the frame
			// size.
			bmp = (Bitmap)DravoTec.WinForms.Chart.LoadBitmap("RotateBalls.png", true);
			bmp.MakeTransparent(Color.Magenta);
			pictRotateSize = bmp.Height;
			// ------ group boxes
			groupEffects = ControlFactory.CreateGroupBox(loader, "groupEffects", new Control[] { axesBox, lbAxes, stackedBox, lbStacked, checkSmooth });
			groupColors = ControlFactory.CreateGroupBox(loader, "groupColors", new Control[] { lbBackColor, cbBackColor, lbInsideColor, cbInsideColor, lbPalette, cbPalette });
			group3D = ControlFactory.CreateGroupBox(loader, "group3D", new Control[] { checkCluster, check3D, checkRotated, lbRotateX, udXAngle, lbRotateY, udYAngle, pictureRotate });
			// ----- action handlers
			cbPalette.DrawMode = DrawMode.OwnerDrawFixed;
			cbPalette.DrawItem += new DrawItemEventHandler(PaletteSelector_DrawItem);
			// Both ValueChanged and LostFocus recompute the angle and move the ball. Programmatic
			// Value changes made while dragging also pass through here.
			udXAngle.ValueChanged += new EventHandler(UpDown_XValueChanged);
			udXAngle.LostFocus += new EventHandler(UpDown_XValueChanged);
			udYAngle.ValueChanged += new EventHandler(UpDown_YValueChanged);
			udYAngle.LostFocus += new EventHandler(UpDown_YValueChanged);
			pictureRotate.MouseDown += new MouseEventHandler(PictureBox_MouseDown);
			pictureRotate.MouseUp += new MouseEventHandler(PictureBox_MouseUp);
			pictureRotate.MouseMove += new MouseEventHandler(PictureBox_MouseMove);
			pictureRotate.Paint += new PaintEventHandler(pictureRotate_Paint);
			// Either checkbox changing re-evaluates which 3D and rotation controls are enabled.
			check3D.CheckedChanged += new EventHandler(Check3D_CheckedChanged);
			checkRotated.CheckedChanged += new EventHandler(Check3D_CheckedChanged);
			// ------- off
			Controls.AddRange(new Control[] {
													   groupColors, groupEffects, group3D
												   });
			Size = new Size(376, 222);
			TabIndex = 0;
			// -------
			ConfigureControls();
			ResumeLayout(false);
		}		
		/// <summary>
		/// Reads the controls built by CreateControls, so the panel must have been shown before
		/// this is called.
		/// </summary>
		public override void Refresh() {
			bool use3D = check3D.Checked;
			Stacked stacked = (Stacked)stackedBox.SelectedIndex;
			// The stacking mode is assigned only when it differs from the chart's current value.
			if (chart.AllSeries.Stacked != stacked) {
				chart.AllSeries.Stacked = stacked;
			}
			chart.AxesStyle = (AxesStyle)axesBox.SelectedIndex;
			Attributes3D view = chart.View3D;
			view.Cluster = checkCluster.Checked;
			view.AngleX = rotateX;
			view.AngleY = rotateY;
			view.Rotated = checkRotated.Checked;
			view.Enabled = use3D;
			// An indeterminate smoothing checkbox leaves the chart's antialiasing unchanged.
			if (checkSmooth.CheckState != CheckState.Indeterminate)
				chart.Antialiasing = checkSmooth.Checked;
			// ------ colors
			if (cbPalette.SelectedIndex != -1) {
				int index = cbPalette.SelectedIndex;
				chart.Palette = ((IContainerX)chart).PaletteNames[index];
			}	
			// SelectedId of -1 means no color was picked, so the current color stays.
			int colorIndex = cbBackColor.SelectedId;
			if (colorIndex != -1) {
				chart.BackColor = ambient.GetPaletteColor(colorIndex);
			}
			colorIndex = cbInsideColor.SelectedId;
			if (colorIndex != -1) {
				chart.PlotAreaColor = ambient.GetPaletteColor(colorIndex);
			}
			chart.Repaint(RepaintFlags.Settings);
		}
		void ConfigureControls() {
			// ----- gui constraints
			checkCluster.Enabled = ((chart.AllSeries.TypeProp & (GalleryProp.MustCluster | GalleryProp.NoCluster)) == 0);
			// -------
			Attributes3D view3D = chart.View3D;
			check3D.Checked = view3D.Enabled;
			checkCluster.Checked = view3D.Cluster;
			checkRotated.Checked = view3D.Rotated;
			rotateX = view3D.AngleX;
			rotateY = view3D.AngleY;
			stackedBox.SelectedIndex = (int)chart.AllSeries.Stacked;
			axesBox.SelectedIndex = (int)chart.AxesStyle;
			checkSmooth.Checked = chart.Antialiasing;
			// ------
			if (rotateX > 180)
				rotateX -= 360;
			if (rotateY > 180)
				rotateY -= 360;
			udXAngle.Value = rotateX;
			udYAngle.Value = rotateY;
			InitPictureBox();
			// ----
			ComboBox.ObjectCollection paletteItems = cbPalette.Items;
			string[] paletteNames = ((IContainerX)chart).PaletteNames;
			string name = chart.Palette;
			if (paletteNames == null)
				cbPalette.Enabled = false;
			else {
				// Each item shows only the text after the last dot, for example "Ns.Default" shows
				// as "Default". The item whose full name equals the chart's current palette is
				// selected, and if none matches, the selection stays at -1.
				for (int p = 0; p < paletteNames.Length; p ++) {
					string paletteName = paletteNames[p];
					string itemName = paletteName;
					int endIndex = paletteName.LastIndexOf('.');
					if (endIndex != -1)
						itemName = paletteName.Substring(endIndex + 1);
					int itemIndex = paletteItems.Add(itemName);
					if (paletteName == name)
						cbPalette.SelectedIndex = itemIndex;
				}
			}
			// ---------
			ConfigureDependentControls();
		}
		void ConfigureDependentControls() {
			bool enabled3D = check3D.Checked;
			// The 3D checkbox is enabled only when the chart allows View3D changes and the gallery
			// type lacks No3D. Rotation also needs the Rotate permission, no No3DView flag and 3D
			// checked, and the ball and angle inputs additionally need the rotation box checked.
			check3D.Enabled = chart.IsChangeAllowed(AllowChanges.View3D) && ((chart.AllSeries.TypeProp & GalleryProp.No3D) == 0);

			// ----- rotate
			bool ok = chart.IsChangeAllowed(AllowChanges.Rotate) && ((chart.AllSeries.TypeProp & (GalleryProp.No3D | GalleryProp.No3DView)) == 0);
			checkRotated.Enabled = enabled3D ? ok : false;
			// ------ misc
			bool enabled = (ok && enabled3D) ? checkRotated.Checked : false;
			pictureRotate.Enabled = enabled;
			udXAngle.Enabled = enabled;
			udYAngle.Enabled = enabled;
		}
		// -----
		void PaletteSelector_DrawItem(object sender, DrawItemEventArgs e) {
			string s = null;

			// A negative index is the edit portion drawn with no item, which shows the chart's
			// current palette.
			if (e.Index < 0) {
				s = chart.Palette;
			} else {
				s = ((IContainerX)chart).PaletteNames[e.Index];
			}
			if (s != null)
				DrawingHelpers.DrawLegendItem(e.Graphics, e.Bounds, s, ((e.State & DrawItemState.Selected) != 0));
		}
		void UpDown_XValueChanged(object sender, EventArgs e) {
			// Fractional values typed into the box are rounded by Convert (ties to even).
			rotateX = Convert.ToInt16(udXAngle.Value, CultureInfo.CurrentCulture);
			// ------
			InitPictureBox();		
			pictureRotate.Invalidate();
		}
		void UpDown_YValueChanged(object sender, EventArgs e) {
			rotateY = Convert.ToInt16(udYAngle.Value, CultureInfo.CurrentCulture);
			// ------
			InitPictureBox();
			pictureRotate.Invalidate();
		}
		void Check3D_CheckedChanged(object sender, EventArgs e) {
			ConfigureDependentControls();
		}
		void PictureBox_MouseDown(object sender, MouseEventArgs e) {
			// A drag starts only when the press lands inside the square covered by the ball
			// sprite.
			Rectangle rect = new Rectangle(lastPoint.X - pictRotateSize / 2, lastPoint.Y - pictRotateSize / 2, pictRotateSize, pictRotateSize);
			if (rect.Contains(e.X, e.Y)) {
				mousePressed = true;
				// A SecurityException from taking capture is swallowed, so dragging still works,
				// but without mouse capture.
				try {
					pictureRotate.Capture = true;
				} catch (SecurityException) {
				}
			}
		}
		void PictureBox_MouseUp(object sender, MouseEventArgs e) {
			mousePressed = false;
			try {
				pictureRotate.Capture = false;
			} catch (SecurityException) {
			}
		}
		/// <summary>
		/// Treats the pointer as a point on a sphere of radius rotateSize centered in the box, with
		/// depth YProj = sqrt(r² − x² − z²). At the center, YProj is 55, which gives acos(1) = 0
		/// and 90 − asin(1) = 0, so both angles are 0. At (w+55, h), YProj is 0, which gives X = 0
		/// and Y = 90.
		/// </summary>
		void PictureBox_MouseMove(object sender, MouseEventArgs e) {
			double XProj, YProj, squaredRadius;
			double XdansPlan, YdansPlan, ZdansPlan;
			double zDansPlan;
			
			int w, h;
			double thetaRelY;
			double thetaRelX;
			
			if (mousePressed) {
				w = pictureRotate.Width / 2;
				h = pictureRotate.Height / 2;
				
				XdansPlan = e.X - w;
				ZdansPlan = h - e.Y;
				XProj = XdansPlan * XdansPlan;
				// ZdansPlan now holds the squared vertical offset, not the offset.
				ZdansPlan *= ZdansPlan;
				squaredRadius = rotateSize * rotateSize;
				// Pointer positions outside the sphere's disc leave the angles unchanged.
				if (XProj + ZdansPlan > squaredRadius) {
				} else {
					YProj = System.Math.Sqrt(squaredRadius - XProj - ZdansPlan);
					YdansPlan = YProj * YProj;
					zDansPlan = System.Math.Sqrt(YdansPlan + ZdansPlan);
					XdansPlan = System.Math.Sqrt(YdansPlan + XProj);
					
					if (zDansPlan != 0) {
						// YProj never exceeds zDansPlan, so the ratio is in [0,1] and rotateX
						// lands in 0..90 before the sign is applied.
						thetaRelY = System.Math.Acos(YProj / zDansPlan);
						rotateX = (int)System.Math.Round(GeometryUtils.ToDegrees(thetaRelY));
					} else {
						rotateX = 0;
					}
					if (XdansPlan != 0) {
						thetaRelX = System.Math.Asin(YProj / XdansPlan);
						rotateY = 90 - (int)System.Math.Round(GeometryUtils.ToDegrees(thetaRelX));
					} else {
						rotateY = 0;
					}
					// With Shift held, the Y angle is mirrored onto the back hemisphere (90..180).
					// Pointer left of or below center then flips the sign, so Y covers -180..180
					// and X covers -90..90.
					if ((ModifierKeys & Keys.Shift) != 0)
						rotateY = 180 - rotateY;
					if (e.X < w) {
						rotateY = - rotateY;
					}
					if (e.Y > h) {
						rotateX = - rotateX;
					}
					if (rotateX > 180)
						rotateX -= 360;
					if (rotateY > 180)
						rotateY -= 360;
					// Writing the up-downs raises ValueChanged, which re-derives the fields and
					// moves the ball to match.
					udXAngle.Value = rotateX;
					udYAngle.Value = rotateY;
				}
			}
		}
		void pictureRotate_Paint(object sender, PaintEventArgs e) {
			Rectangle destRect;

			// Nothing is drawn while rotation editing is disabled.
			if (! pictureRotate.Enabled)
				return;
			// Angles past ±90 select the second frame, offset by one frame width, as the source
			// region of the sprite sheet.
			if ((rotateY > 90) || (rotateY < -90))
				destRect = new Rectangle(pictRotateSize, 0, pictRotateSize, pictRotateSize);
			else
				destRect = new Rectangle(0, 0, pictRotateSize, pictRotateSize);
			e.Graphics.DrawImage(bmp, lastPoint.X - pictRotateSize / 2, lastPoint.Y - pictRotateSize / 2, destRect, GraphicsUnit.Pixel);
		}
		void InitPictureBox() {
			int XCentre, YCentre, XProj, YProj;
			double thetaYRad, thetaXRad, squaredRadius, hypotenuse, cosTheta;

			// Inverse of the drag mapping: it projects the angles onto the sphere to get the
			// ball's offset from center. At X = 0 and Y = 0, cosTheta² ≈ 0, so the offset is
			// (0,0). At Y = 90, cosTheta² = 1, which gives ProjSquareRoot = 3025 and an X offset
			// of 55, matching the drag trace.
			thetaYRad = System.Math.Sin(GeometryUtils.ToRadians(rotateX));
			thetaXRad = System.Math.Cos(GeometryUtils.ToRadians(rotateX));
			cosTheta = System.Math.Cos(GeometryUtils.ToRadians(90 - rotateY));
			squaredRadius = rotateSize * rotateSize;
			cosTheta *= cosTheta;
			double denominator = (1 - thetaYRad * thetaYRad * cosTheta);

			double ProjSquareRoot;
			// A zero denominator falls back to the full radius instead of dividing.
			if (denominator != 0)
				ProjSquareRoot = System.Math.Abs(squaredRadius * cosTheta * thetaXRad * thetaXRad / denominator);
			else
				ProjSquareRoot = squaredRadius;

			hypotenuse = System.Math.Abs((squaredRadius - ProjSquareRoot) * thetaYRad * thetaYRad);
			XProj = (int)System.Math.Sqrt(ProjSquareRoot);
			YProj = (int)System.Math.Sqrt(hypotenuse);

			// The square roots lose the sign, so it is restored from the angles; screen Y grows
			// downward, hence the subtraction below.
			if (rotateX < 0)
				YProj = -YProj;
			if (rotateY < 0)
				XProj = -XProj;
			XCentre = pictureRotate.Width / 2;
			YCentre = pictureRotate.Height / 2;
			lastPoint.X = XCentre + XProj;
			lastPoint.Y = YCentre - YProj;
		}
	}
#endregion
}
