/*
 * Exercises NotificationService, which sends one-way messages and two-way questions to handlers
 * subscribed per message type and per context name. A publish goes only to the subscribers of its
 * own context, which is "DEFAULT" when none is given. Questions return the answer of the chosen
 * handler, and a handler that throws is reported through NotificationErrorException. Delayed
 * publishes wait for a first subscriber, but only for the service's KeepTime.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using JalvaNex.Plugins.Notification;
using JalvaNex.Plugins.Notification.Core;
using JalvaNex.Plugins.Notification.Exceptions;
using JalvaNex.Plugins.Notification.Messages;
using JalvaNex.Plugins.Notification.Messages.Base;
using JalvaNex.Plugins.Notification.Messages.OneWay;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Question;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Result;
using Xunit;

namespace MakerPlugins.Tests
{
    public class NotificationServiceTests
    {
        /// <summary>
        /// A PublishDelay of zero makes publishes run at once, so the tests do not have to wait for
        /// the service's delay.
        /// </summary>
        private readonly INotificationService _service = new NotificationService { PublishDelay = TimeSpan.Zero };

        [Fact]
        public async Task QuestionIsAnsweredByTheSubscriberOfItsContext()
        {
            // A view answers by position (first button); the caller reads the answer by name.
            _service.Subscribe<NotificationGenericQuestionMessage, NotificationGenericQuestionResult>(
                q => Task.FromResult(new NotificationGenericQuestionResult(NotificationTwoWayAnswersEnum.AFirstLeft)));
            // This handler sits in the "other" context, so the default-context publish below never
            // asks it.
            _service.Subscribe<NotificationGenericQuestionMessage, NotificationGenericQuestionResult>(
                q => Task.FromResult(new NotificationGenericQuestionResult(NotificationTwoWayAnswersEnum.BSecondRight)), "other");

            NotificationGenericQuestionResult result = await _service.PublishGenericQuestionNotificationAsync("Continue?");

            // The view answers with the first, left-hand button (AFirstLeft), and the generic
            // question reports that as Yes.
            Assert.Equal(NotificationTwoWayAnswersEnum.Yes, result.Answer);
        }

        [Fact]
        public async Task CustomQuestionGetsTheChosenAnswerAndUnansweredOrFailedQuestionsAreReported()
        {
            // When no handler is subscribed for the question type, the publish returns null
            // instead of throwing.
            Assert.Null(await _service.PublishQuestionWithCustomAnswerNotificationAsync("Which?", new List<string> { "a", "b" }));

            _service.Subscribe<NotificationQuestionWithCustomAnswerMessage, NotificationQuestionCustomAnswerResult>(
                q => Task.FromResult(new NotificationQuestionCustomAnswerResult(q.PossibleAnswers[1], 1)));
            var answer = await _service.PublishQuestionWithCustomAnswerNotificationAsync("Which?", new List<string> { "a", "b" });
            Assert.Equal("b", answer.SelectedAnswer);

            var failure = new InvalidOperationException("no dialog");
            // The exception thrown by the handler becomes the InnerException of the
            // NotificationErrorException, so the caller can still see the original failure.
            _service.Subscribe<NotificationGenericQuestionMessage, NotificationGenericQuestionResult>(q => throw failure);
            var error = await Assert.ThrowsAsync<NotificationErrorException>(() => _service.PublishGenericQuestionNotificationAsync("Continue?"));
            Assert.Same(failure, error.InnerException);
        }

        [Fact]
        public async Task OneWayMessageReachesItsTypeAndBaseTypesInItsContextUntilUnsubscribed()
        {
            var received = new List<string>();
            // Subscribe returns a token, and the same token is what Unsubscribe needs later.
            var token = _service.Subscribe<NotificationTextMessage>(m => { received.Add("text:" + m.Message); return Task.CompletedTask; });
            _service.Subscribe<NotificationTextMessage>(m => { received.Add("other:" + m.Message); return Task.CompletedTask; }, "other");
            _service.Subscribe<NotificationGenericMessage>(m => { received.Add("generic:" + m.Message); return Task.CompletedTask; });

            await _service.PublishAsync(new NotificationTextMessage(this, "1"));
            // Publishing to "DEFAULT" explicitly reaches the same subscribers as publishing with
            // no context. The generic message reaches both the text and the generic handlers,
            // which shows that handlers for a base type also receive derived messages.
            await _service.PublishAsync((INotificationOneWayMessage)new NotificationGenericMessage(this, "2"), "DEFAULT");
            _service.Unsubscribe(token);
            await _service.PublishAsync(new NotificationTextMessage(this, "3"));

            // The "other" handler never fires. The text message "1" does not reach the generic
            // handler. After Unsubscribe, message "3" reaches nobody.
            Assert.Equal(new[] { "text:1", "text:2", "generic:2" }, received);
        }

        [Fact]
        public async Task QuestionOfADerivedTypeIsAnsweredByItsOwnTypeBeforeItsBase()
        {
            // Both handlers could answer a DerivedQuestion, but the one subscribed for the exact
            // type is chosen first. That is why the answer is "own" and not "base".
            _service.Subscribe<DerivedQuestion, NotificationQuestionCustomAnswerResult>(q => Task.FromResult(new NotificationQuestionCustomAnswerResult("own", 0)));
            _service.Subscribe<NotificationQuestionWithCustomAnswerMessage, NotificationQuestionCustomAnswerResult>(q => Task.FromResult(new NotificationQuestionCustomAnswerResult("base", 0)));

            var answer = await _service.PublishAsync<NotificationQuestionCustomAnswerResult>(new DerivedQuestion(this));

            Assert.Equal("own", answer.SelectedAnswer);
        }

        [Fact]
        public async Task DelayedMessageWaitsForItsFirstSubscriber()
        {
            var delivered = new TaskCompletionSource<string>();

            // The true flag keeps the message while no subscriber exists yet. The 100 ms pause
            // makes sure it was published before anyone subscribed.
            await _service.DelayedPublishAsync(new NotificationTextMessage(this, "refresh"), "DEFAULT", true);
            await Task.Delay(100);
            _service.Subscribe<NotificationTextMessage>(m => { delivered.TrySetResult(m.Message); return Task.CompletedTask; });

            // WaitAsync limits the test to five seconds if the kept message is never delivered.
            Assert.Equal("refresh", await delivered.Task.WaitAsync(TimeSpan.FromSeconds(5)));
        }

        [Fact]
        public async Task DelayedMessageKeptLongerThanANavigationReachesNoLaterScreen()
        {
            // KeepTime of 200 ms is how long an undelivered delayed message is held.
            var service = new NotificationService { PublishDelay = TimeSpan.Zero, KeepTime = TimeSpan.FromMilliseconds(200) };
            var delivered = new List<string>();

            // A scan's message found no screen, and none came up while it was kept.
            await service.DelayedPublishAsync(new NotificationTextMessage(this, "Barcode Correct"), "DEFAULT", true);
            // The subscriber arrives about 1000 ms later, well after KeepTime has run out. The
            // extra 500 ms wait below gives a late delivery time to show up.
            await Task.Delay(1000);
            service.Subscribe<NotificationTextMessage>(m => { delivered.Add(m.Message); return Task.CompletedTask; });
            await Task.Delay(500);

            Assert.Empty(delivered);
        }
    
        /// <summary>
        /// Its only purpose is to be a subtype of the custom-answer question, so that subscriptions
        /// for the exact type and for the base type can be compared.
        /// </summary>
        private sealed class DerivedQuestion : NotificationQuestionWithCustomAnswerMessage
        {
            public DerivedQuestion(object sender) : base(sender, "Which?", new List<string> { "a" })
            {
            }
        }
    }
}
