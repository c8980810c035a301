/*
 * A view model for a screen that lists service confirmations and lets the user accept them.
 * Prepare reads the initialization mode from the navigation parameter, and the bundle overrides
 * save and restore it. Initialize loads the typed presentation, fills the bound list and the
 * description on the main thread, and then refreshes the context menu. The advance option and the
 * back action both depend on whether any confirmations exist. Submission is handed to the
 * presentation, and the submit result either shows an error or returns to the main screen.
 */
using JalvaNex.Libraries.Core.Services.ApplicationContext;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Attributes;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Notification.Messages;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Question;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Result;
using PelviDor.Mobile.Application.Core.Extensions;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using PelviDor.Mobile.Presentation.Logic.Views.Confirmations;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;

namespace PelviDor.Mobile.Application.ViewModels
{
    // ViewModel for 'ServicesConfirmationView'
    [ContextResource("RESOURCE_SERVICES_CONFIRMATION", "Label_Resource_Title_ServicesConfirmation")]
    [ContextOption("MENUITEMID_ADVANCE", "Label_Resource_Option_Advance", "ic_action_accept")]
    public class ServicesConfirmationViewModel : PelviDorViewModel, IExecutionViewModel, IMvxViewModel<ServicesConfirmationParameters>
    {
        #region Fields

        /// <summary>
        /// The collection instance is never replaced; Initialize clears and refills it, so bindings
        /// keep the same instance.
        /// </summary>
        private readonly ObservableCollection<Confirmation> _confirmations = new ObservableCollection<Confirmation>();
        private string _description;

        private readonly ICommand _phoneCallCommand;

        #endregion

        #region Constructors

        public ServicesConfirmationViewModel(IServicesFacade servicesFacade)
            : base(servicesFacade)
        {
            // The command is created once and forwards to the presentation's DoPhoneCall.
            _phoneCallCommand = new MvxCommand(OnPhoneCall);
        }

        #endregion

        #region MvxViewModel Methods

        public void Prepare(ServicesConfirmationParameters parameter)
        {
            // Only the mode is taken from the parameter; the presentation supplies the rest of the
            // data during Initialize.
            Mode = parameter.Mode;
        }

        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            // The enum is stored by its name so ReloadFromBundle can parse it back with
            // Enum.Parse.
            bundle.Data.Add(nameof(Mode), Mode.ToString());

            base.SaveStateToBundle(bundle);
        }

        protected override void ReloadFromBundle(IMvxBundle state)
        {
            base.ReloadFromBundle(state);

            // This relies on the key written by SaveStateToBundle; if the key is missing, the
            // empty default is not a valid name and Enum.Parse throws.
            Mode = (InitializeModeEnum)Enum.Parse(typeof(InitializeModeEnum), state.GetValue(nameof(Mode), ""));
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            // The presentation must be initialized before PhoneNumber and Confirmations are read
            // from it.
            await TypedPresentation.InitializeAsync();

            // The text is built before the main-thread block, so only the assignments run on the
            // UI thread.
            var description = TextSource.GetText("Message_ServicesConfirmation_Description_Template").SafeFormatTemplate(TypedPresentation.PhoneNumber);

            // The list and Description are bound to the view, so they are changed on the main
            // thread.
            InvokeOnMainThread(() =>
            {
                Confirmations.SafeClear();
                Confirmations.SafeAddRange(TypedPresentation.Confirmations);
                Description = description;
            }, true);

            // This runs after the list is filled, because the advance option's active state
            // depends on its count.
            await UpdateAvailableContextCommandsAsync();
        }

        #endregion

        #region Public Properties

        public ICommand PhoneCallCommand
        {
            get { return _phoneCallCommand; }
        }

        #endregion

        #region IMobileViewModel

        public override string PageTitle => TextSource.GetText("Label_Page_Title_ServicesConfirmation");

        #endregion

        #region Context Commands

