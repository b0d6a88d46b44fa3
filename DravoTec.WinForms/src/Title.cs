namespace DravoTec.WinForms
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// A text drawn along one side of the chart, of a pane or of an axis. Titles docked left or
	/// right are drawn rotated.
	/// </summary>
	[DefaultProperty("Text"), TypeConverter(typeof(ExpandableObjectConverter))]
	public class Title : IPersistable, IRequiresAmbient, IUIObject, IDisposable
	{
		/// <summary>Pixels left free between the text and the side facing the plot.</summary>
		const int Gap = 2;

		IAmbient ambient;
		string text;
		AmbientFont font;
		AmbientColor textColor;
		StringAlignment alignment;
		StringAlignment alignmentDefault;
		StringAlignment lineAlignment;
		DockArea dock;
		TitleFlags flags;
		bool richText;
		Padding margin;
		int offset;
		Rectangle bounds;

		public Title()
		{
			textColor = new AmbientColor(ElementColor.Text);
			alignment = alignmentDefault = StringAlignment.Center;
			lineAlignment = StringAlignment.Center;
			dock = DefaultDock;
			flags = TitleFlags.AutoDock;
			UpdateMargin();
		}

		public Title(string text) : this()
		{
			this.text = text;
		}

		/// <summary>
		/// The side a new title docks to.
		/// </summary>
		protected virtual DockArea DefaultDock
		{
			get { return DockArea.Bottom; }
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			this.ambient = ambient;
		}

		void IDisposable.Dispose()
		{
			font.Dispose();
		}

		void IPersistable.Serialize(bool saving, IPersistBase persist)
		{
			persist.Serialize("Text", ref text);
			font.Serialize("Font", saving, persist);
			textColor.Serialize("TextColor", saving, persist);
			alignment = (StringAlignment) persist.Serialize("Alignment", alignment, alignmentDefault);
			lineAlignment = (StringAlignment) persist.Serialize("LineAlignment", lineAlignment, StringAlignment.Center);
			dock = (DockArea) persist.Serialize("Dock", dock, DefaultDock);
			flags = (TitleFlags) persist.Serialize("Flags", flags, TitleFlags.AutoDock);
			persist.Serialize("RichText", ref richText, false);
			if (!saving)
				UpdateMargin();
		}

		protected void Repaint()
		{
			if (ambient != null)
				ambient.Repaint(RepaintFlags.TitleChanged | RepaintFlags.Layout);
		}

		/// <summary>
		/// Leaves the gap on the side of the title that faces the plot.
		/// </summary>
		protected void UpdateMargin()
		{
			switch (dock)
			{
				case DockArea.Left:
					margin = new Padding(0, 0, Gap, 0);
					break;
				case DockArea.Right:
					margin = new Padding(Gap, 0, 0, 0);
					break;
				case DockArea.Top:
					margin = new Padding(0, 0, 0, Gap);
					break;
				default:
					margin = new Padding(0, Gap, 0, 0);
					break;
			}
			Repaint();
		}

		internal TitleFlags Flags
		{
			get { return flags; }
			set { flags = value; }
		}

		bool IsVertical
		{
			get { return dock == DockArea.Left || dock == DockArea.Right; }
		}

		/// <summary>The text of the title; null or empty draws nothing.</summary>
		[DefaultValue(null), NotifyParentProperty(true)]
		public string Text
		{
			get { return text; }
			set
			{
				text = value;
				Repaint();
			}
		}

		/// <summary>Whether the text holds rich-text markup.</summary>
		[DefaultValue(false), NotifyParentProperty(true)]
		public bool RichText
		{
			get { return richText; }
			set
			{
				richText = value;
				Repaint();
			}
		}

		[NotifyParentProperty(true)]
		public Font Font
		{
			get { return font.Get(ambient); }
			set
			{
				font.Set(value);
				Repaint();
			}
		}

		[NotifyParentProperty(true)]
		public Color TextColor
		{
			get { return textColor.Get(ambient); }
			set
			{
				textColor.Set(value);
				Repaint();
			}
		}

		/// <summary>Alignment of the text along its side.</summary>
		[NotifyParentProperty(true)]
		public StringAlignment Alignment
		{
			get { return alignment; }
			set
			{
				alignment = value;
				Repaint();
			}
		}

		/// <summary>The alignment the title returns to when reset.</summary>
		internal StringAlignment AlignmentDefault
		{
			get { return alignmentDefault; }
			set { alignmentDefault = value; }
		}

		public bool ShouldSerializeAlignment()
		{
			return alignment != alignmentDefault;
		}

		public void ResetAlignment()
		{
			Alignment = alignmentDefault;
		}

		/// <summary>Alignment of the text across its side.</summary>
		[DefaultValue(StringAlignment.Center), NotifyParentProperty(true)]
		public StringAlignment LineAlignment
		{
			get { return lineAlignment; }
			set
			{
				lineAlignment = value;
				Repaint();
			}
		}

		/// <summary>The side the title is docked to. Setting it stops automatic docking.</summary>
		[NotifyParentProperty(true)]
		public DockArea Dock
		{
			get { return dock; }
			set
			{
				dock = value;
				flags &= ~TitleFlags.AutoDock;
				UpdateMargin();
			}
		}

		/// <summary>
		/// Thickness of the title across its side, 0 without text.
		/// </summary>
		internal int GetHeight(IGraphicsEx gx)
		{
			if (string.IsNullOrEmpty(text))
				return 0;
			Size size = Measure(gx);
			return (IsVertical ? size.Width : size.Height) + margin.Horizontal + margin.Vertical;
		}

		/// <summary>
		/// Size of the text as drawn, rotated for vertical titles.
		/// </summary>
		Size Measure(IGraphicsEx gx)
		{
			string plain = richText ? DrawText.RichTextToPlainText(text) : text;
			SizeF size = gx != null ? gx.MeasureString(plain, Font) : TextRenderer.MeasureText(plain, Font);
			Size result = new Size((int) Math.Ceiling(size.Width), (int) Math.Ceiling(size.Height));
			return IsVertical ? new Size(result.Height, result.Width) : result;
		}

		/// <summary>
		/// Reserves room for the title on its side of <paramref name="insets"/>, whose X, Y, Width
		/// and Height are the left, top, right and bottom insets. <paramref name="width"/> keeps
		/// the widest title along its side.
		/// </summary>
		internal void Layout(IGraphicsEx gx, RepaintFlags repaintFlags, ref Rectangle insets, ref int width)
		{
			int height = GetHeight(gx);
			if (height == 0)
				return;
			switch (dock)
			{
				case DockArea.Left:
					offset = insets.X;
					insets.X += height;
					break;
				case DockArea.Right:
					offset = insets.Width;
					insets.Width += height;
					break;
				case DockArea.Top:
					offset = insets.Y;
					insets.Y += height;
					break;
				default:
					offset = insets.Height;
					insets.Height += height;
					break;
			}
			Size size = Measure(gx);
			width = Math.Max(width, IsVertical ? size.Height : size.Width);
		}

		/// <summary>
		/// Draws the title in <paramref name="rect"/>, or, when it is empty, in its slice of the
		/// strip on its side of <paramref name="strips"/> (left, top, right, bottom). With
		/// <paramref name="fit"/> the rectangle is narrowed to the room the title takes.
		/// </summary>
		internal void Paint(SeriesMarkPainter painter, Rectangle[] strips, ref Rectangle rect, bool fit, HighlightState state)
		{
			if (string.IsNullOrEmpty(text))
				return;
			IGraphicsEx gx = painter.m_gx;
			int height = GetHeight(gx);
			Rectangle r = rect;
			if (r.IsEmpty && strips != null)
			{
				Rectangle strip = strips[(int) dock];
				switch (dock)
				{
					case DockArea.Left:
						r = new Rectangle(strip.Left + offset, strip.Top, height, strip.Height);
						break;
					case DockArea.Right:
						r = new Rectangle(strip.Right - offset - height, strip.Top, height, strip.Height);
						break;
					case DockArea.Top:
						r = new Rectangle(strip.Left, strip.Top + offset, strip.Width, height);
						break;
					default:
						r = new Rectangle(strip.Left, strip.Bottom - offset - height, strip.Width, height);
						break;
				}
			}
			if (fit)
			{
				if (IsVertical)
					r.Width = Math.Min(r.Width, height);
				else
					r.Height = Math.Min(r.Height, height);
				rect = r;
			}
			bounds = r;
			if (painter.m_bDetecting)
			{
				gx.FillRectangle(Brushes.Black, r);
				return;
			}
			Rectangle textRect = new Rectangle(r.X + margin.Left, r.Y + margin.Top, r.Width - margin.Horizontal, r.Height - margin.Vertical);
			Color color = TextColor;
			if (state == HighlightState.Dimmed)
				color = painter.DimmedColor(color);
			int escapement = dock == DockArea.Left ? 900 : dock == DockArea.Right ? 2700 : 0;
			DrawTextStyles styles = DrawTextStyles.SingleLine | (richText ? DrawTextStyles.RichText : DrawTextStyles.None);
			using (DrawText drawText = new DrawText(color, alignment, lineAlignment, styles, escapement, escapement, escapement != 0))
				drawText.DrawString(gx, Font, text, ref textRect);
		}

		/// <summary>
		/// Lets the user type a new text in a box over the title.
		/// </summary>
		public void BeginEdit()
		{
			IContainerX container = ambient as IContainerX;
			Control host = container == null ? null : container.Window as Control;
			if (host == null || bounds.IsEmpty)
				return;
			TextBox box = new TextBox();
			box.Bounds = bounds;
			box.Font = Font;
			box.Text = text;
			box.KeyDown += delegate(object sender, KeyEventArgs e)
			{
				if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
				{
					if (e.KeyCode == Keys.Escape)
						box.Text = text;
					host.Focus();
				}
			};
			box.Leave += delegate
			{
				Text = box.Text;
				host.Controls.Remove(box);
				box.Dispose();
			};
			host.Controls.Add(box);
			box.Focus();
		}

		#region IUIObject
		HitType IHitTestElement.HitType
		{
			get { return HitType.Element; }
		}

		object IHitTestElement.ContextData
		{
			get { return this; }
		}

		int IUIObject.GetCommandMenu()
		{
			return -1;
		}

		void IUIObject.OnCommandEvent(object source, CommandsEventArgs e, ref bool done)
		{
			switch ((CommandId) e.nID)
			{
				case CommandId.EditTitle:
					done = false;
					BeginEdit();
					break;
				case CommandId.Font:
					Font = DrawingHelpers.ShowFontDialog(Font, ref done);
					break;
				case CommandId.TextColor:
					if (ambient != null)
						TextColor = ambient.GetPaletteColor(e.nID2);
					break;
				default:
					e.bContinue = true;
					break;
			}
		}

		string IUIObject.GetString(UIString key)
		{
			return key == UIString.ToolTipText || key == UIString.AccDescription ? text : null;
		}

		object IUIObject.GetValue(UIValue key)
		{
			return key == UIValue.Color || key == UIValue.ForeColor ? TextColor : null;
		}

		bool IUIObject.MouseTrack(int x, int y)
		{
			return bounds.Contains(x, y);
		}
		#endregion

		public override string ToString()
		{
			return text ?? string.Empty;
		}
	}
}
