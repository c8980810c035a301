/*
 * Lets the user write a new task, note or observation and submit it for a chosen user of the
 * store. Prepare records the list page type the screen was opened from, and the bundle methods
 * keep that value across state save and restore. Initialize fills the default schedule, the
 * store's unexpired users, the logged user's own ID and the usual sentences. Barcode scans append
 * to whichever text field last held focus. Confirm is enabled only while the subject has text, and
 * a successful submit navigates back to the task list page matching the saved type.
 */
using PelviDor.Mobile.Application.Core.Extensions;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Business.Entities.Messaging;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.Notifications;
using PelviDor.Mobile.Library.Extensions;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using PelviDor.Mobile.Presentation.Logic.Views.Relays;
using PelviDor.Mobile.Resources.Local.SQLiteDB;
using JalvaNex.Libraries.Core.Attributes;
using JalvaNex.Libraries.Core.Services.ApplicationContext;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using JalvaNex.Libraries.Core.Services.Navigation;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Barcode.Common;
using JalvaNex.Plugins.Notification.Core;
using JalvaNex.Plugins.Notification.Messages;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Question;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Result;
using MvvmCross.Commands;
using MvvmCross.Presenters.Attributes;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace PelviDor.Mobile.Application.ViewModels
{
    /// <summary>
    /// Creación de una nota u observación.
    /// </summary>
    public class TaskNewViewModel : PelviDorViewModel, IMvxViewModel<TaskNewParameters>
    {
        #region --- Fields ---

        /// <summary>
        /// Page type (Message or another MessageTypeEnum value) that opened this screen; it picks
        /// which TasksViewModel page to return to after a successful submit.
        /// </summary>
        private MessageTypeEnum _tasksCurrentPageType;

        private string _subject = string.Empty;
        private string _body = string.Empty;
        private DateTime _date;
        private TimeSpan _time;
        /// <summary>
        /// Held as "NNNNN-Names", a zero-padded number and the user's names; only the first five
        /// characters are submitted.
        /// </summary>
        private string _newTaskUserID;
        private ObservableCollection<Credentials> _users;
        private ObservableCollection<string> _usualSentences = new ObservableCollection<string>();
        private readonly ICommand _bodyLostFocusCommand;
        private readonly ICommand _subjectLostFocusCommand;
        /// <summary>
        /// Starts true, so scans go to the subject until the subject field loses focus.
        /// </summary>
        private bool _subjectHasFocus = true;

        #endregion

        #region --- Constructors ---

        public TaskNewViewModel(IServicesFacade servicesFacade) : base(servicesFacade)
        {
            _bodyLostFocusCommand = new MvxCommand(OnBodyLostFocus);
            _subjectLostFocusCommand = new MvxCommand(OnSubjectLostFocus);
        }

        #endregion

        #region --- Properties ---

        protected override PresentationBase Presentation => PresentationContainer.Tasks;
        protected TasksPresentation TypedPresentation => Presentation as TasksPresentation;

        /// <summary>
        /// Asunto de la tarea
        /// </summary>
        public string Subject
        {
            get => _subject;
            set
            {
                if (_subject == value) return;

                _subject = value;
                RaisePropertyChanged(() => Subject);
            }
        }

        /// <summary>
        /// Longitud máxima del asunto de la tarea
        /// </summary>
        public int SubjectMaxLength => TypedPresentation.SubjectMaxLength;

        /// <summary>
        /// Cuerpo de la tarea
        /// </summary>
        public string Body
        {
            get => _body;
            set
            {
                if (_body == value) return;

                _body = value;
                RaisePropertyChanged(() => Body);
            }
        }

        /// <summary>
        /// Longitud máxima del cuerpo de la tarea
        /// </summary>
        public int BodyMaxLength => TypedPresentation.BodyMaxLength;

        /// <summary>
        /// Fecha para la planificación de la tarea
        /// </summary>
        public DateTime Date
        {
            get => _date;
            set
            {
                if (_date == value) return;
                _date = value;
                RaisePropertyChanged(() => Date);
            }
        }

        /// <summary>
        /// Marked as depending on Date, so it is refreshed whenever Date changes.
        /// </summary>
        [DependsOn(nameof(Date))]
        public string DateString => Date.ToString("dd/MM/yyyy");

        /// <summary>
        /// Hora para la planificación de la tarea
        /// </summary>
        public TimeSpan Time
        {
            get => _time;
            set
            {
                if (_time == value) return;

                _time = value;
                RaisePropertyChanged(() => Time);
            }
        }

        [DependsOn(nameof(Date))]
        public string TimeString
            => Date.ToString("HH:mm");

        public ObservableCollection<string> UsualSentences
        {
            get => _usualSentences;
            set
            {
                if (_usualSentences == value) return;
                _usualSentences = value;
                RaisePropertyChanged(() => UsualSentences);
            }
        }

        /// <summary>
        /// Returns null once the subject has any character; a subject of only spaces passes here,
        /// but Confirm stays inactive because UpdateAvailableContextCommands trims before checking.
        /// </summary>
        [DependsOn(nameof(Subject))]
        public string ErrorMessage =>
            string.IsNullOrEmpty(Subject)
                ? TextSource.GetText(I18N.Message_Error_Obligatory)
                : null;

        public string NewTaskUserID
        {
            get => _newTaskUserID;
            set
            {
                if (_newTaskUserID == value) return;

                _newTaskUserID = value;
                RaisePropertyChanged(() => NewTaskUserID);
            }
        }

        public bool SubjectHasFocus
        {
            get => _subjectHasFocus;
            set
            {
                if (_subjectHasFocus == value) return;
                _subjectHasFocus = value;
                RaisePropertyChanged(() => SubjectHasFocus);
            }
        }

        public ObservableCollection<Credentials> Users
        {
            get => _users;
            set
            {
                if (_users == value) return;
                _users = value;
                RaisePropertyChanged(() => Users);
            }
        }

        public ICommand BodyLostFocusCommand => _bodyLostFocusCommand;

        public ICommand SubjectLostFocusCommand => _subjectLostFocusCommand;

        #endregion

        #region IMvxViewModel implementation

        public void Prepare(TaskNewParameters parameter)
        {
            _tasksCurrentPageType = parameter.Type;
        }

        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            // Stored by enum name so ReloadFromBundle can parse it back with Enum.Parse.
            bundle.Data.Add("TasksCurrentPageType", _tasksCurrentPageType.ToString());

            base.SaveStateToBundle(bundle);
        }

        protected override void ReloadFromBundle(IMvxBundle state)
        {
            base.ReloadFromBundle(state);

            _tasksCurrentPageType = (MessageTypeEnum)Enum.Parse(typeof(MessageTypeEnum), state.GetValue("TasksCurrentPageType", ""));
        }

        #endregion

        #region --- Actions Exectution ---

        /// <summary>
        /// Focus toggling decides where barcode text lands: leaving the body points scans back at
        /// the subject, and leaving the subject points them at the body.
        /// </summary>
        private void OnBodyLostFocus()
        {
            SubjectHasFocus = true;
        }

        private void OnSubjectLostFocus()
        {
            SubjectHasFocus = false;
        }

        #endregion

        #region --- Base Members ---

        public override async Task Initialize()
        {
            await base.Initialize();

            // Default schedule is two hours ahead; for example 10:37:15 gives Date 12:37:15 and
            // Time 12:37:00, because Time drops the seconds.
            Date = DateTime.Now.GetCurrentDateTime().AddHours(2);
            Time = new TimeSpan(Date.Hour, Date.Minute, 0);

            var users = await CredentialsListFactory.GetFrachiseCredentialsAsync(LoggedUser.User.StoreID); //solo de nuestra tienda

            // Compares dates only, so a credential stays listed through the whole of its
            // ValidUntil day.
            Users = new ObservableCollection<Credentials>(users.SafeWhere(a => a.ValidUntil.Date >= DateTime.Now.GetCurrentDateTime().Date)); //sacar caducados

            // Reads Names off the result, leaving it null if the logged user is not among the
            // valid credentials of the store.
            var loggedUserNames = Users.SafeFirstOrDefault(a => a.Username == LoggedUser.User.Username)?.Names; 

            // Example: UserID "42" with names "X" gives "00042-X"; when the logged user is not in
            // Users, the names part is empty, as in "00042-".
            NewTaskUserID = $"{Convert.ToInt32(LoggedUser.User.UserID):00000}-{loggedUserNames}";

            var usualExpressions = await PresentationContainer.Tasks.GetUsualExpressionsAsync();
            // Only the Value of each usual expression is kept for the sentence list.
            UsualSentences = new ObservableCollection<string>(usualExpressions.Select(a => a.Value).ToList());
        }

        public void SetTaskUserID(int selectedValue)
        {

            // Indices that are negative or past the end leave the current NewTaskUserID unchanged.
            // Otherwise the number is read from characters 5 to 9 of the Username and padded to
            // five digits, so a Username "ABCDE00042" with names "X" gives "00042-X".
            if (selectedValue >= 0 && Users.Count > selectedValue)
                NewTaskUserID = $"{Convert.ToInt32(Users[selectedValue].Username.Substring(5, 5)):00000}-{Users[selectedValue].Names}";
        }


        protected override IList<IOption> CreateProvidedContextCommands()
        {
            var options = base.CreateProvidedContextCommands();
            // The barcode option is added before Confirm, after the base options.
            this.AddBarcodeMenuOption(options);
            options.Add(new OptionExtended(Constants.OPTIONBASE_CONFIRM, TextSource.GetText(I18N.Message_Question_Accept), ProcessOptionCommand, true));
            return options;
        }

        public override void UpdateAvailableContextCommands()
        {
            base.UpdateAvailableContextCommands();

            AvailableContextCommands.SafeUpdateOption(Constants.MENUITEMID_CONFIRM, o =>
            {
                // Confirm needs a subject with non-whitespace text and the options menu closed.
                o.IsActive = !string.IsNullOrEmpty(_subject.Trim()) && !IsMenuOptionsVisible;
            });
        }

        /// <summary>
        /// Selección de una de las opciones del menú.
        /// </summary>
        /// <param name="selectedOption">Identificador de la opción seleccionada.</param>
        public override async Task<bool> ProcessOptionAsync(string selectedOption)
        {
            switch (selectedOption)
            {
                case Constants.MENUITEMID_BARCODE:
                    // After toggling, control still falls through to the base ProcessOptionAsync
                    // below.
                    BarcodeToggleCommand.Execute(null);
                    break;

                case Constants.MENUITEMID_CONFIRM:
                    // The relay carries subject, body and date; the target user is passed
                    // separately as the five-digit prefix of NewTaskUserID.
                    var newMessage = new RelayPresentation()
                    {
                        Subject = Subject,
                        Body = Body,
                        Date = Date
                    };

                    await TrySubmitAsync(PresentationContainer.Tasks.Context, () => PresentationContainer.Tasks.TrySubmitAsync(newMessage, NewTaskUserID.Substring(0, 5)));
                    // Returning here skips the base handling for Confirm; the outcome arrives
                    // later through OnSubmitResultAsync.
                    return true;
            }

            return await base.ProcessOptionAsync(selectedOption);
        }

        #endregion

        #region --- Overrides ---

        /// <summary>
        /// Process barcode readed
        /// </summary>
        /// <param name="barcodeText">Barcode text</param>
        /// <param name="symbology">Barcode symbology type</param>
        protected override async Task ProcessBarcodeReaderResultAsync(string barcodeText, SymbologyEnum symbology)
        {
            // Empty scans are ignored, so neither text field changes.
            if (barcodeText.IsNullOrEmpty()) return;

            if (SubjectHasFocus)
            {
                // Appends rather than replaces, so successive scans accumulate in the field.
                Subject += GetServiceNumberFromBarcode(barcodeText);
            }
            else
            {
                Body += GetServiceNumberFromBarcode(barcodeText);
            }
        }

        protected override async Task OnSubmitResultAsync(NotificationSubmitMessage submitMessage)
        {
            await base.OnSubmitResultAsync(submitMessage);

            // A null message gets only the base handling.
            if (submitMessage != null)
            {
                if (submitMessage.Result == SubmitResultEnum.Error)
                {
                    await this.PublishErrorNotificationAsync(submitMessage.Message, context: ViewModelContext);
                }
                else
                {
                    // Message returns to the Message page; every other type returns to the
                    // TaskPending page.
                    switch (_tasksCurrentPageType)
                    {
                        case MessageTypeEnum.Message:
                            await NavigateAsync<TasksViewModel, TasksParameters>(new TasksParameters { MessageType = MessageTypeEnum.Message }); break;

                        default:
                            await NavigateAsync<TasksViewModel, TasksParameters>(new TasksParameters { MessageType = MessageTypeEnum.TaskPending });
                            break;
                    }

                }
            }
        }

        /// <summary>
        /// Acción de retorno a la pantalla principal.
        /// </summary>
        protected override async void OnHome()
        {
            // Home cancels through the Tasks presentation instead of asking for confirmation as
            // Back does.
            await PresentationContainer.Tasks.TryCancelAsync(true);
        }

        /// <summary>
        /// Acción de retorno a la pantalla anterior.
        /// </summary>
        protected override async void OnBack()
        {
            await AnalyticsManager.ToolbarItemAsync(this, "Back", await GetViewNameForAnalyticsAsync(), await GetHintForAnalyticsAsync());

            // Only a question answer of Yes closes the screen and removes its context; any other
            // answer or result type keeps the user on the form.
            var result = await NotificationManager.PublishAsync<NotificationResultWithParameters>(new NotificationCancelConfirmationMessage());
            if(result is NotificationQuestionAnswerResult r)
            {
                if (r.Answer == NotificationTwoWayAnswersEnum.Yes)
                {
                    await AnalyticsManager.ScreenCancelledAsync(this, await GetHintForAnalyticsAsync());
                    CloseAndRemoveContext(this);
                }
            }


        }

        /// <summary>
        /// Tied to Subject by the attribute, so the Confirm state is recomputed as the subject is
        /// edited.
        /// </summary>
        [DependsOn(nameof(Subject))]
        private void UpdateOptions()
        {
            this.UpdateAvailableContextCommandsAsync();
        }

        #endregion


    }
}
