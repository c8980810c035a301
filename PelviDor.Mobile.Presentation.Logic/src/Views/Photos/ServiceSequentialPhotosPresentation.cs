/*
 * Presents the current execution's document photos one capture at a time. Initialization builds a
 * PhotoPresentation for each document capture, takes its paths from the stored photo with the same
 * Id, and takes its checklist instructions from the assistant for that capture kind. Adding and
 * removing photos edit the execution's DocumentPhotos list in place. Every change, accepted
 * checklist selections included, ends with PersistExecutionAsync.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation.Assistants;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Presentation.Logic.Common.Assistants;

namespace PelviDor.Mobile.Presentation.Logic.Views.Photos
{
    public class ServiceSequentialPhotosPresentation : ServicePhotosPresentation
    {
        protected IEnumerable<AssistantCapture> DocumentCaptures => CurrentExecution.Instance.Execution.DocumentCaptures;

        protected List<CapturePhoto> DocumentPhotos => CurrentExecution.Instance.Execution.DocumentPhotos;

        public ServiceSequentialPhotosPresentation(string context)
            : base(context)
        {
        }

        public override async Task InitializeAsync()
        {
            await base.InitializeAsync();

            // The list is rebuilt from scratch on each initialization, in the order of
            // DocumentCaptures.
            this.Photos = new List<PhotoPresentation>();

            foreach (var docCapture in DocumentCaptures)
            {
                // Photos are matched to captures by Id; a capture with no stored photo shows empty
                // paths.
                var docPhoto = DocumentPhotos.FirstOrDefault(p => p.Id == docCapture.Id);

                var photo = new PhotoPresentation(this, docCapture.CaptureTypes.ToList())
                {
                    Capture = docCapture.Capture,
                    Key = docCapture.Id,
                    SubTitle = docCapture.Title,
                    Path = docPhoto != null ? docPhoto.Photo.Path : string.Empty,
                    ThumbnailPath = docPhoto != null ? docPhoto.Photo.ThumbnailPath : string.Empty,
                    Instructions = (await GetInstructionsAsync(docCapture.Capture)).Select(instruction => instruction.GetCheckListItem()).ToList(),
                    IsOptional = docCapture.Optional,
                };

                this.Photos.Add(photo);
            }
        }

        /// <summary>
        /// Each known capture kind maps to two assistant steps on the Capture screen; for example,
        /// Header combines the IdentifyLinealCode and IdentifyAuxLinealCode instructions.
        /// </summary>
        private Task<IEnumerable<AssistantInstruction>> GetInstructionsAsync(AssistantCaptureEnum documentCapture)
        {
            switch (documentCapture)
            {
                case AssistantCaptureEnum.Header:
                    return GetInstructionsAsync(StepEnum.IdentifyLinealCode, StepEnum.IdentifyAuxLinealCode);
                case AssistantCaptureEnum.SecondaryLabel:
                    return GetInstructionsAsync(StepEnum.IdentifyCod, StepEnum.IdentifyAuxCod);
                case AssistantCaptureEnum.Slipper:
                    return GetInstructionsAsync(StepEnum.IdentifyCenter, StepEnum.IdentifySource);
                default:
                    // Any other capture kind gets no instructions, and the assistant is not
                    // queried.
                    return Task.FromResult(Enumerable.Empty<AssistantInstruction>());
            }
        }

        private async Task<IEnumerable<AssistantInstruction>> GetInstructionsAsync(
            StepEnum afterStep,
            StepEnum beforeStep)
        {
            var instructions = new List<AssistantInstruction>();

            var afterInstructions = await CurrentExecution
                .Instance
                .Assistant
                .GetInstructionsAsync(ScreenEnum.Capture, afterStep);

            var beforeInstructions = await CurrentExecution
                .Instance
                .Assistant
                .GetInstructionsAsync(ScreenEnum.Capture, beforeStep);

            // The afterStep instructions come first and the beforeStep ones follow, with any
            // duplicates kept.
            instructions.AddRange(afterInstructions);
            instructions.AddRange(beforeInstructions);

            return instructions;
        }

        public override async Task AcceptChangesAsync(params object[] parameters)
        {
            // Only the first parameter is read, and only when it is a list; its items must be
            // ICheckListItemPresentation, or the cast fails once they are enumerated. The
            // execution is persisted even when no list is given.
            if (parameters.Count() > 0 && parameters[0] is System.Collections.IList)
            {
                var changedInstructions = (parameters[0] as System.Collections.IList).Cast<ICheckListItemPresentation>();

                // Save very inportant instructions
                CurrentExecution
                    .Instance
                    .Assistant
                    .ChangeInstructionsSelection(changedInstructions.GetInstructions());
            }

            await PersistExecutionAsync();
        }

        public async Task AddPhotoAsync(
            string captureKey,
            string selectedCaptureType,
            AssistantCaptureAppEnum captureApp,
            string photoPath,
            string thumbnailPath)
        {
            // Both files are moved before anything else, and the returned relative paths are the
            // ones stored.
            var relativePhotoPath = await TryMovePhotoAsync(photoPath);
            var relativeThumbnailPath = await TryMovePhotoAsync(thumbnailPath);

            // captureKey is expected to name an existing document capture, because that capture's
            // kind, optional flag and types are read when a new entry is created.
            var docCapture = DocumentCaptures.FirstOrDefault(c => c.Id == captureKey);
            var docPhoto = DocumentPhotos.FirstOrDefault(p => p.Id == captureKey);

            // An existing entry is reused and only its paths are replaced, so App and
            // SelectedCaptureType keep the values from the first photo added.
            if (docPhoto == null)
            {
                docPhoto = new CapturePhoto
                {
                    Id = captureKey,
                    Photo = new Business.Entities.Common.PhotoInfo(),
                    Capture = docCapture.Capture,
                    App = captureApp,
                    Optional = docCapture.Optional,
                    SelectedCaptureType = docCapture.CaptureTypes.FirstOrDefault(c => c.Capture == selectedCaptureType).Capture
                };

                DocumentPhotos.Add(docPhoto);
            }

            docPhoto.Photo.Path = relativePhotoPath;
            docPhoto.Photo.ThumbnailPath = relativeThumbnailPath;
            
            await PersistExecutionAsync();
        }

        /// <summary>
        /// An unknown key removes nothing, but the execution is still persisted.
        /// </summary>
        public override Task RemovePhotoAsync(string key)
        {
            var phototoRemove = DocumentPhotos.FirstOrDefault(p => p.Id == key);

            if (phototoRemove != null)
            {
                DocumentPhotos.Remove(phototoRemove);
            }

            return PersistExecutionAsync();
        }
    }
}
