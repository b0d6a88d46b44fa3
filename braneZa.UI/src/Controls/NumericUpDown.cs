using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace TorriRa.UI.Controls
{
    /// <summary>
    /// A decimal entry box with up and down buttons. Value changes raise ValueChanged with the old
    /// and new value; text that does not parse leaves the value as it was.
    /// </summary>
    public class NumericUpDown : DockPanel
    {
        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
            "ValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<decimal>), typeof(NumericUpDown));

        private readonly TextBox _textBox = new TextBox();
        private decimal _value;

        public NumericUpDown()
        {
            RepeatButton up = new RepeatButton { Content = "+", Width = 18 };
            RepeatButton down = new RepeatButton { Content = "-", Width = 18 };
            // Each click, and each repeat while a button is held, steps by Increment with no
            // minimum or maximum. Stepping past the decimal range throws an OverflowException.
            up.Click += (sender, e) => Value = _value + Increment;
            down.Click += (sender, e) => Value = _value - Increment;
            // Both buttons dock right, and DockPanel places children in the order added. That puts
            // up at the far right with down to its left, and the text box, added last, fills the
            // rest.
            SetDock(up, Dock.Right);
            SetDock(down, Dock.Right);
            Children.Add(up);
            Children.Add(down);
            Children.Add(_textBox);
            _textBox.Text = _value.ToString(CultureInfo.CurrentCulture);
            _textBox.LostFocus += (sender, e) => CommitText();
        }

        public decimal Increment { get; set; } = 1;

        public decimal Value
        {
            get { return _value; }
            set
            {
                decimal oldValue = _value;
                _value = value;
                // The text is rewritten even when the value is unchanged, so committed text is
                // normalised. For example, under en-US "1,000" is shown as "1000".
                _textBox.Text = value.ToString(CultureInfo.CurrentCulture);
                // Decimal equality ignores scale, so changing 1.5 to 1.50 raises no event.
                if (oldValue != value)
                    RaiseEvent(new RoutedPropertyChangedEventArgs<decimal>(oldValue, value, ValueChangedEvent));
            }
        }

        public event RoutedPropertyChangedEventHandler<decimal> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        private void CommitText()
        {
            decimal parsed;
            // Parsed with the same culture used for display, so the shown text parses back to the
            // same value.
            if (decimal.TryParse(_textBox.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out parsed))
                Value = parsed;
            else
                _textBox.Text = _value.ToString(CultureInfo.CurrentCulture);
        }
    }
}
