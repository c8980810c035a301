/*
 * Drives the screen that records a franchise route's vehicle entering the platform. MvvmCross
 * calls Prepare with the navigation parameter before Initialize: Prepare seeds the
 * provider-or-franchise code with the user name, and Initialize enables and validates that code,
 * then calls UpdateSpecificVariablesAsync. FranchiseUpdateSpecificVariablesAsync builds the four
 * condition checkboxes and the usual sentences. Barcode scans can overwrite the code or the
 * plate-mismatch text. FranchiseExecuteVehicleRegisterAsync turns the selected conditions into a
 * VehicleEntersPlatform operation, processes it, and then marks the schedule inactive.
 */
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Barcode.Common;
using JalvaNex.Plugins.Notification.Messages;
using JalvaNex.Plugins.Notification.Messages.OneWay;
using PelviDor.Mobile.Application.Core.Models.Routes.Details;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.Core.ViewModels.Routes.Details;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Operation.Routes;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.MobileOperations;
using PelviDor.Mobile.Libraries.Interfaces.Operation.VehiclesManagement;
using PelviDor.Mobile.Libraries.Utilities;
using MvvmCross.ViewModels;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Application.ViewModels.RouteDetails
{
    public class RouteFranchiseDetailsEntryViewModel : RouteFranchiseDetailsViewModel, IMvxViewModel<RouteFranchiseDetailsEntryParameters>
    {

        #region Constructors

        public RouteFranchiseDetailsEntryViewModel(IServicesFacade servicesFacade, IVehiclesBarcodesManager vehiclesBarcodesManager, ISchedulesList schedulesList)
                : base(servicesFacade, vehiclesBarcodesManager, schedulesList)
        {
        }

        #endregion

        #region Protected Methods

        public override async Task Initialize()
        {
            // Base initialization finishes before the code field is enabled and validated.
            await base.Initialize();
            await DoWorkAsync(async () =>
            {
                ProviderOrFranchiseCodeEnabled = true;

                // Validating at load makes the code's state match the value seeded in Prepare.
                ValidateProviderOrFranchiseCode();

                await UpdateSpecificVariablesAsync();
            },
            TextSource.GetText("Message_Busy_Loading"), false);
        }

        /// <summary>
        /// Runs before Initialize. The vehicle serial and plate go to the base Prepare overload.
        /// </summary>
        public void Prepare(RouteFranchiseDetailsEntryParameters parameter)
        {
            UserName = parameter.Username;
            Prepare(parameter.vehicleSerialize, parameter.vehicleLicensePlate);
            // The code defaults to the user name, so confirming works without a scan. A successful
            // scan replaces it.
            ProviderOrFranchiseCode = UserName;
        }

        /// <summary>
        /// Re-evaluated on each call, so Confirm follows every edit or scan of the code.
        /// </summary>
        public override bool ConfirmOptionEnabled()
        {
            return ValidateProviderOrFranchiseCode();
        }

        public override async Task FranchiseExecuteVehicleRegisterAsync()
        {
            var operation = new MobileOperationVehicleEntersPlatformModel
            {

                VehicleScheduleId = CurrentRoute.Id.ToString(),
                ProviderCode = ProviderOrFranchiseCode,

            };
            operation.VehicleLicensePlate = CurrentRoute.PreviousLicensePlate.ToString();

            // First throws if a condition type is missing. Conditions must already hold all four
            // types built by FranchiseUpdateSpecificVariablesAsync.
            operation.VehicleLicensePlateIncorrect = Conditions.First(a => a.ConditionType ==  RouteDetailConditionTypeEnum.PlateDoesNotMatch).IsSelected;
            operation.VehicleBadCondition = Conditions.First(a => a.ConditionType == RouteDetailConditionTypeEnum.BadStateVehicle).IsSelected;
            operation.VehicleCoporateImageIncorrect = Conditions.First(a => a.ConditionType == RouteDetailConditionTypeEnum.IncorrectCorporateImage).IsSelected;
            operation.VehicleNewPlatform = Conditions.First(a => a.ConditionType == RouteDetailConditionTypeEnum.DidNotGoToPlatform).IsSelected;
            operation.VehicleObservations = Observations;

            operation.VehicleRouteCode = CurrentRoute.RouteCode;
            operation.VehicleRecordUid = CurrentRoute.RecordUid;


            // The operation is processed before the schedule is deactivated. If processing throws,
            // the schedule stays active.
            await  MobileOperationsFactory.ProcessOperationAsync(OperationTypeEnum.VehicleEntersPlatform, operation);
            await SchedulesList.UpdateActiveStateAsync(CurrentRoute.RecordUid, false);            

        }

        public override async Task FranchiseUpdateSpecificVariablesAsync()
        {

            PageTitle = TextSource.GetText("Label_Page_title_VehiclesManagentDetail_Entry");
            SubTitle = TextSource.GetText("Label_item_FranchiseRoute");

            ProviderOrFranchiseCodeEmptyInfo = TextSource.GetText("Label_item_ProviderOrFranchiseCode");

            List<RouteCondition> list = new List<RouteCondition>();

            RouteCondition condition = new RouteCondition();
            condition.ConditionType = RouteDetailConditionTypeEnum.PlateDoesNotMatch;
            // The mismatch text starts with the route's previous plate. A medium-plate scan later
            // rewrites it with the scanned plate.
            condition.Description = string.Format(TextSource.GetText("Label_item_PlateDoesNotMatch"), CurrentRoute.PreviousLicensePlate);
            condition.IsSelected = false;
            list.Add(condition);

            condition = new RouteCondition();
            condition.ConditionType = RouteDetailConditionTypeEnum.BadStateVehicle;
            condition.Description = TextSource.GetText("Label_item_BadStateVehicle");
            condition.IsSelected = false;
            list.Add(condition);

            condition = new RouteCondition();
            condition.ConditionType = RouteDetailConditionTypeEnum.IncorrectCorporateImage;
            condition.Description = TextSource.GetText("Label_item_IncorrectCorporateImage");
            condition.IsSelected = false;
            list.Add(condition);

            condition = new RouteCondition();
            condition.ConditionType = RouteDetailConditionTypeEnum.DidNotGoToPlatform;
            condition.Description = TextSource.GetText("Label_item_DidNotGoToPlatform");
            condition.IsSelected = false;
            list.Add(condition);

            // Replacing the collection resets every condition to unselected each time this runs.
            Conditions = new System.Collections.ObjectModel.ObservableCollection<RouteCondition>(list);

            // Sentences are filtered by the driver-or-provider context.
            var usualExpressionsManager = await UsualExpressionsFactory.LoadAndGetInstanceAsync();
            UsualSentences = new List<string>(usualExpressionsManager.GetUsualExpressionsByContext(
                UsualExpressionContextEnum.DriverOrProviderExpressionClasify.GetStringVal()));
        }

        protected override async Task ProcessBarcodeReaderResultAsync(string barcodeText, SymbologyEnum symbology)
        {

            // Empty scans return silently, with no invalid-code message.
            if (barcodeText.IsNullOrEmpty())
            {
                return;
            }

            var result = await VehiclesBarcodesManager.ParseBarcodeAsync(barcodeText);
            if (result.Successful && result.Result.BarcodeType == VehicleBarcodeTypeEnum.DetailFranchise) {
                // Takes five characters starting after the first from each value and joins them.
                // For example, Franchise "F12345" and User "U67890" give "1234567890". Either
                // value shorter than six characters makes Substring throw.
                ProviderOrFranchiseCode = string.Format("{0}{1}", result.Result.Franchise.Substring(1, 5), result.Result.User.Substring(1, 5));
            }
            else if (result.Successful && (result.Result.BarcodeType == VehicleBarcodeTypeEnum.PlateMediuim || result.Result.BarcodeType == VehicleBarcodeTypeEnum.PlateLarge))
            {
                // Replace removes every "P", not only a leading one: "P00123" becomes "00123".
                ProviderOrFranchiseCode = result.Result.Provider.Replace("P", "");

                // Only medium plates update the mismatch description. Large plates set just the
                // code.
                if (result.Result.BarcodeType == VehicleBarcodeTypeEnum.PlateMediuim)
                {
                    // FirstOrDefault with a null check skips the update when no mismatch condition
                    // is present.
                    var conditionToUpdate = Conditions.FirstOrDefault(c => c.ConditionType == RouteDetailConditionTypeEnum.PlateDoesNotMatch);
                    if (conditionToUpdate != null)
                        conditionToUpdate.Description = string.Format(TextSource.GetText("Label_item_PlateDoesNotMatch"),
                            result.Result.LicensePlate.Substring(1));
                }
            }
            else
            {
                // Failed parses and any other barcode type publish the invalid-code message with
                // the raw scanned text.
                await NotificationManager.DelayedPublishAsync(new NotificationGenericMessage(this, string.Format(TextSource.GetText("Label_Message_InvalidCode"), barcodeText)), "DEFAULT", true);
            }
        }
        #endregion
    }
}
