using PelviDor.Mobile.Business.Entities.Messaging;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Libraries.Utilities;
using System;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Messaging
{
    /// <summary>
    /// Handles the internal messages between the courier and the warehouse: a sent message is
    /// stored and uploaded, reading and deleting one are reported to the server.
    /// </summary>
    public class InternalMessage : MessageBaseClass
    {
        private static InternalMessage _instance;
        public static InternalMessage Instance => _instance ?? (_instance = new InternalMessage());

        private InternalMessage()
        {
        }

        public override async Task ProcessActionAsync(MessageActionsEnum action, Message message)
        {
            var messagesList = await MessagesList.Instance;

            switch (action)
            {
                case MessageActionsEnum.SEND:
                    await messagesList.AddNewEntityAsync(message);
                    await QueueOperationAsync(OperationTypeEnum.NewInternalMessage, action, message);
                    break;

                case MessageActionsEnum.MARK_READ:
                    message.State = MessageStateEnum.LEIDO;
                    await messagesList.UpdateEntityAsync(message);
                    await QueueOperationAsync(OperationTypeEnum.InternalMessageRead, action, message);
                    break;

                case MessageActionsEnum.DELETE:
                    await messagesList.RemoveEntityAsync(message.MessagePK);
                    await QueueOperationAsync(OperationTypeEnum.MessageDeleted, action, message);
                    break;

                default:
                    throw new Exception($"Acción no controlada ({nameof(InternalMessage)}:{action.ToString()}");
            }
        }

        /// <summary>
        /// The message id goes in the model; a sent message carries its text in the details and
        /// its recipient in the information.
        /// </summary>
        protected override async Task<UploadOperation> ProcessMessageAsync(OperationTypeEnum operationType, MessageActionsEnum action, Message message)
        {
            var now = DateTime.Now.GetCurrentDateTime().ToString();
            var model = new MobileOperationInternalMessageModel
            {
                MessageId = message.MessageID > 0 ? message.MessageID.ToString() : message.MessagePK,
                ReadDate = action == MessageActionsEnum.MARK_READ ? now : "",
                DeleteDate = action == MessageActionsEnum.DELETE ? now : "",
                ReadType = ""
            };

            var operation = new UploadOperation(model, "");
            if (action == MessageActionsEnum.SEND)
            {
                operation.Details = message.MessageText ?? "";
                operation.Information = message.Recipient ?? "";
            }
            return operation;
        }

        /// <summary>
        /// Marks the message read (from the list, or once it has been viewed) in the given list;
        /// with <paramref name="queueOperation"/> the read is also queued for upload, as
        /// MARK_READ does.
        /// </summary>
        public async Task MarkOrViewServiceAsync(MessageActionsEnum action, Message message, MessagesList messagesList, bool queueOperation)
        {
            message.State = MessageStateEnum.LEIDO;
            await messagesList.UpdateEntityAsync(message);

            if (queueOperation)
            {
                await QueueOperationAsync(OperationTypeEnum.InternalMessageRead, MessageActionsEnum.MARK_READ, message);
            }
        }

        public override Task<int> GetClassificationAsync(Message message)
        {
            return Task.FromResult(0);
        }

        private async Task QueueOperationAsync(OperationTypeEnum operationType, MessageActionsEnum action, Message message)
        {
            await MobileOperationsList.Instance.AddOperationAsync(operationType, await ProcessMessageAsync(operationType, action, message), Guid.NewGuid());
        }
    }
}
