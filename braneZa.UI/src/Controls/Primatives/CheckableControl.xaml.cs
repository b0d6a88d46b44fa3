using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace TorriRa.UI.Controls.Primatives
{
    /// <summary>
    /// Interaction logic for CheckableControl.xaml
    /// </summary>
    public sealed partial class CheckableControl : UserControl
    {
        private CheckBox _cb;

        /// <summary>
        /// Direct routing raises the event only on this control; it does not bubble to the hosting
        /// controls.
        /// </summary>
        public static readonly RoutedEvent IsCheckedChangedEvent = EventManager.RegisterRoutedEvent("IsCheckedChanged",
                                                                                    RoutingStrategy.Direct,
                                                                                    typeof(IsCheckedChangedHandler),
                                                                                    typeof(CheckableControl));
        /// <summary>
        /// The property is nullable so that it can carry the checkbox's indeterminate state. Its
        /// default is false.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked",
                                                                                                typeof(bool?),
                                                                                                typeof(CheckableControl),
                                                                                                new FrameworkPropertyMetadata(false, new PropertyChangedCallback(HandleIsCheckedChanged)));

        /// <summary>
        /// Changing IsCheckable swaps the template, which removes or recreates the inner checkbox.
        /// </summary>
        public static readonly DependencyProperty IsCheckableProperty = DependencyProperty.Register("IsCheckable",
                                                                                                    typeof(bool),
                                                                                                    typeof(CheckableControl),
                                                                                                    new FrameworkPropertyMetadata(true,
                                                                                                                                    new PropertyChangedCallback(HandleIsCheckableChanged)));

        public CheckableControl()
        {
            InitializeComponent();
            // The template is chosen in code from the resources because the choice depends on
            // IsCheckable; XAML does not set it.
            LoadTemplate();
        }

        /// <summary>
        /// The accessors register against the routed event defined above, with the handler type it
        /// is registered with.
        /// </summary>
        public event IsCheckedChangedHandler IsCheckedChanged
        {
            add { AddHandler(IsCheckedChangedEvent, value); }
            remove { RemoveHandler(IsCheckedChangedEvent, value); }
        }

        public bool? IsChecked
        {
            get { return (bool?)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public bool IsCheckable
        {
            get { return (bool)GetValue(IsCheckableProperty); }
            set { SetValue(IsCheckableProperty, value); }
        }

        static void HandleIsCheckableChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            CheckableControl cc = sender as CheckableControl;
            if (cc == null)
                return;

            // A new template creates a new checkbox whose Loaded handler rebinds _cb; until it
            // fires, _cb can still refer to the old checkbox.
            cc.LoadTemplate();
        } // HandleIsCheckableChanged

        /// <summary>
        /// The HandleIsCheckedChanged method is update the underlying checkbox's binding with the correct data object.
        /// Then it raises an event so that the hosting control knows the value changed.
        /// </summary>
        /// <param name="sender">The dependancy object associated with this property.</param>
        /// <param name="args">The event args used to determine what handled the dependency proeprty changed event.</param>
        static void HandleIsCheckedChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            CheckableControl cc = sender as CheckableControl;
            if (cc == null)
                return;

            // if the checkbox already exists then update the binding
            if (cc._cb != null)
            {
                // This re-binding is two-way, unlike the one-way binding set in
                // HandleCheckboxLoaded, so after the first change the checkbox can also write back
                // directly.
                Binding binding = new Binding(IsCheckedProperty.Name);
                binding.Source = cc;
                binding.Mode = BindingMode.TwoWay;
                cc._cb.SetBinding(CheckBox.IsCheckedProperty, binding);
            }

            // raise an event that indicates the checkbox value changed
            cc.RaiseEvent(new RoutedEventArgs(IsCheckedChangedEvent, cc));
        } // HandleIsCheckedChanged

        /// <summary>
        /// The HandleCheckboxLoaded is the event handler that will set-up two-way communication betweeen 
        /// the user control's IsChecked property and the underlying checkbox's IsChecked proeprty. It also
        /// registers three events handlers with the checkbox: Checked, Unchecked and Indeterminate. All event
        /// handlers call CheckoxChangedState().
        /// </summary>
        /// <param name="sender">The checkbox that is loaded.</param>
        /// <param name="args">The event args are used to get a link to the loaded checkbox.</param>
        private void HandleCheckboxLoaded(object sender, RoutedEventArgs args)
        {
            // Runs each time a template checkbox loads, so handlers attach to every new checkbox;
            // a checkbox that reloads gets its handlers added again.
            _cb = sender as CheckBox;

            Binding binding = new Binding(IsCheckedProperty.Name);
            binding.Source = this;
            // The mode is not set here, so the binding uses the checkbox property's default mode.
            _cb.SetBinding(CheckBox.IsCheckedProperty, binding);

            _cb.Checked += new RoutedEventHandler(CheckBoxChangedState);
            _cb.Unchecked += new RoutedEventHandler(CheckBoxChangedState);
            _cb.Indeterminate += new RoutedEventHandler(CheckBoxChangedState);
        } // HandleCheckboxLoaded

        /// <summary>
        /// The CheckBoxChangedState updates the user control's IsChecked property to match the underlying checkbox IsChecked
        /// property.
        /// </summary>
        /// <param name="sender">A checkbox control.</param>
        /// <param name="e">Unused - need for event handler.</param>
        private void CheckBoxChangedState(object sender, RoutedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;

            // Writing back triggers HandleIsCheckedChanged, which raises IsCheckedChanged once for
            // each real change in value.
            IsChecked = cb.IsChecked;
        } // CheckBoxChangedState

        private void LoadTemplate()
        {
            // The key must match one of the two ControlTemplate keys in CheckableControl.xaml; an
            // unknown key yields a null Template.
            Template = (System.Windows.Controls.ControlTemplate)Resources[(IsCheckable ? "CheckableControlTemplate" : "NotCheckableControlTemplate")];
        } // LoadTemplate
    } // CheckableControl
} // TorriRa.UI.Controls.Primatives
