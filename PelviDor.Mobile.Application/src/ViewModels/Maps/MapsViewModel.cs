/*
 * Shows a set of services, or the GPS positions of other users, as points on a map, and drives the
 * context menu around those points. Service identifiers arrive as JSON through Prepare and are
 * kept in the state bundle. Initialize turns them into service entities, and LoadServicesAsync
 * makes a Point from every service that has a GPS location; LoadUsersAsync does the same for user
 * positions fetched from synchronization. The private _servicesListEnabled flag picks which of the
 * two modes is shown and feeds both PageTitle and the menu rules in
 * UpdateAvailableContextCommands. Both loaders replace MapPoints, select its first entry and fall
 * back to MapEmptyPosition when nothing can be placed, after which menu options, barcode reads and
 * the filter commands act on SelectedMapPoint or reload the points.
 */
using GeoJSON.Net.Geometry;
using PelviDor.Mobile.Application.Core.Extensions;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Core.Models.Maps;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Presentation.Logic;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Services;
using JalvaNex.Libraries.Core.Attributes;
using JalvaNex.Libraries.Core.Services.ApplicationContext;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using JalvaNex.Libraries.Core.Services.Navigation;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Barcode.Common;
using JalvaNex.Plugins.Notification.Messages.OneWay;
using MvvmCross.Commands;
using MvvmCross.Exceptions;
using MvvmCross.Logging;
using MvvmCross.ViewModels;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;

namespace PelviDor.Mobile.Application.ViewModels.Maps
{
    /// <summary>
    /// MapsViewModel
    /// </summary>
    /// <seealso cref="PelviDorViewModel" />
    public class MapsViewModel : PelviDorViewModel, IExecutionViewModel, IMvxViewModel<MapsParameters>
    {
        #region Fields.

        /// <summary>
        /// Semicolon-separated latitude;longitude pair, in the same layout LoadUsersAsync splits
        /// user positions with; assigned to MapEmptyPosition whenever a load yields no points.
        /// </summary>
        public const string MADRID_POSITION = "40.420177;-3.703928";
        private readonly IColorManager _colorManager;
        /// <summary>
        /// True while services are shown and false while user positions are shown; it starts true,
        /// so the first load and the first title are for services, and ProcessOptionAsync flips it
        /// through the view-users and view-services options.
        /// </summary>
        private bool _servicesListEnabled = true;

        private ObservableCollection<Point> _mapPoints = new ObservableCollection<Point>();

        /// <summary>
        /// Identifiers of the services to show, deserialized from JSON in Prepare or
        /// ReloadFromBundle; InitializeAsync calls ToList on it, so it must be set before
        /// Initialize runs.
        /// </summary>
        private IEnumerable<string> _servicesIds;

        /// <summary>
        /// Service entities resolved from _servicesIds once in InitializeAsync; LoadServicesAsync
        /// rebuilds the points from this list on every reload and filter.
        /// </summary>
        private List<ServiceEntity> _services;

        /// <summary>
        /// Fetched in InitializeAsync and used by LoadUsersAsync, so loading users depends on
        /// initialization having finished.
        /// </summary>
        private Synchronization _synchronizationInstance;

        /// <summary>
        /// Read from the profile parameter at the end of InitializeAsync and false until then;
        /// gates the view-users and update-users menu options.
        /// </summary>
        private bool _allowViewMapUsers;
        private Point _selectedMapPoint;

        private int _selectedMapPointIndex;

        private string _mapEmptyPosition;

        /// <summary>
        /// Starts empty so the number condition is skipped on a filter run; the city value starts
        /// null, which IsNullOrEmpty skips the same way.
        /// </summary>
        private string _filterServiceNumberValue = string.Empty;
        private string _filterServiceCityValue;

        /// <summary>
        /// Handed to every Point the loaders build, so each point can start street view for its own
        /// coordinates.
        /// </summary>
        private readonly ICommand _streetViewCommand;
        private readonly ICommand _filterServicesCommand;
        private readonly ICommand _showAllServicesCommand;
        #endregion Fields.

