/*
 * Raises one low-battery warning when the device reports a Low or Critical battery level and
 * ExistingSelfGeneratedMessages holds no message whose Subject is the battery kind. It replaces
 * the base processing loop. ProcessAsync calls ShouldGenererateNotification directly with null
 * instead of iterating GetCollectionAsync. It does not publish through the notification service
 * and does not set the base MustPlaySound property. The check stores its outcome in
 * _mustPlaySound, which both SoundType and CheckIfMustPlaySound report, so the sound always
 * follows the latest check.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using JalvaNex.Plugins.Device.Core;
using PelviDor.Mobile.Business.Entities.Messaging;
using PelviDor.Mobile.Business.Logic.Messaging;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Libraries.Utilities;

namespace PelviDor.Mobile.Business.Logic.StateNotifications
{
    class BatteryNotificationsProcessor : NotificationProcessorBase
    {
        private bool _mustPlaySound;
        /// <summary>
        /// Enum name text of the battery kind, compared with each existing message's Subject so a
        /// second warning is not raised while one is present.
        /// </summary>
        private string _msgKind = MessageKindEnum.BAT.ToString("G");

        #region Overrides
        public override SelfGeneratedMessageSoundEnum SoundType
        {
            get
            {
                return _mustPlaySound ? SelfGeneratedMessageSoundEnum.Critical : SelfGeneratedMessageSoundEnum.NoSound;
            }
        }

        protected override Task<ICollection> GetCollectionAsync()
        {
            return Task.FromResult<ICollection>(new List<object>());
        }

        protected override Message GetNewSelfGeneratedMessage(object item)
        {
            return SelfCreatedMessage.Instance.GetSelfGeneratedMessage(DateTimeExtensions.GetCurrentDateTime(System.DateTime.Now),
                    "Battery low", MessageKindEnum.BAT, MessageSeverityEnum.Warning);
        }

        public override Task<List<Message>> ProcessAsync()
        {
            List<Message> existingMessages = new List<Message>();
            // The item argument is ignored here. This call also refreshes _mustPlaySound, so it
            // has to run before SoundType is read for this round.
            if (ShouldGenererateNotification(null))
            {
                existingMessages.Add(GetNewSelfGeneratedMessage(null));
            }

            return Task.FromResult<List<Message>>(existingMessages);
        }

        protected override bool ShouldGenererateNotification(object item)
        {

            bool generateNotification = false;
            if (Device.BatteryLevel == BatteryLevelEnum.Low || Device.BatteryLevel == BatteryLevelEnum.Critical)
            {
                generateNotification = !ExistingSelfGeneratedMessages.Exists(m => m.Subject == _msgKind);
            }

            // Assigned on every call, so a check that finds the battery fine, or a warning already
            // present, turns the critical sound back off.
            _mustPlaySound = generateNotification;
            return generateNotification;
        }

        protected override bool CheckIfMustPlaySound(List<Message> messages)
        {
            return _mustPlaySound;
        }
        #endregion
    }
}
