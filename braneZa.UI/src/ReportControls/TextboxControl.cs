/*
 * Presents an RDL Textbox model as an editable rich text box on the report design surface. Model
 * changes are rendered into one paragraph per line, and user edits and size changes are sent back
 * as undoable TextChangeCommands through the owner report control's command manager. The
 * _processingChange flag keeps these two directions from feeding into each other. The operation
 * mode is read from keyboard focus and written through Focusable. Adorners redraw when focus
 * changes. Loaded and Unloaded subscribe and unsubscribe the handlers for the model, the selection
 * manager and the context menu. Dropping a data field or a report parameter replaces the textbox
 * expression.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Documents;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.Common;
using TorriRa.RDL;
using TorriRa.Sdk;
using TorriRa.Sdk.Commands;
using static TorriRa.Sdk.Constants;
using TorriRa.UI.Adorners;
using static TorriRa.UI.UIEngine;
using TorriRa.UI.ValueConverters;
using TorriRa.UI.ReportContextMenus;

namespace TorriRa.UI.ReportControls
{
    /// <summary>
    /// Interaction logic for TextboxControl.xaml
    /// </summary>
    public partial class TextboxControl : RichTextBox, ICommandPerformer, IHasStyle, IHasText, IHasLabel, IDraggableReportItemControl, IRdlReportItemControl, IRdlReportChildControl, ISelectableControl
    {
        /// <summary>
        /// The report control that hosts this textbox; it provides the command manager, the
        /// selection manager, the UI engine and context menu registration.
        /// </summary>
        private readonly ReportControl _ownerReportControl;
        private readonly Textbox       _RDLTextBox;

        /// <summary>
        /// Backing delegate for TextboxOperationModeChanged; the adorner handlers added in
        /// CreateAndInitAdornerSelector also subscribe to it. It is raised only from OnGotFocus and
        /// OnLostFocus.
        /// </summary>
        private event EventHandler _textboxOperationModeChanged;

        private ReportItemCtrlAdornerSelector _adornerSelector;
        /// <summary>
        /// Snapshot of the text before the latest change, refreshed after every command this
        /// control issues.
        /// </summary>
        private string _OldString;
        private bool _isSelected;
        /// <summary>
        /// Re-entrancy guard: while it is set, HandleValueChanged, HandleTextChanged and
        /// HandleSizeChanged return at once. This stops a model refresh from being sent back as an
        /// edit.
        /// </summary>
        private bool _processingChange;

        static TextboxControl()
        {
            // Registers TextDecorations with a callback that re-applies the decorations to all
            // paragraphs. It then overrides the metadata of Visibility, Top and Left so that
            // changes to them run the shared ReportItemHelper handlers for this type.
            TextDecorationsProperty = DependencyProperty.Register("TextDecorations", typeof(TextDecorationCollection), typeof(TextboxControl), new PropertyMetadata(null, new PropertyChangedCallback(HandleTextDecorationChanged)));
            ReportItemHelper.UpdateFrameworkPropertyMetadata(VisibilityProperty, typeof(TextboxControl), new FrameworkPropertyMetadata(new PropertyChangedCallback(ReportItemHelper.UpdateVisibilityHandler<TextboxControl>)));
            ReportItemHelper.UpdateFrameworkPropertyMetadata(ReportItemHelper.TopProperty, typeof(TextboxControl), new FrameworkPropertyMetadata(new PropertyChangedCallback(ReportItemHelper.UpdateTopHandler<TextboxControl>)));
            ReportItemHelper.UpdateFrameworkPropertyMetadata(ReportItemHelper.LeftProperty, typeof(TextboxControl), new FrameworkPropertyMetadata(new PropertyChangedCallback(ReportItemHelper.UpdateLeftHandler<TextboxControl>)));
        }

        /// <summary>
        /// Occurs when the TextboxOperationMode property is changed.
        /// </summary>
        public event EventHandler TextboxOperationModeChanged
        {
            add
            {
                this._textboxOperationModeChanged += value;
            }
            remove
            {
                this._textboxOperationModeChanged -= value;
            }
        }

        public TextboxControl(Textbox textBox, ReportControl ownerReportControl)
        {
            InitializeComponent();

            _ownerReportControl = ownerReportControl;
            _RDLTextBox = textBox;
            // Page width follows the model width in pixels, so text wraps at the textbox edge; the
            // Width branch of HandleValueChanged keeps it in step.
            Document.PageWidth = RdlTextBox.Width.Pixels;
            DataContext = _RDLTextBox;
            // The menu built here can be disposed in Unloaded; TextboxControl_Loaded builds a new
            // one when ContextMenu is null.
            ContextMenu = CreateContextMenu(_RDLTextBox);
            OwnerReportControl.RegisterContextMenuEventHandlers(ContextMenu);
            ReportItemHelper.AddReportItemBindings(RdlReportItem, this);
            ReportItemHelper.AddStyleBindings(RdlStyle, this);

            Loaded += TextboxControl_Loaded;
            Unloaded += TextboxControl_Unloaded;

            var binding = new Binding("SubType");
            binding.Source = _RDLTextBox;
            binding.Converter = TextboxIsReadonlyConverter.Instance;
            // IsReadOnly is derived from the model SubType through a converter, so it changes
            // whenever SubType changes. Read-only makes the text and size handlers skip issuing
            // commands.
            SetBinding(IsReadOnlyProperty, binding);

            _adornerSelector = CreateAndInitAdornerSelector();
            // Only sets Focusable to true; the getter still reports Selection until the control
            // actually has focus.
            TextboxOperationMode = TextboxOperationModeType.TextInput;

            _OldString = RdlTextBox.Value.ToString();

            // Routes Paste through OnPasteHandler so that non-text clipboard content can reach the
            // report engine instead.
            var pasteCommandBinding = new CommandBinding(System.Windows.Input.ApplicationCommands.Paste, OnPasteHandler);
            CommandBindings.Add(pasteCommandBinding);
        }

        #region ITextboxControl Members

        public ReportControl OwnerReportControl
        {
            get
            {
                return _ownerReportControl;
            }
        }

        public Textbox RdlTextBox
        {
            get
            {
                return _RDLTextBox;
            }
        }

        #endregion

        #region IReportItemControl Members

        public string Label
        { 
            get
            { 
                // Returns the raw source of the label expression; the setter validates the new
                // source as it stores it.
                return RdlReportItem.Label.Source; 
            }
            
            set
            {
                RdlReportItem.Label.SetSourceAndValidate(value);
            }
        }

        public RDL.Action Action
        {
            get
            {
                return RdlReportItem.Action;
            }

            set
            {
                RdlReportItem.Action = value;
            }
        }

        public string Bookmark
        {
            get
            {
                return RdlReportItem.Bookmark.Source;
            }
            set
            {
                RdlReportItem.Bookmark.SetSourceAndValidate(value);
            }
        }

        public string RepeatWith
        {
            get
            {
                return RdlReportItem.RepeatWith;
            }
            set
            {
                RdlReportItem.RepeatWith = value;
            }
        }

        #endregion

        #region IHasStyle members

        public RDL.Style RdlStyle
        {
            get
            {
                return RdlReportItem.Style;
            }
        }

        #endregion

        #region IHasText members

        public string Text
        {
            get
            {
                // A TextRange over a FlowDocument ends with the final paragraph break "\r\n",
                // which the next step cuts off.
                TextRange tr = new TextRange(Document.ContentStart, Document.ContentEnd);
                string str;

                if (tr.Text.Length >= 2)
                {
                    str = tr.Text.Substring(0, tr.Text.Length - 2);
                }
                else
                {
                    str = tr.Text;
                }
                // Normalises line breaks: for "a\r\nb\r\n" the cut gives "a\r\nb", the first
                // replace gives "a\r\rb", and the second gives "a\r\nb" again. A lone "\n" ends as
                // "\r".
                str = str.Replace("\n", "\r");
                str = str.Replace("\r\r", "\r\n");
                return str;
            }
            set
            {
                // The setter writes to the model's DisplayValue and not to the document; the
                // document is rebuilt only when a model change notification reaches
                // HandleValueChanged.
                RdlTextBox.DisplayValue = value;
            }
        }

        public string OldText
        {
            get
            {
                return _OldString;
            }
            set
            {
                _OldString = value;
            }
        }

        #endregion

        public static readonly DependencyProperty TextDecorationsProperty;

        public TextDecorationCollection TextDecorations
        {
            get
            {
                return (TextDecorationCollection)GetValue(TextDecorationsProperty);
            }
            set
            {
                SetValue(TextDecorationsProperty, value);
            }
        }

        #region Textbox operation mode

        public enum TextboxOperationModeType
        {
            TextInput,
            Selection
        }

        #endregion

        #region IRdlReportItemControl members

        public ReportItem RdlReportItem
        {
            get
            {
                return _RDLTextBox;
            }
        }

        public TextboxOperationModeType TextboxOperationMode
        {
            get
            {
                // The mode is derived from IsFocused, not stored. A focused control is in
                // TextInput and any other is in Selection.
                return IsFocused ? TextboxOperationModeType.TextInput : TextboxOperationModeType.Selection;
            }

            set
            {
                // The setter only toggles Focusable and raises no event; adorners update on the
                // next focus change.
                Focusable = value == TextboxOperationModeType.TextInput;
            }
        }

        public double? MinHeightInDiUnits
        {
            get { return TorriRa.Sdk.Constants.TextboxDefaults.MinHeight; }
        }

        public double? MinWidthInDiUnits
        {
            get { return TorriRa.Sdk.Constants.TextboxDefaults.MinWidth; }
        }

        #endregion

        #region IRdlReportChildControl members

        public bool SelectionState
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;

                // Text input is allowed only for a selected textbox in single selection mode;
                // deselection or multi-selection makes it non-focusable.
                if (value && SelectionManager.GetCurrentSelectionMode() == SelectionManager.Mode.SingleSelection)
                {
                    TextboxOperationMode = TextboxOperationModeType.TextInput;
                }
                else
                {
                    TextboxOperationMode = TextboxOperationModeType.Selection;
                }
            }
        }

        #endregion

        #region IDraggableReportItemControl members

        public IDropPreviewAdorner GetDropPreviewAdorner()
        {
            return new DropPreviewAdorner(this, OwnerReportControl);
        }

        #endregion

        #region ISelectableControl members

        public IEnumerable<AdornerBase> GetSelectionStateAdorner()
        {
            return _adornerSelector.SelectAdorners();
        }

        #endregion

        #region Private methods

        private ReportItemCtrlAdornerSelector CreateAndInitAdornerSelector()
        {
            // Resizing adorners move focus to the document presenter through ChangeFocus and skip
            // the MouseDown hook. Every other adorner moves focus there on mouse down, which takes
            // focus away from the text and so switches to Selection.
            AdornerBase[] activeAdorners = ReportItemCtrlAdornerFactory.CreateDefaultActiveAdorners(this);

            foreach (var adorner in activeAdorners)
            {
                ResizingAdorner resizingAdorner = adorner as ResizingAdorner;
                if (resizingAdorner != null)
                {
                    resizingAdorner.ChangeFocus += this.ResizingAdorner_ChangeFocus;
                    continue;
                }

                SimpleCircleAdorner dragAndDropAdorner = adorner as SimpleCircleAdorner;
                if (dragAndDropAdorner != null)
                {
                    // The border pen of the drag handle shows whether the textbox is in text input
                    // mode; it is refreshed on every focus change.
                    this._textboxOperationModeChanged += (sender, eventArgs) => 
                    {
                        dragAndDropAdorner.ChangeBorderPen(
                            TextboxOperationMode == TextboxOperationModeType.TextInput);
                        dragAndDropAdorner.InvalidateVisual();
                    };
                }

                adorner.MouseDown += this.Adorners_ChangeFocus;
            }
 
            var highlightAdorner = new ReportItemHighlightAdorner(this, Constants.ReportItemHighlightAdornerMaxHeightForTextbox);
            // The highlight is shown when the text cannot be edited in place: either it is
            // read-only or the control is not focused.
            highlightAdorner.IsShowing = this.IsReadOnly || TextboxOperationMode == TextboxOperationModeType.Selection;
            this._textboxOperationModeChanged += (sender, eventArgs) =>
            {
                highlightAdorner.IsShowing = this.IsReadOnly || TextboxOperationMode == TextboxOperationModeType.Selection;
                highlightAdorner.InvalidateVisual();
            };

            return new ReportItemCtrlAdornerSelector(
                this, 
                null, 
                activeAdorners,
                null, 
                new[] { highlightAdorner });
        }

        private void TextboxControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Mirrors the subscriptions made in TextboxControl_Loaded, so a control that is loaded
            // again does not handle each event twice.
            _RDLTextBox.Value.PropertyChanged -= HandleValueChanged;
            _RDLTextBox.PropertyChanged -= HandleValueChanged;
            OwnerReportControl.UnregisterContextMenuEventHandlers(ContextMenu);
            OwnerReportControl.SelectionManager.PropertyChanged -= this.SelectionManager_PropertyChanged;

            // A disposable menu is dropped here; a new one is built when the control loads again.
            var disposableContextMenu = ContextMenu as IDisposable;
            if (disposableContextMenu != null)
            {
                disposableContextMenu.Dispose();
                ContextMenu = null;
            }
        }

        private void TextboxControl_Loaded(object sender, RoutedEventArgs e)
        {
            Document.PagePadding = new Thickness(0, 0, 0, 0);
            // A null menu means Unloaded disposed the previous one.
            if (ContextMenu == null)
            {
                ContextMenu = CreateContextMenu(_RDLTextBox);
                OwnerReportControl.RegisterContextMenuEventHandlers(ContextMenu);
            }
            _RDLTextBox.Value.PropertyChanged += HandleValueChanged;
            _RDLTextBox.PropertyChanged += HandleValueChanged;
            // Turning undo off around the initial fill keeps the programmatic rebuild out of the
            // RichTextBox's own undo history.
            IsUndoEnabled = false;
            HandleValueChanged();
            IsUndoEnabled = true;
            // Sends the freshly rendered text through HandleTextChanged, which issues a
            // TextChangeCommand with its third argument false.
            HandleTextChanged(null, e);
            OwnerReportControl.SelectionManager.PropertyChanged += this.SelectionManager_PropertyChanged;
        }

        private void SelectionManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // While in text input, any selection change drops the textbox to Selection mode. The
            // one exception is a single selected container whose only selected child is this
            // textbox.
            if (TextboxOperationMode == TextboxOperationModeType.TextInput &&
                OwnerReportControl.SelectionManager.SelectedItems.Count > 0)
            {
                if (OwnerReportControl.SelectionManager.SelectedItems.Count == 1)
                {
                    var container = OwnerReportControl.SelectionManager.SelectedItems[0] as IControlWithSelectableChildren;

                    if (container != null
                        && container.SelectedItems.Count == 1
                        && container.SelectedItems[0] == this)
                    {
                        return;
                    }
                }

                this.TextboxOperationMode = TextboxOperationModeType.Selection;
            }
        }

        private void ResizingAdorner_ChangeFocus(object sender, EventArgs e)
        {
            _ownerReportControl.UIEngine.DocumentControlPresenter.Focus();
        }

        private void Adorners_ChangeFocus(object sender, MouseButtonEventArgs e)
        {
            _ownerReportControl.UIEngine.DocumentControlPresenter.Focus();
        }

        private void HandleValueChanged(object sender, PropertyChangedEventArgs e)
        {
            // Both the Value expression and the Textbox model report here. Text-related names
            // rebuild the document, and size-related names re-issue the text command through
            // HandleSizeChanged. Other names are ignored.
            switch (e.PropertyName)
            {
                case "Source":
                case "Label":
                case "SubType":
                case "DisplayName":
                    HandleValueChanged();
                    break;
                case "CanShrink":
                case "CanGrow":
                    HandleSizeChanged(sender, null);
                    break;
                case "Width":
                    // The page width is updated before HandleSizeChanged runs, so the command sees
                    // the new wrap width.
                    Document.PageWidth = RdlTextBox.Width.Pixels;
                    HandleSizeChanged(sender, null);
                    break;

            }
        }

        private void HandleValueChanged()
        {
            bool oldProcessingChange = _processingChange;
            if (oldProcessingChange)
            {
                return;
            }
            _processingChange = true;

            String displayText = RdlTextBox.GetDisplayText();
            Document.Blocks.Clear();
            // Each Environment.NewLine-separated part becomes its own paragraph with the current
            // decorations; empty display text still yields one empty paragraph.
            var stringArray = displayText.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
            foreach(var stringPart in stringArray)
            {
                var paragraph = new Paragraph(new Run(stringPart));
                paragraph.TextDecorations = TextDecorations;
                Document.Blocks.Add(paragraph);
            }

            // Restoring the saved value instead of false keeps the guard correct if this method is
            // ever entered while another handler holds it.
            _processingChange = oldProcessingChange;
        }

        private static void HandleTextDecorationChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TextboxControl control = sender as TextboxControl;
            if (control == null)
            {
                return;
            }

            control.ApplyTextDecorations();
        }

        private void ApplyTextDecorations()
        {
            System.Collections.IList docBlocks = Document.Blocks;
            // Blocks that are not paragraphs are left unchanged.
            for (var i = 0; i < Document.Blocks.Count; i++)
            {
                Paragraph paragraph = docBlocks[i] as Paragraph;
                if (paragraph != null)
                {
                    paragraph.TextDecorations = TextDecorations;
                }
            }
        }

        private void HandleTextChanged(object sender, RoutedEventArgs e)
        {
            bool oldProcessingChange = _processingChange;
            if (IsReadOnly || oldProcessingChange)
            {
                return;
            }
            _processingChange = true;
            // Runs only for user edits: read-only boxes and changes made during a model refresh
            // return above. A null command means nothing is to be done.
            IUndoableCommand cmd = TextChangeCommand.CreateCommand(_RDLTextBox, Text, false);
            if (cmd != null)
            {
                GetCommandManager().DoCommand(cmd);
            }
            // After the command, the snapshot is taken from the model's DisplayValue, not from the
            // document text.
            _OldString = RdlTextBox.DisplayValue;
            _processingChange = oldProcessingChange;
        }

        private void HandleSizeChanged(object sender, RoutedEventArgs e)
        {
            bool oldProcessingChange = _processingChange;
            if (IsReadOnly || oldProcessingChange)
            {
                return;
            }
            _processingChange = true;
            // Same flow as HandleTextChanged, except that the command is created without the third
            // argument.
            IUndoableCommand cmd = TextChangeCommand.CreateCommand(_RDLTextBox, Text);
            if (cmd != null)
            {
                GetCommandManager().DoCommand(cmd);
            }
            _OldString = RdlTextBox.DisplayValue;
            _processingChange = oldProcessingChange;
        }

        private void HandleLostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void HandleDocumentLoaded(object sender, RoutedEventArgs e)
        {
            // Need to do this after the document is loaded
            TextChanged += HandleTextChanged;
            LostFocus += HandleLostFocus;
            SizeChanged += HandleSizeChanged;

            // Re-applies the decorations to the paragraphs that already exist in the document.
            this.ApplyTextDecorations();
        }

        private void FireTextboxOperationModeChangedEvent()
        {
            if (this._textboxOperationModeChanged != null)
                this._textboxOperationModeChanged(this, EventArgs.Empty);
        }

        #endregion

        #region RichTextBox overrides

        protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
        {
            // Every tested point counts as a hit on this control, so blank areas with no text
            // still receive mouse input.
            return new PointHitTestResult(this, hitTestParameters.HitPoint);
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);

            // Raised after the base call so that IsFocused is already true and the handlers read
            // TextInput.
            this.FireTextboxOperationModeChangedEvent();
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            // For calculations the source is set to itself to run validation again when editing
            // ends.
            if (RdlTextBox.SubType == ExpressionSubType.Calculation)
            {
                RdlTextBox.Value.SetSourceAndValidate(RdlTextBox.Value.Source);
            }

            // Scrolls the content up by a page; it runs before the focus change is announced.
            this.PageUp();

            base.OnLostFocus(e);

            this.FireTextboxOperationModeChangedEvent();
        }

        protected override void OnPreviewDragEnter(DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFieldDrapAndDropFormat.Name))
            {
                // While a data field is dragged over, the textbox selects itself. Its adorner
                // layer stops taking hits so that the adorners do not catch the drop; leaving the
                // textbox or dropping restores it.
                SelectionState = true;
                SelectionManager.UpdateAdorners(this);
                AdornerLayer adorners = AdornerLayer.GetAdornerLayer(this);
                adorners.IsHitTestVisible = false;
                e.Handled = true;
            }
            else if (e.Data.GetDataPresent(RdlReportItemDragAndDropFormat.Name) ||
                     e.Data.GetDataPresent(RdlLibraryBrowserDragAndDropFormat.Name))
            {
                // Report item and library drags are marked handled so the RichTextBox's own text
                // drag handling does not act on them.
                e.Handled = true;
            }
            base.OnPreviewDragEnter(e);
        }

        protected override void OnPreviewDragLeave(DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFieldDrapAndDropFormat.Name))
            {
                SelectionState = false;
                SelectionManager.UpdateAdorners(this);
                AdornerLayer adorners = AdornerLayer.GetAdornerLayer(this);
                adorners.IsHitTestVisible = true;
                e.Handled = true;
            }
            base.OnPreviewDragLeave(e);
        }

        protected override void OnPreviewDragOver(DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFieldDrapAndDropFormat.Name) ||
                e.Data.GetDataPresent(RdlReportItemDragAndDropFormat.Name) ||
                e.Data.GetDataPresent(RdlLibraryBrowserDragAndDropFormat.Name))
            {
                e.Handled = true;
            }
            base.OnPreviewDragOver(e);
        }

        protected override void OnPreviewDrop(DragEventArgs e)
        {
            AdornerLayer adorners = AdornerLayer.GetAdornerLayer(this);
            // Restored for every drop, because OnPreviewDragEnter may have turned hit testing off.
            adorners.IsHitTestVisible = true;

            if (e.Data.GetDataPresent(DataFieldDrapAndDropFormat.Name))
            {
                RDL.Field field = e.Data.GetData(DataFieldDrapAndDropFormat.Name) as RDL.Field;

                if (field != null)
                {
                    _OldString = RdlTextBox.Value.ToString();
                    // A dropped field replaces the whole expression with the field's default
                    // expression, using a command that does not merge with earlier edits; the
                    // result is then validated again.
                    var cmd = TextChangeCommand.CreateNonAggregatingCommand(_RDLTextBox, RDLUtil.GetDefaultFieldExpression(field, RdlTextBox));

                    if (cmd != null)
                    {
                        GetCommandManager().DoCommand(cmd);
                        RdlTextBox.Value.SetSourceAndValidate(RdlTextBox.Value.Source);
                    }

                    this.OwnerReportControl.SelectionManager.SelectSingleElement(this);
                    e.Handled = true;
                    return;
                }

                RDL.ReportParameter parameter = e.Data.GetData(DataFieldDrapAndDropFormat.Name) as RDL.ReportParameter;

                if (parameter != null)
                {
                    _OldString = RdlTextBox.Value.ToString();
                    // A dropped parameter produces text built from a resource format string and
                    // the parameter name.
                    string text = string.Format(CommonResources.GetString("UIControl.ParameterRDLFormat"), parameter.Name);

                    var command = TextChangeCommand.CreateNonAggregatingCommand(_RDLTextBox, text);
                    if (command != null)
                    {
                        GetCommandManager().DoCommand(command);
                    }

                    this.OwnerReportControl.SelectionManager.SelectSingleElement(this);
                    e.Handled = true;
                    return;
                }
            }
            else
            {
                // Only drops without the data field format reach the base handler; a data field
                // payload that is neither a field nor a parameter ends here unhandled.
                base.OnPreviewDrop(e);
            }
        }

        private void OnPasteHandler(object sender, ExecutedRoutedEventArgs args)
        {
            if (args.Handled == false)
            {
                var reportItemsHost = Parent as ReportItemsHost;
                // Inside a single-child host, a clipboard without text is pasted through the UI
                // engine; for example, a copied report item goes into the host instead of into the
                // text.
                if (reportItemsHost != null 
                    && reportItemsHost.ReportItemsHostBehavior == ReportItemsHostBehavior.SingleChild
                    && !Clipboard.ContainsText())
                {
                    this.OwnerReportControl.UIEngine.Paste();
                    args.Handled = true;
                    return;
                }
            }
            // Every other case, including one already marked handled, falls back to the
            // RichTextBox's own text paste.
            this.Paste();
        }
        #endregion

        #region Context menu


        private ContextMenuBase CreateContextMenu(Textbox rdlTextbox)
        {
            // Membership in dynamic matrix rows or columns is checked before subtotal membership,
            // so an item that matches both gets the dynamic-groupings menu.
            if (MatrixControl.IsItemInDynamicRowsOrColumns(rdlTextbox))
            {
                return new TextBoxInMatrixDynamicGroupingsCM(this);
            }
            else if (MatrixControl.IsItemInSubtotal(rdlTextbox))
            {
                return new TextBoxInMatrixSubtotalCM(this);
            }
            else
            {
                return new TextBoxCM(this);
            }
        }

        #endregion

        public ICommandManager GetCommandManager()
        {
            // All commands from this control go to the owner report control's command manager.
            return _ownerReportControl.GetCommandManager();
        }
    }
}
