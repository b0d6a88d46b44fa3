/*
 * Implements the chart control's construction, binary serialization and designer persistence
 * rules, plus the public events it raises. The constructor validates a license and initializes
 * components with layout suspended. Serialization writes the whole chart as one binary byte array
 * under the key "Data", and the deserialization constructor reads it back. The ShouldSerialize and
 * Reset methods decide which properties the designer persists. IContainerX.GetAttributesBase
 * builds per-series and per-point drawing attributes from a clone of the global attributes. Each
 * event keeps its own delegate field with synchronized add and remove accessors, and an On method
 * that raises it only while AllowEvents is true.
 */
namespace DravoTec.WinForms
{
    using DravoTec.WinForms.Adornments;
    using DravoTec.WinForms.Internal;
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Drawing.Drawing2D;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Windows.Forms;
    using System.Runtime.CompilerServices;

    public partial class Chart : Control, IDeserializationCallback, IFrameClient, IAdornmentHost, IContainerX, IDualData, IDataAmbient, IPaintDCHost, IPersistable, ISerializable, ISupportInitialize, IChartHost
    {
        /// <summary>
        /// Layout stays suspended across license validation and both initialization calls, so any
        /// layout they request is deferred until ResumeLayout. LicenseManager.Validate throws
        /// LicenseException when no valid license is granted, so construction stops before any
        /// initialization runs.
        /// </summary>
        public Chart()
        {
            SuspendLayout();
            license = (ChartLicense) LicenseManager.Validate(typeof(Chart), this);
            InitializeComponents();
            InitializeComponent();
            ResumeLayout();
        }

        /// <summary>
        /// Chains to the public constructor first, so licensing and component setup are complete
        /// before Import loads the saved state. The stream is created read-only over the "Data"
        /// bytes written by GetObjectData, and the key must stay identical in both methods.
        /// </summary>
        protected Chart(SerializationInfo info, StreamingContext context) : this()
        {
            byte[] buffer = (byte[]) info.GetValue("Data", typeof(byte[]));
            MemoryStream input = new MemoryStream(buffer, false);
            Import(FileFormat.Binary, input);
        }

        /// <summary>
        /// Stores the complete chart as a single binary export rather than as separate fields. The
        /// protected deserialization constructor reads the same "Data" key back through Import.
        /// </summary>
        protected virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            MemoryStream output = new MemoryStream();
            Export(FileFormat.Binary, output);
            byte[] buffer = output.ToArray();
            info.AddValue("Data", buffer);
        }

        private void HandleUIObject(IUIObject obj)
        {
        }

        /// <summary>
        /// By designer convention, ShouldSerializeX methods are found by name and decide whether
        /// property X is written out. BackColor is persisted only when its value was not taken from
        /// the ambient source.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeBackColor() =>
            !backColorAmbient.IsFromAmbient;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeForeColor() =>
            !foreColorAmbient.IsFromAmbient;

        /// <summary>
        /// Only a solid ImageBorder can be skipped, and then only if its color does not need
        /// serializing. Any other border object, or an ImageBorder of another type, is always
        /// persisted.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeBorder()
        {
            ImageBorder border = frame.Border as ImageBorder;
            if (border == null)
            {
                return true;
            }
            if (border.Type != ImageBorderType.Solid)
            {
                return true;
            }
            return border.ShouldSerializeColor();
        }

        /// <summary>
        /// Every On method in this file checks this flag before invoking handlers. As written it
        /// returns true, so no event is suppressed.
        /// </summary>
        private bool AllowEvents =>
            true;

