// Replacement for MvvmCross written for this project (plugin MvvmCross.Plugin.Messenger): a
// publish/subscribe hub of messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Base;

namespace MvvmCross.Plugin.Messenger
{
    public abstract class MvxMessage
    {
        protected MvxMessage(object sender)
        {
            Sender = sender ?? throw new ArgumentNullException(nameof(sender));
        }

        public object Sender { get; private set; }
    }

    /// <summary>
    /// Published by the hub when the subscriptions of a message type change.
    /// </summary>
    public class MvxSubscriberChangeMessage : MvxMessage
    {
        public MvxSubscriberChangeMessage(object sender, Type messageType, int countSubscriptionsFor = 0)
            : base(sender)
        {
            MessageType = messageType;
            SubscriberCount = countSubscriptionsFor;
        }

        public int SubscriberCount { get; private set; }

        public Type MessageType { get; private set; }
    }

    public enum MvxReference
    {
        Weak,
        Strong
    }

    /// <summary>
    /// Returned by Subscribe. Disposing it unsubscribes; it also keeps the delivery action alive,
    /// so a weak subscription lasts as long as its token is referenced.
    /// </summary>
    public sealed class MvxSubscriptionToken : IDisposable
    {
        private readonly object[] _dependentObjects;
        private readonly Action _disposeMe;

        public MvxSubscriptionToken(Guid id, Action disposeMe, params object[] dependentObjects)
        {
            Id = id;
            _disposeMe = disposeMe;
            _dependentObjects = dependentObjects;
        }

        public Guid Id { get; private set; }

        public void Dispose()
        {
            _disposeMe?.Invoke();
        }
    }

    public interface IMvxMessenger
    {
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null)
            where TMessage : MvxMessage;

        MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null)
            where TMessage : MvxMessage;

        MvxSubscriptionToken SubscribeOnThreadPoolThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null)
            where TMessage : MvxMessage;

        void Unsubscribe<TMessage>(MvxSubscriptionToken mvxSubscriptionId)
            where TMessage : MvxMessage;

        bool HasSubscriptionsFor<TMessage>()
            where TMessage : MvxMessage;

        int CountSubscriptionsFor<TMessage>()
            where TMessage : MvxMessage;

        bool HasSubscriptionsForTag<TMessage>(string tag)
            where TMessage : MvxMessage;

        int CountSubscriptionsForTag<TMessage>(string tag)
            where TMessage : MvxMessage;

        IList<string> GetSubscriptionTagsFor<TMessage>()
            where TMessage : MvxMessage;

        void Publish<TMessage>(TMessage message)
            where TMessage : MvxMessage;

        void Publish(MvxMessage message);

        void Publish(MvxMessage message, Type messageType);

        void RequestPurge(Type messageType);

        void RequestPurgeAll();
    }

    /// <summary>
    /// Delivers a published message to the subscribers of its exact type: on the publisher's
    /// thread, through the main thread dispatcher, or on a thread pool thread, as each asked. A
    /// weak subscriber whose action has been collected is dropped.
    /// </summary>
    public class MvxMessengerHub : IMvxMessenger
    {
        private enum DeliveryMode
        {
            Publisher,
            MainThread,
            ThreadPool
        }

        private sealed class Subscription
        {
            private readonly Delegate _strongAction;
            private readonly WeakReference _weakAction;

            public Subscription(Delegate action, MvxReference reference, DeliveryMode mode, string tag)
            {
                Id = Guid.NewGuid();
                Tag = tag;
                Mode = mode;
                if (reference == MvxReference.Strong)
                {
                    _strongAction = action;
                }
                else
                {
                    _weakAction = new WeakReference(action);
                }
            }

            public Guid Id { get; }

            public string Tag { get; }

            public DeliveryMode Mode { get; }

            public bool IsAlive => _strongAction != null || _weakAction.IsAlive;

            public Delegate Action => _strongAction ?? (Delegate)_weakAction.Target;
        }

        private readonly Dictionary<Type, Dictionary<Guid, Subscription>> _subscriptions = new Dictionary<Type, Dictionary<Guid, Subscription>>();

        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null)
            where TMessage : MvxMessage
        {
            return SubscribeInternal(deliveryAction, reference, DeliveryMode.Publisher, tag);
        }

        public MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null)
            where TMessage : MvxMessage
        {
            return SubscribeInternal(deliveryAction, reference, DeliveryMode.MainThread, tag);
        }

        public MvxSubscriptionToken SubscribeOnThreadPoolThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null)
            where TMessage : MvxMessage
        {
            return SubscribeInternal(deliveryAction, reference, DeliveryMode.ThreadPool, tag);
        }

        private MvxSubscriptionToken SubscribeInternal<TMessage>(Action<TMessage> deliveryAction, MvxReference reference, DeliveryMode mode, string tag)
            where TMessage : MvxMessage
        {
            if (deliveryAction == null)
            {
                throw new ArgumentNullException(nameof(deliveryAction));
            }

            var subscription = new Subscription(deliveryAction, reference, mode, tag);
            lock (_subscriptions)
            {
                if (!_subscriptions.TryGetValue(typeof(TMessage), out var messageSubscriptions))
                {
                    messageSubscriptions = new Dictionary<Guid, Subscription>();
                    _subscriptions[typeof(TMessage)] = messageSubscriptions;
                }

                messageSubscriptions[subscription.Id] = subscription;
            }

            PublishSubscriberChangeMessage(typeof(TMessage));
            return new MvxSubscriptionToken(subscription.Id, () => InternalUnsubscribe(typeof(TMessage), subscription.Id), deliveryAction);
        }

        public void Unsubscribe<TMessage>(MvxSubscriptionToken mvxSubscriptionId)
            where TMessage : MvxMessage
        {
            if (mvxSubscriptionId != null)
            {
                InternalUnsubscribe(typeof(TMessage), mvxSubscriptionId.Id);
            }
        }

        private void InternalUnsubscribe(Type messageType, Guid id)
        {
            bool removed;
            lock (_subscriptions)
            {
                removed = _subscriptions.TryGetValue(messageType, out var messageSubscriptions) && messageSubscriptions.Remove(id);
            }

            if (removed)
            {
                PublishSubscriberChangeMessage(messageType);
            }
        }

        public bool HasSubscriptionsFor<TMessage>() where TMessage : MvxMessage => CountSubscriptionsFor<TMessage>() > 0;

        public int CountSubscriptionsFor<TMessage>() where TMessage : MvxMessage => LiveSubscriptions(typeof(TMessage)).Count;

        public bool HasSubscriptionsForTag<TMessage>(string tag) where TMessage : MvxMessage => CountSubscriptionsForTag<TMessage>(tag) > 0;

        public int CountSubscriptionsForTag<TMessage>(string tag) where TMessage : MvxMessage => LiveSubscriptions(typeof(TMessage)).Count(s => s.Tag == tag);

        public IList<string> GetSubscriptionTagsFor<TMessage>() where TMessage : MvxMessage
        {
            return LiveSubscriptions(typeof(TMessage)).Select(s => s.Tag).ToList();
        }

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            Publish(message, typeof(TMessage));
        }

        public void Publish(MvxMessage message)
        {
            Publish(message, message.GetType());
        }

        public void Publish(MvxMessage message, Type messageType)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            var anyDead = false;
            foreach (var subscription in Snapshot(messageType))
            {
                var action = subscription.Action;
                if (action == null)
                {
                    anyDead = true;
                    continue;
                }

                Deliver(subscription.Mode, action, message);
            }

            if (anyDead)
            {
                RequestPurge(messageType);
            }
        }

        private static void Deliver(DeliveryMode mode, Delegate action, MvxMessage message)
        {
            void Invoke() => InvokeUnwrapped(action, message);

            switch (mode)
            {
                case DeliveryMode.MainThread:
                    IMvxMainThreadAsyncDispatcher dispatcher = null;
                    if (Mvx.IoCProvider?.TryResolve(out dispatcher) == true)
                    {
                        dispatcher.ExecuteOnMainThreadAsync(Invoke);
                    }
                    else
                    {
                        InvokeUnwrapped(action, message);
                    }

                    break;
                case DeliveryMode.ThreadPool:
                    Task.Run(() => InvokeUnwrapped(action, message));
                    break;
                default:
                    InvokeUnwrapped(action, message);
                    break;
            }
        }

        /// <summary>
        /// Invokes the action so that its own exception (not a reflection wrapper) reaches the
        /// publisher.
        /// </summary>
        private static void InvokeUnwrapped(Delegate action, MvxMessage message)
        {
            try
            {
                action.DynamicInvoke(message);
            }
            catch (System.Reflection.TargetInvocationException invocation) when (invocation.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(invocation.InnerException).Throw();
            }
        }

        /// <summary>
        /// This stub purges at once, on the calling thread, and publishes the change message before
        /// returning. MvvmCross only schedules the purge and runs it later on a background task. So
        /// here, a Publish that meets a dead weak subscriber also purges and announces the change
        /// before it returns.
        /// </summary>
        public void RequestPurge(Type messageType)
        {
            bool purged;
            lock (_subscriptions)
            {
                purged = Purge(messageType);
            }

            if (purged)
            {
                PublishSubscriberChangeMessage(messageType);
            }
        }

        public void RequestPurgeAll()
        {
            List<Type> purgedTypes;
            lock (_subscriptions)
            {
                purgedTypes = _subscriptions.Keys.ToList().Where(Purge).ToList();
            }

            foreach (var type in purgedTypes)
            {
                PublishSubscriberChangeMessage(type);
            }
        }

        private bool Purge(Type messageType)
        {
            if (!_subscriptions.TryGetValue(messageType, out var messageSubscriptions))
            {
                return false;
            }

            var dead = messageSubscriptions.Values.Where(s => !s.IsAlive).Select(s => s.Id).ToList();
            foreach (var id in dead)
            {
                messageSubscriptions.Remove(id);
            }

            return dead.Count > 0;
        }

        private List<Subscription> Snapshot(Type messageType)
        {
            lock (_subscriptions)
            {
                return _subscriptions.TryGetValue(messageType, out var messageSubscriptions)
                    ? messageSubscriptions.Values.ToList()
                    : new List<Subscription>();
            }
        }

        private List<Subscription> LiveSubscriptions(Type messageType)
        {
            return Snapshot(messageType).Where(s => s.IsAlive).ToList();
        }

        private void PublishSubscriberChangeMessage(Type messageType)
        {
            if (messageType == typeof(MvxSubscriberChangeMessage))
            {
                return;
            }

            var count = LiveSubscriptions(messageType).Count;
            Publish(new MvxSubscriberChangeMessage(this, messageType, count));
        }
    }

    /// <summary>
    /// The plugin registers the hub as the app's <see cref="IMvxMessenger"/>.
    /// </summary>
    [MvxPlugin]
    public class Plugin : IMvxPlugin
    {
        public void Load()
        {
            Mvx.IoCProvider.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
        }
    }
}
