/*
 * Animates credit bubbles across a host control, and refreshes a chart surface when a menu loop
 * ends. Each CreditBubble's timer ticks move its bounds along a sloped path and turn its text, and
 * the ticks can refresh the host. After 200 pixels of travel a bubble with generations left
 * creates one child with one fewer generation, so bubbles form a chain. Draw paints a bubble and
 * then its child. Names and colors rotate through static indexes that all bubbles share.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	internal sealed class MessageRelayControl : Control
	{
		ChartSurface surface;

		public MessageRelayControl(ChartSurface surface)
		{
			this.surface = surface;
		}

		/// <summary>
		/// The base control handles every message before the refresh check runs.
		/// </summary>
		protected override void WndProc(ref Message message)
		{
			base.WndProc(ref message);

			// 530 is WM_EXITMENULOOP; the highlight held for the menu is released and cleared after it closes.
			if(message.Msg == 530 /*WM_EXITMENULOOP*/)
			{
				surface.RefreshChart();
			}
		}
	}

	internal class CreditBubble : IDisposable
	{							
		private const int BubbleWidth = 100;
		private const int BubbleHeight = 100;
		private const int Step = 2;
		private const int MaxDelay = 10000;
		private const int MinDelay = 40;
		/// <summary>
		/// These static indexes are shared by all instances, so each Reset takes the next name and
		/// color.
		/// </summary>
		private static int nameIndex;
		private static int colorIndex;
		/// <summary>
		/// The first entry alone gets a horizontal path from mid-height and a 10-point font.
		/// </summary>
		private static string[] names = new string[] {"The\nDravoTec\nTeam", "PeterQ", "LindaW", "OscarT", "NinaV", "HugoD",
												"MiraS", "KarlN", "ZoeY", "BorisL", "EllaU", "TomasX"};
		private IAmbient ambient;
		private Color fillColor, textColor;
		private int fontSize, angle, direction;
		private double slope;
		private int offsetY, position;
		private Rectangle bounds;
		private string text;
		private TimerBase timer;
		private int distance, generations;
		private Control host;
		private Random random;
		private CreditBubble child;
						

		public CreditBubble(Control host, IAmbient ambient, int generations, int interval)
		{
			this.generations = generations;
			this.host = host;
			this.ambient = ambient;
			random = new Random();
			this.Reset();
			timer = new TickTimer(new EventHandler(this.OnTick), interval);
			timer.Start();
		}
		

		private void Reset()
		{
			distance = 0;
			angle = 0;
			if(nameIndex == 0)
			{
				slope = 0d;
				direction = 2;
				offsetY = host.Height / 2;
			}
			else
			{
				// NextDouble is in [0,1), so the slope lies in (-1,1].
				slope = 1d - 2d * random.NextDouble();
				// Next(9) < 5 picks rightward travel in 5 of 9 cases.
				direction = (random.Next(9) < 5 ? 2 : -2);
				offsetY = random.Next(host.Height / 2);
			}
			fillColor = DrawingHelpers.ColorWithAlpha(170, ambient.GetDefaultSeriesColor(colorIndex));
			textColor = ambient.GetElementColor(ElementColor.GridLines);
			fontSize = nameIndex == 0 ? 10 : 14;
			text = names[nameIndex];
			nameIndex = (nameIndex + 1) % names.Length;
			colorIndex = (colorIndex + 1 ) % 16;
			bounds = new Rectangle(0, 0, 100, 100);
			position = direction > 0 ? -100 : 0;
			bounds.X = direction > 0 ? -100 : host.Width;
			if(slope >= 0d)
			{
				offsetY -= 50;
			}
			else
			{
				offsetY += (host.Height - 100) / 2;
			}
		}


		private void OnTick(object sender, EventArgs e)
		{
			// Distance steps by 2, so it reaches 200 after 100 moves. The null check keeps it to
			// one child even after later Resets.
			if(generations > 0 && distance == 200)
			{
				if(child == null)
				{
					child = new CreditBubble(host, ambient, generations - 1, 1);
				}
			}
			// When the bubble no longer overlaps the client area, it takes a new path instead of
			// moving.
			Rectangle visible = Rectangle.Intersect(host.ClientRectangle, bounds);
			if(visible.IsEmpty)
			{
				this.Reset();
				host.Refresh();
				return;
			}

			if(direction > 0)
			{
				bounds.X = position;
				angle = (angle + 10) % 360;
			}
			else
			{
				// Leftward bubbles count position from the right edge.
				bounds.X = host.Width - position;
				angle = (angle + 360 - 10) % 360;
			}
			// Example: slope 0.5, position 40 and offsetY 10 give Y = 30.
			bounds.Y = (int) (position * slope + offsetY);
			position += 2;
			distance += 2;

			// A bubble with a child leaves ordinary refreshes to the end of the chain.
			if(child == null)
			{
				host.Refresh();
			}

			// The first tick uses the constructor's interval, and every tick after it uses 80.
			timer.Interval = 80;
		}

		public void Draw(Graphics graphics)
		{
			GraphicsEx graphicsEx = new GraphicsEx(graphics);
			graphicsEx.Smooth = SmoothFlags.All;
			// draw the ellipse
			using(Brush fillBrush = new SolidBrush(fillColor))
			{
				graphics.FillEllipse(fillBrush, bounds);
			}

			using(Brush textBrush = new SolidBrush(textColor))
			using(Font font = new Font("Arial", fontSize, FontStyle.Bold))
			{
				StringFormat format = new StringFormat();
				format.LineAlignment  = StringAlignment.Center;
				format.Alignment = StringAlignment.Center;
				graphicsEx.DrawStringAngle(text, font, textBrush, new Point((bounds.X + bounds.Right) / 2, (bounds.Y + bounds.Bottom) / 2), format, angle);
				format.Dispose();
			}

			if(child != null)
			{
				child.Draw(graphics);
			}			
		}

		/// <summary>
		/// Stopping the timer ends the moves, and disposing the child ends the rest of the chain in
		/// turn.
		/// </summary>
		public void Dispose()
		{			
			timer.Stop();
			if(child != null)
			{
				child.Dispose();
			}
		}
	}

}
