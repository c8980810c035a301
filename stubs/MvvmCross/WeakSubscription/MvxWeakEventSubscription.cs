// Replacement for MvvmCross written for this project: event subscriptions that do not keep the
// subscriber alive.
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Input;

namespace MvvmCross.WeakSubscription
{
    /// <summary>
    /// Subscribes to an event of the source and forwards it to the handler while the handler's
    /// target is alive; the source holds this subscription, the subscription holds the target
    /// only weakly. Once the target is collected the subscription removes itself; Dispose removes
    /// it at once.
    /// </summary>
    public class MvxWeakEventSubscription<TSource, TEventArgs> : IDisposable
        where TSource : class
    {
        private readonly WeakReference _targetReference;
        private readonly bool _isStaticHandler;
        private readonly WeakReference<TSource> _sourceReference;
        private readonly MethodInfo _eventHandlerMethodInfo;
        private readonly EventInfo _sourceEventInfo;
        private Delegate _ourEventHandler;
        private bool _subscribed;

        public MvxWeakEventSubscription(TSource source, string sourceEventName, EventHandler<TEventArgs> targetEventHandler)
            : this(source, FindEvent(source, sourceEventName), targetEventHandler)
        {
        }

        protected MvxWeakEventSubscription(TSource source, EventInfo sourceEventInfo, EventHandler<TEventArgs> targetEventHandler)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (targetEventHandler == null)
            {
                throw new ArgumentNullException(nameof(targetEventHandler));
            }

            _sourceEventInfo = sourceEventInfo ?? throw new ArgumentException("Event not found on " + typeof(TSource).Name);
            _eventHandlerMethodInfo = targetEventHandler.GetMethodInfo();
            _isStaticHandler = targetEventHandler.Target == null;
            _targetReference = new WeakReference(targetEventHandler.Target);
            _sourceReference = new WeakReference<TSource>(source);
            AddEventHandler();
        }

        private static EventInfo FindEvent(TSource source, string eventName)
        {
            var type = source?.GetType() ?? typeof(TSource);
            return type.GetEvent(eventName, BindingFlags.Instance | BindingFlags.Public)
                   ?? typeof(TSource).GetEvent(eventName);
        }

        protected virtual Delegate CreateEventHandler()
        {
            var method = typeof(MvxWeakEventSubscription<TSource, TEventArgs>)
                .GetMethod(nameof(OnSourceEvent), BindingFlags.Instance | BindingFlags.NonPublic);
            return Delegate.CreateDelegate(_sourceEventInfo.EventHandlerType, this, method);
        }

        protected virtual bool ShouldForward(object sender, TEventArgs e)
        {
            return true;
        }

        protected void OnSourceEvent(object sender, TEventArgs e)
        {
            if (!ShouldForward(sender, e))
            {
                return;
            }

            var target = _targetReference.Target;
            // This stub still invokes a static handler, which has no target. In MvvmCross a null
            // target always removes the subscription instead, so a static handler is never called
            // there.
            if (target != null || _isStaticHandler)
            {
                _eventHandlerMethodInfo.Invoke(target, new[] { sender, (object)e });
            }
            else
            {
                RemoveEventHandler();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                RemoveEventHandler();
            }
        }

        private void AddEventHandler()
        {
            if (_subscribed)
            {
                return;
            }

            if (_sourceReference.TryGetTarget(out var source))
            {
                _ourEventHandler = _ourEventHandler ?? CreateEventHandler();
                _sourceEventInfo.AddEventHandler(source, _ourEventHandler);
                _subscribed = true;
            }
        }

