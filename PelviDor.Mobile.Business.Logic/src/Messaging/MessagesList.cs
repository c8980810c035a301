using PelviDor.Mobile.Business.Entities.Messaging;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Resources.Local;
using MvvmCross;
using Nito.AsyncEx;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Messaging
{
    /// <summary>
    /// The messages kept in the local store (internal messages, tasks, SMS, confirmations and the
    /// self-generated alerts). Every query reads the store, so it always sees the last sync.
    /// </summary>
    public class MessagesList : SyncableEntityList<Message>
    {
        #region Attributes

        private readonly IResourceAccess<Message> _dataAccess;

        #endregion Attributes

        #region Constructors

        private MessagesList(Store store)
            : base(store)
        {
            _dataAccess = store?.Messages ?? throw new ArgumentNullException("Messages");
        }

        /// <summary>
        /// The single list, created on first await.
        /// </summary>
        public static readonly AsyncLazy<MessagesList> Instance = new AsyncLazy<MessagesList>(() => Task.FromResult(new MessagesList(Mvx.IoCProvider.Resolve<Store>())));

        #endregion Constructors

        #region SyncableEntityList

        protected override IResourceAccess<Message> DataAccess => _dataAccess;

        protected override IDictionary<Guid, byte[]> GetRowversionDictionary(List<Message> list)
        {
            return list.ToDictionary(m => m.RecordUID, m => m.RowVersion);
        }

        #endregion SyncableEntityList

        #region Queries

        /// <summary>
        /// The message with that primary key, or null.
        /// </summary>
        public async Task<Message> GetMessageAsync(string messagePK)
        {
            return (await _dataAccess.SelectAsync()).FirstOrDefault(m => m.MessagePK == messagePK);
        }

        public async Task<List<Message>> GetMessagesAsync(MessageTypeEnum messageType)
        {
            return (await _dataAccess.SelectAsync()).Where(m => m.MessageType == messageType).ToList();
        }

        public async Task<List<Message>> GetUnreadMessagesAsync(MessageTypeEnum messageType)
        {
            return (await GetMessagesAsync(messageType)).Where(IsUnread).ToList();
        }

        public async Task<int> GetUnreadCountAsync(MessageTypeEnum messageType)
        {
            return (await GetUnreadMessagesAsync(messageType)).Count;
        }

        /// <summary>
        /// Unread tasks neither completed nor refused.
        /// </summary>
        public async Task<List<Message>> GetUnreadTasksAsync(MessageTypeEnum messageType)
        {
            return (await GetUnreadMessagesAsync(messageType)).Where(IsUnfinished).ToList();
        }

        public async Task<int> GetUnreadTasksCountAsync(MessageTypeEnum messageType)
        {
            return (await GetUnreadTasksAsync(messageType)).Count;
        }

        /// <summary>
        /// Tasks neither completed nor refused.
        /// </summary>
        public async Task<List<Message>> GetUnfinishedTasksAsync()
        {
            return (await GetMessagesAsync(MessageTypeEnum.Task)).Where(IsUnfinished).ToList();
        }

        /// <summary>
        /// Unfinished tasks whose due date is before the given moment.
        /// </summary>
        public async Task<List<Message>> GetOverdueTasksAsync(DateTime currentDate)
        {
            return (await GetUnfinishedTasksAsync()).Where(m => m.DueDate.HasValue && m.DueDate.Value < currentDate).ToList();
        }

        public async Task<int> GetOverdueTasksCountAsync(DateTime currentDate)
        {
            return (await GetOverdueTasksAsync(currentDate)).Count;
        }

        /// <summary>
        /// Overdue tasks now, as the numeric text the push notification counters hold.
        /// </summary>
        public async Task<string> GetCountOverdueTasksAsync()
        {
            return (await GetOverdueTasksCountAsync(DateTime.Now)).ToString();
        }

        #endregion Queries

        #region Changes

        /// <summary>
        /// Removes the message with that primary key; false when there is none.
        /// </summary>
        public async Task<bool> RemoveEntityAsync(string messagePK)
        {
            var message = await GetMessageAsync(messagePK);
            if (message == null)
            {
                return false;
            }

            await _dataAccess.DeleteAsync(message);
            await OnListChangedAsync();
            return true;
        }

        /// <summary>
        /// Alerts again about the self-generated messages still pending (after a login): the
        /// urgent sound when one of them is critical, else the normal one.
        /// </summary>
        public async Task ProcessSelfGeneratedMessagesAsync()
        {
            var pending = (await GetMessagesAsync(MessageTypeEnum.SelfMessage)).Where(m => m.State == MessageStateEnum.New).ToList();
            if (pending.Count == 0)
            {
                return;
            }

            var sound = pending.Any(m => m.Notes == MessageSeverityEnum.Critic.ToString("G"))
                ? SelfGeneratedMessageSoundEnum.Urgent
                : SelfGeneratedMessageSoundEnum.Normal;
            await SelfCreatedMessage.Instance.ProcessActionAsync(MessageActionsEnum.StatusChanging, pending, sound);
        }

        #endregion Changes

        #region Private methods

        private static bool IsUnread(Message message)
        {
            return message.State == MessageStateEnum.Unread || message.State == MessageStateEnum.New;
        }

        private static bool IsUnfinished(Message message)
        {
            return message.TaskState != TaskStateEnum.Completed && message.TaskState != TaskStateEnum.Refused;
        }

        #endregion Private methods
    }
}
