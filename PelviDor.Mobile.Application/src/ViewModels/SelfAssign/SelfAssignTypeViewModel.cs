using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using JalvaNex.Libraries.Core.Attributes;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Notification.Core;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Views.Assign;
using MvvmCross.WeakSubscription;

namespace PelviDor.Mobile.Application.ViewModels.SelfAssign
{
    /// <summary>
    /// Class that represents the view models that will be displayed depending on the Self Assign option that the operator selects in the list of Self Assign (SelfAssingListViewModel).
    /// </summary>
    /// <seealso cref="Mobile.Application.ViewModels.Base.PelviDorChildViewModel{SelfAssignViewModel}" />
    public partial class SelfAssignTypeViewModel : PelviDorChildViewModel<SelfAssignViewModel>
    {
        #region Properties
        /// <summary>
        /// The operation type hint value
        /// </summary>
        private const string OPERATION_TYPE_HINT_VALUE = "hitValue";
        /// <summary>
        /// The process barcode complete token
        /// </summary>
        private SubscriptionToken _processBarcodeCompleteToken;

        /// <summary>
        /// The default franchise changed token
        /// </summary>
        private SubscriptionToken _defaultFranchiseChangedToken;

        /// <summary>
        /// The property changed subscription
        /// </summary>
        private MvxNotifyPropertyChangedEventSubscription _propertyChangedSubscription;
        /// <summary>
        /// The barcode number
        /// </summary>
        private string _barcodeNumber;
        /// <summary>
        /// The the barcode valid
        /// </summary>
        private bool _barcodeValid;
        /// <summary>
        /// The error message
        /// </summary>
        private string _errorMessage;
        /// <summary>
        /// The assignment type
        /// </summary>
        private readonly IAssignmentTypePresentation _assignmentType;
        /// <summary>
        /// The selected assignments
        /// </summary>
        private ObservableCollection<IAssignmentPresentation> _selectedAssignments;
        /// <summary>
        /// The notes
        /// </summary>
        private string _notes;
        /// <summary>
        /// The usual sentences
        /// </summary>
        private ObservableCollection<string> _usualSentences;

        /// <summary>
        /// The current barcode franchise destination
        /// </summary>
        private string _currentBarcodeFranchiseDestination;
        /// <summary>
        /// The current barcode franchise source
        /// </summary>
        private string _currentBarcodeFranchiseSource;
        /// <summary>
        /// The current barcode service number
        /// </summary>
        private string _currentBarcodeServiceNumber;
        /// <summary>
        /// The current barcode service volume
        /// </summary>
        private string _currentBarcodeServiceVolume;
        /// <summary>
        /// The current barcode message
        /// </summary>
        private string _currentBarcodeMessage;
        /// <summary>
        /// The curren barcode has error
        /// </summary>
        private bool _currenBarcodeHasError;
        /// <summary>
        /// The curren barcode is invalid
        /// </summary>
        private bool _currenBarcodeIsInvalid;

        /// <summary>
        /// The accept barcode command
        /// </summary>
        private readonly ICommand _acceptBarcodeCommand;
        /// <summary>
        /// The cancel barcode command
        /// </summary>
        private readonly ICommand _cancelBarcodeCommand;
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets a value indicating whether [single selection].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [single selection]; otherwise, <c>false</c>.
        /// </value>
        public bool SingleSelection => true;

        /// <summary>
        /// Gets the page title. Return the assignment type title
        /// </summary>
        /// <value>
        /// The page title.
        /// </value>
        public override string PageTitle => this.AssignmentType == null ? string.Empty : this.AssignmentType.Title;

        /// <summary>
        /// Gets the page sub title. Return the assignment type SubTitle.
        /// </summary>
        /// <value>
        /// The page sub title.
        /// </value>
        public string PageSubTitle => this.AssignmentType == null ? string.Empty : this.AssignmentType.SubTitle;

