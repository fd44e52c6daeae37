// Stand-in for the Extended WPF Toolkit's number box, which is not served, written from
// TimeEditView.xaml and TimeKeeper's Bootstrapper: a TextBox that keeps its Text and Value in step.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Windows.Controls.Primitives;

namespace Microsoft.Windows.Controls.Primitives
{
    public abstract class UpDownBase<T> : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(T), typeof(UpDownBase<T>),
            new FrameworkPropertyMetadata(default(T), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        private static readonly TypeConverter Converter = TypeDescriptor.GetConverter(typeof(T));
        private bool _typing;

        public event RoutedPropertyChangedEventHandler<T> ValueChanged;

        public T Value
        {
            get { return (T)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (UpDownBase<T>)d;
            // The text being typed stays as it is; a value set from elsewhere is shown.
            if (!box._typing)
                box.Text = Converter.ConvertToString(e.NewValue);
            var handler = box.ValueChanged;
            if (handler != null)
                handler(box, new RoutedPropertyChangedEventArgs<T>((T)e.OldValue, (T)e.NewValue));
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            T value;
            try
            {
                value = (T)Converter.ConvertFromString(Text);
            }
            catch (Exception)
            {
                // Not a number yet: Value keeps its last good value.
                return;
            }
            _typing = true;
            Value = value;
            _typing = false;
        }
    }
}

namespace Microsoft.Windows.Controls
{
    public class DoubleUpDown : UpDownBase<double?>
    {
    }
}
