/*
 * Lets the user register a franchise vehicle's arrival at their own platform. Initialization loads
 * the vehicle types that allow franchise routes and the usual sentences for observations. A
 * WHVehicle barcode scan fills the franchise and user fields. Whenever the vehicle type, franchise
 * or user changes, the ribbon is recomputed, so Confirm turns on only once these three pass their
 * checks. Confirming builds one operation model, stores a schedule entry that ends a configured
 * number of minutes after entry, processes the operation and goes to the franchise routes list.
 */
using JalvaNex.Libraries.Core.Attributes;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Extensions;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using JalvaNex.Libraries.Core.Services.Navigation;
using JalvaNex.Plugins.Barcode.Common;
using JalvaNex.Plugins.Notification.Messages;
using JalvaNex.Plugins.Notification.Messages.OneWay;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Question;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Application.ViewModels.Routes;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Operation.Routes;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.MobileOperations;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.Operation.VehiclesManagement;
using PelviDor.Mobile.Libraries.Logging;
using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using MvvmCross;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace PelviDor.Mobile.Application.Core.ViewModels.Routes.Vehicles
{
    public class AddVehicleEntryViewModel : PelviDorViewModel, IMvxViewModel<AddVehicleEntryParameters>
    {
        #region Variables

        public ISchedulesList SchedulesList { get; }

        protected IVehicleTypesList VehicleTypesList { get; }

        protected IVehiclesBarcodesManager VehiclesBarcodesManager { get; }

        protected IPlatformsList PlatformsList { get; }

        /// <summary>
        /// Observations start empty rather than null, so the model built on confirm carries an
        /// empty string when nothing was typed.
        /// </summary>
        private string _observations = string.Empty;
        private List<string> _usualSentences = new List<string>();

        #endregion

        #region Propiedades

        private string _pageTitle;
        public string PageTitle
        {
            get => _pageTitle;
            set
            {
                if (_pageTitle != value)
                {
                    _pageTitle = value;
                    RaisePropertyChanged(() => PageTitle);
                }
            }
        }

        private string _subTitle;
        public string SubTitle
        {
            get => _subTitle;
            set
            {
                if (_subTitle != value)
                {
                    _subTitle = value;
                    RaisePropertyChanged(() => SubTitle);
                }
            }
        }

        private ObservableCollection<VehicleType> _vehiclesTypes;
        public ObservableCollection<VehicleType> VehiclesTypes
        {
            get => _vehiclesTypes;
            set
            {
                if (_vehiclesTypes != value)
                {
                    _vehiclesTypes = value;
                    RaisePropertyChanged(() => VehiclesTypes);
                }
            }
        }

        /// <summary>
        /// Prompt text of the vehicle type spinner; a selected type whose Description equals it
        /// counts as no selection.
        /// </summary>
        public string VehiclesTypesEmptyInfo => TextSource.GetText("Label_Item_VehicleType");

        /// <summary>
        /// Null (no error) only when a real type is chosen; null or the prompt entry both give the
        /// obligatory-field message.
        /// </summary>
        public string VehiclesTypesEmptyInfoError
        {
            get
            {
                if (SelectedVehicleType != null && _selectedVehicleType.Description != VehiclesTypesEmptyInfo)
                {
                    return null;
                }

                return TextSource.GetText("Message_Error_Obligatory");
            }
        }

        /// <summary>
        /// DependsOn makes these derived flags raise change notifications whenever
        /// SelectedVehicleType changes, so bound views refresh with it.
        /// </summary>
        [DependsOn(nameof(SelectedVehicleType))]
        public bool VehiclesTypesEmptyInfoErrorEnabled => SelectedVehicleType == null || _selectedVehicleType.Description == VehiclesTypesEmptyInfo;

        [DependsOn(nameof(SelectedVehicleType))]
        public bool VehiclesTypesIsEmpty => SelectedVehicleType == null;

        private VehicleType _selectedVehicleType;
        public VehicleType SelectedVehicleType
        {
            get => _selectedVehicleType;
            set
            {
                if (_selectedVehicleType != value)
                {
                    _selectedVehicleType = value;
                    RaisePropertyChanged(() => SelectedVehicleType);
                }
            }
        }

        private string _licensePlate;
        public string LicensePlate
        {
            get => _licensePlate;
            set
            {
                if (_licensePlate != value)
                {
                    _licensePlate = value;
                    RaisePropertyChanged(() => LicensePlate);
                }
            }
        }

        /// <summary>
        /// Needs at least 7 characters, so "123ABC" fails and "1234ABC" passes. InitializeAsync
        /// sets LicensePlate to "" so this reads a string from the start.
        /// </summary>
        [DependsOn(nameof(LicensePlate))]
        public string LicensePlateErrorMessage
        {
            get
            {
                if (LicensePlate.Length < 7)
                {
                    return TextSource.GetText("Message_Error_Obligatory");
                }

                return null;
            }
        }

        private string _franchise;
        public string Franchise
        {
            get => _franchise;
            set
            {
                if (_franchise != value)
                {
                    _franchise = value;
                    RaisePropertyChanged(() => Franchise);
                }
            }
        }

        /// <summary>
        /// Any text of 5 or more characters passes, for example "10234"; "1023" or empty shows the
        /// obligatory message.
        /// </summary>
        [DependsOn(nameof(Franchise))]
        public string FranchiseError
        {
            get
            {
                if (String.IsNullOrEmpty(Franchise) || Franchise.Length <= 4)
                {
                    return TextSource.GetText("Message_Error_Obligatory");
                }

                return null;
            }
        }

        private string _user;
        public string User
        {
            get => _user;
            set
            {
                if (_user != value)
                {
                    _user = value;
                    RaisePropertyChanged(() => User);
                }
            }
        }

        /// <summary>
        /// Besides the 5-character minimum, the user must parse as an int, so "00057" passes but
        /// "0005A" does not. AddVehicleAsync relies on this when it converts User to an int.
        /// </summary>
        [DependsOn(nameof(User))]
        public string UserError
        {
            get
            {
                if (String.IsNullOrEmpty(User) || User.Length <= 4 || !int.TryParse(User, out _))
                {
                    return TextSource.GetText("Message_Error_Obligatory");
                }

                return null;
            }
        }

        private bool _isVehicleBadCondition;
        public bool IsVehicleBadCondition
        {
            get => _isVehicleBadCondition;
            set
            {
                if (_isVehicleBadCondition != value)
                {
                    _isVehicleBadCondition = value;
                    RaisePropertyChanged(() => IsVehicleBadCondition);
                }
            }
        }

        private bool _isIncorrectCorporateImage;
        public bool IsIncorrectCorporateImage
        {
            get => _isIncorrectCorporateImage;
            set
            {
                if (_isIncorrectCorporateImage != value)
                {
                    _isIncorrectCorporateImage = value;
                    RaisePropertyChanged(() => IsIncorrectCorporateImage);
                }
            }
        }

        /// <summary>
        /// Unlike the properties above, this setter and the next one raise a change notification
        /// even when the value is the same.
        /// </summary>
        public string Observations
        {
            get => _observations;
            set
            {
                _observations = value;
                RaisePropertyChanged(() => Observations);
            }
        }

        public List<string> UsualSentences
        {
            get => _usualSentences;
            set
            {
                _usualSentences = value;
                RaisePropertyChanged(() => UsualSentences);
            }
        }

        #endregion

        public AddVehicleEntryViewModel(IServicesFacade servicesFacade, ISchedulesList schedulesList, IVehicleTypesList vehicleTypesList, IVehiclesBarcodesManager vehiclesBarcodesManager, IPlatformsList platformsList)
            : base(servicesFacade)
        {
            // Each dependency is required; a null one fails construction at once instead of at
            // first use.
            PlatformsList = platformsList ?? throw new ArgumentNullException(nameof(platformsList));
            SchedulesList = schedulesList ?? throw new ArgumentNullException(nameof(schedulesList));
            VehicleTypesList = vehicleTypesList ?? throw new ArgumentNullException(nameof(vehicleTypesList));
            VehiclesBarcodesManager = vehiclesBarcodesManager ?? throw new ArgumentNullException(nameof(vehiclesBarcodesManager));
        }

        #region Métodos

        protected override IList<IOption> CreateProvidedContextCommands()
        {
            IList<IOption> result = base.CreateProvidedContextCommands();

            // The barcode and confirm options are appended after the base commands;
            // UpdateAvailableContextCommands later sets whether confirm is active.
            result.Add(OPTION_BARCODE);
            result.Add(OPTION_CONFIRM);

            return result;
        }

        public override void UpdateAvailableContextCommands()
        {
            base.UpdateAvailableContextCommands();

            // Confirm is active only while the menu options are hidden and the vehicle type,
            // franchise and user all pass their checks.
            AvailableContextCommands.SafeUpdateOption(IMenuItemIdentifierConstants.MENUITEMID_CONFIRM, x => { x.IsActive = !IsMenuOptionsVisible && ConfirmOptionEnabled(); });
        }

        public override async Task<bool> ProcessOptionAsync(string selectedOption)
        {
            switch (selectedOption)
            {
                // After adding, confirm still falls through to the base handler; the barcode
                // option returns true right away and skips it.
                case IMenuItemIdentifierConstants.MENUITEMID_CONFIRM:
                    await AddVehicleAsync();
                    break;
                case IMenuItemIdentifierConstants.MENUITEMID_BARCODE:
                    BarcodeToggleCommand.Execute(null);
                    return true;
            }

            return await base.ProcessOptionAsync(selectedOption);
        }

        /// <summary>
        /// The navigation parameter is received but none of its values are used.
        /// </summary>
        public void Prepare(AddVehicleEntryParameters parameter)
        {
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            // DoWorkAsync runs the load while the busy message is shown.
            await DoWorkAsync(InitializeAsync, TextSource.GetText("Message_Busy_Loading"));
        }

        private async Task InitializeAsync()
        {
            try
            {
                PageTitle = TextSource.GetText("Label_Page_title_AddVehicleEntryFranchise");
                SubTitle = TextSource.GetText("Label_item_FranchiseRoute");
                List<VehicleType> vehiclesTypesList = new List<VehicleType>();
                vehiclesTypesList.AddRange(await VehicleTypesList.GetVehicleTypesAsync());
                // Only types with AllowFranchiseRoutes set are offered; all others returned by the
                // list are dropped.
                VehiclesTypes = new ObservableCollection<VehicleType>(vehiclesTypesList.Where(a => a.AllowFranchiseRoutes));

                var manager = await UsualExpressionsFactory.LoadAndGetInstanceAsync();

                UsualSentences = new List<string>(manager.GetUsualExpressionsByContext(UsualExpressionContextEnum.AddVehicleEntryPlatform.GetStringVal()));

                // Starting from "" rather than null lets LicensePlateErrorMessage read Length
                // before the user types anything.
                LicensePlate = "";
            }
            catch (Exception ex)
            {
                await LoggingManager.Instance.ErrorAsync(ex);
                // The error is logged and then rethrown, so the caller of Initialize still sees
                // the failure.
                throw;
            }
        }

        protected override async void OnBack()
        {
            // Leaving needs confirmation: only a Yes answer closes the page and removes its
            // context; any other answer or a null result keeps the user here.
            var result = await NotificationManager.PublishAsync<NotificationResultWithParameters>(new NotificationCancelConfirmationMessage(this));
            if (result?.Answer == NotificationTwoWayAnswersEnum.Yes)
            {
                CloseAndRemoveContext(this);
            }
        }

        protected override async Task ProcessBarcodeReaderResultAsync(string barcodeText, SymbologyEnum symbology)
        {
            // An empty or null read is ignored quietly, with no message shown.
            if (barcodeText.IsNullOrEmpty())
            {
                return;
            }

            var barcodeParseResult = await VehiclesBarcodesManager.ParseBarcodeAsync(barcodeText);

            // Only a successful parse of the WHVehicle type fills the fields; any other barcode
            // type or a failed parse shows the invalid barcode message.
            if (barcodeParseResult.Successful && barcodeParseResult.Result.BarcodeType == VehicleBarcodeTypeEnum.WHVehicle)
            {
                // Substring(1, 5) skips the first character and keeps the next five, so
                // "X10234..." gives "10234". Both values then meet the 5-character minimum of
                // their checks.
                Franchise = barcodeParseResult.Result.Franchise.Substring(1, 5);
                User = barcodeParseResult.Result.User.Substring(1, 5);
            }
            else
            {
                await NotificationManager.DelayedPublishAsync(new NotificationGenericMessage(this, TextSource.GetText("ServiceAssignmentController_InvalidBarcode")));
            }
        }

        /// <summary>
        /// Runs when any of the three properties changes, so the confirm option's active state
        /// follows the fields as they are edited or scanned.
        /// </summary>
        [DependsOn(nameof(SelectedVehicleType))]
        [DependsOn(nameof(Franchise))]
        [DependsOn(nameof(User))]
        public async Task UpdateRibbonCodeAsync()
        {
            await UpdateAvailableContextCommandsAsync();
        }

        /// <summary>
        /// The license plate is not part of this check; only the vehicle type, franchise and user
        /// are.
        /// </summary>
        private bool ConfirmOptionEnabled()
        {
            return (SelectedVehicleType != null) &&
                String.IsNullOrWhiteSpace(FranchiseError) &&
                String.IsNullOrWhiteSpace(UserError);
        }

        private async Task AddVehicleAsync()
        {
            var userPlatform = await PlatformsList.GetCurrentUserPlatformAsync();
            
            // One Guid is shared by the operation record and the schedule entry, which ties the
            // two together.
            Guid recordUid = Guid.NewGuid();
            // The same timestamp is used for the formatted EntryDate, the schedule start, and as
            // the base for the end time.
            DateTime entryDate = DateTime.Now.GetCurrentDateTime();
            // Values are derived from the fields. With Franchise "10234", User "00057" and
            // platform short name "AB", ProviderCode is "1023400057", RouteId is "10234.57" (the
            // int conversion drops the leading zeros) and RouteName is "10234-AB".
            var mobileOperation = new MobileOperationAddFranchiseVehicleModel
            {
                EntryDate = entryDate.ToString("yyyy-MM-dd HH:mm"),
                VehicleType = SelectedVehicleType.Id,
                PlatformId = userPlatform.Code,
                Observations = Observations,
                VehicleBadCondition = IsVehicleBadCondition,
                LicensePlate = LicensePlate,
                IncorrectCorporateImage = IsIncorrectCorporateImage,
                ProviderCode = Franchise + User,
                RouteId = string.Format("{0}.{1}", Franchise, Convert.ToInt32(User)),
                RouteName = Franchise + "-" + userPlatform.ShortName,
                UserName = LoggedUser.User.Username,
                RecordUid = recordUid.ToString()
            };

            // The configured value is read as a whole number of minutes; with entry at 10:00 and a
            // value of "30", the schedule entry ends at 10:30.
            ConfigurationBase configurationMinutesAddVehicle = await GeneralConfiguration.GetConfigurationAsync(ConfigurationTypeEnum.HandyHK_AddVehicle_Minutes);
            DateTime addVehicleEnd = entryDate.AddMinutes(Convert.ToInt32(configurationMinutesAddVehicle.Value));
            // The schedule entry is stored before the operation is processed, and navigation
            // happens only after both calls finish.
            await SchedulesList.AddVehicleEntryAsync(mobileOperation.RouteId, mobileOperation.RouteName, LicensePlate, 6, mobileOperation.VehicleType, entryDate, addVehicleEnd, recordUid);
            await MobileOperationsFactory.ProcessOperationAsync(OperationTypeEnum.P89_ADD_VEHICLE_PLAT, mobileOperation);
            // Opens the routes list filtered to franchise routes instead of going back through the
            // stack.
            await NavigateAsync<RoutesViewModel, RoutesParameters>(new RoutesParameters { ManagementType = RouteTypeEnum.FranchiseRoutes });
        }

        #endregion
    }
}
