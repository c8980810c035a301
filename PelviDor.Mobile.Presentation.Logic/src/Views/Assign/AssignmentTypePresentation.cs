/*
 * Holds the form state for one assignment type screen: titles and info texts, notes, local-store
 * persistence options, the selectable assignment operations, and license-plate and route inputs.
 * Most setters skip unchanged values and raise property-change notifications through the Model
 * base. Two error messages are derived from the inputs: one from the selected operation and one
 * from validating the license plate. The license plate and its manual-input flag are forwarded to
 * an assignment type manager that is created lazily from AssignmentType on first read and then
 * cached, so AssignmentType needs to be set before that first read.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Logic.Assignment;
using JalvaNex.Libraries.Core.Models;
using System.Collections.ObjectModel;
using System.Linq.Expressions;

namespace PelviDor.Mobile.Presentation.Logic.Views.Assign
{
    public class AssignmentTypePresentation : Model, IAssignmentTypePresentation
    {
        public AssignmentTypePresentation()
        {
            // Notes are limited to 255 characters unless a caller sets a different limit
            // afterwards.
            NotesMaxLength = 255;
        }
        #region Properties

        private string _title;
        public string Title
        {
            get => _title;
            set
            {
                if (_title != value)
                {
                    _title = value;
                    RaisePropertyChanged(() => Title);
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

        [System.Obsolete]
        public string NotDocumentedInfo { get; set; }

        private string _newServicesInfo;
        public string NewServicesInfo
        {
            get => _newServicesInfo;
            set
            {
                if (_newServicesInfo != value)
                {
                    _newServicesInfo = value;
                    RaisePropertyChanged(() => NewServicesInfo);
                }
            }
        }

        private string _volumesInfo;
        public string VolumesInfo
        {
            get => _volumesInfo;
            set
            {
                if (_volumesInfo != value)
                {
                    _volumesInfo = value;
                    RaisePropertyChanged(() => VolumesInfo);
                }
            }
        }

        private string _barcodeLabel;
        public string BarcodeLabel
        {
            get => _barcodeLabel;
            set
            {
                if (_barcodeLabel != value)
                {
                    _barcodeLabel = value;
                    RaisePropertyChanged(() => BarcodeLabel);
                }
            }
        }


        /// <summary>
        /// Plain property with no notification. It is read when AssignmentTypeManager is first
        /// created, so changing it afterwards does not affect the cached manager.
        /// </summary>
        public ServiceAssignmentTypeEnum AssignmentType { get; set; }

        public bool CanAddNotes { get; set; }

        public bool CanAddReason { get; set; }

        public bool CanSubmit { get; set; }

        public bool HasAssignmentsList { get; set; }

        private string _notes;
        public string Notes
        {
            get => _notes;
            set
            {
                if (_notes != value)
                {
                    _notes = value;
                    RaisePropertyChanged(() => Notes);
                }
            }
        }

        public int NotesMaxLength { get; set; }


        private bool _showPersistInLocalStore;
        public bool ShowPersistInLocalStore
        {
            get => _showPersistInLocalStore;
            set
            {
                if (_showPersistInLocalStore != value)
                {
                    _showPersistInLocalStore = value;
                    RaisePropertyChanged(() => ShowPersistInLocalStore);
                }
            }
        }

        private bool _persistInLocalStore;
        public bool PersistInLocalStore
        {
            get => _persistInLocalStore;
            set
            {
                if (_persistInLocalStore != value)
                {
                    _persistInLocalStore = value;
                    RaisePropertyChanged(() => PersistInLocalStore);
                }
            }
        }

        private IAssignmentType _assignmentTypeManager;
        public IAssignmentType AssignmentTypeManager
        {
            // Created on first read from the factory using the current AssignmentType and stored
            // in the field. The setter can replace it, and every later read returns whichever
            // instance is stored.
            get => _assignmentTypeManager ?? (_assignmentTypeManager = AssignmentTypeFactory.GetAssignmetType(AssignmentType));
            set => _assignmentTypeManager = value;
        }

        private string _persistInLocalStoreDescription;
        public string PersistInLocalStoreDescription
        {
            get => _persistInLocalStoreDescription;
            set
            {
                if (_persistInLocalStoreDescription != value)
                {
                    _persistInLocalStoreDescription = value;
                    RaisePropertyChanged(() => PersistInLocalStoreDescription);
                }
            }
        }

        private bool _showAssignmentOperations;
        public bool ShowAssignmentOperations
        {
            get => _showAssignmentOperations;
            set
            {
                if (_showAssignmentOperations != value)
                {
                    _showAssignmentOperations = value;
                    RaisePropertyChanged(() => ShowAssignmentOperations);
                }
            }
        }

        /// <summary>
        /// Replacing the whole collection raises this notification, while additions and removals
        /// inside the same collection are reported by ObservableCollection itself.
        /// </summary>
        private ObservableCollection<AssignmentOperation> _assignmentOperations;
        public ObservableCollection<AssignmentOperation> AssignmentOperations
        {
            get => _assignmentOperations;
            set
            {
                if (_assignmentOperations != value)
                {
                    _assignmentOperations = value;
                    RaisePropertyChanged(() => AssignmentOperations);
                }
            }
        }

        private AssignmentOperation _selectedAssignmentOperation;
        public AssignmentOperation SelectedAssignmentOperation
        {
            get => _selectedAssignmentOperation;
            set
            {
                if (_selectedAssignmentOperation != value)
                {
                    _selectedAssignmentOperation = value;
                    RaisePropertyChanged(() => SelectedAssignmentOperation);
                    // AssignmentTypeErrorMessage is derived from the selection, so its change is
                    // raised here and the bound error text follows each new choice.
                    RaisePropertyChanged(() => AssignmentTypeErrorMessage);
                }
            }
        }

        /// <summary>
        /// Returns the obligatory-field message when nothing is selected, or when the selected
        /// operation's Description equals the localized placeholder label; otherwise it returns
        /// null. For example, picking the placeholder entry shows the error, and picking any other
        /// operation clears it.
        /// </summary>
        public string AssignmentTypeErrorMessage
        {
            get
            {
                return SelectedAssignmentOperation == null ||
                        SelectedAssignmentOperation.Description == TextSource.GetText("Label_item_AssignmentType") ?
                            TextSource.GetText("Message_Error_Obligatory") :
                            null;
            }
        }

        private bool _CanAddLicensePlate;
        public bool CanAddLicensePlate
        {
            get => _CanAddLicensePlate;
            set
            {
                if (_CanAddLicensePlate != value)
                {
                    _CanAddLicensePlate = value;
                    RaisePropertyChanged(() => CanAddLicensePlate);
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
                    // Validation runs against the new value, which is already stored. A plate the
                    // manager accepts sets the error to null; otherwise the obligatory-field
                    // message is shown. The error setter notifies only when its text changes, and
                    // the line below raises the notification once more.
                    LicensePlateErrorMessage = AssignmentTypeManager.ValidateLicensePlate(LicensePlate)
                        ? null
                        : TextSource.GetText("Message_Error_Obligatory");

                    RaisePropertyChanged(() => LicensePlateErrorMessage);

                    // The manager receives the plate after validation, and any change made through
                    // this setter marks the input as manual. Assigning the same value returns
                    // early, so neither of these happens.
                    AssignmentTypeManager.LicensePlate = _licensePlate;
                    this.LicensePlateManualInput = true;
                }
            }
        }

        private bool _licensePlateManualInput;
        /// <summary>
        /// The setter has no equality check and raises no notification. Every assignment is
        /// forwarded to the manager, which creates the manager first if it has not been read yet.
        /// </summary>
        public bool LicensePlateManualInput
        {
            get => _licensePlateManualInput;
            set
            {
                _licensePlateManualInput = value;
                AssignmentTypeManager.LicensePlateManualInput = _licensePlateManualInput;
            }
        }

        private string _licensePlateErrorMessage;
        public string LicensePlateErrorMessage
        {
            get => _licensePlateErrorMessage;
            set
            {
                if (_licensePlateErrorMessage != value)
                {
                    _licensePlateErrorMessage = value;
                    RaisePropertyChanged(() => LicensePlateErrorMessage);
                }
            }
        }

        private bool _canAddRoute;
        public bool CanAddRoute
        {
            get => _canAddRoute;
            set
            {
                if (_canAddRoute != value)
                {
                    _canAddRoute = value;
                    RaisePropertyChanged(() => CanAddRoute);
                }
            }
        }
        #endregion Properties
    }
}
