/*
 * Drives the screen for registering a vehicle's exit from a platform route, on top of a shared
 * route-details base. Initialize runs the base setup, then, under a busy message, enables the
 * security ribbon entry and loads exit-specific labels, one plate-mismatch condition and usual
 * sentences. Capacity is kept in three linked properties: setting VehicleCapacity pushes the raw
 * step count into EfectiveValue and EfectiveValueFormatted, each scaling it by 5. Scanned barcodes
 * fill RibbonCode only when they parse as a ribbon code. Registering sends an exit operation built
 * from the route, ribbon, plate condition and scaled capacity, then updates the schedule's active
 * state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.ViewModels;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Barcode.Common;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.Core.Models.Routes.Details;
using PelviDor.Mobile.Libraries.Interfaces.Operation.VehiclesManagement;
using PelviDor.Mobile.Business.Logic.MobileOperations;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Logic.Common;
using JalvaNex.Plugins.Notification.Messages.OneWay;
using System.Collections.ObjectModel;
using JalvaNex.Libraries.Utilities.Results;
using PelviDor.Mobile.Business.Entities.Operation.Routes;

namespace PelviDor.Mobile.Application.ViewModels.RouteDetails
{
    /// <summary>
    /// Gets its vehicle through Prepare and reuses the base view model's route, ribbon, conditions
    /// and observations state.
    /// </summary>
    public class RoutePlatformDetailsExitViewModel : PelviDor.Mobile.Application.Core.ViewModels.Routes.Details.RoutePlatformDetailsViewModel, IMvxViewModel<RoutePlatformDetailsExitParameters>
    {
        private int _vehicleCapacityMaxValue;
        /// <summary>
        /// Upper bound for VehicleCapacity in raw steps. Unlike most setters here, it raises a
        /// change notification even when the value is unchanged.
        /// </summary>
        public int VehicleCapacityMaxValue
        {
            get { return _vehicleCapacityMaxValue; }
            set
            {
                _vehicleCapacityMaxValue = value;
                RaisePropertyChanged(() => VehicleCapacityMaxValue);
            }
        }

        private decimal _minValue;
        public decimal MinValue
        {
            get { return _minValue; }
            set
            {
                if (_minValue == value)
                    return;
                _minValue = value;
                RaisePropertyChanged(() => MinValue);
            }
        }

        private int _decimalPlaces;
        public int DecimalPlaces
        {
            get { return _decimalPlaces; }
            set
            {
                if (_decimalPlaces == value)
                    return;
                _decimalPlaces = value;
                RaisePropertyChanged(() => DecimalPlaces);
            }
        }

        private int _vehicleCapacity;
        /// <summary>
        /// Raw step count. There is no equality guard, so every assignment recomputes both derived
        /// properties. For example, 7 gives EfectiveValue 35 and a formatted label built from 35.
        /// </summary>
        public int VehicleCapacity
        {
            get { return _vehicleCapacity; }
            set
            {                
                _vehicleCapacity = value;
                EfectiveValueFormatted = value.ToString();                  
                EfectiveValue = value;
                RaisePropertyChanged(() => VehicleCapacity);
            }
        }

        private string _efectiveValueFormatted;
        public string EfectiveValueFormatted
        {
            get { return _efectiveValueFormatted; }
            set
            {
                if (_efectiveValueFormatted == value)
                    return;
                int patatas;
                // Convert.ToInt32 parses the incoming string, so it must hold an integer. A null
                // string converts to 0, and non-numeric text throws FormatException.
                if (Convert.ToInt32(value) == 0)
                {
                    patatas = 0;
                }
                else
                {
                    patatas = Convert.ToInt32(value) * 5;
                }
                // The localized label template is filled with the scaled number, not the raw step
                // count.
                _efectiveValueFormatted = string.Format(TextSource.GetText("Label_item_VehicleCapacityDescriptionFormatted"), patatas);
                RaisePropertyChanged(() => EfectiveValueFormatted);
            }
        }

        private int _efectiveValue;
        /// <summary>
        /// Holds the input scaled by 5, which is the capacity sent on exit. The guard skips the
        /// update when the stored value already equals that scaled input.
        /// </summary>
        public int EfectiveValue
        {
            get { return _efectiveValue; }
            set
            {
                if (_efectiveValue == Convert.ToInt32(value) * 5)
                {
                    return;
                }
                if (Convert.ToInt32(value) == 0)
                {
                    _efectiveValue = 0;
                }
                else
                {
                    _efectiveValue = Convert.ToInt32(value) * 5;
                }
                RaisePropertyChanged(() => EfectiveValue);
            }
        }

        public RoutePlatformDetailsExitViewModel(IServicesFacade servicesFacade, IVehiclesBarcodesManager vehiclesBarcodesManager, ISchedulesList schedulesList)
            : base(servicesFacade, vehiclesBarcodesManager, schedulesList)
        {
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            // The ribbon field is enabled and validated before the exit-specific variables load.
            // The initial route condition is also cleared.
            await DoWorkAsync(async () =>
            {
                RibbonCodeEnabled = true;
                ValidateRibbonCode();
                IsInitRouteConditionChecked = false;
                await UpdateSpecificVariablesAsync();
                return;
            }, TextSource.GetText("Message_Busy_Loading"));
        }

        public void Prepare(RoutePlatformDetailsExitParameters parameter)
        {
            // Forwards the serialized vehicle and licence plate to the base overload. MvvmCross
            // calls Prepare before Initialize, so this data is in place when Initialize runs.
            Prepare(parameter.vehicleSerialize, parameter.vehicleLicensePlate);
        }

        public override async Task PlatformExecuteVehicleRegisterAsync()
        {
            // Conditions.First throws if no PlateDoesNotMatch entry exists.
            // PlatformUpdateSpecificVariablesAsync creates exactly one, so it must have run first.
            var operationVehicleExitsPlatformModel = new MobileOperationVehicleExitsPlatformModel
            {
                VehicleScheduleId = CurrentRoute.Id.ToString(),
                VehicleSecurityRibbon = RibbonCode != null ? RibbonCode.ToString() : string.Empty,   
                VehicleLicensePlate = CurrentRoute.PreviousLicensePlate,  
                VehicleLicensePlateIncorrect = Conditions.First(a => a.ConditionType == RouteDetailConditionTypeEnum.PlateDoesNotMatch).IsSelected,                
                VehicleCapacity = EfectiveValue,
                VehicleObservations = Observations,
                VehicleRouteCode = CurrentRoute.RouteCode,
                VehicleRecordUid = CurrentRoute.RecordUid
            };
            // The schedule's active state is set only after the exit operation is processed. An
            // exception from processing skips that update.
            await MobileOperationsFactory.ProcessOperationAsync(OperationTypeEnum.MobileOperationVehicleExitsPlatform,
                operationVehicleExitsPlatformModel);
            await SchedulesList.UpdateActiveStateAsync(CurrentRoute.RecordUid, true);
        }

        public override async Task PlatformUpdateSpecificVariablesAsync()
        {
            PageTitle = TextSource.GetText("Label_Page_title_VehiclesManagentDetail_Exit");
            SubTitle = TextSource.GetText("Label_item_PlatformsRoute");
            InitRouteCondition = TextSource.GetText("Label_item_VehicleManagementDetailInitRouteConditionExit");    
            // Ends as 20 (100 / 5). With the factor of 5 in the capacity setters, step 20
            // corresponds to an effective value of 100.
            VehicleCapacityMaxValue = 100;
            VehicleCapacityMaxValue = VehicleCapacityMaxValue / 5;
            // Assigning 0 resets EfectiveValue to 0 and the formatted label to its zero text. The
            // explicit notification below then follows.
            VehicleCapacity = 0;
            EfectiveValueFormatted = "0";
            await RaisePropertyChanged(() => VehicleCapacity);
            MinValue = decimal.Zero;
            RibbonEmptyInfo = string.Format(TextSource.GetText("Label_Item_VehicleDetail_SecurityCodeHint"),
                TextSource.GetText("Label_Item_Exit"));

            var routeConditions = new List<RouteCondition>();
            var condition = new RouteCondition();

            // A single unchecked condition naming the route's previous plate. The register step
            // reads its IsSelected into VehicleLicensePlateIncorrect.
            condition.ConditionType = RouteDetailConditionTypeEnum.PlateDoesNotMatch;
            condition.Description = string.Format(TextSource.GetText("Label_item_PlateDoesNotMatch"), CurrentRoute.PreviousLicensePlate);
            condition.IsSelected = false;
            routeConditions.Add(condition);

            Conditions = new ObservableCollection<RouteCondition>(routeConditions);
            // Usual sentences are restricted to the vehicle-exit context string.
            IUsualExpressionsManager usualExpressionManager = await UsualExpressionsFactory.LoadAndGetInstanceAsync();
            UsualSentences = new List<string>(usualExpressionManager.GetUsualExpressionsByContext(UsualExpressionContextEnum.Vehicles_Exit.GetStringVal()));

        }

        protected override async Task ProcessBarcodeReaderResultAsync(string barcodeText, SymbologyEnum symbology)
        {
            // Empty scans are dropped without any notification.
            if (barcodeText.IsNullOrEmpty())
            {
                return;
            }
            FunctionResult<VehicleBarcode> parsedCodeResult = await VehiclesBarcodesManager.ParseBarcodeAsync(barcodeText);
            // Only a successful parse of ribbon type sets RibbonCode. A failed parse or any other
            // barcode type publishes the invalid-code message, which includes the scanned text.
            if (parsedCodeResult.Successful && parsedCodeResult.Result.BarcodeType == VehicleBarcodeTypeEnum.VehicleRibbon)
            {
                RibbonCode = parsedCodeResult.Result.SecurityRibbon;
            }
            else
            {
                await NotificationManager.DelayedPublishAsync(new NotificationGenericMessage(this,
                    string.Format(TextSource.GetText("Label_Message_InvalidCode"), barcodeText)));
            }
        }
    }
}
