// Stand-in for Caliburn.Micro 1.x, which is not served: the core types that TimeKeeper calls,
// written from its callers. None of them names a WPF type, so they load under Mono.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;

namespace Caliburn.Micro
{
    public class PropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyOfPropertyChange(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public void NotifyOfPropertyChange<TProperty>(Expression<Func<TProperty>> property)
        {
            NotifyOfPropertyChange(((MemberExpression)property.Body).Member.Name);
        }
    }

    public interface IScreen : INotifyPropertyChanged
    {
        string DisplayName { get; set; }
    }

    public class Screen : PropertyChangedBase, IScreen
    {
        private string _displayName;

        public virtual string DisplayName
        {
            get { return _displayName; }
            set { _displayName = value; NotifyOfPropertyChange("DisplayName"); }
        }

        /// <summary>The window this screen is shown in, set by WindowManager.</summary>
        internal object View { get; set; }

        /// <summary>
        /// Closes the window this screen is shown in, giving a dialog its result; does nothing
        /// when the screen is not shown.
        /// </summary>
        public void TryClose(bool? dialogResult = null)
        {
            if (View == null)
                return;
            if (dialogResult.HasValue)
                View.GetType().GetProperty("DialogResult").SetValue(View, dialogResult, null);
            else
                View.GetType().GetMethod("Close", Type.EmptyTypes).Invoke(View, null);
        }
    }

    public class BindableCollection<T> : ObservableCollection<T>
    {
        public void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items)
                Add(item);
        }
    }

    public class Conductor<T> : Screen
    {
        public class Collection
        {
            public class OneActive : Conductor<T>
            {
                private readonly BindableCollection<T> _items = new BindableCollection<T>();
                private T _activeItem;

                public BindableCollection<T> Items
                {
                    get { return _items; }
                }

                public T ActiveItem
                {
                    get { return _activeItem; }
                    set { _activeItem = value; NotifyOfPropertyChange("ActiveItem"); }
                }
            }
        }
    }

    public interface IHandle
    {
    }

    public interface IHandle<TMessage> : IHandle
    {
        void Handle(TMessage message);
    }

    public interface IEventAggregator
    {
        void Subscribe(object subscriber);
        void Publish(object message);
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly List<object> _subscribers = new List<object>();

        public void Subscribe(object subscriber)
        {
            if (!_subscribers.Contains(subscriber))
                _subscribers.Add(subscriber);
        }

        /// <summary>
        /// Calls Handle on every subscriber with an IHandle of the message's type or a base of it,
        /// in the order they subscribed.
        /// </summary>
        public void Publish(object message)
        {
            foreach (var subscriber in _subscribers.ToArray())
                foreach (var handler in subscriber.GetType().GetInterfaces()
                    .Where(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(IHandle<>))
                    .Where(x => x.GetGenericArguments()[0].IsInstanceOfType(message)))
                    handler.GetMethod("Handle").Invoke(subscriber, new[] { message });
        }
    }

    public class ActionExecutionContext
    {
    }

    public class ResultCompletionEventArgs : EventArgs
    {
        public Exception Error { get; set; }
        public bool WasCancelled { get; set; }
    }

    public interface IResult
    {
        void Execute(ActionExecutionContext context);
        event EventHandler<ResultCompletionEventArgs> Completed;
    }

    public interface IWindowManager
    {
        bool? ShowDialog(object rootModel);
        void ShowWindow(object rootModel);
    }

    /// <summary>The service locator; the bootstrapper points it at its container.</summary>
    public static class IoC
    {
        public static Func<Type, string, object> GetInstance = (service, key) => { throw new InvalidOperationException("IoC is not initialized."); };
        public static Action<object> BuildUp = instance => { };

        public static T Get<T>(string key = null)
        {
            return (T)GetInstance(typeof(T), key);
        }
    }

    public static class Execute
    {
        /// <summary>Runs an action inline until the bootstrapper sets the dispatcher's.</summary>
        internal static Action<Action> Executor = action => action();

        public static void OnUIThread(Action action)
        {
            Executor(action);
        }
    }
}