        private void RemoveEventHandler()
        {
            if (!_subscribed)
            {
                return;
            }

            if (_sourceReference.TryGetTarget(out var source))
            {
                _sourceEventInfo.RemoveEventHandler(source, _ourEventHandler);
            }

            _subscribed = false;
        }
    }

    public class MvxNotifyPropertyChangedEventSubscription : MvxWeakEventSubscription<INotifyPropertyChanged, PropertyChangedEventArgs>
    {
        private static readonly EventInfo PropertyChangedEventInfo = typeof(INotifyPropertyChanged).GetEvent(nameof(INotifyPropertyChanged.PropertyChanged));

        public MvxNotifyPropertyChangedEventSubscription(INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> targetEventHandler)
            : base(source, PropertyChangedEventInfo, targetEventHandler)
        {
        }

        protected override Delegate CreateEventHandler()
        {
            return new PropertyChangedEventHandler(OnSourceEvent);
        }
    }

    /// <summary>
    /// Forwards PropertyChanged only for one property (or for "all properties", an empty name).
    /// </summary>
    public class MvxNamedNotifyPropertyChangedEventSubscription<T> : MvxNotifyPropertyChangedEventSubscription
    {
        private readonly string _propertyName;

        public MvxNamedNotifyPropertyChangedEventSubscription(INotifyPropertyChanged source, string propertyName, EventHandler<PropertyChangedEventArgs> targetEventHandler)
            : base(source, targetEventHandler)
        {
            _propertyName = propertyName;
        }

        protected override bool ShouldForward(object sender, PropertyChangedEventArgs e)
        {
            return string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == _propertyName;
        }
    }

    public class MvxNotifyCollectionChangedEventSubscription : MvxWeakEventSubscription<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>
    {
        private static readonly EventInfo CollectionChangedEventInfo = typeof(INotifyCollectionChanged).GetEvent(nameof(INotifyCollectionChanged.CollectionChanged));

        public MvxNotifyCollectionChangedEventSubscription(INotifyCollectionChanged source, EventHandler<NotifyCollectionChangedEventArgs> targetEventHandler)
            : base(source, CollectionChangedEventInfo, targetEventHandler)
        {
        }

        protected override Delegate CreateEventHandler()
        {
            return new NotifyCollectionChangedEventHandler(OnSourceEvent);
        }
    }

    public class MvxCanExecuteChangedEventSubscription : MvxWeakEventSubscription<ICommand, EventArgs>
    {
        private static readonly EventInfo CanExecuteChangedEventInfo = typeof(ICommand).GetEvent(nameof(ICommand.CanExecuteChanged));

        public MvxCanExecuteChangedEventSubscription(ICommand source, EventHandler<EventArgs> targetEventHandler)
            : base(source, CanExecuteChangedEventInfo, targetEventHandler)
        {
        }

        protected override Delegate CreateEventHandler()
        {
            return new EventHandler(OnSourceEvent);
        }
    }

    public static class MvxWeakSubscriptionExtensions
    {
        public static MvxNotifyPropertyChangedEventSubscription WeakSubscribe(this INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> eventHandler)
        {
            return new MvxNotifyPropertyChangedEventSubscription(source, eventHandler);
        }

        public static MvxNamedNotifyPropertyChangedEventSubscription<T> WeakSubscribe<T>(this INotifyPropertyChanged source, Expression<Func<T>> property, EventHandler<PropertyChangedEventArgs> eventHandler)
        {
            var body = property.Body is UnaryExpression unary ? unary.Operand : property.Body;
            var name = ((MemberExpression)body).Member.Name;
            return new MvxNamedNotifyPropertyChangedEventSubscription<T>(source, name, eventHandler);
        }

        public static MvxNamedNotifyPropertyChangedEventSubscription<T> WeakSubscribe<T>(this INotifyPropertyChanged source, string property, EventHandler<PropertyChangedEventArgs> eventHandler)
        {
            return new MvxNamedNotifyPropertyChangedEventSubscription<T>(source, property, eventHandler);
        }

        public static MvxNotifyCollectionChangedEventSubscription WeakSubscribe(this INotifyCollectionChanged source, EventHandler<NotifyCollectionChangedEventArgs> eventHandler)
        {
            return new MvxNotifyCollectionChangedEventSubscription(source, eventHandler);
        }

        public static MvxCanExecuteChangedEventSubscription WeakSubscribe(this ICommand source, EventHandler<EventArgs> eventHandler)
        {
            return new MvxCanExecuteChangedEventSubscription(source, eventHandler);
        }

        public static MvxWeakEventSubscription<TSource, TEventArgs> WeakSubscribe<TSource, TEventArgs>(this TSource source, string eventName, EventHandler<TEventArgs> eventHandler)
            where TSource : class
        {
            return new MvxWeakEventSubscription<TSource, TEventArgs>(source, eventName, eventHandler);
        }
    }
}