        protected override IList<IOption> CreateProvidedContextCommands()
        {
            var options = base.CreateProvidedContextCommands();
            options.Add(OPTION_ADVANCE);
            return options;
        }

        public override void UpdateAvailableContextCommands()
        {
            base.UpdateAvailableContextCommands();

            AvailableContextCommands.SafeUpdateOption("MENUITEMID_ADVANCE", o =>
            {
                // Advance is active only when at least one confirmation is present.
                o.IsActive = Confirmations != null && Confirmations.Count > 0;
                o.ImageId = "ic_action_accept";
            });
        }

        public override async Task<bool> ProcessOptionAsync(string selectedOptionId)
        {
            if (selectedOptionId == "MENUITEMID_ADVANCE")
            {
                // With an empty list, advancing skips the question and goes straight to the main
                // screen.
                if (Confirmations != null && Confirmations.Count > 0)
                {
                    var question = TextSource.GetText("Message_ServicesConfirmation_Question_Advance");
                    var answers = new List<string>
                    {
                        TextSource.GetText("Label_Button_Yes"),
                        TextSource.GetText("Label_Button_No")
                    };

                    NotificationQuestionCustomAnswerResult result = await this.PublishQuestionWithCustomAnswerNotificationAsync(question, answers, "DEFAULT");
                    // Index 0 is "Yes" because it is added first to the answers list; a null
                    // result or "No" leaves the screen unchanged.
                    if (result != null && result.SelectedAnswerIndex == 0)
                    {
                        // Submission runs through the base helper with the presentation's context;
                        // the presentation's TrySubmitAsync does the actual work.
                        await TrySubmitAsync(TypedPresentation.Context, () => TypedPresentation.TrySubmitAsync());
                    }
                }
                else
                {
                    OnGoToMain();
                }

                // The advance id is always reported as handled, whichever branch ran, so the base
                // class never sees it.
                return true;
            }

            return await base.ProcessOptionAsync(selectedOptionId);
        }

        #endregion

        #region Presentation (Property & Typed Property)

        protected override PresentationBase Presentation
        {
            get { return PresentationContainer.ConfirmationsPresentation; }
        }

        protected ServiceConfirmationsPresentation TypedPresentation
        {
            // The as-cast gives null if the container returns another presentation type, and every
            // member that uses TypedPresentation would then fail.
            get { return Presentation as ServiceConfirmationsPresentation; }
        }

        #endregion

        #region Public Bindeable Properties

        public string Description
        {
            get { return _description; }
            private set
            {
                // Assigning an equal value raises no change notification.
                if (_description == value)
                    return;
                _description = value;

                RaisePropertyChanged(() => Description);
            }
        }

        public ObservableCollection<Confirmation> Confirmations
        {
            get { return _confirmations; }
        }

        #endregion

        #region Private Methods

        private void OnPhoneCall()
        {
            TypedPresentation.DoPhoneCall();
        }

        #endregion

        #region Protected Methods

        protected override async void OnBack()
        {
            // When confirmations are pending, the user must confirm the cancel; only a "Yes"
            // answer leaves the screen.
            if (Confirmations != null && Confirmations.Count > 0)
            {
                var result = await NotificationManager.PublishAsync<NotificationResultWithParameters>(new NotificationCancelConfirmationMessage(this), "DEFAULT");
                if (result != null && result.Answer == NotificationTwoWayAnswersEnum.Yes)
                {
                    OnGoToMain();
                }
            }
            else
            {
                OnGoToMain();
            }
        }

        protected override async Task OnSubmitResultAsync(NotificationSubmitMessage submitMessage)
        {
            // The base handling runs first; then an error result shows the submit message and
            // stays on the screen, and any other result goes to the main screen.
            await base.OnSubmitResultAsync(submitMessage);

            if (submitMessage.Result == SubmitResultEnum.Error)
            {
                await this.PublishErrorNotificationAsync(submitMessage.Message, NotificationModeEnum.Default, "DEFAULT");
            }
            else
            {
                OnGoToMain();
            }
        }

        #endregion
    }
}
