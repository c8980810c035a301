/*
 * Drives a screen for building an extra route as an ordered list of stops, each a NewPlatform with
 * a platform choice, a franchise code and a scheduled time. Initialize loads the user's platform
 * and the platform list, reads the configured gap between stops, and creates stop 1 one gap after
 * Time. Each time a stop is chosen, Refresh appends the next stop, up to MaxNEWPLATFORMS, once
 * every current stop is complete. It also recomputes the route code and description through the
 * subclass hooks. Editing a time cascades to all later stops using _timeBetweenStopsDecimal, which
 * must be loaded first. The context menu advances, removes the last stop, or toggles barcode
 * reading, and scanned barcodes fill franchise codes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using JalvaNex.Libraries.Core.Attributes;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Extensions;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Barcode.Common;
using JalvaNex.Plugins.Device.Core;
using JalvaNex.Plugins.Notification.Messages;
using JalvaNex.Plugins.Notification.Messages.OneWay;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Question;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Result;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Core.Models.Routes;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.Core.ViewModels.Routes.ExtraRoutes;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.Routes;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.Device;
using PelviDor.Mobile.Libraries.Interfaces.Operation.VehiclesManagement;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;

namespace PelviDor.Mobile.Application.ViewModels.Routes.ExtraRoutes
{
    /// <summary>
    /// Subclasses supply the stop type, the stop limit, how the route code, description and
    /// serialized stops are built, and when advancing is allowed; everything else is shared.
    /// </summary>
    public abstract class ExtraRouteBaseViewModel : PelviDorViewModel, IExecutionViewModel
    {
        readonly IPlatformsList _platformsList;
        readonly IExtraRouteProviderBackupService _extraRouteProviderBackupService;
        readonly IVehiclesBarcodesManager _vehiclesBarcodesManager;

        /// <summary>
        /// Configured gap between consecutive stops in decimal hours, e.g. 1.5 means one hour and
        /// thirty minutes. It is loaded in InitializeAsync and again when deleting a stop, and
        /// every time recalculation reads it.
        /// </summary>
        decimal _timeBetweenStopsDecimal;
        string _subTitle;
        string _routeCode;
        ObservableCollection<string> _routeCodes;
        string _routeDescription;
        ObservableCollection<string> _routeDescriptionOptions;
        Platform _currentUserPlatform;
        ObservableCollection<Platform> _platforms;
        /// <summary>
        /// Starts as an empty collection so bindings and counts made before InitializeAsync do not
        /// meet null.
        /// </summary>
        ObservableCollection<NewPlatform> _newPlatforms = new ObservableCollection<NewPlatform>();
        DateTime _time;

        /// <summary>
        /// Read as 1 or 2 throughout. With 2, stops are complete only once they hold a
        /// five-character franchise code, and barcode reading is offered. Any other value is
        /// handled like 1 for completeness checks.
        /// </summary>
        public abstract int StopType { get; }

        /// <summary>
        /// Upper bound on the number of stops; Refresh stops appending at this count and the delete
        /// option has a special branch for it.
        /// </summary>
        public abstract int MaxNEWPLATFORMS { get; }

        /// <summary>
        /// Called by Refresh after every stop change to rebuild RouteCode.
        /// </summary>
        public abstract string GetRouteCode();

        /// <summary>
        /// Called by Refresh; the result becomes the single entry of RouteDescriptionOptions.
        /// </summary>
        public abstract string GetRouteDescription();

        /// <summary>
        /// Produces the stop data passed to the next screen when advancing.
        /// </summary>
        public abstract string GetNewPlatformsSerialized();

        /// <summary>
        /// Evaluated on each command refresh to enable or disable the advance option.
        /// </summary>
        public abstract bool VerifyIfCanAdvance();

        protected IPlatformsList PlatformsList
        {
            get { return _platformsList; }
        }

        protected IExtraRouteProviderBackupService ExtraRouteProviderBackupService
        {
            get { return _extraRouteProviderBackupService; }
        }

        protected IVehiclesBarcodesManager VehiclesBarcodesManager
        {
            get { return _vehiclesBarcodesManager; }
        }

        /// <summary>
        /// Resolved from the MvvmCross container on every access rather than injected, so each call
        /// site gets whatever the container holds at that moment.
        /// </summary>
        protected IBarcodeReadFeedback BarcodeReadFeedback
        {
            get { return MvvmCross.Mvx.IoCProvider.Resolve<IBarcodeReadFeedback>(); }
        }

        public string SubTitle
        {
            get { return _subTitle; }
            set
            {
                if (_subTitle != value)
                {
                    _subTitle = value;

                    RaisePropertyChanged(() => SubTitle);
                }
            }
        }

        public string RouteCode
        {
            get
            {
                return _routeCode;
            }

            set
            {
                if (_routeCode != value)
                {
                    _routeCode = value;

                    RaisePropertyChanged(() => RouteCode);
                }
            }
        }

        public ObservableCollection<string> RouteCodes
        {
            get { return _routeCodes; }
            set
            {
                if (_routeCodes != value)
                {
                    _routeCodes = value;

                    RaisePropertyChanged(() => RouteCodes);
                }
            }
        }

        public string RouteDescription
        {
            get
            {
                return _routeDescription;
            }
            set
            {
                if (_routeDescription != value)
                {
                    _routeDescription = value;

                    RaisePropertyChanged(() => RouteDescription);
                    RaisePropertyChanged(() => RouteDescriptionEmptyError);

                    // A changed description can alter VerifyIfCanAdvance, so the menu options are
                    // recalculated immediately.
                    UpdateContextOptions();
                }
            }
        }

        public string RouteDescriptionEmptyInfo
        {
            get { return TextSource.GetText("Label_Item_RouteDescriptionEmpty"); }
        }

        /// <summary>
        /// Returns null while a description exists and the obligatory-field message when it is null
        /// or empty; the setter of RouteDescription raises a change for this property.
        /// </summary>
        public string RouteDescriptionEmptyError
        {
            get { return !string.IsNullOrEmpty(_routeDescription) ? null : TextSource.GetText("Message_Error_Obligatory"); }
        }

        public ObservableCollection<string> RouteDescriptionOptions
        {
            get { return _routeDescriptionOptions; }
            set
            {
                if (_routeDescriptionOptions != value)
                {
                    _routeDescriptionOptions = value;

                    RaisePropertyChanged(() => RouteDescriptionOptions);
                }
            }
        }

        public Platform CurrentUserPlatform
        {
            get
            {
                return _currentUserPlatform;
            }
            set
            {
                if (_currentUserPlatform != value)
                {
                    _currentUserPlatform = value;

                    RaisePropertyChanged(() => CurrentUserPlatform);
                }
            }
        }

        public ObservableCollection<Platform> Platforms
        {
            get { return _platforms; }
            set
            {
                if (_platforms != value)
                {
                    _platforms = value;

                    RaisePropertyChanged(() => Platforms);
                }
            }
        }

        public ObservableCollection<NewPlatform> NewPlatforms
        {
            get
            {
                return _newPlatforms;
            }
            set
            {
                if (_newPlatforms != value)
                {
                    _newPlatforms = value;

                    RaisePropertyChanged(() => NewPlatforms);
                }
            }
        }

        public DateTime Time
        {
            get
            {
                return _time;
            }
            set
            {
                if (_time != value)
                {
                    _time = value;

                    RaisePropertyChanged(() => Time);
                }
            }
        }

        /// <summary>
        /// Formats Time as 24-hour hours and minutes, e.g. 14:05; the DependsOn attribute ties its
        /// change notification to Time.
        /// </summary>
        [DependsOn("Time", false)]
        public string TimeString
        {
            get
            {
                return Time.ToString("HH:mm");
            }
        }

        /// <summary>
        /// Both injected services are required and rejected with ArgumentNullException when null.
        /// </summary>
        public ExtraRouteBaseViewModel(IServicesFacade servicesFacade, IPlatformsList platformsList, IExtraRouteProviderBackupService extraRouteProviderBackupService)
            : base(servicesFacade)
        {
            _platformsList = platformsList ?? throw new ArgumentNullException(nameof(platformsList));
            _extraRouteProviderBackupService = extraRouteProviderBackupService ?? throw new ArgumentNullException(nameof(extraRouteProviderBackupService));
        }

        /// <summary>
        /// Adds the barcode option, then advance, then delete-last-stop to the base commands;
        /// UpdateAvailableContextCommands later switches them on and off by ID.
        /// </summary>
        protected override IList<IOption> CreateProvidedContextCommands()
        {
            var ret = base.CreateProvidedContextCommands();

            AddBarcodeMenuOption(ret);

            ret.Add(OPTION_ADVANCE);

            ret.Add(new OptionExtended(Constants.OPTIONBASE_DELETELASTSTOP, TextSource.GetText(Constants.OPTIONBASE_DELETELASTSTOP.ResourceKey), ProcessOptionCommand));

            return ret;
        }

        /// <summary>
        /// All options are disabled while the menu is open. Delete needs at least two stops so stop
        /// 1 can never be removed.
        /// </summary>
        public override void UpdateAvailableContextCommands()
        {
            base.UpdateAvailableContextCommands();

            AvailableContextCommands.SafeUpdateOption("MENUITEMID_ADVANCE", o =>
            {
                o.IsActive = !IsMenuOptionsVisible && VerifyIfCanAdvance();
            });

            AvailableContextCommands.SafeUpdateOption("MENUITEMID_DELETELASTSTOP", o =>
            {
                o.IsActive = !IsMenuOptionsVisible && NewPlatforms != null && NewPlatforms.Count() > 1;
            });

            // With StopType 2 the barcode option stays active unless exactly two stops already
            // have complete five-character codes, e.g. codes of lengths 5, 5 and 0 give two
            // completed and disable it. Other stop types always disable it.
            if (StopType == 2)
            {
                int newPlatformsCompleted = NewPlatforms.Count(a => a.FranchiseCode.Length == 5);

                AvailableContextCommands.SafeUpdateOption("MENUITEMID_BARCODE", o =>
                {
                    o.IsActive = !IsMenuOptionsVisible && newPlatformsCompleted != 2;
                });
            }
            else
            {
                AvailableContextCommands.SafeUpdateOption("MENUITEMID_BARCODE", o =>
                {
                    o.IsActive = false;
                });
            }
        }

        /// <summary>
        /// Advance and delete fall through to the base handler after their work; the barcode option
        /// returns true immediately and skips it.
        /// </summary>
        public override async Task<bool> ProcessOptionAsync(string selectedOption)
        {
            switch (selectedOption)
            {
                case "MENUITEMID_ADVANCE":
                    // Sends the user's platform code, the serialized stops, route code and
                    // description, start time and stop type to the service screen.
                    string newPlatformsSerialized = GetNewPlatformsSerialized();

                    await this.NavigateAsync<ExtraRouteServiceViewModel, ExtraRouteServiceParameters>(new ExtraRouteServiceParameters()
                    {
                        Code = CurrentUserPlatform.Code,
                        PlatformsSerialized = newPlatformsSerialized,
                        RouteCode = RouteCode,
                        RouteDescription = RouteDescription,
                        Time = Time,
                        StopType = StopType
                    });
                    break;

                case "MENUITEMID_DELETELASTSTOP":
                    // The gap is reloaded here so the reset stop gets the current configured
                    // interval; e.g. a value of 1.25 gives one hour plus 0.25 × 60 = 15 minutes.
                    var timeBetweenStops = await GeneralConfiguration.GetConfigurationAsync(ConfigurationTypeEnum.ExtraRouteTimeBetweenStops);
                    _timeBetweenStopsDecimal = Convert.ToDecimal(timeBetweenStops.Value);
                    int timeBetweenStopsLong = (int)_timeBetweenStopsDecimal;
                    decimal minutesBetweenStops = (_timeBetweenStopsDecimal - timeBetweenStopsLong) * 60;

                    if (NewPlatforms != null && NewPlatforms.Count() > 1)
                    {
                        // With two stops the second is dropped and the first is reset to an empty
                        // selection. Its time becomes one gap after the route Time, since it has
                        // no previous stop.
                        if (NewPlatforms.Count() == 2)
                        {
                            var newPlatforms = new List<NewPlatform>(NewPlatforms);

                            newPlatforms.RemoveAt(1);

                            var platforms = new List<Platform>();
                            platforms.AddRange(Platforms);

                            // Each reset stop gets a fresh copy of the full platform list so it no
                            // longer shares a collection with other stops.
                            newPlatforms[0].Platforms = new ObservableCollection<Platform>(platforms);
                            newPlatforms[0].PlatformsEmptyInfo = string.Format(TextSource.GetText("Label_Item_PlatformEmpty"), newPlatforms[newPlatforms.Count() - 1].Index);
                            newPlatforms[0].SelectedPlatform = null;

                            if (NewPlatforms.Count() >= 1)
                            {
                                newPlatforms[0].Time = Time.AddHours(timeBetweenStopsLong);
                                newPlatforms[0].Time = newPlatforms[0].Time.AddMinutes(Convert.ToDouble(minutesBetweenStops));

                                //Reset Franchise Value from First Barcode
                                if (!NewPlatforms[0].FranchiseCode.IsNullOrEmpty() && NewPlatforms[1].FranchiseCode.IsNullOrEmpty())
                                {
                                    newPlatforms[0].FranchiseCode = "";
                                }
                            }

                            // A new collection replaces the old one so bindings see a whole-list
                            // change rather than individual edits.
                            NewPlatforms = new ObservableCollection<NewPlatform>(newPlatforms);

                            await RaisePropertyChanged(() => NewPlatforms);
                        }
                        else if (NewPlatforms.Count() == MaxNEWPLATFORMS)
                        {
                            const int positionAddToMaxNewPlatforms = 1;
                            // Reads the item at index MaxNEWPLATFORMS − 1, the last stop when the
                            // count equals the limit; its platform list must have at least one
                            // entry for the comparison.
                            bool lastPlatformIsDefaultSelected = NewPlatforms[MaxNEWPLATFORMS - positionAddToMaxNewPlatforms].SelectedPlatform == NewPlatforms[MaxNEWPLATFORMS - positionAddToMaxNewPlatforms].Platforms[0];

                            if (lastPlatformIsDefaultSelected)
                            {
                                var newPlatforms = new List<NewPlatform>(NewPlatforms);

                                newPlatforms.RemoveAt(MaxNEWPLATFORMS - positionAddToMaxNewPlatforms);

                                var platforms = new List<Platform>();
                                platforms.AddRange(Platforms);
                                int i = newPlatforms.Count() - 1;
                                newPlatforms[i].Platforms = new ObservableCollection<Platform>(platforms);
                                newPlatforms[i].PlatformsEmptyInfo = string.Format(TextSource.GetText("Label_Item_PlatformEmpty"), newPlatforms[newPlatforms.Count() - 1].Index);
                                newPlatforms[i].SelectedPlatform = null;
                                // The reset stop is rescheduled one gap after the stop before it,
                                // e.g. previous at 10:00 with a gap of 1.5 gives 11:30.
                                newPlatforms[i].Time = newPlatforms[i - 1].Time.AddHours(timeBetweenStopsLong);
                                newPlatforms[i].Time = newPlatforms[i].Time.AddMinutes(Convert.ToDouble(minutesBetweenStops));

                                NewPlatforms = new ObservableCollection<NewPlatform>(newPlatforms);
                            }
                            else
                            {
                                var newPlatforms = new List<NewPlatform>(NewPlatforms);

                                var platforms = new List<Platform>();
                                platforms.AddRange(Platforms);
                                int i = newPlatforms.Count() - 1;
                                newPlatforms[i].Platforms = new ObservableCollection<Platform>(platforms);
                                newPlatforms[i].PlatformsEmptyInfo = string.Format(TextSource.GetText("Label_Item_PlatformEmpty"), newPlatforms[newPlatforms.Count() - 1].Index);
                                newPlatforms[i].SelectedPlatform = null;
                                newPlatforms[i].Time = newPlatforms[i - 1].Time.AddHours(timeBetweenStopsLong);
                                newPlatforms[i].Time = newPlatforms[i].Time.AddMinutes(Convert.ToDouble(minutesBetweenStops));

                                NewPlatforms = new ObservableCollection<NewPlatform>(newPlatforms);
                            }
                        }
                        else
                        {
                            var newPlatforms = new List<NewPlatform>(NewPlatforms);
                            newPlatforms.RemoveAt(newPlatforms.Count() - 1);

                            var platforms = new List<Platform>();
                            platforms.AddRange(Platforms);
                            int i = newPlatforms.Count() - 1;
                            newPlatforms[i].Platforms = new ObservableCollection<Platform>(platforms);
                            newPlatforms[i].PlatformsEmptyInfo = string.Format(TextSource.GetText("Label_Item_PlatformEmpty"), newPlatforms[newPlatforms.Count() - 1].Index);
                            newPlatforms[i].SelectedPlatform = null;
                            if (i - 1 >= 0)
                            {
                                newPlatforms[i].Time = newPlatforms[i - 1].Time.AddHours(timeBetweenStopsLong);
                                newPlatforms[i].Time = newPlatforms[i].Time.AddMinutes(Convert.ToDouble(minutesBetweenStops));
                            }
                            else
                            {
                                newPlatforms[i].Time = Time.AddHours(timeBetweenStopsLong);
                                newPlatforms[i].Time = newPlatforms[i].Time.AddMinutes(Convert.ToDouble(minutesBetweenStops));
                            }

                            NewPlatforms = new ObservableCollection<NewPlatform>(newPlatforms);
                        }

                        // Refresh rebuilds route code and description and may append a new empty
                        // stop when every remaining stop counts as complete.
                        Refresh();

                        await UpdateAvailableContextCommandsAsync();
                    }
                    break;

                case "MENUITEMID_BARCODE":
                    BarcodeToggleCommand.Execute(null);
                    return true;
                 
            }

            return await base.ProcessOptionAsync(selectedOption);
        }

        /// <summary>
        /// Runs the loading sequence under the busy indicator; failures are logged in
        /// InitializeAsync and rethrown to the caller.
        /// </summary>
        public override async Task Initialize()
        {
            await base.Initialize();

            await this.DoWorkAsync(() => InitializeAsync(), TextSource.GetText("Message_Busy_Loading"));
        }

        /// <summary>
        /// Order matters: the user's platform feeds RouteCode and the description options, and the
        /// gap must be stored before stop 1 is timed. The platform list must exist before it is
        /// copied into the stop.
        /// </summary>
        async Task InitializeAsync()
        {
            try
            {
                // Get current user platform
                CurrentUserPlatform = await PlatformsList.GetCurrentUserPlatformAsync();
                // Formats Id with at least two digits followed by a space, e.g. Id 7 gives "D07 ".
                // Refresh later replaces the value through GetRouteCode.
                RouteCode = $"D{string.Format("{0:00 }", CurrentUserPlatform.Id)}";

                // Get platforms  
                var originalPlatformsList = await PlatformsList.GetPlatformsAsync();

                if (originalPlatformsList != null)
                {
                    // Platforms are shown sorted by description; a null result becomes an empty
                    // list so later copies do not fail.
                    Platforms = new ObservableCollection<Platform>(originalPlatformsList.OrderBy(a => a.Description));
                }
                else
                {
                    Platforms = new ObservableCollection<Platform>();
                }

                RouteDescriptionOptions = new ObservableCollection<string>();
                RouteDescriptionOptions.Add(CurrentUserPlatform.ShortName);

                Time = DateTime.Now.GetCurrentDateTime();

                // Each stop receives the time-picker and platform-selected callbacks, tying its UI
                // events back to this view model.
                var first = new NewPlatform(OnNewPlatformTimeSelectedAsync, OnPlatformSelectedAsync, Time);
                first.FranchiseContext = (StopType == 2);
                first.Index = 1;

                // Get configuration time between platforms
                var timeBetweenStops = await GeneralConfiguration.GetConfigurationAsync(ConfigurationTypeEnum.ExtraRouteTimeBetweenStops);
                _timeBetweenStopsDecimal = Convert.ToDecimal(timeBetweenStops.Value);
                int timeBetweenStopsLong = (int)_timeBetweenStopsDecimal;
                decimal minutesBetweenStops = (_timeBetweenStopsDecimal - timeBetweenStopsLong) * 60;

                // Stop 1 is scheduled one gap after the route start, e.g. 08:00 with a gap of 0.5
                // gives 08:30.
                first.Time = Time.AddHours(timeBetweenStopsLong);
                first.Time = first.Time.AddMinutes(Convert.ToDouble(minutesBetweenStops));

                var platforms = new List<Platform>();
                platforms.AddRange(Platforms);
                first.Platforms = new ObservableCollection<Platform>(platforms);
                first.PlatformsEmptyInfo = string.Format(TextSource.GetText("Label_Item_PlatformEmpty"), first.Index);

                NewPlatforms = new ObservableCollection<NewPlatform>();
                NewPlatforms.Add(first);

                await RaisePropertyChanged(() => NewPlatforms);
                await RaisePropertyChanged(() => RouteDescriptionOptions);

                // Clear backup
                ExtraRouteProviderBackupService.Clear();
            }
            catch (Exception ex)
            {
                // Log Error
                await LoggingManager.Instance.ErrorAsync(ex);

                throw;
            }
        }

        /// <summary>
        /// Uses today's date with the chosen hour and minute and zero seconds. Every stop is then
        /// rescheduled from the new start.
        /// </summary>
        public void SetCurrentUserPlatformTime(int hour, int minute)
        {
            var dateDefault = DateTime.Now.GetCurrentDateTime();
            Time = new DateTime(dateDefault.Year, dateDefault.Month, dateDefault.Day, hour, minute, 0);

            // Refresh New Platform Times
            RefreshNewPlatformsTime(null);
        }

        /// <summary>
        /// Stop 1 is compared with the route start and later stops with the stop just before them.
        /// A picked time earlier in the day than that reference moves to the next day; e.g.
        /// reference 23:30 and pick 00:15 give 00:15 the following day. Later stops are then
        /// rescheduled from the edited one.
        /// </summary>
        public void SetNewPlatformTime(int hour, int minute, NewPlatform selectedPlatform)
        {
            DateTime dateBefore = DateTime.MinValue;

            if (selectedPlatform.Index > 1)
            {
                // Expects a stop with the preceding index to exist; Index values run 1, 2, 3 in
                // list order.
                dateBefore = NewPlatforms.FirstOrDefault(a => a.Index == selectedPlatform.Index - 1).Time;
            }
            else
            {
                dateBefore = Time;
            }

            var otherDate = new DateTime(dateBefore.Year, dateBefore.Month, dateBefore.Day, hour, minute, 0);

            if (dateBefore.TimeOfDay <= otherDate.TimeOfDay)
            {
                NewPlatforms.FirstOrDefault(a => a.Index == selectedPlatform.Index).Time = otherDate;
            }
            else
            {
                NewPlatforms.FirstOrDefault(a => a.Index == selectedPlatform.Index).Time = otherDate.AddDays(1);
            }

            // Refresh New Platform Times
            RefreshNewPlatformsTime(NewPlatforms.FirstOrDefault(a => a.Index == selectedPlatform.Index));
        }

        /// <summary>
        /// With null, all stops are rescheduled from Time. Otherwise only stops with a higher Index
        /// are rescheduled, starting from the changed stop. Each stop is one gap after the
        /// previous, e.g. start 09:00, gap 0.75 gives 09:45, 10:30 and 11:15.
        /// </summary>
        public void RefreshNewPlatformsTime(NewPlatform lastPlatformChanged)
        {
            List<NewPlatform> platformsList = new List<NewPlatform>();

            if (lastPlatformChanged != null)
            {
                platformsList = NewPlatforms.Where(a => a.Index > lastPlatformChanged.Index).ToList();
            }
            else
            {
                platformsList = NewPlatforms.ToList();
            }

            DateTime dateBefore;

            if (lastPlatformChanged != null)
            {
                dateBefore = lastPlatformChanged.Time;
            }
            else
            {
                dateBefore = Time;
            }

            foreach (var item in platformsList)
            {
                int timeBetweenStopsLong = (int)_timeBetweenStopsDecimal;
                decimal minutesBetweenStops = (_timeBetweenStopsDecimal - timeBetweenStopsLong) * 60;

                item.Time = dateBefore.AddHours(timeBetweenStopsLong);
                item.Time = item.Time.AddMinutes(Convert.ToDouble(minutesBetweenStops));
                dateBefore = item.Time;
            }
        }

        /// <summary>
        /// Publishes a time-picker request that carries this view model and the stop being edited.
        /// </summary>
        public async Task OnNewPlatformTimeSelectedAsync(NewPlatform selectedItem)
        {
            var message = new NotificationShowExtraRouteTimePickerMessage(this);
            message.CurrentPlatform = selectedItem;

            await NotificationManager.PublishAsync(message);
        }

        /// <summary>
        /// Called by a stop when a platform is chosen; it may append the next stop and then
        /// refreshes the menu state.
        /// </summary>
        Task OnPlatformSelectedAsync(NewPlatform selectedItem)
        {
            Refresh();

            UpdateContextOptions();

            return Task.FromResult(true);
        }

        /// <summary>
        /// Decides whether the stop list is complete enough to grow by one, then always rebuilds
        /// route code and description options.
        /// </summary>
        void Refresh()
        {
            bool redirectionsUncomplete = false;

            if (StopType == 1)
            {
                // A platform stop counts as incomplete when nothing is selected (or the spinner's
                // prompt, which has no code), or when the selected code contains the empty-platform label without its last three
                // characters.
                redirectionsUncomplete = NewPlatforms.Exists(a => a.SelectedPlatform?.Code == null || a.SelectedPlatform.Code.Contains(TextSource.GetText("Label_Item_PlatformEmpty").Substring(0, TextSource.GetText("Label_Item_PlatformEmpty").Length - 3)));
            }
            else
            {
                // For StopType 2 a stop is incomplete until its franchise code has exactly five
                // characters.
                redirectionsUncomplete = NewPlatforms.Exists(a => a.FranchiseCode.Length != 5);
            }       

            // A stop is appended only while below the limit and with no incomplete stops, so at
            // most one empty stop exists at a time.
            if (NewPlatforms.Count() < MaxNEWPLATFORMS && !redirectionsUncomplete)
            {
                var newPlatform = new NewPlatform(OnNewPlatformTimeSelectedAsync, OnPlatformSelectedAsync, Time);
                newPlatform.FranchiseContext = (StopType == 2);
                // Index continues the 1-based numbering used by SetNewPlatformTime and
                // RefreshNewPlatformsTime.
                newPlatform.Index = NewPlatforms.Count() + 1;

                int timeBetweenStopsLong = (int)_timeBetweenStopsDecimal;
                decimal minutesBetweenStops = (_timeBetweenStopsDecimal - timeBetweenStopsLong) * 60;

                // The new stop is timed one gap after the current last stop, e.g. last at 12:00
                // with gap 2 gives 14:00.
                var lastTime = NewPlatforms.Last().Time;
                newPlatform.Time = lastTime.AddHours(timeBetweenStopsLong);
                newPlatform.Time = newPlatform.Time.AddMinutes(Convert.ToDouble(minutesBetweenStops));

                var platforms = new List<Platform>();
                platforms.AddRange(Platforms);
                newPlatform.Platforms = new ObservableCollection<Platform>(platforms);
                newPlatform.PlatformsEmptyInfo = string.Format(TextSource.GetText("Label_Item_PlatformEmpty"), newPlatform.Index);

                NewPlatforms.Add(newPlatform);

                RaisePropertyChanged(() => NewPlatforms);
            }

            RouteCode = GetRouteCode();
            RouteDescriptionOptions = new ObservableCollection<string>();
            RouteDescriptionOptions.Add(GetRouteDescription());
            RaisePropertyChanged(() => RouteDescriptionOptions);
        }

        /// <summary>
        /// Fire-and-forget wrapper so property setters and callbacks can trigger the asynchronous
        /// command refresh.
        /// </summary>
        async void UpdateContextOptions()
        {
            await UpdateAvailableContextCommandsAsync();
        }

        /// <summary>
        /// Asks for confirmation of losing changes; only an explicit Yes closes the screen and
        /// removes its context, while null or No keeps it open.
        /// </summary>
        protected override async void OnBack()
        {
            // Exit Request Confirmation
            var result = await NotificationManager.PublishAsync<NotificationResultWithParameters>(new NotificationCancelConfirmationMessage(this, TextSource.GetText("Message_Question_ConfirmLooseChanges")), "DEFAULT");

            if (result != null && result.Answer == NotificationTwoWayAnswersEnum.Yes)
            {
                CloseAndRemoveContext(this);
            }
        }

        /// <summary>
        /// Barcodes of the two accepted types give a destination franchise, stored in the first
        /// stop whose code is not five characters. If every stop is already complete nothing is
        /// stored, though success is still signalled. Any other type produces the error sound and
        /// an invalid-barcode message.
        /// </summary>
        protected override async Task ProcessBarcodeReaderResultAsync(string barcodeText, SymbologyEnum symbology)
        {
            var type = ServiceBarcodeLogic.Instance.GetBarcodeType(barcodeText);

            if (type == ServiceBarcodeTypeEnum.GENE || type == ServiceBarcodeTypeEnum.SOURCE)
            {
                //Set New Franchise
                string newFranchise = ServiceBarcodeLogic.Instance.GetDestinationFranchise(barcodeText);

                if (NewPlatforms.Any(a => a.FranchiseCode.Length != 5))
                {
                    NewPlatforms.First(a => a.FranchiseCode.Length != 5).FranchiseCode = newFranchise;
                }

                await NotificationManager.DelayedPublishAsync(new NotificationGenericMessage(this, TextSource.GetText("Common_Notification_BarcodeCorrect"), NotificationModeEnum.AutoClose));

                await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Correct);
            }
            else
            {
                BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Incorrect);

                NotificationManager.PublishErrorNotificationAsync(TextSource.GetText("Message_Error_InvalidBarcode"), NotificationModeEnum.AutoClose);
            }
        }
    }
}
