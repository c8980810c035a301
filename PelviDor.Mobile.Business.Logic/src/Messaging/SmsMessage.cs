/*
 * Manages SMS messages in the shared list. Archiving closes a message. Cancelling marks it
 * Canceled and clears the related NewSms self-generated notices. Read and receive do nothing, and
 * any other action throws. OnSmsReceivedAsync turns an incoming SMS notification into a New
 * message and adds it to the list. Callers share one lazily created object through Instance.
 */
using PelviDor.Mobile.Business.Entities.Messaging;
using Microsoft.AppCenter.Crashes;
using JalvaNex.Plugins.Sms.Core;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic.Sync;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Messaging
{
    public class SmsMessage : MessageBaseClass
    {
        private static SmsMessage _instance;
        public static SmsMessage Instance => _instance ?? (_instance = new SmsMessage());

        private SmsMessage()
        {
        }

        public override async Task ProcessActionAsync(MessageActionsEnum action, Message message)
        {
            var messagesList = await MessagesList.Instance;

            switch (action)
            {
                case MessageActionsEnum.ArchiveMessage:
                    message.State = MessageStateEnum.Closed;
                    // This jumps to the ReadMessage case, which only breaks.
                    goto case MessageActionsEnum.ReadMessage;

                case MessageActionsEnum.CancelMessage:
                    // When no unread SMS is left, the first NewSms notice is cancelled through
                    // SelfCreatedMessage. That call only marks the notice Canceled and does not
                    // remove it.
                    message.State = MessageStateEnum.Canceled;
                    //Es el último?
                    if (await messagesList.GetUnreadCountAsync(MessageTypeEnum.SMS) == 0)
                    {
                        //... quitar el aviso
                        var systemMessage = (await messagesList.GetMessagesAsync(MessageTypeEnum.SelfMessage)).Where(m => m.Subject == MessageKindEnum.NewSms.ToString()).FirstOrDefault();
                        if (systemMessage != null)
                        {
                            await SelfCreatedMessage.Instance.ProcessActionAsync(MessageActionsEnum.CancelMessage, systemMessage);
                        }
                    }
                    // This runs whatever the unread count is. It cancels and removes each NewSms
                    // notice whose text equals this SMS's key.
                    await SelfCreatedMessage.Instance.ProcessMessageKindAsync(MessageKindEnum.NewSms, message.MessagePK);
                    goto case MessageActionsEnum.ReadMessage;

                case MessageActionsEnum.ReadMessage:
                case MessageActionsEnum.ReceiveMessage:
                    //Nada que hacer...
                    break;

                default:
                    // For example, DeleteMessage or any other action not listed above ends up
                    // here.
                    throw new Exception($"Acción no controlada ({nameof(SmsMessage)}:{action.ToString()}");
            }
        }

        protected override Task<UploadOperation> ProcessMessageAsync(OperationTypeEnum operationType, MessageActionsEnum action, Message message)
        {
            return null;
        }

        /// <summary>
        /// Takes the date, platform id, body and sender from the notification. It adds a new GUID
        /// key, an empty subject and the New state before storing the message.
        /// </summary>
        private async Task OnSmsReceivedAsync(NotificationSmsReceivedMessage notification)
        {
            Message sms = new Message()
            {
                Date = notification.Message.DeliveryTime,
                MessageID = notification.Message.Id,
                MessagePK = Guid.NewGuid().ToString(),
                MessageText = notification.Message.Body,
                MessageType = MessageTypeEnum.SMS,
                RecordUID = Guid.Empty,
                Sender = notification.Message.Sender,
                State = MessageStateEnum.New,
                Subject = ""
            };

            await (await MessagesList.Instance).AddNewEntityAsync(sms);
        }

        /// <summary>
        /// Every SMS gets classification 0.
        /// </summary>
        public override Task<int> GetClassificationAsync(Message message)
        {
            return Task.FromResult(0);
        }
    }
}
