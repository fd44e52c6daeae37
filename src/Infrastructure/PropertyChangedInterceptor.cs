/*
 * Castle interceptor that implements INotifyPropertyChanged for a class proxy: it keeps the
 * subscribers itself and, after any setter runs, raises PropertyChanged with that property's name.
 */
using System.ComponentModel;
using Castle.DynamicProxy;

namespace TimeKeeper.Infrastructure
{
    public class PropertyChangedInterceptor : IInterceptor
    {
        private PropertyChangedEventHandler _handler;

        public void Intercept(IInvocation invocation)
        {
            var methodName = invocation.Method.Name;
            // Subscribe and unsubscribe calls are kept in _handler and return here without
            // Proceed.
            if (invocation.Method.DeclaringType.Equals(typeof(INotifyPropertyChanged)))
            {
                if (methodName == "add_PropertyChanged") 
                    _handler += (PropertyChangedEventHandler)invocation.Arguments[0];
                if (methodName == "remove_PropertyChanged") 
                    _handler -= (PropertyChangedEventHandler)invocation.Arguments[0];
                return;
            }

            invocation.Proceed();
            // Raised after the setter has run, on every set, even when the value is unchanged.
            if (methodName.StartsWith("set_"))
                NotifyPropertyChanged(methodName, invocation.Proxy);
        }

        protected void NotifyPropertyChanged(string methodName, object proxy)
        {
            // Strips the four-character set_ prefix, so set_Name gives Name.
            var propertyName = methodName.Substring(4);
            var eventArgs = new PropertyChangedEventArgs(propertyName);
            OnPropertyChanged(proxy, eventArgs);
        }

        protected void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var handler = _handler;
            if (handler != null) handler(sender, e);
        }
    }
}
