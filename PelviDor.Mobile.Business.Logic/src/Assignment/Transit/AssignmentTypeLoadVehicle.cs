/*
 * Load-vehicle assignment type: it loads outbound routes before the base loading and decides the
 * operation type from the accept/refuse result and the manual plate flag. Its model builder
 * replaces the base vehicle version, sending the route code for both load types and a refusal
 * model for refused services.
 */
namespace PelviDor.Mobile.Business.Logic.Assignment.Transit
{
    using System.Threading.Tasks;
    using PelviDor.Mobile.Business.Entities.Operation;
    using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
    using PelviDor.Mobile.Business.Entities.Operation.Routes;
    using PelviDor.Mobile.Business.Entities.Sync;
    using PelviDor.Mobile.Business.Logic.MobileOperations;
    using PelviDor.Mobile.Business.Logic.Sync;
    using JalvaNex.Libraries.Utilities.Extensions;
    using PelviDor.Mobile.Business.Entities.Common;
    using PelviDor.Mobile.Business.Entities.Sync.Anomalies;
    using System;

    public class AssignmentTypeLoadVehicle : AssignmentTypeBaseVehicle
    {
        public override ServiceTypeEnum ServiceTypeForEmptyService => ServiceTypeEnum.Carga;

        public override ServiceAssignmentTypeEnum AssignmentType => ServiceAssignmentTypeEnum.LoadVehicle;

        public override bool MustAskConfirmationOnExitIfEmpty => false;

        /// <summary>
        /// Outbound routes (schedules whose Active is null) are fetched before the base load runs.
        /// </summary>
        public override async Task LoadAsync(string defaultFranchise = "", bool loadAssignmentList = false)
        {
            await GetRoutesAsync(RouteTypeEnum.Out);

            await base.LoadAsync(defaultFranchise, loadAssignmentList);
        }

        /// <summary>
        /// Any result other than Accepted becomes ServiceRefused and nonDocumented is ignored;
        /// Accepted with a manual plate gives LoadVehicleManualLicensePlateInput, otherwise
        /// LoadVehicle.
        /// </summary>
        public override OperationTypeEnum GetOperationType(ServiceAssignmentOperationEnum assignmentOperation, bool nonDocumented)
        {

            if (assignmentOperation != ServiceAssignmentOperationEnum.Accepted)
                return OperationTypeEnum.ServiceRefused;
            else if (!LicensePlateManualInput)
                return OperationTypeEnum.LoadVehicle;
            else
                return OperationTypeEnum.LoadVehicleManualLicensePlateInput;
            
        }

        /// <summary>
        /// Both load types build the same model with RouteCode and no license plate or volume
        /// parameter; any operation type other than the three handled returns null.
        /// </summary>
        protected override async Task<UploadOperation> GetMobileOperationModelAsync(ServiceAssignment assignment, OperationTypeEnum operationType, ServiceEntity service)
        {
            if (operationType == OperationTypeEnum.LoadVehicleManualLicensePlateInput)
            {
                var parameters = new MobileOperationLoadOrUnloadVehicleModel
                {
                    PickType = assignment.PickType.GetIntValue(),
                    Franchise = assignment.Franchise,
                    Notes = assignment.Notes,
                    RouteCode = RouteCode,
                };
                return await MobileOperationsFactory.GetUploadOperationAsync(service, operationType, parameters, System.Guid.NewGuid());
            }
            else if (operationType == OperationTypeEnum.LoadVehicle)
            {
                var parameters = new MobileOperationLoadOrUnloadVehicleModel
                {
                    PickType = assignment.PickType.GetIntValue(),
                    Franchise = assignment.Franchise,
                    Notes = assignment.Notes,
                    RouteCode = RouteCode,
                };
                return await MobileOperationsFactory.GetUploadOperationAsync(service, operationType, parameters, System.Guid.NewGuid());
            }
            else if (operationType == OperationTypeEnum.ServiceRefused)
            {
                // Notes carry a fixed text instead of the assignment's own notes, together with a
                // fixed screen name.
                var model = new MobileOperationServiceRefusedModel
                {
                    PickType = assignment.PickType.GetIntValue(),
                    ServiceFranchise = assignment.Franchise,
                    Notes = "Lectura rechazada realizada en LoadVehicle",
                    OperationScreen = "LoadVehicle"
                };

                return await MobileOperationsFactory.GetUploadOperationAsync(service, operationType, model, System.Guid.NewGuid());
            }
            return null;
        }

        /// <summary>
        /// The same image id is returned for every service number.
        /// </summary>
        public override Task<string> GetImageIdAsync(string serviceNumber)
        {
            return Task.FromResult(IMAGEID_ASSIGNMENT_LOADVEHICLE);
        }
    }
}
