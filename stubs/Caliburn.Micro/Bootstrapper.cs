// Stand-in for Caliburn.Micro 1.x's Bootstrapper<TRootModel>, written from TimeKeeper's Bootstrapper.
using System;

namespace Caliburn.Micro
{
    public class Bootstrapper<TRootModel>
    {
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
