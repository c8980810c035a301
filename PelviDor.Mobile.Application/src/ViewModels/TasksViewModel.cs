/*
 * Shows tasks, notes and observations as one page per subset of the Tasks presentation. Prepare
 * stores the message type to open on; InitializeRelayAsync builds a TaskTypeViewModel for each
 * subset and selects the page whose key matches that type. The context menu offers adding a task,
 * which opens TaskNewViewModel with the current page key, and advancing the selected task, which
 * opens TaskChangeStateViewModel. Once the view is shown, overdue notifications update every page,
 * and change notifications rerun initialization and mark the current page as read.
 */
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Application.ViewModels.Relay;
using PelviDor.Mobile.Business.Entities.Messaging;
using PelviDor.Mobile.Business.Logic.Notifications;
using PelviDor.Mobile.Library.Extensions;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using PelviDor.Mobile.Resources.Local.SQLiteDB;
using JalvaNex.Libraries.Core.Services.ApplicationContext;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using JalvaNex.Libraries.Core.Services.Navigation;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Notification.Core;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Question;
using MvvmCross.Presenters.Attributes;
using MvvmCross.ViewModels;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Application.ViewModels
{
    /// <summary>
    /// Pantalla de tareas, notas y observaciones
    /// </summary>
    public class TasksViewModel : RelayViewModel<TasksViewModel>, IMvxViewModel<TasksParameters>
    {
        #region --- Properties ---
        
        /// <summary>
        /// Null when there is no page or the current page is not a TaskTypeViewModel, which also
        /// makes HasTaskSelected false.
        /// </summary>
        protected TaskTypeViewModel TaskCurrentPage
            => CurrentPage as TaskTypeViewModel;

        /// <summary>
        /// Task has beeen selected to advance it's state.
        /// </summary>
        public bool HasTaskSelected
            => TaskCurrentPage?.SelectedTask != null;
		
        /// <summary>
        /// View has some promoted actions. This properties enable or disable the promoted actions banner in Desktop mode.
        /// </summary>
        public override bool HasPromotedAction => false;

        #endregion

        #region --- Constructors ---

        public TasksViewModel(IServicesFacade servicesFacade) : base(servicesFacade) { }

        #endregion

        #region IMvxViewModel implementation

        /// <summary>
        /// Prepara el parámetro para la navegación en función del tipo de mensaje.
        /// </summary>
        /// <param name="parameter">Parámetro de navegación.</param>
        public void Prepare(TasksParameters parameter)
        {
            // TaskNewViewModel passes either Message or TaskPending here after a submit.
            InitMessageType = parameter.MessageType;
        }

        #endregion

        #region --- Base Overrides ---


        public override async Task Initialize()
        {
            await base.Initialize();
        }

        protected override async Task OnViewShownAsync()
        {
            await base.OnViewShownAsync();

            // Subscribed on each showing rather than in Initialize, so the handlers are tied to
            // the visible view.
            SubscribeEvent<NotificationTasksAreOverdueMessage>(OnTasksOverdueAsync);
            SubscribeEvent<NotificationTasksChangedMessage>(OnTasksChangedAsync);

        }

        protected override SubscriptionToken SubscribeNotificationMessagesDownloadedMessage()
        {
            // Scoped to the Tasks context, so message changes from other contexts are not received
            // here.
            return NotificationManager.Subscribe<NotificationMessagesChangedMessage>(OnMessagesDownloadedAsync, PresentationContainer.Tasks.Context);
        }

        protected override async Task InitializeRelayAsync(MessageTypeEnum messageType)
        {
            await PresentationContainer.Tasks.InitializeAsync();

            // Page models are built before switching to the main thread; only the collection swap
            // and page selection run there.
            var subsets = new List<TaskTypeViewModel>();
            foreach (var subset in PresentationContainer.Tasks.Subsets)
            {
                subsets.Add(new TaskTypeViewModel(this, subset));
            }


            InvokeOnMainThread(() =>
            {
                // A reload (the tasks changed) replaces the pages.
                RelaySubsets.Clear();
                RelaySubsets.SafeAddRange(subsets);
                // When no subset key matches, CurrentPage becomes null and CurrentPageIndex is set
                // to -1.
                CurrentPage = RelaySubsets.FirstOrDefault(s => s.Presentation.Key == messageType);

                // Options are refreshed after the new page is chosen, so Advance reflects that
                // page's selection.
                UpdateAvailableContextualOptionsAsync(ContextualMenuTypeEnum.Implicit);
                CurrentPageIndex = RelaySubsets.IndexOf(CurrentPage);
            });
           
        }

        #endregion

        #region --- IOptionsVMBase override ---


        protected override IList<IOption> CreateProvidedContextCommands()
        {
            var optionList = base.CreateProvidedContextCommands();
            optionList.Add(new OptionExtended(Constants.OPTIONBASE_ADDTASK, TextSource.GetText(Constants.OPTIONBASE_ADDTASK.ResourceKey), ProcessOptionCommand));
            optionList.Add(new OptionExtended(Constants.OPTIONBASE_ACCEPTALL, TextSource.GetText(Constants.OPTIONBASE_ACCEPTALL.ResourceKey), ProcessOptionCommand, false));
            optionList.Add(OPTION_ADVANCE);
            return optionList;
        }

        public override void UpdateAvailableContextCommands()
        {
            base.UpdateAvailableContextCommands();

            AvailableContextCommands.SafeUpdateOption(Constants.MENUITEMID_ADVANCE, o =>
            {
                // Advance needs a selected task on the current page and the options menu closed.
                o.IsActive = !IsMenuOptionsVisible && HasTaskSelected;
            });
        }

        public override async Task<bool> ProcessOptionAsync(string selectedOption)
        {
            switch (selectedOption)
            {
                case Constants.MENUITEMID_ADVANCE:
                    // With no selected task nothing navigates, but the option still reaches the
                    // base handler.
                    if (TaskCurrentPage?.SelectedTask == null) break;

                    await NavigateAsync<TaskChangeStateViewModel, TaskChangeStateParameters>(new TaskChangeStateParameters
                    {
                        Type = CurrentPage.Presentation.Key,
                        TaskId = TaskCurrentPage.SelectedTask.UID
                    });
                    break;

                case Constants.MENUITEMID_ADDTASK:
                    if (CurrentPage != null)
                    {
                                            await NavigateAsync<TaskNewViewModel, TaskNewParameters>(new TaskNewParameters
                      {
                        Type = CurrentPage.Presentation.Key
                      });
                    }
                    break;

            }

            // Every option, including Advance and Add, is also passed to the base handler after
            // the switch.
            return await base.ProcessOptionAsync(selectedOption);
        }


        #endregion

        #region --- Actions Exectution ---

        /// <summary>
        /// Acción de retorno a la página anterior.
        /// </summary>
        protected override async void OnBack()
        {
            await AnalyticsManager.ToolbarItemAsync(this, "Back", await GetViewNameForAnalyticsAsync(), await GetHintForAnalyticsAsync());

            // Back asks no confirmation; it logs the toolbar action and goes to the main screen.
            OnGoToMain();
        }

        #endregion

        #region --- Handler ---

        private async Task OnTasksOverdueAsync(NotificationTasksAreOverdueMessage msg)
        {
            // Each page receives the same overdue list and updates its own relays.
            foreach (var sets in RelaySubsets)
            {
                await sets.UpdateOverdueRelaysAsync(msg.OverdueTasks);
            }
        }

        private async Task OnTasksChangedAsync(NotificationTasksChangedMessage msg)
        {
            // Reloads under the busy indicator; Initialize rebuilds the pages, after which the
            // current page is marked as read and its list refreshed.
            await this.DoWorkAsync(async () =>
            {
                await Initialize();
                // When CurrentPage is null, there is no page to mark as read.
                if (CurrentPage != null) await CurrentPage.MarkAllAsReadAsync();
                CurrentPage?.UpdateSubsetList();
            }, TextSource.GetText(I18N.Message_Busy_Loading));
        }

        #endregion

    }
}