        /// <summary>
        /// Initializes a new instance of the <see cref="MapsViewModel" /> class.
        /// </summary>
        public MapsViewModel(
            IServicesFacade servicesFacade,
            IColorManager colorManager)
            : base(servicesFacade)
        {
            _colorManager = colorManager ?? throw new ArgumentNullException(nameof(colorManager));
            // Street view takes the tapped Point as its parameter; the other two commands take
            // none and reload services.
            _streetViewCommand = new MvxCommand<Point>(OnShowStreetView);
            _showAllServicesCommand = new MvxCommand(OnShowAllServices);
            _filterServicesCommand = new MvxCommand(OnShowFilterServices);
        }

        #region Properties.

        protected IColorManager ColorManager => _colorManager;

        /// <summary>
        ///     Gets the screen title.
        /// </summary>
        public override string PageTitle
        {
            get
            {
                // Depends only on the mode flag, which does not notify by itself, so
                // ProcessOptionAsync raises PageTitle after each mode switch.
                if (!_servicesListEnabled)
                    return TextSource.GetText("Label_Title_Maps_Users");
                return TextSource.GetText("Label_Title_Maps");
            }
        }

        /// <summary>
        /// Maps points locations
        /// </summary>
        /// <value>List of points to show in the map with the netsted locations</value>
        public ObservableCollection<Point> MapPoints
        {
            get { return _mapPoints; }
            set
            {
                // Assigning a different collection notifies the view, while clearing or editing
                // the current collection does not raise this property.
                if (_mapPoints != value)
                {
                    _mapPoints = value;
                    RaisePropertyChanged(() => MapPoints);
                }
            }
        }

        /// <summary>
        /// Selected Map location
        /// </summary>
        public Point SelectedMapPoint
        {
            get { return _selectedMapPoint; }
            set
            {
                // Assigning the point that is already selected raises nothing.
                if (_selectedMapPoint != value)
                {
                    _selectedMapPoint = value;
                    RaisePropertyChanged(() => SelectedMapPoint);
                }
            }
        }

        /// <summary>
        /// Selected map point in MapList view
        /// </summary>
        public int SelectedMapPointIndex
        {
            get { return _selectedMapPointIndex; }
            set
            {
                // Unlike the other setters, this always raises the change, even for the same
                // index, so resetting to zero after a reload still notifies the list view.
                _selectedMapPointIndex = value;
                RaisePropertyChanged(() => SelectedMapPointIndex);
            }
        }