        /// <summary>
        /// Returns null when there are no global attributes. Otherwise it works on a clone, so the
        /// shared global attributes are never modified. Per-item defaults are applied only when
        /// both series and point differ from -1. The series attributes are then applied, followed
        /// by the point attributes, and finally any extra PointAttributes.
        /// </summary>
        DravoTec.WinForms.Internal.AttributesBase IContainerX.GetAttributesBase(int series, int point, object extra)
        {
            if (this.globalAttributes == null)
            {
                return null;
            }
            DravoTec.WinForms.Internal.AttributesBase attributesBase = this.globalAttributes.Attributes.GetClone();
            if ((attributesBase != null) && (series != -1) && (point != -1))
            {
                bool byPoint;
                // Chooses whether style varies by point or by series. One-series galleries and the
                // EachBar flag both vary by point. For example, series 2 and point 5 with EachBar
                // set give index 5, and without it give index 2.
                if ((this.globalAttributes.TypeProp & GalleryProp.OneSeries) != 0)
                {
                    byPoint = true;
                }
                else
                {
                    byPoint = attributesBase.IsFlag(AttributesFlags.EachBar);
                }
                int styleIndex = byPoint ? point : series;
                // The index is cast directly to HatchStyle and also used to pick the default
                // series color. The alternate color is derived from that chosen color with the
                // Opposite border effect.
                attributesBase.pattern = (HatchStyle) styleIndex;
                attributesBase.color = ((IAmbient) this).GetDefaultSeriesColor(styleIndex);
                attributesBase.alternateColor = DrawingHelpers.GetBorderColor(BorderEffect.Opposite, attributesBase.color);
                this.Series.ApplyAttributeAt(series, attributesBase);
                this.Points.LoadAttributes(series, point, attributesBase);
            }
            // The explicit cast means extra must be null or a PointAttributes. Any other type
            // throws InvalidCastException.
            PointAttributes extraAttributes = (PointAttributes) extra;
            if ((extraAttributes != null) && (attributesBase != null))
            {
                extraAttributes.Apply(attributesBase);
            }
            return attributesBase;
        }

        /// <summary>
        /// The getter calls EnsurePaletteNames before returning the array, so it is populated on
        /// first read. The setter stores the array without that step.
        /// </summary>
        string[] IContainerX.PaletteNames
        {
            get
            {
                this.EnsurePaletteNames();
                return this.customProperties;
            }
            set
            {
                this.customProperties = value;
            }
        }

        /// <summary>
        /// Stored inverted as the SkipSeriesGalleryValidation bit. A cleared bit, which is the zero
        /// state, reads as true. Setting true clears the bit, and setting false sets it.
        /// </summary>
        bool IContainerX.ValidateSeriesGallery
        {
            get => 
                ((this.stateFlags & ChartStateFlags.SkipSeriesGalleryValidation) == 0);
            set
            {
                if (value)
                {
                    this.stateFlags &= ~ChartStateFlags.SkipSeriesGalleryValidation;
                }
                else
                {
                    this.stateFlags |= ChartStateFlags.SkipSeriesGalleryValidation;
                }
            }
        }

