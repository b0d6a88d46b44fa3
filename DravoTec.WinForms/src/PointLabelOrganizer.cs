/*
 * Lays out and draws text labels tied to anchor points, and can move each label among eight
 * positions around its anchor so that labels cover each other and other anchors less. Each drawing
 * cycle is ResetLabels, then AddLabel per label, then Draw, then DisposeLabels; Draw measures the
 * collected labels and draws either them or an arranged list. An arranged list is kept across
 * cycles while each newly added label equals the cached one at the same index, so repeating the
 * same labels skips the search. Arranging sets starting positions (along the line through the
 * anchors, or one position tried for all labels), then repeatedly pushes overlapping labels to
 * free sides or further out within a time limit, and finally hides labels that still overlap.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace DravoTec.WinForms
{
    public class PointLabelOrganizer : Internal.IRequiresAmbient, Internal.IPersistable
    {
        /// <summary>
        /// Same values as the literals in the constructor, Serialize and the DefaultValue
        /// attributes; changing only one of them makes them disagree.
        /// </summary>
        private const double DefaultMaximumCollisions = 0.5;

        private const int DefaultMaximumTime = 50;

        /// <summary>
        /// Host supplied through SetAmbient; Repaint does nothing while it is null.
        /// </summary>
        private Internal.IAmbient ambient;

        /// <summary>
        /// Labels added since the last ResetLabels, in AddLabel order; null until the first
        /// ResetLabels and again after DisposeLabels, so AddLabel, Draw and DisposeLabels need a
        /// reset first.
        /// </summary>
        private System.Collections.ArrayList labels;

        /// <summary>
        /// Arrangement reused across cycles: its entry at each index must equal the label added at
        /// that index, otherwise AddLabel or Draw sets it to null and Draw arranges again. After
        /// Arrange it can also be the labels list itself.
        /// </summary>
        private System.Collections.ArrayList arrangedLabels;

        /// <summary>
        /// Milliseconds since Arrange started, updated after each adjustment pass and compared with
        /// maximumTime.
        /// </summary>
        private int arrangeTime;

        private int maximumTime;

        private double maximumCollisions;

        private bool enabled;

        private bool autoArrange;

        private bool cache;

        /// <summary>
        /// Number of labels added since ResetLabels; also the index of the cached arranged label
        /// that the next AddLabel is compared with.
        /// </summary>
        private int labelIndex;

        /// <summary>
        /// AutoArrange value held by SaveAutoArrange while automatic arrangement is switched off.
        /// </summary>
        private bool savedAutoArrange;

        /// <summary>
        /// Defaults: 50 ms of search time, half the labels may still collide, caching on.
        /// </summary>
        public PointLabelOrganizer()
        {
            this.maximumTime = 50;
            this.maximumCollisions = 0.5;
            this.cache = true;
        }

        void Internal.IRequiresAmbient.SetAmbient(Internal.IAmbient ambient)
        {
            this.ambient = ambient;
        }

        /// <summary>
        /// Reads or writes the five settings straight to the fields by name, with the same defaults
        /// as the constructor, so the property setters are bypassed: a stored AutoArrange of true
        /// does not force Enabled on, and no cached arrangement is cleared or repaint requested.
        /// </summary>
        void Internal.IPersistable.Serialize(bool isReading, Internal.IPersistBase persist)
        {
            persist.Serialize("Cache", ref this.cache, true);
            persist.Serialize("Enabled", ref this.enabled, false);
            persist.Serialize("AutoArrange", ref this.autoArrange, false);
            persist.Serialize("MaximumCollisions", ref this.maximumCollisions, 0.5);
            persist.Serialize("MaximumTime", ref this.maximumTime, 50);
        }

        /// <summary>
        /// Starts a drawing cycle with an empty list; the cached arrangement is kept so that
        /// AddLabel can compare against it from index 0.
        /// </summary>
        internal void ResetLabels()
        {
            this.labelIndex = 0;
            labels = new System.Collections.ArrayList();
        }

        /// <summary>
        /// Disposes each label's brush and pen and drops the list; the cached arrangement survives
        /// only while Cache is on.
        /// </summary>
        internal void DisposeLabels()
        {
            foreach (PointLabel label in labels)
                label.Dispose();
            labels = null;
            if (!this.cache)
                arrangedLabels = null;
        }

        /// <summary>
        /// Wraps the arguments in a PointLabel and appends it. When automatic arrangement is on and
        /// the cached label at the same index is equal (same anchor, Font object, text, starting
        /// placement and offset), the cached label takes this label's brush and pen, so the reused
        /// arrangement draws in the current style; any mismatch, or an index past the cached count,
        /// discards the whole cache.
        /// </summary>
        internal void AddLabel(Internal.DrawText drawText, string text, Point anchor, int offset, Font font, Brush brush, Pen pen)
        {
            PointLabel label = new PointLabel(drawText, text, anchor, offset, font, brush, pen);
            if (this.autoArrange && arrangedLabels != null && this.labelIndex < arrangedLabels.Count &&
                label.Equals(arrangedLabels[this.labelIndex]))
                ((PointLabel)arrangedLabels[this.labelIndex]).CopyStyle(label);
            else
            {
                arrangedLabels = null;
            }
            labels.Add(label);
            this.labelIndex++;
        }

        /// <summary>
        /// Measures the labels, drops a cache that no longer fits, arranges when automatic
        /// arrangement needs it, and draws the visible labels of the resulting list.
        /// </summary>
        internal void Draw(Internal.IGraphicsEx graphics, bool followLine)
        {
            System.Collections.ArrayList labelList;
            // Sizes must be current before any bounds are computed, both for arranging and for
            // drawing.
            this.MeasureLabels(graphics);
            // Fewer labels were added this cycle than the cache holds, so the cache cannot
            // describe them and is dropped.
            if (arrangedLabels != null && this.labelIndex < arrangedLabels.Count)
                arrangedLabels = null;
            // Only automatic mode arranges; with it off, AddLabel has already cleared any cache,
            // so the plain list is drawn whenever a label was added.
            if (arrangedLabels == null && this.autoArrange)
                this.Arrange(followLine, false, false);
            if (arrangedLabels != null)
                labelList = arrangedLabels;
            else
                labelList = labels;
            // One format for all labels: text stays on one line and is neither clipped nor trimmed
            // to its box.
            StringFormat format = new StringFormat();
            format.FormatFlags |= StringFormatFlags.NoWrap | StringFormatFlags.NoClip;
            format.Trimming = StringTrimming.None;
            // Labels hidden by Arrange's last pass are skipped; the only caller of SetVisible
            // passes false, so a cached label once hidden stays hidden.
            foreach (PointLabel label in labelList)
                if (label.IsVisible())
                    label.Draw(graphics, format);
            format.Dispose();
        }

        private void MeasureLabels(Internal.IGraphicsEx graphics)
        {
            foreach (PointLabel label in labels)
                label.MeasureText(graphics);
        }

        /// <summary>
        /// Builds arrangedLabels from the current labels in three stages: starting placements, an
        /// overlap-reducing loop bounded by maximumTime, and a final pass that hides labels still
        /// overlapping. The copied list holds the same label objects, so changes made here also
        /// show in labels.
        /// </summary>
        private void Arrange(bool followLine, bool weightOverlap, bool tryAllPlacements)
        {
            arrangedLabels = new System.Collections.ArrayList(labels);
            int startTime = Environment.TickCount;
            System.Collections.ArrayList working = arrangedLabels;
            // Line-following mode: each interior anchor gets a placement from the directions of
            // the segments that arrive at it and leave it. The first and last labels keep the
            // placement set by their text alignment.
            if (followLine)
            {
                float lastX = float.NaN, lastY = float.NaN, previousX = float.NaN, previousY = float.NaN;
                PointLabel lastLabel = null;
                int turn = 0;
                foreach (PointLabel label in working)
                {
                    Point anchor = label.GetAnchor();
                    float x = anchor.X;
                    float y = anchor.Y;
                    if (!float.IsNaN(lastX) && !float.IsNaN(previousX))
                    {
                        // Slopes are dx over dy in float, so a horizontal segment gives an
                        // infinity and a repeated point gives NaN, which fails every comparison; a
                        // NaN next slope ends at TopLeft.
                        double previousSlope = (lastX - previousX) / (lastY - previousY);
                        double nextSlope = (x - lastX) / (y - lastY);
                        // Opposite signs mean the line turns back at this anchor, and the label
                        // goes above or below it. Example: anchors (0,0), (10,10), (20,0) give
                        // slopes 1 and -1, so the middle label gets Top.
                        if (previousSlope * nextSlope < 0d)
                        {
                            if (previousSlope < 0d)
                                lastLabel.SetPlacement(LabelPlacement.Bottom);
                            else
                                lastLabel.SetPlacement(LabelPlacement.Top);
                        }
                        else
                        {
                            // The sign is flipped on every other anchor, so labels along a run
                            // with one slope sign alternate between the negative and positive
                            // groups below.
                            if (turn % 2 == 1)
                                nextSlope *= -1d;
                            // Buckets by magnitude: below 0.25 a side placement, 0.25 to 1 and 1
                            // to 4 diagonals, above 4 top or bottom. Example: slope 2 picks
                            // TopLeft, slope -0.5 picks BottomLeft.
                            if (nextSlope < 0d)
                            {
                                if (nextSlope > -1d)
                                {
                                    if (nextSlope > -0.25)
                                        lastLabel.SetPlacement(LabelPlacement.Right);
                                    else
                                        lastLabel.SetPlacement(LabelPlacement.BottomLeft);
                                }
                                else
                                {
                                    if (nextSlope < -4d)
                                        lastLabel.SetPlacement(LabelPlacement.Bottom);
                                    else
                                        lastLabel.SetPlacement(LabelPlacement.BottomRight);
                                }
                            }
                            else
                            {
                                if (nextSlope < 1d)
                                {
                                    if (nextSlope < 0.25)
                                        lastLabel.SetPlacement(LabelPlacement.Left);
                                    else
                                        lastLabel.SetPlacement(LabelPlacement.TopRight);
                                }
                                else
                                {
                                    if (nextSlope > 4d)
                                        lastLabel.SetPlacement(LabelPlacement.Top);
                                    else
                                        lastLabel.SetPlacement(LabelPlacement.TopLeft);
                                }
                            }
                        }
                        // Every side but the chosen one is excluded, so MoveAwayFrom later cannot
                        // change this label's side and instead pushes it further out.
                        lastLabel.SetSides(LabelSide.All & ~lastLabel.GetPlacementSide());
                        turn++;
                    }
                    previousX = lastX;
                    previousY = lastY;
                    lastX = x;
                    lastY = y;
                    lastLabel = label;
                }
            }
            else if (tryAllPlacements)
            {
                // Uniform mode: all labels take the same placement, each of the eight is scored,
                // and the cheapest is applied to all.
                double bestCost = double.PositiveInfinity;
                LabelPlacement bestPlacement = LabelPlacement.Bottom;
                LabelPlacement placement = LabelPlacement.Bottom;
                foreach (PointLabel label in working)
                    label.SetPlacement(LabelPlacement.Bottom);
                // All labels advance together, so the loop ends after eight rounds when the last
                // label wraps back to Bottom; with no labels it runs once.
                do
                {
                    double cost = 0d;
                    foreach (PointLabel label in working)
                    {
                        // A placement excluded for any label rules out the whole round.
                        if (!label.IsPlacementFree())
                        {
                            cost = double.PositiveInfinity;
                            break;
                        }
                        foreach (PointLabel other in working)
                        {
                            double overlap = label.GetOverlapCost(other);
                            // With weightOverlap the overlap areas add up; otherwise each pair
                            // with a nonzero cost adds 1, so the score counts touching pairs.
                            cost += weightOverlap ? overlap : (overlap > 0d ? 1 : 0);
                        }
                    }
                    if (cost < bestCost)
                    {
                        bestCost = cost;
                        bestPlacement = placement;
                    }
                    foreach (PointLabel label in working)
                    {
                        label.NextPlacement();
                        placement = label.GetPlacement();
                    }
                } while (placement != LabelPlacement.Bottom);
                // If every round was ruled out, the labels stay at Bottom, where the last advance
                // left them.
                if (!double.IsPositiveInfinity(bestCost))
                {
                    foreach (PointLabel label in working)
                        label.SetPlacement(bestPlacement);
                }
            }
            // Baseline count of labels that overlap at least one other label, compared with the
            // count after the first adjustment pass.
            int collisions = 0;
            foreach (PointLabel label in working)
            {
                bool overlapping = false;
                foreach (PointLabel other in working)
                {
                    if (label == other) continue;
                    if (label.Overlaps(other))
                        overlapping = true;
                }
                if (overlapping)
                    ++collisions;
            }
            bool moved;
            // Each pass moves every overlapping label away from each label it overlaps, recounts
            // collisions and snapshots the result as clones; passes repeat while something moved
            // and the elapsed time is within maximumTime.
            do
            {
                moved = false;
                int previousCollisions = collisions;
                collisions = 0;
                try
                {
                    foreach (PointLabel label in working)
                    {
                        bool overlapping = false;
                        foreach (PointLabel other in working)
                        {
                            if (label == other) continue;
                            if (!label.Overlaps(other)) continue;
                            overlapping = true;
                            if (label.MoveAwayFrom(other))
                                moved = true;
                        }
                        if (overlapping)
                            ++collisions;
                    }
                }
                catch
                {
                    // Any exception ends the loop after this pass is snapshotted, as if nothing
                    // had moved.
                    moved = false;
                }
                // A pass that raised the count is discarded: arrangedLabels keeps the previous
                // snapshot, or after the first pass the list copied from labels.
                if (collisions > previousCollisions)
                    break;
                arrangedLabels = new System.Collections.ArrayList();
                // Clone keeps the copy's current placement and sides but resets the working label
                // to its initial sides and placement index 0, so later passes do not alter the
                // snapshot.
                foreach (PointLabel label in working)
                    arrangedLabels.Add(label.Clone());
                // TickCount is in milliseconds; example: with MaximumTime 50, passes continue
                // until more than 50 ms have elapsed or nothing moved.
                this.arrangeTime = Environment.TickCount - startTime;
            } while (this.arrangeTime <= this.maximumTime && moved);
            // When the last pass moved nothing and left no overlapping labels, Arrange returns
            // without running the collision threshold check or the hiding pass.
            if (!moved && collisions == 0)
                return;
            // Too many colliding labels abandons the arrangement in favour of the labels list.
            // Example: 10 labels with MaximumCollisions 0.5 fall back when more than 5 still
            // collide.
            if (collisions > arrangedLabels.Count * this.maximumCollisions)
                arrangedLabels = labels;
            // Of each overlapping pair, the second label met is hidden; a hidden box no longer
            // counts against other boxes, but the anchor-square checks ignore visibility.
            foreach (PointLabel label in arrangedLabels)
            {
                foreach (PointLabel other in arrangedLabels)
                {
                    if (label == other) continue;
                    if (label.Overlaps(other))
                        other.SetVisible(false);
                }
            }
        }

        private void ClearArrangement()
        {
            arrangedLabels = null;
        }

        private void Repaint()
        {
            if (ambient != null)
                ambient.Repaint();
        }

        /// <summary>
        /// Turns automatic arrangement off until RestoreAutoArrange and remembers the previous
        /// value; calling it twice in a row saves false the second time.
        /// </summary>
        internal void SaveAutoArrange()
        {
            this.savedAutoArrange = this.autoArrange;
            this.autoArrange = false;
        }

        /// <summary>
        /// Puts back the saved value (false if nothing was saved) and drops the cached arrangement;
        /// a repaint is requested only when automatic arrangement is back on.
        /// </summary>
        internal void RestoreAutoArrange()
        {
            this.autoArrange = this.savedAutoArrange;
            this.ClearArrangement();
            if (this.autoArrange)
                this.Repaint();
        }

        [Internal.EldevexDescriptionAttribute("PointLabelOrganizer.MaximumTime")]
        [DefaultValue(50)]
        [NotifyParentProperty(true)]
        public int MaximumTime
        {
            get
            {
                return this.maximumTime;
            }
            set
            {
                // Takes effect at the next arrangement; unlike the other settings it neither
                // clears the cache nor repaints.
                this.maximumTime = value;
            }
        }

        [Internal.EldevexDescriptionAttribute("PointLabelOrganizer.MaximumCollisions")]
        [DefaultValue(0.5)]
        [NotifyParentProperty(true)]
        public double MaximumCollisions
        {
            get
            {
                return this.maximumCollisions;
            }
            set
            {
                // Fraction of arranged labels that may still collide before Arrange falls back to
                // the unarranged list.
                this.maximumCollisions = value;
                this.ClearArrangement();
                this.Repaint();
            }
        }

        [Internal.EldevexDescriptionAttribute("PointLabelOrganizer.Enabled")]
        [NotifyParentProperty(true)]
        [DefaultValue(false)]
        public bool Enabled
        {
            get
            {
                return this.enabled;
            }
            set
            {
                this.enabled = value;
                this.ClearArrangement();
                this.Repaint();
            }
        }

        [NotifyParentProperty(true)]
        [Internal.EldevexDescriptionAttribute("PointLabelOrganizer.AutoArrange")]
        [DefaultValue(false)]
        public bool AutoArrange
        {
            get
            {
                return this.autoArrange;
            }
            set
            {
                // Turning automatic arrangement on also enables the organizer; turning it off
                // leaves Enabled as it is.
                this.autoArrange = value;
                if (this.autoArrange)
                    this.enabled = true;
                this.ClearArrangement();
                this.Repaint();
            }
        }

        [NotifyParentProperty(true)]
        [DefaultValue(true)]
        [Internal.EldevexDescriptionAttribute("PointLabelOrganizer.Cache")]
        public bool Cache
        {
            get
            {
                return this.cache;
            }
            set
            {
                this.cache = value;
                // Switching caching off drops the current arrangement at once.
                if (!this.cache) arrangedLabels = null;
            }
        }

        /// <summary>
        /// One label: its text, anchor, style, and the current and initial placement, offset and
        /// excluded sides that arranging changes and resets.
        /// </summary>
        private class PointLabel : System.IDisposable
        {
            /// <summary>
            /// Index order matches the LabelPlacement values, which GetPlacement and SetPlacement
            /// cast directly; each entry gives the text alignments that select it, the side flag it
            /// occupies, and the angle in degrees of its offset from the anchor.
            /// </summary>
            private static PlacementInfo[]
                Placements = new PlacementInfo[]
                {
                    new PlacementInfo(StringAlignment.Center, StringAlignment.Far, LabelSide.Bottom,
                        90), new PlacementInfo(StringAlignment.Center, StringAlignment.Near, LabelSide.Top,
                        270), new PlacementInfo(StringAlignment.Near, StringAlignment.Center, LabelSide.Left,
                        0), new PlacementInfo(StringAlignment.Far, StringAlignment.Center, LabelSide.Right,
                        180), new PlacementInfo(StringAlignment.Far, StringAlignment.Far, LabelSide.BottomRight,
                        135), new PlacementInfo(StringAlignment.Near, StringAlignment.Far, LabelSide.BottomLeft,
                        45), new PlacementInfo(StringAlignment.Far, StringAlignment.Near, LabelSide.TopRight,
                        225), new PlacementInfo(StringAlignment.Near, StringAlignment.Near, LabelSide.TopLeft,
                        315)
                };

            private Point anchor;

            private int
                width;

            private int height;

            private string text;

            private Brush
                brush;

            private Pen pen;

            private Color
                textColor;

            private Font font;

            private int
                offset;

            private int initialOffset;

            /// <summary>
            /// Index into Placements; initialPlacement is the value MoveAwayFrom returns to before
            /// searching for a free side.
            /// </summary>
            private int placement;

            private int initialPlacement;

            /// <summary>
            /// Sides this label may not use; initialExcludedSides is what MoveAwayFrom restores
            /// when it pushes the label further out.
            /// </summary>
            private
                PointLabelOrganizer.LabelSide excludedSides = 0;

            private PointLabelOrganizer.LabelSide initialExcludedSides = 0;

            private bool visible = true;

            /// <summary>
            /// The starting placement is the entry whose alignments equal the text's; Center with
            /// Center matches none of the eight, which leaves index 0 (Bottom).
            /// </summary>
            public PointLabel(Internal.DrawText drawText, string text, Point anchor, int offset, Font font,
                Brush brush, Pen pen)
            {
                this.text = text;
                this.anchor = anchor;
                this.initialOffset = offset;
                this.offset = offset;
                this.font = font;
                this.brush = brush;
                this.pen = pen;
                this.textColor = drawText.Color;
                for (int index = 0; index < Placements.Length; ++index)
                    if (Placements[index].HorizontalAlignment == drawText.Alignment &&
                        Placements[index].VerticalAlignment == drawText.LineAlignment)
                    {
                        this.initialPlacement = index;
                        this.placement = index;
                    }
            }

            public void Dispose()
            {
                if (this.brush != null)
                    this.brush.Dispose();
                if (this.pen != null)
                    this.pen.Dispose();
            }

            /// <summary>
            /// Shares the source's brush and pen objects rather than copying them.
            /// </summary>
            public void CopyStyle(PointLabelOrganizer.PointLabel source)
            {
                this.brush = source.brush;
                this.pen = source.pen;
            }

            /// <summary>
            /// Matches labels by anchor, the same Font object, text, initial placement and initial
            /// offset; brush, pen and color are ignored, which lets AddLabel reuse an arrangement
            /// when only the style changed.
            /// </summary>
            public override bool Equals(object obj)
            {
                PointLabelOrganizer.PointLabel other = obj as PointLabelOrganizer.PointLabel;
                if (other == null) return false;
                if (!(anchor == other.anchor)) return false;
                if ((object)this.font != (object)other.font) return false;
                if (!(text == other.text)) return false;
                if (initialPlacement != other.initialPlacement) return false;
                return initialOffset == other.initialOffset;
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            public Point GetAnchor()
            {
                return this.anchor;
            }

            public PointLabelOrganizer.LabelSide GetSides()
            {
                return this.excludedSides;
            }

            public void SetSides(PointLabelOrganizer.LabelSide sides)
            {
                this.initialExcludedSides = this.excludedSides = sides;
            }

            /// <summary>
            /// Truncates the exact bounds to integers, for drawing and for FitInto.
            /// </summary>
            public Rectangle GetBounds()
            {
                RectangleF bounds = this.GetExactBounds();
                return new Rectangle((int)bounds.Left, (int)bounds.Top, (int)bounds.Width, (int)bounds.Height);
            }

            /// <summary>
            /// Puts the width by height box on the side of the anchor given by the placement, moved
            /// out by offset along the entry's angle. Example: Bottom (90 degrees) with offset 10
            /// gives dx 0 and dy 10, so the box is centered horizontally and ends 10 pixels above
            /// the anchor; TopLeft (315 degrees) gives dx 7 and dy -7 after truncation, so the box
            /// starts 7 right of and 7 below the anchor.
            /// </summary>
            public RectangleF GetExactBounds()
            {
                double angle = Placements[this.placement].Angle;
                LabelSide side = Placements[this.placement].Side;
                double radians = angle / 180d * Math.PI;
                int dx = (int)(Math.Cos(radians) * this.offset);
                int dy = (int)(Math.Sin(radians) * this.offset);
                float x = this.anchor.X;
                float y = this.anchor.Y;
                switch (side)
                {
                    case LabelSide.BottomRight:
                    {
                        x -= this.width - dx;
                        y -= this.height + dy;
                        break;
                    }
                    case LabelSide.Bottom:
                    {
                        x -= (this.width + 1) / 2;
                        y -= this.height + dy;
                        break;
                    }
                    case LabelSide.BottomLeft:
                    {
                        x += dx;
                        y -= this.height + dy;
                        break;
                    }
                    case LabelSide.Right:
                    {
                        x -= this.width - dx;
                        y -= (this.height + 1) / 2;
                        break;
                    }
                    case LabelSide.Left:
                    {
                        x += dx;
                        y -= (this.height + 1) / 2;
                        break;
                    }
                    case LabelSide.TopRight:
                    {
                        x -= this.width - dx;
                        y -= dy;
                        break;
                    }
                    case LabelSide.Top:
                    {
                        x -= (this.width + 1) / 2;
                        y -= dy;
                        break;
                    }
                    case LabelSide.TopLeft:
                    {
                        x += dx;
                        y -= dy;
                        break;
                    }
                }
                return new RectangleF(x, y, this.width, this.height);
            }

            /// <summary>
            /// The corner or edge midpoint of the box that faces the anchor, where Draw starts the
            /// leader line; Point.Empty for any side outside the eight cases.
            /// </summary>
            public Point GetConnectionPoint()
            {
                LabelSide side = Placements[this.placement].Side;
                Rectangle bounds = this.GetBounds();
                switch (side)
                {
                    case LabelSide.BottomRight:
                    {
                        return new Point(bounds.Right, bounds.Bottom);
                    }
                    case LabelSide.Bottom:
                    {
                        return new Point((bounds.Left + bounds.Right + 1) / 2, bounds.Bottom);
                    }
                    case LabelSide.BottomLeft:
                    {
                        return new Point(bounds.Left, bounds.Bottom);
                    }
                    case LabelSide.Right:
                    {
                        return new Point(bounds.Right, (bounds.Bottom + bounds.Top + 1) / 2);
                    }
                    case LabelSide.Left:
                    {
                        return new Point(bounds.Left, (bounds.Bottom + bounds.Top + 1) / 2);
                    }
                    case LabelSide.TopRight:
                    {
                        return new Point(bounds.Right, bounds.Top);
                    }
                    case LabelSide.Top:
                    {
                        return new Point((bounds.Left + bounds.Right + 1) / 2, bounds.Top);
                    }
                    case LabelSide.TopLeft:
                    {
                        return new Point(bounds.Left, bounds.Top);
                    }
                }
                return Point.Empty;
            }

            /// <summary>
            /// Box against box counts only when both labels are visible; each box is also tested
            /// against the other's anchor, a 6 by 6 square centered on it, regardless of
            /// visibility.
            /// </summary>
            public bool Overlaps(PointLabelOrganizer.PointLabel other)
            {
                RectangleF bounds = this.GetExactBounds(), otherBounds = other.GetExactBounds();
                if (this.visible && other.visible && bounds.IntersectsWith(otherBounds)) return true;
                Point point = this.GetAnchor();
                RectangleF pointArea = new RectangleF(point.X - 3, point.Y - 3, 6, 6);
                Point otherPoint = other.GetAnchor();
                RectangleF otherPointArea = new RectangleF(otherPoint.X - 3, otherPoint.Y - 3, 6, 6);
                if (bounds.IntersectsWith(otherPointArea)) return true;
                return otherBounds.IntersectsWith(pointArea);
            }

            /// <summary>
            /// Scores only boxes that cover anchors: the area of this box over the other's anchor
            /// square, plus the other box over this anchor square, plus the part those two regions
            /// share. Box-on-box overlap adds nothing; example: this box covering the other's whole
            /// square scores 36.
            /// </summary>
            public double GetOverlapCost(PointLabelOrganizer.PointLabel other)
            {
                RectangleF bounds = this.GetExactBounds(), otherBounds = other.GetExactBounds();
                Point point = this.GetAnchor();
                RectangleF pointArea = new RectangleF(point.X - 3, point.Y - 3, 6, 6);
                Point otherPoint = other.GetAnchor();
                RectangleF otherPointArea = new RectangleF(otherPoint.X - 3, otherPoint.Y - 3, 6, 6);
                bounds.Intersect(otherPointArea);
                otherBounds.Intersect(pointArea);
                RectangleF common = bounds;
                common.Intersect(otherBounds);
                return common.Width*common.Height + bounds.Width*bounds.Height + otherBounds.Width*otherBounds.Height;
            }

            public PointLabelOrganizer.LabelPlacement GetPlacement()
            {
                return (PointLabelOrganizer.LabelPlacement)this.placement;
            }

            /// <summary>
            /// Sets both the current and the initial placement, so MoveAwayFrom later returns to
            /// this value.
            /// </summary>
            public void SetPlacement(PointLabelOrganizer.LabelPlacement value)
            {
                this.initialPlacement = this.placement = (int)value;
            }

            public bool IsVisible()
            {
                return this.visible;
            }

            public void SetVisible(bool value)
            {
                this.visible = value;
            }

            public override string ToString()
            {
                return this.text;
            }

            /// <summary>
            /// Sizes are truncated to whole pixels.
            /// </summary>
            public void MeasureText(Internal.IGraphicsEx graphics)
            {
                SizeF size = graphics.MeasureString(text, font);
                this.width = (int)size.Width;
                this.height = (int)size.Height;
            }

            public bool IsPlacementFree()
            {
                PointLabelOrganizer.LabelSide side = this.GetPlacementSide();
                return (side & this.excludedSides) == 0;
            }

            /// <summary>
            /// Advances to the next of the eight entries, wrapping from 7 back to 0.
            /// </summary>
            public void NextPlacement()
            {
                this.placement = ++this.placement%Placements.Length;
            }

            public PointLabelOrganizer.LabelSide GetPlacementSide()
            {
                return Placements[this.placement].Side;
            }

            /// <summary>
            /// Excludes every placement whose integer box is not fully inside area, then restores
            /// the current placement; the result replaces both excluded-side sets, discarding any
            /// earlier exclusions.
            /// </summary>
            public void FitInto(RectangleF area)
            {
                int savedPlacement, count;
                savedPlacement = this.placement;
                count = Placements.Length;
                this.initialExcludedSides = 0;
                this.placement = 0;
                for (; this.placement < count; this.placement++)
                {
                    if (area.Contains(this.GetBounds())) continue;
                    this.initialExcludedSides |= Placements[this.placement].Side;
                }
                this.placement = savedPlacement;
                this.excludedSides = this.initialExcludedSides;
            }

            /// <summary>
            /// Excludes the side pointing toward the other anchor and the side in use, then moves
            /// to the first free placement counting from the initial one. When no side is left
            /// free, the label instead steps one pixel further out with its initial sides and
            /// placement. Returns whether anything changed.
            /// </summary>
            public bool MoveAwayFrom(PointLabelOrganizer.PointLabel other)
            {
                Point from = this.GetAnchor(), to = other.GetAnchor();
                // Angle of the other anchor from this one in degrees, folded into 0 to 360; each
                // 45-degree sector centered on a multiple of 45 maps to one side. Example: the
                // other 10 right and 10 down gives 45 degrees, which excludes BottomLeft.
                double radians = Math.Atan2(to.Y - from.Y, to.X - from.X),
                    angle = radians*180/Math.PI;
                if (angle < 0) angle += 360;
                if (angle < 22.5)
                    this.excludedSides |= LabelSide.Left;
                else if (angle < 67.5)
                    this.excludedSides |= LabelSide.BottomLeft;
                else if (angle < 112.5)
                    this.excludedSides |= LabelSide.Bottom;
                else if (angle < 157.5)
                    this.excludedSides |= LabelSide.BottomRight;
                else if (angle < 202.5)
                    this.excludedSides |= LabelSide.Right;
                else if (angle < 247.5)
                    this.excludedSides |= LabelSide.TopRight;
                else if (angle < 292.5)
                    this.excludedSides |= LabelSide.Top;
                else if (angle < 337.5)
                    this.excludedSides |= LabelSide.TopLeft;
                else
                    this.excludedSides |= LabelSide.Left;
                this.excludedSides |= this.GetPlacementSide();
                if (this.excludedSides == LabelSide.All)
                {
                    this.offset++;
                    this.excludedSides = this.initialExcludedSides;
                    this.placement = this.initialPlacement;
                    return true;
                }
                this.placement = this.initialPlacement;
                bool moved = false;
                // Ends because at least one side is still free; example: starting at Bottom with
                // Bottom and Top excluded, it steps to Left.
                while (!this.IsPlacementFree())
                {
                    this.NextPlacement();
                    moved = true;
                }
                return moved;
            }

            /// <summary>
            /// Returns a memberwise copy that keeps the current state, then resets this label to
            /// its initial excluded sides and placement index 0; the copy shares the text, font,
            /// brush and pen objects.
            /// </summary>
            public PointLabelOrganizer.PointLabel Clone()
            {
                PointLabelOrganizer.PointLabel copy = (PointLabel)this.MemberwiseClone();
                this.excludedSides = this.initialExcludedSides;
                this.placement = 0;
                return copy;
            }

            /// <summary>
            /// Fills and outlines the box when a brush or pen is set, draws a leader line with the
            /// pen from the facing edge to the anchor, then draws the text in the box with a brush
            /// made from the stored color.
            /// </summary>
            public void Draw(Internal.IGraphicsEx graphics, StringFormat format)
            {
                Rectangle bounds = this.GetBounds();
                if (this.brush != null)
                    graphics.FillRectangle(brush, bounds);
                if (this.pen != null)
                {
                    graphics.DrawRectangle(pen, bounds);
                    Point connection = this.GetConnectionPoint();
                    graphics.DrawLine(pen, connection.X, connection.Y, anchor.X, anchor.Y);
                }
                Brush textBrush = new SolidBrush(this.textColor);
                graphics.DrawString(text, font, textBrush, bounds, format);
                textBrush.Dispose();
            }
            /// <summary>
            /// One row of the Placements table.
            /// </summary>
            private struct PlacementInfo
            {
                public System.Drawing.StringAlignment HorizontalAlignment;

                public System.Drawing.StringAlignment VerticalAlignment;

                public PointLabelOrganizer.LabelSide Side;

                public double Angle;

                public PlacementInfo(StringAlignment horizontalAlignment, StringAlignment verticalAlignment,
                    PointLabelOrganizer.LabelSide side, double angle)
                {
                    this.HorizontalAlignment = horizontalAlignment;
                    this.VerticalAlignment = verticalAlignment;
                    this.Side = side;
                    this.Angle = angle;
                }
            }
        }

        private enum LabelPlacement
        {
            Bottom = 0,

            Top = 1,

            Left = 2,

            Right = 3,

            BottomRight = 4,

            BottomLeft = 5,

            TopRight = 6,

            TopLeft = 7,
        }

        /// <summary>
        /// Bit flags, so several sides can be excluded at once; All has all eight bits set.
        /// </summary>
        private enum LabelSide
        {
            BottomRight = 1,

            Bottom = 2,

            BottomLeft = 4,

            Right = 8,

            Left = 16,

            TopRight = 32,

            Top = 64,

            TopLeft = 128,

            All = BottomRight | Bottom | BottomLeft | Right | Left | TopRight | Top | TopLeft,
        }
    }
}
