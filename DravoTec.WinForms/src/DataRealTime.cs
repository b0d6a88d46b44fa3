using System;
using System.Drawing;

using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	#region public class RealTimeSettings : IPersistable

	/// <summary>
	/// RealTime specific settings.
	/// </summary>
	public class RealTimeSettings : IPersistable
	{
		#region attributes
		IDataEx data;
		IDataAmbient ambient;
		Line loopMarker;
		int bufferSize;
		RealTimeMode mode;
		int bufferHead;
		int addedPoints;
		int dataOffset;
		int labelOffset;
		RealTimeFlags realTimeFlags;
		#endregion

		/// <summary>
		/// Constructs a RealTimeSettings class.
		/// </summary>
		public RealTimeSettings()
		{
		}

		internal RealTimeSettings(DataValues dataValues)
		{
			Bind(dataValues);
		}

		#region internal members
		internal void Bind(DataValues dataValues) 
		{
			data = dataValues;
			ambient = dataValues.Ambient;
		}

		void IPersistable.Serialize(bool write, IPersistBase stream) 
		{
			stream.Serialize("BufferSize",ref bufferSize,0);
			stream.Serialize("BufferHead",ref bufferHead,0);
			stream.Serialize("AddedPoints",ref addedPoints,0);
			stream.Serialize("DataOffset",ref dataOffset,0);
			stream.Serialize("LabelOffset",ref labelOffset,0);
			mode = (RealTimeMode) stream.Serialize("Mode",mode,RealTimeMode.Scroll);
			realTimeFlags = (RealTimeFlags) stream.Serialize("Flags",realTimeFlags,RealTimeFlags.None);
			loopMarker = (Line) stream.Serialize("LoopMarker",loopMarker,	"Line",ObjFlags.None);
		}

		internal void Reset() 
		{
			//reset read index
			bufferHead = 0;

			// Offsets restart with the read index so that labels and data line up again from the
			// first slot.
			labelOffset = dataOffset = 0;

			// When points are added without removal and the buffer is not full, the points there
			// move toward the end to make room for the added ones at the start.
			if ((realTimeFlags & RealTimeFlags.AddWithoutRemove) != RealTimeFlags.None
				&& (realTimeFlags & RealTimeFlags.BufferFull) == RealTimeFlags.None)
			{
				data.ShiftData(addedPoints);
			}
			// The full state is cleared after the shift test, because that test reads it.
			realTimeFlags = realTimeFlags & ~(RealTimeFlags.BufferFull);
        }

		internal Int32 GetBufferIndex(Int32 index,Boolean absolute)
		{
            if (absolute) return index;
            // Maps a logical position to a ring slot. With bufferSize 10 and bufferHead 7, index 5
            // maps to slot 2. A zero bufferSize would divide by zero here.
            return (index + bufferHead) % bufferSize;
        }

		internal Int32 ResolveIndex(Int32 index) 
		{
			// With no ring buffer, the index counts from the last point, so index 0 resolves to
			// Points - 1.
			if (bufferSize == 0) return data.Points - index - 1;

            Boolean bufferFull = (realTimeFlags & RealTimeFlags.BufferFull) != RealTimeFlags.None;
			Int32 position = 0;
			if ((realTimeFlags & RealTimeFlags.AddAndRemove) != RealTimeFlags.None)
			{
				// When scrolling into a full buffer, the ring head already marks the oldest point.
				// Before it fills, positions count back from the newest point.
				if (bufferFull) position = index;
				else position = data.Points - index - 1;
			}
			else if ((realTimeFlags & RealTimeFlags.AddWithoutRemove) != RealTimeFlags.None)
			{
				if (!bufferFull)
				{
					position = index;
				}
				else
				{
					// When adding into a full buffer, positions count back from the buffer end. A
					// negative result wraps once, which covers an index up to twice bufferSize.
					position = bufferSize - index - 1;
					if (position < 0) position += bufferSize;
				}
			}
			return GetBufferIndex(position,false);
		}
		#endregion

		#region public members
		internal Boolean AddingValues 
		{
			get{ return ((realTimeFlags & (RealTimeFlags.AddWithoutRemove|RealTimeFlags.AddAndRemove)) != 0); }
		}

		internal Int32 BufferHead 
		{
			get{ return bufferHead; }
		}

		internal Int32 DataOffset 
		{
			get{ return dataOffset; }
		}

		internal Int32 LabelOffset 
		{
			get{ return labelOffset; }
		}

		void Repaint(RepaintFlags flags) 
		{
			if (ambient != null) ambient.Repaint(flags);
		}

		/// <summary>
		/// Size of buffer that stores data in RealTime mode.
		/// </summary>
		public int BufferSize
		{
			get
			{ 
				return bufferSize;
			}
			set
			{ 
				// Changing the size clears all data but keeps the series count and at most
				// bufferSize points. A size of zero disables the ring.
				bufferSize = value;

				// reset current size
				Int32 seriesCount = data.Series;
				Int32 pointsCount = data.Points;

				data.SuspendUpdate();
				data.Clear();
				data.Series = seriesCount;
				// Math.Min(pointsCount, 0) yields zero points when the buffer is turned off.
				data.Points = Math.Min(pointsCount,bufferSize);
				data.ResumeUpdate();

				Repaint( RepaintFlags.PaintArea
					| RepaintFlags.LabelSidesAndScrollBarY
					| RepaintFlags.DATA
					);
			}
		}

		/// <summary>
		/// RealTimeMode enabled.
		/// </summary>
		public RealTimeMode Mode
		{
			get
			{
				return mode;
			}
			set
			{
				mode = value;
				Repaint( RepaintFlags.DATA);
			}
		}

		/// <summary>
		/// <see cref="Line"/> object for loop marker
		/// </summary>
		public Line LoopMarker 
		{
			get
			{
				if (loopMarker == null) loopMarker = new Line(ambient,ElementColor.Border);
				return loopMarker;
			}
		}

		/// <summary>
		/// Buffer is full.
		/// </summary>
		/// <remarks>
		/// <para>This property is set to "true" when more then <see cref="BufferSize"/> points are added.</para>
		/// </remarks>
		public bool IsBufferFull
		{
			get
			{ 
				return (realTimeFlags & RealTimeFlags.BufferFull) != 0;
			}
		}

		/// <summary>
		/// Better performance in case of scrolling charts but drawing and labeling of the first scrolled series can be deteriorated.
		/// </summary>
		/// <remarks>Experiment with various series count and points count to see the difference.</remarks>
		public bool FastScroll
		{
			get
			{ 
				return (realTimeFlags & RealTimeFlags.FastScroll) != 0;
			}
			set
			{ 
				if (value) realTimeFlags |= RealTimeFlags.FastScroll;
				else realTimeFlags &= ~RealTimeFlags.FastScroll;
				Repaint( RepaintFlags.EFFECTS|RepaintFlags.DATA);
			}
		}

		/// <summary>
		/// Begins the interactive adding of values to the current or more probably new series.
		/// </summary>
		/// <param name="points">Number of points that you want to scroll or add.</param>
		/// <param name="action">Specifies that existing values can be moved or lost.</param>
		/// <exception cref="InvalidOperationException">Throws if the method is called again before <see cref="EndAddData"/>.</exception>
		/// <remarks>
		/// <para>Typically you call <b>BeginAddData</b> then add <see cref="DataValues.AddPoint"/> and/or <see cref="DataValues.InsertPoint"/> various times and finish with <see cref="EndAddData"/>.</para>
		/// </remarks>
		public void BeginAddData(int points,RealTimeAction action) 
		{
			// Either add flag marks an open Begin/End pair, so nesting throws.
			if (AddingValues) throw new InvalidOperationException("BeginAddData and EndAddData must be called in pairs");
			if (action == RealTimeAction.AddAndRemove)
			{
				// scroll the chart
				realTimeFlags = realTimeFlags | RealTimeFlags.AddAndRemove;
            }
			else 
			{
				// add points
				realTimeFlags = realTimeFlags | RealTimeFlags.AddWithoutRemove;
			}

			// get number of points that represent chart interval
			addedPoints = points;

			//add additional points
			points += data.Points;

			// correct the number of new points if necessary
			if (bufferSize != 0 && points > bufferSize)
			{
				// The request is capped at the buffer size and the buffer is marked full. With 8
				// existing points, 5 added and bufferSize 10, data.Points becomes 10.
				realTimeFlags |= RealTimeFlags.BufferFull;
				points = bufferSize;
			}

			data.Points = points;
			// Updates stay suspended until EndAddData resumes them.
			data.SuspendUpdate();
        }

        /// <summary>
        /// Ends the interactive adding of values to the current or more probably new series.
        /// </summary>
		/// <param name="scrollLabels">
		/// Specifies whether labels should be scroll instead of shift. It is possible to use scrolling only if the data in graph does not change except for
		/// the current <see cref="BeginAddData"/>/<b>EndAddData</b> call.
		/// </param>
		/// <param name="scrollToEnd">
		/// Specifies whether or not the view should be scrolled to end (last point).
		/// </param>
		/// <exception cref="InvalidOperationException">Throws if the method is called without a preceding <see cref="BeginAddData"/>.</exception>
		public void EndAddData(bool scrollLabels,bool scrollToEnd) 
		{
			if (!AddingValues) throw new InvalidOperationException("BeginAddData and EndAddData must be called in pairs");
			Boolean bufferFull = (realTimeFlags & RealTimeFlags.BufferFull) != 0;
			Boolean addAndRemove = (realTimeFlags & RealTimeFlags.AddAndRemove) != 0;
			Int32 index = bufferHead;
			if (bufferFull)
			{
				// Scrolling moves the head forward by the added count. Adding without removal
				// moves it back, and adding bufferSize before the modulo keeps the result
				// non-negative when addedPoints is at most bufferSize.
				if (addAndRemove) bufferHead = (index + addedPoints) % bufferSize;
				else bufferHead = (index + bufferSize - addedPoints) % bufferSize;
			}

			Boolean repaint = true;
			Axis axisX = ambient.GlobalAttributes.axisX;
			// A scrolled axis or a full buffer is handled by partial invalidation or scrolling
			// instead of a full repaint.
			if (axisX.ScrollSize != 0 || bufferFull)
			{
				repaint = false;
				if (mode == RealTimeMode.Loop)
				{
					Int32 ticksCount = 0;
					if ((ambient.GlobalAttributes.typeProp & GalleryProp.Marker) != 0)
					{
						ticksCount = ambient.GlobalAttributes.markerSize;
						// The marker width widens the invalidated band; without a loop marker it
						// widens by one.
						if (loopMarker == null) ticksCount++;
						else ticksCount += loopMarker.Width;
					}
					// Only the slots that were just written are invalidated. They begin at the old
					// head when scrolling and at the new head otherwise.
					Int32 point = addAndRemove ? index : bufferHead;
					for (Int32 k = 0; k < addedPoints; k++)
					{
						ambient.InvalidatePoint(point, ambient.GlobalAttributes.typeProp, true, scrollLabels, ticksCount);
						point++;
					}
				}
				else if (bufferFull)
				{
					dataOffset++;
					// Scrolling shifts the plot left by the added count; adding shifts it the
					// other way.
					if (addAndRemove) ambient.ScrollPlotArea(addedPoints, scrollLabels, false);
					else ambient.ScrollPlotArea(-addedPoints, scrollLabels, false);

					if (scrollLabels) labelOffset = dataOffset;

					if (scrollToEnd)
					{
						axisX.ScrollPosition = addAndRemove ? axisX.ScrollSize : 0;
					}
				}
				else if (scrollToEnd)
				{
					// Before the buffer fills, the scroll size does not yet include the new
					// points, so they are added here.
					axisX.ScrollPosition = addAndRemove ? axisX.ScrollSize + addedPoints : 0;
					repaint = true;
				}
			}

			// commit changes
			realTimeFlags &= ~(RealTimeFlags.AddAndRemove | RealTimeFlags.AddWithoutRemove);
			addedPoints = 0;
			// Flags are cleared before updates resume, so a later BeginAddData can start.
			data.ResumeUpdate();

			if (repaint) Repaint( RepaintFlags.AxisX | RepaintFlags.DATA);
		}
		#endregion
	}
	#endregion
}
