/*
 * Drives the pre-checklist step of an assistant flow. MvvmCross hands it a mode through Prepare,
 * and that mode is kept across state saves and passed on to the photo and valorization screens.
 * Checklist rows are built from the typed presentation. An advance option is enabled only once
 * every item is selected, and choosing it submits the items through the presentation. A successful
 * submit result moves on to valorization, while an error result is shown as a notification.
 */
using JalvaNex.Libraries.Core.Services.ApplicationContext.Extensions;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using JalvaNex.Libraries.Core.Services.Navigation;
using JalvaNex.Plugins.Notification;
using JalvaNex.Plugins.Notification.Messages.OneWay;
using PelviDor.Mobile.Application.Core.Extensions;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Application.ViewModels.Assistants;
using PelviDor.Mobile.Business.Entities.Operation.Assistants;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using PelviDor.Mobile.Presentation.Logic.Views.CheckList;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Application.ViewModels
{
    public class PreCheckListViewModel : AssistantsViewModel, IMvxViewModel<PreCheckListParameters>
    {
        public override string PageTitle => TypedPresentation.GetTitle();
        public string PageSubTitle => TypedPresentation.GetSubTitle();

        /// <summary>
        /// The `as` cast gives null if Presentation is not a ServicePreCheckListPresentation, so
        /// every member that reads TypedPresentation depends on the container's
        /// PreCheckListPresentation having that type.
        /// </summary>
        protected ServicePreCheckListPresentation TypedPresentation => Presentation as ServicePreCheckListPresentation;

        protected override PresentationBase Presentation => PresentationContainer.PreCheckListPresentation;

        public override ScreenEnum AssistantScreen => ScreenEnum.PRECHECKLIST;

        /* Constructor */
        public PreCheckListViewModel(IServicesFacade servicesFacade)
            : base(servicesFacade)
        {
        }

        #region IMvxViewModel
        public void Prepare(PreCheckListParameters parameter)
        {
            // Mode is stored so that later navigations (photo capture, valorization) reuse the
            // same mode.
            Mode = parameter.Mode;
        }

        #endregion

        #region State

        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            // Mode is stored by its enum name so that ReloadFromBundle can turn it back with
            // Enum.Parse.
            bundle.Data.Add("Mode", Mode.ToString());

            base.SaveStateToBundle(bundle);
        }
        protected override void ReloadFromBundle(IMvxBundle state)
        {
            base.ReloadFromBundle(state);

            // The base state is restored first, then Mode is parsed from the name written in
            // SaveStateToBundle.
            Mode = (InitializeModeEnum) Enum.Parse(typeof(InitializeModeEnum), state.GetValue("Mode", string.Empty));
        }
        #endregion

        protected override Task InitializePresentationAsync()
        {
            return TypedPresentation.InitializeAsync();
        }

        protected override Task<IEnumerable<CheckListItemModel>> GetCheckListItemsAsync()
        {
            // Each presentation item is wrapped with this view model as its owner. Select is
            // deferred, so new models are created each time the sequence is enumerated.
            return Task.FromResult(TypedPresentation.CheckListItems.Select(i => new CheckListItemModel(i, this)));
        }

        protected override IList<IOption> CreateProvidedContextCommands()
        {
            var baseCommands = base.CreateProvidedContextCommands();

            // The two options are appended after the base options, so they appear after them in
            // the list.
            baseCommands.Add(OPTION_ADDPHOTOS);
            baseCommands.Add(OPTION_ADVANCE);

            return baseCommands;
        }

        public override void UpdateAvailableContextCommands()
        {
            base.UpdateAvailableContextCommands();

            // Advance is active only when the menu is hidden and all items are selected. For
            // example, if all items are selected but the menu is open, it stays inactive.
            AvailableContextCommands.SafeUpdateOption("MENUITEMID_ADVANCE", o => o.IsActive = !IsMenuOptionsVisible && AllCheckItemsSelected);
        }

        #region OnProcessOption

        public override async Task<bool> ProcessOptionAsync(string selectedOptionId)
        {
            switch (selectedOptionId)
            {
                case "MENUITEMID_ADDPHOTOS":
                    await NavigateAsync<PhotoFreeCaptureViewModel, PhotoFreeCaptureParameters>(new PhotoFreeCaptureParameters() { Mode = Mode });
                    break;

                case "MENUITEMID_ADVANCE":
                    
                    // The current CheckListItems are passed so the presentation submits the user's
                    // selections under its own context.
                    await TrySubmitAsync(PresentationContainer.PreCheckListPresentation.Context, () => PresentationContainer.PreCheckListPresentation.TrySubmitAsync(CheckListItems));
                    break;

                default:
                    // Any option not handled here falls through to the base, and its result is
                    // returned.
                    return await base.ProcessOptionAsync(selectedOptionId);
            }
            return true;
        }

        #endregion OnProcessOption

        /* NotificationManager Anwers */

        #region OnSubmitResult

        protected override async Task OnSubmitResultAsync(NotificationSubmitMessage submitMessage)
        {
            await base.OnSubmitResultAsync(submitMessage);

            // Results other than Error and Success get only the base handling.
            if (submitMessage.Result == SubmitResultEnum.Error)
            {
                await NotificationManager.PublishAsync(new NotificationGenericMessage(this, submitMessage.Message), "DEFAULT");
            }
            else if (submitMessage.Result == SubmitResultEnum.Success)
            {
                await NavigateAsync<ValorizationViewModel, ValorizationParameters>(new ValorizationParameters() { Mode = Mode });
            }
        }
        #endregion


        protected override void OnBack()
        {
            TypedPresentation.AcceptChangesAsync(CheckListItems);

            base.OnBack();
        }

        protected override async Task DoAddIncidentAsync(CheckListItemModel item)
        {
            // Current selections are accepted and awaited before the base incident flow runs, so
            // that flow starts after they are stored.
            await TypedPresentation.AcceptChangesAsync(CheckListItems);

            await base.DoAddIncidentAsync(item);
        }
    }
}