        void IContainerX.SetDirty()
        {
            this.MarkDirty();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeGallery() => 
            this.globalAttributes.ShouldSerializeGallery();

        /// <summary>
        /// Returns false when there are no gallery attributes or they do not implement
        /// IPersistable. Otherwise it persists only for galleries up to Pyramid. That is the same
        /// threshold above which ApplyLayout requests a VirtualGallery repaint.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeGalleryAttributes()
        {
            Gallery gallery = this.globalAttributes.Gallery;
            if (this.GalleryAttributes == null)
            {
                return false;
            }
            if (!(this.GalleryAttributes is IPersistable))
            {
                return false;
            }
            return (gallery <= Gallery.Pyramid);
        }

        /// <summary>
        /// A SeriesPointIndex yields a PointTrackObject if either index is non-negative. For
        /// example, series -1 with point 3 is still tracked, while -1 with -1 gives null. Any other
        /// object is returned only if it already implements IUIObject, and null otherwise.
        /// </summary>
        IUIObject IPaintDCHost.BuildUIObject(object obj)
        {
            if (obj is SeriesPointIndex)
            {
                SeriesPointIndex index = (SeriesPointIndex) obj;
                if ((index.series >= 0) || (index.point >= 0))
                {
                    return new PointTrackObject(this, index.series, index.point, true, false);
                }
                return null;
            }
            return (obj as IUIObject);
        }

        /// <summary>
        /// The palette is written out only when IsCustomName returns true for the current name.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePalette() => 
            DravoTec.WinForms.Internal.Palette.IsCustomName(this.Palette);

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetPlotAreaColor()
        {
            this.PlotAreaColor = Color.Empty;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePlotAreaColor() => 
            !plotAreaColorAmbient.IsFromAmbient;

        /// <summary>
        /// Raises the adornment-dirty notification before the border adornment is replaced.
        /// ResetBackground follows the same order.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetBorder()
        {
            ((IAdornmentHost) this).OnAdornmentDirty(true, true);
            this.ResetBorderAdornment();
        }

        /// <summary>
        /// Only a linear GradientBackground can be skipped, and only when neither ColorFrom nor
        /// ColorTo needs serializing. Non-gradient backgrounds and other gradient types always
        /// return true.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeBackground()
        {
            GradientBackground background = this.frame.Background as GradientBackground;
            if (background != null)
            {
                if (background.Type == GradientType.Linear)
                {
                    if (background.ShouldSerializeColorFrom())
                    {
                        return true;
                    }
                    return background.ShouldSerializeColorTo();
                }
                return true;
            }
            return true;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetBackground()
        {
            ((IAdornmentHost) this).OnAdornmentDirty(true, true);
            this.ResetBackgroundAdornment();
        }

        /// <summary>
        /// Tests the defaultColor field, not the PageColor property. ResetPageColor assigns
        /// Color.Empty through the property.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePageColor() => 
            !this.defaultColor.IsEmpty;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetPageColor()
        {
            this.PageColor = Color.Empty;
        }

        /// <summary>
        /// Requires series attributes to exist and the SkipSeriesSerialization bit to be clear.
        /// This check reads InternalFlag, while ValidateSeriesGallery uses the stateFlags field.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeSeries() => 
            (this.HasSeriesAttributes && ((this.InternalFlag & ChartStateFlags.SkipSeriesSerialization) == 0));

        /// <summary>
        /// A null collection and an empty one both mean nothing is persisted. Titles and
        /// ConditionalAttributes use the same rule.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePoint()
        {
            if (this.pointAttributes != null)
            {
                return (this.pointAttributes.Count != 0);
            }
            return false;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeTitles() =>
            ((this.titles != null) && (this.titles.Count != 0));

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeConditionalAttributes() =>
            ((this.conditionalAttributes != null) && (this.conditionalAttributes.Count != 0));

        /// <summary>
        /// Commands, LegendBox, DataGrid, ToolBar, MenuBar and Extensions are persisted whenever
        /// their backing object exists, whatever its content.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeCommands() => 
            (this.commandCollection != null);

        /// <summary>
        /// A chart with only one pane does not persist Panes. Only two or more panes are written.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePanes() => 
            (this.panes.Count > 1);

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeLegendBox() => 
            (this.legendBox != null);

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeDataGrid() => 
            (this.dataGrid != null);

        /// <summary>
        /// ToolBar is backed by primaryToolBar.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeToolBar() => 
            (this.primaryToolBar != null);

        /// <summary>
        /// MenuBar is backed by bottomToolBar, not by a field named after the menu.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeMenuBar() => 
            (this.bottomToolBar != null);

        /// <summary>
        /// Margins are persisted only when not in Auto mode. The matching Reset delegates to the
        /// margins object itself.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePlotAreaMargin() => 
            !this.margins.Auto;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetPlotAreaMargin()
        {
            this.margins.Reset();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeExtensions() => 
            (this.extensions != null);

        /// <summary>
        /// For galleries above Pyramid, the VirtualGallery repaint is requested before
        /// PerformLayout runs. Tracking state is reset only after layout has completed.
        /// </summary>
        private void ApplyLayout()
        {
            if (this.globalAttributes.Attributes.gallery > Gallery.Pyramid)
            {
                this.Repaint(RepaintFlags.VirtualGallery);
            }
            this.PerformLayout();
            this.chartStateTracker.ResetTracking();
        }

        /// <summary>
        /// Every On method follows this pattern: check AllowEvents, skip when no handler is
        /// attached, then invoke with this chart as sender.
        /// </summary>
        protected internal void OnPrePaint(CustomPaintEventArgs e)
        {
            if (this.AllowEvents && (this.customPaint != null))
            {
                this.customPaint(this, e);
            }
        }

        /// <summary>
        /// Each event uses an explicit backing delegate field. Synchronized accessors lock on the
        /// chart instance, so concurrent add and remove calls cannot lose a handler. Removing the
        /// last handler leaves the field null, which the matching On method treats as no
        /// subscribers.
        /// </summary>
        public event CustomPaintEventHandler PrePaint
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.customPaint = (CustomPaintEventHandler) Delegate.Combine(this.customPaint, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.customPaint = (CustomPaintEventHandler) Delegate.Remove(this.customPaint, value);
            }
        }

        protected internal void OnPostPaint(CustomPaintEventArgs e)
        {
            if (this.AllowEvents && (this.customPaintAfter != null))
            {
                this.customPaintAfter(this, e);
            }
        }

        /// <summary>
        /// PostPaint is stored in customPaintAfter, separate from the PrePaint handlers.
        /// </summary>
        public event CustomPaintEventHandler PostPaint
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.customPaintAfter = (CustomPaintEventHandler) Delegate.Combine(this.customPaintAfter, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.customPaintAfter = (CustomPaintEventHandler) Delegate.Remove(this.customPaintAfter, value);
            }
        }

        /// <summary>
        /// Handlers receive the AxisLabelEventArgs instance and can change it before the caller
        /// reads it back.
        /// </summary>
        protected internal void OnGetAxisLabel(AxisLabelEventArgs e)
        {
            if (this.AllowEvents && (this.axisLabel != null))
            {
                this.axisLabel(this, e);
            }
        }

        public event AxisLabelEventHandler GetAxisLabel
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.axisLabel = (AxisLabelEventHandler) Delegate.Combine(this.axisLabel, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.axisLabel = (AxisLabelEventHandler) Delegate.Remove(this.axisLabel, value);
            }
        }

        protected internal void OnGetPointLabel(PointLabelEventArgs e)
        {
            if (this.AllowEvents && (this.pointLabel != null))
            {
                this.pointLabel(this, e);
            }
        }

        public event PointLabelEventHandler GetPointLabel
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.pointLabel = (PointLabelEventHandler) Delegate.Combine(this.pointLabel, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.pointLabel = (PointLabelEventHandler) Delegate.Remove(this.pointLabel, value);
            }
        }

        protected internal void OnPrePaintMarker(PaintMarkerEventArgs e)
        {
            if (this.AllowEvents && (this.paintMarker != null))
            {
                this.paintMarker(this, e);
            }
        }

        /// <summary>
        /// PrePaintMarker is backed by paintMarker, and PaintMarker by paintMarkerAfter. Their
        /// names are easy to swap when editing.
        /// </summary>
        public event PaintMarkerEventHandler PrePaintMarker
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.paintMarker = (PaintMarkerEventHandler) Delegate.Combine(this.paintMarker, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.paintMarker = (PaintMarkerEventHandler) Delegate.Remove(this.paintMarker, value);
            }
        }

