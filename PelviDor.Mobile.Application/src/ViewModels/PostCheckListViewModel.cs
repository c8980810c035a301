/*
 * Runs the post-check checklist step of the assistant flow. Check items come from the post-check
 * presentation, each wrapped in a CheckListItemModel, and the title and subtitle are read from
 * that presentation. The menu offers add-photos, which opens free photo capture with the same
 * Mode, and advance, which submits the checklist. Advance is active only when the menu is closed
 * and all check items are selected. After a submit, the result picks an error popup, missing-files
 * handling, the confirmation screen, or a return to the main screen. Before leaving through back,
 * or before adding an incident, the checklist answers are passed to the presentation's
 * AcceptChangesAsync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using JalvaNex.Libraries.Core.Attributes;

using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using PelviDor.Mobile.Presentation.Logic.Views.CheckList;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Business.Entities;
using PelviDor.Mobile.Business.Entities.Operation.Assistants;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.ViewModels.Main;
using PelviDor.Mobile.Application.Core.Extensions;
using PelviDor.Mobile.Application.ViewModels.Assistants;
using PelviDor.Mobile.Presentation.Logic.Common.Assistants;

using JalvaNex.Plugins.Notification.Messages.OneWay;
using JalvaNex.Plugins.Notification.Messages;
using JalvaNex.Libraries.Core.Services.Navigation;
using JalvaNex.Libraries.Core.Services.ApplicationContext;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;

using MvvmCross.ViewModels;

namespace PelviDor.Mobile.Application.ViewModels
{
    public class PostCheckListViewModel : AssistantsViewModel, IMvxViewModel<PostCheckListParameters>

    {
        #region Attributes
        #endregion

        #region Properties
        #region Presentation

        /// <summary>
        /// Gets the presentation.
        /// </summary>
        /// <value>The presentation.</value>
        protected override PresentationBase Presentation { get { return PresentationContainer.PostCheckListPresentation; } }

        /// <summary>
        /// Gets the typed presentation.
        /// </summary>
        /// <value>The typed presentation.</value>
        protected ServicePostCheckListPresentation TypedPresentation { get { return this.Presentation as ServicePostCheckListPresentation; } }

        #endregion

        #region PageTitle
        /// <summary>
        /// Gets PageTitle
        /// </summary>
        public override string PageTitle
        {
            get
            {
                // The title is computed by the presentation on every read; no change notification
                // is raised here.
                return this.TypedPresentation.GetTitle();
            }
        }
        #endregion

        #region PageSubTitle

        /// <summary>
        /// Gets the page sub title.
        /// </summary>
        /// <value>The page sub title.</value>
        public string PageSubTitle
        {
            get
            {
                return this.TypedPresentation.GetSubTitle();
            }
        }
        #endregion

        #region AssistantScreen

        /// <summary>
        /// Gets the assistant screen.
        /// </summary>
        /// <value>The assistant screen.</value>
        public override ScreenEnum AssistantScreen
        {
            get
            {
                // Identifies this step to the assistant base class as the post-check screen.
                return ScreenEnum.PostCheck;
            }
        }

        #endregion
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="T:PelviDor.Mobile.Application.ViewModels.PostCheckListViewModel"/> class.
        /// </summary>
        /// <param name="servicesFacade">Services facade.</param>
        public PostCheckListViewModel(Core.Services.IServicesFacade servicesFacade) : base(servicesFacade) { }
        #endregion

        #region Prepare

        /// <summary>
        /// Prepare the specified parameter.
        /// </summary>
        /// <param name="parameter">Parameter.</param>
        public void Prepare(PostCheckListParameters parameter)
        {
            // Only Mode is taken from the parameters; the checklist contents come from the
            // presentation.
            this.Mode = parameter.Mode;
        }

        #endregion

        #region MvvmCross Overrides

        #region Lifecycle

        /// <summary>
        /// Initialize this instance.
        /// </summary>
        public override async Task Initialize()
        {
            await base.Initialize();
        }
        #endregion

        #region State Management

        /// <summary>
        /// Saves the state to bundle.
        /// </summary>
        /// <param name="bundle">Bundle.</param>
        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            bundle.Data.Add("Mode", this.Mode.ToString());
            base.SaveStateToBundle(bundle);
        }

        /// <summary>
        /// Reloads from bundle.
        /// </summary>
        /// <param name="state">State.</param>
        protected override void ReloadFromBundle(IMvxBundle state)
        {
            base.ReloadFromBundle(state);
            // Restores Mode from the enum member name that SaveStateToBundle wrote.
            this.Mode = (InitializeModeEnum)Enum.Parse(typeof(InitializeModeEnum), state.GetValue("Mode", ""));
        }
        #endregion
        #endregion

        #region AssistantsViewModel
        #region InitializePresentationAsync

        protected override Task InitializePresentationAsync()
        {
            // Loads the presentation's data, which GetCheckListItemsAsync then reads.
            return this.TypedPresentation.InitializeAsync();
        }
        #endregion

        protected override Task<IEnumerable<CheckListItemModel>> GetCheckListItemsAsync()
        {
            // Wraps each presentation item with this view model as its owner. Select is deferred,
            // so new wrappers are created each time the result is enumerated.
            return Task.FromResult<IEnumerable<CheckListItemModel>>(this.TypedPresentation.CheckListItems.Select(i => new CheckListItemModel(i, this)));
        }
        #endregion

        #region IApplicationContextViewModel
        #region Available Menu Options

        /// <summary>
        /// Create the view model contextual commands provided by the view model to the application context service.
        /// </summary>
        /// <returns>The list of created contextual commands.</returns>
        protected override IList<IOption> CreateProvidedContextCommands()
        {
            IList<IOption> ret = base.CreateProvidedContextCommands();

            // Both options are shared instances from the base class.
            ret.Add(OPTION_ADDPHOTOS);
            ret.Add(OPTION_ADVANCE);

            return ret;
        }

        /// <summary>
        /// Updates the teh available contextual commands.
        /// </summary>
        public override void UpdateAvailableContextCommands()
        {
            base.UpdateAvailableContextCommands();

            // The first update sets the advance icon, and the second sets its active state. Both
            // target the same option.
            this.AvailableContextCommands.SafeUpdateOption(MENUITEMID_ADVANCE, (o) => o.ImageId = "ic_action_accept");

            this.AvailableContextCommands.SafeUpdateOption(MENUITEMID_ADVANCE,
                o => {
                    // Advance stays inactive while the menu is open or while any check item is
                    // unselected.
                    o.IsActive = !this.IsMenuOptionsVisible && this.AllCheckItemsSelected;
                });
        }
            
        #endregion

        #region ProcessOption

        /// <summary>
        /// Processes the selected option.
        /// </summary>
        /// <returns>A value indicating whether or not the option has been processed.</returns>
        /// <param name="selectedOptionId">The selected option's id.</param>
        public async override Task<bool> ProcessOptionAsync(string selectedOptionId)
        {
            switch(selectedOptionId)
            {
                case MENUITEMID_ADDPHOTOS:
                    // Opens free photo capture in the same Mode as this checklist.
                    await this.NavigateAsync<PhotoFreeCaptureViewModel, PhotoFreeCaptureParameters>(new PhotoFreeCaptureParameters() { Mode = this.Mode });
                    return true;

                case MENUITEMID_ADVANCE:
                    // Submits the current CheckListItems through the presentation, wrapped by
                    // TrySubmitAsync with the presentation's context.
                    await this.TrySubmitAsync(this.TypedPresentation.Context, () => this.TypedPresentation.TrySubmitAsync(this.CheckListItems));
                    return true;

                default:
                    return await base.ProcessOptionAsync(selectedOptionId);
            }
        }
        #endregion
        #endregion

        #region OnSubmitResultAsync

        protected override async Task OnSubmitResultAsync(NotificationSubmitMessage submitMessage)
        {
            await base.OnSubmitResultAsync(submitMessage);

            // A Successful result matches no branch, so only the base handling above runs for it.
            // Any result outside the four listed values becomes an error popup.
            if (submitMessage.Result != SubmitResultEnum.Successful && submitMessage.Result != SubmitResultEnum.MissingFiles && submitMessage.Result != SubmitResultEnum.RequireSignature && submitMessage.Result != SubmitResultEnum.NothingToSubmit)
            {
                // After an error result, the message is published as an error
                // popup on the "DEFAULT" channel instead of navigating away.
                await NotificationManager.PublishAsync(new NotificationGenericMessage(this, submitMessage.Message, NotificationModeEnum.ClosePopup, NotificationSeverityEnum.Error), "DEFAULT");
            }
            else if (submitMessage.Result == SubmitResultEnum.MissingFiles)
            {
                // MissingFiles is handled by the shared missing-files routine, with the submit
                // message.
                await this.OnSubmiteErrorMissingFilesAsync(submitMessage.Message);
            }
            else if (submitMessage.Result == SubmitResultEnum.RequireSignature)
            {
                // RequireSignature leads to the services confirmation screen in the same Mode.
                await this.NavigateAsync<ServicesConfirmationViewModel, ServicesConfirmationParameters>(new ServicesConfirmationParameters() { Mode = this.Mode });
            }
            else if (submitMessage.Result == SubmitResultEnum.NothingToSubmit)
            {
                // NothingToSubmit returns to the main screen, which shows the completed-operation
                // message.
                await this.NavigateAsync<MainViewModel, MainParameters>(new MainParameters()
                {
                    NavigationParameters = new MainViewModelNavigationParameters() {
                        Mode =this.Mode,
                        MessageToShow = this.TextSource.GetText("Message_Success_OperationCompleted")
                    }
                });
            }
        }
        #endregion

        #region OnBack

        protected override void OnBack()
        {
            // The checklist answers are passed to the presentation before the base back navigation
            // runs.
            this.TypedPresentation.AcceptChangesAsync(CheckListItems);

            base.OnBack();
        }
        #endregion

        #region DoAddIncidentAsync

        protected override async Task DoAddIncidentAsync(CheckListItemModel item)
        {
            // The answers are stored first, so the presentation holds the current selections when
            // the base opens the incident flow.
            await this.TypedPresentation.AcceptChangesAsync(CheckListItems);

            await base.DoAddIncidentAsync(item);
        }
        #endregion
    }
}