        public string MapEmptyPosition
        {
            get => _mapEmptyPosition;
            set
            {
                _mapEmptyPosition = value;
                RaisePropertyChanged(() => MapEmptyPosition);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can change barcode read type.
        /// </summary>
        /// <value><c>true</c> if this instance can change barcode read type; otherwise, <c>false</c>.</value>
        public override bool CanChangeBarcodeReadType => false;

        public string FilterServiceNumberValue
        {
            get => _filterServiceNumberValue;
            set
            {
                if (_filterServiceNumberValue != value)
                {
                    _filterServiceNumberValue = value;
                    RaisePropertyChanged(() => FilterServiceNumberValue);
                }
            }
        }

        public string FilterServiceCityValue
        {
            get => _filterServiceCityValue;
            set
            {
                if (_filterServiceCityValue != value)
                {
                    _filterServiceCityValue = value;
                    RaisePropertyChanged(() => FilterServiceCityValue);
                }
            }
        }

        public ICommand StreetViewCommand => _streetViewCommand;
        public ICommand FilterServicesCommand => _filterServicesCommand;
        public ICommand ShowAllServicesCommand => _showAllServicesCommand;

        #endregion Properties.

        #region Setup and lifecycle

        /// <summary>
        /// Create available commands
        /// </summary>
        /// <returns></returns>
        protected override IList<IOption> CreateProvidedContextCommands()
        {
            // Keeps the base options and appends the four map options, all routed to
            // ProcessOptionCommand, plus the shared barcode, search and advance options; whether
            // each one is active is decided later in UpdateAvailableContextCommands.
            var availableCommands = base.CreateProvidedContextCommands();

            availableCommands.Add(new OptionExtended(Constants.OPTIONBASE_VIEWUSERS, TextSource.GetText("Label_MenuItem_Maps_ShowOtherUsers"), ProcessOptionCommand));
            availableCommands.Add(new OptionExtended(Constants.OPTIONBASE_VIEWSERVICES, TextSource.GetText("Label_MenuItem_Maps_SeeServices"), ProcessOptionCommand));
            availableCommands.Add(new OptionExtended(Constants.OPTIONBASE_UPDATEUSERS, TextSource.GetText("Label_MenuItem_MapsUpdateUsers"), ProcessOptionCommand));
            availableCommands.Add(new OptionExtended(Constants.OPTIONBASE_SHOWADDRESS, TextSource.GetText("Label_MenuItem_MapsShowDirection"), ProcessOptionCommand));
            availableCommands.Add(OPTION_BARCODE);
            availableCommands.Add(OPTION_SEARCH);
            availableCommands.Add(OPTION_ADVANCE);
            return availableCommands;
        }

        /// <summary>
        ///     Updates the availability of commands.
        /// </summary>
        /// <returns></returns>
        public override void UpdateAvailableContextCommands()
        {
            base.UpdateAvailableContextCommands();

            // Each rule below needs the options menu to be hidden; beyond that they depend on the
            // mode flag, the profile permission and whether a point is selected.
            AvailableContextCommands.SafeUpdateOption("MENUITEMID_VIEWUSERS",
                o =>
                {
                    // Switching to users is offered only from services mode and only when the
                    // profile allows viewing other users.
                    o.IsActive = !IsMenuOptionsVisible && _servicesListEnabled && _allowViewMapUsers;
                });
            AvailableContextCommands.SafeUpdateOption("MENUITEMID_UPDATEUSERS",
                o =>
                {
                    // Refreshing users is offered only while users are already shown.
                    o.IsActive = !IsMenuOptionsVisible && !_servicesListEnabled && _allowViewMapUsers;
                });
            AvailableContextCommands.SafeUpdateOption("MENUITEMID_SHOWADDRESS",
                o =>
                {
                    o.IsActive = !IsMenuOptionsVisible && (SelectedMapPoint != null);
                });
            AvailableContextCommands.SafeUpdateOption("MENUITEMID_VIEWSERVICES",
                o =>
                {
                    o.IsActive = !IsMenuOptionsVisible && !_servicesListEnabled;
                });
            AvailableContextCommands.SafeUpdateOption("MENUITEMID_ADVANCE",
                o =>
                {
                    // Opening the service detail needs a selected point that is not of type
                    // UserSelected, since a user point's Number holds a user id rather than a
                    // service number.
                    o.IsActive = (
                        !IsMenuOptionsVisible
                        && _servicesListEnabled
                        && (SelectedMapPoint != null)
                        && (SelectedMapPoint.Type != PointTypeEnum.UserSelected));
                });
            AvailableContextCommands.SafeUpdateOption("MENUITEMID_BARCODE",
                o =>
                {
                    // Same condition as the advance option: barcode reading is offered only while
                    // a service point is selected in services mode.
                    o.IsActive = (
                        !IsMenuOptionsVisible
                        && _servicesListEnabled
                        && (SelectedMapPoint != null)
                        && (SelectedMapPoint.Type != PointTypeEnum.UserSelected));
                });
            AvailableContextCommands.SafeUpdateOption("MENUITEMID_SEARCH",
                o =>
                {
                    // Search needs services mode and a selected point.
                    o.IsActive = (
                        !IsMenuOptionsVisible
                        && (SelectedMapPoint != null && _servicesListEnabled));
                });
        }

        /// <summary>
        ///     Checks and processes the selected option.
        /// </summary>
        /// <returns></returns>
        public override async Task<bool> ProcessOptionAsync(string selectedOption)
        {
            // Returns true for every map option handled here; any other option goes to the base
            // class.
            switch (selectedOption)
            {
                case "MENUITEMID_VIEWUSERS":
                    // The flag is set before loading so that the title and the menu rules read
                    // users mode.
                    _servicesListEnabled = false;
                    await LoadUsersAsync();
                    await RaisePropertyChanged(() => PageTitle);
                    return true;
                case "MENUITEMID_UPDATEUSERS":
                    // isUpdate true keeps the current points on the map if the refresh fails.
                    await LoadUsersAsync(true);
                    await RaisePropertyChanged(() => PageTitle);
                    return true;
                case "MENUITEMID_SHOWADDRESS":
                    if (SelectedMapPoint != null)
                    {
                        // Publishes the selected point's coordinates and number so the view can
                        // show directions to it.
                        await NotificationManager.PublishAsync(
                            new NotificationShowMapPointDirections(this, SelectedMapPoint.Latitud.Value,
                                SelectedMapPoint.Longitud.Value, SelectedMapPoint.Number));
                    }

                    return true;
                case "MENUITEMID_VIEWSERVICES":
                    _servicesListEnabled = true;
                    // Clears both filter fields so they match the unfiltered reload that follows.
                    FilterServiceNumberValue = string.Empty;
                    FilterServiceCityValue = string.Empty;
                    await RaisePropertyChanged(() => PageTitle);
                    await LoadServicesAsync();
                    return true;
                case "MENUITEMID_BARCODE":
                    // Reuses the base barcode toggle command rather than handling the reader here.
                    this.BarcodeToggleCommand.Execute(null);
                    return true;
                case "MENUITEMID_ADVANCE":
                    await DoWorkAsync(async () =>
                    {
                        if ((SelectedMapPoint != null) && !string.IsNullOrEmpty(SelectedMapPoint.Number))
                        {
                            // The detail view gets a dictionary keyed by service number with empty
                            // values, serialized to JSON; for example, number "A1" gives one entry
                            // mapping "A1" to an empty string.
                            var servicesIdentifiers = new List<string> { SelectedMapPoint.Number };
                            
                            var servicesIdentifiersDictionary = servicesIdentifiers.ToDictionary(s => s, s => string.Empty);

                            var serviceIdsJson = JsonConverter.SerializeObject(servicesIdentifiersDictionary);

                            // Opens the detail for this single service as a standalone, offline
                            // quick-service pick, passing on the current barcode read type.
                            await NavigateAsync<ServicesDetailViewModel, ServicesDetailParameters>(
                                new ServicesDetailParameters
                                {
                                    Mode = InitializeModeEnum.StandAlone,
                                    JsonServicesId = serviceIdsJson,
                                    ServicePickType = ServicePickTypeEnum.QuickService,
                                    LastSelectedServiceId = SelectedMapPoint.Number,
                                    BarcodeReadType = BarcodeReadType,
                                    IsOnline = false,
                                    NavigateFromMain = false
                                });
                        }
                    }, TextSource.GetText("Message_Busy_Processing"));

                    return true;
                case "MENUITEMID_SEARCH":
                    // Asks the view, through a notification, to show the map search.
                    await NotificationManager.PublishAsync(new NotificationShowMapsSearchMessage(this));
                    return true;
                default:
                    return await base.ProcessOptionAsync(selectedOption);
            }
        }

        /// <summary>
        /// Prepares the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public void Prepare(MapsParameters parameter)
        {
            // MapsParameters.ServicesIds carries a JSON array of identifiers; this is where
            // _servicesIds is first set before Initialize.
            this._servicesIds = JsonConverter.DeserializeObject<IEnumerable<string>>(parameter.ServicesIds);
        }

        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            // Stored under the same key that ReloadFromBundle reads, so the id list survives the
            // view model being recreated.
            bundle.Data.Add("ServicesIds", JsonConverter.SerializeObject(_servicesIds));
            base.SaveStateToBundle(bundle);
        }

        protected override void ReloadFromBundle(IMvxBundle state)
        {
            base.ReloadFromBundle(state);
            // A missing key falls back to an empty string, which is what the deserializer then
            // receives.
            this._servicesIds = JsonConverter.DeserializeObject<IEnumerable<string>>(state.GetValue("ServicesIds", ""));
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        /// <returns></returns>
        public override async Task Initialize()
        {
            await base.Initialize();

            // InitializeAsync runs inside DoWorkAsync with the loading message, after the base
            // initialization has completed.
            await DoWorkAsync(() => InitializeAsync(), TextSource.GetText("Message_Busy_Loading"));
        }

        /// <summary>
        /// Initializes this instance asynchronously.
        /// </summary>
        /// <returns></returns>
        private async Task InitializeAsync()
        {
            // Kept for LoadUsersAsync, which needs it later.
            _synchronizationInstance = await Synchronization.Instance;

            var allServices = await AllServices.Instance;
            // Narrows all known services to the identifiers passed in.
            _services = allServices.GetServices(_servicesIds.ToList());

            await LoadServicesAsync();
            // Loaded after the first services load, so _allowViewMapUsers stays false until this
            // line completes.
            _allowViewMapUsers =
                await (await ProfileParametersFactory.LoadAndGetInstanceAsync()).GetParamValueAsync(ProfileParameterEnum
                    .BOOL_ENABLEVIEWMAPUSERS);
        }

        private void OnShowStreetView(Point obj)
        {
            // The navigation task is not awaited, so the handler returns at once.
            NavigateAsync<StreetViewModel, StreetViewParameters>(new StreetViewParameters()
            {
                Latitud = obj.Latitud.Value,
                Longitud = obj.Longitud.Value
            });
        }

        [DependsOn(nameof(SelectedMapPoint))]
        public void OnSelectMapPoint()
        {
            // Marked as depending on SelectedMapPoint; sets IsSelected on each point whose Number
            // equals the selected one's and clears it on the rest, so points that share a number
            // are all highlighted.
            var points = this.MapPoints;
            if (points is null)
            {
                return;
            }

            points.ForEach(p => p.IsSelected = p.Number == this.SelectedMapPoint.Number);
        }

        private async Task LoadServicesAsync(bool filter = false)
        {
            try
            {
                var points = new List<Point>();

                // Services without GPS get no point, and their count is reported once per load;
                // for example, three such services put 3 into the message.
                var noGPSServices = this._services.Count(s => !s.HasGpsLocation);
                if (noGPSServices > 0)
                {
                    await NotificationManager.DelayedPublishAsync(
                        new NotificationGenericMessage(this,
                            string.Format(TextSource.GetText("Message_Error_MapServicesWoGPSInfo"), noGPSServices)));
                }

                // SafeCount guards the point building; with no services, the list stays empty and
                // the map falls back to the default position.
                if (this._services.SafeCount() > 0)
                {
                    this._services.Where(a => a.HasGpsLocation).ToList().ForEach(p =>
                    {
                        // Delivery services and all others (Picking) get distinct point types,
                        // which the selection step below turns into their selected variants.
                        var pPoint = new Point(this, this._streetViewCommand)
                        {
                            Type = p.IsDeliveryType() ? PointTypeEnum.Delivery : PointTypeEnum.Picking,
                            Longitud = p.Longitud,
                            Latitud = p.Latitud,
                            Number = p.Number,
                            GpsIconName = p.GetGpsLocationIcon(),
                            ShowGpsIcon = true
                        };
                        
                        var formattedTime = p.GetTimeLimitFormatted();
                        ColorConfiguration colorConfiguration;

                        if (!string.IsNullOrEmpty(formattedTime))
                        {
                            var timeLimit = p.GetTimeLimit();

                            // A time limit on this fixed placeholder date counts as no date
                            // assigned and suppresses the day suffix.
                            bool isNoDateAssigned = timeLimit.Year == 1901 && timeLimit.Month == 1 && timeLimit.Day == 1;
                            // Whole days from the time limit to today, positive when the limit is
                            // past; for example, a limit on the 8th with today the 10th gives 2.
                            double elapsedDays = (DateTimeExtensions.GetCurrentDateTime(DateTime.Now).Date -
                                                  timeLimit.Date).TotalDays;

                            // No day suffix is added when the limit is today, when the service has
                            // an issue or when no date is assigned.
                            if (elapsedDays != 0 && !p.HasIssue() && !isNoDateAssigned)
                            {
                                // When overdue, the days follow a minus sign; 2 days gives "-2"
                                // after the formatted time.
                                if (p.IsOverdue(DateTimeExtensions.GetCurrentDateTime(DateTime.Now).Date))
                                    formattedTime = $"{formattedTime}-{elapsedDays}";
                                else
                                {
                                    // A future limit such as -3 days flips to "+3"; a past limit
                                    // that is not overdue, such as 2, appends 2 * -1, which prints
                                    // as "-2".
                                    if (elapsedDays < 0)
                                    {
                                        formattedTime = $"{formattedTime}+{(elapsedDays * -1)}";
                                    }
                                    else
                                        formattedTime = $"{formattedTime}{(elapsedDays * -1)}";
                                }
                            }

                            pPoint.FormattedTime = formattedTime;
                        }

                        // The colour comes from the service's category whether or not a time was
                        // formatted; with no configuration, the point keeps its default colour.
                        colorConfiguration = this.ColorManager.GetColorConfiguration(p.GetColorCategory());
                        if (colorConfiguration != null)
                        {
                            pPoint.FormattedTimeColor = colorConfiguration.ForegroundColor;
                        }

                        // Builds two lines, the street address and then the zip code with the
                        // town; the city filter searches this text.
                        var customerAddress = p.GetCustomerAddress().SafeTrim();
                        var zipCode = p.CustomerAddressZipcode.SafeTrim();
                        var location = p.CustomerAddressLocation.SafeTrim();

                        var aditionalInfo = new StringBuilder();
                        aditionalInfo.Append(customerAddress);
                        aditionalInfo.Append(Environment.NewLine);
                        aditionalInfo.Append($"{zipCode} {location}");

                        pPoint.AditionalInfo = aditionalInfo.ToString();

                        var idImagenCodigoRespuesta = p.GetImageId();
                        // Looks up the image name by the service's image id in the shared mapping.
                        pPoint.ServiceImage = Constants.ServicesImageMapping[idImagenCodigoRespuesta];
                        points.Add(pPoint);
                    });

                    if (points.Count() > 0)
                    {
                        // The first built point is marked selected and given its Selected type
                        // before filtering; the current collection is cleared before the new one
                        // is assigned.
                        var selected = points[0];
                        selected.IsSelected = true;
                        if (selected.Type == PointTypeEnum.Delivery)
                            selected.Type = PointTypeEnum.DeliverySelected;
                        else
                            selected.Type = PointTypeEnum.PickingSelected;

                        SelectedMapPointIndex = 0;
                        MapPoints.Clear();
                    }

                    // Both filters match case-insensitively by containment, the number filter on
                    // Number and the city filter on the two-line address text; for example, the
                    // number filter "12" keeps "A123".
                    if (filter)
                    {
                        if (!string.IsNullOrEmpty(FilterServiceNumberValue))
                        {
                            points = points.Where(a => a.Number.ToLower().SafeContains(FilterServiceNumberValue.ToLower())).ToList();
                        }

                        if (!string.IsNullOrEmpty(FilterServiceCityValue))
                        {
                            points = points.Where(a =>
                                a.AditionalInfo.ToLower().SafeTrim().SafeContains(FilterServiceCityValue.ToLower()))
                                .ToList();
                        }
                    }
                }

                // A new collection is always assigned, so the view rebinds even when no points
                // remain.
                MapPoints = new ObservableCollection<Point>(points);

                if (points.Count() > 0)
                {
                    // The first remaining point becomes SelectedMapPoint; after filtering, this
                    // may differ from the point flagged as selected above.
                    SelectedMapPoint = MapPoints.FirstOrDefault();
                    MapPoints.FirstOrDefault().IsSelected = true;
                    SelectedMapPointIndex = 0;
                }
                else
                {
                    // No points to show, so the map is centred on the default position.
                    MapEmptyPosition = MADRID_POSITION;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and rethrown, so DoWorkAsync or the command handlers receive
                // them.
                await LoggingManager.Instance.ErrorAsync(ex);
                throw;
            }
        }

        private async Task LoadUsersAsync(bool isUpdate = false)
        {
            try
            {
                // The result tuple carries the user GPS entries as its first item and the sync
                // outcome as its second.
                var gpsPoints = await _synchronizationInstance.GetFrachiseGpsInfoAsync();
                var response = gpsPoints.Item2;
                if (response != SyncResultEnum.Succeeded)
                {
                    // A failed first load leaves an empty map, while a failed refresh keeps the
                    // previous positions.
                    if (!isUpdate)
                    {
                        MapPoints = new ObservableCollection<Point>();
                    }
                    await NotificationManager.PublishErrorNotificationAsync(TextSource.GetText("Message_Error_LoadUsersInfo"));
                    return;
                }

                var gpsInfos = gpsPoints.Item1;
                // A successful call with null entries leaves the map unchanged.
                if (gpsInfos != null)
                {
                    var points = new List<Point>();

                    foreach (var p in gpsInfos)
                    {
                        if (!string.IsNullOrEmpty(p.GpsInformation))
                        {
                            // GpsInformation holds "latitude;longitude" with a dot decimal
                            // separator, so "40.4;-3.7" parses to 40.4 and -3.7; entries with
                            // fewer than two parts are skipped, and unparsable numbers throw into
                            // the catch below.
                            var values = p.GpsInformation.Split(';');
                            if (values.Count() >= 2)
                            {
                                var latitud = double.Parse(values[0], CultureInfo.InvariantCulture);
                                var longitud = double.Parse(values[1], CultureInfo.InvariantCulture);

                                var pPoint = new Point(this, _streetViewCommand);
                                pPoint.Type = PointTypeEnum.User;
                                pPoint.Longitud = longitud;
                                pPoint.Latitud = latitud;
                                pPoint.Number = p.UserId;
                                // Shows only the last five characters of the user id, so
                                // "USR0012345" becomes "12345"; an id shorter than five characters
                                // makes Substring throw.
                                pPoint.NumberFormatted = p.UserId.Substring(p.UserId.Length - 5);
                                // Shows the day/month and time of the user's last sync in a fixed
                                // grey.
                                pPoint.FormattedTime = string.IsNullOrEmpty(p.LastSyncTime.ToString()) ? string.Empty : p.LastSyncTime.ToString("dd/MM HH:mm");
                                pPoint.FormattedTimeColor = Color.FromArgb(117, 117, 117);
                                pPoint.IsUserType = true;

                                // Three lines: user name, device model and ESN.
                                var aditionalInfo = new StringBuilder();
                                aditionalInfo.Append(p.Username);
                                aditionalInfo.Append(Environment.NewLine);
                                aditionalInfo.Append(p.DeviceModel);
                                aditionalInfo.Append(Environment.NewLine);
                                aditionalInfo.Append(p.ESN);

                                pPoint.AditionalInfo = aditionalInfo.ToString();
                                pPoint.ServiceImage = "ic_list_user";

                                points.Add(pPoint);
                            }
                        }
                    }

                    if (points.Count() > 0)
                    {
                        // The first user point gets the UserSelected type, which keeps the
                        // service-only options inactive.
                        var selected = points[0];
                        selected.IsSelected = true;
                        selected.Type = PointTypeEnum.UserSelected;
                        SelectedMapPointIndex = 0;
                        MapPoints.Clear();
                    }

                    // Replaced even when empty, in which case the default position is used
                    // instead.
                    MapPoints = new ObservableCollection<Point>(points);
                    if (MapPoints.Count() > 0)
                    {
                        MapPoints.FirstOrDefault().IsSelected = true;
                        SelectedMapPoint = MapPoints.FirstOrDefault();
                        SelectedMapPointIndex = 0;
                    }
                    else
                    {
                        MapEmptyPosition = MADRID_POSITION;
                    }
                }
            }
            catch (Exception ex)
            {
                await LoggingManager.Instance.ErrorAsync(ex);
                throw;
            }
        }

        /// <summary>
        /// Processes the barcode reader result.
        /// </summary>
        /// <param name="barcodeText">The barcode text.</param>
        /// <param name="symbology">The symbology.</param>
        /// <returns></returns>
        protected override async Task ProcessBarcodeReaderResultAsync(string barcodeText, SymbologyEnum symbology)
        {
            // Empty reads are ignored.
            if (!string.IsNullOrEmpty(barcodeText))
            {
                // A barcode that fails validation and a valid one with no matching point on the
                // map both produce the same not-found message with the raw barcode.
                if (!ServiceBarcodeLogic.Instance.Validate(barcodeText))
                {
                    await NotificationManager.DelayedPublishAsync(new NotificationGenericMessage(this,
                         string.Format(TextSource.GetText("Message_Error_MapsServiceNotFound"), barcodeText)));
                    return;
                }

                // Compares the service number taken from the barcode with each point's Number, and
                // the first match becomes the selected point.
                if (MapPoints.Exists(a => a.Number == ServiceBarcodeLogic.Instance.GetServiceNumber(barcodeText)))
                {
                    SelectedMapPoint = MapPoints.FirstOrDefault(a => a.Number == ServiceBarcodeLogic.Instance.GetServiceNumber(barcodeText));
                }
                else
                {
                    await NotificationManager.DelayedPublishAsync(new NotificationGenericMessage(this,
                         string.Format(TextSource.GetText("Message_Error_MapsServiceNotFound"), barcodeText)));
                }
            }
        }

        private async void OnShowAllServices()
        {
            // Clears both filters before the unfiltered reload so the entry fields match what the
            // map shows.
            FilterServiceNumberValue = string.Empty;
            FilterServiceCityValue = string.Empty;

            await LoadServicesAsync();
        }

        private async void OnShowFilterServices()
        {
            // Reloads with filter true, applying the current number and city values to the rebuilt
            // points.
            await LoadServicesAsync(true);
        }

        #endregion Setup and lifecycle
    }
}
