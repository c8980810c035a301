/*
 * Declares a contract with no state of its own. Each implementation exposes read-only flags and
 * texts, settable selection state that callers and the implementation share (point corners,
 * routes, license plate, franchise answer), and asynchronous operations over assignment
 * dictionaries. Nothing in the interface enforces a call order. LoadAsync takes a flag that lets a
 * caller skip loading the assignment list.
 */
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.PointCorners;
using PelviDor.Mobile.Business.Entities.Operation.Routes;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Entities.Sync.Anomalies;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Assignment
{
    /// <summary>
    /// Per-assignment-type behaviour: the flags drive which UI parts are shown and which submit
    /// rules apply, and the methods load, validate and process the assignments keyed by service
    /// number.
    /// </summary>
    public interface IAssignmentType
    {
        #region Public properties

        ServiceAssignmentTypeEnum AssignmentType { get; }

        /// <summary>
        /// Other assignment types this one relates to; DeleteOnRelatedAssignmentTypes refers to
        /// them.
        /// </summary>
        IEnumerable<ServiceAssignmentTypeEnum> RelatedAssignmentTypes { get; }

        bool HandlesNonDocumentedServices { get; }
        bool HandlesVolumes { get; }
        bool BarcodeReadsChangeTotalVolumes { get; }
        
        // Punto de esquina
        bool ShowUserPointCorner { get; }
        bool ShowPointCornerList { get; }
        /// <summary>
        /// Both the list and the selection have setters, so a caller can replace the whole
        /// collection, not just its items. The matching hint and error message are read-only here.
        /// </summary>
        ObservableCollection<PointCorner> PointCorners { get; set; }
        PointCorner SelectedPointCorner { get; set; }
        string PointCornerHint { get; }
        string SelectedPointCornerErrorMessage { get; }

        // Visibilidad
        bool ShowsTotalVolumes { get; }
        bool ShowsCompleteServicesCounter { get; }
        bool ShowsBarcodeDetails { get; }

        // Habilitada
        bool CanAddNotes { get; }
        bool CanAddReason { get; }

        /// <summary>
        /// CanSubmit stands apart from the CanSubmitOnlyIf flags that follow. Each of those names a
        /// further condition on submitting, and the interface itself does not combine them with
        /// CanSubmit.
        /// </summary>
        bool CanSubmit { get; }
        bool CanSubmitOnlyIfReadVolumes { get; }
        bool CanSubmitOnlyIfSelectedOperation { get; }
        bool CanSubmitOnlyIfValidNotes { get; }
        bool CanSubmitOnlyIfValidLicensePlate { get; }

        bool HasAssignmentsList { get; }
        bool CanSelectFranchise { get; }
        bool ShowFranchise { get; }
        bool CanAddPhotos { get; }
        bool CanUseUsualExpressions { get; }
        bool CanDeleteAllAssignments { get; }
        bool CanConfirmAllAssignments { get; }
        bool CanChooseIfLocalPersistenceIsUsed { get; }
        string CanChooseIfLocalPersistenceIsUsedDescription { get; }
        bool FilterByFranchise { get; }
        bool MustFinishServiceAssignments { get; }
        bool MustCreateMobileOperation { get; }
        bool MustValidateChangesOnSubmit { get; }
        bool MustPickOperation { get; }
        bool MustAskConfirmationOnExitIfEmpty { get; }
        bool IsConfirmationOnExitIfEmptyDefaultMessage { get; }
        IEnumerable<AssignmentOperation> AvailableOperations { get; }
        bool CanAddLicensePlate { get; }
        /// <summary>
        /// These three are settable, so the license plate value, its entry mode and its error text
        /// are held on the instance and can be written by callers as well as by the implementation.
        /// </summary>
        string LicensePlate { get; set; }
        bool LicensePlateManualInput { get; set; }
        string LicensePlateErrorMessage { get; set; }
        bool CanAddRoute { get; }
        /// <summary>
        /// Unlike the license plate, SelectedRouteErrorMessage has no setter, while
        /// RouteErrorMessage does. A caller can write only the latter.
        /// </summary>
        ObservableCollection<Schedule> Routes { get; set; }
        Schedule SelectedRoute { get; set; }
        string SelectedRouteErrorMessage { get; }
        string RouteHintvalue { get; set; }
        string RouteErrorMessage { get; set; }
        bool ShowAcceptIconOnSubmit { get; }
        bool DeleteOnRelatedAssignmentTypes { get; }
        bool CreateImmeadiateMoOnServiceRefused { get; }
        string FranchiseQuestionResponse { get; set; }
        #endregion Public properties

        #region Public members
        /// <summary>
        /// The nonDocumented argument travels with the operation, so the resulting
        /// OperationTypeEnum can differ for the same operation depending on whether the service is
        /// non-documented.
        /// </summary>
        OperationTypeEnum GetOperationType(ServiceAssignmentOperationEnum assignmentOperation, bool nonDocumented);
        ServiceEntity GetEmptyService(string serviceNumber, string assignedFranchise);
        Task<bool> ValidateServiceTypeAsync(string serviceNumber);
        Task<bool> HasChangesAsync(Dictionary<string, ServiceAssignment> assignments);
        /// <summary>
        /// The first overload takes only an operation enum. The second takes photos, plus an
        /// optional AssignmentOperation object and optional detail item values.
        /// </summary>
        Task ProcessAssignmentsAsync(Dictionary<string, ServiceAssignment> assignments, ServiceAssignmentOperationEnum assignmentOperation);
        /// <summary>
        /// Operation and detail item values are optional and default to null.
        /// </summary>
        Task ProcessAssignmentsAsync(Dictionary<string, ServiceAssignment> assignments, PhotosList photos, AssignmentOperation operation = null, Dictionary<string, AnomalyItemOutput> detailItemsValues = null);
        void AddAssignmentBarcode(ServiceAssignment assingment, string barcode);
        Task<IList<KeyValuePair<string, string>>> GetUsualExpressionsAsync();
        /// <summary>
        /// Defaults load the assignment list with no default franchise.
        /// </summary>
        Task LoadAsync(string defaultFranchise = "", bool loadAssignmentList = true);
        Task SetLocalStorePersistenceAsync(bool persistInLocalStore);
        Task FinishAssignmentsAsync();
        Task CancelAssignmentsAsync();
        Task DeleteAssignmentAsync(string assignmentNumber);
        Task DeleteAllAssignmentsAsync();
        Task<string> GetImageIdAsync(string serviceNumber);
        string GetFranchiseDescription(string franchiseId);
        /// <summary>
        /// franchiseId defaults to an empty string, so a caller with nothing selected can pass only
        /// the flag.
        /// </summary>
        string GetFranchisePickDescription(bool anyFranchiseOptionSelected, string franchiseId = "");
        Task<bool> GetPersistsAssignmentsInLocalStoreAsync();
        string BarcodeLabel { get; }
        /// <summary>
        /// Notes and license plates are checked synchronously, while barcodes are checked through a
        /// task-returning method.
        /// </summary>
        bool ValidateNotes(string notes);
        bool ValidateLicensePlate(string licensePlate);
        Task<bool> ValidateBarcodeAsync(string barcode);
        /// <summary>
        /// Returns a sequence, so one assignment type can be tied to several service types or to
        /// none.
        /// </summary>
        IEnumerable<ServiceTypeEnum> GetAssociatedServiceTypes();
        #endregion Public members
    }
}
