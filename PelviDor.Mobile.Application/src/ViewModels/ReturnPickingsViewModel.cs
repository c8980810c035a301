/*
 * Shows a service execution's return pickings in two groups, pending and picked, and drives
 * submitting them. InitializePresentationAsync initializes the presentation and fills both groups
 * from its ServicesPickings, split on AssociatedServicePicked. Later, each picked-return
 * notification moves a single item between the groups through AddToGroup, and a one-slot semaphore
 * handles these notifications one at a time. Menu options, service selection and barcode scans are
 * passed on to the presentation, and OnSubmitResultAsync picks the next screen from the submit
 * result. Mode comes in through Prepare and is saved in the state bundle so it survives a rebuild.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using JalvaNex.Libraries.Core.Services.ApplicationContext;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Events;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Barcode.Common;
using JalvaNex.Plugins.Notification;
using JalvaNex.Plugins.Notification.Messages;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Common.Assistants;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using PelviDor.Mobile.Presentation.Logic.Views.ReturnPicking;
using PelviDor.Mobile.Business.Entities.Operation.Assistants;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Application.Core.Models;
using PelviDor.Mobile.Application.ViewModels.Assistants;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Application.ViewModels.Main;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.Core.Extensions;
using PelviDor.Mobile.Application.ViewModels.ReturnPickings;

namespace PelviDor.Mobile.Application.ViewModels
{
    public class ReturnPickingsViewModel : AssistantsViewModel, IExecutionViewModel, IMvxViewModel<ReturnPickingsParameters>
    {
        /// <summary>
        /// Grouped list bound to the view. Groups are keyed by the two id constants below, and the
        /// pending group is inserted ahead of the picked one.
        /// </summary>
        private readonly ObservableCollection<GroupItem<IReturnPickingPresentation>> _grouppedReturnPickings = new ObservableCollection<GroupItem<IReturnPickingPresentation>>();

        private const string GROUP_ID_PICKED_RETURNS = "GROUP_ID_PICKED_RETURNS";
        private const string GROUP_ID_UNPICKED_RETURNS = "GROUP_ID_UNPICKED_RETURNS";
        private readonly ICommand _serviceSelectedCommand;

        public string PageSubTitle
        {
            get
            {
                // The subtitle is computed on each read, so it is raised again after
                // initialization and after every picked notification. For example, 3 picked and 5
                // pending give "3/8" followed by the label, and it shows 0 picked while no picked
                // group exists.
                int numberOfPickedReturns = GrouppedReturnPickings.SafeFirstOrDefault(g => g.Id == GROUP_ID_PICKED_RETURNS)?.ChildrenAsObservable.Count ?? 0;
                int totalnumberOfReturns = GrouppedReturnPickings.SelectMany(g => g.ChildrenAsObservable).Count();
                return "{0}/{1} {2}".SafeFormatTemplate(numberOfPickedReturns, totalnumberOfReturns, TextSource.GetText("Label_Item_SubTitle_ReturnPickings"));
            }
        }

        public ObservableCollection<GroupItem<IReturnPickingPresentation>> GrouppedReturnPickings => _grouppedReturnPickings;

        /// <summary>
        /// The "as" cast yields null if Presentation is another type, and every member below
        /// dereferences it without a check.
        /// </summary>
        protected ServiceReturnPickingsPresentation TypedPresentation => this.Presentation as ServiceReturnPickingsPresentation;

        protected sealed override PresentationBase Presentation => PresentationContainer.ReturnPickings;

        /// <summary>
        /// Builds a new filtered list on each read from CheckListItems, so it is raised after
        /// LoadCheckListItemsAsync refills them.
        /// </summary>
        public List<CheckListItemModel> AfterReturnsInstructions => this.CheckListItems.Where(i => i.Type == CheckListItemTypeEnum.ServiceReturnedCheck).ToList();

        public sealed override ScreenEnum AssistantScreen => ScreenEnum.After_Returns;

        /// <summary>
        /// Set during InitializePresentationAsync. It decides the advance option's icon and text
        /// and the analytics id reported for it.
        /// </summary>
        protected bool ExecutionHasPostCheckList { get; set; } = false;

        /// <summary>
        /// One slot, so OnPickedServiceAsync runs its group moves one notification at a time.
        /// </summary>
        private SemaphoreSlim _pickedServiceSemaphore = new SemaphoreSlim(1, 1);

        #region IMvxViewModel Members

        public ICommand ServiceSelectedCommand => _serviceSelectedCommand;

        #endregion // IMvxViewModel Members

        public int PostCheckListParamters { get; private set; }

        #region ViewModels life cycle

        public ReturnPickingsViewModel(IServicesFacade servicesFacade)
            : base(servicesFacade)
        {
            // Bound from the list items; the selected item arrives as the command parameter.
            _serviceSelectedCommand = new MvxCommand<IReturnPickingPresentation>(OnServiceSelected);
        }

        public void Prepare(ReturnPickingsParameters parameter)
        {
            Mode = parameter.Mode;
        }

        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            // Mode is stored as its enum member name, which ReloadFromBundle parses back after the
            // base state is restored.
            bundle.Data.Add("Mode", Mode.ToString());
            base.SaveStateToBundle(bundle);
        }

        protected override void ReloadFromBundle(IMvxBundle bundle)
        {
            base.ReloadFromBundle(bundle);
            // Enum.Parse throws if the stored text is not a member name of InitializeModeEnum.
            Mode = (InitializeModeEnum)Enum.Parse(typeof(InitializeModeEnum), bundle.GetValue("Mode", ""));
        }

        public override async Task Initialize()
        {
            await base.Initialize();
        }

        protected override async Task InitializePresentationAsync()
        {
            // Must come first, because ServicesPickings read below is filled by the presentation's
            // initialization.
            await TypedPresentation.InitializeAsync();

            // Checks for an After_Delivery assistant, not After_Returns, to decide whether
            // advancing leads to a post check list.
            ExecutionHasPostCheckList = await OngoingExecution.Assistant.HasAssistantAsync(ScreenEnum.After_Delivery);

            // Cleared before refilling so a repeat initialization does not duplicate items.
            GrouppedReturnPickings.SafeClear();

            //Add pending services returns to group 
            var unpickedReturns = TypedPresentation.ServicesPickings.SafeWhere(r => !r.Value.AssociatedServicePicked).Select(r => r.Value);
            // The pending group is built first; its insert at position 0 keeps it ahead of the
            // picked group whatever order they are created in.
            AddToUnPickedGroup(unpickedReturns);

            //Add pickedServices to its group 
            var pickedReturns = TypedPresentation.ServicesPickings.SafeWhere(r => r.Value.AssociatedServicePicked).Select(r => r.Value);
            AddToPickedGroup(pickedReturns);

            await this.RaisePropertyChanged(() => this.PageSubTitle);
        }

        protected override async Task LoadCheckListItemsAsync()
        {
            await base.LoadCheckListItemsAsync();

            // Notifies the derived instruction list once the base has reloaded the check list
            // items.
            await this.RaisePropertyChanged(() => this.AfterReturnsInstructions);
        }

        protected override async Task OnViewShownAsync()
        {
            await base.OnViewShownAsync();

            // From here on, picked-return messages move items between the groups through
            // OnPickedServiceAsync.
            SubscribeEvent<NotificationPickedReturnServiceMessage>(this.OnPickedServiceAsync);
        }

        #endregion // ViewModels life cycle

        #region Picked Service UnPicked service group management

        private void AddToUnPickedGroup(IEnumerable<IReturnPickingPresentation> unpickedReturns)
        {
            // Order 0 and a front insert keep pending returns above picked ones.
            AddToGroup(unpickedReturns, GROUP_ID_UNPICKED_RETURNS, TextSource.GetText("Label_Item_Group_Returns_Pending"), 0, true);
        }

        private void AddToUnPickedGroup(IReturnPickingPresentation unpickedReturn)
        {
            AddToUnPickedGroup(new List<IReturnPickingPresentation> { unpickedReturn });
        }

        private void AddToPickedGroup(IEnumerable<IReturnPickingPresentation> pickedReturns)
        {
            AddToGroup(pickedReturns, GROUP_ID_PICKED_RETURNS, TextSource.GetText("Label_Item_Group_Returns_Picked"), 1);
        }

        private void AddToPickedGroup(IReturnPickingPresentation pickedReturn)
        {
            AddToPickedGroup(new List<IReturnPickingPresentation> { pickedReturn });
        }

        /// <summary>
        /// Moves the given returns into the group with groupId. They are removed from every other
        /// group, groups left empty are dropped, and then either a new expanded group is created
        /// holding them or they are appended to the existing one. For example, when a pending item
        /// becomes picked, it leaves the pending group, the pending group disappears if that was
        /// its last item, and the picked group is created if missing. Null or empty input returns
        /// early so no empty group is made. The sequence is enumerated several times, so a lazy
        /// query is re-evaluated each time.
        /// </summary>
        private void AddToGroup(IEnumerable<IReturnPickingPresentation> returns, string groupId, string groupTitle, int groupOrder, bool insertGroupInFirstPosition = false)
        {
            if (returns == null || returns.Count() == 0)
            {
                return;
            }

            try
            {
                foreach (GroupItem<IReturnPickingPresentation> g in GrouppedReturnPickings.Where(g => g.Id != groupId))
                {
                    g.RemoveChildren(returns);
                }
                // The bound collection is changed through the main thread so the view sees the
                // change there.
                InvokeOnMainThread(() =>
                {
                    GrouppedReturnPickings.SafeRemoveAll(g => g.ChildrenAsObservable.IsNullOrEmpty());
                });

                GroupItem<IReturnPickingPresentation> returnsGroup = GrouppedReturnPickings.SafeFirstOrDefault(g => g.Id == groupId);
                if (returnsGroup == null)
                {
                    returnsGroup = new GroupItem<IReturnPickingPresentation>(groupId, groupTitle, returns, groupOrder);
                    // A new group starts expanded and is marked as initially expanded.
                    returnsGroup.IsInitiallyExpanded = returnsGroup.IsExpanded = true;

                    InvokeOnMainThread(() =>
                    {
                        if (insertGroupInFirstPosition)
                        {
                            this.GrouppedReturnPickings.Insert(0, returnsGroup);
                        }
                        else
                        {
                            this.GrouppedReturnPickings.Add(returnsGroup);
                        }
                    });
                }
                else
                {
                    // An existing group keeps its position; the items are appended one by one.
                    foreach (IReturnPickingPresentation item in returns)
                    {
                        returnsGroup.AddChild(item);
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged, then rethrown so the caller still sees the failure.
                LoggingManager.Instance.ErrorAsync(ex);
                throw;
            }
        }

        protected override IList<IOption> CreateProvidedContextCommands()
        {
            var providedMenuOptions = base.CreateProvidedContextCommands();

            // The barcode toggle and the advance option are added on top of the base options.
            AddBarcodeMenuOption(providedMenuOptions);
            providedMenuOptions.Add(OPTION_ADVANCE);

            return providedMenuOptions;
        }

        public override void UpdateAvailableContextCommands()
        {
            base.UpdateAvailableContextCommands();

            // With a post check list, advance shows a forward icon and "Continue"; without one, it
            // shows accept. It is active only while the menu options are hidden and every check
            // item is selected.
            AvailableContextCommands.SafeUpdateOption("MENUITEMID_ADVANCE", o => o.ImageId = this.ExecutionHasPostCheckList ? "ic_action_forward" : "ic_action_accept");
            AvailableContextCommands.SafeUpdateOption("MENUITEMID_ADVANCE", o => o.Text = this.ExecutionHasPostCheckList ? TextSource.GetText("Common_Continue") : TextSource.GetText("Common_Accept"));
            AvailableContextCommands.SafeUpdateOption("MENUITEMID_ADVANCE", o => o.IsActive = !IsMenuOptionsVisible && AllCheckItemsSelected);
        }

        public override async Task<bool> ProcessOptionAsync(String selectedOptionId)
        {
            switch (selectedOptionId)
            {
                case "MENUITEMID_ADVANCE":
                    // Submits through the base helper with the presentation's context and returns
                    // true to mark the option as handled.
                    await TrySubmitAsync(TypedPresentation.Context, () => TypedPresentation.TrySubmitAsync());
                    return true;
                case "MENUITEMID_BARCODE":
                    this.BarcodeToggleCommand.Execute();
                    return true;
                default:
                    return await base.ProcessOptionAsync(selectedOptionId);
            }
        }

        private void OnServiceSelected(IReturnPickingPresentation obj)
        {
            // Ignores null and an item that is already selected. Otherwise it cancels the current
            // selection first, so at most one item is selected before the presentation selects the
            // new one by service number.
            if (obj != null && !obj.Selected)
            {
                //Deselect old selection
                ReturnPickingModel oldSelectedItem = this.GrouppedReturnPickings.SelectMany(g => g.ChildrenAsObservable).FirstOrDefault(p => p.Selected) as ReturnPickingModel;

                if (oldSelectedItem != null)
                {
                    oldSelectedItem.CancelServiceNumberCommand.Execute();
                }
                this.TypedPresentation.ServiceSelected(obj.ServiceNumber, true);
            }
        }

        protected override void OnBarcode()
        {
            //Deselect selected item
            ReturnPickingModel selectedItem = this.GrouppedReturnPickings.SelectMany(g => g.ChildrenAsObservable).FirstOrDefault(p => p.Selected) as ReturnPickingModel;

            if (selectedItem != null)
            {
                selectedItem.CancelServiceNumberCommand.Execute();
            }

            base.OnBarcode();
        }

        protected override Task ProcessBarcodeReaderResultAsync(string barcodeText, SymbologyEnum symbology)
        {
            // Only the text goes to the presentation; the symbology is not used.
            return TypedPresentation.ProcessBarcodeAsync(barcodeText);
        }

        #endregion // Picked Service UnPicked service group management

        #region ChangesNotificationHandlers
        private Task OnPickedServiceAsync(NotificationPickedReturnServiceMessage obj)
        {
            // Runs on the thread pool. Acquiring the semaphore inside the task makes concurrent
            // notifications queue up rather than interleave their group moves.
            return Task.Run(async () =>
            {
                try
                {
                    await _pickedServiceSemaphore.WaitAsync();

                    var returnToUpdate = obj.Sender as IReturnPickingPresentation;
                    // The item goes to the group that matches its current picked flag, and
                    // AddToGroup removes it from the other group.
                    if (returnToUpdate.AssociatedServicePicked)
                    {
                        this.AddToPickedGroup(returnToUpdate);
                    }
                    else
                    {
                        this.AddToUnPickedGroup(returnToUpdate);
                    }
                    // Wait until the group changes queued on the main thread have run, so the next
                    // notification sees any group created by this one.
                    var mainThreadFlushed = new TaskCompletionSource<bool>();
                    InvokeOnMainThread(() => mainThreadFlushed.TrySetResult(true));
                    await mainThreadFlushed.Task;
                    // The subtitle is raised only after the groups have settled, so its counts
                    // reflect this move.
                    await this.RaisePropertyChanged(() => PageSubTitle);
                }
                finally
                {
                    // Released in finally so a failed move does not block later notifications.
                    _pickedServiceSemaphore.Release();
                }
            });
        }
        #endregion // ChangesNotificationHandlers

        protected override async void OnBack()
        {
            // Changes are accepted on the presentation before the base back navigation runs.
            await this.TypedPresentation.AcceptChangesAsync();

            base.OnBack();
        }

        protected override async Task OnSubmitResultAsync(NotificationSubmitMessage submitMessage)
        {
            await base.OnSubmitResultAsync(submitMessage);

            // Only a plain success carries a message to the main screen; every other path shows
            // none there.
            string message = string.Empty;
            bool shouldCloseExecutionProcess = true;

            // Both error cases and a plain success jump to default via goto, where the
            // shouldCloseExecutionProcess flag decides whether to go to main. The linked-shipment
            // and post-check-list results navigate elsewhere and return early. Any other result
            // falls into default and goes to main with an empty message.
            switch (submitMessage.Result)
            {
                case SubmitResultEnum.SubmitSuccess:
                    message = submitMessage.Message;
                    goto default;
                // When files are missing, or the finish fails with no message of its own, the error
                // is shown and the user stays on this screen instead of returning to main.
                case SubmitResultEnum.SubmitErrorMissingFiles:
                    await OnSubmiteErrorMissingFilesAsync(submitMessage.Message);
                    shouldCloseExecutionProcess = false;
                    goto default;
                case SubmitResultEnum.SubmitErrorWithNoMessage:
                    await this.PublishErrorNotificationAsync(TextSource.GetText("Common_UnableToSubmit"), NotificationModeEnum.Default, "DEFAULT");
                    shouldCloseExecutionProcess = false;
                    goto default;
                case SubmitResultEnum.SubmitSuccess_ItemFinalized_LinkedAcceptShipment:
                    await this.NavigateAsync<ServicesConfirmationViewModel, ServicesConfirmationParameters>(new ServicesConfirmationParameters() { Mode = this.Mode });
                    return;
                case SubmitResultEnum.SubmitSuccess_PostCheckListRequired:
                    var executionPostCheckListParameters = new PostCheckListParameters() { Mode = this.Mode };
                    await this.NavigateAsync<PostCheckListViewModel, PostCheckListParameters>(executionPostCheckListParameters);
                    return;
                default:
                    if (shouldCloseExecutionProcess)
                    {
                        var mainParameters = new MainParameters() { NavigationParameters = new MainViewModelNavigationParameters() { Mode = this.Mode, MessageToShow = message } };
                        await this.NavigateAsync<MainViewModel, MainParameters>(mainParameters);
                    }
                    break;
            }
        }

        protected override Task<string> GetOptionIdForAnalyticsAsync(string selectedOption)
        {
            // When advance acts as accept, with no post check list, it is reported as a confirm,
            // which matches its accept icon.
            if (selectedOption == "MENUITEMID_ADVANCE" && !this.ExecutionHasPostCheckList)
                return Task.FromResult("MENUITEMID_CONFIRM");

            return base.GetOptionIdForAnalyticsAsync(selectedOption);
        }
    }
}