        /// <summary>
        /// Gets or sets the barcode number.
        /// </summary>
        /// <value>
        /// The barcode number.
        /// </value>
        public string BarcodeNumber
        {
            get => _barcodeNumber;
            set
            {
                // The equality check means setting the same text again neither raises a change nor
                // re-runs validation.
                if (_barcodeNumber != value)
                {
                    _barcodeNumber = value;
                    this.RaisePropertyChanged(() => this.BarcodeNumber);
                    this.ValidateBarcode();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [barcode valid].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [barcode valid]; otherwise, <c>false</c>.
        /// </value>
        public bool BarcodeValid
        {
            get => _barcodeValid;
            set
            {
                if (_barcodeValid != value)
                {
                    _barcodeValid = value;
                    this.RaisePropertyChanged(() => this.BarcodeValid);
                }
            }
        }

        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        /// <value>
        /// The error message.
        /// </value>
        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                // The change is raised on every set, even when the text is unchanged.
                _errorMessage = value;
                this.RaisePropertyChanged(() => this.ErrorMessage);
            }
        }

        /// <summary>
        /// Gets the type of the assignment. Return the assignment type related with the self assign option literal.
        /// </summary>
        /// <value>
        /// The type of the assignment.
        /// </value>
        public IAssignmentTypePresentation AssignmentType => _assignmentType;

        /// <summary>
        /// Gets the assignment type hintvalue.
        /// </summary>
        /// <value>
        /// The assignment type hintvalue.
        /// </value>
        public string AssignmentTypeHintvalue
        {
            // The label text is looked up again on every read.
            get => this.TextSource.GetText("Label_item_AssignmentType");
        }

        /// <summary>
        /// Gets the point corner hintvalue.
        /// </summary>
        /// <value>
        /// The point corner hintvalue.
        /// </value>
        public string PointCornerHintvalue => this.AssignmentType?.AssignmentTypeManager?.PointCornerHint;

        /// <summary>
        /// Gets the Assignments. Return the list of operation that the operator can do and that returns services assigned.
        /// </summary>
        /// <value>
        /// The assignments.
        /// </value>
        [DependsOn("Parent.Assignments")]
        public IList<IAssignmentPresentation> Assignments
        {
            get
            {
                // Only assignments whose type equals this screen's type are listed, newest first
                // by creation ticks. A new list is built on every read, so callers such as
                // CanSubmit and the barcode handler each re-run the query. If AssignmentType is
                // null, the filter matches assignments whose own type is null.
                return PresentationContainer.Assignment.Assignments.Where(a => a.Value.AssignmentType == this.AssignmentType?.AssignmentType)
                                                                   .OrderByDescending(a => a.Value.CreationDate.Ticks)
                                                                   .Select(a => a.Value)
                                                                   .ToList();
            }
        }

        /// <summary>
        /// Gets the selected assignments.  Return the clicked assignment
        /// </summary>
        /// <value>
        /// The selected assignments.
        /// </value>
        [PropagateCollectionChange]
        public ObservableCollection<IAssignmentPresentation> SelectedAssignments
        {
            get => _selectedAssignments;
            set
            {
                if (_selectedAssignments != value)
                {
                    // Only a different collection instance raises a change. Items added to the
                    // same instance are reported through collection change propagation instead.
                    this._selectedAssignments = value;
                    RaisePropertyChanged(() => this.SelectedAssignments);
                }
            }
        }

        /// <summary>
        /// Gets or sets the notes.
        /// </summary>
        /// <value>
        /// The notes.
        /// </value>
        public string Notes
        {
            get => _notes;
            set
            {
                if (_notes != value)
                {
                    _notes = value;
                    this.RaisePropertyChanged(() => this.Notes);

                    // Notes are copied to the assignment type so that the type's own submit checks
                    // see the current text.
                    if (this.AssignmentType != null)
                    {
                        this.AssignmentType.Notes = value;

                        // Context commands are refreshed only when valid notes are required to
                        // submit. When they are not, notes cannot change CanSubmit.
                        if (this.AssignmentType.AssignmentTypeManager?.CanSubmitOnlyIfValidNotes == true)
                        {
                            this.Parent.UpdateAvailableContextCommandsAsync();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the notes hintvalue.
        /// </summary>
        /// <value>
        /// The notes hintvalue.
        /// </value>
        [DependsOn("Notes")]
        public string NotesErrorMessage
        {
            get
            {
                // Returns the obligatory-field message when notes are required and fail the
                // manager's check. Otherwise it returns null, which means no error. It is
                // re-evaluated whenever Notes changes.
                if (this.AssignmentType.AssignmentTypeManager.CanSubmitOnlyIfValidNotes &&
                   !this.AssignmentType.AssignmentTypeManager.ValidateNotes(this.Notes))
                {
                    return this.TextSource.GetText("Message_Error_Obligatory");
                }

                return null;
            }
        }

        /// <summary>
        /// Gets or sets the usual sentences. Return a list of preestablished complaint message.
        /// </summary>
        /// <value>
        /// The usual sentences.
        /// </value>
        public ObservableCollection<string> UsualSentences
        {
            get => _usualSentences;
            set
            {
                if (_usualSentences != value)
                {
                    // Replacing the collection raises a change. Phrases added later, as in
                    // GetNewInstanceAsync, go into the existing instance.
                    this._usualSentences = value;
                    RaisePropertyChanged(() => this.UsualSentences);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this operator can submit. Return true if the operator can submit his job.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can submit; otherwise, <c>false</c>.
        /// </value>
        public bool CanSubmit =>
            this.AssignmentType.CanSubmit &&
            (this.Assignments?.Count > 0) &&
            (!this.AssignmentType.AssignmentTypeManager.CanSubmitOnlyIfReadVolumes || this.Assignments.SafeAny(a => a.VolumesRead > 0)) &&
            (!this.AssignmentType.AssignmentTypeManager.CanSubmitOnlyIfSelectedOperation || (this.AssignmentType.SelectedAssignmentOperation != null && this.AssignmentType.SelectedAssignmentOperation.Id != OPERATION_TYPE_HINT_VALUE)) &&
            (!this.AssignmentType.AssignmentTypeManager.CanSubmitOnlyIfValidNotes || this.AssignmentType.AssignmentTypeManager.ValidateNotes(this.Notes)) &&
            (!this.AssignmentType.AssignmentTypeManager.ShowPointCornerList || string.IsNullOrEmpty(this.AssignmentType.AssignmentTypeManager.SelectedPointCornerErrorMessage)) &&
            (!this.AssignmentType.AssignmentTypeManager.MustPickOperation || this.AssignmentType.SelectedAssignmentOperation?.Id != OPERATION_TYPE_HINT_VALUE) &&
            (!this.AssignmentType.CanAddLicensePlate || string.IsNullOrEmpty(this.AssignmentType.AssignmentTypeManager.SelectedRouteErrorMessage));

        /// <summary>
        /// Gets or sets the current barcode franchise destination.
        /// </summary>
        /// <value>
        /// The current barcode franchise destination.
        /// </value>
        public string CurrentBarcodeFranchiseDestination
        {
            get => _currentBarcodeFranchiseDestination;
            set
            {
                _currentBarcodeFranchiseDestination = value;
                RaisePropertyChanged(() => this.CurrentBarcodeFranchiseDestination);
            }
        }

        /// <summary>
        /// Gets or sets the current barcode franchise source.
        /// </summary>
        /// <value>
        /// The current barcode franchise source.
        /// </value>
        public string CurrentBarcodeFranchiseSource
        {
            get => _currentBarcodeFranchiseSource;
            set
            {
                _currentBarcodeFranchiseSource = value;
                RaisePropertyChanged(() => this.CurrentBarcodeFranchiseSource);
            }
        }

        /// <summary>
        /// Gets or sets the current barcode service number.
        /// </summary>
        /// <value>
        /// The current barcode service number.
        /// </value>
        public string CurrentBarcodeServiceNumber
        {
            get => _currentBarcodeServiceNumber;
            set
            {
                _currentBarcodeServiceNumber = value;
                RaisePropertyChanged(() => this.CurrentBarcodeServiceNumber);
            }
        }

        /// <summary>
        /// Gets or sets the current barcode service volume.
        /// </summary>
        /// <value>
        /// The current barcode service volume.
        /// </value>
        public string CurrentBarcodeServiceVolume
        {
            get => _currentBarcodeServiceVolume;
            set
            {
                _currentBarcodeServiceVolume = value;
                RaisePropertyChanged(() => this.CurrentBarcodeServiceVolume);
            }
        }

        /// <summary>
        /// Gets or sets the current barcode message.
        /// </summary>
        /// <value>
        /// The current barcode message.
        /// </value>
        public string CurrentBarcodeMessage
        {
            get => _currentBarcodeMessage;
            set
            {
                _currentBarcodeMessage = value;
                RaisePropertyChanged(() => this.CurrentBarcodeMessage);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [current barcode has error].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [current barcode has error]; otherwise, <c>false</c>.
        /// </value>
        public bool CurrentBarcodeHasError
        {
            get => _currenBarcodeHasError;
            set
            {
                _currenBarcodeHasError = value;
                RaisePropertyChanged(() => this.CurrentBarcodeHasError);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [current barcode is invalid].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [current barcode is invalid]; otherwise, <c>false</c>.
        /// </value>
        public bool CurrentBarcodeIsInvalid
        {
            get => _currenBarcodeIsInvalid;
            set
            {
                _currenBarcodeIsInvalid = value;
                RaisePropertyChanged(() => this.CurrentBarcodeIsInvalid);
            }
        }

        /// <summary>
        /// Gets a value indicating whether [show barcode details].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show barcode details]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowBarcodeDetails => this.AssignmentType?.AssignmentTypeManager.ShowsBarcodeDetails == true;

        /// <summary>
        /// Gets the accept barcode command.
        /// </summary>
        /// <value>
        /// The accept barcode command.
        /// </value>
        public ICommand AcceptBarcodeCommand => _acceptBarcodeCommand;

        /// <summary>
        /// Gets the cancel barcode command.
        /// </summary>
        /// <value>
        /// The cancel barcode command.
        /// </value>
        public ICommand CancelBarcodeCommand => _cancelBarcodeCommand;
        #endregion

        #region Constructs and destructors
        /// <summary>
        /// Returns the new instance of the combination of Self Assign list and the type of Self Assign option selected.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="assigmentType">Type of the assigment.</param>
        /// <returns></returns>
        public static async Task<SelfAssignTypeViewModel> GetNewInstanceAsync(SelfAssignViewModel parent, IAssignmentTypePresentation assigmentType)
        {
            // The instance is created before the usual expressions are loaded, so it already
            // exists while that call is awaited.
            SelfAssignTypeViewModel vm = new SelfAssignTypeViewModel(parent, assigmentType);

            var usual = await assigmentType.AssignmentTypeManager.GetUsualExpressionsAsync();

            // Only the values of the usual expressions become the ready-made phrases, in the order
            // the manager returns them.
            vm.UsualSentences.SafeAddRange(usual.Select(u => u.Value));

            return vm;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Called when [property changed]. If any of the fields bound to one of these commands change, then the method passed to the commands (CommandSubmit, CommandAssignJob, CommandCancelReject) 
        /// will be executed. This will determine whether the operator can submit or cancel their works depending on the values that have been changed in their view model.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Actualizar botones de la barra de búsqueda. Hay que validar cada vez que cambia una propiedad de estas que se comprueban en CanSubmit.
            if (e.PropertyName == "SelectedPointCorner" ||
                e.PropertyName == "SelectedAssignmentOperation" ||
                e.PropertyName == "LicensePlateErrorMessage" ||
                e.PropertyName == "SelectedRoute")
            {
                // These names match the manager and type values that CanSubmit reads. A change to
                // any of them re-runs the submit checks through the parent's context commands.
                this.Parent.UpdateAvailableContextCommandsAsync();
            }
        }

        /// <summary>
        /// The event handler when the default franchise is changed.
        /// </summary>
        /// <param name="obj">The object.</param>
        private Task OnDefaultFranchiseChangedAsync(NotificationDefaultFranchiseChangedMessage obj)
        {
            // A change of default franchise can change both the subtitle and which assignments are
            // shown, so both are raised.
            this.RaisePropertyChanged(() => this.PageSubTitle);

            this.RaisePropertyChanged(() => this.Assignments);

            // Returns an already completed task because the handler has no asynchronous work.
            return Task.FromResult(true);
        }

        /// <summary>
        /// The event handler when the barcode is processed.
        /// </summary>
        /// <param name="msg">The MSG.</param>
        private Task OnProcessBarcodeCompleteAsync(NotificationProcessBarcodeCompleteMessage msg)
        {
            // Cada vez que se añade servicio a Recogidas pedidas.
            this.RaisePropertyChanged(() => this.Assignments);

            // Cuando se lee un bulto aparece el layout verde o rojo en la parte superior de Operaciones varias.
            this.RaisePropertyChanged(() => this.ShowBarcodeDetails);

            // Scan details are filled only when this type has at least one assignment and the
            // parent exists. Otherwise the previous scan's values stay as they were.
            if (this.Assignments.Count > 0 && this.Parent != null)
            {
                // Leading zeros are stripped for display, for example "00042" becomes "42". A
                // value made only of zeros, such as "000", becomes an empty string, not "0".
                this.CurrentBarcodeFranchiseDestination = msg?.CurrentBarcodeFranchiseDestination?.TrimStart('0');
                this.CurrentBarcodeFranchiseSource = msg?.CurrentBarcodeFranchiseSource?.TrimStart('0');
                this.CurrentBarcodeServiceNumber = msg?.CurrentBarcodeServiceNumber;
                // An empty or missing volume is shown as "?". Any other value loses its leading
                // zeros, so "007" becomes "7".
                this.CurrentBarcodeServiceVolume = string.IsNullOrEmpty(msg?.CurrentBarcodeServiceVolume) ? "?" : msg.CurrentBarcodeServiceVolume.TrimStart('0');
                this.CurrentBarcodeMessage = msg?.CurrentBarcodeMessage;
                // With no message, or no flag in it, the scan is treated as having no error.
                this.CurrentBarcodeHasError = msg?.CurrentBarcodeHasError ?? false;
                // A scan that reached processing is no longer treated as invalid, so any earlier
                // invalid state is cleared here.
                this.CurrentBarcodeIsInvalid = false;
                // Swiping is blocked once scan details are shown, as it is after a typed barcode
                // is accepted.
                this.Parent.BlockSwipe();
            }

            return Task.FromResult(true);
        }
        #endregion

        /// <summary>
        /// Called when the changed is made in an assigment.
        /// </summary>
        [DependsOn("SelectedAssignments")]
        private void OnAssignment()
        {
            // Any change to the selected assignments is forwarded to the parent.
            this.Parent.OnAssignmentSelected();
        }

        /// <summary>
        /// Calls the assignment type iteration to validate the barcode.
        /// </summary>
        private async void ValidateBarcode()
        {
            // The flag is reset to valid before anything else, so an empty barcode always counts
            // as valid and clears the error. Without this reset, a false value from an earlier
            // barcode would remain.
            BarcodeValid = true;

            if (!BarcodeNumber.IsNullOrEmpty())
            {
                // Only a non-empty barcode goes to the type manager. The result of that call
                // decides both the flag and the error text below.
                BarcodeValid = await this.AssignmentType.AssignmentTypeManager.ValidateBarcodeAsync(BarcodeNumber);
            }

            if (BarcodeValid)
            {
                this.ErrorMessage = null;
            }
            else
            {
                ErrorMessage = this.TextSource.GetText("Message_Error_InvalidBarcode");
            }
        }

        /// <summary>
        /// Called when [accept barcode].
        /// </summary>
        private async void OnAcceptBarcode()
        {
            // A barcode is processed only when it is non-empty and its last validation passed.
            // Typed barcodes are always processed as packages.
            if (!BarcodeNumber.IsNullOrEmpty() && BarcodeValid)
            {
                await PresentationContainer.Assignment.ProcessBarcodeAsync(BarcodeNumber, ServicePickTypeEnum.Packages);
                this.Parent.BlockSwipe();
            }
        }

        /// <summary>
        /// Called when [cancel barcode].
        /// </summary>
        private void OnCancelBarcode()
        {
            // Setting the number to empty runs validation, and for an empty value that validation
            // finishes without awaiting. The explicit resets below leave the same state even if
            // the number was already empty, because the setter then skips validation.
            BarcodeNumber = string.Empty;
            BarcodeValid = true;
            this.ErrorMessage = null;
        }

        /// <summary>
        /// Clear event subscription registrations
        /// </summary>
        internal void ClearSubscriptions()
        {
            // The null check, and clearing the token afterwards, make repeated calls do nothing
            // after the first.
            if (_processBarcodeCompleteToken != null)
            {
                this.NotificationManager.Unsubscribe(_processBarcodeCompleteToken);
                _processBarcodeCompleteToken = null;
            }
        }
    }
}
