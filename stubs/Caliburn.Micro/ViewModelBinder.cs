// Stand-in for Caliburn.Micro 1.x's view location and binding, written from TimeKeeper's four
// views and their view models: XViewModel gets XView, and each named element binds by its name.
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Caliburn.Micro
{
    public static class ViewLocator
    {
        /// <summary>
        /// TimeKeeper.ViewModels.ShellViewModel gets a new TimeKeeper.Views.ShellView from the
        /// model's assembly.
        /// </summary>
        public static FrameworkElement LocateForModel(object model)
        {
            var type = model.GetType();
            return (FrameworkElement)Activator.CreateInstance(type.Assembly.GetType(type.FullName.Replace("ViewModel", "View"), true));
        }
    }

    public static class ViewModelBinder
    {
        /// <summary>
        /// Makes the model the view's DataContext, lets a Screen close the view, and binds each
        /// named element of the view's logical tree.
        /// </summary>
        public static void Bind(object model, FrameworkElement view)
        {
            view.DataContext = model;
            var screen = model as Screen;
            if (screen != null)
                screen.View = view;
            BindElements(model, view);
        }

        private static void BindElements(object model, DependencyObject parent)
        {
            foreach (var child in LogicalTreeHelper.GetChildren(parent).OfType<DependencyObject>())
            {
                var element = child as FrameworkElement;
                if (element != null && !string.IsNullOrEmpty(element.Name))
                    BindElement(model, element);
                BindElements(model, child);
            }
        }

        /// <summary>
        /// A button named as a method calls it, enabled by Can&lt;Name&gt; when there is one;
        /// otherwise the name is a property path, '_' standing for '.', bound by convention.
        /// </summary>
        private static void BindElement(object model, FrameworkElement element)
        {
            var name = element.Name;
            var method = model.GetType().GetMethod(name);
            if (method != null && element is ButtonBase)
            {
                ((ButtonBase)element).Click += (sender, e) => Invoke(model, method, new object[0]);
                if (model.GetType().GetProperty("Can" + name) != null)
                    element.SetBinding(UIElement.IsEnabledProperty, new Binding("Can" + name));
                return;
            }

            var path = name.Replace('_', '.');
            if (model.GetType().GetProperty(path.Split('.')[0]) != null)
                ConventionManager.ApplyConvention(model, element, path);
        }

        /// <summary>Calls an action; an IResult it returns is built up, then executed.</summary>
        internal static void Invoke(object target, MethodInfo method, object[] parameters)
        {
            var result = method.Invoke(target, parameters) as IResult;
            if (result == null)
                return;
            IoC.BuildUp(result);
            result.Execute(new ActionExecutionContext());
        }
    }
}
