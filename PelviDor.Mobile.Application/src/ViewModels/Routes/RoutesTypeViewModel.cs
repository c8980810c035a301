/*
 * Shows one direction of route schedules, entries or exits, as date-labelled groups for the parent
 * routes screen, and handles reading, selection, filtering and lookups on them. The async factory
 * or RefreshList stores the flat route list and calls UpdateRoutesList, which groups it by date
 * label, sorts it and publishes it on the main thread. That same step keeps the unfiltered groups
 * in _allGroupedRoutesList, which ApplyFilter, GetRoutesByCode and GetRoutesByFranchiseAndUser all
 * read. So those three need a completed load first. Marking routes as read calls the schedules
 * service and then asks the parent to refresh its context commands.
 */
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Core.Models.Vehicle;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Business.Entities.Operation.Routes;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Libraries.Interfaces.Operation.VehiclesManagement;
using PelviDor.Mobile.Libraries.Utilities;
using JalvaNex.Libraries.Core.Attributes;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using JalvaNex.Libraries.Utilities.Extensions;
using MvvmCross.Commands;
using MvvmCross.WeakSubscription;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace PelviDor.Mobile.Application.ViewModels.Routes
{
    public class RoutesTypeViewModel : PelviDorChildViewModel<RoutesViewModel>
    {
        #region Private Fields

        /// <summary>
        /// Used both to build the group keys for dates beyond yesterday, today and tomorrow, and to
        /// parse those keys back in DateGroupComparer, so both sides must keep the same format.
        /// </summary>
        private const string DATE_GROUPBY_STRINGFORMAT = "dddd dd MMM";

        private readonly ISchedulesList _schedulesList;

        /// <summary>
        /// Holds the weak subscription to the current selection collection, so the previous one can
        /// be disposed when the collection is replaced.
        /// </summary>
        private MvxNotifyCollectionChangedEventSubscription _selectedRouteManagementChangedToken;

        /// <summary>
        /// Unfiltered routes as last passed in, used to rebuild the list when all filters are
        /// cleared.
        /// </summary>
        private IEnumerable<Route> _routesFlatenList;
        /// <summary>
        /// Unfiltered grouped result of the last load, the source that filtering and the route
        /// lookups copy from.
        /// </summary>
        private IEnumerable<GroupItem<Route>> _allGroupedRoutesList;

        RouteTypeEnum _managementType;
        ObservableCollection<GroupItem<Route>> _groupedRoutes = new ObservableCollection<GroupItem<Route>>();
        ObservableCollection<Route> _selectedGroupedRoutes;

        readonly ICommand _selectItemCommand;
        readonly ICommand _markItemAsReadCommand;

        #endregion

        #region Protected Properties

        protected ISchedulesList SchedulesList { get { return _schedulesList; } }

        #endregion

        #region Properties

        public bool SingleSelection { get { return true; } }

        public override string PageTitle
        {
            get
            {
                // Any value other than Entry gets the exit title.
                return ManagementType != RouteTypeEnum.Entry
                    ? TextSource.GetText("Label_Page_title_VehiclesManagent_Exit")
                    : TextSource.GetText("Label_Page_title_VehiclesManagent_Entry");
            }
        }

        public RouteTypeEnum ManagementType
        {
            get
            {
                return _managementType;
            }
            set
            {
                if (_managementType != value)
                {
                    _managementType = value;
                    RaisePropertyChanged(() => ManagementType);
                }
            }
        }
        public ObservableCollection<GroupItem<Route>> GroupedRoutes
        {
            get
            {
                return _groupedRoutes;
            }
            set
            {
                if (_groupedRoutes != value)
                {
                    _groupedRoutes = value;

                    RaisePropertyChanged(() => GroupedRoutes);
                }
            }
        }

        /// <summary>
        /// Assigning a new collection disposes the old change subscription and subscribes to the
        /// new one, so changes to the selection keep triggering OnSelectedRouteManagementChanged.
        /// </summary>
        [PropagateCollectionChange]
        public ObservableCollection<Route> SelectedGroupedRoutes
        {
            get
            {
                return _selectedGroupedRoutes;
            }
            set
            {
                if (_selectedGroupedRoutes != value)
                {
                    _selectedGroupedRoutes = value;

                    if (_selectedRouteManagementChangedToken != null)
                    {
                        _selectedRouteManagementChangedToken.Dispose();
                        _selectedRouteManagementChangedToken = null;
                    }

                    _selectedRouteManagementChangedToken = _selectedGroupedRoutes.WeakSubscribe(OnSelectedRouteManagementChanged);

                    RaisePropertyChanged(() => SelectedGroupedRoutes);
                }
            }
        }

        /// <summary>
        /// Returns false when there is no selection collection, instead of throwing.
        /// </summary>
        public bool HasRoutesSelected
        {
            get
            {

                if (SelectedGroupedRoutes == null)
                {
                    return false;
                }
                return SelectedGroupedRoutes.Count() > 0;
            }
        }

        /// <summary>
        /// The null check is on the stored flat list, but the unread search runs over the displayed
        /// groups, so routes hidden by a filter are not counted.
        /// </summary>
        public bool HasRoutesUnread
        {
            get
            {
                if (_routesFlatenList == null)
                {
                    return false;
                }
                return GroupedRoutes.SafeAny(a => a.ChildrenAsObservable.SafeAny(b => b.IsUnread));
            }
        }

        public ICommand SelectItemCommand
        {
            get
            {
                return _selectItemCommand;
            }
        }

        public ICommand MarkItemAsReadCommand
        {
            get
            {
                return _markItemAsReadCommand;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Only stores state and builds the commands; the groups stay empty until UpdateRoutesList
        /// runs, which GetNewInstanceAsync does.
        /// </summary>
        public RoutesTypeViewModel(RoutesViewModel parent, RouteTypeEnum managementType, IEnumerable<Route> routes, ISchedulesList schedulesList) : base(parent)
        {
            // Assigned through the property so the change subscription exists from the start.
            SelectedGroupedRoutes = new ObservableCollection<Route>();

            ManagementType = managementType;
            _routesFlatenList = routes;

            _selectItemCommand = new MvxCommand<Route>(OnSelectItem);
            _markItemAsReadCommand = new MvxCommand<Route>(OnMarkItemAsRead);

            _schedulesList = schedulesList;
        }

        /// <summary>
        /// Factory that awaits the first grouping, since a constructor cannot await, and returns a
        /// view model whose groups are already filled.
        /// </summary>
        public static async Task<RoutesTypeViewModel> GetNewInstanceAsync(RoutesViewModel parent, RouteTypeEnum managementType,
            IEnumerable<Route> routes, ISchedulesList schedulesList)
        {
            var vm = new RoutesTypeViewModel(parent, managementType, routes, schedulesList);
            await vm.UpdateRoutesList(routes);
            return vm;
        }

        /// <summary>
        /// Replaces the stored flat list before regrouping, so a later ClearServicesFilter rebuilds
        /// from these routes and not the earlier ones.
        /// </summary>
        public async Task RefreshList(IEnumerable<Route> routes)
        {
            _routesFlatenList = routes;
            await UpdateRoutesList(routes);
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Groups routes by the key from GetVehicleManagementDateGroupKey and sorts each group by
        /// predicted entry date for Entry or predicted exit time otherwise. Only the today group
        /// starts expanded, and groups are ordered with DateGroupComparer. The collections are
        /// swapped on the main thread, and the selection is reset to a new empty collection.
        /// </summary>
        private async Task UpdateRoutesList(IEnumerable<Route> routes)
        {
            await this.DoWorkAsync(async () =>
            {
                var currentDate = DateTimeExtensions.GetCurrentDateTime(DateTime.Now);

                var groupedRoutes =
                    routes.GroupBy(s => GetVehicleManagementDateGroupKey(s, currentDate))
                    .Select(g => new GroupItem<Route>(g.Key, g.Key, ManagementType == RouteTypeEnum.Entry ? g.OrderBy(a => a.PredictedEnterDate) : g.OrderBy(a => a.PredictedExitTime))
                    {
                        IsTitleVisible = true,
                        IsExpanded = g.Key == this.TextSource.GetText("Label_Item_Group_Date_Today")
                    })
                    .OrderBy(g => g.Id, new DateGroupComparer()).ToList();

                InvokeOnMainThread(() =>
                {
                    GroupedRoutes = new ObservableCollection<GroupItem<Route>>(groupedRoutes);
                    // Kept as the unfiltered baseline that ApplyFilter and the lookups copy from.
                    _allGroupedRoutesList = groupedRoutes;
                    SelectedGroupedRoutes = new ObservableCollection<Route>();

                    RaisePropertyChanged(() => GroupedRoutes);
                    RaisePropertyChanged(() => SelectedGroupedRoutes);
                });

            }, TextSource.GetText("Message_Busy_Loading"));
        }

        /// <summary>
        /// The checks run in the order yesterday, today, tomorrow, and the first match gives a
        /// localized label. Any other route falls back to its entry date in
        /// DATE_GROUPBY_STRINGFORMAT with the current culture, which DateGroupComparer later parses
        /// back.
        /// </summary>
        private string GetVehicleManagementDateGroupKey(Route vehicle, DateTime currentDate)
        {
            if (vehicle.IsYesterday(currentDate))
                return TextSource.GetText("Label_Item_Group_Date_Yesterday");
            else if (vehicle.IsToday(currentDate))
                return TextSource.GetText("Label_Item_Group_Date_Today");
            else if (vehicle.IsTomorrow(currentDate))
                return TextSource.GetText("Label_Item_Group_Date_Tomorrow");
            return vehicle.GetEnterDate().ToString(DATE_GROUPBY_STRINGFORMAT, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Runs the mark-as-read inside the busy wrapper. Because OnMarkItemAsRead is async void,
        /// the completed task is returned before the service call and parent refresh finish.
        /// </summary>
        private void OnSelectItem(Route itemClicked)
        {
            this.DoWorkAsync(() =>
            {
                OnMarkItemAsRead(itemClicked);
                return Task.FromResult(true);
            });
        }

        /// <summary>
        /// Does nothing for null or already read routes. The flag is cleared locally before the
        /// service call, then the parent refreshes its context commands.
        /// </summary>
        private async void OnMarkItemAsRead(Route itemClicked)
        {
            if (itemClicked != null)
            {
                if (itemClicked.IsUnread)
                {
                    itemClicked.IsUnread = false;
                    await SchedulesList.MarkScheduleReadAsync(itemClicked.RecordUid);
                    await Parent.UpdateAvailableContextCommandsAsync();
                }
            }
        }

        /// <summary>
        /// Collects unread routes from the displayed groups first, then marks each one in order,
        /// one service call per route. The parent is refreshed once at the end rather than per
        /// route.
        /// </summary>
        public async Task OnMarkAllItemsAsReadAsync()
        {
            var routesUnread = new List<Route>();

            GroupedRoutes.ForEach(a => routesUnread.SafeAddRange(a.ChildrenAsObservable.Where(b => b.IsUnread)));

            foreach (var r in routesUnread)
            {
                if (r.IsUnread)
                {
                    r.IsUnread = false;
                    await SchedulesList.MarkScheduleReadAsync(r.RecordUid);
                }
            }

            await Parent.UpdateAvailableContextCommandsAsync();
        }


        private void OnSelectedRouteManagementChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Publishes only when the selection is non-empty after a change, so removing the last
            // selected route sends no message.
            if (_selectedGroupedRoutes != null && _selectedGroupedRoutes.Count() > 0)
            {
                NotificationManager.PublishAsync(new NotificationShowAdvanceOptionMessage(this));
            }
        }

        /// <summary>
        /// Clearing filters means regrouping the stored flat list, which also resets the selection
        /// and expansion state.
        /// </summary>
        public async Task ClearServicesFilter()
        {
            await UpdateRoutesList(_routesFlatenList);
        }

        public void ApplyFilter()
        {
            this.DoWorkAsync(async () =>
            {
                // With all four filter values empty the full list is restored. Otherwise each
                // non-empty filter narrows the Children left by the previous one, so the filters
                // combine as AND.
                if (Parent.FilterLicensePlateValue.IsNullOrEmpty() && Parent.FilterRouteValue.IsNullOrEmpty() &&
                            Parent.FilterServiceValue.IsNullOrEmpty() && Parent.FilterVehicleValue.IsNullOrEmpty())
                    await ClearServicesFilter();
                else
                {
                    // Builds new GroupItem objects from the stored groups and filters those, so
                    // the stored baseline keeps its children.
                    var filteredList = new List<GroupItem<Route>>(_allGroupedRoutesList.Select(g => new GroupItem<Route>(g)));

                    // The license plate filter matches either the previous plate or the route
                    // code, comparing lower-cased text on both sides.
                    if (!Parent.FilterLicensePlateValue.IsNullOrEmpty())
                        foreach (var rg in filteredList)
                            rg.Children = rg.ChildrenAsObservable.Where(c =>
                                c.PreviousLicensePlate.ToLower().SafeContains(Parent.FilterLicensePlateValue.ToLower()) ||
                                c.RouteCode.ToLower().SafeContains(Parent.FilterLicensePlateValue.ToLower()));

                    if (!Parent.FilterRouteValue.IsNullOrEmpty())
                        foreach (var rg in filteredList)
                            rg.Children = rg.ChildrenAsObservable.Where(c =>
                                c.RouteDescription.ToLower().SafeContains(Parent.FilterRouteValue.ToLower()));

                    if (!Parent.FilterServiceValue.IsNullOrEmpty())
                        foreach (var rg in filteredList)
                            rg.Children = rg.ChildrenAsObservable.Where(c =>
                                c.ServiceTypeDescription.ToLower().SafeContains(Parent.FilterServiceValue.ToLower()));

                    if (!Parent.FilterVehicleValue.IsNullOrEmpty())
                        foreach (var rg in filteredList)
                            rg.Children = rg.ChildrenAsObservable.Where(c =>
                                c.VehicleTypeDescription.ToLower().SafeContains(Parent.FilterVehicleValue.ToLower()));

                    // Groups left with no children are dropped before display, and the selection
                    // is cleared because selected routes may no longer be shown.
                    InvokeOnMainThread(() =>
                    {
                        lock (GroupedRoutes)
                        {
                            GroupedRoutes = new ObservableCollection<GroupItem<Route>>(filteredList.Where(g => g.Children.SafeCount() > 0));
                            SelectedGroupedRoutes.Clear();
                        }

                    });
                }
            }, TextSource.GetText("Message_Busy_Loading"));

        }

        /// <summary>
        /// Compares route codes case-insensitively after removing dots from the stored code. For
        /// example, stored "A.12" becomes "a12", which matches an argument of "A12". An empty code
        /// leaves every group unfiltered, so all loaded routes are returned.
        /// </summary>
        public List<Route> GetRoutesByCode(string routeCode)
        {
            var result = new List<Route>();
            var filteredList = new List<GroupItem<Route>>(_allGroupedRoutesList.Select(g => new GroupItem<Route>(g)));
            if (!routeCode.IsNullOrEmpty()) {
                foreach (var rg in filteredList)
                    rg.Children = rg.ChildrenAsObservable.Where(c =>
                        c.RouteCode.ToLower().Replace(".","") == routeCode.ToLower());
            }
            foreach (var f in filteredList)
            {
                result.AddRange(f.ChildrenAsObservable);

            }
            return result;

        }


        /// <summary>
        /// Keeps routes where the five characters from index 1 of the route code equal the
        /// franchise and the service type id is 6. For example, code "R12345X" gives "12345". An
        /// empty franchise returns an empty list.
        /// </summary>
        public List<Route> GetRoutesByFranchiseAndUser(string franchise, string user)
        {
            var result = new List<Route>();
            var filteredList = new List<GroupItem<Route>>(_allGroupedRoutesList.Select(g => new GroupItem<Route>(g)));
            if (!franchise.IsNullOrEmpty())
            {
                foreach (var rg in filteredList)
                {
                    foreach (var route in rg.ChildrenAsObservable)
                    {
                        if (route.RouteCode.Substring(1, 5) == franchise && route.ServiceTypeId == 6)
                        {
                            result.Add(route);
                        }
                    }
                }
                    
            }
            return result;

        }
           
        #endregion

        /// <summary>
        /// Orders group keys so the labels sort as yesterday, then today, then tomorrow, and parsed
        /// date keys sort by date. A date key compared with a label is placed by how it relates to
        /// today, not by which label it is.
        /// </summary>
        class DateGroupComparer : Comparer<string>
        {
            /// <summary>
            /// Resolved lazily from the MvvmCross container because this nested comparer has no
            /// view model base to supply the text source.
            /// </summary>
            protected ITextLanguageBinder TextSource => _textSource ?? (_textSource = MvvmCross.Mvx.IoCProvider.Resolve<ITextLanguageBinder>());
            private ITextLanguageBinder _textSource;

            public override int Compare(string x, string y)
            {
                if (x.Equals(y)) return 0;
                var date2 = GetParsedDate(y);

                // A yesterday key sorts after a parsed date older than yesterday and before
                // everything else. For example, against the today label date2 is null, so it
                // returns -1.
                if (x == TextSource.GetText("Label_Item_Group_Date_Yesterday"))
                {
                    if (date2 != null && IsDateOlderThanYesterday(date2.Value)) return 1;
                    return -1;
                }
                if (x == TextSource.GetText("Label_Item_Group_Date_Today"))
                {
                    // A today key sorts after the yesterday label or a date before today, and
                    // before everything else.
                    if (date2 != null && IsDateOlderThanToday(date2.Value) || y == TextSource.GetText("Label_Item_Group_Date_Yesterday")) return 1;
                    return -1;
                }
                if (x == TextSource.GetText("Label_Item_Group_Date_Tomorrow"))
                {
                    // A tomorrow key sorts after the yesterday and today labels and any date
                    // before tomorrow, and before later dates.
                    if (date2 != null && IsDateOlderThanTomorrow(date2.Value)
                        || y == TextSource.GetText("Label_Item_Group_Date_Yesterday")
                        || y == TextSource.GetText("Label_Item_Group_Date_Today")) return 1;
                    return -1;
                }

                // Reached when x is a date key or an unknown string. Two dates compare by value. A
                // date against a label goes first if older than yesterday and last if newer than
                // tomorrow. Otherwise, including when x cannot be parsed, the result is 0.
                var date1 = GetParsedDate(x);
                if (date1 != null)
                {
                    if (date2 != null) return date1.Value.CompareTo(date2.Value);
                    if (IsDateOlderThanYesterday(date1.Value)) return -1;
                    if (IsDateNewerThanTomorrow(date1.Value)) return 1;
                }
                return 0;
            }

            private DateTime? GetParsedDate(string dateAsString)
            {
                var result = DateTime.Now;
                // Returns null when the text is one of the labels or otherwise does not match the
                // group key format.
                if (DateTime.TryParseExact(dateAsString, DATE_GROUPBY_STRINGFORMAT, CultureInfo.CurrentCulture, DateTimeStyles.None, out result))
                    return result;
                return null;
            }
            /// <summary>
            /// These helpers compare calendar days only, against the current date from
            /// DateTimeExtensions.GetCurrentDateTime.
            /// </summary>
            private bool IsDateOlderThanYesterday(DateTime dateToCompare)
            {
                return dateToCompare.Date < (DateTimeExtensions.GetCurrentDateTime(DateTime.Now).Date.AddDays(-1));
            }
            private bool IsDateOlderThanToday(DateTime dateToCompare)
            {
                return dateToCompare.Date < (DateTimeExtensions.GetCurrentDateTime(DateTime.Now).Date);
            }
            private bool IsDateOlderThanTomorrow(DateTime dateToCompare)
            {
                return dateToCompare.Date < (DateTimeExtensions.GetCurrentDateTime(DateTime.Now).Date.AddDays(1));
            }
            private bool IsDateNewerThanTomorrow(DateTime dateToCompare)
            {
                return dateToCompare.Date > (DateTimeExtensions.GetCurrentDateTime(DateTime.Now).Date.AddDays(1));
            }
        }
    }
}
