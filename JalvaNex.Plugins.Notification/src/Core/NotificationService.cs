using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JalvaNex.Plugins.Notification.Exceptions;
using JalvaNex.Plugins.Notification.Messages;
using JalvaNex.Plugins.Notification.Messages.Base;
using JalvaNex.Plugins.Notification.Messages.OneWay;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Question;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Result;
using MvvmCross.Logging;

namespace JalvaNex.Plugins.Notification.Core
{
    /// <summary>
    /// Keeps the subscriptions by message type and channel and delivers the messages to them. A
    /// message goes to the subscriptions of its type and of the types it derives from (a question
    /// to the last one of its own type, else of the nearest base); a subscription made without a channel
    /// and a message published without one both use <see cref="DefaultChannel"/>.
    /// </summary>
    public class NotificationService : INotificationService
    {
        public const string DefaultChannel = "DEFAULT";

        #region Attributes

        private readonly object _lock = new object();

        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        /// <summary>
        /// Delayed messages that found no subscriber and wait for the first one, for <see cref="KeepTime"/>.
        /// </summary>
        private readonly List<PendingMessage> _pendingMessages = new List<PendingMessage>();

        #endregion

        #region Properties

        /// <summary>
        /// How long <see cref="DelayedPublishAsync"/> waits before it publishes.
        /// </summary>
        public TimeSpan PublishDelay { get; set; } = TimeSpan.FromMilliseconds(250);

        /// <summary>
        /// How long a delayed message that found no subscriber waits for one: the time the screen
        /// that a navigation under way brings up takes to subscribe. Later, the screen the message
        /// answered is gone and the message is dropped, so it shows on no other screen.
        /// </summary>
        public TimeSpan KeepTime { get; set; } = TimeSpan.FromSeconds(10);

        #endregion

        #region Subscriptions

        public SubscriptionToken Subscribe<TMessage>(Func<TMessage, Task> handler, string channel = DefaultChannel)
        {
            if (handler == null)
            {
                throw new ArgumentNullException(nameof(handler));
            }

            return AddSubscription(typeof(TMessage), channel, message => handler((TMessage)message), null);
        }

        public SubscriptionToken Subscribe<TMessage, TResult>(Func<TMessage, Task<TResult>> handler, string channel = DefaultChannel)
        {
            if (handler == null)
            {
                throw new ArgumentNullException(nameof(handler));
            }

            return AddSubscription(typeof(TMessage), channel, null, async message => (object)await handler((TMessage)message));
        }

        public void Unsubscribe(SubscriptionToken token)
        {
            if (token == null)
            {
                return;
            }

            lock (_lock)
            {
                _subscriptions.RemoveAll(s => s.Token == token);
            }
        }

        private SubscriptionToken AddSubscription(Type messageType, string channel, Func<object, Task> oneWayHandler, Func<object, Task<object>> twoWayHandler)
        {
            var token = new SubscriptionToken(messageType, NormalizeChannel(channel));
            List<PendingMessage> waiting;

            lock (_lock)
            {
                _subscriptions.Add(new Subscription(token, oneWayHandler, twoWayHandler));
                _pendingMessages.RemoveAll(p => DateTime.UtcNow - p.KeptAt > KeepTime);

                waiting = oneWayHandler == null
                    ? new List<PendingMessage>()
                    : _pendingMessages.Where(p => messageType.IsInstanceOfType(p.Message) && p.Channel == token.Channel).ToList();
                _pendingMessages.RemoveAll(waiting.Contains);
            }

            // The waiting messages are published once the subscriber has been added and this call
            // has returned to it.
            foreach (var pending in waiting)
            {
                _ = Task.Run(() => SafePublishAsync(pending.Message, pending.Channel));
            }

            return token;
        }

        private List<Subscription> GetSubscriptions(Type messageType, string channel, bool twoWay)
        {
            lock (_lock)
            {
                var subscriptions = _subscriptions
                    .Where(s => s.Token.MessageType.IsAssignableFrom(messageType) && s.Token.Channel == channel && (twoWay ? s.TwoWayHandler != null : s.OneWayHandler != null))
                    .ToList();

                // A question goes to one answerer: those of its own type come last, so they answer
                // before those of a base type.
                return twoWay ? subscriptions.OrderBy(s => Depth(s.Token.MessageType)).ToList() : subscriptions;
            }
        }

        #endregion

        #region Publish

        public async Task PublishAsync(INotificationOneWayMessage message, string channel = DefaultChannel)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            foreach (var subscription in GetSubscriptions(message.GetType(), NormalizeChannel(channel), false))
            {
                var handling = subscription.OneWayHandler(message);
                if (handling != null)
                {
                    await handling;
                }
            }
        }

