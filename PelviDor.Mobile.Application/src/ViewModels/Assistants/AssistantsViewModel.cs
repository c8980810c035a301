/*
 * Base view model for assistant checklist screens. On initialization it prepares the presentation,
 * then loads the current execution's instructions for the screen named by AssistantScreen,
 * wrapping each one in a CheckListItemModel that points back here. When an item's selection
 * changes, IsSelectedChangedAsync saves the selection of the whole list to the execution and
 * refreshes the context commands. An item's add-incident action goes through AddIncidentCommand,
 * which looks up the state matching the item's G3Code and opens the anomaly screen. All execution
 * data comes from the shared CurrentExecution singleton.
 */
using JalvaNex.Libraries.Core.Services.Navigation;
using JalvaNex.Plugins.Notification.Messages;
using PelviDor.Mobile.Application.Core.Models.Anomalies;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.Core.ViewModels.Anomalies;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Business.Entities.Operation.Assistants;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Logic.Operation.Assistants;
using PelviDor.Mobile.Presentation.Logic.Common.Assistants;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Localization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace PelviDor.Mobile.Application.ViewModels.Assistants
{
    public abstract class AssistantsViewModel : PelviDorViewModel, IAssistantsViewModel, IExecutionViewModel
    {
        protected CurrentExecution OngoingExecution => CurrentExecution.Instance;
        public abstract ScreenEnum AssistantScreen { get; }
        public AssistantLogic CurrentAssistant => OngoingExecution.Assistant;

        /// <summary>
        /// True when the list is null or empty, or when no item is left unselected.
        /// </summary>
        public bool AllCheckItemsSelected =>
            CheckListItems == null || !CheckListItems.Any(i => !i.IsSelected);

        private ObservableCollection<CheckListItemModel> _checkListItems;

        public ObservableCollection<CheckListItemModel> CheckListItems
        {
            get => _checkListItems;
            set
            {
                // This compares references, so assigning a new collection raises the notification.
                // Changes made inside the same collection never pass through here.
                if(_checkListItems != value)
                {
                    _checkListItems = value;
                    RaisePropertyChanged(() => CheckListItems);
                }
            }
        }

        private readonly ICommand _addIncidentCommand;

        public ICommand AddIncidentCommand => _addIncidentCommand;

        public AssistantsViewModel(IServicesFacade servicesFacade) : base(servicesFacade)
        {
            _addIncidentCommand = new MvxCommand<CheckListItemModel>(OnAddIncident);
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            // Presentation setup finishes before the checklist loads, and both steps run under the
            // busy indicator.
            await DoWorkAsync(async () =>
            {
                await InitializePresentationAsync();
                await LoadCheckListItemsAsync();

            }, TextSource.GetText("Message_Busy_Loading"), showNetworkIndicator: false);
        }

        protected virtual Task InitializePresentationAsync()
        {
            return Task.FromResult(true);
        }

        protected virtual async Task LoadCheckListItemsAsync()
        {
            var instructions = await GetCheckListItemsAsync();
            // The list is replaced as a whole, which raises the CheckListItems notification
            // through the setter.
            CheckListItems = new ObservableCollection<CheckListItemModel>(instructions.ToList());
        }

        protected virtual async Task<IEnumerable<CheckListItemModel>> GetCheckListItemsAsync()
        {
            var instructions = await 
                OngoingExecution.Assistant.GetInstructionsAsync(AssistantScreen);

            // The projection is lazy, and each enumeration builds new item models.
            // LoadCheckListItemsAsync enumerates it once into the collection.
            return instructions.Select(i => new CheckListItemModel(i, this));
        }

        /// <summary>
        /// An item without a G3Code gets an error notification instead of opening the anomaly
        /// screen.
        /// </summary>
        private async void OnAddIncident(CheckListItemModel item)
        {
            if (item != null && item.HasIncident)
            {
                await DoWorkAsync(() => DoAddIncidentAsync(item),
                    TextSource.GetText("Message_Busy_Loading"), showNetworkIndicator: false);
            }
            else
            {
                await NotificationManager.PublishErrorNotificationAsync(
                    TextSource.GetText(
                        "Message_Error_PreCheckList_NoIncident"
                    ),
                    NotificationModeEnum.Both,
                    "DEFAULT");
            }
        }

        protected virtual async Task DoAddIncidentAsync(CheckListItemModel item)
        {
            // These service numbers are joined with "|" for ServicesNumbers. For example, services
            // 101 and 102 give "101|102".
            var services = CurrentExecution.Instance.Execution.ServicesExecution.Values
                .Select(s => s.ServiceNumber)
                .ToList();

            var states = await Mvx.IoCProvider.Resolve<Libraries.Interfaces.Anomalies.IStatesList>().GetStatesAsync();
            var anomalyList = new List<Anomaly>();
            var anomaly = new Anomaly();
            // When no state has the item's G3Code, the anomaly screen still opens, with a blank
            // Anomaly that has no description or state.
            if (states.Any(s => s.G3Code == item.G3Code))
            {
                var anomalyState = states.First(s => s.G3Code == item.G3Code);
                

                if (anomalyState != null)
                {
                    anomaly.Description = anomalyState.Name;
                    anomaly.State = anomalyState;
                    anomalyList.Add(anomaly);
                }
            }
            
            await NavigateAsync<AnomalyViewModel, AnomalyParameters>(
                new AnomalyParameters
                {
                    ServicesNumbers = string.Join("|", services),
                    ServiceNumber = CurrentExecution.Instance.Execution.ParentServiceNumber,
                    CountVolumes =
                        CurrentExecution.Instance.GetTotalVolumesCount(),
                    Anomaly = anomaly,
                    AnomalyNavigationOrigin = AnomalyOrigin.CheckList,
                    IsDelivery = CurrentExecution.Instance.Execution.IsDeliveryType(),
                    InitialObservations = item.AnomalyObservations,
                    InitialObservationsStateParameterId = item.AnomalyObservationsStateParameterId
                });
        }
        /// <summary>
        /// This saves the selection of every item in the list, not only the changed one, then
        /// refreshes the available context commands to match.
        /// </summary>
        public virtual async Task IsSelectedChangedAsync(int id, bool isSelected)
        {
            await OngoingExecution.SetInstructionsSelectionAsync(
                CheckListItems.GetInstructions());
            await UpdateAvailableContextCommandsAsync();
        }
    }
}
