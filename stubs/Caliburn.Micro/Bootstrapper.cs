// Stand-in for Caliburn.Micro 1.x's Bootstrapper<TRootModel>, written from TimeKeeper's Bootstrapper.
using System;
using System.Windows;

namespace Caliburn.Micro
{
    /// <summary>
    /// Created as a resource of App.xaml while the application loads: it points Execute and IoC
    /// at the application's dispatcher and its own container, configures it, shows the root model
    /// on Startup and calls OnExit on Exit.
    /// </summary>
    public class Bootstrapper<TRootModel>
    {
        public Bootstrapper()
        {
            var application = Application.Current;
            Execute.Executor = action =>
            {
                if (application.Dispatcher.CheckAccess())
                    action();
                else
                    application.Dispatcher.Invoke(action);
            };
            IoC.GetInstance = GetInstance;
            IoC.BuildUp = BuildUp;
            Configure();
            application.Startup += (sender, e) => IoC.Get<IWindowManager>().ShowWindow(IoC.Get<TRootModel>());
            application.Exit += OnExit;
        }

        protected virtual void Configure()
        {
        }

        protected virtual object GetInstance(Type service, string key)
        {
            return Activator.CreateInstance(service);
        }

        protected virtual void BuildUp(object instance)
        {
        }

        protected virtual void OnExit(object sender, EventArgs e)
        {
        }
    }
}
