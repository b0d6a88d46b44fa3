using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Adornments;
using Rectangle=System.Drawing.Rectangle;
using Point=System.Drawing.Point;

namespace DravoTec.WinForms {
    /// <summary>
    /// This is the main DravoTec chart control that can be used to create all types of charts.
    /// </summary>
    public partial class Chart : Control, IDeserializationCallback, IFrameClient, IAdornmentHost, IContainerX, IDualData, IDataAmbient, IPaintDCHost, IPersistable, ISerializable, ISupportInitialize, IChartHost
	{
        /// <summary>
        /// Occurs when a mouse button is pressed while the pointer is over some piece of data in the chart
		/// </summary>
		protected internal void OnMouseDown(HitTestEventArgs args) {
			HitTestEventHandler Event;
			// Events are raised only while AllowEvents is true; otherwise the call is silently
			// dropped.
			if (AllowEvents) {
				// The handler field is copied to a local before the null test so that a handler
				// removed on another thread between the test and the call cannot leave a null
				// delegate to invoke.
				if ((Event = mouseDownHandler) != null)
					Event(this, args);
            }
        }
        /// <summary>
        /// Occurs when a mouse button is released while the pointer is over some piece of data in the chart
        /// </summary>
		protected internal void OnMouseUp(HitTestEventArgs args) {
            HitTestEventHandler Event;
            // Same pattern as OnMouseDown: gate on AllowEvents, then invoke a local copy of the
            // delegate.
            if (AllowEvents) {
				if ((Event = mouseUpHandler) != null)
					Event(this, args);
			}
        }
        /// <summary>
        /// Occurs when the the mouse pointer is moved over the chart while some piece of data in the chart is tagged
        /// </summary>
		protected internal void OnMouseMove(HitTestEventArgs args) {
            HitTestEventHandler Event;
            // Raised on every move while data is tagged, so handlers here run often and should
            // stay light.
            if (AllowEvents) {
                if ((Event = mouseMoveHandler) != null)
                    Event(this, args);
            }
        }
        /// <summary>
        /// Occurs when the user has double clicked on a data label
        /// </summary>
		protected internal void OnDataChangedByUser(PointLabelEventArgs e) {
            PointLabelEventHandler labelChanged;
            // The handler is read once into a local so the null check and the call see the same
            // delegate.
            if (AllowEvents) {
                if ((labelChanged = dataChangedByUserHandler) != null) 
                    labelChanged(this, e);
            }
        }
        /// <summary>
		/// This method is called when the user wants to show a Tootip.
        /// </summary>
		protected internal void OnGetTip(GetTipEventArgs e) {
            GetTipEventHandler tooltip;
            // With no handler attached, the GetTipEventArgs pass through unchanged.
            if (AllowEvents) {
				if((tooltip = getTipHandler) != null)
					tooltip(this, e);
			}
		}

		#region Not Supported Properties

		/// <summary>
        /// This property is not supported. Use the Titles property instead.
        /// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never), Browsable(false), Bindable(false)]
		public override string Text {
			get {
				// Reading Text always yields null rather than an empty string, so callers must
				// handle null.
				return null;
			}
			set {
				// Any assignment throws, including from designer code; titles are set through
				// Titles instead.
				throw new System.NotSupportedException("Use Titles property instead.");
			}
		}

        /// <summary>
        /// This property is not supported. Use the Background property instead.
        /// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
		public override Image BackgroundImage {
			get {
				// Always null, so the base class never sees a background image to draw.
				return null;
			}
			set {
				throw new System.NotSupportedException("Use Background property to set an ImageBackground object.");
			}
		}

        /// <summary>
        /// This property is not supported. 
        /// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
		public override ImageLayout BackgroundImageLayout {
			get {
				// Reports None to match the BackgroundImage getter, which always returns null.
				return ImageLayout.None;
			}
			set {
				throw new System.NotSupportedException("Use Background property to set an ImageBackground object.");
			}
		}

        /// <summary>
        /// AutoSize property is not supported
        /// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
		public override bool AutoSize {
			get {
				// Always reports true, and the setter ignores assignments without throwing, unlike
				// the other overrides here.
				return true;
			}
			set {
			}
		}

        /// <summary>
        /// Gets or sets the shortcut menu associated with the chart. 
        /// </summary>
        /// <value>This property is not relevant for this class.</value>
        /// <remarks>Use the <see cref="Commands"/> property to control the context menus.</remarks>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never)]
		public override ContextMenuStrip ContextMenuStrip {
			get {
				// Context menus come from Commands, so this getter never returns a menu.
				return null;
			}
			set {
				throw new System.NotSupportedException("Use Commands property instead.");
			}
		}

		/// <summary>
		/// Nested holder grouping flags, series and point attributes and both label collections as
		/// one layout.
		/// </summary>
		private class ChartLayout {
            public MultiFlag Flags;
            public SeriesAttributesCollection SeriesAttributes;
            public PointAttributesCollection PointAttributes;
            public ILabelCollection Labels, OtherLabels;
        }
        #endregion

    }
}
