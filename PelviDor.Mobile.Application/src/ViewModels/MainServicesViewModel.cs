/*
 * Shows the main screen's service lists as tabs, one MainItemFilteredListViewModel per profile
 * list definition, and coordinates selection, filters and visible fields with the owning
 * MainViewModel. UpdateAvailableViewListsAsync builds the tabs off the main thread, ordered by
 * ListOrder and with each list's field settings trimmed to the current culture. It then swaps them
 * into ServiceTypes on the main thread and picks the current tab. Two notions of the active tab
 * coexist: CurrentServiceType, which is assigned directly and logged as a page switch, and
 * SelectedServiceTypeIndex, which SelectedServiceType reads and which the filter and visible-field
 * methods act on. Busy state is mirrored to the parent, and the viewed tab index is stored through
 * the configuration loader so SetCurrentPage can restore it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Windows.Input;
using MvvmCross.Commands;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Configuration;
using PelviDor.Mobile.Application.ViewModels.Main;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Libraries.Interfaces.Device;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Busines.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.ServiceLists;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.Operation.Services.Lists;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Application.Core.Services;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Libraries.Core.Attributes;
using PelviDor.Mobile.Business.Entities.Common;

namespace PelviDor.Mobile.Application.ViewModels
{
    /// <summary>
    /// Child of MainViewModel that uses the parent's context commands, busy indicator and promoted
    /// action rather than managing its own.
    /// </summary>
    public class MainServicesViewModel : PelviDorViewModel
    {
        #region Members

        /// <summary>
        /// Owner view model; context commands, the promoted action and start/finish work calls are
        /// forwarded to it.
        /// </summary>
        private readonly MainViewModel _parent;
        private bool _hasServices;
        private bool _hasNoServices;
        /// <summary>
        /// Index read by SelectedServiceType; it is reset to 0 after each rebuild, while
        /// SetCurrentPage and ForceServicesAsync change only CurrentServiceType, so the two can
        /// refer to different tabs.
        /// </summary>
        private int _selectedServiceTypeIndex;
        private MainItemFilteredListViewModel _currentServiceType;
        /// <summary>
        /// Starts as an empty collection so Count, IndexOf and foreach work before the first load.
        /// </summary>
        private ObservableCollection<MainItemFilteredListViewModel> _serviceTypes = new ObservableCollection<MainItemFilteredListViewModel>();
        private bool _canMultiSelect;

        private readonly ICommand _pageSelectedCommand;
        private readonly ICommand _filterServicesCommand;
        private readonly ICommand _showAllServicesCommand;
        private readonly ICommand _confirmServicesVisibleFieldsCommand;
        private readonly ICommand _cancelServicesVisibleFieldsCommand;

        public string Culture { get; set; }
        public override bool SubscribeInvalidTerminalNotification { get { return false; } }

        #endregion

        #region Builders

        /// <summary>
        /// Commands are created before the context commands are wired. HasServices and
        /// HasNoServices start as true and false until the first rebuild recomputes them.
        /// </summary>
        public MainServicesViewModel(MainViewModel parent, InitializeModeEnum mode, IConfigurationServiceLoader configurationServiceLoader, IServicesFacade servicesFacade)
            : base(servicesFacade)
        {
            ConfigurationServiceLoader = configurationServiceLoader;
            _parent = parent;
            _pageSelectedCommand = new MvxCommand<int>(OnPageSelected);

            _filterServicesCommand = new MvxCommand(OnFilterServices);
            _showAllServicesCommand = new MvxCommand(OnShowAllServices);
            _confirmServicesVisibleFieldsCommand = new MvxCommand(OnConfirmServiceVisibleFields);
            _cancelServicesVisibleFieldsCommand = new MvxCommand(OnCancelServiceVisibleFields);

            Mode = mode;
            CanMultiSelect = true;
            HasServices = true;
            HasNoServices = false;

            CreateAvailableContextCommands();
            // UpdateAvailableContextCommands is async void, so the constructor returns before the
            // parent finishes updating its context options.
            UpdateAvailableContextCommands();
        }

        #endregion

        #region Properties

        public IConfigurationServiceLoader ConfigurationServiceLoader { get; }

        public MainViewModel Parent
        {
            get { return _parent; }
        }

        [PropagateCollectionChange]
        public ObservableCollection<MainItemFilteredListViewModel> ServiceTypes
        {
            get { return _serviceTypes; }
            // The collection is replaced wholesale on each rebuild rather than edited in place, so
            // bindings see a property change for ServiceTypes.
            private set
            {
                if (_serviceTypes != value)
                {
                    _serviceTypes = value;
                    RaisePropertyChanged(() => ServiceTypes);
                }
            }
        }

        public bool HasServices
        {
            get { return _hasServices; }
            set
            {
                if (_hasServices != value)
                {
                    _hasServices = value;
                    RaisePropertyChanged(() => HasServices);
                }
            }
        }

        public bool HasNoServices
        {
            get { return _hasNoServices; }
            set
            {
                if (_hasNoServices != value)
                {
                    _hasNoServices = value;
                    RaisePropertyChanged(() => HasNoServices);
                }
            }
        }

        public MainItemFilteredListViewModel SelectedServiceType
        {
            get
            {
                // Both bounds are checked, so a stale index gives null instead of throwing: index
                // 3 with two tabs returns null, and callers must null-check.
                if (SelectedServiceTypeIndex >= 0 && ServiceTypes.Count > SelectedServiceTypeIndex)
                {
                    return ServiceTypes[SelectedServiceTypeIndex];
                }
                
                return null;
            }
        }

        public int SelectedServiceTypeIndex
        {
            get { return _selectedServiceTypeIndex; }
            set
            {
                if (_selectedServiceTypeIndex != value)
                {
                    _selectedServiceTypeIndex = value;
                    RaisePropertyChanged(() => SelectedServiceTypeIndex);
                }
            }
        }

        public MainItemFilteredListViewModel CurrentServiceType
        {
            get { return _currentServiceType; }
            set
            {
                // Reference comparison: assigning the tab that is already current neither raises a
                // change nor logs a page switch.
                if (_currentServiceType != value)
                {
                    _currentServiceType = value;
                    RaisePropertyChanged(() => CurrentServiceType);
                    LogChangePageAsync();
                }
            }
        }

        /// <summary>
        /// Never null, because CurrentSelectedServices always returns a list; with no tab or no
        /// selection the result is empty.
        /// </summary>
        public IList<string> CurrentSelectedServicesId => CurrentSelectedServices.Select(s => s.Id).ToList();

        public IList<IServicePresentation> CurrentSelectedServices {
            get
            {
                IList<IServicePresentation> selectedServices = new List<IServicePresentation>();
                // Comparing with true treats a missing tab, a null selection and an empty
                // selection alike, leaving the empty list; otherwise the selection is copied into
                // a new list.
                if (CurrentServiceType?.SelectedServices?.Any() == true)
                {
                    selectedServices = CurrentServiceType.SelectedServices.ToList();
                }
                return selectedServices;
            }
        }

        /// <summary>
        /// Null when there is no current tab or that tab has no last selected service.
        /// </summary>
        public string CurrentLastSelectedServiceId => CurrentServiceType?.LastSelectedService?.Id;

        [DependsOn(nameof(CurrentServiceType))]
        public override string PageTitle => $"{CurrentServiceType?.PageTitle}";

        public bool CanMultiSelect
        {
            get { return _canMultiSelect; }
            set
            {
                if (_canMultiSelect != value)
                {
                    _canMultiSelect = value;
                    RaisePropertyChanged(() => CanMultiSelect);
                }
            }
        }

        public ICommand PageSelectedCommand { get { return _pageSelectedCommand; } }

        public ICommand FilterServicesCommand { get { return _filterServicesCommand; } }

        public ICommand ShowAllServicesCommand { get { return _showAllServicesCommand; } }

        public ICommand ConfirmServicesVisibleFieldsCommand { get { return _confirmServicesVisibleFieldsCommand; } }

        public ICommand CancelServicesVisibleFieldsCommand { get { return _cancelServicesVisibleFieldsCommand; } }
        #endregion

        #region Public Methods

        /// <summary>
        /// The culture is cached here for the visible-field methods; the rebuild reads it again on
        /// its own.
        /// </summary>
        public async Task InitializeAsync(IDictionary<string, string> selectedServices, string lastSelectedServiceId, InitializeModeEnum mode, BarcodeReadTypeEnum barcodeReadType)
        {
            Mode = mode;
            BarcodeReadType = barcodeReadType;
            Culture = await ServicesFacade.GeneralConfiguration.GetCurrentCultureAsync();
            await UpdateAvailableViewListsAsync(selectedServices, lastSelectedServiceId);
        }

        /// <summary>
        /// Both flags come from the same check, so they always hold opposite values.
        /// </summary>
        public void RaiseExistServicesProperties()
        {
            HasServices = ServiceTypes.SafeAny();
            HasNoServices = !ServiceTypes.SafeAny();
        }

        public override void CreateAvailableContextCommands()
        {
            AvailableContextCommands = Parent.AvailableContextCommands;
        }

        /// <summary>
        /// Returns no task, so callers cannot await the parent's update.
        /// </summary>
        public override async void UpdateAvailableContextCommands()
        {
            await Parent.UpdateContextOptions();
        }

        public Task UpdateAvailableViewListsAsync(IDictionary<string, string> selectedServices, string lastSelectedServiceId = null)
        {
            // DoWorkAsync shows the loading message while the build runs on a thread-pool task;
            // exceptions are caught inside, so the returned task completes normally even when
            // loading fails.
            return DoWorkAsync(() => Task.Run(async () =>
            {
                try
                {
                    var tempItems = new List<MainItemFilteredListViewModel>();

                    // The limit is read once and shared by every tab built in this pass.
                    var maxAllowedServices = await GetMaxServicesSelectedAsync();

                    var culture = await ServicesFacade.GeneralConfiguration.GetCurrentCultureAsync();

                    var profileDefinitions = await AllServiceListsDefinitions.GetProfileDefinitionsAsync();
                    // Tabs follow ListOrder; OrderBy is stable, so definitions with equal
                    // ListOrder keep the order the profile returned them in.
                    foreach (var listDefinition in profileDefinitions.OrderBy(s => s.ListOrder))
                    {
                        var config = listDefinition.GetServiceListFieldsConfig();
                        if (config?.Settings != null)
                        {
                            // Settings are sorted by Order and written back to the config that is
                            // passed to the tab below.
                            config.Settings = config.Settings.OrderBy(a => a.Order).ToList();
                        }

                        if (config?.Settings != null)
                        {
                            foreach (var item in config.Settings)
                            {
                                // Only entries whose key contains the culture string, as an
                                // ordinal substring, are kept: with culture "es", a key "es-ES"
                                // stays and "en-US" is dropped.
                                var search = item.ControlSearchHint.Where(a => a.Key.Contains(culture));
                                item.ControlSearchHint = new List<KeyValuePair<string, string>>(search);
                            }

                            foreach (var item in config.Settings)
                            {
                                var search = item.DisplayFormat.Where(a => a.Key.Contains(culture));
                                item.DisplayFormat = new List<KeyValuePair<string, string>>(search);
                            }
                        }

                        // This runs once per definition and acts on SelectedServiceType, which
                        // still refers to the previous ServiceTypes because the new list is only
                        // assigned on the main thread afterwards.
                        await LoadVariableFiltersFromVisibleFieldsAsync();

                        tempItems.Add(new MainItemFilteredListViewModel(this, listDefinition, maxAllowedServices, GeneralConfiguration, config, selectedServices, lastSelectedServiceId, culture));
                    }

                    // The bound collection and the selection properties are changed on the main
                    // thread, while the work above runs off it.
                    InvokeOnMainThread(() =>
                    {
                        ServiceTypes = new ObservableCollection<MainItemFilteredListViewModel>(tempItems);
                        // CurrentServiceType is set before the index is reset to 0. Its setter
                        // logs the page switch, which reads ListDefinition when a tab is set.
                        // With an empty list, FirstOrDefault gives null, and no page switch is
                        // logged.
                        CurrentServiceType = ServiceTypes.FirstOrDefault();
                        // Called after the new list is in place, so the flags reflect the rebuilt
                        // tabs.
                        RaiseExistServicesProperties();
                        // Raises a change only when the index was not already 0.
                        SelectedServiceTypeIndex = 0;
                    });
                }
                catch (Exception e)
                {
                    // Errors are logged and not rethrown; the earlier ServiceTypes stay in place
                    // because the swap above never ran.
                    await LoggingManager.Instance.ErrorAsync(e);
                }
                
            }), TextSource.GetText("Message_Busy_Loading"));
        }

        /// <summary>
        /// Restores the stored tab index, or falls back to the first tab when the stored index is
        /// past the end: a stored 4 with three tabs selects the first tab, and an empty list gives
        /// null.
        /// </summary>
        public async Task SetCurrentPage()
        {
            try
            {
                var target = ServiceTypes.SafeFirstOrDefault();
                var lastSelected = await ConfigurationServiceLoader.GetLastCurrentMainPageRecordAsync();
                if (ServiceTypes.Count > lastSelected)
                {
                    target = ServiceTypes[lastSelected];
                }
                CurrentServiceType = target;
                // Filters are loaded for SelectedServiceType, the tab at SelectedServiceTypeIndex,
                // which may differ from the tab just made current.
                await LoadVariableFiltersFromVisibleFieldsAsync();
            }
            catch (Exception e)
            {
                await LoggingManager.Instance.ErrorAsync(e);
            }
        }

        public async Task PersistLastSelectedServiceTypeAsync()
        {
            // Stores 0 when there is no list or no current tab; IndexOf gives -1, which is then
            // stored, if the current tab is not in ServiceTypes.
            int index = 0;
            if (ServiceTypes != null && CurrentServiceType != null)
            {
                index = ServiceTypes.IndexOf(CurrentServiceType);
            }
            var service = await GetConfigServiceAsync();
            await service.SetLastCurrentPageMainRecord(index);
        }

        public async Task ForceServicesAsync(string listId)
        {
            // If no list matches listId, IndexOf(null) gives -1 and nothing is changed. The match
            // ignores case.
            int serviceIndex = ServiceTypes.IndexOf(ServiceTypes.FirstOrDefault(i => i.ListDefinition.Id.Equals(listId, StringComparison.OrdinalIgnoreCase)));
            if (serviceIndex < 0)
            {
                return;
            }
            // The tab is made current before the message is published, so receivers see the new
            // CurrentServiceType, and the index is stored last.
            CurrentServiceType = ServiceTypes[serviceIndex];
            await NotificationManager.DelayedPublishAsync(new NotificationForceServicesMessage(this, serviceIndex));
            await ConfigurationServiceLoader.SetLastCurrentPageMainRecordAsync(serviceIndex);
        }

        /// <summary>
        /// Every page change clears the filter, even for an out-of-range index; the parent's
        /// promoted action is refreshed only for a valid index. The task from DoWorkAsync is not
        /// awaited.
        /// </summary>
        public void OnPageSelected(int pageIndex)
        {
            DoWorkAsync(async () =>
            {
                ClearFilter();
                if (pageIndex >= 0 && ServiceTypes.Count > pageIndex)
                {
                    await Parent.UpdatePromotedActionAsync();
                }
            });
        }
        #endregion

        #region Delegates

        [DependsOn(nameof(CurrentServiceType))]
        private Task OnSelectedServiceTypeIndexChanged()
        {
            return DoWorkAsync(async () =>
            {
                if (CurrentServiceType != null)
                {
                    await CurrentServiceType.ResetSelectedServicesAsync();
                    await LoadVariableFiltersFromVisibleFieldsAsync();
                }
            });
        }

        private void OnCancelServiceVisibleFields()
        {
        }

        private async void OnConfirmServiceVisibleFields()
        {
            // When SelectedServiceType is null, a completed task is awaited instead.
            await (SelectedServiceType?.SetVisibleFieldsAsync() ?? Task.CompletedTask);
        }

        /// <summary>
        /// Required for single selection mode to restore visible fields on widgets.
        /// </summary>
        public async Task RefreshVisibleFieldsSelectionPropertiesAsync()
        {
            // The culture is fetched lazily when InitializeAsync has not cached it yet.
            if (string.IsNullOrEmpty(Culture))
            {
                Culture = await ServicesFacade.GeneralConfiguration.GetCurrentCultureAsync();
            }

            if (SelectedServiceType != null)
            {
                await SelectedServiceType?.RefreshVisibleFieldsSelectionPropertiesAsync(Culture);
            }
        }

        /// <summary>
        /// Uses the same lazy culture lookup and targets the tab at SelectedServiceTypeIndex;
        /// without one it does nothing.
        /// </summary>
        public async Task LoadVariableFiltersFromVisibleFieldsAsync()
        {
            if (string.IsNullOrEmpty(Culture))
            {
                Culture = await ServicesFacade.GeneralConfiguration.GetCurrentCultureAsync();
            }

            if (SelectedServiceType != null)
            {
                await SelectedServiceType?.LoadVariableFiltersFromVisibleFieldsAsync(Culture);
            }
        }

        public void UpdateAllLists()
        {
            // Raises a change under the name UpdateServices, which is not a property of this
            // class, so only listeners that watch that name react.
            RaisePropertyChanged("UpdateServices");
        }

        /// <summary>
        /// Each tab receives the same overdue list and applies it to its own services.
        /// </summary>
        public void UpdateOverdueServices(IEnumerable<ServiceEntity> overdueServices)
        {
            foreach (var mainItem in ServiceTypes)
            {
                mainItem.UpdateOverdueServices(overdueServices);
            }
        }

        public void PropagateItemRead(string itemId)
        {
            foreach (var mainItem in ServiceTypes)
            {
                // Every tab except the current one marks the item as read locally.
                if (mainItem != CurrentServiceType)
                {
                    mainItem.MarkItemAsReadLocal(itemId);
                }
            }
        }
        #endregion
        #region Methods

        public override async Task ToggleBarcodeReadTypeAsync(bool publishInfoNotification = true)
        {
            // The base is always called with false, so no info notification is published whatever
            // the caller passes; the context commands are refreshed after the toggle.
            await base.ToggleBarcodeReadTypeAsync(false);
            await UpdateAvailableContextCommandsAsync();
        }

        public override void StartWork(string message, bool isSilent = false)
        {
            // Forwarding to the parent lets its busy indicator show while this view model works;
            // FinishWork mirrors this.
            base.StartWork(message, isSilent);
            Parent.StartWork(message, isSilent);
        }

        public override void FinishWork(bool isSilent = false)
        {
            base.FinishWork(isSilent);
            Parent.FinishWork(isSilent);
        }

        public Task<int> GetMaxServicesSelectedAsync()
        {
            // Reads the configured limit of services that can be checked in selection mode,
            // passing 180 to GetParameterAsync together with the key.
            return GetParameterAsync(ParametersEnum.P20_MaximumNumberServicessCheckUncheckSelectionMode, 180);
        }
        
		private Task LogChangePageAsync()
		{
			// Nothing is logged if CurrentServiceType is null. The returned task is not awaited by the
			// setter, so failures are not observed there.
			if (CurrentServiceType == null)
			{
				return Task.CompletedTask;
			}
			return AnalyticsManager.ViewSwitchedAsync(Parent, CurrentServiceType.ListDefinition.AnalyticsId);
		}

        /// <summary>
        /// Wraps the single number in a list for the shared mark-as-read call; failures are logged
        /// with the number and not rethrown.
        /// </summary>
        public async Task MarkAsReadAsync(string serviceNumber)
        {
            try
            {
                var allService = await AllServices.Instance;
                await allService.MarkAsReadAsync(new List<string> { serviceNumber });
            }
            catch (Exception ex)
            {
                await LoggingManager.Instance.ErrorAsync($"MainPresentation.MarkAsRead: {serviceNumber}", ex);
            }
        }

        /// <summary>
        /// Same as the single-item overload for a batch; errors are logged without the numbers.
        /// </summary>
        public async Task MarkAsReadAsync(IEnumerable<string> serviceNumbers)
        {
            try
            {
                var allService = await AllServices.Instance;
                await allService.MarkAsReadAsync(serviceNumbers);
            }
            catch (Exception ex)
            {
                await LoggingManager.Instance.ErrorAsync("MainPresentation.MarkAsRead", ex);
            }
        }

        private void OnFilterServices()
        {
            // Does nothing when there is no current tab.
            CurrentServiceType?.ApplyServicesFilter();
        }

        private void OnShowAllServices()
        {
            ClearFilter();
        }

        /// <summary>
        /// Blanks the service-number filter and every filter value on SelectedServiceType, then
        /// clears the filter of CurrentServiceType; the whole step is skipped when
        /// SelectedServiceType is null.
        /// </summary>
        public void ClearFilter()
        {
            if (SelectedServiceType != null)
            {
                SelectedServiceType.FilterServiceNumberValue = string.Empty;
                SelectedServiceType?.Filters.SafeForEach(a=> a.Value = string.Empty);
                CurrentServiceType?.ClearServicesFilter();
            }
        }

        #endregion

    }
}
