/*
 * Drives one photo-capture step inside a sequential capture parent. It holds the captured image as
 * a stream, the before- and after-capture checklists and the chosen capture type, and derives from
 * them the flags that gate taking the photo and advancing. Instances come only from
 * GetInstanceAsync, which runs the private constructor, loads any stored thumbnail, splits the
 * instructions by type and finally sets MustTakePhoto. Checklist choices, capture-type changes and
 * MustTakePhoto changes each end by asking the parent to refresh its context commands.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JalvaNex.Libraries.Core.Attributes;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Media;
using JalvaNex.Plugins.Notification.Messages;
using JalvaNex.Plugins.Storage.Core;
using JalvaNex.Plugins.Storage.Core.Services;
using MvvmCross.Commands;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.ViewModels.Assistants;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Business.Entities.Operation.Assistants;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Logic.Operation.Assistants;
using PelviDor.Mobile.Presentation.Logic.Common.Assistants;
using PelviDor.Mobile.Presentation.Logic.Views.Photos;

namespace PelviDor.Mobile.Application.ViewModels.Photos
{
    /// <summary>
    /// Clase de presentación que controlará la captura de fotos.
    /// </summary>
    public partial class PhotoCaptureViewModel
        : PelviDorChildViewModel<PhotoSequencialCaptureViewModel>, IAssistantsViewModel
    {
        #region Private fields

        /// <summary>
        /// Before-capture checklist, filled in GetInstanceAsync. Every item here must be ticked
        /// before CanTakePhoto can be true.
        /// </summary>
        private readonly ObservableCollection<CheckListItemModel> _beforeDocCaptureInstructions =
            new ObservableCollection<CheckListItemModel>();

        private readonly ObservableCollection<CheckListItemModel> _afterDocCaptureInstructions =
            new ObservableCollection<CheckListItemModel>();

        /// <summary>
        /// The initializer is replaced in the constructor by a collection seeded from the capture
        /// info's available types.
        /// </summary>
        private readonly ObservableCollection<AssistantCaptureType> _captureTypes = new ObservableCollection<AssistantCaptureType>();
        private readonly ServicePhotosPresentation _parentPresentation;
        private readonly PhotoPresentation _photoCaptureInfo;
        private bool _isActive;
        private string _pageTitle;
        private Stream _photoStream;
        private bool _isOptional;
        private bool _mustTakePhoto;
        private AssistantCaptureType _selectedCaptureType;
        /// <summary>
        /// The three commands are created once in the constructor and never replaced.
        /// </summary>
        private readonly System.Windows.Input.ICommand _addIncidentCommand;
        private readonly System.Windows.Input.ICommand _deletePhotoCommand;
        private readonly System.Windows.Input.ICommand _previewCaptureCommand;

        #endregion

        #region Accesors

        /// <summary>
        /// Read from the shared current-execution instance, not from the parent view model.
        /// </summary>
        public AssistantLogic CurrentAssistant => CurrentExecution.Instance.Assistant;

        protected ServicePhotosPresentation ParentPresentation => _parentPresentation;

        protected PhotoPresentation PhotoCaptureInfo => _photoCaptureInfo;

        /// <summary>
        /// Unlike the other setters, this raises a notification on every assignment, even when the
        /// value is unchanged.
        /// </summary>
        public bool IsActive
        {
            get => _isActive;
            set
            {
                _isActive = value;
                RaisePropertyChanged(() => IsActive);
            }
        }

        public override string PageTitle => _pageTitle;

        public string PhotoKey { get; private set; }

        /// <summary>
        /// The setter does not dispose the previous stream. LoadPhotoStreamAsync and ResetPhoto
        /// dispose it before replacing it.
        /// </summary>
        public Stream PhotoStream
        {
            get => _photoStream;
            set
            {
                if (_photoStream != value)
                {
                    _photoStream = value;
                    RaisePropertyChanged(() => PhotoStream);
                }
            }
        }

        [DependsOn(nameof(PhotoStream))]
        public bool HasPhotoStream => PhotoStream != null;

        [DependsOn(nameof(PhotoStream))]
        [DependsOn(nameof(MustTakePhoto))]
        public string PhotoErrorMessage
        {
            // Returns null when no photo is required or when a photo is held. The mandatory-field
            // message appears only when a photo is required and missing.
            get
            {
                // Si NO debe tomar foto (opcionalidad seleccionada), seguimos...
                if (!MustTakePhoto)
                    return null;

                // Si no tenemos foto, mostramos el mensaje de ERROR ("Ha de capturar foto del documento").
                if (!HasPhotoStream)
                    return TextSource.GetText("Message_Error_Obligatory");

                return null;
            }
        }

        /// <summary>
        /// Listado de instrucciones Antes de Captura.
        /// </summary>
        public ObservableCollection<CheckListItemModel> BeforeDocCaptureInstructions => _beforeDocCaptureInstructions;

        /// <summary>
        /// Listado de instrucciones Después de Captura.
        /// </summary>
        public ObservableCollection<CheckListItemModel> AfterDocCaptureInstructions => _afterDocCaptureInstructions;

        /// <summary>
        /// Any over an empty list is false, so an empty checklist counts as all selected.
        /// </summary>
        public bool AllBeforeDocInstructionsSelected => !BeforeDocCaptureInstructions.Any(i => !i.IsSelected);

        public bool AllAfterDocInstructionsSelected => !AfterDocCaptureInstructions.Any(i => !i.IsSelected);

        public bool AllInstructionsSelected => AllBeforeDocInstructionsSelected && AllAfterDocInstructionsSelected;

        public bool IsOptional
        {
            get => _isOptional;
            set
            {
                if (_isOptional != value)
                {
                    _isOptional = value;
                    RaisePropertyChanged(() => IsOptional);
                }
            }
        }

        public bool MustTakePhoto
        {
            get => _mustTakePhoto;
            set
            {
                if (_mustTakePhoto != value)
                {
                    _mustTakePhoto = value;
                    RaisePropertyChanged(() => MustTakePhoto);
                }
            }
        }

        [DependsOn(nameof(IsOptional))]
        [DependsOn(nameof(PhotoStream))]
        public bool ShowOptionalPhotoQuestion => IsOptional && !HasPhotoStream;

        /// <summary>
        /// Carries no DependsOn, so callers must re-read it after changes. Example: with a photo
        /// held but one after-capture item unticked, the result is false.
        /// </summary>
        public bool CanAdvance
        {
            get
            {
                if (!MustTakePhoto) return true;
                return HasPhotoStream && AllInstructionsSelected;
            }
        }

        /// <summary>
        /// Needs three things together: no photo yet, every before-capture item ticked, and a valid
        /// capture type, meaning CaptureTypeErrorMessage is null.
        /// </summary>
        [DependsOn(nameof(SelectedCaptureType))]
        [DependsOn(nameof(PhotoStream))]
        public bool CanTakePhoto => !HasPhotoStream && AllBeforeDocInstructionsSelected && CaptureTypeErrorMessage == null;

        public ObservableCollection<AssistantCaptureType> CaptureTypes => _captureTypes;

        public AssistantCaptureType SelectedCaptureType
        {
            get => _selectedCaptureType;
            set
            {
                if (_selectedCaptureType != value)
                {
                    _selectedCaptureType = value;
                    RaisePropertyChanged(() => SelectedCaptureType);
                    // The refresh is not awaited, so the setter returns before the parent finishes
                    // updating.
                    Parent.UpdateAvailableContextCommandsAsync();
                }
            }
        }

        /// <summary>
        /// The picker appears only before a photo exists and when there are at least two types to
        /// choose between.
        /// </summary>
        [DependsOn(nameof(PhotoStream))]
        public bool ShowCaptureTypes => !HasPhotoStream && CaptureTypes.SafeCount() > 1;

        /***************************************************
         * Documento type
         ***************************************************/
        public string Hintvalue => TextSource.GetText("Label_Item_Document_Type"); // "Documento";

        /// <summary>
        /// A type whose Description equals the localized "document type" label is treated as no
        /// selection. That placeholder entry therefore cannot satisfy validation.
        /// </summary>
        [DependsOn(nameof(SelectedCaptureType))]
        public bool HasSelectedCaptureType => SelectedCaptureType != null &&
                                              SelectedCaptureType.Description != TextSource.GetText("Label_Item_Document_Type");

        /// <summary>
        /// A null or placeholder selection yields the mandatory message, which in turn blocks
        /// CanTakePhoto.
        /// </summary>
        [DependsOn(nameof(SelectedCaptureType))]
        public string CaptureTypeErrorMessage => !HasSelectedCaptureType ? TextSource.GetText("Message_Error_Obligatory") : null;

        /***************************************************
         * Pie de foto después de capturado en previsualización...
         ***************************************************/
        public string ClickToPreviewText =>
            $"{TextSource.GetText("Label_Item_PhotoCapture_CaptureCompleted")}\n{TextSource.GetText("Label_Item_Click_To_Preview")}";

        /***************************************************
         * Commands
         ***************************************************/
        public System.Windows.Input.ICommand TakePhotoCommand => Parent?.TakePhotoCommand;

        public System.Windows.Input.ICommand AddIncidentCommand => _addIncidentCommand;

        public System.Windows.Input.ICommand DeletePhotoCommand => _deletePhotoCommand;

        public System.Windows.Input.ICommand PreviewCaptureCommand => _previewCaptureCommand;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="photoSequencialCaptureViewModel">ViewModel padre para carga de imagen</param>
        /// <param name="photoCaptureInfo">Información de captura</param>
        /// <param name="parentPresentation">Presentation del padre</param>
        /// <param name="isActive">Indica si debe mostrarse como activa en la lista (bookmarks) de TakePhotoView</param>
        private PhotoCaptureViewModel(PhotoSequencialCaptureViewModel photoSequencialCaptureViewModel,
            PhotoPresentation photoCaptureInfo, ServicePhotosPresentation parentPresentation, bool isActive = false)
            : base(photoSequencialCaptureViewModel)
        {
            /***************************************************
             * Commands
             ***************************************************/
            _addIncidentCommand = new MvxCommand<CheckListItemModel>(OnAddIncidentForCheckListItem);
            // Set the backing field directly so the SelectedCaptureType setter, which calls into
            // Parent, is not run during construction.
            _deletePhotoCommand = new MvxCommand(OnDeletePhotoCommand);
            _previewCaptureCommand = new MvxCommand(OnPreviewCapture);

            _photoCaptureInfo = photoCaptureInfo;
            _parentPresentation = parentPresentation;

            // Must be filled before GetDefaultSelectedType runs, because that method reads
            // CaptureTypes.
            _captureTypes = new ObservableCollection<AssistantCaptureType>(photoCaptureInfo.AvailableCaptureTypes);
            _selectedCaptureType = GetDefaultSelectedType();

            _pageTitle = photoCaptureInfo.SubTitle;
            // Goes through the setter, so a change notification is raised even during
            // construction.
            IsActive = isActive;

            PhotoKey = photoCaptureInfo.Key;
        }

        /// <summary>
        /// Loads the stream before adding the instructions, and sets MustTakePhoto to true only
        /// after the checklists are filled.
        /// </summary>
        public static async Task<PhotoCaptureViewModel> GetInstanceAsync(PhotoSequencialCaptureViewModel parent, PhotoPresentation photoCaptureInfo,
            ServicePhotosPresentation parentPresentation, bool isActive = false)
        {
            var result =
                new PhotoCaptureViewModel(parent, photoCaptureInfo, parentPresentation, isActive);

            // A null or empty thumbnail path leaves the step without a photo.
            await result.LoadPhotoStreamAsync(photoCaptureInfo.ThumbnailPath);

            // Instructions of any type other than BeforeCapturing or AfterCapturing are dropped.
            if (photoCaptureInfo.Instructions.SafeCount() > 0)
            {
                result
                    .BeforeDocCaptureInstructions
                    .SafeAddRange(photoCaptureInfo.Instructions
                        .Where(i => i.Type == CheckListItemTypeEnum.BeforeCapturing)
                        .Select(i => new CheckListItemModel(i, result)));

                result
                    .AfterDocCaptureInstructions
                    .SafeAddRange(photoCaptureInfo.Instructions
                        .Where(i => i.Type == CheckListItemTypeEnum.AfterCapturing)
                        .Select(i => new CheckListItemModel(i, result)));
            }

            result.IsOptional = photoCaptureInfo.IsOptional;

            // The field starts false, so this assignment always changes it and raises its
            // notification once the instance is complete.
            result.MustTakePhoto = true;

            return result;
        }

        /// <summary>
        /// Disposes any current stream first. A null or zero-length read then assigns no new
        /// stream.
        /// </summary>
        private async Task LoadPhotoStreamAsync(string path)
        {
            if (PhotoStream != null)
                PhotoStream.Dispose();

            if (path.IsNullOrEmpty()) return;
            // The file is read from external storage through the parent's storage manager. The
            // null check below covers a failed read.
            var fileContent = await Parent.StorageManager.TryReadBinaryFileAsync(StorageLocation.External, path);

            // The bytes are wrapped in a new MemoryStream that this view model owns and later
            // disposes.
            if (fileContent != null && fileContent.Count() > 0) PhotoStream = new MemoryStream(fileContent);
        }

        #endregion

        #region Presentation events handling

        /// <summary>
        /// Elimina la miniatura y captura que pudiera 
        ///  de la presentación
        /// </summary>
        private void OnDeletePhotoCommand()
        {
            // Order: clear the photo, untick both checklists, then restore the default type.
            // Restoring the type goes through its setter and refreshes the parent's commands. Only
            // after that is the stored photo removed and the action logged.
            ResetPhoto();
            BeforeDocCaptureInstructions.SafeForEach(i =>
            {
                i.IsSelected = false;
            });

            AfterDocCaptureInstructions.SafeForEach(i =>
            {
                i.IsSelected = false;
            });
            SelectedCaptureType = GetDefaultSelectedType();
            // Not awaited. With no parent presentation, only the local state is cleared.
            ParentPresentation?.RemovePhotoAsync(PhotoCaptureInfo.Key);
            Parent.LogClearPhotoCommand();
        }

        /// <summary>
        /// Marks the step active again and disposes any held stream. Setting PhotoStream to null
        /// makes HasPhotoStream false for the views.
        /// </summary>
        public void ResetPhoto()
        {
            IsActive = true;
            if (HasPhotoStream)
            {
                PhotoStream.Dispose();
                PhotoStream = null;
            }
        }

        [DependsOn(nameof(PhotoStream))]
        public void OnPhotoStreamChanged()
        {
            // Published on the "DEFAULT" channel without awaiting, carrying this instance as
            // sender.
            var navMessage = new NotificationPhotoStreamChangedMessage(this);
            NotificationManager.PublishAsync(navMessage, "DEFAULT");
        }

        private void OnPreviewCapture()
        {
            // Hands the capture from PhotoCaptureInfo to the preview page. The navigation task is
            // not awaited.
            NavigateAsync<ExecutionDocumentPreviewsViewModel, ExecutionDocumentPreviewsParameters>(new ExecutionDocumentPreviewsParameters
            {
                Capture = PhotoCaptureInfo.Capture
            });
        }
        #endregion

        /// <summary>
        /// "Evento" de selección de un elemento de lista.
        /// </summary>
        /// <param name="id">Identificador Unico de la instrucción</param>
        /// <param name="isSelected">indica si está o no marcado</param>
        public Task IsSelectedChangedAsync(int id, bool isSelected)
        {
            // The choice is first recorded on the shared PhotoPresentation, then reflected in this
            // view model's flags.
            PhotoCaptureInfo.SelectInstruction(id, isSelected);

            // Ticking an item forces a photo to be required. Unticking never clears MustTakePhoto.
            if (isSelected)
            {
                MustTakePhoto = true;
            }

            // These aggregate properties have no change tracking of their own, so they are raised
            // explicitly after each choice.
            RaisePropertyChanged(() => AllBeforeDocInstructionsSelected);
            RaisePropertyChanged(() => AllAfterDocInstructionsSelected);
            RaisePropertyChanged(() => AllInstructionsSelected);
            RaisePropertyChanged(() => HasPhotoStream);
            RaisePropertyChanged(() => CanTakePhoto);

            Parent.UpdateAvailableContextCommandsAsync();
            // All the work is synchronous, so an already-completed task is returned.
            return Task.FromResult(true);
        }
        [DependsOn(nameof(MustTakePhoto))]
        private void OnMustTakePhotoChanged()
        {
            // When the photo becomes not required, only the before-capture ticks are cleared;
            // after-capture ticks are kept.
            if (!MustTakePhoto && BeforeDocCaptureInstructions.SafeCount() > 0)
            {
                BeforeDocCaptureInstructions.SafeForEach(i => i.IsSelected = false);
            }

            Parent.UpdateAvailableContextCommandsAsync();
        }

        /// <summary>
        /// Selecciona el tipo de captura inicial
        /// </summary>
        /// <returns></returns>
        private AssistantCaptureType GetDefaultSelectedType()
        {
            // With exactly one type, that type is chosen even if it is not flagged Default. With
            // zero or several, the first type flagged Default is taken, if any.
            return (CaptureTypes.Count() != 1) ? CaptureTypes.SafeFirstOrDefault(c => c.Default) : CaptureTypes.First();
        }
    }
}
