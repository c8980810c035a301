/*
 * Backs one filtered service list on the main screen: it loads the services for one list
 * definition, groups them, and exposes the groups, the current selection and the count labels to
 * the view. Loading runs on a background task, and the results are pushed to the bound properties
 * on the main thread. `_allGroupedServices` holds the last unfiltered load. `ApplyServicesFilter`
 * and `ClearServicesFilter` derive `GroupedServices` from it, so a filter can be removed without
 * reloading. The visible-field configuration is stored per user and list. It decides which fields
 * each service shows and which search filters appear.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using JalvaNex.Libraries.Core.Attributes;
using JalvaNex.Libraries.Core.Types;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Notification.Messages;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using MvvmCross.WeakSubscription;
using PelviDor.Mobile.Busines.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Configuration;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.ServiceLists;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Logic.Operation.Services.Lists;
using PelviDor.Mobile.Business.Logic.Operation.Services.Order;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.UserManagement;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Application.Core;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Views.Main;

namespace PelviDor.Mobile.Application.ViewModels.Main
{
    public class MainItemFilteredListViewModel : MainItemViewModel<MainServicesViewModel>
    {
        /// <summary>
        /// Weak subscription to the current `SelectedServices` collection; kept so it can be
        /// disposed when the collection is replaced.
        /// </summary>
        private MvxNotifyCollectionChangedEventSubscription _selectedServicesChangedToken;
        /// <summary>
        /// Last unfiltered grouping produced by `UpdateServicesList`; null until the first load
        /// finishes, which `ClearServicesFilter` checks for.
        /// </summary>
        private IEnumerable<GroupItem<IServicePresentation>> _allGroupedServices;
        private string _culture;
        protected ILoggedUser _loggedUser;
        private ObservableCollection<IServicePresentation> _selectedServices;
        protected ILoggedUser LoggedUser
        {
            get
            {
                // Resolved lazily from the IoC container on first access and cached in
                // `_loggedUser`.
                return _loggedUser ?? (_loggedUser = Mvx.IoCProvider.Resolve<ILoggedUser>());
            }
        }

        public ObservableCollection<IServicePresentation> SelectedServices
        {
            get { return _selectedServices; }
            set
            {
                if (_selectedServices != value)
                {
                    _selectedServices = value;

                    // The old collection's subscription is dropped before subscribing to the new
                    // one, so `OnSelectedServicesChanged` fires only for the collection currently
                    // exposed.
                    if (_selectedServicesChangedToken != null)
                    {
                        _selectedServicesChangedToken.Dispose();
                        _selectedServicesChangedToken = null;
                    }

                    _selectedServicesChangedToken =
                        _selectedServices.WeakSubscribe(
                            OnSelectedServicesChanged);

                    RaisePropertyChanged(() => SelectedServices);
                }
            }
        }

        public ObservableCollection<GroupItem<IServicePresentation>> GroupedServices
        {
            get { return _groupedServices; }
            set
            {
                if (_groupedServices != value)
                {
                    _groupedServices = value;
                    RaisePropertyChanged(() => GroupedServices);
                }
            }
        }

        public IEnumerable<IServicePresentation> ServicesFlatList
        {
            get
            {
                // Returns an empty sequence rather than flattening when there are no groups.
                if (GroupedServices.SafeCount() <= 0) return Enumerable.Empty<IServicePresentation>();
                return GroupedServices.SelectMany(g => g.ChildrenAsObservable);
            }
        }

        public IServicePresentation LastSelectedService
        {
            get
            {
                // Relies on the ordering built in `UpdateServicesList`, which places the
                // last-selected service at the end of the collection.
                return SelectedServices?.LastOrDefault();
            }
        }

        [DependsOn("Parent.CanMultiSelect")]
        public bool SingleSelection
        {
            get
            {
                // Recomputed whenever the parent's `CanMultiSelect` changes, through the
                // `DependsOn` attribute.
                return !Parent.CanMultiSelect;
            }
        }

        /// <summary>
        /// Totals for the currently displayed (possibly filtered) list; they are the denominators
        /// in the selected-services labels.
        /// </summary>
        public int ServicesCount { get; private set; }
        public int ServicesVolumesCount { get; private set; }

        protected string ServiceInfoTemplate
        {
            get
            {
                var result = string.Empty;

                // The checks are independent, so if several categories matched, the later one
                // would win; when none matches, the template stays empty.
                if (ListDefinition.DrawerGroup.Equals(ProfileParameterCategoryEnum.Services.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    result = TextSource.GetText("LabelTemplate_Item_AllServices_Main");
                }

                if (ListDefinition.DrawerGroup.Equals(ProfileParameterCategoryEnum.Delivery.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    result = TextSource.GetText("LabelTemplate_Item_Deliveries_Main");
                }

                if (ListDefinition.DrawerGroup.Equals(ProfileParameterCategoryEnum.PickUp.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    result = TextSource.GetText("LabelTemplate_Item_Pickings_Main");
                }
                return result;
            }
        }

        protected string ServiceVolumesInfoTemplate
        {
            get
            {
                return TextSource.GetText("LabelTemplate_Item_Volumes_Main");
            }
        }

        public string SelectedServicesInfo
        {
            get { return _selectedServicesInfo; }
            set
            {
                if (_selectedServicesInfo != value)
                {
                    _selectedServicesInfo = value;
                    RaisePropertyChanged(() => SelectedServicesInfo);
                }
            }
        }

        public string SelectedServicesVolumesInfo
        {
            get { return _selectedServicesVolumesInfo; }
            set
            {
                if (_selectedServicesVolumesInfo != value)
                {
                    _selectedServicesVolumesInfo = value;
                    RaisePropertyChanged(() => SelectedServicesVolumesInfo);
                }
            }
        }

        public bool HasUnreadServices => ServicesFlatList.SafeCount() != 0 && ServicesFlatList.Any(s => s.IsUnread);

        private int _maxAllowedServices;
        protected int MaxAllowedServices
        {
            get { return _maxAllowedServices; }
        }

        /// <summary>
        /// Guards `SelectedServices` so that `CanSelectItem` and `ResetSelectedServicesAsync` do
        /// not read and clear it at the same time; it allows one holder at a time.
        /// </summary>
        private SemaphoreSlim _servicesSemaphore = new SemaphoreSlim(1,1);
        /// <summary>
        /// Groups currently shown; replaced wholesale on load and filter rather than edited in
        /// place.
        /// </summary>
        private ObservableCollection<GroupItem<IServicePresentation>> _groupedServices = new ObservableCollection<GroupItem<IServicePresentation>>();
        private string _selectedServicesInfo;
        private string _selectedServicesVolumesInfo;
        private ServiceListFieldsConfig _serviceListFieldsConfigs;
        private ObservableCollection<ServiceListFieldsConfigSetting> _servicesVisibleFields;
        private ObservableCollection<ServiceListFieldsConfigSetting> _selectedServicesVisibleFields = new ObservableCollection<ServiceListFieldsConfigSetting>();
        private ObservableCollection<ServiceListFieldFilter> _filters;


        public ServiceListFieldsConfig ServiceListFieldsConfigs
        {
            get { return _serviceListFieldsConfigs; }
            set
            {
                if (_serviceListFieldsConfigs != value)
                {
                    _serviceListFieldsConfigs = value;
                    RaisePropertyChanged(() => ServiceListFieldsConfigs);
                }
            }
        }

        public ObservableCollection<ServiceListFieldsConfigSetting> ServicesVisibleFields
        {
            get { return _servicesVisibleFields; }
            set
            {
                if (_servicesVisibleFields != value)
                {
                    _servicesVisibleFields = value;
                    RaisePropertyChanged(() => ServicesVisibleFields);
                }
            }
        }

        public ObservableCollection<ServiceListFieldsConfigSetting> SelectedServicesVisibleFields
        {
            get { return _selectedServicesVisibleFields; }
            set
            {
                if (_selectedServicesVisibleFields != value)
                {
                    _selectedServicesVisibleFields = value;
                    RaisePropertyChanged(() => SelectedServicesVisibleFields);
                }
            }
        }

        public ObservableCollection<ServiceListFieldFilter> Filters
        {
            get { return _filters; }
            set
            {
                if (_filters != value)
                {
                    _filters = value;
                    RaisePropertyChanged(() => Filters);
                }
            }
        }

        /// <summary>
        /// Free-text filter matched against each service's `Info1`; the empty string means no
        /// number filter.
        /// </summary>
        private string _filterServiceNumberValue = string.Empty;
        public string FilterServiceNumberValue
        {
            get { return _filterServiceNumberValue; }
            set
            {
                if (_filterServiceNumberValue != value)
                {
                    _filterServiceNumberValue = value;
                    RaisePropertyChanged(() => FilterServiceNumberValue);
                }
            }
        }

        private readonly ICommand _selectItemCommand;
        public ICommand SelectItemCommand
        {
            get { return _selectItemCommand; }
        }

        private readonly ICommand _markItemAsReadCommand;
        public ICommand MarkItemAsReadCommand
        {
            get { return _markItemAsReadCommand; }
        }

        private readonly ICommand _googleNavigationCommand;
        public ICommand GoogleNavigationCommand
        {
            get { return _googleNavigationCommand; }
        }

        public MainItemFilteredListViewModel(MainServicesViewModel parent, ServiceListDefinition listDefinition, int maxAllowedServices,
            IGeneralConfiguration generalConfiguration, ServiceListFieldsConfig serviceListFieldsConfigs, IDictionary<string, string> selectedServices = null, string lastSelectedServiceId = null, string culture = "")
            : base(parent, generalConfiguration, listDefinition)
        {
            // `SelectedServices` must be assigned before `UpdateSelectedServicesInfo` runs,
            // because that method reads its count.
            _maxAllowedServices = maxAllowedServices;
            SelectedServices = new ObservableCollection<IServicePresentation>();
            ServiceListFieldsConfigs = serviceListFieldsConfigs;
            // Selection passes through `CanSelectItem`, which enforces the selection rules and the
            // `maxAllowedServices` limit.
            _selectItemCommand = new MvxCommand<IServicePresentation>(OnSelectItem, CanSelectItem);
            _markItemAsReadCommand = new MvxCommand<IServicePresentation>(OnMarkItemAsRead);
            _googleNavigationCommand = new MvxCommand<ServicesGroup>(OnGoogleNavigation);

            UpdateSelectedServicesInfo();
            // Starts the first asynchronous load; the passed selection is reapplied once the
            // services are available.
            UpdateServicesList(selectedServices, lastSelectedServiceId);
            _culture = culture;
        }

        [DependsOn("Parent.UpdateServices")]
        public void UpdateServicesList()
        {
            // Captures the current selection as Id to Barcode pairs plus the last-selected Id, so
            // a reload can restore both; `ToDictionary` throws if two selected services share an
            // Id.
            UpdateServicesList(SelectedServices?.ToDictionary(k => k.Id, v => v.Barcode), SelectedServices?.LastOrDefault()?.Id);
        }

        /// <summary>
        /// `selectedServices` maps service Id to barcode; matching services are reselected and
        /// their barcode restored, and `lastSelectedServiceId` decides which one ends up last.
        /// </summary>
        public void UpdateServicesList(IDictionary<string, string> selectedServices, string lastSelectedServiceId)
        {
            IEnumerable<IServicePresentation> allServices = null;

            async Task UpdateListAsync()
            {
                // Expanded or collapsed state is copied from the groups still on screen before
                // they are replaced, so a refresh does not collapse what the user opened.
                _allGroupedServices = await GetGroupedServicesPresentation();
                MergeGroupsExpandedState(_allGroupedServices);
                allServices = _allGroupedServices.SelectMany(s => s.ChildrenAsObservable);
                var initialSelectedServices = new List<IServicePresentation>();
                foreach (var item in allServices.Cast<ServicePresentation>())
                {
                    var selectedItem = selectedServices.SafeFirstOrDefault(s => s.Key == item.Id);
                    // `SafeFirstOrDefault` on a dictionary yields a default pair with a null Key
                    // when there is no match, which is how an unselected service is detected.
                    if (selectedItem.Key != null)
                    {
                        item.Barcode = selectedItem.Value;
                        if (item.Id == lastSelectedServiceId)
                            initialSelectedServices.Add(item);
                        else
                            initialSelectedServices.Insert(Math.Max(0, initialSelectedServices.Count - 1), item);
                    }
                }

                // Counts are computed here on the worker thread; only the assignments run on the
                // main thread.
                var servicesCount = allServices.Count();
                var servicesVolumesCount = allServices.Sum(s => s.Volumes);

                void UpdateServicesList()
                {
                    ServicesCount = servicesCount;
                    ServicesVolumesCount = servicesVolumesCount;
                    GroupedServices = new ObservableCollection<GroupItem<IServicePresentation>>(_allGroupedServices);
                    SelectedServices = new ObservableCollection<IServicePresentation>(initialSelectedServices);
                    // Context commands depend on the new selection, so they are refreshed after
                    // `SelectedServices` is replaced.
                    Parent.UpdateAvailableContextCommands();
                    UpdateSelectedServicesInfo();
                }

                // All bound properties change inside this main-thread callback, because the
                // surrounding code runs on a background task.
                InvokeOnMainThread(UpdateServicesList, true);
            }

            try
            {
                // The load is started and not awaited, so this method returns before the list is
                // populated.
                Task.Run(async () =>
                {
                    await DoWorkAsync(UpdateListAsync, null, true);
                    // After the load, additional info is computed for every service on another
                    // task without waiting, so the list can appear before that work finishes.
                    Task.Run(() =>
                    {
                        foreach (var item in allServices)
                        {
                            ((ServicePresentation)item).SetAditionalInfo();
                        }
                    });
                });
            }
            catch (Exception ex)
            {
                LoggingManager.Instance.ErrorAsync(ex);
            }
        }

        /// <summary>
        /// Returns an empty list when the definition matches no services. Otherwise each service is
        /// turned into a presentation that carries the user's visible fields, the current order
        /// type and the assignment setting, and the order manager does the grouping.
        /// </summary>
        private async Task<IEnumerable<GroupItem<IServicePresentation>>> GetGroupedServicesPresentation()
        {
            var groupedServicesPresentation = new List<GroupItem<IServicePresentation>>();
            var filteredServices = await GetFilteredServicesList();

            if (filteredServices.SafeCount() > 0)
            {
                var servicesSelectedFields = await GetVisibleFieldsAsync(false);
                var orderType = await ServicesOrderManager.GetCurrentOrderTypeAsync();
                AssignIncidentGroupInfo assignIncidentGroupBy = await GeneralConfiguration.GetCurrentAssignIncidentGroupByAsync();
                var listContainsServicesNotAssigned = Parent.AllServiceListsDefinitions.ListContainsServicesNotAssignedToUser(ListDefinition);
                var groupedServices = await ServicesOrderManager.GetGroupedServicesAsync(filteredServices, async (service) =>
                    await service.GetServicePresentation(servicesSelectedFields, orderType, await Parent.ServiceReturnTypesFactory.LoadAndGetInstanceAsync(), listContainsServicesNotAssigned), assignIncidentGroupBy);

                groupedServicesPresentation.AddRange(groupedServices);
            }

            return groupedServicesPresentation;
        }

        /// <summary>
        /// Refreshes the field-selection options: `ServicesVisibleFields` gets every hideable
        /// setting, and `SelectedServicesVisibleFields` gets the hideable ones currently visible.
        /// </summary>
        public async Task RefreshVisibleFieldsSelectionPropertiesAsync(string culture)
        {
            var selectedVisibleFields = await GetVisibleFieldsAsync(true);

            foreach (var item in selectedVisibleFields)
            {
                // Keeps only the hints whose key contains the culture string; this changes the
                // shared setting objects, so a later call with another culture sees only what
                // remains.
                var itemToAdd = item.ControlSearchHint.Where(a => a.Key.Contains(culture));
                item.ControlSearchHint = new List<KeyValuePair<string, string>>(itemToAdd);
            }

            ServicesVisibleFields = new ObservableCollection<ServiceListFieldsConfigSetting>(ServiceListFieldsConfigs.Settings.Where(a => a.AllowHide).ToList());

            List<ServiceListFieldsConfigSetting> selectedFields = new List<ServiceListFieldsConfigSetting>();

            foreach (var item in selectedVisibleFields)
            {
                selectedFields.Add(item);
            }

            SelectedServicesVisibleFields = new ObservableCollection<ServiceListFieldsConfigSetting>(selectedFields);
        }

        /// <summary>
        /// Visible fields come from the stored Id list for this user and list when one exists. With
        /// nothing stored, the fields marked `DisplayByDefault` are used, limited to hideable ones
        /// when `removeAllowHideServices` is true.
        /// </summary>
        public async Task<List<ServiceListFieldsConfigSetting>> GetVisibleFieldsAsync(bool removeAllowHideServices)
        {
            var visibleFieldsIds = await Parent.ConfigurationServiceLoader.GetServicesVisibleFieldsAsync(LoggedUser.User.Username, ListDefinition.Id);
            

            if (visibleFieldsIds == null)
            {
                if (removeAllowHideServices)
                {
                    return ServiceListFieldsConfigs.Settings.Where(a => a.DisplayByDefault && a.AllowHide).ToList();
                }

                return ServiceListFieldsConfigs.Settings.Where(a => a.DisplayByDefault).ToList();
            }
                

            // The result follows the order of `Settings`, not the order of the stored Ids.
            return ServiceListFieldsConfigs.Settings.Where(a => visibleFieldsIds.Contains(a.Id)).ToList();
        }

        /// <summary>
        /// Pushes the current visible-field set to every service in the unfiltered grouping, so
        /// services hidden by a filter are updated as well.
        /// </summary>
        public async Task ChangeVisibleFieldsAsync()
        {
            try
            {
                var selectedFields = await GetVisibleFieldsAsync(false);

                foreach (var servicesGroup in _allGroupedServices.SelectMany(s => s.ChildrenAsObservable))
                {
                    servicesGroup.SelectedServicesFields = selectedFields;
                }
            }
            catch (Exception ex)
            {
                await LoggingManager.Instance.ErrorAsync($"MainItemFilteredListViewModel.ChangeVisibleFieldsAsync", ex);
            }
        }

        /// <summary>
        /// Builds the displayed groups from `_allGroupedServices` by applying the number filter and
        /// then each non-empty field filter in turn, so every filter narrows the result of the
        /// previous one.
        /// </summary>
        public void ApplyServicesFilter()
        {
            DoWorkAsync(async () =>
            {
                // With no number text and every field filter empty, filtering becomes a restore of
                // the full list.
                if (FilterServiceNumberValue.IsNullOrEmpty() && Filters.SafeAll(a => string.IsNullOrEmpty(a.Value)))
                {
                    ClearServicesFilter();
                    return;
                }

                // New `ServicesGroup` objects are built so that filtering assigns `Children` on
                // them and leaves the `_allGroupedServices` groups for `ClearServicesFilter` to
                // restore.
                var filteredList = new List<ServicesGroup>(_allGroupedServices.Select(g => new ServicesGroup(g as ServicesGroup)));
                if (!FilterServiceNumberValue.IsNullOrEmpty())
                {

                    foreach (var g in filteredList)
                    {
                        // Case-insensitive substring match on `Info1`. Example: the filter "ab"
                        // keeps a service whose `Info1` is "XAB12".
                        g.Children = g.ChildrenAsObservable.Where(c => c.Info1.ToLower().SafeContains(FilterServiceNumberValue.ToLower(), false));
                    }
                }

                var filterEvaluator = Mvx.IoCProvider.Resolve<IServiceExpressionEvaluator>();
                var selectedServices = await GetVisibleFieldsAsync(false);

                foreach (var filter in Filters ?? Enumerable.Empty<ServiceListFieldFilter>())
                {
                    if (!string.IsNullOrEmpty(filter.Value))
                    {
                        // `First` requires every filter Id to exist in `Settings`; a filter
                        // without a matching setting throws here.
                        var filterExpression = ServiceListFieldsConfigs.Settings.First(a => a.Id == filter.Id).SearchFilters;

                        if (filterExpression != null)
                        {
                            foreach (var groups in filteredList)
                            {
                                var result = filterEvaluator.Filter(filterExpression, groups.ChildrenAsObservable, filter.Value);
                                // When evaluation fails, the group keeps its previous children, so
                                // that filter has no effect on the group.
                                if (result.Successful)
                                {
                                    foreach (var item in result.Result)
                                    {
                                        // Filtered items are given the current visible fields so
                                        // they show the same columns as the unfiltered list.
                                        item.SelectedServicesFields = selectedServices;
                                    }
                                    groups.Children = result.Result;
                                }
                            }
                        }
                    }
                }

                var allServices = filteredList.SelectMany(s => s.ChildrenAsObservable);
                var servicesCount = allServices.Count();
                var servicesVolumesCount = allServices.Sum(s => s.Volumes);               

                InvokeOnMainThread(() =>
                {
                    ServicesCount = servicesCount;
                    ServicesVolumesCount = servicesVolumesCount;
                    lock (GroupedServices)
                    {
                        // Groups left with no children are dropped, and the selection is cleared
                        // because selected items may no longer be shown.
                        GroupedServices = new ObservableCollection<GroupItem<IServicePresentation>>(filteredList.Where(g => g.Children.SafeCount() > 0));
                        SelectedServices.Clear();
                        UpdateSelectedServicesInfo();
                    }
                }, true);
            });
        }

        /// <summary>
        /// Restores the unfiltered grouping. It does nothing before the first load.
        /// </summary>
        public void ClearServicesFilter()
        {
            if (_allGroupedServices == null) return;

            var allServices = _allGroupedServices.SelectMany(s => s.ChildrenAsObservable);
            var servicesCount = allServices.Count();

            // An unchanged count is taken to mean no filter is narrowing the list. Example: if the
            // filter matched all 10 services, the count stays 10, and the display and the
            // selection are left as they are.
            if (servicesCount != ServicesCount)
            {
                var servicesVolumesCount = allServices.Sum(s => s.Volumes);

                InvokeOnMainThread(() =>
                {
                    ServicesCount = servicesCount;
                    ServicesVolumesCount = servicesVolumesCount;
                    lock (GroupedServices)
                    {
                        GroupedServices = new ObservableCollection<GroupItem<IServicePresentation>>(_allGroupedServices);
                        SelectedServices.Clear();
                        UpdateSelectedServicesInfo();
                    }
                }, true);
            }
        }

        private async Task<List<ServiceEntity>> GetFilteredServicesList()
        {
            var allServices = await AllServices.Instance;
            var filteredServices = allServices.GetServices(ListDefinition);
            return filteredServices.ToList();
        }

        /// <summary>
        /// Saves the user's field choice, then rebuilds the filters and the displayed list to
        /// match. `stringBuilder` records progress so that a failure logs how far it got, and the
        /// exception is then rethrown.
        /// </summary>
        public async Task SetVisibleFieldsAsync()
        {
                var stringBuilder = new StringBuilder();
                stringBuilder.AppendLine("SetVisibleFieldsAsync init.");

            try
            {
                List<string> selectedVisibleFieldsIds =
                    SelectedServicesVisibleFields.Select(a => a.Id).ToList();


                // Fields that cannot be hidden are always added to the saved Ids, even when the
                // user did not pick them.
                var optionVisibleFields = ServiceListFieldsConfigs.Settings.Where(a => !a.AllowHide);

                if (selectedVisibleFieldsIds != null)
                {
                    foreach (var item in optionVisibleFields)
                    {
                        if (!selectedVisibleFieldsIds.Exists(a => a == item.Id))
                        {
                            selectedVisibleFieldsIds.Add(item.Id);
                        }
                    }
                }

                await Task.Run(async () =>
                {
                    await Parent.ConfigurationServiceLoader.SetServicesVisibleFieldsAsync(LoggedUser.User.Username, ListDefinition.Id, selectedVisibleFieldsIds);
                });               
                // Filters are rebuilt with empty values before `ApplyServicesFilter` runs, so
                // after a field change only `FilterServiceNumberValue` can still narrow the list.
                await LoadVariableFiltersFromVisibleFieldsAsync(_culture);

                ApplyServicesFilter();

                stringBuilder.AppendLine("SetVisibleFieldsAsync ChangeVisibleFieldsAsync init.");
                await ChangeVisibleFieldsAsync();
                stringBuilder.AppendLine("SetVisibleFieldsAsync ChangeVisibleFieldsAsync end.");

                var allServices = _allGroupedServices.SelectMany(s => s.ChildrenAsObservable);
                stringBuilder.AppendLine("SetVisibleFieldsAsync init Services SetAditionalInfo");
                // Additional info is recomputed in the background without waiting; this step does
                // not wait for it.
                Task.Run(() =>
                {
                    foreach (var item in allServices)
                    {
                        ((ServicePresentation)item).SetAditionalInfo();
                    }
                });
                stringBuilder.AppendLine("SetVisibleFieldsAsync end.");
            }

            catch (Exception ex)
            {
                await LoggingManager.Instance.ErrorAsync(stringBuilder.ToString(), ex);
                throw;
            }
        }

        /// <summary>
        /// Creates one empty-valued filter per visible field that allows search. Its description is
        /// the first localized hint whose key contains `culture`. An empty culture matches every
        /// key, so all hints are kept.
        /// </summary>
        public async Task LoadVariableFiltersFromVisibleFieldsAsync(string culture)
        {
            List<ServiceListFieldFilter> filterList = new List<ServiceListFieldFilter>();

            var selectedFields = await GetVisibleFieldsAsync(false);

            if (selectedFields != null)
            {
                foreach (var field in selectedFields)
                {
                    if (field.SearchAllowed)
                    {
                        var itemToAdd = field.ControlSearchHint.Where(a => a.Key.Contains(culture));
                        field.ControlSearchHint = new List<KeyValuePair<string, string>>(itemToAdd);

                        filterList.Add(new ServiceListFieldFilter()
                        {
                            Id = field.Id,
                            Description = field.ControlSearchHint.SafeFirstOrDefault().Value,
                            Type = field.ControlSearchType,
                            Value = string.Empty
                        });
                    }
                }
            }
            
            Filters = new ObservableCollection<ServiceListFieldFilter>(filterList);
        }

        /// <summary>
        /// Takes the same semaphore as `CanSelectItem`, so the selection is not cleared while a
        /// selection check is reading it.
        /// </summary>
        public async Task ResetSelectedServicesAsync()
        {
            try
            {
                PelviDorCoreLog.Instance.Log(MvvmCross.Logging.MvxLogLevel.Trace, () => $"ResetSelectedServicesAsync");
                await _servicesSemaphore.WaitAsync();
                SelectedServices.Clear();
            }
            finally
            {
                _servicesSemaphore.Release();

            }
        }

        /// <summary>
        /// Only unread items are handled. The flag is cleared locally at once while persistence
        /// runs on a separate task, and the parent is told so it can update other lists.
        /// </summary>
        private void OnMarkItemAsRead(IServicePresentation itemClicked)
        {
            if (itemClicked?.IsUnread == true)
            {
                Task.Run(() => Parent.MarkAsReadAsync(itemClicked.Id));
                itemClicked.IsUnread = false;
                Parent.PropagateItemRead(itemClicked.Id);
            }
        }

        private void OnGoogleNavigation(ServicesGroup serviceGroup)
        {
            // The directions target the first service in the group, whose `Latitud` and `Longitud`
            // must have values, or `.Value` throws.
            if (serviceGroup != null && serviceGroup.ChildrenAsObservable.Count() > 0)
                NotificationManager.PublishAsync(new NotificationShowMapPointDirections(this, serviceGroup.ChildrenAsObservable.FirstOrDefault().Latitud.Value, serviceGroup.ChildrenAsObservable.FirstOrDefault().Longitud.Value, serviceGroup.ChildrenAsObservable.First().Parent.Number));
        }

        /// <summary>
        /// Returning true for an already selected item lets it be deselected without revalidation.
        /// With an empty selection, any item is allowed; otherwise the presentation rules decide,
        /// using the clicked item, the last selected item, the selected Ids, the count and
        /// `MaxAllowedServices`.
        /// </summary>
        private bool CanSelectItem(IServicePresentation itemClicked)
        {
            if (itemClicked == null)
            {
                return false;
            }
            if (SelectedServices.SafeAny(s => s.Id == itemClicked.Id))
            {
                return true;
            }

            var validationResult = new Tuple<bool, string>(true, "");

            try
            {
                // Blocking `Wait` is used because `CanExecute` is synchronous.
                _servicesSemaphore.Wait();
                if (SelectedServices.Count > 0)
                {
                    validationResult = PresentationContainer.Main.CanBeSelected(ServicesFlatList.FirstOrDefault(s => s.Id == itemClicked.Id), 
                        ServicesFlatList.FirstOrDefault(s => s.Id == LastSelectedService.Id), SelectedServices.Select(s => s.Id), SelectedServices.Count, MaxAllowedServices);
                }

                // A refusal that has a message is shown to the user; a refusal without a message
                // is silent.
                if (!validationResult.Item1 && !validationResult.Item2.IsNullOrEmpty())
                {
                    PublishErrorNotificationAsync(validationResult.Item2);
                }
            }
            finally
            {
                _servicesSemaphore.Release();
            }

            return validationResult.Item1;
        }

        /// <summary>
        /// Executing the command only marks the item as read; adding it to the selection is not
        /// done here.
        /// </summary>
        private void OnSelectItem(IServicePresentation itemClicked)
        {
            DoWorkAsync(() =>
            {
                OnMarkItemAsRead(itemClicked);
                return Task.FromResult(true);
            });
        }

        private void UpdateSelectedServicesInfo()
        {
            // Fills the category template with selected and total counts. Example: 2 selected of
            // 15 shown gives the template with 2 and 15. Volumes are filled the same way from the
            // summed `Volumes`.
            SelectedServicesInfo = ServiceInfoTemplate.SafeFormatTemplate(SelectedServices.Count(), ServicesCount);
            SelectedServicesVolumesInfo = ServiceVolumesInfoTemplate.SafeFormatTemplate(SelectedServices.Sum(s => s.Volumes), ServicesVolumesCount);
        }

        /// <summary>
        /// Runs on every change to the subscribed collection. The labels are refreshed, and a
        /// non-empty selection publishes the advance-option notification.
        /// </summary>
        private void OnSelectedServicesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateSelectedServicesInfo();
            if (_selectedServices != null && _selectedServices.Count() > 0)
                NotificationManager.PublishAsync(new NotificationShowAdvanceOptionMessage(this));
        }

        public void MarkAllAsRead()
        {
            if (ServicesFlatList.SafeCount() > 0)
            {
                // The Ids are collected before any flag is cleared, because this query filters on
                // `IsUnread`; all of them are sent in one call.
                var serviceNumbersToUpdate = ServicesFlatList.Where(s => s.IsUnread).Select(ss => ss.Id).ToList();
                Task.Run(() => Parent.MarkAsReadAsync(serviceNumbersToUpdate));

                foreach (var service in ServicesFlatList.Where(s => s.IsUnread))
                {
                    service.IsUnread = false;
                    Parent.PropagateItemRead(service.Id);
                }
                RaiseGroupsChildrenPropertyChanged();
            }
        }

        /// <summary>
        /// Clears the unread flag without calling the parent; it is meant for reads that come from
        /// elsewhere, so nothing is propagated again.
        /// </summary>
        public void MarkItemAsReadLocal(string itemId)
        {
            var item = ServicesFlatList.FirstOrDefault(s => s.Id == itemId);

            if (item != null)
            {
                item.IsUnread = false;
                RaiseGroupsChildrenPropertyChanged();
            }
        }

        /// <summary>
        /// Raises `Children` on each group so list views re-read item states that changed inside
        /// the existing collections.
        /// </summary>
        private void RaiseGroupsChildrenPropertyChanged()
        {
            foreach (var item in GroupedServices)
            {
                item.RaisePropertyChanged(() => item.Children);
            }
        }

        public void UpdateOverdueServices(IEnumerable<ServiceEntity> overdueServices)
        {
            foreach (var service in overdueServices)
            {
                foreach (var gs in GroupedServices)
                {
                    // Matches the entity's `Number` against the presentation `Id` in every
                    // displayed group, then refreshes the icon and colour category of each match.
                    var servicePresentation = gs.ChildrenAsObservable.SafeFirstOrDefault(s => s.Id == service.Number);
                    if (servicePresentation != null)
                    {
                        servicePresentation.ImageId = service.GetImageId();
                        servicePresentation.Category = service.GetColorCategory(false);
                    }
                }
            }
        }

        private void MergeGroupsExpandedState(IEnumerable<GroupItem<IServicePresentation>> groupedServicesList)
        {
            foreach (var group in groupedServicesList)
            {
                // Groups are matched by Id; new groups with no earlier match keep their own
                // default expanded state.
                var previousGroup = GroupedServices.SafeFirstOrDefault(g => g.Id == group.Id);
                if (previousGroup != null)
                    group.IsExpanded = previousGroup.IsExpanded;
            }
        }
    }
}
