/*
 * Reverts the states of assigned services by queuing one regression operation per assigned
 * service, and every one of them carries the single reason the user picked. LoadAsync builds the
 * reason picker from the user's profile operations, removing duplicate Ids, and then runs the base
 * load. ProcessAssignmentsAsync stores the assignments and the chosen reason in fields. It then
 * builds a model for each Assign entry and hands it directly to MobileOperationsFactory, without
 * going through the base processing. GetMobileOperationModelAsync builds the same model shape for
 * uploads and reads those fields, so it depends on ProcessAssignmentsAsync having run first.
 */
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Entities.Sync.Anomalies;
using PelviDor.Mobile.Business.Logic.MobileOperations;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Business.Logic.UserManagement;
using PelviDor.Mobile.Libraries.Utilities;
using JalvaNex.Libraries.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ServiceAssignmentTypeEnum = PelviDor.Mobile.Business.Entities.Operation.ServiceAssignmentTypeEnum;

namespace PelviDor.Mobile.Business.Logic.Assignment.Services
{
    /// <summary>
    /// Assignment screen for reverting service states: the user picks one operation (the reason)
    /// and it applies to every assigned service.
    /// </summary>
    public class AssignmentTypeRegressionStates : AssignmentTypeBase
    {
        public override ServiceTypeEnum ServiceTypeForEmptyService => ServiceTypeEnum.ServicioNoDocumentado;
        public override bool MustAskConfirmationOnExitIfEmpty => false;
        public override bool ShowAcceptIconOnSubmit => true;

        public override ServiceAssignmentTypeEnum AssignmentType =>
            ServiceAssignmentTypeEnum.RegressionStates;

        public override string BarcodeLabel =>
            TextSource.GetText("ServiceAssignmentView_DetailviewBarcode_Label_Picking");

        public override bool CanAddNotes => false;
        public override bool CanAddReason => true;
        public override bool CanAddPhotos => false;
        public override bool CanDeleteAllAssignments => true;
        public override bool MustPickOperation => true;
        public override bool CanUseUsualExpressions => true;
        public override bool HandlesNonDocumentedServices => false;

        public override bool CreateImmeadiateMoOnServiceRefused => true;

        protected override bool UpdateServicesOnAssignAdd => false;

        public override bool CanSubmitOnlyIfValidNotes => true;

        private DateTime _assignmentDate = DateTime.Now.GetCurrentDateTime();

        private List<AssignmentOperation> _availableOperations = new List<AssignmentOperation>();

        public override IEnumerable<AssignmentOperation> AvailableOperations => _availableOperations;

        private AssignmentOperation _selectedAssignmentOperation;

        public override async Task LoadAsync(string defaultFranchise = "", bool loadAssignmentList = true)
        {
            // The profile may list the same operation more than once; only the first of each Id is
            // kept so the picker shows no duplicates.
            var userProfileOperations = await ProfileLogic.Instance.GetRegresionStatesOperationsAsync();
            // GroupBy keeps keys in order of first appearance, so profile operations [A1, B, A2],
            // where A1 and A2 share an Id, become [A1, B].
            var distinctOperations = userProfileOperations
                .GroupBy(a => a.Id)
                .Select(group => group.First());

            // Filled before base.LoadAsync so AvailableOperations is ready for anything the base
            // load triggers.
            _availableOperations = new List<AssignmentOperation>(distinctOperations);
            await base.LoadAsync(defaultFranchise, loadAssignmentList);
        }

        public override OperationTypeEnum GetOperationType(
            ServiceAssignmentOperationEnum assignmentOperation, bool nonDocumented)
        {
            // The result ignores both arguments, so the Assign/false call in
            // ProcessAssignmentsAsync and any base caller all get RegressionsEstats.
            return OperationTypeEnum.RegressionsEstats;
        }

        public override Task<bool> ValidateServiceTypeAsync(string serviceNumber)
        {
            // Every service number passes the type check, so no service is rejected here for its
            // type.
            return Task.FromResult(true);
        }

        public override async Task<string> GetImageIdAsync(string serviceNumber)
        {
            var allServices = await AllServices.Instance;
            // Services found in AllServices get the known mark-services image and all others get
            // the unknown variant; this screen shares its images with the mark-services screen.
            return allServices.Contains(serviceNumber)
                ? IMAGEID_ASSIGNMENT_MARKSERVICES
                : IMAGEID_ASSIGNMENT_MARKSERVICES_UNKNOWN;
        }

