/*
 * Routes each action on a task message: an Add is queued as an upload operation, an Update is
 * saved to MessagesList and then queued under the operation for its new state, and a read is saved
 * on the device only. ProcessMessageAsync builds the upload model, and QueueOperationAsync hands
 * it to MobileOperationsList. Parse fills a downloaded task from pipe-separated text, and the
 * task's classification is its state number.
 */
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
    /// Handles the tasks: a task created on the device and every change of a task's state are
    /// stored and reported to the server.
    /// </summary>
    public class TaskMessage : MessageBaseClass
    {
        private static TaskMessage _instance;
        /// <summary>
        /// Created on first access; the private constructor keeps every caller on this one
        /// instance.
        /// </summary>
        public static TaskMessage Instance => _instance ?? (_instance = new TaskMessage());

        private TaskMessage()
        {
        }

        public override async Task ProcessActionAsync(MessageActionsEnum action, Message message)
        {
            switch (action)
            {
                case MessageActionsEnum.Add:
                    // An Add only queues the operation; the message is not saved to MessagesList
                    // here.
                    await QueueOperationAsync(OperationTypeEnum.TaskMessageAdded, action, message);
                    break;

                case MessageActionsEnum.Update:
                    if (message.TaskState == TaskStateEnum.Read)
                    {
                        // An update to the Read state goes to the Read case, so it is saved and
                        // never queued.
                        goto case MessageActionsEnum.Read;
                    }
                    // The save comes before queuing, so if it throws, no operation is queued.
                    await (await MessagesList.Instance).UpdateEntityAsync(message);
                    // Unread, or any state not listed in GetOperationType, is sent as
                    // TaskMessageAssigned.
                    await QueueOperationAsync(GetOperationType(message.TaskState), action, message);
                    break;

                case MessageActionsEnum.Read:
                case MessageActionsEnum.MarkAsRead:
                    // Reading a task is kept on the device: the server has no operation for it.
                    message.TaskState = TaskStateEnum.Read;
                    message.State = MessageStateEnum.Read;
                    await (await MessagesList.Instance).UpdateEntityAsync(message);
                    break;

                default:
                    // Any action not handled above throws.
                    throw new Exception($"Acción no controlada ({nameof(TaskMessage)}:{action.ToString()}");
            }
        }

        protected override Task<UploadOperation> ProcessMessageAsync(OperationTypeEnum operationType, MessageActionsEnum action, Message message)
        {
            // Both models carry the current time from GetCurrentDateTime as its default ToString
            // text.
            var now = DateTime.Now.GetCurrentDateTime().ToString();
            MobileOperationBaseModel model;
            if (action == MessageActionsEnum.Add)
            {
                model = new MobileOperationTaskMessageAddedModel
                {
                    TaskId = message.MessagePK,
                    OperDate = now,
                    RecordUID = message.RecordUID.ToString(),
                    Source = (int)message.Source,
                    Subject = message.Subject,
                    Message = message.MessageText,
                    Notes = message.Notes,
                    State = (int)message.TaskState,
                    Recipient = message.Recipient,
                    Date = message.Date?.ToString() ?? "",
                    DueDate = message.DueDate?.ToString() ?? ""
                };
            }
            else
            {
                model = new MobileOperationProcessTaskMessageModel
                {
                    TaskId = message.MessageID > 0 ? message.MessageID.ToString() : message.MessagePK,
                    OperationDate = now,
                    RecordUID = message.RecordUID.ToString(),
                    State = (int)message.TaskState,
                    Notes = message.Notes,
                    Recipient = message.Recipient
                };
            }

            return Task.FromResult(new UploadOperation(model, ""));
        }

        /// <summary>
        /// A downloaded task's text is "subject|body|due date|state|notes" (the due date as the
        /// server writes dates, the state a TaskStateEnum name or number); the fields after the
        /// subject may be left out. A text with no '|' is the body alone. The task arrives unread.
        /// </summary>
        public override void Parse(Message message, string text)
        {
            base.Parse(message, text);
            // Any state base.Parse set is overwritten with Unread; a state field below can still
            // change it.
            message.TaskState = TaskStateEnum.Unread;

            var fields = (text ?? "").Split('|');
            // Null text splits into one empty field, so this return also covers null and leaves
            // Subject, DueDate and Notes untouched.
            if (fields.Length < 2)
            {
                return;
            }

            message.Subject = fields[0];
            message.MessageText = fields[1];
            // DateTime.TryParse uses the current culture; a date it cannot read leaves DueDate
            // unchanged.
            if (fields.Length > 2 && DateTime.TryParse(fields[2], out var dueDate))
            {
                message.DueDate = dueDate;
            }
            // Enum.TryParse ignores case and also accepts numbers, even ones with no named member,
            // such as "99".
            if (fields.Length > 3 && !string.IsNullOrWhiteSpace(fields[3]) && Enum.TryParse(fields[3].Trim(), true, out TaskStateEnum state))
            {
                message.TaskState = state;
            }
            if (fields.Length > 4)
            {
                // Fields after the fifth are ignored, so a '|' inside the notes cuts them there.
                message.Notes = fields[4];
            }
        }

        public override Task<int> GetClassificationAsync(Message message)
        {
            return Task.FromResult((int)message.TaskState);
        }

        /// <summary>
        /// The operation that reports the task's new state.
        /// </summary>
        private static OperationTypeEnum GetOperationType(TaskStateEnum taskState)
        {
            switch (taskState)
            {
                case TaskStateEnum.Accepted:
                    return OperationTypeEnum.TaskMessageAccepted;
                case TaskStateEnum.Refused:
                    return OperationTypeEnum.TaskMessageRefused;
                case TaskStateEnum.Completed:
                    return OperationTypeEnum.TaskMessageFinalized;
                default:
                    return OperationTypeEnum.TaskMessageAssigned;
            }
        }

        private async Task QueueOperationAsync(OperationTypeEnum operationType, MessageActionsEnum action, Message message)
        {
            // Every queued operation gets a new Guid, so queuing the same message twice gives two
            // operations.
            await MobileOperationsList.Instance.AddOperationAsync(operationType, await ProcessMessageAsync(operationType, action, message), Guid.NewGuid());
        }
    }
}
