#region Using directives
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;
using TorriRa.UI.ReportControls;
using TorriRa.UI.ReportControls.Primatives;
using TorriRa.UI.Appearance;
#endregion

namespace TorriRa.UI.Adorners
{
    // NOTE: this class is deliberately visible only within this assembly, to allow
    // integrity in the class hierarchy.
    // We need to do this for a reason: this GridSelectionAdorner hierarchy has its
    // abstract methods, properties and events (defined here and there), and we want
    // to prevent other party creating their own implementation.
    // The only way to encapsulate "implementation" is: don't expose it in public.
    // Classes/structures, membership and any other means... cannot be implemented
    // by other classes living outside of this assembly, that is how we can offer
    // guarantee and limitation to users who intend to use the AdvancedReportEditor.
    internal abstract class GridSelectionAdorner<T> : AdornerBase
    {
        #region Fields
        /// <summary>
        /// One button per row or column; each button is also added to _VisualChildren, so removals
        /// must update both collections.
        /// </summary>
        protected readonly Dictionary<T, Button> _SelectorMap = new Dictionary<T, Button>();
        protected readonly VisualCollection _VisualChildren;
        protected AdornerType _AdornerType = AdornerType.ActiveAdorner;
        #endregion

        public GridSelectionAdorner(GridControl gridControl)
            : base(gridControl)
        {
            this.ContextMenu = null;
            _VisualChildren = new VisualCollection(this);
        }

        #region Properties
        public override AdornerType AdornerType
        {
            get
            {
                return _AdornerType;
            }
        }

        public GridControl AdornedGridCtrl
        {
            get { return (GridControl)AdornedElement; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Only handles keys that neither an earlier handler nor the base class has handled, so
        /// Delete and Escape do not act twice.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Handled)
                return;
            base.OnKeyDown(e);
            if (e.Handled)
                return;

            IRdlReportChildControl childCtrl = AdornedElement as IRdlReportChildControl;
            if (null != childCtrl)
            {
                if (Key.Delete == e.Key)
                {
                    // Delete goes through the owner's UI engine, acting on the current selection
                    // rather than directly on the grid.
                    childCtrl.OwnerReportControl.UIEngine.Delete();
                    e.Handled = true;
                }
                else if (Key.Escape == e.Key)
                {
                    // Cancel report item insertion.
                    childCtrl.OwnerReportControl.UIEngine.CancelReportItemInsertion();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// The button is added to the visual tree before it is customized, and the item is captured
        /// by the handlers so each button always reports its own row or column.
        /// </summary>
        protected Button CreateSelectionButton(T item)
        {
            Button rightSel = new Button();
            rightSel.Style = GridControlStyles.GridRowColumnSelectionButtonStyle;
            _VisualChildren.Add(rightSel);

            rightSel.Click += (sender, e) => { SelectionButtonClicked(item); };
            rightSel.PreviewMouseRightButtonDown += (sender, e) => { SelectionButtonPreviewMouseRightButtonDown(item, e); };

            CustomizeSelectionButton(item, rightSel);

            return rightSel;
        }

        protected abstract void CustomizeSelectionButton(T item, Button button);
        protected abstract void SelectionButtonClicked(T item);
        protected abstract void SelectionButtonPreviewMouseRightButtonDown(T item, MouseButtonEventArgs e);

        protected override int VisualChildrenCount
        {
            get
            {
                // Can be called before the constructor assigns the collection, hence the null
                // check.
                if (null == _VisualChildren)
                    return 0;
                return _VisualChildren.Count;
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _VisualChildren[index];
        }
        #endregion
    }
}
