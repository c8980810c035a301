/*
 * Lets the user confirm a state change on a task and choose which store user it is recorded for.
 * Prepare keeps the originating page type and starts loading the task details, then the store's
 * credentials still valid today, then a default TaskUserID built from the logged user. TaskUserID
 * is a zero-padded five-digit user number, a dash and a display name, and only its first five
 * characters go to the details lookup and the submit. After a successful submit, the page type,
 * kept across bundle saves, picks the tasks list to return to.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Threading.Tasks;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Business.Entities.Messaging;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using JalvaNex.Plugins.Barcode.Common;
using MvvmCross.Localization;
using MvvmCross.ViewModels;
using JalvaNex.Libraries.Core.Attributes;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Notification.Messages;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Result;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Question;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using PelviDor.Mobile.Business.Logic.Configuration;
using PelviDor.Mobile.Presentation.Logic.Views.Relays;
using PelviDor.Mobile.Application.Core.Extensions;

namespace PelviDor.Mobile.Application.ViewModels
{
    public class TaskChangeStateViewModel : PelviDorViewModel, IMvxViewModel<TaskChangeStateParameters>
    {
        private string _taskID { get; set; }
        /// <summary>
        /// The page type of the tasks list this screen was opened from; it selects the navigation
        /// target after a successful submit and survives state saves through the bundle.
        /// </summary>
        private MessageTypeEnum _tasksCurrentPageType;
        private TaskDetailsPresentation _presentation;
        private string _taskUserID;
        private ObservableCollection<Credentials> _users;

        #region Properties

        public TaskDetailsPresentation DetailsPresentation 
        {
            get => _presentation; 
            private set
            {
                if (_presentation != value)
                {
                    _presentation = value;
                    RaisePropertyChanged(() => DetailsPresentation);
                }
            }
        }

        public string TaskUserID
        {
            get => _taskUserID;
            set
            {
                if (_taskUserID != value)
                {
                    _taskUserID = value;
                    RaisePropertyChanged(() => TaskUserID);
                }
            }
        }

        public ObservableCollection<Credentials> Users
        {
            get => _users; 
            set
            {
                if (_users != value)
                {
                    _users = value;
                    RaisePropertyChanged(() => Users);
                }
            }
        }

        #endregion

        public TaskChangeStateViewModel(IServicesFacade servicesFacade) : base(servicesFacade)
        {
        }

        public void Prepare(TaskChangeStateParameters parameter)
        {
            _tasksCurrentPageType = parameter.Type;

            // The result of DoWorkAsync is not awaited here, so Prepare returns without waiting
            // for the load to finish.
            this.DoWorkAsync(() => { return InitializeTaskChangeStateAsync(parameter.TaskId);},
                TextSource.GetText("Message_Busy_Processing"), false);
        }

        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            bundle.Data.Add("TasksCurrentPageType", _tasksCurrentPageType.ToString());
            base.SaveStateToBundle(bundle);
        }

        protected override void ReloadFromBundle(IMvxBundle state)
        {
            base.ReloadFromBundle(state);

            // Enum.Parse throws if the stored text is null or is not a MessageTypeEnum member
            // name.
            _tasksCurrentPageType = (MessageTypeEnum) Enum.Parse(typeof(MessageTypeEnum),
                state.GetValue("TasksCurrentPageType"));
        }

        private async Task InitializeTaskChangeStateAsync(string taskId)
        {
            _taskID = taskId;

            // This runs before TaskUserID is assigned below, so unless TaskUserID was already set,
            // the user part passed to the details lookup is null.
            await GetAllowedActions();

            IEnumerable<Credentials> TempUsers = await CredentialsListFactory.GetFrachiseCredentialsAsync(LoggedUser.User.StoreID);
            // Keeps credentials whose ValidUntil date is today or later, comparing dates only, so
            // an entry valid until today still appears.
            Users = new ObservableCollection<Credentials>(TempUsers.SafeWhere(a => a.ValidUntil.Date >= DateTime.Now.GetCurrentDateTime().Date));
            // If the logged user is absent from the filtered list, the name part is left empty.
            string dest = Users.SafeFirstOrDefault(a => a.Username == LoggedUser.User.Username)?.Names;
            // Example: UserID "42" with Names "A B" gives "00042-A B". Convert.ToInt32 throws on a
            // UserID that is not an integer.
            TaskUserID = string.Format("{0:00000}-{1}", Convert.ToInt32(LoggedUser.User.UserID), dest );
        }

        public void SetTaskUserID(int selectedValue)
        {
            // A negative or past-the-end index leaves TaskUserID unchanged.
            if (selectedValue >= 0 && Users.Count > selectedValue)
            {
                // Takes characters 5 to 9 of the username as the user number, so the username
                // needs at least ten characters with digits in that span. For example,
                // "XXXXX00042" gives 42, and TaskUserID becomes "00042-" followed by Names.
                TaskUserID = string.Format("{0:00000}-{1}", Convert.ToInt32(Users[selectedValue].Username.Substring(5, 5)), Users[selectedValue].Names);
            }
        }

        protected override IList<IOption> CreateProvidedContextCommands()
        {
            IList<IOption> result = base.CreateProvidedContextCommands();

            AddBarcodeMenuOption(result);

            result.Add(new OptionExtended(Constants.OPTIONBASE_CONFIRM, TextSource.GetText("Message_Question_Accept"),
                ProcessOptionCommand, true));

            return result;
        }

        public override async Task<bool> ProcessOptionAsync(string selectedOptionId)
        {
            // Both checks fall through, so base.ProcessOptionAsync runs for every option and
            // supplies the return value.
            if (selectedOptionId == "MENUITEMID_CONFIRM")
            {
                // Submits only the first five characters of TaskUserID. A user number above 99999
                // formats to more digits and is cut to five here.
                await TrySubmitAsync(PresentationContainer.Tasks.Context,
                    () => PresentationContainer.Tasks.TrySubmitAsync(DetailsPresentation, TaskUserID.Substring(0, 5)));
            }

            if (selectedOptionId == "MENUITEMID_BARCODE")
            {
                BarcodeToggleCommand.Execute();
            }

            return await base.ProcessOptionAsync(selectedOptionId);
        }

        protected override async Task ProcessBarcodeReaderResultAsync(string barcodeText, SymbologyEnum symbology)
        {
            if (!barcodeText.IsNullOrEmpty())
            {
                // Appends the value taken from the barcode directly to the existing notes, with no
                // separator added here.
                DetailsPresentation.Notes +=
                    GetServiceNumberFromBarcode(barcodeText);
            }
        }

        protected override async void OnHome()
        {
            await PresentationContainer.Tasks.TryCancelAsync(true);
        }

        protected override async void OnBack()
        {
            var result = await NotificationManager.PublishAsync<NotificationResultWithParameters>(new Presentation.Logic.Common.Notifications.NotificationCancelConfirmationMessage());

            // Only an affirmative answer closes the screen and removes its context; a null result
            // or any other answer keeps the screen open.
            if (result != null && result.Answer == NotificationTwoWayAnswersEnum.Affirmative)
                CloseAndRemoveContext(this);
        }

        protected override async Task OnSubmitResultAsync(Presentation.Logic.Common.Notifications.NotificationSubmitMessage submitMessage)
        {
            await base.OnSubmitResultAsync(submitMessage);

            if (submitMessage != null)
            {
                // An error result shows the submit message. Any other result returns to the tasks
                // list for the originating page type, and page types other than Information and
                // Assignment cause no navigation.
                if (submitMessage.Result == Mobile.Presentation.Logic.Common.Notifications.SubmitResultEnum.Error)
                {
                    await this.PublishErrorNotificationAsync(submitMessage.Message);
                }
                else
                {
                    switch (_tasksCurrentPageType)
                    {
                        case MessageTypeEnum.Information:
                            await NavigateAsync<TasksViewModel, TasksParameters>(new TasksParameters { MessageType = MessageTypeEnum.Information});
                            break;
                        case MessageTypeEnum.Assignment:
                            await NavigateAsync<TasksViewModel, TasksParameters>(new TasksParameters { MessageType = MessageTypeEnum.Assignment });
                            break;
                    }
                }
            }
        }

        #region GetMethods
        /// <summary>
        /// Loads the details for _taskID and the user prefix, then assigns them on the main thread
        /// so bound views update there.
        /// </summary>
        [DependsOn(nameof(TaskUserID))]
        private async Task GetAllowedActions()
        {
            // Substring(0,5) requires TaskUserID to be null or at least five characters long.
            var taskDetails = await PresentationContainer.Tasks.GetTaskDetailsAsync(_taskID, TaskUserID?.Substring(0,5));

            InvokeOnMainThread(() =>
            {
                DetailsPresentation = taskDetails;
            });
        }
        #endregion
    }
}
