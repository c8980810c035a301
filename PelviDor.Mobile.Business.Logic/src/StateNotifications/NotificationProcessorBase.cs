/*
 * Runs a template for state notifications. ProcessAsync awaits GetCollectionAsync, asks
 * ShouldGenererateNotification about each item, and builds a message for each item accepted. It
 * then decides MustPlaySound and passes the messages to GetNotificationToPublishAsync, publishing
 * the result on the "DEFAULT" channel when it is not null. Subclasses supply the three abstract
 * hooks and may override the sound, publish and history steps. The texts from each run are kept so
 * the next run can tell new messages from repeated ones.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JalvaNex.Plugins.Device.Core;
using JalvaNex.Plugins.Notification;
using PelviDor.Mobile.Business.Entities.Messaging;
using PelviDor.Mobile.Business.Logic.Messaging;
using MvvmCross;

namespace PelviDor.Mobile.Business.Logic.StateNotifications
{
    abstract class NotificationProcessorBase
    {
        /// <summary>
        /// Message texts from the last ProcessAsync run. SetPreviousMessages replaces this list as
        /// a whole and never appends to it.
        /// </summary>
        protected List<string> _previousGeneratedNotifications = new List<string>();

        private INotificationService _notificationManager;

        private IDevice _device;

        #region Protected members

        /// <summary>
        /// Nothing in this class fills this list; subclasses read it to skip messages that already
        /// exist.
        /// </summary>
        public List<Message> ExistingSelfGeneratedMessages = new List<Message>();

        public abstract Entities.Messaging.SelfGeneratedMessageSoundEnum SoundType { get; }

        public bool MustPlaySound { get; private set; }

        protected INotificationService NotificationManager
        {
            // Resolved from the MvvmCross container on first use and cached in
            // _notificationManager.
            get { return _notificationManager ?? (_notificationManager = Mvx.IoCProvider.Resolve<INotificationService>()); }
        }

        protected IDevice Device
        {
            get { return _device ?? _device ?? Mvx.IoCProvider.Resolve<IDevice>(); }
        }
        #endregion

        #region Public methods

        public virtual async Task<List<Message>> ProcessAsync()
        {
            List<Message> notifications = new List<Message>();
            var collection = await GetCollectionAsync();
            foreach (var item in collection)
            {
                if (ShouldGenererateNotification(item))
                {
                    notifications.Add(GetNewSelfGeneratedMessage(item));
                }
            }

            // Reset first so that a run with no messages never keeps the previous run's sound
            // flag.
            MustPlaySound = false;
            if (notifications.Count > 0)
            {
                MustPlaySound = CheckIfMustPlaySound(notifications);
                var notif = await GetNotificationToPublishAsync(notifications);
                if (notif != null)
                {
                    await NotificationManager.PublishAsync(notif, "DEFAULT");
                }
            }

            // Runs even when the list is empty, so a quiet run clears the history and the same
            // text counts as new again on the next run.
            SetPreviousMessages(notifications);
            return notifications;
        }

        protected abstract Task<ICollection> GetCollectionAsync();

        protected abstract bool ShouldGenererateNotification(object item);

        protected abstract Message GetNewSelfGeneratedMessage(object item);

        protected virtual bool CheckIfMustPlaySound(List<Message> messages)
        {
            // True when any current message text was absent from the previous run. Example:
            // previous [A] and current [A, B] gives true; current [A] alone gives false.
            return messages.Any(m => !_previousGeneratedNotifications.Any(s => m.MessageText == s));
        }

        protected virtual Task<JalvaNex.Plugins.Notification.Messages.Base.NotificationOneWayMessage> GetNotificationToPublishAsync(List<Message> messages)
        {
            // The default returns null, so ProcessAsync publishes nothing unless a subclass
            // overrides this.
            return Task.FromResult<JalvaNex.Plugins.Notification.Messages.Base.NotificationOneWayMessage>(null);
        }

        protected virtual void SetPreviousMessages(List<Message> messages)
        {
            _previousGeneratedNotifications = new List<string>(messages.Select(m => m.MessageText));
        }
        #endregion
    }
}