        public async Task<TResult> PublishAsync<TResult>(NotificationTwoWayMessage message, string channel = DefaultChannel)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            channel = NormalizeChannel(channel);
            var subscription = GetSubscriptions(message.GetType(), channel, true).LastOrDefault();
            if (subscription == null)
            {
                PluginLog.Instance?.Warn($"Nobody answers {message.GetType().Name} in channel {channel}");
                return default(TResult);
            }

            object result;
            try
            {
                result = await subscription.TwoWayHandler(message);
            }
            catch (Exception ex)
            {
                throw new NotificationErrorException($"The answer to {message.GetType().Name} in channel {channel} failed", ex);
            }

            return result == null ? default(TResult) : (TResult)result;
        }

        public Task DelayedPublishAsync(INotificationOneWayMessage message, string channel = DefaultChannel, bool userInteraction = false, bool forceMessage = false)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            channel = NormalizeChannel(channel);
            _ = Task.Run(async () =>
            {
                await Task.Delay(PublishDelay);

                lock (_lock)
                {
                    if ((userInteraction || forceMessage) && !_subscriptions.Any(s => s.Token.MessageType.IsInstanceOfType(message) && s.Token.Channel == channel && s.OneWayHandler != null))
                    {
                        _pendingMessages.Add(new PendingMessage(message, channel));
                        return;
                    }
                }

                await SafePublishAsync(message, channel);
            });

            return Task.CompletedTask;
        }

        /// <summary>
        /// Publishing on a worker has no caller to report to, so a failing subscriber is logged.
        /// </summary>
        private async Task SafePublishAsync(INotificationOneWayMessage message, string channel)
        {
            try
            {
                await PublishAsync(message, channel);
            }
            catch (Exception ex)
            {
                PluginLog.Instance?.Error(ex, $"Delivering {message.GetType().Name} in channel {channel} failed");
            }
        }

        #endregion

        #region Generic messages and questions

        public Task PublishErrorNotificationAsync(string message, NotificationModeEnum mode = NotificationModeEnum.Persistent, string channel = DefaultChannel)
            => PublishAsync(new NotificationGenericMessage(this, message, mode, NotificationSeverityEnum.Error), channel);

        public Task PublishInfoNotificationAsync(string message, NotificationModeEnum mode = NotificationModeEnum.Default, string channel = DefaultChannel)
            => PublishAsync(new NotificationGenericMessage(this, message, mode, NotificationSeverityEnum.Information), channel);

        public Task<NotificationGenericQuestionResult> PublishGenericQuestionNotificationAsync(string question, NotificationTwoWayAnswersGroupEnum possibleAnswers = NotificationTwoWayAnswersGroupEnum.YesNo, string channel = DefaultChannel)
            => PublishAsync<NotificationGenericQuestionResult>(new NotificationGenericQuestionMessage(this, question, possibleAnswers), channel);

        public Task<NotificationQuestionCustomAnswerResult> PublishQuestionWithCustomAnswerNotificationAsync(string question, IList<string> possibleAnswers, string channel = DefaultChannel)
            => PublishAsync<NotificationQuestionCustomAnswerResult>(new NotificationQuestionWithCustomAnswerMessage(this, question, possibleAnswers), channel);

        #endregion

        private static string NormalizeChannel(string channel) => string.IsNullOrEmpty(channel) ? DefaultChannel : channel;

        /// <summary>
        /// How many types a type derives from: the more derived, the deeper.
        /// </summary>
        private static int Depth(Type type)
        {
            var depth = 0;
            for (var baseType = type.BaseType; baseType != null; baseType = baseType.BaseType)
            {
                depth++;
            }

            return depth;
        }

        #region Nested types

        private sealed class Subscription
        {
            public SubscriptionToken Token { get; }

            public Func<object, Task> OneWayHandler { get; }

            public Func<object, Task<object>> TwoWayHandler { get; }

            public Subscription(SubscriptionToken token, Func<object, Task> oneWayHandler, Func<object, Task<object>> twoWayHandler)
            {
                Token = token;
                OneWayHandler = oneWayHandler;
                TwoWayHandler = twoWayHandler;
            }
        }

        private sealed class PendingMessage
        {
            public INotificationOneWayMessage Message { get; }

            public string Channel { get; }

            public DateTime KeptAt { get; } = DateTime.UtcNow;

            public PendingMessage(INotificationOneWayMessage message, string channel)
            {
                Message = message;
                Channel = channel;
            }
        }

        #endregion
    }
}
