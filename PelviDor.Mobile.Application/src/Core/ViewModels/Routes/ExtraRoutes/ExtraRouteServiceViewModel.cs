/*
 * Collects the service details of an extra route (vehicle type, service type, merchandise type,
 * delivery date and a reason) before moving on to the provider step. Prepare receives route data
 * from the previous screen. Initialize then loads the type lists, builds the merchandise options
 * and, when the backup service's flag is on, restores earlier choices. ContextCommandsAsync is
 * tagged with DependsOn on every field and refreshes the context commands; Advance is active only
 * when all fields validate. Choosing Advance forwards the route data and selections to
 * ExtraRouteProviderViewModel. Going back stores the selections in the backup service, and the
 * bundle methods keep the route data across state loss.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using PelviDor.Mobile.Libraries.Utilities;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Business.Entities.Operation.Routes;
using PelviDor.Mobile.Libraries.Interfaces.Operation.VehiclesManagement;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Extensions;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Application.Core.Services;
using JalvaNex.Libraries.Core.Services.Navigation;
using JalvaNex.Libraries.Core.Attributes;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Application.Core.Models.PlanRoute;
using PelviDor.Mobile.Application.Core.Extensions;
using MvvmCross.ViewModels;

namespace PelviDor.Mobile.Application.Core.ViewModels.Routes.ExtraRoutes
{
    /// <summary>
    /// Implementing IMvxViewModel with a parameter type means MvvmCross hands the navigation
    /// parameters to Prepare before Initialize runs.
    /// </summary>
    public class ExtraRouteServiceViewModel : PelviDorViewModel, IExecutionViewModel, IMvxViewModel<ExtraRouteServiceParameters>
    {
        #region Constructor & cancellation

        readonly IServicesTypesList _servicesTypesList;
        protected IServicesTypesList ServicesTypesList { get { return this._servicesTypesList; } }

        readonly IExtraRouteProviderBackupService _extraRouteProviderBackupService;
        protected IExtraRouteProviderBackupService ExtraRouteProviderBackupService { get { return this._extraRouteProviderBackupService; } }

        readonly IVehicleTypesList _vehicleTypesList;
        protected IVehicleTypesList VehicleTypesList { get { return this._vehicleTypesList; } }

        /// <summary>
        /// Throws ArgumentNullException when the backup service, the services type list or the
        /// vehicle type list is null.
        /// </summary>
        public ExtraRouteServiceViewModel(
            IServicesFacade servicesFacade,
            IExtraRouteProviderBackupService extraRouteProviderBackupService,
            ISchedulesList schedulesList,
            IServicesTypesList servicesTypesList,
            IVehicleTypesList vehicleTypesList,
            IVehiclesBarcodesManager vehiclesBarcodesManager) : base(servicesFacade)
        {
            this._extraRouteProviderBackupService = extraRouteProviderBackupService ?? throw new ArgumentNullException(nameof(extraRouteProviderBackupService));
            this._servicesTypesList = servicesTypesList ?? throw new ArgumentNullException(nameof(servicesTypesList));
            this._vehicleTypesList = vehicleTypesList ?? throw new ArgumentNullException(nameof(vehicleTypesList));
        }

        #endregion

        #region Properties

        /// <summary>
        /// Looked up in the text source on every read rather than cached.
        /// </summary>
        public override string PageTitle
        {
            get { return this.TextSource.GetText("Label_PageTitle_ExtraRouteProvider"); }
        }

        string _routeCode;
        public string RouteCode
        {
            get { return this._routeCode; }
            set
            {
                if (_routeCode != value)
                {
                    _routeCode = value;
                    this.RaisePropertyChanged(() => RouteCode);
                }
            }
        }

        ObservableCollection<VehicleType> _vehiclesTypes;
        public ObservableCollection<VehicleType> VehiclesTypes
        {
            get => _vehiclesTypes;
            set
            {
                if (!ReferenceEquals(_vehiclesTypes, value))
                {
                    _vehiclesTypes = value;
                    RaisePropertyChanged(() => VehiclesTypes);
                }
            }
        }

        /// <summary>
        /// Placeholder text. A selected item whose Description equals it is treated as no selection
        /// by the checks below.
        /// </summary>
        public string VehiclesTypesEmptyInfo => TextSource.GetText("Label_Item_VehicleType");

        /// <summary>
        /// Returns the localized obligatory message when no vehicle type is selected, or when the
        /// selection's description equals the placeholder; otherwise returns null.
        /// </summary>
        public string VehiclesTypesEmptyInfoError => SelectedVehicleType == null || _selectedVehicleType.Description == VehiclesTypesEmptyInfo ? TextSource.GetText("Message_Error_Obligatory") : null;

        /// <summary>
        /// True in the same cases as the error text above. IsAllFieldsValidated reads this flag to
        /// keep Advance inactive.
        /// </summary>
        [DependsOn(nameof(SelectedVehicleType))]
        
        public bool VehiclesTypesEmptyInfoErrorEnabled => _selectedVehicleType == null || _selectedVehicleType.Description == VehiclesTypesEmptyInfo;

        [DependsOn(nameof(SelectedVehicleType))]
        public bool VehiclesTypesIsEmpty => SelectedVehicleType == null;

        VehicleType _selectedVehicleType;
        public VehicleType SelectedVehicleType
        {
            get => _selectedVehicleType;
            set
            {
                if (!ReferenceEquals(_selectedVehicleType, value))
                {
                    _selectedVehicleType = value;
                    RaisePropertyChanged(() => SelectedVehicleType);
                }
            }
        }

        ObservableCollection<ServiceType> _servicesTypes;
        public ObservableCollection<ServiceType> ServicesTypes
        {
            get => _servicesTypes;
            set
            {
                if (!ReferenceEquals(_servicesTypes, value))
                {
                    _servicesTypes = value;
                    RaisePropertyChanged(() => ServicesTypes);
                }
            }
        }

        public string ServicesTypesEmptyInfo => TextSource.GetText("Label_Item_ServiceType");

        /// <summary>
        /// Same rule as the vehicle type check: null, or a description equal to the services
        /// placeholder, yields the obligatory message.
        /// </summary>
        public string ServicesTypesEmptyInfoError => _selectedServiceType == null || _selectedServiceType.Description == ServicesTypesEmptyInfo ? TextSource.GetText("Message_Error_Obligatory") : null;

        [DependsOn(nameof(SelectedServiceType))]
        public bool ServicesTypesEmptyInfoErrorEnabled => _selectedServiceType == null || _selectedServiceType.Description == ServicesTypesEmptyInfo;

        ServiceType _selectedServiceType;
        public ServiceType SelectedServiceType
        {
            get => _selectedServiceType;
            set
            {
                if (!ReferenceEquals(_selectedServiceType, value))
                {
                    _selectedServiceType = value;
                    RaisePropertyChanged(() => SelectedServiceType);
                }
            }
        }

        ObservableCollection<MerchandiseType> _merchandiseTypes;
        public ObservableCollection<MerchandiseType> MerchandiseTypes
        {
            get => _merchandiseTypes;
            set
            {
                if (!ReferenceEquals(_merchandiseTypes, value))
                {
                    _merchandiseTypes = value;
                    RaisePropertyChanged(() => MerchandiseTypes);
                }
            }
        }

        public string MerchandiseTypeEmptyInfo => TextSource.GetText("Label_item_MerchandiseType");

        [DependsOn(nameof(SelectedMerchandiseType))]
        public string MerchandiseTypeInfoError => SelectedMerchandiseType == null || _selectedMerchandiseType.Description == MerchandiseTypeEmptyInfo ? TextSource.GetText("Message_Error_Obligatory") : null;

        [DependsOn(nameof(SelectedMerchandiseType))]
        public bool MerchandiseTypeEmptyInfoErrorEnabled => SelectedMerchandiseType == null || SelectedMerchandiseType.Description == MerchandiseTypeEmptyInfo;

        [DependsOn(nameof(SelectedMerchandiseType))]
        public bool MerchandiseTypeIsEmpty => SelectedMerchandiseType == null;

        MerchandiseType _selectedMerchandiseType;
        public MerchandiseType SelectedMerchandiseType
        {
            get => _selectedMerchandiseType;
            set
            {
                if (!ReferenceEquals(_selectedMerchandiseType, value))
                {
                    _selectedMerchandiseType = value;
                    RaisePropertyChanged(() => SelectedMerchandiseType);
                }
            }
        }

        DateTime _date;
        public DateTime Date
        {
            get => _date;
            set
            {
                if (_date != value)
                {
                    _date = value;
                    RaisePropertyChanged(() => Date);
                }
            }
        }

        string _dateString;
        /// <summary>
        /// Kept separately from Date. Initialize sets it to the placeholder label, and only the
        /// backup path fills it with the formatted date.
        /// </summary>
        [DependsOn(nameof(Date))]
        public string DateString
        {
            get => _dateString;
            set
            {
                if (_dateString != value)
                {
                    _dateString = value;
                    RaisePropertyChanged(() => DateString);
                }
            }
        }

        /// <summary>
        /// Reports an error while DateString is null or still equals the placeholder label. On a
        /// fresh screen without backup it starts as the placeholder, so Advance stays inactive
        /// until DateString holds something else.
        /// </summary>
        [DependsOn(nameof(DateString))]
        public string DateError => DateString == null || DateString == TextSource.GetText("Label_Item_FinalizeDate") ? TextSource.GetText("Message_Error_Obligatory") : null;

        /// <summary>
        /// Starts as an empty collection so bindings see a non-null list before Initialize loads
        /// the usual sentences.
        /// </summary>
        ObservableCollection<string> _usualSentences = new ObservableCollection<string>();
        public ObservableCollection<string> UsualSentences
        {
            get => _usualSentences;
            set
            {
                if (!ReferenceEquals(_usualSentences, value))
                {
                    _usualSentences = value;
                    RaisePropertyChanged(() => UsualSentences);
                }
            }
        }

        string _observations;
        public string Observations
        {
            get => _observations;
            set
            {
                if (_observations != value)
                {
                    _observations = value;
                    RaisePropertyChanged(() => Observations);
                }
            }
        }

        [DependsOn(nameof(Observations))]
        public string ObservationsError => (string.IsNullOrEmpty(Observations)) ? TextSource.GetText("Message_Error_Obligatory") : null;

        /// <summary>
        /// Route data taken from Prepare or from the bundle. None of it is edited on this screen;
        /// it is passed to the next step on Advance.
        /// </summary>
        protected string _routeDescription;
        protected string _currentUserPlatformCode;
        protected DateTime _entryTime;
        protected List<KeyValuePair<string, DateTime>> _platforms;
        protected int _stopType;
        protected string _platformsSerialized;
        #endregion

        #region Context commands

        /// <summary>
        /// Adds the Advance option to the base commands; its active state is then set in
        /// UpdateAvailableContextCommands.
        /// </summary>
        protected override IList<IOption> CreateProvidedContextCommands()
        {
            IList<IOption> providedContextCommands = base.CreateProvidedContextCommands();

            providedContextCommands.Add(OPTION_ADVANCE);

            return providedContextCommands;
        }

        public override void UpdateAvailableContextCommands()
        {
            base.UpdateAvailableContextCommands();

            /// Updating the Advancew state
            this.AvailableContextCommands.SafeUpdateOption("MENUITEMID_ADVANCE", o =>
            {
                // Active only while the menu options are hidden and every field passes
                // IsAllFieldsValidated.
                o.IsActive = !IsMenuOptionsVisible && IsAllFieldsValidated();
            });
        }

        /// <summary>
        /// On Advance, combines the stored route data with the current selections into
        /// ExtraRouteProviderParameters and navigates on, returning true afterwards. The
        /// merchandise type is sent as its enum's string value. The selections are read without
        /// null checks, so this path expects Advance's active condition to hold. Any other option
        /// is handled by the base.
        /// </summary>
        public override async Task<bool> ProcessOptionAsync(string selectedOption)
        {
            if (selectedOption == "MENUITEMID_ADVANCE")
            {
                var extraRouteServiceParameters = new ExtraRouteProviderParameters
                {
                    Code = this._currentUserPlatformCode,
                    PlatformsSerialized = this._platformsSerialized,
                    RouteCode = RouteCode,
                    RouteDescription = this._routeDescription,
                    Time = this._entryTime,
                    StopType = this._stopType,
                    MerchandiseType = _selectedMerchandiseType.Type.GetStringValue(),
                    DeliveryDate = Date,
                    RouteReason = Observations,
                    VehicleTypeId = SelectedVehicleType.Id,
                    ServiceTypeId = SelectedServiceType.Id
                };

                //Next Page
                await NavigateAsync<ExtraRouteProviderViewModel, ExtraRouteProviderParameters>(extraRouteServiceParameters);

                 return true;
            }

            return await base.ProcessOptionAsync(selectedOption);
        }

        #endregion

        #region Bundle

        /// <summary>
        /// Stores everything as strings: EntryTime through DateTime.ToString, StopType through
        /// int.ToString and the platform list as JSON. ReloadFromBundle reads these keys back.
        /// </summary>
        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            bundle.Data.Add("RouteCode", RouteCode);
            bundle.Data.Add("RouteDescription", this._routeDescription);
            bundle.Data.Add("CurrentUserPlatformCode", this._currentUserPlatformCode);
            bundle.Data.Add("EntryTime", this._entryTime.ToString());
            // _platforms and _stopType follow different paths: _platforms is persisted here but
            // never set by Prepare, while _stopType and _platformsSerialized are set by Prepare
            // and persisted below.
            bundle.Data.Add("Platforms", JsonConverter.SerializeObject(_platforms));
            bundle.Data.Add("StopType", this._stopType.ToString());
            bundle.Data.Add("PlatformsSerialized", this._platformsSerialized);

            base.SaveStateToBundle(bundle);
        }

        protected override void ReloadFromBundle(IMvxBundle state)
        {
            // The base state is reloaded first. Missing keys fall back to empty strings,
            // DateTime.MinValue and 0. The selections, date and reason are not part of the bundle.
            base.ReloadFromBundle(state);

            RouteCode = state.GetValue("RouteCode", "");
            this._routeDescription = state.GetValue("RouteDescription", "");
            this._currentUserPlatformCode = state.GetValue("CurrentUserPlatformCode", "");
            this._entryTime = state.GetValue<DateTime>("EntryTime", DateTime.MinValue);
            this._stopType = state.GetValue<int>("StopType", 0);
            this._platformsSerialized = state.GetValue("PlatformsSerialized", "");
            this._platforms = JsonConverter.DeserializeObject<List<KeyValuePair<string, DateTime>>>(state.GetValue("Platforms", ""));
        }

        #endregion

        #region Lifecycle

        /// <summary>
        /// Loads the data in a fixed order: vehicle and service types, then merchandise options,
        /// then the date and usual sentences. Any exception is logged and rethrown, so a failed
        /// load leaves later fields unset.
        /// </summary>
        public override async Task Initialize()
        {
            await base.Initialize();

            try
            {
                //Vehicles type data load
                var vehiclesTypesList = new List<VehicleType>();
                vehiclesTypesList.AddRange(await this.VehicleTypesList.GetExtraVehicleTypesAsync());
                this.VehiclesTypes = new ObservableCollection<VehicleType>(vehiclesTypesList);

                //Services type data load
                var services = await this.ServicesTypesList.GetExtraServiceTypesAsync();
                this.ServicesTypes = new ObservableCollection<ServiceType>(services);

                // Restores by matching Description rather than reference, because the lists were
                // just reloaded. If nothing matches, the selection becomes null. A null backed-up
                // item matches only an entry whose Description is null.
                if (this.ExtraRouteProviderBackupService.BackupEnabled)
                {
                    this.SelectedVehicleType = this.VehiclesTypes.FirstOrDefault(a => 
                        a.Description == this.ExtraRouteProviderBackupService.SelectedVehicleType?.Description);

                    this.SelectedServiceType = this.ServicesTypes.FirstOrDefault(a =>
                        a.Description == this.ExtraRouteProviderBackupService.SelectedServiceType?.Description);
                }

                //MerchandiseType data load
                var merchandiseTypes = new List<MerchandiseType>();

                // Two fixed options with localized descriptions. Their Type value is what Advance
                // later sends as the merchandise type.
                MerchandiseType merchandiseTypeDaytime = new MerchandiseType
                {
                    Type = MerchandiseTypeEnum.Daytime,
                    Description = this.TextSource.GetText("Label_item_MerchandiseTypeDaytime")

                };
                merchandiseTypes.Add(merchandiseTypeDaytime);

                MerchandiseType merchandiseTypeNight = new MerchandiseType
                {
                    Type = MerchandiseTypeEnum.Night,
                    Description = this.TextSource.GetText("Label_item_Night")

                };
                merchandiseTypes.Add(merchandiseTypeNight);

                this.MerchandiseTypes = new ObservableCollection<MerchandiseType>(merchandiseTypes);

                //Deliver date data load
                this.DateString = this.TextSource.GetText("Label_Item_FinalizeDate");
                // Date starts at the current date while DateString still shows the placeholder.
                // The date therefore counts as missing until DateString is set.
                this.Date = DateTime.Now.GetCurrentDateTime();

                //Misc service data
                var usualExpressions = (await this.UsualExpressionsFactory.LoadAndGetInstanceAsync()).GetUsualExpressionsByContext(UsualExpressionContextEnum.ExtraRoutesServicesReasons.GetStringVal());
                this.UsualSentences = new ObservableCollection<string>(usualExpressions.Select(a => a).ToList());

                // A second backup block, placed after the merchandise options exist so their
                // descriptions can be matched. It also restores the close date, writes DateString
                // in day/month/four-digit-year form so DateError clears, and restores the reason.
                if (this.ExtraRouteProviderBackupService.BackupEnabled)
                {
                    this.SelectedMerchandiseType = this.MerchandiseTypes.FirstOrDefault(a => 
                        a.Description == this.ExtraRouteProviderBackupService.SelectedMerchandiseType?.Description);

                    this.Date = this.ExtraRouteProviderBackupService.CloseDate;
                    this.DateString = Date.ToString("dd/MM/yyyy");
                    this.Observations = this.ExtraRouteProviderBackupService.Reason;
                }
            }
            catch (Exception ex)
            {
                await LoggingManager.Instance.ErrorAsync(ex);
                throw;
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Checks the fields in order and returns false at the first one that fails: vehicle type,
        /// service type, merchandise type, date text, then observations.
        /// </summary>
        private bool IsAllFieldsValidated()
        {
            if (VehiclesTypesEmptyInfoErrorEnabled)
            {
                return false;
            }

            if (ServicesTypesEmptyInfoErrorEnabled)
            {
                return false;
            }

            if (MerchandiseTypeEmptyInfoErrorEnabled)
            {
                return false;
            }

            if (!String.IsNullOrEmpty(DateError))
            {
                return false;
            }
            if (string.IsNullOrEmpty(Observations))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Tagged with DependsOn on each field that IsAllFieldsValidated reads, so a change to any
        /// of them can refresh Advance's active state.
        /// </summary>
        [DependsOn(nameof(SelectedVehicleType))]
        [DependsOn(nameof(SelectedServiceType))]
        [DependsOn(nameof(SelectedMerchandiseType))]
        [DependsOn(nameof(DateString))]
        [DependsOn(nameof(Observations))]
        async Task ContextCommandsAsync()
        {
            await UpdateAvailableContextCommandsAsync();
        }

        #endregion

        #region On Back

        /// <summary>
        /// Turns the backup flag on and copies the current selections, date and reason into the
        /// backup service before the base back handling, so a later Initialize that sees
        /// BackupEnabled can restore them.
        /// </summary>
        protected override async void OnBack()
        {
            this.ExtraRouteProviderBackupService.BackupEnabled = true;
            this.ExtraRouteProviderBackupService.SelectedServiceType = SelectedServiceType;
            this.ExtraRouteProviderBackupService.SelectedVehicleType = SelectedVehicleType;
            this.ExtraRouteProviderBackupService.SelectedMerchandiseType = SelectedMerchandiseType;
            this.ExtraRouteProviderBackupService.CloseDate = Date;
            this.ExtraRouteProviderBackupService.Reason = Observations;

            base.OnBack();
        }

        #endregion

        #region IMvxViewModel

        /// <summary>
        /// Copies the navigation parameters into the route fields that ProcessOptionAsync forwards
        /// and SaveStateToBundle persists.
        /// </summary>
        public void Prepare(ExtraRouteServiceParameters parameter)
        {
            RouteCode = parameter.RouteCode;
            this._routeDescription = parameter.RouteDescription;
            this._currentUserPlatformCode = parameter.Code;
            this._entryTime = parameter.Time;
            this._stopType = parameter.StopType;
            this._platformsSerialized = parameter.PlatformsSerialized;
        }

        #endregion
    }
}
