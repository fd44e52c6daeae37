// Stand-in for Caliburn.Micro 1.x's element conventions, written from TimeKeeper's views and
// Bootstrapper: which property of each kind of element a name binds to.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Caliburn.Micro
{
    public static class ConventionManager
    {
        private static readonly Dictionary<Type, DependencyProperty> Conventions = new Dictionary<Type, DependencyProperty>
        {
            { typeof(TextBox), TextBox.TextProperty },
            { typeof(TextBlock), TextBlock.TextProperty },
            { typeof(ItemsControl), ItemsControl.ItemsSourceProperty },
            { typeof(DatePicker), DatePicker.SelectedDateProperty },
        };

        /// <summary>The model a tab's content shows, through its located and bound view.</summary>
        private static readonly DependencyProperty ModelProperty = DependencyProperty.RegisterAttached(
            "Model", typeof(object), typeof(ConventionManager), new PropertyMetadata(OnModelChanged));

        /// <summary>
        /// This stub records only the bindable property and ignores parameterProperty and
        /// eventName, returning nothing; Caliburn.Micro's AddElementConvention also keeps the
        /// parameter property and trigger event for actions and returns the convention.
        /// </summary>
        public static void AddElementConvention<T>(DependencyProperty bindableProperty, string parameterProperty, string eventName)
        {
            Conventions[typeof(T)] = bindableProperty;
        }

        /// <summary>
        /// Binds the element's conventional property to the path, updated as typed and showing
        /// IDataErrorInfo messages; a selector's selection to Selected&lt;singular&gt; or
        /// Active&lt;singular&gt;; a tab's header to DisplayName and its content to the item's view.
        /// </summary>
        internal static void ApplyConvention(object model, FrameworkElement element, string path)
        {
            var type = element.GetType();
            while (type != null && !Conventions.ContainsKey(type))
                type = type.BaseType;
            // An element type with no registered convention in its base chain is left unbound
            // here, whereas Caliburn.Micro registers a FrameworkElement convention that binds
            // DataContext.
            if (type == null)
                return;

            element.SetBinding(Conventions[type], new Binding(path)
            {
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                ValidatesOnDataErrors = true
            });
            if (element is TextBox)
                element.SetBinding(FrameworkElement.ToolTipProperty,
                    new Binding("(Validation.Errors).CurrentItem.ErrorContent") { RelativeSource = RelativeSource.Self });

            if (element is Selector)
            {
                var singular = path.Split('.').Last();
                if (singular.EndsWith("s"))
                    singular = singular.Substring(0, singular.Length - 1);
                var selected = new[] { "Selected" + singular, "Active" + singular }
                    .FirstOrDefault(x => model.GetType().GetProperty(x) != null);
                if (selected != null)
                    element.SetBinding(Selector.SelectedItemProperty, new Binding(selected) { Mode = BindingMode.TwoWay });
            }

            var tabs = element as TabControl;
            if (tabs != null)
            {
                tabs.ItemTemplate = Template(typeof(TextBlock), TextBlock.TextProperty, "DisplayName");
                tabs.ContentTemplate = Template(typeof(ContentControl), ModelProperty, ".");
            }
        }

        private static DataTemplate Template(Type type, DependencyProperty property, string path)
        {
            var factory = new FrameworkElementFactory(type);
            factory.SetBinding(property, new Binding(path));
            return new DataTemplate { VisualTree = factory };
        }

        private static void OnModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement view = null;
            if (e.NewValue != null)
            {
                view = ViewLocator.LocateForModel(e.NewValue);
                ViewModelBinder.Bind(e.NewValue, view);
            }
            ((ContentControl)d).Content = view;
        }
    }
}