        /// <summary>
        /// Raises PaintMarker, not PrePaintMarker.
        /// </summary>
        protected internal void OnPaintMarker(PaintMarkerEventArgs e)
        {
            if (this.AllowEvents && (this.paintMarkerAfter != null))
            {
                this.paintMarkerAfter(this, e);
            }
        }

        public event PaintMarkerEventHandler PaintMarker
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.paintMarkerAfter = (PaintMarkerEventHandler) Delegate.Combine(this.paintMarkerAfter, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.paintMarkerAfter = (PaintMarkerEventHandler) Delegate.Remove(this.paintMarkerAfter, value);
            }
        }

        protected internal void OnConditionalAttributes(ConditionalAttributesEventArgs e)
        {
            if (this.AllowEvents && (this.conditionalAttributesCallback != null))
            {
                this.conditionalAttributesCallback(this, e);
            }
        }

        public event ConditionalAttributesEventHandler ConditionalAttributesCallback
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.conditionalAttributesCallback = (ConditionalAttributesEventHandler) Delegate.Combine(this.conditionalAttributesCallback, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.conditionalAttributesCallback = (ConditionalAttributesEventHandler) Delegate.Remove(this.conditionalAttributesCallback, value);
            }
        }

        /// <summary>
        /// InternalCommand and UserCommand share the CommandUIEventArgs type but keep separate
        /// handler lists. UserCommand is stored in commandUiAfter.
        /// </summary>
        protected internal void OnInternalCommand(CommandUIEventArgs e)
        {
            if (this.AllowEvents && (this.internalCommand != null))
            {
                this.internalCommand(this, e);
            }
        }

        public event CommandUIEventHandler InternalCommand
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.internalCommand = (CommandUIEventHandler) Delegate.Combine(this.internalCommand, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.internalCommand = (CommandUIEventHandler) Delegate.Remove(this.internalCommand, value);
            }
        }

        protected internal void OnUserCommand(CommandUIEventArgs e)
        {
            if (this.AllowEvents && (this.commandUiAfter != null))
            {
                this.commandUiAfter(this, e);
            }
        }

        public event CommandUIEventHandler UserCommand
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.commandUiAfter = (CommandUIEventHandler) Delegate.Combine(this.commandUiAfter, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.commandUiAfter = (CommandUIEventHandler) Delegate.Remove(this.commandUiAfter, value);
            }
        }

        protected internal void OnChangedByUser(ChangedByUserEventArgs e)
        {
            if (this.AllowEvents && (this.changedByUser != null))
            {
                this.changedByUser(this, e);
            }
        }

        public event ChangedByUserEventHandler ChangedByUser
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.changedByUser = (ChangedByUserEventHandler) Delegate.Combine(this.changedByUser, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.changedByUser = (ChangedByUserEventHandler) Delegate.Remove(this.changedByUser, value);
            }
        }

        /// <summary>
        /// UserScroll is stored in the field named axis.
        /// </summary>
        protected internal void OnUserScroll(AxisEventArgs e)
        {
            if (this.AllowEvents && (this.axis != null))
            {
                this.axis(this, e);
            }
        }

        public event AxisEventHandler UserScroll
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.axis = (AxisEventHandler) Delegate.Combine(this.axis, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.axis = (AxisEventHandler) Delegate.Remove(this.axis, value);
            }
        }

        /// <summary>
        /// Raises UserZoom, whose handlers are stored in layoutChanged. UserZooming, with its own
        /// argument type, is a separate event.
        /// </summary>
        protected internal void OnUserZoom(EventArgs e)
        {
            if (this.AllowEvents && (this.layoutChanged != null))
            {
                this.layoutChanged(this, e);
            }
        }

        public event EventHandler UserZoom
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.layoutChanged = (EventHandler) Delegate.Combine(this.layoutChanged, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.layoutChanged = (EventHandler) Delegate.Remove(this.layoutChanged, value);
            }
        }

        protected internal void OnUserZooming(UserZoomingEventArgs e)
        {
            if (this.AllowEvents && (this.userZooming != null))
            {
                this.userZooming(this, e);
            }
        }

        public event UserZoomingEventHandler UserZooming
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.userZooming = (UserZoomingEventHandler) Delegate.Combine(this.userZooming, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.userZooming = (UserZoomingEventHandler) Delegate.Remove(this.userZooming, value);
            }
        }

        protected internal void OnAttributesChanged(EventArgs e)
        {
            if (this.AllowEvents && (this.attributesChangedHandler != null))
            {
                this.attributesChangedHandler(this, e);
            }
        }

        /// <summary>
        /// Hidden from both the property grid and editor completion, but still subscribable in
        /// code.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public event EventHandler AttributesChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.attributesChangedHandler = (EventHandler) Delegate.Combine(this.attributesChangedHandler, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.attributesChangedHandler = (EventHandler) Delegate.Remove(this.attributesChangedHandler, value);
            }
        }

        /// <summary>
        /// True whenever designerInitState holds any nonzero value.
        /// </summary>
        internal bool IsInitializingFromDesignerOutput =>
            (this.designerInitState != 0);
    }
}
