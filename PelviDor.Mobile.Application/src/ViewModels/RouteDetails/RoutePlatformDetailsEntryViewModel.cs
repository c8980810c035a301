/*
 * Records a vehicle's entry on a platform route. It builds an entry operation from the ribbon
 * code, the route's stored plate and ribbon, and five condition checkboxes, then hands it to the
 * operations factory. Prepare passes the serialized vehicle and plate to the base class before
 * Initialize runs. Initialize then sets up the entry state and calls UpdateSpecificVariablesAsync.
 * PlatformUpdateSpecificVariablesAsync fills the texts and the Conditions collection, which
 * PlatformExecuteVehicleRegisterAsync later reads back by condition type. Barcode scans can only
 * change RibbonCode.
 */
namespace PelviDor.Mobile.Application.ViewModels.RouteDetails
{
    using System;
    using MvvmCross;
    using MvvmCross.Commands;
    using MvvmCross.ViewModels;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using PelviDor.Mobile.Application.Core.ViewModels.Routes.Details;
    using System.Collections.ObjectModel;
    using JalvaNex.Plugins.Barcode.Common;
    using PelviDor.Mobile.Application.Core.Models.Routes.Details;
    using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
    using PelviDor.Mobile.Application.Core.Services;
    using PelviDor.Mobile.Business.Entities.Common;
    using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
    using PelviDor.Mobile.Business.Entities.Operation.Routes;
    using PelviDor.Mobile.Business.Entities.Sync;
    using PelviDor.Mobile.Business.Logic.Common;
    using PelviDor.Mobile.Business.Logic.MobileOperations;
    using PelviDor.Mobile.Libraries.Interfaces.Operation.VehiclesManagement;
    using PelviDor.Mobile.Libraries.Utilities;
    using JalvaNex.Libraries.Utilities.Extensions;
    using JalvaNex.Plugins.Notification.Messages.OneWay;

    /// <summary>
    /// Entry screen for a platform route. It records the security ribbon code and five vehicle
    /// conditions with the entry operation.
    /// </summary>
    public class RoutePlatformDetailsEntryViewModel : RoutePlatformDetailsViewModel, IMvxViewModel<RoutePlatformDetailsEntryParameters>
    {
        public RoutePlatformDetailsEntryViewModel(IServicesFacade servicesFacade, IVehiclesBarcodesManager vehiclesBarcodesManager, ISchedulesList schedulesList)
        : base(servicesFacade, vehiclesBarcodesManager, schedulesList)
        {
        }

        /// <summary>
        /// The base initialization is awaited in full before the busy-wrapped steps below run, so
        /// they build on whatever state it leaves.
        /// </summary>
        public override async Task Initialize()
        {
            await base.Initialize();

            await this.DoWorkAsync(
                async () =>
                {
                    // Lets staff type the ribbon code when it cannot be scanned.
                    this.RibbonCodeEnabled = true;

                    this.ValidateRibbonCode();

                    // Starts each entry with the route-start box cleared. This value feeds
                    // VehicleSecurityRibbonDoesNotMatch.
                    this.IsInitRouteConditionChecked = false;

                    await this.UpdateSpecificVariablesAsync();
                },
                this.TextSource.GetText("Message_Busy_Loading"));
        }

        /// <summary>
        /// Only the serialized vehicle and its plate are forwarded to the base Prepare. Unlike the
        /// exit screen, no user name or provider code is set here.
        /// </summary>
        public void Prepare(RoutePlatformDetailsEntryParameters parameter)
        {
            this.Prepare(parameter.vehicleSerialize, parameter.vehicleLicensePlate);
        }

        /// <summary>
        /// Sets the entry-specific titles and hints and rebuilds the condition list. It then loads
        /// the stock observation sentences for the vehicle-entry context.
        /// </summary>
        public override async Task PlatformUpdateSpecificVariablesAsync()
        {
            this.PageTitle = this.TextSource.GetText("Label_Page_title_VehiclesManagentDetail_Entry");

            this.SubTitle = this.TextSource.GetText("Label_item_PlatformsRoute");

            this.InitRouteCondition = this.TextSource.GetText("Label_item_VehicleManagementDetailInitRouteCondition");

            // The generic security-code hint is filled with the entry label, so the same text
            // resource can serve both entry and exit.
            this.RibbonEmptyInfo = string.Format(this.TextSource.GetText("Label_Item_VehicleDetail_SecurityCodeHint"),
                this.TextSource.GetText("Label_Item_Entry"));

            // All five conditions are read with First in PlatformExecuteVehicleRegisterAsync.
            // Removing any of them makes registration throw InvalidOperationException.
            var list = new List<RouteCondition>()
            {
                new RouteCondition()
                {
                    ConditionType = RouteDetailConditionTypeEnum.CompromisedRibbon,
                    Description = this.TextSource.GetText("Label_item_CompromisedRibbon"),
                    IsSelected = false
                },
                new RouteCondition()
                {
                    ConditionType = RouteDetailConditionTypeEnum.PlateDoesNotMatch,
                    Description = string.Format(this.TextSource.GetText("Label_item_PlateDoesNotMatch"), this.CurrentRoute.PreviousLicensePlate),
                    IsSelected = false
                },
                new RouteCondition()
                {
                    ConditionType = RouteDetailConditionTypeEnum.BadStateVehicle,
                    Description = this.TextSource.GetText("Label_item_BadStateVehicle"),
                    IsSelected = false
                },
                new RouteCondition()
                {
                    ConditionType = RouteDetailConditionTypeEnum.IncorrectCorporateImage,
                    Description = this.TextSource.GetText("Label_item_IncorrectCorporateImage"),
                    IsSelected = false
                },
                new RouteCondition()
                {
                    ConditionType = RouteDetailConditionTypeEnum.DidNotGoToPlatform,
                    Description = this.TextSource.GetText("Label_item_DidNotGoToPlatform"),
                    IsSelected = false
                }
            };
            

            // A fresh collection replaces the old one, so every call resets all five checkboxes to
            // unselected.
            this.Conditions = new ObservableCollection<RouteCondition>(list);

            var sentences = await this.UsualExpressionsFactory.LoadAndGetInstanceAsync();

            this.UsualSentences = new List<string>(sentences.GetUsualExpressionsByContext(UsualExpressionContextEnum.VehicleEnter.GetStringVal()));
        }

