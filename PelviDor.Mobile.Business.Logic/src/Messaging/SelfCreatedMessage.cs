/*
 * Handles messages the app creates for itself. It builds them with fixed defaults and cancels them
 * by kind and text. On a status change it picks a sound from the severity and the user's settings,
 * then raises NewMessage. Every public entry point first awaits MessagesList.Instance, so the
 * shared message list is ready before any message is touched. Cancelling only changes a message's
 * State; ProcessMessageKindAsync follows it with removal from the list. Callers share one lazily
 * created object through Instance.
 */
using PelviDor.Mobile.Business.Entities.Messaging;
using Microsoft.AppCenter.Crashes;
using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic.Sync;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Device = JalvaNex.Plugins.Device.Device;
using JalvaNex.Plugins.Notification.Core;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.CustomExceptions;

namespace PelviDor.Mobile.Business.Logic.Messaging
{
    public class SelfCreatedMessage : MessageBaseClass
    {
        private static SelfCreatedMessage _instance;
        /// <summary>
        /// The object is created on the first access and the same one is returned afterwards.
        /// </summary>
        public static SelfCreatedMessage Instance => _instance ?? (_instance = new SelfCreatedMessage());

        private SelfCreatedMessage()
        {
        }

        /// <summary>
        /// Raised with EventArgs.Empty at the end of OnNewMessageAsync, after any sound has played,
        /// and only while a user is logged in.
        /// </summary>
        public event EventHandler NewMessage;

        private readonly Dictionary<string, Message> _previousMessages = new Dictionary<string, Message>();

        public override async Task ProcessActionAsync(MessageActionsEnum action, Message message)
        {
            // The list's result is thrown away here; awaiting it only makes sure the list is ready
            // before the switch runs.
            await MessagesList.Instance;

            switch (action)
            {
                case MessageActionsEnum.StatusChanging:
                    //Aún no está creado
                    var messageSeverity = message.Notes.Parse2Enum<MessageSeverityEnum>(); ;

                    // Notes holds the severity name written by GetSelfGeneratedMessage, so it
                    // parses back to MessageSeverityEnum. Only Critic maps to the Urgent sound;
                    // every other severity gets Normal.
                    var soundEnum = messageSeverity == MessageSeverityEnum.Critic
                        ? SelfGeneratedMessageSoundEnum.Urgent
                        : SelfGeneratedMessageSoundEnum.Normal;

                    await OnNewMessageAsync(soundEnum);
                    break;

                case MessageActionsEnum.CancelMessage:
                    // This changes only the in-memory State; the message stays in the list unless
                    // the caller removes it, as ProcessMessageKindAsync does.
                    message.State = MessageStateEnum.Canceled;
                    break;
            }
        }

        /// <summary>
        /// On StatusChanging this overload ignores the messages and passes the caller's sound
        /// straight through. On CancelMessage it marks each message Canceled. Any other action does
        /// nothing in either overload.
        /// </summary>
        public async Task ProcessActionAsync(MessageActionsEnum action, IEnumerable<Message> message, SelfGeneratedMessageSoundEnum soundEnum)
        {
            await MessagesList.Instance;

            switch (action)
            {
                case MessageActionsEnum.StatusChanging:
                    await OnNewMessageAsync(soundEnum);
                    break;

                case MessageActionsEnum.CancelMessage:
                    foreach (var msg in message)
                    {
                        msg.State = MessageStateEnum.Canceled;
                    }
                    break;
            }
        }

        /// <summary>
        /// Builds a SelfMessage that is not yet stored. It has MessageID -1, a new GUID as its key,
        /// the same Date and DueDate, the severity name in Notes and the kind name in Subject. A
        /// lookup by kind depends on this Subject.
        /// </summary>
        public Message GetSelfGeneratedMessage(DateTime messageDate, string messageText, MessageKindEnum messageKind, MessageSeverityEnum severity)
        {

            return new Message
            {
                Date = messageDate,
                DueDate = messageDate,
                MessageID = -1,
                MessagePK = Guid.NewGuid().ToString(),
                MessageText = messageText,
                MessageType = MessageTypeEnum.SelfMessage,
                Notes = severity.ToString("G"),
                Recipient = "",
                RecordUID = Guid.Empty,
                Sender = "",
                Source = MessageSourceEnum.Central,
                State = MessageStateEnum.New,
                Subject = messageKind.ToString("G"),
            };
        }

        /// <summary>
        /// Make it simple! Delete all messages of <paramref name="messageKind"/> not yet processed and <paramref name="messageText"/> 
        /// </summary>
        public async Task ProcessMessageKindAsync(MessageKindEnum messageKind, string messageText)
        {
            //No problem as there should only be one message with this kind and text
            //and it can't be processed as it is
            var msgs = await MessagesList.Instance;
            // For an enum, ToString() gives the same name as ToString("G"), so this matches the
            // Subject set by GetSelfGeneratedMessage. A message of the same kind with different
            // text is left in place.
            var pendingMessages = (await msgs.GetMessagesAsync(MessageTypeEnum.SelfMessage))
                .Where(m => m.Subject == messageKind.ToString() && m.MessageText == messageText);

            // Each match is marked Canceled first and then removed from the list by its MessagePK.
            foreach (var pm in pendingMessages)
            {
                await ProcessActionAsync(MessageActionsEnum.CancelMessage, pm);
                await msgs.RemoveEntityAsync(pm.MessagePK);
            }
        }

        /// <summary>
        /// Triggers the new message process
        /// </summary>
        private async Task OnNewMessageAsync(SelfGeneratedMessageSoundEnum sound)
        {
            // When nobody is logged in, no sound plays and NewMessage is not raised.
            if (!LoggedUser.UserLoggedIn)
            {
                return;
            }
            var urgentWarningConf = await GeneralConfiguration.GetConfigurationAsync(Libraries.Interfaces.Configuration.ConfigurationTypeEnum.UrgentWarning) as ConfigurationBoolean;
            var normalSoundConf = await GeneralConfiguration.GetConfigurationAsync(Libraries.Interfaces.Configuration.ConfigurationTypeEnum.MessagesSound) as ConfigurationBoolean;

            // Urgent wins. If the sound has Urgent and the urgent warning setting is on, only the
            // urgent sound plays. If the sound has Urgent and Normal but the urgent setting is
            // off, control falls to the normal branch and plays the normal sound if that setting
            // is on.
            if (sound.Has(SelfGeneratedMessageSoundEnum.Urgent) && urgentWarningConf.GetValue())
            {
                Device.PlaySound(JalvaNex.Plugins.Device.Core.SoundTypeEnum.UrgentWarning);
            }
            else if (sound.Has(SelfGeneratedMessageSoundEnum.Normal) && normalSoundConf.GetValue())
            {
                Device.PlaySound(JalvaNex.Plugins.Device.Core.SoundTypeEnum.NormalMessage);
            }

            //Notify all interesteds!
            NewMessage?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Every message of this type gets classification 0.
        /// </summary>
        public override Task<int> GetClassificationAsync(Message message)
        {
            return Task.FromResult(0);
        }
    }
}
