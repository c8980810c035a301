/*
 * Settings and input for the assignment screen as a whole. They cover titles and info texts, and
 * which extra inputs the user may give: notes, a reason, a license plate or a route. They also
 * cover the choice of whether to persist in the local store, and the assignment type with its
 * manager. An assignment operation is picked from an observable list.
 */
using System.Collections.ObjectModel;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Logic.Assignment;

namespace PelviDor.Mobile.Presentation.Logic.Views.Assign {
    public interface IAssignmentTypePresentation {
        string Title { get; set; }
        string SubTitle { get; set; }
        string NotDocumentedInfo { get; set; }
        string NewServicesInfo { get; set; }
        string VolumesInfo { get; set; }
        string BarcodeLabel { get; set; }
        bool CanAddNotes { get; set; }
        bool CanAddReason { get; set; }
        bool CanSubmit { get; set; }
        bool HasAssignmentsList { get; set; }
        string Notes { get; set; }
        int NotesMaxLength { get; set; }
        bool ShowPersistInLocalStore { get; set;}
        bool PersistInLocalStore { get; set; }
        string PersistInLocalStoreDescription { get; set; }
        ServiceAssignmentTypeEnum AssignmentType { get; set; }
        IAssignmentType AssignmentTypeManager { get; set; }
        bool ShowAssignmentOperations { get; set; }
        /// <summary>
        /// ObservableCollection raises change events, so a bound list follows operations being
        /// added or removed. The chosen one is held separately in SelectedAssignmentOperation.
        /// </summary>
        ObservableCollection<AssignmentOperation> AssignmentOperations { get; set; }
        AssignmentOperation SelectedAssignmentOperation { get; set; }
        string AssignmentTypeErrorMessage { get; }
        bool CanAddLicensePlate { get; set; }
        string LicensePlate { get; set; }
        /// <summary>
        /// LicensePlateManualInput and LicensePlateErrorMessage sit beside LicensePlate and are
        /// only offered when CanAddLicensePlate applies on the screen.
        /// </summary>
        bool LicensePlateManualInput { get; set; }
        string LicensePlateErrorMessage { get; set; }
        bool CanAddRoute { get; set; }
    }
}
