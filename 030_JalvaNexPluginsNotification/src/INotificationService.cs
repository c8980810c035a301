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
    /// go to every subscriber of their exact type in the context they are published in; a two-way
    /// message (a question) goes to one such subscriber, whose answer the publisher awaits.
    /// Contexts are plain names; "DEFAULT" is the one used when none is given.
    /// </summary>
    public interface INotificationService
    {
        /// <summary>
        /// Subscribes a handler to the one-way messages of type <typeparamref name="TMessage"/>
        /// published in <paramref name="context"/>. The token undoes the subscription.
        /// </summary>
        SubscriptionToken Subscribe<TMessage>(Func<TMessage, Task> handler, string context = NotificationService.DefaultContext);

        /// <summary>
        /// Subscribes a handler that answers the two-way messages of type
        /// <typeparamref name="TMessage"/> asked in <paramref name="context"/>. When several
        /// handlers answer the same type and context, the last one subscribed answers.
        /// </summary>
        SubscriptionToken Subscribe<TMessage, TResult>(Func<TMessage, Task<TResult>> handler, string context = NotificationService.DefaultContext);

        /// <summary>
        /// Ends a subscription; a null or already ended token does nothing.
        /// </summary>
        void Unsubscribe(SubscriptionToken token);

        /// <summary>
        /// Hands the message to every subscriber of its type and context, one after the other,
        /// and completes when they all have handled it.
        /// </summary>
        Task PublishAsync(INotificationOneWayMessage message, string context = NotificationService.DefaultContext);

        /// <summary>
        /// Asks the question to the last subscriber of its type and context and returns its
        /// answer; with no subscriber the answer is null (default). A failing subscriber gives a
        /// <see cref="Exceptions.NotificationErrorException"/>.
        /// </summary>
        Task<TResult> PublishAsync<TResult>(NotificationTwoWayMessage message, string context = NotificationService.DefaultContext);

        /// <summary>
        /// Publishes the message a moment later, on a worker, and returns at once without waiting
        /// for the subscribers. With <paramref name="waitForSubscriber"/> a message that finds no
        /// subscriber then is kept and goes to the first handler that subscribes to its type and
        /// context.
        /// </summary>
        Task DelayedPublishAsync(INotificationOneWayMessage message, string context = NotificationService.DefaultContext, bool waitForSubscriber = false);

        /// <summary>
        /// Publishes an error text as a generic message.
        /// </summary>
        Task PublishErrorNotificationAsync(string message, NotificationModeEnum mode = NotificationModeEnum.Persistent, string context = NotificationService.DefaultContext);

        /// <summary>
        /// Publishes an information text as a generic message.
        /// </summary>
        Task PublishInfoNotificationAsync(string message, NotificationModeEnum mode = NotificationModeEnum.Default, string context = NotificationService.DefaultContext);

        /// <summary>
        /// Asks a question with one of the fixed answer groups and returns the answer.
        /// </summary>
        Task<NotificationGenericQuestionResult> PublishGenericQuestionNotificationAsync(string question, NotificationTwoWayAnswersGroupEnum possibleAnswers = NotificationTwoWayAnswersGroupEnum.YesNo, string context = NotificationService.DefaultContext);

        /// <summary>
        /// Asks a question whose answers are the given texts and returns the chosen one.
        /// </summary>
        Task<NotificationQuestionCustomAnswerResult> PublishQuestionWithCustomAnswerNotificationAsync(string question, IList<string> possibleAnswers, string context = NotificationService.DefaultContext);
    }
}
