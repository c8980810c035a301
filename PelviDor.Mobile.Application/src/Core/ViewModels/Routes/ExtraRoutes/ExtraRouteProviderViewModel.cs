/*
 * Drives a form for registering an extra route with an outside provider: driver name, phone,
 * licence plate, vehicle brand, provider type and provider code. Route data comes in through
 * Prepare or the saved-state bundle, and a partly filled form is restored from
 * IExtraRouteProviderBackupService during Initialize and written back to it on OnBack. Each field
 * has an error property that is null when valid, and IsAllFieldsValidated combines them to enable
 * exactly one of the Advance or Confirm menu options, depending on VehicleEntryTimeEnabled. Either
 * option records the schedule and one mobile operation per platform under a shared record Guid;
 * Confirm then returns to the routes list, while Advance opens that new schedule's vehicle detail.
 * A scanned carrier-vehicle barcode can fill the provider code and plate.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using JalvaNex.Libraries.Core.Attributes;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Extensions;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using JalvaNex.Libraries.Core.Services.Navigation;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Barcode.Common;
using JalvaNex.Plugins.Notification.Messages.OneWay;
using PelviDor.Mobile.Application.Core.Extensions;
using PelviDor.Mobile.Application.Core.Models.PlanRoute;
using ProviderTypeEnum = PelviDor.Mobile.Application.Core.Models.PlanRoute.ProviderTypeEnum;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Models.Vehicle;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Application.ViewModels.RouteDetails;
using PelviDor.Mobile.Application.ViewModels.Routes;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Operation.Routes;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic.MobileOperations;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.Operation.VehiclesManagement;
using PelviDor.Mobile.Libraries.Logging;
using MvvmCross;
using MvvmCross.ViewModels;
using Newtonsoft.Json;

namespace PelviDor.Mobile.Application.Core.ViewModels.Routes.ExtraRoutes
{
    public class ExtraRouteProviderViewModel : PelviDorViewModel, IExecutionViewModel, IMvxViewModel<ExtraRouteProviderParameters>
    {
        /// <summary>
        /// Provider code length rules used by ProviderCodeMaxLength and OnProviderCodeChanged:
        /// network codes need exactly 7 characters, outsider codes 10 to 25, franchise codes
        /// exactly 10.
        /// </summary>
        private const int NETWORKPROVIDER_MAXLENGTH = 7;
        private const int NETWORKPROVIDER_OUTSIDER_MAXLENGTH = 25;
        private const int NETWORKPROVIDER_OUTSIDER_MINLENGTH = 10;
        private const int FRANCHISE_MAXLENGTH = 10;

        private readonly IServicesTypesList _servicesTypesList;
        private readonly IExtraRouteProviderBackupService _extraRouteProviderBackupService;
        private readonly IVehicleTypesList _vehicleTypesList;
        private readonly IVehiclesBarcodesManager _vehiclesBarcodesManager;
        private readonly ISchedulesList _schedulesList;



		#region Protected primitive properties

		/// <summary>
		/// Route context copied from the navigation parameters in Prepare; it is not edited on this
		/// screen and is only passed on to the operations built in CreateMobileOperationsAsync.
		/// </summary>
		protected string _routeDescription;
        protected string _currentUserPlatformCode;
        protected DateTime _entryTime;
        /// <summary>
        /// Extra platforms the route also stops at, as pairs of platform code and predicted entry
        /// time; each pair gets its own mobile operation.
        /// </summary>
        protected List<KeyValuePair<string, DateTime>> _platforms;
        protected int _stopType;
        protected string _merchandiseType;
        protected DateTime _deliveryDate;
        protected string _routeReason;
        protected int _vehicleTypeId;
        protected int _serviceTypeId;
        #endregion
        #region Protected get properties

        protected IServicesTypesList ServicesTypesList { get { return _servicesTypesList; } }
        protected IExtraRouteProviderBackupService ExtraRouteProviderBackupService { get { return _extraRouteProviderBackupService; } }
        protected IVehicleTypesList VehicleTypesList { get { return _vehicleTypesList; } }
        protected IVehiclesBarcodesManager VehiclesBarcodesManager { get { return _vehiclesBarcodesManager; } }
        protected ISchedulesList SchedulesList { get { return _schedulesList; } }

		#endregion



		public override string PageTitle => TextSource.GetText("Label_PageTitle_ExtraRouteProvider");

        #region Public/Internal attribute properties

        #region Datos del Cliente

        private string _routeCode;
		public string RouteCode
		{
			get { return _routeCode; }
			set { if (_routeCode != value) { _routeCode = value; RaisePropertyChanged(() => RouteCode); } }
		}

		private string _driverInfo;
		public string DriverInfo
		{
			get { return _driverInfo; }
			set { if (_driverInfo != value) { _driverInfo = value; RaisePropertyChanged(() => DriverInfo); } }
		}

		[DependsOn(nameof(DriverInfo))]
		public string DriverInfoError
		{
			// Valid only with at least 3 characters; null or empty text gives the obligatory-field
			// message. A null result means valid, which is how IsAllFieldsValidated reads every
			// error property.
			get { return !string.IsNullOrEmpty(DriverInfo) && DriverInfo.Length >= 3 ? null : TextSource.GetText("Message_Error_Obligatory"); }
		}

		private string _phoneNumber;
		public string PhoneNumber
		{
			get { return _phoneNumber; }
			set { if (_phoneNumber != value) { _phoneNumber = value; RaisePropertyChanged(() => PhoneNumber); } }
		}

		[DependsOn(nameof(PhoneNumber))]
		public string PhoneNumberError
		{
			// Requires at least 9 characters; the content is not checked for digits.
			get { return !string.IsNullOrEmpty(PhoneNumber) && PhoneNumber.Length >= 9 ? null : TextSource.GetText("Message_Error_Obligatory"); }
		}

		private string _licensePlate;
		public string LicensePlate
		{
			get { return _licensePlate; }
			set { if (_licensePlate != value) { _licensePlate = value; RaisePropertyChanged(() => LicensePlate); } }
		}

		[DependsOn(nameof(LicensePlate))]
		public string LicensePlateError
		{
			// Requires at least 7 characters, so a 6-character plate such as "ABC123" is still
			// reported as missing.
			get { return !string.IsNullOrEmpty(LicensePlate) && LicensePlate.Length >= 7 ? null : TextSource.GetText("Message_Error_Obligatory"); }
		}

		private string _vehicleBrand;
		public string VehicleBrand
		{
			get { return _vehicleBrand; }
			set { if (_vehicleBrand != value) { _vehicleBrand = value; RaisePropertyChanged(() => VehicleBrand); } }
		}

		[DependsOn(nameof(VehicleBrand))]
		public string VehicleBrandError
		{
			// Same minimum of 3 characters as DriverInfo.
			get { return !string.IsNullOrEmpty(VehicleBrand) && VehicleBrand.Length >= 3 ? null : TextSource.GetText("Message_Error_Obligatory"); }
		}

		private bool _vehicleEntryTimeEnabled;
        public bool VehicleEntryTimeEnabled
        {
            get { return _vehicleEntryTimeEnabled; }
            // Chooses the exit path: when true only Advance can become active, when false only
            // Confirm can, as set in UpdateAvailableContextCommands.
            set { if (_vehicleEntryTimeEnabled != value) { _vehicleEntryTimeEnabled = value; RaisePropertyChanged(() => VehicleEntryTimeEnabled); } }
        }

		#endregion

        /// <summary>
        /// Fixed to false, so this screen does not let the user change the barcode read type.
        /// </summary>
        public override bool CanChangeBarcodeReadType => false;

		#region Proveedor TIpo desplegable

		private ObservableCollection<ProviderType> _providerTypes;
		public ObservableCollection<ProviderType> ProviderTypes
		{
			get { return _providerTypes; }
			set { if (_providerTypes != value) { _providerTypes = value; RaisePropertyChanged(() => ProviderTypes); } }
		}

		private ProviderType _selectedProviderType;
		public ProviderType SelectedProviderType
		{
			get { return _selectedProviderType; }
			set { if (_selectedProviderType != value) { _selectedProviderType = value; RaisePropertyChanged(() => SelectedProviderType); } }
		}

		public string ProviderTypeEmptyInfo => TextSource.GetText("Label_item_ProviderType");

		[DependsOn(nameof(SelectedProviderType))]
		public string ProviderTypeError
		{
			// The None value counts the same as no selection, so the list built in Initialize,
			// which offers only the three real types, is the only way to clear this error.
			get { return SelectedProviderType != null && SelectedProviderType.Type != ProviderTypeEnum.None ? null : TextSource.GetText("Message_Error_Obligatory"); }
		}

		[DependsOn(nameof(SelectedProviderType))]
		public bool ProviderCodeVisible
		{
			get
			{
				// Reading this getter also raises change notifications for ProviderCode and
				// ProviderCodeError, so a binding that re-evaluates visibility after a type change
				// refreshes the code field and its message too.
				RaisePropertyChanged(() => ProviderCode);
				RaisePropertyChanged(() => ProviderCodeError);
				return SelectedProviderType != null && SelectedProviderType.Type != ProviderTypeEnum.None;
			}
		}

		private string _providerCode;
		public string ProviderCode
		{
			get { return _providerCode; }
			set { if (_providerCode != value) { _providerCode = value; RaisePropertyChanged(() => ProviderCode); } }
		}

		private string _providerCodeEmptyInfo;
		public string ProviderCodeEmptyInfo
		{
			get { return _providerCodeEmptyInfo; }
			set { if (_providerCodeEmptyInfo != value) { _providerCodeEmptyInfo = value; RaisePropertyChanged(() => ProviderCodeEmptyInfo); } }
		}

		private string _providerCodeError;
		public string ProviderCodeError
		{
			get { return _providerCodeError; }
			// Unlike the other setters this one has no equality check and raises the notification
			// on every assignment. The value is stored rather than computed;
			// OnSelectedProviderChanged and OnProviderCodeChanged are the methods that set it.
			set { _providerCodeError = value; RaisePropertyChanged(() => ProviderCodeError); }
		}

		[DependsOn(nameof(SelectedProviderType))]
		public int ProviderCodeMaxLength
        {
            get
            {
                // A null selection falls through to the default, so with no type chosen the limit
                // is the franchise length of 10.
                switch (SelectedProviderType?.Type)
                {
                    case ProviderTypeEnum.NetworkEmployed: return NETWORKPROVIDER_MAXLENGTH;
                    case ProviderTypeEnum.NetworkEmployedOutsider: return NETWORKPROVIDER_OUTSIDER_MAXLENGTH;
                    default: return FRANCHISE_MAXLENGTH;
                }
            }
        }

        #endregion

        #endregion

        public ExtraRouteProviderViewModel(IServicesFacade servicesFacade,
            IExtraRouteProviderBackupService extraRouteProviderBackupService,
            ISchedulesList schedulesList,
            IServicesTypesList servicesTypesList,
            IVehicleTypesList vehicleTypesList,
            IVehiclesBarcodesManager vehiclesBarcodesManager)
            : base(servicesFacade)
        {
            // Each dependency is required and a null one throws ArgumentNullException;
            // servicesFacade is handed to the base view model.
            _extraRouteProviderBackupService = extraRouteProviderBackupService ?? throw new ArgumentNullException(nameof(extraRouteProviderBackupService));
            _schedulesList = schedulesList ?? throw new ArgumentNullException(nameof(schedulesList));
            _servicesTypesList = servicesTypesList ?? throw new ArgumentNullException(nameof(servicesTypesList));
            _vehicleTypesList = vehicleTypesList ?? throw new ArgumentNullException(nameof(vehicleTypesList));
            _vehiclesBarcodesManager = vehiclesBarcodesManager ?? throw new ArgumentNullException(nameof(vehiclesBarcodesManager));
        }

        #region Context commands

        protected override IList<IOption> CreateProvidedContextCommands()
        {
            // Adds the barcode, advance and confirm options to the base set; whether they can be
            // used is decided in UpdateAvailableContextCommands.
            var options = base.CreateProvidedContextCommands();
            options.Add(OPTION_BARCODE);
            options.Add(OPTION_ADVANCE);
            options.Add(OPTION_CONFIRM);
            return options;
        }

        public override void UpdateAvailableContextCommands()
        {
            base.UpdateAvailableContextCommands();
            AvailableContextCommands.SafeUpdateOption(JalvaNex.Libraries.Utilities.Constants.MenuOptions.MENUITEMID_ADVANCE, o =>
            {
                // Advance needs the menu hidden, entry time enabled and every field valid. Because
                // the entry-time condition is inverted for Confirm below, the two options are
                // never active together.
                o.IsActive = !IsMenuOptionsVisible && VehicleEntryTimeEnabled && IsAllFieldsValidated();
            });
            AvailableContextCommands.SafeUpdateOption(JalvaNex.Libraries.Utilities.Constants.MenuOptions.MENUITEMID_CONFIRM, o =>
            {                                      
                o.IsActive = !IsMenuOptionsVisible && !VehicleEntryTimeEnabled && IsAllFieldsValidated();
            });
        }

        public override async Task<bool> ProcessOptionAsync(string selectedOption)
        {
            switch (selectedOption)
            {
                case JalvaNex.Libraries.Utilities.Constants.MenuOptions.MENUITEMID_BARCODE:
                    BarcodeToggleCommand.Execute(null);
                    return true;

                case JalvaNex.Libraries.Utilities.Constants.MenuOptions.MENUITEMID_CONFIRM:
                    {
                        // The same Guid is given to the schedule and to the operation for the
                        // current user's platform, which is what lets ShowVehicleDetailAsync find
                        // the new schedule on the Advance path.
                        var recordUuid = Guid.NewGuid();
                        await CreateMobileOperationsAsync(recordUuid);
                        // ClearStack removes this screen and the ones before it, so Back cannot
                        // return to the submitted form.
                        await NavigateAsync<RoutesViewModel, RoutesParameters>(new RoutesParameters() { ManagementType = RouteTypeEnum.Download }, NavigationStackModeEnum.ClearStack);
                        return true;
                    }
                case JalvaNex.Libraries.Utilities.Constants.MenuOptions.MENUITEMID_ADVANCE:
                    {
                        var recordUuid = Guid.NewGuid();
                        // Operations are recorded before navigating, because
                        // ShowVehicleDetailAsync looks the schedule up by recordUuid and needs it
                        // to exist already.
                        await CreateMobileOperationsAsync(recordUuid);

                        // load vehicle data                        
                        await ShowVehicleDetailAsync(recordUuid, LicensePlate ?? "");
                        return true;
                    }
            }
            // Options not handled here go to the base class.
            return await base.ProcessOptionAsync(selectedOption);
        }

		#endregion
        #region ViewModel State

        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            // Only the route code, description, platform code, entry time and extra platforms are
            // saved; the form fields are kept through the backup service in OnBack.
            bundle.Data.Add("RouteCode", RouteCode);
            bundle.Data.Add("RouteDescription", _routeDescription);
            bundle.Data.Add("CurrentUserPlatformCode", _currentUserPlatformCode);
            // The entry time is stored as text and read back in ReloadFromBundle through
            // GetValue<DateTime>, which falls back to DateTime.MinValue when the key is absent.
            bundle.Data.Add("EntryTime", _entryTime.ToString());
            bundle.Data.Add("Platforms", JsonConverter.SerializeObject(_platforms));
            base.SaveStateToBundle(bundle);
        }
        protected override void ReloadFromBundle(IMvxBundle state)
        {
            // The base state is restored first, then this view model's fields; RouteCode goes
            // through its property so bindings are notified.
            base.ReloadFromBundle(state);
            RouteCode = state.GetValue("RouteCode", "");
            _routeDescription = state.GetValue("RouteDescription", "");
            _currentUserPlatformCode = state.GetValue("CurrentUserPlatformCode", "");
            _entryTime = state.GetValue<DateTime>("EntryTime", DateTime.MinValue);
            _platforms = JsonConverter.DeserializeObject<List<KeyValuePair<string, DateTime>>>(state.GetValue("Platforms", ""));
        }
        #endregion

        #region Private methods

        private async Task InitializeAsync()
        {
            try
            {
                // Restores the draft only after OnBack has set BackupEnabled. SelectedProviderType
                // is not part of the backup, so after a restore the provider type has to be picked
                // again.
                if (ExtraRouteProviderBackupService.BackupEnabled)
                {
                    ProviderCode = ExtraRouteProviderBackupService.ProviderCode;
                    DriverInfo = ExtraRouteProviderBackupService.DriverInfo;
                    LicensePlate = ExtraRouteProviderBackupService.LicensePlate;
                    PhoneNumber = ExtraRouteProviderBackupService.PhoneNumber;
                    VehicleBrand = ExtraRouteProviderBackupService.VehicleBrand;
                    VehicleEntryTimeEnabled = ExtraRouteProviderBackupService.VehicleEntryTimeEnabled;
                }
            }
            catch (Exception ex)
            {
                await LoggingManager.Instance.ErrorAsync(ex);
                // The exception is logged and then rethrown, so the DoWorkAsync wrapper in
                // Initialize still sees the failure.
                throw;
            }
        }

        private bool IsAllFieldsValidated()
        {
            
            // Stops at the first error property that is not empty. ProviderCodeError can be null
            // before any code has been entered, but ProviderTypeError still blocks the form until
            // a type is chosen.
            if (!string.IsNullOrEmpty(DriverInfoError)) { return false; }
            if (!string.IsNullOrEmpty(PhoneNumberError)) { return false; }
            if (!string.IsNullOrEmpty(LicensePlateError)) { return false; }
            if (!string.IsNullOrEmpty(ProviderTypeError)) { return false; }
            if (!string.IsNullOrEmpty(ProviderCodeError)) { return false; }
            if (!string.IsNullOrEmpty(VehicleBrandError)) { return false; }
            return true;
        }

        [DependsOn(nameof(DriverInfo))]
		[DependsOn(nameof(PhoneNumber))]
		[DependsOn(nameof(LicensePlate))]
		[DependsOn(nameof(SelectedProviderType))]
		[DependsOn(nameof(ProviderCode))]
		[DependsOn(nameof(VehicleBrand))]
		[DependsOn(nameof(VehicleEntryTimeEnabled))]
        async Task ContextCommandsAsync()
        {
            await UpdateAvailableContextCommandsAsync();
        }

        private async Task CreateMobileOperationsAsync(Guid recordUid)
        {
            // The PlatformStopTime setting is treated as a number of minutes and converted with
            // Convert.ToInt32; for example, an entry at 10:00 with a value of 30 gives a predicted
            // exit of 10:30.
            var platformStopTime = await GeneralConfiguration.GetConfigurationAsync(ConfigurationTypeEnum.PlatformStopTime);
            var predictedExitDate = _entryTime.AddMinutes(Convert.ToInt32(platformStopTime.Value));

            // The schedule is resolved from the IoC container here, while ShowVehicleDetailAsync
            // reads schedules through the injected SchedulesList.
            await Mvx.IoCProvider.Resolve<ISchedulesList>().AddExtraRouteAsync(RouteCode, _routeDescription, LicensePlate, _serviceTypeId, _vehicleTypeId, _entryTime, predictedExitDate, recordUid);
            // First the operation for the current user's platform, which carries the schedule's
            // record Guid.
            await CreateMobileOperationAsync(_currentUserPlatformCode, _entryTime, predictedExitDate, recordUid, _stopType);

            foreach (var platform in _platforms)
            {
                // Each extra platform gets its own new Guid and keeps its own entry time, with the
                // same stop length added to give its exit.
                await CreateMobileOperationAsync(platform.Key, platform.Value, platform.Value.AddMinutes(Convert.ToInt32(platformStopTime.Value)), Guid.NewGuid(), _stopType);
            }
        }

        private Task CreateMobileOperationAsync(string platformCode, DateTime enterDate, DateTime exitDate, Guid recordUid, int stopType)
        {
            var dateFormat = "yyyy-MM-dd HH:mm";
            // Combines the form fields with the route context from Prepare into one AddExtraRoute
            // operation.
            var model = new MobileOperationVehicleExtraModel()
            {
                ExtraRouteId = RouteCode.TrimStart('d', 'D', 'r', 'R'),
                ExtraRouteRecordUid = recordUid.ToString(),
                ExtraRouteName = _routeDescription,
                ExtraRoutePlatformCode = platformCode,
                PredictedEnterDate = enterDate.ToString(dateFormat),
                PredictedExitDate = exitDate.ToString(dateFormat),
                ExtraRouteVehicleTypeId = _vehicleTypeId,
                ExtraRouteServiceTypeId = _serviceTypeId,
                ExtraRouteProviderName = DriverInfo,
                ExtraRouteProviderPhone = PhoneNumber,
                ExtraRouteProviderLicensePlate = LicensePlate,
                ExtraRouteProviderCode = ProviderCode,
                ExtraRouteVehicleBrand = VehicleBrand,
                StopType = stopType,
                ProviderType = SelectedProviderType.Type.GetStringValue(),
                RouteReason = _routeReason,
                DeliveryDate = _deliveryDate.ToString(dateFormat),
                MerchandiseType = _merchandiseType
            };

            // The factory task is returned directly instead of being awaited, so its exceptions
            // surface at the caller's await.
            return MobileOperationsFactory.ProcessOperationAsync(OperationTypeEnum.AddExtraRoute, model);
        }

        private async Task ShowVehicleDetailAsync(Guid recordUid, string licensePlate)
        {
            var schedulesList = await SchedulesList.GetSchedulesAsync();
            // Finds the schedule just added in CreateMobileOperationsAsync by the record Guid
            // passed in.
            var schedule = schedulesList.SafeFirstOrDefault(s => s.RecordUID == recordUid);
            var serviceTypes = await ServicesTypesList.GetServiceTypesAsync();
            var vehicleTypes = await VehicleTypesList.GetVehicleTypesAsync();
            // Builds the route view from the schedule using the service and vehicle type lists
            // loaded just above; the route is then passed to the next screen as JSON text.
            var route = schedule.GetRouteFromSchedule(serviceTypes, vehicleTypes, TextSource);
            var vehicleSerialize = JsonConvert.SerializeObject(route);

            // Download routes open the entry detail screen; any other management type opens the
            // exit detail screen.
            if (route.ManagementType == RouteTypeEnum.Download)
            {
                await NavigateAsync<RoutePlatformDetailsEntryViewModel, RoutePlatformDetailsEntryParameters>(new RoutePlatformDetailsEntryParameters() { vehicleLicensePlate = licensePlate, vehicleSerialize = vehicleSerialize });
            }
            else
            {
                await NavigateAsync<RoutePlatformDetailsExitViewModel, RoutePlatformDetailsExitParameters>(new RoutePlatformDetailsExitParameters() { vehicleLicensePlate = licensePlate, vehicleSerialize = vehicleSerialize });
            }
        }
        #endregion
        protected override async void OnBack()
        {
            // Setting BackupEnabled makes the next InitializeAsync restore these fields, so the
            // form survives leaving and coming back. The backup is written before base.OnBack
            // runs.
            ExtraRouteProviderBackupService.BackupEnabled = true;
            ExtraRouteProviderBackupService.DriverInfo = DriverInfo;
            ExtraRouteProviderBackupService.PhoneNumber = PhoneNumber;
            ExtraRouteProviderBackupService.LicensePlate = LicensePlate;
            ExtraRouteProviderBackupService.VehicleBrand = VehicleBrand;
            ExtraRouteProviderBackupService.VehicleEntryTimeEnabled = VehicleEntryTimeEnabled;

            base.OnBack();
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            // The base setup runs first. The draft is then restored and the provider list built
            // inside DoWorkAsync, which is given the loading message.
            await this.DoWorkAsync(async () =>
            {
                await InitializeAsync();

                // Inicializamos el tipo de proveedor
				var providerList = new List<ProviderType>();
				// The list offers NetworkEmployed, NetworkEmployedOutsider and Franchise in that
				// order; None is never offered.
				providerList.Add(new ProviderType() { Type = ProviderTypeEnum.NetworkEmployed, Description = TextSource.GetText("Label_item_AutonomousNetwork") });
				providerList.Add(new ProviderType() { Type = ProviderTypeEnum.NetworkEmployedOutsider, Description = TextSource.GetText("Label_item_AutonomousOutsiderNetwork") });
				providerList.Add(new ProviderType() { Type = ProviderTypeEnum.Franchise, Description = TextSource.GetText("Label_item_Franchise") });
				ProviderTypes = new ObservableCollection<ProviderType>(providerList);

			}, TextSource.GetText("Message_Busy_Loading"));
        }

        public void Prepare(ExtraRouteProviderParameters parameter)
        {
            // Copies the navigation parameters into the route context fields;
            // CreateMobileOperationsAsync and the saved state later read from them.
            RouteCode = parameter.RouteCode;
            _routeDescription = parameter.RouteDescription;
            _currentUserPlatformCode = parameter.Code;
            _entryTime = parameter.Time;
            // PlatformsSerialized carries the extra platforms as JSON pairs of platform code and
            // entry time.
            _platforms = JsonConverter.DeserializeObject<List<KeyValuePair<string, DateTime>>>(parameter.PlatformsSerialized);
            _stopType = parameter.StopType;
            _merchandiseType = parameter.MerchandiseType;
            _deliveryDate = parameter.DeliveryDate;
            _routeReason = parameter.RouteReason;
            _vehicleTypeId = parameter.VehicleTypeId;
            _serviceTypeId = parameter.ServiceTypeId;
        }

		#region Methods to validate network and code


		[DependsOn(nameof(SelectedProviderType))]
		private void OnSelectedProviderChanged()
        {
            // The code is cleared on every type change, because the length rule differs by type
            // and an old code would be checked against the wrong limit.
            ProviderCode = "";
            if (SelectedProviderType == null)
            {
                // With no type selected there is no code error and no placeholder;
                // ProviderTypeError already reports the missing selection.
                ProviderCodeError = null;
                ProviderCodeEmptyInfo = string.Empty;
                return;
            }
            switch (SelectedProviderType.Type)
            {
                case ProviderTypeEnum.NetworkEmployed:
                    // Each type gets its own placeholder text for the code field, which matches
                    // its length rule.
                    ProviderCodeEmptyInfo = TextSource.GetText("Label_Item_ProviderCode");
                    break;
                case ProviderTypeEnum.NetworkEmployedOutsider:
                    ProviderCodeEmptyInfo = TextSource.GetText("Label_Item_ProviderCodeOutsider");
                    break;
                case ProviderTypeEnum.Franchise:
                    ProviderCodeEmptyInfo = TextSource.GetText("Label_Item_ProviderCodeFranchise");
                    break;
                default: ProviderCodeEmptyInfo = string.Empty; break;
            }
        }

		[DependsOn(nameof(ProviderCode))]
		private void OnProviderCodeChanged()
        {
            string obligatoryError = TextSource.GetText("Message_Error_Obligatory");
            // An empty code is an error whatever the type is.
            if (string.IsNullOrEmpty(ProviderCode))
            {
                ProviderCodeError = obligatoryError;
                return;
            }

            switch (SelectedProviderType?.Type)
            {
                case ProviderTypeEnum.NetworkEmployed:
                    // Network codes must be exactly 7 characters, so "1234567" passes and "123456"
                    // fails. Every length failure reuses the obligatory-field message.
                    ProviderCodeError = ProviderCode.Length == NETWORKPROVIDER_MAXLENGTH ? null : obligatoryError;
                    break;
                case ProviderTypeEnum.NetworkEmployedOutsider:
                    // Outsider codes may be 10 to 25 characters long inclusive, so a 9-character
                    // code fails and a 10-character code passes.
                    ProviderCodeError = ProviderCode.Length >= NETWORKPROVIDER_OUTSIDER_MINLENGTH && ProviderCode.Length <= NETWORKPROVIDER_OUTSIDER_MAXLENGTH ? null : obligatoryError;
                    break;
                case ProviderTypeEnum.Franchise:
                    ProviderCodeError = ProviderCode.Length == FRANCHISE_MAXLENGTH ? null : obligatoryError;
                    break;
                // With no type or the None type, a non-empty code is accepted; ProviderTypeError
                // still blocks the form in that case.
                default: ProviderCodeError = null; break;
            }
        }
		#endregion



		protected override async Task ProcessBarcodeReaderResultAsync(string barcodeText, SymbologyEnum symbology)
        {
            // Empty scans are ignored without any message.
            if (barcodeText.IsNullOrEmpty()) { return; }
            var result = await VehiclesBarcodesManager.ParseBarcodeAsync(barcodeText);
            // Only a successful parse of a carrier-vehicle barcode fills the form; any other
            // result shows the invalid-code notification with the scanned text.
            if (result.Successful && result.Result.BarcodeType == VehicleBarcodeTypeEnum.CarrierVehicle)
            {
                // Replace removes every "P" from the provider and every "M" from the plate, not
                // only a leading one. For example, "P1234567" becomes "1234567", a valid network
                // code length.
                ProviderCode = result.Result.Provider.Replace("P", "");
                LicensePlate = result.Result.LicensePlate.Replace("M", "");
            }
            else
            {
                await NotificationManager.DelayedPublishAsync(new NotificationGenericMessage(this, string.Format(TextSource.GetText("Label_Message_InvalidCode"), barcodeText)));
            }
        }            
    }
}