        public override async Task<IList<KeyValuePair<string, string>>> GetUsualExpressionsAsync()
        {
            var usualExpressionsFactory = await UsualExpressionsFactory.LoadAndGetInstanceAsync();
            // Each expression is used as both key and value, so ToDictionary throws
            // ArgumentException if the regression-reason context returns the same expression
            // twice.
            var usualExpressions = usualExpressionsFactory.GetUsualExpressionsByContext(
                    UsualExpressionContextEnum
                        .MotivosRegresionsEstats
                        .GetStringVal())
                .ToDictionary(k => k, v => v);
            return usualExpressions.ToList();
        }

        public override async Task ProcessAssignmentsAsync(Dictionary<string, ServiceAssignment> assignments,
            PhotosList photos = null, AssignmentOperation selectedAssignmentOperation = null, Dictionary<string, AnomalyItemOutput> detailItemsValues = null)
        {
            // With null or empty input, Assignments and the stored reason keep their previous
            // values and nothing is queued.
            if (assignments == null || assignments.Count == 0)
            {
                return;
            }

            // Stored before the loop because the parent service number is read back from
            // Assignments for each model.
            Assignments = assignments;
            // Kept in a field so GetMobileOperationModelAsync uses the same chosen reason as this
            // loop.
            _selectedAssignmentOperation = selectedAssignmentOperation;

            // Operations are queued here directly and the base processing is not called;
            // assignments with any operation other than Assign are skipped.
            foreach (var assignment in assignments)
            {
                // Entries whose operation is anything other than Assign produce no operation at
                // all.
                if (assignment.Value.AssingmentOperation == ServiceAssignmentOperationEnum.Assign)
                {
                    // A non-null selected operation is required here, because its Id becomes the
                    // G3code and its Description is copied for every queued entry.
                    var operationsModel = new MobileOperationRegresssionStatesModel()
                    {
                        ServiceNumber = assignment.Value.ServiceNumber,
                        G3code = _selectedAssignmentOperation.Id,
                        ParentServiceNumber = Assignments.FirstOrDefault().Value.ServiceNumber,
                        Observations = assignment.Value.Notes,
                        PickType = assignment.Value.PickType.GetIntValue(),
                        AssigmentOperationDescription =
                            _selectedAssignmentOperation.Description,
                    };
                    // Volumes are added after the other fields are set, through the base helper
                    // that is also used for upload models.
                    AddVolumeParameter(assignment.Value, operationsModel);
                    
                    // Operations are awaited one at a time in enumeration order, so an exception
                    // stops the loop and later entries are not queued.
                    await MobileOperationsFactory.ProcessOperationAsync(GetOperationType(
                            ServiceAssignmentOperationEnum.Assign, false),
                        operationsModel);
                }
            }
        }

        /// <summary>
        /// Relies on _selectedAssignmentOperation and Assignments having been set by
        /// ProcessAssignmentsAsync.
        /// </summary>
        protected override async Task<UploadOperation> GetMobileOperationModelAsync(
            ServiceAssignment assignment,
            OperationTypeEnum operationType,
            ServiceEntity service)
        {
            // Keep the fields here in step with the model built in ProcessAssignmentsAsync, so
            // that queued and uploaded operations describe the same regression.
            var operationsModel = new MobileOperationRegresssionStatesModel()
            {
                ServiceNumber = assignment.ServiceNumber,
                G3code = _selectedAssignmentOperation.Id,
                ParentServiceNumber = Assignments.FirstOrDefault().Value.ServiceNumber,
                Observations = assignment.Notes,
                PickType = assignment.PickType.GetIntValue(),
                AssigmentOperationDescription = _selectedAssignmentOperation.Description
            };
            AddVolumeParameter(assignment, operationsModel);
            // Each upload gets a fresh Guid because this screen saves no photos that an operation
            // would need to point to.
            return await MobileOperationsFactory.GetUploadOperationAsync(service, operationType,
                operationsModel, Guid.NewGuid());
        }

        public override bool ValidateNotes(string notes)
        {
            // Null and "" fail, while a single space passes, because only the length is checked.
            return notes?.Length > 0;
        }
    }
}
