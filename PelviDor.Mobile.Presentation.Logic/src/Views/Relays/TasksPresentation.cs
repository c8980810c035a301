/*
 * Task screen logic on top of InternalCommunicationPresentation. It loads task messages from
 * MessagesList into subsets, builds a RelayPresentation for each message, and creates, updates and
 * marks tasks as read. GetSubsetsAsync fills the Task subset with unfinished tasks and then the
 * LateTask subset with overdue tasks, each ordered by due date. Submitting either updates an
 * existing task from a TaskDetailsPresentation or validates and adds a new one, then publishes a
 * Concluded or Error submit message. A recipient is built by putting the logged user's store id in
 * front of the chosen user id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JalvaNex.Libraries.Core.Models;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Notification.Messages;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Messaging;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.Messaging;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;

namespace PelviDor.Mobile.Presentation.Logic.Views.Relays
{
    public class TasksPresentation : InternalCommunicationPresentation
    {
        /// <summary>
        /// These limits are checked by the new-task submit: a 33-character subject or a
        /// 257-character body is rejected.
        /// </summary>
        public int SubjectMaxLength => 32;
        public int BodyMaxLength => 256;
        /// <summary>
        /// This is null when MessageLogic is not a TaskMessage. The update paths call
        /// ProcessActionAsync through it.
        /// </summary>
        public TaskMessage TypedMessageLogic => MessageLogic as TaskMessage;

        /// <summary>
        /// Maps a classification index from GetClassificationAsync to an image resource name. Any
        /// index other than 0 or 1 gives an empty path.
        /// </summary>
        private Dictionary<int, string> _tasksImageMapping = new Dictionary<int, string> {{0, "ic_list_task_late"},{1, "ic_list_task_left"}};

        public TasksPresentation(string context) : base(context)
        {
        }

        protected override MessageBaseClass GetMessageLogic()
        {
            var message = MessageFactory.Instance.GetMessage(MessageTypeEnum.Task);
            return message;
        }

        protected override async Task<IList<RelaySubsetPresentation>> GetSubsetsAsync()
        {
            var subSets = new List<RelaySubsetPresentation>();

            var messagesList = await MessagesList.Instance;

            var unfinishedTasks = await messagesList.GetUnfinishedTasksAsync();
            subSets.Add(await GetSubsetPresentationAsync(unfinishedTasks.OrderBy(m => m.DueDate), MessageTypeEnum.Task, true));

            // Overdue tasks are chosen against the current time from GetCurrentDateTime, read once
            // for this call.
            var overdueTasks = await messagesList.GetOverdueTasksAsync(DateTime.Now.GetCurrentDateTime());
            subSets.Add(await GetSubsetPresentationAsync(overdueTasks.OrderBy(m => m.DueDate), MessageTypeEnum.LateTask, true));

            return subSets;
        }

        protected override async Task<RelayPresentation> GetPresentationAsync(Message message)
        {
            // A single timestamp feeds the overdue, today, tomorrow and yesterday checks, so they
            // all judge against the same moment.
            var currentDate = DateTime.Now.GetCurrentDateTime();
            var imageType = await MessageLogic.GetClassificationAsync(message);
            var presentationMessage = new RelayPresentation
            {
                Date = MessageLogic.GetMessageDate(message).GetValueOrDefault(),
                Subject = message.Subject,
                Body = message.MessageText,
                Reply = message.Notes,
                UID = message.MessagePK,
                ImageIndex = imageType,
                RelayImageResourcePath = _tasksImageMapping.ContainsKey(imageType) ? _tasksImageMapping[imageType] : "",
                IsRead = message.TaskState == TaskStateEnum.Read,
                IsOverdue = await MessageLogic.IsOverdueAsync(message, currentDate),
                IsFromToday = MessageLogic.IsTodayMessage(message, currentDate),
                IsFromTomorrow = MessageLogic.IsTomorrowMessage(message, currentDate),
                IsFromYesterday = MessageLogic.IsYesterdayMessage(message, currentDate)
            };

            return presentationMessage;
        }

        public async Task TrySubmitAsync(TaskDetailsPresentation taskDetails, string recipientId)
        {
            var messagesList = await MessagesList.Instance;
            
            // If no task has this UID, nothing is updated, yet a Concluded message is still
            // published.
            Message task = await messagesList.GetMessageAsync(taskDetails.UID);
            if (task != null)
            {
                // Value holds an enum name that GetTaskDetailsAsync filled from ToString. It is
                // parsed back into TaskStateEnum here.
                task.TaskState = taskDetails.SelectedState.Value.Parse2Enum<TaskStateEnum>();
                task.Recipient = GetRecipientUserName(recipientId);
                task.Notes = taskDetails.Notes;

                await TypedMessageLogic.ProcessActionAsync(MessageActionsEnum.Update, task);
            }

            await PublishSubmitMessageAsync(SubmitResultEnum.Concluded, "");
        }

        public async Task TrySubmitAsync(RelayPresentation newTask, string recipientId)
        {
            // A missing task or an empty subject publishes the generic unable-to-submit error, and
            // nothing is stored.
            if (newTask == null || string.IsNullOrEmpty(newTask.Subject))
            {
                await PublishSubmitMessageAsync(SubmitResultEnum.Error, TextSource.GetText("Common_UnableToSubmit"));
                return;
            }

            // An empty body passes, and only a non-empty body is length-checked. For example, a
            // 40-character subject is over 32, so it is rejected.
            if (newTask.Subject.Length > SubjectMaxLength || (!string.IsNullOrEmpty(newTask.Body) && newTask.Body.Length > BodyMaxLength))
            {
                await PublishSubmitMessageAsync(SubmitResultEnum.Error, TextSource.GetText("Common_UnableToSubmit"));
                return;
            }

            await AddTaskAsync(newTask, GetRecipientUserName(recipientId));

            await PublishSubmitMessageAsync(SubmitResultEnum.Concluded, "");
        }

        public override async Task MarkAllAsReadAsync(MessageTypeEnum subsetKey)
        {
            // An unknown subset key returns without changes.
            var subset = Subsets.FirstOrDefault(s => s.Key == subsetKey);
            if (subset == null)
            {
                return;
            }

            // Relays are marked one at a time, and each update is awaited before the next.
            foreach (var relay in subset.RelaysFlatList)
            {
                await MarkAsReadAsync(relay, subsetKey);
            }
        }

        public override async Task MarkAsReadAsync(RelayPresentation relay, MessageTypeEnum subsetKey)
        {
            var messagesList = await MessagesList.Instance;
            var message = await messagesList.GetMessageAsync(relay.UID);
            // Only Unread tasks are changed, so a repeated call sends no further update for a task
            // that is already read.
            if (message.TaskState == TaskStateEnum.Unread)
            {
                message.TaskState = TaskStateEnum.Read;
                await TypedMessageLogic.ProcessActionAsync(MessageActionsEnum.Update, message);

                relay.IsRead = true;

                // Sync other subsets
                foreach (var subset in Subsets.Where(s => s.Key != subsetKey))
                {
                    subset.Relays.SafeForEach(g =>
                    {
                        // Matching by UID makes the same message, shown in another subset, display
                        // as read too.
                        var existingRelay = g.ChildrenAsObservable.SafeFirstOrDefault(r => r.UID == relay.UID);
                        if (existingRelay != null)
                        {
                            existingRelay.IsRead = true;
                        }
                    });
                }

            }
        }

        private async Task AddTaskAsync(RelayPresentation newTask, string recipientID)
        {
            // A new task gets ids of -1, a new GUID as key and record id, the logged user as
            // sender, message state Unread and task state Read.
            var task = new Message
            {
                Date = DateTime.Now.GetCurrentDateTime(),
                DueDate = newTask.Date,
                Kind = "",
                MessageID = -1,
                MessagePK = Guid.NewGuid().ToString(),
                MessageText = newTask.Body,
                MessageType = MessageTypeEnum.Task,
                Notes = "",
                ParentID = -1,
                Recipient = recipientID,
                RecordUID = Guid.NewGuid(),
                Sender = LoggedUser.User.Username,
                Source = MessageSourceEnum.Mobile,
                State = MessageStateEnum.Unread,
                Subject = newTask.Subject,
                TaskState = TaskStateEnum.Read
            };

            // The message is stored in MessagesList first. Then it goes to a new task message
            // logic from the factory with the Add action.
            var messagesList = await MessagesList.Instance;
            await messagesList.AddNewEntityAsync(task);

            await MessageFactory.Instance.GetMessage(MessageTypeEnum.Task).ProcessActionAsync(MessageActionsEnum.Add, task);
        }

        public async Task<TaskDetailsPresentation> GetTaskDetailsAsync(string uid, string taskUserID)
        {
            // AllowedStates starts empty, so an unknown uid still returns a presentation, just
            // with no states or text.
            var presentation = new TaskDetailsPresentation
            {
                AllowedStates = new List<TaskStatePresentation>()
            };

            var messagesList = await MessagesList.Instance;
            var task = await messagesList.GetMessageAsync(uid);
            if (task == null)
            {
                return presentation;
            }

            presentation.UID = task.MessagePK;
            presentation.Body = task.MessageText;
            presentation.Notes = task.Notes;
            presentation.Subject = task.Subject;
            // When taskUserID matches the logged user's id, the choices are Finished and
            // NonFinishable. Otherwise Done is the only choice.
            if (taskUserID == LoggedUser.User.UserID)
            {
                presentation.AllowedStates.Add(new TaskStatePresentation { Description = TaskStateEnum.Finished.GetStringVal(), Value = TaskStateEnum.Finished.ToString() });
                presentation.AllowedStates.Add(new TaskStatePresentation { Description = TaskStateEnum.NonFinishable.GetStringVal(), Value = TaskStateEnum.NonFinishable.ToString() });
            }
            else
            {
                presentation.AllowedStates.Add(new TaskStatePresentation { Description = TaskStateEnum.Done.GetStringVal(), Value = TaskStateEnum.Done.ToString() });
            }
            // The first allowed state is preselected: Finished for the matching user, Done for
            // anyone else.
            presentation.SelectedState = presentation.AllowedStates.First();

            return presentation;
        }


        public async Task<IList<KeyValuePair<string, string>>> GetUsualExpressionsAsync()
        {
            var usualExpressionsLogic = await UsualExpressionsFactory.LoadAndGetInstanceAsync();

            // Each expression becomes both the key and the value. A duplicate expression would
            // make ToDictionary throw.
            var expressions = usualExpressionsLogic
                .GetUsualExpressionsByContext(UsualExpressionContextEnum.Task.GetStringVal())
                .ToDictionary(k => k, v => v)
                .ToList();

            return expressions;
        }

        protected override Task DoCancelAsync(bool gotoMain, List<object> parameters)
        {
            // Cancelling always publishes the cancel message directly, with no check for changes.
            return NotificationService.PublishAsync(new NotificationCancelMessage(this, gotoMain), Context);
        }

        public async Task UpdateOverdueTaskAsync(MessageTypeEnum subsetKey, Message overdueTask)
        {
            // Null-tolerant lookups are used, so a missing subset, a missing flat list or an
            // unknown task ends quietly.
            var subset = Subsets.SafeFirstOrDefault(s => s.Key == subsetKey);
            if (subset == null)
            {
                return;
            }

            var existingTask = subset.RelaysFlatList?.SafeFirstOrDefault(r => r.UID == overdueTask.MessagePK);
            if (existingTask != null)
            {
                var imageType = await MessageLogic.GetClassificationAsync(overdueTask);
                existingTask.ImageIndex = imageType;
                existingTask.RelayImageResourcePath = _tasksImageMapping.ContainsKey(existingTask.ImageIndex) ? _tasksImageMapping[existingTask.ImageIndex] : "";
                // Unlike GetPresentationAsync, overdue status here is checked without passing a
                // date.
                existingTask.IsOverdue = await MessageLogic.IsOverdueAsync(overdueTask);
            }
        }

        string GetRecipientUserName(string userId)
        {
            // The two strings are joined with no separator. For example, store id "S1" and user id
            // "42" give "S142".
            return LoggedUser.User.StoreID + userId;
        }
    }
}
