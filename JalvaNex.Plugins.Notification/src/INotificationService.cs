using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using JalvaNex.Plugins.Notification.Core;
using JalvaNex.Plugins.Notification.Messages;
using JalvaNex.Plugins.Notification.Messages.Base;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Question;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Result;

namespace JalvaNex.Plugins.Notification
{
    /// <summary>
    /// The messaging between view models, presentation, business logic and views. One-way messages
    /// go to every subscriber of their type or of a type they derive from, in the channel they are
    /// published in; a two-way message (a question) goes to one such subscriber, whose answer the
    /// publisher awaits.
    /// Channels are plain names; "DEFAULT" is the one used when none is given.
    /// </summary>
    public interface INotificationService
    {
        /// <summary>
        /// Subscribes a handler to the one-way messages of type <typeparamref name="TMessage"/>
        /// published in <paramref name="channel"/>. The token undoes the subscription.
        /// </summary>
        SubscriptionToken Subscribe<TMessage>(Func<TMessage, Task> handler, string channel = NotificationService.DefaultChannel);

        /// <summary>
        /// Subscribes a handler that answers the two-way messages of type
        /// <typeparamref name="TMessage"/> asked in <paramref name="channel"/>. When several
        /// handlers answer the same type and channel, the last one subscribed answers.
        /// </summary>
        SubscriptionToken Subscribe<TMessage, TResult>(Func<TMessage, Task<TResult>> handler, string channel = NotificationService.DefaultChannel);

        /// <summary>
        /// Ends a subscription; a null or already ended token does nothing.
        /// </summary>
        void Unsubscribe(SubscriptionToken token);

        /// <summary>
        /// Hands the message to every subscriber of its type and channel, one after the other,
        /// and completes when they all have handled it.
        /// </summary>
        Task PublishAsync(INotificationOneWayMessage message, string channel = NotificationService.DefaultChannel);

        /// <summary>
        /// Asks the question to the last subscriber of its type and channel and returns its
        /// answer; with no subscriber the answer is null (default). A failing subscriber gives a
        /// <see cref="Exceptions.NotificationErrorException"/>.
        /// </summary>
        Task<TResult> PublishAsync<TResult>(NotificationTwoWayMessage message, string channel = NotificationService.DefaultChannel);

        /// <summary>
        /// Publishes the message a moment later, on a worker, and returns at once without waiting
        /// for the subscribers. A message that answers a user's action
        /// (<paramref name="userInteraction"/>: a scan, a closed screen) or that must be shown
        /// (<paramref name="forceMessage"/>) must reach the user: when it finds no subscriber then
        /// (a navigation under way), it is kept and goes to the first handler that subscribes to
        /// its type and channel within <see cref="NotificationService.KeepTime"/>, the screen the
        /// navigation brings up; later it is dropped, so it shows on no other screen.
        /// </summary>
        Task DelayedPublishAsync(INotificationOneWayMessage message, string channel = NotificationService.DefaultChannel, bool userInteraction = false, bool forceMessage = false);

        /// <summary>
        /// Publishes an error text as a generic message.
        /// </summary>
        Task PublishErrorNotificationAsync(string message, NotificationModeEnum mode = NotificationModeEnum.Persistent, string channel = NotificationService.DefaultChannel);

        /// <summary>
        /// Publishes an information text as a generic message.
        /// </summary>
        Task PublishInfoNotificationAsync(string message, NotificationModeEnum mode = NotificationModeEnum.Default, string channel = NotificationService.DefaultChannel);

        /// <summary>
        /// Asks a question with one of the fixed answer groups and returns the answer.
        /// </summary>
        Task<NotificationGenericQuestionResult> PublishGenericQuestionNotificationAsync(string question, NotificationTwoWayAnswersGroupEnum possibleAnswers = NotificationTwoWayAnswersGroupEnum.YesNo, string channel = NotificationService.DefaultChannel);

        /// <summary>
        /// Asks a question whose answers are the given texts and returns the chosen one.
        /// </summary>
        Task<NotificationQuestionCustomAnswerResult> PublishQuestionWithCustomAnswerNotificationAsync(string question, IList<string> possibleAnswers, string channel = NotificationService.DefaultChannel);
    }
}