        /// <summary>
        /// Builds the entry operation from the current route and the on-screen state, queues it,
        /// then marks the schedule inactive.
        /// </summary>
        public override async Task PlatformExecuteVehicleRegisterAsync()
        {
            // A null RibbonCode is sent as an empty string rather than null.
            var selectedOperation = new MobileOperationVehicleEntersPlatformModel()
            {
                VehicleScheduleId = this.CurrentRoute.Id.ToString(),
                VehicleSecurityRibbon = this.RibbonCode != null ? this.RibbonCode.ToString() : string.Empty
            };

            // With no previous ribbon on the route there is nothing to compare, so the mismatch
            // flag stays at its default of false.
            if (!string.IsNullOrEmpty(this.CurrentRoute.LastRibbonCode))
            {
                // For example, a stored ribbon "R100" and a typed or scanned "R101" give true,
                // while an identical code gives false.
                selectedOperation.VehicleSecurityRibbonDoesNotMatch = this.RibbonCode != this.CurrentRoute.LastRibbonCode;
            }

            // A checked route-start box always clears the mismatch. For example, a mismatch of
            // true becomes false when IsInitRouteConditionChecked is true, and stays true only
            // when the box is unchecked.
            selectedOperation.VehicleSecurityRibbonDoesNotMatch = !this.IsInitRouteConditionChecked && selectedOperation.VehicleSecurityRibbonDoesNotMatch;

            selectedOperation.VehicleSecurityRibbonCompromised = this.Conditions.First(a => a.ConditionType == RouteDetailConditionTypeEnum.CompromisedRibbon).IsSelected;

            // PreviousLicensePlate must not be null here, since ToString is called on it directly.
            selectedOperation.VehicleLicensePlate = this.CurrentRoute.PreviousLicensePlate.ToString();

            // Each condition checkbox maps to one field of the operation, read by its condition
            // type rather than by its position in the list.
            selectedOperation.VehicleLicensePlateIncorrect = this.Conditions.First(a => a.ConditionType == RouteDetailConditionTypeEnum.PlateDoesNotMatch).IsSelected;

            selectedOperation.VehicleBadCondition = this.Conditions.First(a => a.ConditionType == RouteDetailConditionTypeEnum.BadStateVehicle).IsSelected;

            selectedOperation.VehicleCoporateImageIncorrect = this.Conditions.First(a => a.ConditionType == RouteDetailConditionTypeEnum.IncorrectCorporateImage).IsSelected;

            // The DidNotGoToPlatform checkbox is stored in the VehicleNewPlatform field.
            selectedOperation.VehicleNewPlatform = this.Conditions.First(a => a.ConditionType == RouteDetailConditionTypeEnum.DidNotGoToPlatform).IsSelected;

            selectedOperation.VehicleObservations = this.Observations;

            selectedOperation.VehicleRouteCode = this.CurrentRoute.RouteCode;

            selectedOperation.VehicleRecordUid = this.CurrentRoute.RecordUid;

            // The operation is queued before the schedule state changes. Entry sets the schedule
            // inactive, and exit sets it back to active.
            await MobileOperationsFactory.ProcessOperationAsync(OperationTypeEnum.VehicleEntry, selectedOperation);

            // If ProcessOperationAsync throws, this line is never reached, so the schedule keeps
            // its previous active state.
            await this.SchedulesList.UpdateActiveStateAsync(this.CurrentRoute.RecordUid, false);
        }

        /// <summary>
        /// Accepts a scan as the ribbon code. Any other outcome only notifies the user and leaves
        /// RibbonCode unchanged.
        /// </summary>
        protected override async Task ProcessBarcodeReaderResultAsync(string barcodeText, SymbologyEnum symbology)
        {
            // Empty scans are ignored without a notification.
            if (barcodeText.IsNullOrEmpty())
            {
                return;
            }

            var parseResult = await this.VehiclesBarcodesManager.ParseBarcodeAsync(barcodeText);

            // Only ribbon barcodes are accepted here. Every other type, and any failed parse,
            // raises the invalid-code notification instead.
            if (parseResult.Successful && parseResult.Result.BarcodeType == VehicleBarcodeTypeEnum.Ribbon)
            {
                // A scanned ribbon overwrites any code typed by hand.
                this.RibbonCode = parseResult.Result.SecurityRibbon;
            }
            else
            {
                // The notification quotes the raw scanned text, not a parsed value, so the user
                // sees exactly what was read.
                await this.NotificationManager.DelayedPublishAsync(
                    new NotificationGenericMessage(
                        this,
                        string.Format(this.TextSource.GetText("Label_Message_InvalidCode"), barcodeText)),
                    "DEFAULT");
            }
        }
    }
}
