// Stand-in for Caliburn.Micro 1.x's Message.Attach, written from ProjectTimesView.xaml's item
// template: only the form Method($dataContext) on a button.
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Caliburn.Micro
{
    public static class Message
    {
        public static readonly DependencyProperty AttachProperty = DependencyProperty.RegisterAttached(
            "Attach", typeof(string), typeof(Message), new PropertyMetadata(OnAttachChanged));

        public static string GetAttach(DependencyObject d)
        {
            return (string)d.GetValue(AttachProperty);
        }

        public static void SetAttach(DependencyObject d, string value)
        {
            d.SetValue(AttachProperty, value);
        }

        /// <summary>
        /// The button's Click calls the method on the nearest enclosing DataContext that has it,
        /// passing the button's own DataContext for $dataContext.
        /// </summary>
        private static void OnAttachChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var text = (string)e.NewValue;
            var methodName = text.Split('(')[0].Trim();
            var element = (FrameworkElement)d;
            ((ButtonBase)d).Click += (sender, args) =>
            {
                for (var parent = d; parent != null; parent = VisualTreeHelper.GetParent(parent))
                {
                    var target = parent is FrameworkElement ? ((FrameworkElement)parent).DataContext : null;
                    var method = target == null ? null : target.GetType().GetMethod(methodName);
                    if (method != null)
                    {
                        ViewModelBinder.Invoke(target, method, text.Contains("$dataContext") ? new[] { element.DataContext } : new object[0]);
                        return;
                    }
                }
            };
        }
    }
}
