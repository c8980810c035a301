/*
 * Vehicle-loading assignment behaviour: it fills the route list from the schedule service, checks
 * license plates and barcodes, and turns assignments into load/unload vehicle mobile operations.
 * Two helper services are resolved lazily from the MvvmCross IoC container on first use and then
 * cached. ProcessAssignmentsAsync builds one model per assignment through GetMoParameters and
 * passes it to MobileOperationsFactory with the type chosen by GetOperationType. GetMoParameters
 * reads SelectedRoute.RouteCode, so a route must be selected, normally from the Routes that
 * GetRoutesAsync fills, before assignments are processed.
 */
namespace PelviDor.Mobile.Business.Logic.Assignment.Transit
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using PelviDor.Mobile.Business.Entities.Common;
    using PelviDor.Mobile.Business.Entities.Operation;
    using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
    using PelviDor.Mobile.Business.Entities.Operation.Routes;
    using PelviDor.Mobile.Business.Entities.Sync;
    using PelviDor.Mobile.Business.Entities.Sync.Anomalies;
    using PelviDor.Mobile.Business.Logic.MobileOperations;
    using PelviDor.Mobile.Business.Logic.Operation;
    using PelviDor.Mobile.Business.Logic.Sync;
    using PelviDor.Mobile.Libraries.Interfaces.Device;
    using PelviDor.Mobile.Libraries.Interfaces.Operation;
    using PelviDor.Mobile.Libraries.Interfaces.Operation.VehiclesManagement;
    using JalvaNex.Libraries.Utilities.Extensions;
    using MvvmCross;
    using System.Linq;
    using PelviDor.Mobile.Libraries.Utilities;
    using System.Text.RegularExpressions;
    using System.Text;
    using System;

    public abstract class AssignmentTypeBaseVehicle : AssignmentTypeBase
    {
        /// <summary>
        /// Minimum character count that ValidateLicensePlate accepts.
        /// </summary>
        private const int LICENSE_PLATE_MINIMUM_CHARS = 7;
        private IVehiclesBarcodesManager _vehiclesBarcodesManager;
        private IBarcodeReadFeedback _barcodeReadFeedback;

        /// <summary>
        /// Resolved on first access and cached in the backing field for later calls.
        /// </summary>
        protected IVehiclesBarcodesManager VehiclesBarcodesManager => _vehiclesBarcodesManager ?? (_vehiclesBarcodesManager = Mvx.IoCProvider.Resolve<IVehiclesBarcodesManager>());
        protected IBarcodeReadFeedback BarcodeReadFeedback => _barcodeReadFeedback ?? (_barcodeReadFeedback = Mvx.IoCProvider.Resolve<IBarcodeReadFeedback>());

        public override string BarcodeLabel => TextSource.GetText("Label_Item_SelfAssign_VehiclesBarcodeLabel");

        public override bool CanAddNotes => true;

        public override bool HandlesNonDocumentedServices => false;

        protected override bool UpdateServicesOnAssignAdd => false;

        public override bool CanSubmitOnlyIfValidNotes => true;

        public override bool CanAddLicensePlate => true;

        public override bool MustCreateMobileOperation => true;

        /// <summary>
        /// Sets the route hint text and replaces Routes with a filtered copy of all schedules: Out
        /// keeps schedules whose Active is null, and any other type keeps those whose Active is
        /// false, so schedules with Active true are never offered.
        /// </summary>
        public async Task GetRoutesAsync(RouteTypeEnum type)
        {
            RouteHintvalue = TextSource.GetText("Label_Item_Route");

            var response = await Mvx.IoCProvider.Resolve<ISchedulesList>().GetSchedulesAsync();

            if (type == RouteTypeEnum.Out)
            {
                Routes = new System.Collections.ObjectModel.ObservableCollection<Schedule>(response.Where(a => a.Active == null));
            }
            else
            {
                Routes = new System.Collections.ObjectModel.ObservableCollection<Schedule>(response.Where(a => a.Active == false));
            }

        }

        public override ServiceAssignmentTypeEnum AssignmentType => ServiceAssignmentTypeEnum.LoadVehicle;

        public override bool CanSubmitOnlyIfValidLicensePlate => false;

        public override bool ShowAcceptIconOnSubmit => true;

        public override bool CreateImmeadiateMoOnServiceRefused => true;

        /// <summary>
        /// Every service number is accepted for vehicle assignments.
        /// </summary>
        public override Task<bool> ValidateServiceTypeAsync(string serviceNumber)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Returns the Assignment-context expressions as pairs whose key and value are both the
        /// expression text; duplicate expressions would make ToDictionary throw.
        /// </summary>
        public override async Task<IList<KeyValuePair<string, string>>> GetUsualExpressionsAsync()
        {
            var usualExpressions = await this.UsualExpressionsFactory.LoadAndGetInstanceAsync();
            var usualExpressionsAssignment = usualExpressions.GetUsualExpressionsByContext(UsualExpressionContextEnum.Assignment.GetStringVal());

            return usualExpressionsAssignment.ToDictionary(k => k, v => v).ToList();
        }

        /// <summary>
        /// Sends the current LicensePlate and the manual-input flag as its bool ToString text
        /// ("True"/"False"), adds the volume parameter, and tags the operation with a new Guid on
        /// each call.
        /// </summary>
        protected override async Task<UploadOperation> GetMobileOperationModelAsync(ServiceAssignment assignment, OperationTypeEnum operationType, ServiceEntity service)
        {
            var parameters = new MobileOperationLoadOrUnloadVehicleModel
            {
                LicensePlate = LicensePlate,
                ServiceNumber = assignment.ServiceNumber,
                PickType = assignment.PickType.GetIntValue(),
                Notes = assignment.Notes,
                Franchise = assignment.Franchise,
                LicensePlateManualInput = LicensePlateManualInput.ToString()
            };

            this.AddVolumeParameter(assignment, parameters);

            return await MobileOperationsFactory.GetUploadOperationAsync(service, operationType, parameters, System.Guid.NewGuid());
        }

        /// <summary>
        /// Counts characters only: "1234ABC" (7) passes and "123ABC" (6) fails; a null plate makes
        /// Count throw.
        /// </summary>
        public override bool ValidateLicensePlate(string licensePlate)
        {
            return licensePlate.Count() >= AssignmentTypeBaseVehicle.LICENSE_PLATE_MINIMUM_CHARS;
        }

        /// <summary>
        /// Route-code barcodes are accepted here without reaching the base validation.
        /// </summary>
        public override async Task<bool> ValidateBarcodeAsync(string barcode)
        {
            if (await VehiclesBarcodesManager.IsRouteCodeBarcode(barcode))
            {
                return true;
            }
            return await base.ValidateBarcodeAsync(barcode);
        }

        /// <summary>
        /// Photos, selected operation and detail values are not used. With
        /// CreateImmeadiateMoOnServiceRefused true, refused assignments are skipped here and only
        /// the others produce an operation, typed with nonDocumented false.
        /// </summary>
        public override async Task ProcessAssignmentsAsync(Dictionary<string, ServiceAssignment> assignments, PhotosList photos = null, AssignmentOperation selectedAssignmentOperation = null, Dictionary<string, AnomalyItemOutput> detailItemsValues = null)
        {
            foreach (var assignment in assignments)
            {
                if (assignment.Value.AssingmentOperation != ServiceAssignmentOperationEnum.Refused ||!CreateImmeadiateMoOnServiceRefused)
                { 
                    var model = GetMoParameters(assignment.Value);

                    await MobileOperationsFactory.ProcessOperationAsync(GetOperationType(assignment.Value.AssingmentOperation, false), model);
                }
            }
        }

        private MobileOperationLoadOrUnloadVehicleModel GetMoParameters(ServiceAssignment assignment)
        {
            // Keeps only digits and dots, so "R-12.5A" becomes "12.5".
            var routeCode = System.Text.RegularExpressions.Regex.Replace(SelectedRoute.RouteCode, "[^0-9.]", "");

            // Notes are joined as plate, route code, then assignment notes, with a space only
            // between present parts: plate "1234ABC", route "12", notes "late" gives "1234ABC 12
            // late"; with no plate and no notes it is just "12".
            var notes = new StringBuilder();

            if (!string.IsNullOrEmpty(LicensePlate))
            {
                notes.Append(LicensePlate);
                notes.Append(" ");
            }

            notes.Append(routeCode);

            if (!string.IsNullOrEmpty(assignment.Notes))
            {
                notes.Append(" ");
                notes.Append(assignment.Notes);
            }

            // Unlike GetMobileOperationModelAsync, this model carries RouteCode and the composed
            // notes, and no volume parameter is added.
            var model = new MobileOperationLoadOrUnloadVehicleModel
            {
                LicensePlate = LicensePlate,
                ServiceNumber = assignment.ServiceNumber,
                PickType = assignment.PickType.GetIntValue(),
                Notes = notes.ToString(),
                Franchise = assignment.Franchise,
                LicensePlateManualInput = LicensePlateManualInput.ToString(),
                RouteCode = routeCode
            };

            return model;


        }
    }
}
