// Stand-in for Caliburn.Micro 1.x's WindowManager, written from TimeKeeper's callers: shows a
// model's located view in a window, titled by the model's DisplayName.
using System.Windows;
using System.Windows.Data;

namespace Caliburn.Micro
{
    public class WindowManager : IWindowManager
    {
        public bool? ShowDialog(object rootModel)
        {
            return CreateWindow(rootModel).ShowDialog();
        }

        public void ShowWindow(object rootModel)
        {
            CreateWindow(rootModel).Show();
        }

        /// <summary>A view that is not a Window goes into a new one sized to its content.</summary>
        private static Window CreateWindow(object rootModel)
        {
            var view = ViewLocator.LocateForModel(rootModel);
            var window = view as Window ?? new Window { Content = view, SizeToContent = SizeToContent.WidthAndHeight };
            ViewModelBinder.Bind(rootModel, window);
            window.SetBinding(Window.TitleProperty, new Binding("DisplayName"));
            return window;
        }
    }
}
