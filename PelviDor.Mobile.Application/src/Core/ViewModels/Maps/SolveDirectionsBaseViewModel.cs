/*
 * Drives a map screen where the user gives a GPS position to services whose address is unresolved
 * (new-address mode) or corrects the position of services that already have one (correct mode),
 * chosen by CorrectDirectionsContext. LoadServicesAsync turns the matching Services into map
 * Points, and a place picked on the map or found by search is held in _latitude/_longitude until
 * the Confirm option writes it. Confirm writes the position to the selected service and to every
 * current-user service at the same locality and street, sends a geolocation mobile operation for
 * each and removes each from the list. Changing the selected point resets the pending position and
 * the page title. When no points remain, the screen returns to the signature flow or to the main
 * screen.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Core.Models.Maps;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Application.ViewModels.Maps;
using PelviDor.Mobile.Application.ViewModels.Signatures;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic.Messaging;
using PelviDor.Mobile.Business.Logic.MobileOperations;
using PelviDor.Mobile.Business.Logic.Notifications;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Services;
using JalvaNex.Libraries.Core.Attributes;
using JalvaNex.Libraries.Core.Services.ApplicationContext;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using JalvaNex.Libraries.Core.Services.Navigation;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Notification;
using JalvaNex.Plugins.Notification.Messages.OneWay;

namespace PelviDor.Mobile.Application.Core.ViewModels.Maps
{
    public abstract class SolveDirectionsBaseViewModel : PelviDorViewModel
    {
        /// <summary>
        /// Protected access to the injected colour manager, used by LoadServicesAsync to colour
        /// each point's time label.
        /// </summary>
        protected IColorManager ColorManager =>
            _colorManager;

        protected INotificationService NotificationService =>
            _notificationService;

        /// <summary>
        /// Written to MapEmptyPosition when LoadServicesAsync produces no points, in
        /// "latitude;longitude" form.
        /// </summary>
        public const string MADRID_POSITION = "40.420177;-3.703928";

        private readonly IColorManager _colorManager;

        private readonly INotificationService _notificationService;

        public string GoogleApiKey
        {
            get;
            set;
        }

        public IEnumerable<string> ServicesIds;
        /// <summary>
        /// Working list of candidate services. It must be set before LoadServicesAsync or selection
        /// handling run, because they call Remove, GroupBy and FirstOrDefault on it directly.
        /// Confirmed or removed services are taken out of it.
        /// </summary>
        public List<ServiceEntity> Services;
        public string CountryCode
        {
            get;
            set;
        }
        /// <summary>
        /// Pending picked latitude and longitude. Confirm is only offered while both have values,
        /// and selection changes set them back to null.
        /// </summary>
        private double? _latitude;
        private double? _longitude;
        /// <summary>
        /// Formatted address of the last picked or searched place; UpdateServiceCoordinatesAsync
        /// sends it in place of the address it is given.
        /// </summary>
        private string _addressFormatted;
        private string _countryCode;
        private string _placeId;
        /// <summary>
        /// Provider tag sent with the mobile operation: "PP.Google" after a map pick, "PA.Google"
        /// after an address search.
        /// </summary>
        private string _solveType = "";
        /// <summary>
        /// Number of the point that was selected at the previous selection change, used to compare
        /// the old and new customer addresses.
        /// </summary>
        private string _lastServiceNumber = "";
        /// <summary>
        /// One entry is appended per service whose coordinates were written. It must be created
        /// before a confirm, because entries are added to it and it is counted there.
        /// </summary>
        public List<ServiceGpsLocation> ServiceGpsLocationList;
        public bool NavigateFromPlanRoute;
        public bool NavigateFromSignature;
        /// <summary>
        /// Raw place result passed through unchanged into the mobile operation's SerializedResult.
        /// </summary>
        public string SerializedResult = "";
        /// <summary>
        /// True lists services that already have a GPS location (correct mode); false lists those
        /// without (new-address mode). It also picks the title label, whether a selection change
        /// clears coordinates, and the operation State "Fix" or "New".
        /// </summary>
        public bool CorrectDirectionsContext;

        #region ViewModel Public properties

        private string _pageTitle;
        public string PageTitle
        {
            get
            {
                return this._pageTitle;
            }
            set
            {
                if (this._pageTitle != value)
                {
                    this._pageTitle = value;
                    this.RaisePropertyChanged(() => this.PageTitle);
                }
            }
        }

        private string _direction;
        public string Direction
        {
            get
            {
                return this._direction;
            }

            set
            {
                if (this._direction != value)
                {
                    this._direction = value;
                    this.RaisePropertyChanged(() => this.Direction);
                }
            }
        }

        private ObservableCollection<Point> _mapPoints = new ObservableCollection<Point>();
        public ObservableCollection<Point> MapPoints
        {
            get
            {
                return this._mapPoints;
            }
            set
            {
                if (_mapPoints != value)
                {
                    this._mapPoints = value;
                    this.RaisePropertyChanged(() => this.MapPoints);
                }
            }
        }

        private Point _selectedMapPoint;
        public Point SelectedMapPoint
        {
            get
            {
                return _selectedMapPoint;
            }
            set
            {
                if (_selectedMapPoint != value)
                {
                    _selectedMapPoint = value;
                    this.RaisePropertyChanged(() => this.SelectedMapPoint);
                }
            }
        }

        private int _selectedMapPointIndex;
        public int SelectedMapPointIndex
        {
            get
            {
                return _selectedMapPointIndex;
            }
            set
            {
                // Unlike the other setters, this one raises the change even when the value is the
                // same.
                _selectedMapPointIndex = value;
                this.RaisePropertyChanged(() => this.SelectedMapPointIndex);
            }
        }

        private string _mapEmptyPosition;
        public string MapEmptyPosition
        {
            get
            {
                return _mapEmptyPosition;
            }
            set
            {
                _mapEmptyPosition = value;
                this.RaisePropertyChanged(() => this.MapEmptyPosition);
            }
        }

        public override bool CanChangeBarcodeReadType
        {
            get
            {
                // barcode button visibility
                return false;
            }
        }
        #endregion

        #region Constructor

        public SolveDirectionsBaseViewModel(IServicesFacade servicesFacade, IColorManager colorManager, INotificationService notificationService)
            : base(servicesFacade)
        {
            // Both dependencies are required; a null argument throws at construction.
            this._colorManager = colorManager ?? throw new ArgumentNullException(nameof(colorManager));
            this._notificationService = notificationService ?? throw new ArgumentNullException(nameof(notificationService));
        }

        #endregion

        #region Menú contextual
        //this is the method to the contextual menu
        protected override IList<IOption> CreateProvidedContextCommands()
        {
            // The four screen options are appended after the base options; their availability is
            // set by ids in UpdateAvailableContextCommands.
            IList<IOption> options = base.CreateProvidedContextCommands();

            //select point from map option
            options.Add(new OptionExtended(
                Constants.OPTIONBASE_SELECTFROMMAP,
                this.TextSource.GetText("Label_Item_PickMapLocation"),
                ProcessOptionCommand, true, false, Array.Empty<string>()));

            //barcode option
            options.Add(OPTION_BARCODE);

            //Confirm
            options.Add(OPTION_CONFIRM);

            //remove service
            options.Add(new OptionExtended(
                Constants.OPTIONBASE_REMOVESERVICE,
                this.TextSource.GetText("ServiceDetailsView_MsgBoxOptions_Remove"),
                ProcessOptionCommand, false, false, Array.Empty<string>()));

            return options;
        }

        public override void UpdateAvailableContextCommands()
        {
            base.UpdateAvailableContextCommands();

            //Always no visible when side menu is opened
            this.AvailableContextCommands.SafeUpdateOption("MENUITEMID_SELECTFROMMAP", o => {
                // Picking from the map is hidden while the side menu is open.
                o.IsActive = !IsMenuOptionsVisible;
            });

            //barcode
            this.AvailableContextCommands.SafeUpdateOption("MENUITEMID_BARCODE", o => {
                o.IsActive = !IsMenuOptionsVisible;
            });

            //Confirm
            this.AvailableContextCommands.SafeUpdateOption("MENUITEMID_CONFIRM", o => {
                // Confirm needs a closed side menu and both pending coordinates.
                o.IsActive = !IsMenuOptionsVisible && this.CanSavePickedLocation();
            });

            //Remove service
            this.AvailableContextCommands.SafeUpdateOption("MENUITEMID_REMOVESERVICE", o => {
                // Remove only appears with more than one point, so the last remaining point cannot
                // be removed from the menu. A null MapPoints makes the comparison false.
                o.IsActive = !IsMenuOptionsVisible && this.MapPoints?.Count > 1;
            });

        }

        /// <summary>
        /// Every option handled here reports true; other ids go to the base class.
        /// </summary>
        public override async Task<bool> ProcessOptionAsync(string selectedOption)
        {
            switch (selectedOption)
            {
                case "MENUITEMID_SELECTFROMMAP":
                    {
                        // Publishes a message carrying this view model, so the map-pick UI can
                        // report back through SetPickedPlaceAsync.
                        await this.NotificationManager.PublishAsync(new NotificationSolveAddressPickPlaceMessage(this));
                        return true;
                    }
                case "MENUITEMID_BARCODE":
                    {
                        this.BarcodeToggleCommand.Execute(null);
                        return true;
                    }

                case "MENUITEMID_CONFIRM":
                    {
                        await this.ConfirmPickedLocationAsync();
                        return true;
                    }

                case "MENUITEMID_REMOVESERVICE":
                    {
                        await this.RemoveCurrentServiceFromListAsync();
                        return true;
                    }

                default:
                    {
                        return await base.ProcessOptionAsync(selectedOption);
                    }
            }
        }

        #endregion

        #region Methods
        public async Task SetPickedPlaceAsync(double latitude, double longitude, string addressFormatted, string placeId, string countryCode, string placeResult)
        {
            await this.SetPlaceAsync(addressFormatted, latitude, longitude, placeId, countryCode, true);

            // The provider tag and raw result are only set if SetPlaceAsync returns without
            // throwing.
            this._solveType = "PP.Google";
            this.SerializedResult = placeResult;

        }

        public async Task OnSelectedPlaceAsync(string address, string name, double latitude, double longitude, string placeId, string countryCode, string placeResult)
        {
            //If selected address is not exact
            if (!(address?.Contains(",") ?? false))
            {
                await this.NotificationManager.DelayedPublishAsync(new NotificationGenericMessage(this, TextSource.GetText("Message_Info_ResolvedAddressIsNotExact")));
            }

            await this.SetPlaceAsync(address, latitude, longitude, placeId, countryCode, false);

            this._solveType = "PA.Google";
            this.SerializedResult = placeResult;
        }

        /// <summary>
        /// Holds the new pending position and moves the selected point's marker to it, so the user
        /// sees the candidate before confirming. It then refreshes the options, which can enable
        /// Confirm, and the title.
        /// </summary>
        private async Task SetPlaceAsync(string address, double latitude, double longitude, string placeId, string countryCode, bool placePicked)
        {
            try
            {
                this._latitude = latitude;
                this._longitude = longitude;
                this._addressFormatted = address;
                this._countryCode = countryCode;
                this._placeId = placeId;

                if (this.SelectedMapPoint != null)
                {
                    string lastServiceNumber = this.SelectedMapPoint.Number;

                    // The point is looked up again by service number, and its coordinates are
                    // changed in place.
                    Point point = this.MapPoints.SafeFirstOrDefault(s => s.Number == lastServiceNumber);
                    if (point != null)
                    {
                        point.Latitud = this._latitude;
                        point.Longitud = this._longitude;
                        // The point was changed in place, so MapPoints is raised to make the map
                        // redraw the marker.
                        await this.RaisePropertyChanged(() => this.MapPoints);
                        SelectedMapPoint = this.MapPoints.SafeFirstOrDefault(s => s.Number == lastServiceNumber);
                    }
                }

                this._latitude = latitude;
                this._longitude = longitude;
                this._placeId = placeId;

                // Refreshing the options here is what makes Confirm appear once both coordinates
                // are set.
                await this.UpdateAvailableContextCommandsAsync();
                await this.RaisePropertyChanged(() => PageTitle);
            }
            catch (Exception ex)
            {
                await LoggingManager.Instance.ErrorAsync(ex);
                throw;
            }
        }

        //Validate if the confirm button show and if not point selected
        private bool CanSavePickedLocation()
        {
            return this._latitude.HasValue && this._longitude.HasValue;
        }

        /// <summary>
        ///     Selected service changed
        /// </summary>
        [DependsOn(nameof(SelectedMapPoint), includeCommands: false)]
        private async Task OnSelectedServiceChangedAsync()
        {
            try
            {
                string lastServiceAddress = "";
                string currentServiceAddress = "";

                //save the last service id and if has set coordinates save it
                ServiceEntity lastPoint = this.Services.FirstOrDefault(a => a.Number == this._lastServiceNumber);
                // Address of the previously selected service. It is empty on the first selection
                // because _lastServiceNumber starts as "".
                lastServiceAddress = lastPoint?.GetCustomerAddress();

                //reset the selected point
                this._lastServiceNumber = "";

                // Clean the last selected service data
                if (this.SelectedMapPoint != null)
                {
                    //Clear last service geoinfo if search context is New Address Mode
                    if (!this.CorrectDirectionsContext)
                    {
                        // In new-address mode the newly selected point loses any coordinates it
                        // had, so its marker waits for a fresh pick.
                        SelectedMapPoint.Latitud = null;
                        this.SelectedMapPoint.Longitud = null;
                    }

                    //Save last service serial to clear coordinates
                    this._lastServiceNumber = this.SelectedMapPoint.Number;

                    //Set service address for searching
                    var service = this.Services.FirstOrDefault(a => a.Number == this._lastServiceNumber);
                    currentServiceAddress = service?.GetCustomerAddress();

                    //Clear last service geoinfo if search context is New Address Mode 
                    var point = this.MapPoints.First(s => s.Number == this._lastServiceNumber);
                    if (point != null && !this.CorrectDirectionsContext)
                    {
                        point.Latitud = null;
                        point.Longitud = null;
                    }
                }

                //Clear current service geoinfo if search context is New Address Mode 
                if (!this.CorrectDirectionsContext)
                {
                    this._latitude = null;
                    this._longitude = null;
                }

                //Si la direcciones es la misma no borramos la geoinfo.
                if (string.IsNullOrEmpty(lastServiceAddress) || string.IsNullOrEmpty(currentServiceAddress) || lastServiceAddress != currentServiceAddress)
                {
                    this._latitude = null;
                    this._longitude = null;
                }

                //Update commands
                await UpdateAvailableContextCommandsAsync();

                // ************************* Title config ************************************

                int totalServices = this.Services.GroupBy(a => a.GetCustomerAddress()).SafeCount();
                int partialCounter = GetTitlePartialCounter();

                if (this.CorrectDirectionsContext)
                {
                    this.PageTitle = $"{this.TextSource.GetText("Label_item_CorrectAddresses")} {partialCounter}/{totalServices}";
                }
                else
                {
                    this.PageTitle = $"{this.TextSource.GetText("Label_Item_SolveDirections")} {partialCounter}/{totalServices}";
                }

                await this.RaisePropertyChanged(() => this.PageTitle);
                var msg = new NotificationMapPointsClearMessage(this);
                // The view is told to clear its search text under the same condition that dropped
                // the pending position.
                msg.ClearSearchText = string.IsNullOrEmpty(lastServiceAddress) || string.IsNullOrEmpty(currentServiceAddress) || lastServiceAddress != currentServiceAddress;
                await NotificationManager.PublishAsync(msg);
                // *********************************************************************

            }
            catch (Exception ex)
            {

                await LoggingManager.Instance.ErrorAsync(ex);
                throw;
            }

        }

        /// <summary>
        /// Writes the pending position to the selected service and to its same-address siblings,
        /// then leaves the screen if nothing is left to solve.
        /// </summary>
        private async Task ConfirmPickedLocationAsync()
        {
            // Read once up front, so every update below uses the position as it was when Confirm
            // was chosen.
            double? lat = this._latitude;
            double? lon = this._longitude;

            //services with same address
            List<string> servicesWiSameAddress = new List<string>();

            string location = "";
            string address = "";
            string lastServiceNumber = "";

            // Sets lat and lon in the selected service and recalcule the list
            if (this.SelectedMapPoint != null)
            {
                lastServiceNumber = this.SelectedMapPoint.Number;
                // The selected service's locality and street are the keys used to find its
                // siblings.
                ServiceEntity service = this.Services.First(s => s.Number == lastServiceNumber);
                if (service != null)
                {
                    location = service.GetCustomerAddressLocation();
                    address = service.GetCustomerAddress();
                }
            }

            // Siblings are current-user services from AllServices whose locality and address match
            // the keys after trimming and lower-casing. The selected service itself is excluded,
            // so it is not written twice.
            servicesWiSameAddress = ((await AllServices.Instance).GetCurrentUserServices(false).Where(a => a.GetCustomerAddressLocation().Trim().ToLower() == location.Trim().ToLower() && a.GetCustomerAddress().Trim().ToLower() == address.Trim().ToLower() && a.Number != lastServiceNumber)).Select(a => a.Number).ToList();

            if (this.SelectedMapPoint != null)
            {
                // The selected service is written first, with itself as parent. Each sibling then
                // gets the selected number as ParentServiceNumber. For example, S1 selected with
                // S2 and S3 at the same address gives three updates, all with parent S1.
                await UpdateServiceCoordinatesAsync(location, address, lat, lon, this.SelectedMapPoint.Number, this._countryCode, true, lastServiceNumber);
            }

            foreach (string serviceNumber in servicesWiSameAddress)
            {
                await UpdateServiceCoordinatesAsync(location, address, lat, lon, serviceNumber, this._countryCode, true, lastServiceNumber);
            }

            await this.RaisePropertyChanged(() => this.PageTitle);
            await this.UpdateAvailableContextCommandsAsync();

            // Each update removes its service from Services through LoadServicesAsync, so an empty
            // map means every listed service has been handled. A null MapPoints is not treated as
            // empty.
            if (this.MapPoints?.Count() == 0)
            {
                //Comprobamos si el servicio existía en la lista de puntos remotos. Tenemos que mandar el mensaje para que se hagan los ajustes oportunos
                //y si el punto es el unico punto de Entrega/Recogida informar y regresar a la pantalla anterior
                if (this.ServiceGpsLocationList.Count() > 0)
                {
                    // Collected positions are published only if at least one service was written.
                    await this.NotificationService.PublishAsync(new NotificationRefreshServiceGpsLocationMessage(this, this.ServiceGpsLocationList));
                }

                if (this.NavigateFromSignature)
                {
                    SignatureParameters parameters = new SignatureParameters
                    {
                        SignatureViewNavigation = new SignatureViewModelNavigation(this.Mode, false, "", false, false)
                    };

                    // The navigation stack is cleared before pushing, so back does not return to
                    // this map.
                    await this.NavigateAsync<SignatureViewModel, SignatureParameters>(parameters, NavigationStackModeEnum.ClearBeforePush);
                }
                else
                {
                    this.OnGoToMain();
                }

            }
        }

        /// <summary>
        /// Loads the services and recalculates the index.
        /// </summary>
        public async Task LoadServicesAsync(string serviceToRemove = "")
        {
            try
            {
                if (!string.IsNullOrEmpty(serviceToRemove))
                {
                    // If no service has that number, Remove is given null and the list stays as it
                    // was.
                    this.Services.Remove(this.Services.FirstOrDefault(s => s.Number == serviceToRemove));
                }

                List<Point> points = new List<Point>();
                
                if (this.Services.SafeCount() > 0)
                {
                    // Only services whose HasGpsLocation equals the mode flag are shown, sorted by
                    // customer address so that GetTitlePartialCounter counts addresses in the same
                    // order.
                    this.Services.Where(a => a.HasGpsLocation == this.CorrectDirectionsContext).OrderBy(a => a.GetCustomerAddress()).ToList().ForEach(p =>
                    {
                        try
                        {
                            Point actualPoint = new Point(this);
                            actualPoint.Type = p.IsDeliveryType() ? PointTypeEnum.Delivery : PointTypeEnum.Pickup;

                            actualPoint.Longitud = p.Longitud;
                            actualPoint.Latitud = p.Latitud;
                            actualPoint.Number = p.Number;
                            actualPoint.GpsIconName = p.GetGpsLocationIcon();
                            actualPoint.ShowGpsIcon = true;

                            string timeLimitFormatted = p.GetTimeLimitFormatted();
                            if (!string.IsNullOrEmpty(timeLimitFormatted))
                            {
                                DateTime timeLimit = p.GetTimeLimit();
                                // A time limit of 1 January 1901 counts as isNewTime and never
                                // gets a day suffix.
                                bool isNewTime = timeLimit.Year == 1901 && timeLimit.Month == 1 && timeLimit.Day == 1;

                                // Whole days from the time limit's date to today's date; positive
                                // means the limit has passed.
                                TimeSpan computedTime = DateTimeExtensions.GetCurrentDateTime(DateTime.Now).Date - timeLimit.Date;

                                if (computedTime.TotalDays != 0 && !p.HasIssue() && !isNewTime)
                                {
                                    //El servicio está en lista negra
                                    if (p.IsOverdue())
                                    {
                                        // For an overdue service whose limit was 3 days ago,
                                        // TotalDays is 3 and the label becomes "X-3".
                                        timeLimitFormatted = string.Format("{0}-{1}", timeLimitFormatted, computedTime.TotalDays);
                                    }
                                    else if (computedTime.TotalDays < 0)
                                    {
                                        // For a limit 2 days ahead, TotalDays is -2 and the label
                                        // becomes "X+2".
                                        timeLimitFormatted = string.Format("{0}+{1}", timeLimitFormatted, computedTime.TotalDays * -1);
                                    }
                                    else
                                    {
                                        // For a past limit that is not overdue, the sign is
                                        // flipped: 3 days ago gives "X-3", the same text the
                                        // overdue branch produces.
                                        timeLimitFormatted = string.Format("{0}{1}", timeLimitFormatted, computedTime.TotalDays * -1);
                                    }
                                }
                                actualPoint.FormattedTime = timeLimitFormatted;
                            }

                            ColorConfiguration colorConfiguration = this.ColorManager.GetColorConfiguration(p.GetColorCategory(false));

                            if (colorConfiguration != null)
                            {
                                actualPoint.FormattedTimeColor = colorConfiguration.ForegroundColor;
                            }

                            // Builds the customer line "Name, contact"; either part is left out
                            // when it is empty.
                            StringBuilder sbContactInfo = new StringBuilder();
                            if (!string.IsNullOrEmpty(p.CustomerName))
                            {
                                sbContactInfo.Append(string.Format("{0}", p.CustomerName.Trim()));
                            }

                            //Contact
                            string contactInfo = p.GetPrimaryCustomerContact();

                            if (!string.IsNullOrEmpty(contactInfo))
                            {
                                contactInfo = p.GetPrimaryCustomerContact().SafeTrim();
                                sbContactInfo.Append(string.Format(", {0}", contactInfo));
                            }

                            actualPoint.AditionalInfoCustomer = sbContactInfo.ToString();
                            string street = p.GetCustomerAddress().SafeTrim();
                            string zipCode = p.CustomerAddressZipcode.SafeTrim();
                            string city = p.CustomerAddressLocation.SafeTrim();

                            StringBuilder sbDirInfo = new StringBuilder();

                            // Builds the street on one line, then "zip city" on a second line, but
                            // only when both zip and city are present.
                            if (!string.IsNullOrEmpty(street))
                            {
                                sbDirInfo.Append(street);
                                sbDirInfo.Append(Environment.NewLine);
                            }
                            if (!string.IsNullOrEmpty(zipCode) && !string.IsNullOrEmpty(city))
                            {
                                sbDirInfo.Append(string.Format("{0} {1}", zipCode, city));
                            }

                            actualPoint.AditionalInfo = sbDirInfo.ToString();

                            string idImg = p.GetImageId();

                            if (!string.IsNullOrEmpty(idImg))
                            {
                                actualPoint.ServiceImage = Constants.ServicesImageMapping[idImg];
                            }

                            // Any exception thrown while building a point is swallowed by the
                            // catch below, so that service is simply left off the map.
                            points.Add(actualPoint);

                        }
                        catch (Exception)
                        {

                        }

                    });

                    //map points
                    if (points.Count() > 0)
                    {
                        // The first point in address order starts selected, and its type changes
                        // to the matching selected variant; any non-Delivery type becomes
                        // PickingSelected.
                        points[0].IsSelected = true;
                        if (points[0].Type == PointTypeEnum.Delivery)
                        {
                            points[0].Type = PointTypeEnum.DeliverySelected;
                        }
                        else
                        {
                            points[0].Type = PointTypeEnum.PickingSelected;
                        }

                        this.MapPoints.Clear();
                    }
                }

                // Replacing the collection raises MapPoints even when the list is empty. With no
                // points, the map is centred on MapEmptyPosition instead.
                this.MapPoints = new ObservableCollection<Point>(points);
                if (points.Count() > 0)
                {
                    this.MapPoints.FirstOrDefault().IsSelected = true;
                }
                else
                {
                    this.MapEmptyPosition = MADRID_POSITION;
                }

                int totalServices = this.Services.GroupBy(a => a.GetCustomerAddress()).SafeCount();
                int partialCounter = GetTitlePartialCounter();
                if (this.CorrectDirectionsContext)
                {
                    this.PageTitle = $"{this.TextSource.GetText("Label_item_CorrectAddresses")} {partialCounter}/{totalServices}";
                }
                else
                {
                    this.PageTitle = $"{this.TextSource.GetText("Label_Item_SolveDirections")} {partialCounter}/{totalServices}";
                }

                await this.UpdateAvailableContextCommandsAsync();

            }
            catch (Exception ex)
            {
                await LoggingManager.Instance.ErrorAsync(ex);
                throw;
            }

        }

        /// <summary>
        /// Saves the given coordinates to one service, refreshes the list, persists the location,
        /// optionally sends a mobile operation and records the result. A null latitude or longitude
        /// makes the float casts throw, so callers only use it once both values are set.
        /// </summary>
        private async Task UpdateServiceCoordinatesAsync(string location, string address, double? latitud, double? longitud,
            string lastServiceNumber, string countryCode, bool sendMobileOperation, string parentServiceNumber)
        {
            // These strings use the current culture, so the recorded ServiceGpsLocation can have a
            // different decimal separator from the invariant-culture values in the mobile
            // operation.
            string latitudeStr = latitud.ToString();
            string longitudeStr = longitud.ToString();

            try
            {
                ServiceEntity currentService;

                // From the signature flow the service is looked up among all services, not only
                // the ones listed on this screen; otherwise a service not listed here (a sibling at
                // the same address) is looked up among all services too.
                if (this.NavigateFromSignature)
                {
                    currentService = (await AllServices.Instance).GetService(lastServiceNumber);
                }
                else
                {
                    // Looks in the screen's list first and falls back to all services, so a
                    // same-address sibling that is not listed here can still be found.
                    currentService = this.Services.FirstOrDefault(s => s.Number == lastServiceNumber) ?? (await AllServices.Instance).GetService(lastServiceNumber);
                }

                if (currentService != null)
                {
                    // The operation and log carry the picked place's formatted address, not the
                    // street that was matched.
                    address = this._addressFormatted;

                    currentService.Latitud = latitud;
                    currentService.Longitud = longitud;

                    // Passing the number removes this service from Services and rebuilds the map,
                    // which is how confirmed services disappear from the screen.
                    await LoadServicesAsync(lastServiceNumber);

                    await (await AllServices.Instance).UpdateLocationAsync(lastServiceNumber, (float)currentService.Latitud, (float)currentService.Longitud);

                    //Add service to physically solved list
                    if (sendMobileOperation)
                    {
                        await CreateMobileOperationAsync(currentService, (float)currentService.Latitud, (float)currentService.Longitud, address, countryCode, parentServiceNumber);
                    }

                    ServiceGpsLocation serviceGpsLocation = new ServiceGpsLocation();
                    serviceGpsLocation.ServiceNumber = lastServiceNumber;
                    serviceGpsLocation.Latitude = latitudeStr;
                    serviceGpsLocation.Longitude = longitudeStr;
                    this.ServiceGpsLocationList.Add(serviceGpsLocation);
                }

                // The log entry is written even when no service was found for the number.
                await LogServiceGeoLocatedInformationAsync(lastServiceNumber, address, latitudeStr, longitudeStr);
            }
            catch (Exception ex)
            {
                StringBuilder sbStringBuilder = new StringBuilder();
                // Logs which service failed to the geo log before the error itself, then rethrows
                // so the confirm loop stops.
                sbStringBuilder.AppendLine("Error trying to solve service number:");
                sbStringBuilder.AppendLine("    " + lastServiceNumber);
                await LoggingManager.Instance.LogGeoInfoAsync(sbStringBuilder.ToString());
                await LoggingManager.Instance.ErrorAsync(ex);
                throw;
            }
        }

        private async Task LogServiceGeoLocatedInformationAsync(string serviceNumber, string address, string latitude, string longitude)
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine("Solved service number:");
            stringBuilder.AppendLine("    " + serviceNumber);
            stringBuilder.AppendLine("Address:");
            stringBuilder.AppendLine("    " + address);
            stringBuilder.AppendLine("Lat:");
            stringBuilder.AppendLine("    " + latitude);
            stringBuilder.AppendLine("Log:");
            stringBuilder.AppendLine("    " + longitude);

            await LoggingManager.Instance.LogGeoInfoAsync(stringBuilder.ToString());
        }

        /// <summary>
        /// Takes the selected service off this screen without writing coordinates or sending an
        /// operation. If that empties the map, it navigates away the same way Confirm does, but
        /// without publishing the GPS refresh.
        /// </summary>
        private async Task RemoveCurrentServiceFromListAsync()
        {
            try
            {
                if (this.SelectedMapPoint != null)
                {
                    string lastServiceNumber = this.SelectedMapPoint.Number;
                    // Services is only trimmed when a point is selected, but the title, options
                    // and empty check below always run.
                    this.Services.Remove(this.Services.SafeFirstOrDefault(s => s.Number == lastServiceNumber));
                    await this.LoadServicesAsync();
                }
                await RaisePropertyChanged(() => PageTitle);
                await this.UpdateAvailableContextCommandsAsync();

                if (this.MapPoints?.Count() == 0)
                {
                    if (this.NavigateFromSignature)
                    {
                        SignatureParameters parameters = new SignatureParameters
                        {
                            SignatureViewNavigation = new SignatureViewModelNavigation(this.Mode, false, "", false, false)
                        };

                        await this.NavigateAsync<SignatureViewModel, SignatureParameters>(parameters, NavigationStackModeEnum.ClearBeforePush);
                    }
                    else
                    {
                        //Si la pantalla de detalle era la última anterior regresamos a la pantalla principal....
                        this.OnGoToMain();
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
        /// Describes a manually solved geolocation and hands it to MobileOperationsFactory,
        /// returning that task without awaiting it. The operation type is delivery or pickup
        /// geolocation, depending on the service's delivery type.
        /// </summary>
        private Task CreateMobileOperationAsync(ServiceEntity service, float latitude, float longitude, string address, string countryCode, string parentServiceNumber)
        {
            MobileOperationServiceGeolocatedModel model = new MobileOperationServiceGeolocatedModel
            {
                ServiceNumber = service.Number,
                AutoLocation = 0, //0 Manual 1 Auto
                PlaceId = this._placeId,
                FormattedAddress = address,
                CountryCode = countryCode,
                Latitude = latitude.ToString(CultureInfo.InvariantCulture),
                Longitude = longitude.ToString(CultureInfo.InvariantCulture),
                ServiceDate = service.CreatedOn.ToString("dd/MM/yyyy HH:mm:ss"),
                ServiceAddress = service.GetCustomerAddressStreet(),
                ServiceLocality = service.GetCustomerAddressLocation(),
                ServiceProvince = service.IsDeliveryType() ? service.CustomerAddressState : service.Customer2AddressState,
                ServicePostalCode = service.GetCustomerAddressZipCode(),
                Provider = this._solveType,
                SerializedResult = this.SerializedResult,
                State = this.CorrectDirectionsContext ? "Fix" : "New",
                ParentServiceNumber = parentServiceNumber
            };

            return MobileOperationsFactory.ProcessOperationAsync(service.IsDeliveryType() ? OperationTypeEnum.geolocalizacion_entrega : OperationTypeEnum.geolocalizacion_recogida, model);
        }

        /// <summary>
        /// Returns the 1-based position of the selected service's address among the distinct
        /// addresses still shown. For example, with shown addresses A, B, B, C and a selected
        /// service at B, the result is 2. If the selected address is not among them (or no point is
        /// selected yet, before the view is bound), the number of distinct addresses is returned;
        /// when Services is null it is 1.
        /// </summary>
        private int GetTitlePartialCounter()
        {
            int partialCounter = 0;
            if (this.Services != null)
            {
                var serviceFirst = this.Services.FirstOrDefault(a => a.Number == SelectedMapPoint?.Number);
                string addressSelected = serviceFirst?.GetCustomerAddress();

                // GroupBy keeps the order in which each key first appears, so the keys come out in
                // the same sorted address order as the map list.
                foreach (string address in this.Services.Where(a => a.HasGpsLocation == this.CorrectDirectionsContext)
                    .OrderBy(a => a.GetCustomerAddress())
                    .GroupBy(a => a.GetCustomerAddress())
                    .Select(a => a.Key))
                {
                    partialCounter++;
                    if (addressSelected == address)
                    {
                        return partialCounter;
                    }
                }

                return partialCounter;
            }

            return 1;
        }
        #endregion

    }
}
