/*
 * A small scroll bar drawn inside an owner's surface through IGraphicsEx, with a thumb and two
 * arrow ends per axis. Initialize sets the scroll range, viewport ratio and flags, and derives the
 * thumb size and the paging step. Paint then lays out the thumb rectangle, which IsHit and the
 * arrow parts read, so hit-testing reflects the last paint. A thumb press runs OnMouseDown →
 * BeginTrack → OnMouseMove/Track. An arrow or track press instead drives a repeat timer that calls
 * AddMovement. OnMouseUp → EndTrack finishes either kind. Drag changes reach the owner through
 * UpdateScrollPosition at once, or only at EndTrack with DelayMove; arrow and track steps are
 * reported on every step.
 */
using System;
using System.Drawing;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Represents embedded scroll bar.
	/// </summary>
	public sealed class EmbeddedScrollBar
	{
        /// <summary>
        /// Delay in milliseconds before a held arrow or track press starts repeating; after the
        /// first repeat the timer switches to 100 ms.
        /// </summary>
        private const int repeatDelay = 500;
        private const int initialPos = 100;
        /// <summary>
        /// Outer bounds, set by the public Paint overload; the thumb and arrow geometry is derived
        /// from it.
        /// </summary>
        private Rectangle rBox;
        /// <summary>
        /// Thumb rectangle computed in Paint and read by IsHit, GetArrows and the timer tick, so it
        /// always matches the last paint.
        /// </summary>
        private Rectangle rThumb;
        /// <summary>
        /// Thumb length in pixels along the bar. Initialize sets it and Paint raises it to at least
        /// 8.
        /// </summary>
        private int iSize;
        /// <summary>
        /// Scroll range; Track and AddMovement keep the position between 0 and this value.
        /// </summary>
        private int iScrollWindow;
        /// <summary>
        /// Number of positions moved per step when the press is on the track rather than on an
        /// arrow; computed in Initialize.
        /// </summary>
        private int iDelta;
        private int iPos;
		private Flags iFlags;
        private double percViewport;
        private IScrollBarContainer iOwner;
        private bool trackFlag;
        /// <summary>
        /// Position when tracking began. It is the base for drag offsets and the value CancelTrack
        /// restores.
        /// </summary>
        private int oldPos;
        /// <summary>
        /// Mouse point where tracking began. Track measures the drag distance from it, and the
        /// timer checks whether the thumb has reached it.
        /// </summary>
        private Point basePoint;
        /// <summary>
        /// Arrow or track part under the last press. It is null when the thumb was hit or nothing
        /// was, and a non-null value selects timer stepping instead of dragging.
        /// </summary>
        private ScrollBarPart hitPart;
        /// <summary>
        /// Exists only while an arrow or track press is held: created in BeginTrack and disposed in
        /// EndTrack.
        /// </summary>
        private System.Windows.Forms.Timer mouseTimer;

		/// <summary>
		/// Represents size of thumb in pixels.
		/// </summary>
		public const int SizeInPixels = 8;

        /// <summary>
        /// Initializes a new instance of the <see cref="EmbeddedScrollBar"/> class.
        /// </summary>
        /// <param name="owner">input</param>
		public EmbeddedScrollBar(IScrollBarContainer owner)
		{
			// The owner receives UpdateScrollPosition calls when the position changes.
			iOwner = owner;
		}

        /// <summary>
        /// Returns if mouse on scroll bar pressed at (x,y)
        /// </summary>
        /// <param name="x">input</param>
        /// <param name="y">input</param>
        public bool IsHit(int x, int y)
        {
            ScrollBarPart part;
            bool hit;
            ScrollBarPart[] arrows;

            // hitPart is reset on every test, so a thumb hit leaves it null and BeginTrack
            // treats the press as a drag.
            hitPart = null;
            // The thumb is tested first, so a point on the thumb is never treated as an arrow or
            // track press.
            if(rThumb.Contains(x, y))
                return true;
            else
            {
                hit = false;
                // Arrow parts are rebuilt from the current box and thumb on each test, and the
                // first part that reports a hit wins.
                arrows = GetArrows();
                for(int i = 0; i < arrows.Length; i++)
                {
                    part = arrows[i];
                    if(part.HitTest(x, y))
                    {
                        hitPart = part;
                        hit = true;
                        break;
                    }
                }
                return hit;
            }
        }

        ///<summary>
        /// Starts scrolling when mouse is pressed on thumb.
        /// </summary>
        /// <param name="x">input</param>
        /// <param name="y">input</param>
        public bool OnMouseDown(int x, int y)
		{
			// A hidden bar ignores presses. IsHit also sets hitPart, which BeginTrack reads next.
			if (Visible && IsHit(x, y))
			{
				BeginTrack(x, y);
				return true;
			}
			return false;
		}

        ///<summary>
        /// Tracks scrolling.
        /// </summary>
        /// <param name="x">input</param>
        /// <param name="y">input</param>
        public bool OnMouseMove(int x, int y)
        {
            // Moves are ignored unless a press has started tracking.
            if(!trackFlag)
                return false;

            Track(x, y);
            return true;
        }

        /// <summary>
        /// Stops scrolling.
        /// </summary>
        public bool OnMouseUp()
        {
            if(!trackFlag)
                return false;

            EndTrack();
            trackFlag = false;
            return true;
        }
        #region Timer

        void MouseTimerTick(object sender, System.EventArgs e)
        {
            // Timer ticks do nothing during a thumb drag.
            if (null == hitPart)
                return;
            // Track paging stops once the thumb covers the point that was pressed.
            if (hitPart.InTrack && rThumb.Contains(basePoint))
                return;
            AddMovement();
            // After the first repeat, later repeats follow at the shorter 100 ms interval.
            mouseTimer.Interval = 100;
        }
        #endregion
        #region Functional methods
        /// <summary>
        /// Begins scrolling continued by Track method call.
        /// </summary>
        /// <param name="x">input</param>
        /// <param name="y">input</param>
        public UITrackDirection BeginTrack(int x, int y)
		{
			oldPos = iPos;
			trackFlag = true;
			basePoint = new Point(x, y);

			// For an arrow or track press, one step is applied at once and the timer repeats it
			// while the button is held. The Any result lets the caller accept movement in any
			// direction.
			if(hitPart != null)
			{
				mouseTimer = new System.Windows.Forms.Timer();
				mouseTimer.Interval = repeatDelay; 
				mouseTimer.Tick += new System.EventHandler(MouseTimerTick);
				AddMovement();
				mouseTimer.Start();

				return UITrackDirection.Any;
			}

			// A thumb drag is limited to the bar's own axis.
			return Horizontal ? UITrackDirection.Horizontal : UITrackDirection.Vertical;
		}

		/// <summary>
		/// Tracks scrolling position during continuous scrolling.
		/// </summary>
		/// <param name="x">input</param>
		/// <param name="y">input</param>
		public void Track(int x, int y)
		{
		    int	mousePos;
			int winSize;
            bool changed;
            bool hor;

			// Arrow and track presses move through the timer, so mouse drags are ignored for them.
			if (hitPart != null)
				return;

			hor = ((iFlags & Flags.Horz) != 0);
			if (hor)
				winSize = rBox.Width;
			else
				winSize = rBox.Height;
			if (hor)
			{
				// Pixel distance is scaled to scroll units over the free length, winSize minus 3
				// minus the thumb size. Example: width 200, thumb 40, range 1000, start 100, mouse
				// moved 15 pixels right gives 100 + 15 * 1000 / 157 = 195.
				mousePos = oldPos + ( (x - basePoint.X) * iScrollWindow ) / ( winSize - 3 - iSize );
			}
			else
			{
				// Moving the mouse up gives a positive distance, which raises the position;
				// Top2Bottom flips this so that moving down raises it.
				int	dist = basePoint.Y - y;
				if ((iFlags & Flags.Top2Bottom) != 0)
					dist = -dist;
				mousePos = oldPos + ( dist * iScrollWindow ) / ( winSize - 3 - iSize );
			}
			// Clamped to 0..iScrollWindow, so dragging past either end pins the position there.
			mousePos = Math.Min(mousePos, iScrollWindow);
			mousePos = Math.Max(mousePos, 0);
            changed = (mousePos != iPos);
			iPos = mousePos;
			// With DelayMove the owner is not told here; EndTrack reports the final position once.
			if (changed && (iFlags & Flags.DelayMove) == 0)
				iOwner.UpdateScrollPosition(this);
		}

		/// <summary>
		/// Stops scrolling.
		/// </summary>
		public void EndTrack()
		{
			// apply final position here if DelayMove
			if ((iFlags & Flags.DelayMove) != 0 && iPos != oldPos)
				iOwner.UpdateScrollPosition(this);
			// Clearing the flag and stopping and disposing the timer ensures no tick arrives after
			// tracking ends.
			trackFlag = false;
			if (mouseTimer != null)
			{
				mouseTimer.Stop();
				mouseTimer.Dispose();
				mouseTimer = null;
			}
		}

		/// <summary>
		/// Cancels scrolling.
		/// </summary>
		public bool CancelTrack()
		{
			// EndTrack runs first, including its DelayMove notification, and only then is the
			// position returned to oldPos. The restore itself is not reported to the owner; the
			// return value is true when the position had moved since BeginTrack.
			EndTrack();
			bool changed = (iPos != oldPos);
			iPos = oldPos;
			return changed;
		}

		/// <summary>
		/// Gets whether scrolling is in progress.
		/// </summary>
		public bool IsTracking()
		{
			return trackFlag;
		}
		private void AddMovement()
		{
			int delta;

			if (null == hitPart)
				return;

			// The step is +1 or -1 from the part's direction; on the track it is multiplied by
			// iDelta to page. Example: iDelta 851, range 1000, position 500 on the up track gives
			// 1351, clamped to 1000.
			delta = hitPart.GetStepDirection(!((iFlags & Flags.Top2Bottom) == 0)); 
			if (hitPart.InTrack)
				delta *= iDelta;

			iPos += delta;
			iPos = Math.Max(iPos, 0);
			iPos = Math.Min(iPos, iScrollWindow);

			if (null == iOwner)
				return;

			// Arrow and track steps are reported on every step, even with DelayMove.
			iOwner.UpdateScrollPosition(this);
		}
		#endregion
		#region Properties
        /// <summary>
        /// Position of scroll bar in pixels. Set it to directly move thumb. Default 0.
        /// </summary>
        public int Position
        {
            get { return iPos; }
            // The setter stores the value as given, without clamping it to 0..Size and without
            // notifying the owner.
            set { iPos = value; }
        }

        /// <summary>
        /// Gets size in pixels.
        /// </summary>
        public int Size
        {
            // Returns the scroll range passed to Initialize as scrollSize.
            get { return iScrollWindow; }
        }

        /// <summary>
        /// Gets percentage of viewport.
        /// </summary>
        public double ViewPercentage
        {
            get { return percViewport; }
        }

        /// <summary>
        /// Gets a bounding box of scroll bar.
        /// </summary>
        public Rectangle Box
        {
            get { return rBox; }
        }

		/// <summary>
		/// Gets whether scroll bar is horizontal.
		/// </summary>
		public bool Horizontal
        {
			get { return (iFlags & Flags.Horz) != 0; }
        }

        /// <summary>
        /// Gets or sets whether scroll bar is visible.
        /// </summary>
        public bool Visible
        {
            get { return (iFlags & Flags.Hidden) == 0; }
            set
            {
                if (value)
                    iFlags &= ~Flags.Hidden;
                else
                    iFlags |= Flags.Hidden;
            }
        }


        /// <summary>
        /// Gets if scroll bar is active (i.e. it is required to show it).
        /// </summary>
        public bool IsActive
        {
            // A bar with a zero range is inactive; Paint relies on this so it never divides by a
            // zero range.
            get { return iScrollWindow > 0 && Visible; }
        }

        /// <summary>
        /// Gets or sets scroll bar flags.
        /// </summary>
		public Flags ScrollFlags
        {
            get { return iFlags; }
            set { iFlags = value; }
        }
		/// <summary>
		/// Represents scroll bar flags (to be passed in the Initialize method).
		/// </summary>
		public enum Flags
		{
			/// <summary>
			/// Indicates that bar is horizontal.
			/// </summary>
			Horz = 1,

			/// <summary>
			/// Draws box around the bar.
			/// </summary>
			DrawBox = 2,

			/// <summary>
			/// Increases instead of decreases when arrow button is clicked.
			/// </summary>
			Top2Bottom = 4, 

			/// <summary>
			/// Hides scroll bar.
			/// </summary>
			Hidden = 8,

			/// <summary>
			/// Moves bar on EndTrack method call only.
			/// </summary>
			DelayMove = 16
		}
        /// <summary>
        /// One arrow end of the bar. rArrows is the arrow button and rSpace is the track gap
        /// between that arrow and the thumb. Instances are built fresh from the current box and
        /// thumb.
        /// </summary>
        private class ScrollBarPart
        {
            /// <summary>
            /// Pixel length reserved at each end for the arrow.
            /// </summary>
            public const int TrackOffset = 9;
            private Rectangle rArrows;
            private Rectangle rSpace;
            private PartKind _position;
            bool trackHit;
            public ScrollBarPart(Rectangle boxRect, Rectangle thumbRect, PartKind position)
            {
                _position = position;
                switch (_position)
                {
                    case PartKind.Down:
                        // Example for Down: a box bottom of 200 gives a 6 by 6 arrow at Y 193. The
                        // track starts one pixel past the thumb and ends 10 pixels above the box
                        // bottom.
                        rArrows = new Rectangle(boxRect.X + 1, boxRect.Bottom - SizeInPixels + 1, TrackOffset - 3, TrackOffset - 3);
                        rSpace = new Rectangle(thumbRect.X, thumbRect.Bottom + 1, thumbRect.Width, boxRect.Bottom - 9 - thumbRect.Bottom - 2);
                        break;
                    case PartKind.Up:
                        rArrows = new Rectangle(boxRect.X + 1, boxRect.Y + 1, TrackOffset - 3, TrackOffset - 3);
                        // Example for Up: box Y 0 and thumb Y 50 give a track at Y 10 with height
                        // 39, leaving a one-pixel gap before the thumb.
                        rSpace = new Rectangle(thumbRect.X, boxRect.Y + TrackOffset + 1, thumbRect.Width, thumbRect.Y - (boxRect.Y + TrackOffset) - 2);
                        break;
                    case PartKind.Left:
                        // The Left arrow is one pixel narrower than the others.
                        rArrows = new Rectangle(boxRect.X + 1, boxRect.Y + 1, TrackOffset - 4, TrackOffset - 3);
                        rSpace = new Rectangle(boxRect.X + TrackOffset + 1, thumbRect.Y, thumbRect.X - (boxRect.X + TrackOffset) - 2, thumbRect.Height);
                        break;
                    case PartKind.Right:
                        rArrows = new Rectangle(boxRect.Right - SizeInPixels + 2, boxRect.Y + 1, TrackOffset - 3, TrackOffset - 3);
                        rSpace = new Rectangle(thumbRect.Right + 1, thumbRect.Y, boxRect.Right - TrackOffset - thumbRect.Right - 2, thumbRect.Height);
                        break;
                }
            }
            public PartKind GetKind()
            {
                return _position;
            }
            public int GetStepDirection(bool inverted)
            {
                // The base step is +1. inverted reverses only the vertical parts, then Left and
                // Down are negated. Result: Up +1, Down -1, Left -1, Right +1; when inverted, Up
                // -1 and Down +1.
                int pos = 1;
                if (inverted && (_position == PartKind.Up || _position == PartKind.Down))
                    pos = -1;
                switch (_position)
                {
                    case PartKind.Left:
                    case PartKind.Down:
                        pos = -pos;
                        break;
                }
                return pos;
            }
            public void Draw(IGraphicsEx gx, Brush brush)
            {
                Point[] arrow = null;
                Rectangle line = Rectangle.Empty;
                switch (_position)
                {
                    case PartKind.Up:
                        arrow = new Point[]{new Point((rArrows.X + rArrows.Right) / 2, rArrows.Y),
                                                new Point(rArrows.Right, rArrows.Bottom),
                                                new Point(rArrows.X, rArrows.Bottom)};
                        line = new Rectangle(rArrows.X, rArrows.Bottom + 1, TrackOffset - 1, 1);
                        break;
                    case PartKind.Down:
                        arrow = new Point[]{new Point((rArrows.X + rArrows.Right) / 2, rArrows.Bottom),
                                                new Point(rArrows.Right, rArrows.Y),
                                                new Point(rArrows.X, rArrows.Y)};
                        line = new Rectangle(rArrows.X, rArrows.Y - 2, TrackOffset - 1, 1);
                        break;
                    case PartKind.Right:
                        arrow = new Point[]{new Point(rArrows.Right, (rArrows.Y + rArrows.Bottom) / 2),
                                                new Point(rArrows.X, rArrows.Y),
                                                new Point(rArrows.X, rArrows.Bottom)};
                        line = new Rectangle(rArrows.X - 2, rArrows.Y, 1, TrackOffset - 1);
                        break;
                    case PartKind.Left:
                        arrow = new Point[]{new Point(rArrows.X, (rArrows.Y + rArrows.Bottom) / 2),
                                                new Point(rArrows.Right, rArrows.Y),
                                                new Point(rArrows.Right, rArrows.Bottom)};
                        line = new Rectangle(rArrows.Right + 1, rArrows.Y, 1, TrackOffset - 1);
                        break;
                }
                // The separator line is filled with smoothing off, and the earlier mode is
                // restored before the arrow triangle is filled.
                var oldSmoothValue = gx.Smooth;
                gx.Smooth = SmoothFlags.None;
                gx.FillRectangle(brush, line);
                gx.Smooth = oldSmoothValue;
                gx.FillPolygon(brush, arrow);
            }
            public bool HitTest(int x, int y)
            {
                // trackHit records whether the last hit was on the track rather than the arrow;
                // InTrack reports it for paging.
                trackHit = false;
                // The arrow is tested before the track, so an arrow hit leaves trackHit false.
                if (rArrows.Contains(x, y))
                    return true;
                else
                    trackHit = rSpace.Contains(x, y);
                return trackHit;
            }
            public Rectangle ArrowBounds
            {
                get {   return rArrows; }
            }
            public Rectangle TrackBounds
            {
                get {    return rSpace;}
            }
            public bool InTrack
            {
                get { return trackHit;    }
            }
        }
        #endregion
        /// <summary>
        /// Paints scroll bar.
        /// </summary>
        public void Paint(IGraphicsEx gx, Color colorBox, Color colorThumb, ref Rectangle rBox)
		{
			// The box argument is copied into the field before painting; it is not changed, even
			// though it is passed by ref.
			this.rBox = rBox;
			Paint(gx, colorBox, colorThumb);
		}

		/// <summary>
		/// Initializes scroll bar.
		/// </summary>
		public void Initialize(int windowSize, double viewPercentage, int scrollSize, Flags flags)
		{
			iScrollWindow = scrollSize;
			// The current position is lowered if it exceeds the new range, but a negative value is
			// not raised.
			iPos = Math.Min(iScrollWindow, iPos);
			percViewport = viewPercentage;
			iFlags = flags;

			// Content length in pixels implied by the viewport ratio. The two 8-pixel arrow areas
			// are then taken off windowSize.
			int	scrollable = (int)(windowSize / percViewport);
			windowSize -= SizeInPixels * 2;
            
            if (scrollable <= windowSize)
            {
                // When the content fits, track paging moves by zero.
                iDelta = 0;
            }
            else
            {
                // Example: windowSize 200, ratio 0.5, range 1000 gives scrollable 400, windowSize
                // 184, iDelta 184 * 1000 / 216 = 851 and iSize 92.
                iDelta = windowSize * iScrollWindow / (scrollable - windowSize);
            }

			iSize = (int)(percViewport * windowSize);
			// The thumb never exceeds the available length.
			if (iSize > windowSize)
				iSize = windowSize;
		}
        private ScrollBarPart[] GetArrows()
        {
            ScrollBarPart[] parts;
            // Vertical bars get Up then Down parts and horizontal bars get Left then Right; IsHit
            // tests them in this order.
            if((iFlags & Flags.Horz) == 0)
            {
                parts = new ScrollBarPart[2];
                parts[0] = new ScrollBarPart(rBox, rThumb, PartKind.Up);
                parts[1] = new ScrollBarPart(rBox, rThumb, PartKind.Down);
            }
            else
            {
                parts = new ScrollBarPart[2];
                parts[0] = new ScrollBarPart(rBox, rThumb, PartKind.Left);
                parts[1] = new ScrollBarPart(rBox, rThumb, PartKind.Right);
            }
            return parts;
        }
        private enum PartKind
        {
            Up,
            Down,
            Left,
            Right
        }
        /// <summary>
        /// Paints scroll bar on specified place.
        /// </summary>
        private void Paint(IGraphicsEx gx, Color colorBox, Color colorThumb)
		{
			// A hidden bar or one with zero range is neither laid out nor drawn, so rThumb keeps
			// its earlier value.
			if (!IsActive)
				return;

			bool horz = (iFlags & Flags.Horz) != 0;
			bool top2bot = (iFlags & Flags.Top2Bottom) != 0;

			// compute thumb
			int preGapSize = 10;
			// Minimum thumb length of 8 pixels. This writes back to iSize, so Track also uses the
			// raised size.
			if (iSize < 8)
				iSize = 8;
			int	sp, sw;
			if (horz)
			{
				sw = rBox.Width - 18 - 2;
				// Thumb offset is 10 pixels past the box start plus the position's share of the
				// free length. Example: width 200, thumb 40, position 500 of 1000 gives sw 180 and
				// sp 10 + 140 * 500 / 1000 = 80.
				sp = preGapSize + (sw - iSize) * iPos / iScrollWindow;
				int x = rBox.X + sp;
				rThumb = new Rectangle(x, rBox.Y + 2, iSize, SizeInPixels - 3);
			}
			else
			{
				sw = rBox.Height - 18 - 2;
				sp = preGapSize + (sw - iSize) * iPos / iScrollWindow;
				// Without Top2Bottom the offset is measured up from the box bottom, so position 0
				// puts the thumb near the bottom end.
				if (!top2bot)
				{
					sp = rBox.Bottom - iSize - sp;
				} 
				else
				{
					sp += rBox.Top;
				}
				rThumb = new Rectangle(rBox.X + 2, sp, SizeInPixels - 3, iSize);
			}

            var oldSmoothValue = gx.Smooth;
            gx.Smooth = SmoothFlags.None;
            if ((iFlags & Flags.DrawBox) != 0)
            {
                using (var box = new SolidBrush(colorBox))
                {
                    gx.FillRectangle(box, rBox.X, rBox.Y, rBox.Width, rBox.Height);
                }
                using (var borderPen = CreatePen(colorThumb, 1f))
                {
                    gx.DrawRectangle(borderPen, rBox.X, rBox.Y, rBox.Width, rBox.Height);
                }
            }

			using (var brush = new SolidBrush(colorThumb))
			{
				// draw thumb
				gx.FillRectangle(brush, rThumb.X, rThumb.Y, rThumb.Width, rThumb.Height);
				// Smoothing is restored after the box and thumb are drawn, so the arrow triangles
				// use the caller's smoothing mode.
				gx.Smooth = oldSmoothValue;
				// draw arrows
				ScrollBarPart[] arrows = GetArrows();
				for(int i = 0; i < arrows.Length; i++)
				{
					ScrollBarPart arr = arrows[i];
					arr.Draw(gx, brush);
				}
			}
		}
        /// <summary>
        /// The caller owns the returned pen and disposes it.
        /// </summary>
        private static Pen CreatePen(Color penColor, float width)
        {
            return new Pen(penColor, width);
        }
    }
}
