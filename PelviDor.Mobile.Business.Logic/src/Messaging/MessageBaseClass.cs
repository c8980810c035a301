using PelviDor.Mobile.Business.Entities.Messaging;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.UserManagement;
using MvvmCross;
using System;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Messaging
{
    /// <summary>
    /// Base of the message handlers (one per message type): each one processes the actions done on
    /// its messages and classifies them; the date checks are shared.
    /// </summary>
    public abstract class MessageBaseClass
    {
        #region Properties

        /// <summary>
        /// Resolved from the IoC container on every access.
        /// </summary>
        protected ILoggedUser LoggedUser => Mvx.IoCProvider.Resolve<ILoggedUser>();

        /// <summary>
        /// Resolved from the IoC container on every access.
        /// </summary>
        protected IGeneralConfiguration GeneralConfiguration => Mvx.IoCProvider.Resolve<IGeneralConfiguration>();

        #endregion Properties

        #region Abstract and virtual methods

        /// <summary>
        /// Processes an action done on a message of this handler's type.
        /// </summary>
        public abstract Task ProcessActionAsync(MessageActionsEnum action, Message message);

        /// <summary>
        /// Image index that classifies the message in the lists.
        /// </summary>
        public abstract Task<int> GetClassificationAsync(Message message);

        /// <summary>
        /// Builds the operation to upload for an action; handlers that upload nothing keep this one.
        /// </summary>
        protected virtual Task<UploadOperation> ProcessMessageAsync(OperationTypeEnum operationType, MessageActionsEnum action, Message message)
        {
            return Task.FromResult<UploadOperation>(null);
        }

        /// <summary>
        /// Fills a downloaded message from the record text: by default the text is the message
        /// body and the message arrives unread now.
        /// </summary>
        public virtual void Parse(Message message, string text)
        {
            message.MessageText = text ?? "";
            message.State = MessageStateEnum.Unread;
            message.Date = message.Date ?? DateTime.Now;
        }

        #endregion Abstract and virtual methods

        #region Dates

        /// <summary>
        /// The date the message is shown with: its due date when it has one, else its date.
        /// </summary>
        public DateTime? GetMessageDate(Message message)
        {
            return message.DueDate ?? message.Date;
        }

        /// <summary>
        /// A message is overdue when its due date is before the given moment and, being a task, it
        /// is not completed nor refused.
        /// </summary>
        public bool IsOverdue(Message message, DateTime currentDate)
        {
            return message.DueDate.HasValue
                && message.DueDate.Value < currentDate
                && message.TaskState != TaskStateEnum.Completed
                && message.TaskState != TaskStateEnum.Refused;
        }

        /// <summary>
        /// <see cref="IsOverdue"/> against the given moment, or now.
        /// </summary>
        public Task<bool> IsOverdueAsync(Message message, DateTime? currentDate = null)
        {
            return Task.FromResult(IsOverdue(message, currentDate ?? DateTime.Now));
        }

        public bool IsTodayMessage(Message message, DateTime currentDate)
        {
            return GetMessageDate(message)?.Date == currentDate.Date;
        }

        public bool IsTomorrowMessage(Message message, DateTime currentDate)
        {
            return GetMessageDate(message)?.Date == currentDate.Date.AddDays(1);
        }

        public bool IsYesterdayMessage(Message message, DateTime currentDate)
        {
            return GetMessageDate(message)?.Date == currentDate.Date.AddDays(-1);
        }

        #endregion Dates
    }
}
