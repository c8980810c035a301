/*
 * Base for photo screens. It resolves the PhotosList that each context refers to, holds the Photos
 * shown, and wraps cancel, submit and persistence around PresentationBase. GetLogicPhotos maps
 * Manifest to the manifest photo service. It maps Execution to the active execution's photos, or
 * to the assignment list's photos when no execution is active, and Anomaly to the execution's
 * anomaly photos. Submitting marks every instruction of every photo as selected before
 * AcceptChangesAsync and DoSubmitAsync run. Persisting also saves the service assignment list
 * whenever no execution is active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Common.Assistants;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using JalvaNex.Plugins.Notification.Messages;

namespace PelviDor.Mobile.Presentation.Logic.Views.Photos
{
    public abstract class ServicePhotosPresentation : PresentationBase
    {
        public IList<PhotoPresentation> Photos { get; set; }

        /// <summary>
        /// Resolved from the MvvmCross IoC container on every access instead of being held in a
        /// field.
        /// </summary>
        protected IManifestPhotoService ManifestPhotoService => MvvmCross.Mvx.IoCProvider.Resolve<IManifestPhotoService>();

        public ServicePhotosPresentation(string context) : base(context)
        {
            
        }

        protected PhotosList GetLogicPhotos(PhotosContextEnum photosContext)
        {
            switch (photosContext)
            {
                case PhotosContextEnum.Manifest:
                    return ManifestPhotoService.Photos;

                case PhotosContextEnum.Execution:
                    if (CurrentExecution.Instance.ExecutionActive)
                    {
                        return CurrentExecution.Instance.Execution.Photos;
                    }
                    else
                    {
                        return ServiceAssignmentList.Instance.Photos;
                    }

                case PhotosContextEnum.Anomaly:
                    return CurrentExecution.Instance.Execution.AnomalyPhotos;

                // Any context not listed above falls back to the service assignment list's photos.
                default:
                    return ServiceAssignmentList.Instance.Photos;
            }
        }

        public async Task TryCancelAsync(bool gotoMain, bool hasChanges)
        {
            // Without changes, the cancel message is published directly and the base class's
            // cancel handling is skipped.
            if (hasChanges)
            {
                await base.TryCancelAsync(gotoMain);
            }
            else
            {
                await NotificationService.PublishAsync(new NotificationCancelMessage(this, gotoMain), Context);
            }
        }

        public override async Task TrySubmitAsync(params object[] parameters)
        {
            if (await CanSubmitAsync(parameters))
            {
                // Instructions from all photos are flattened into one list. That list is passed to
                // AcceptChangesAsync as its single parameter, after every item is selected.
                var instructions = Photos
                    .SelectMany(p => p.Instructions).ToList();

                instructions.ForEach(i => i.IsSelected = true);

                await AcceptChangesAsync(instructions);
                await DoSubmitAsync(parameters);
            }
        }

        /// <summary>
        /// The default removal does nothing and completes at once. ServiceFreePhotosPresentation
        /// overrides it.
        /// </summary>
        public virtual Task RemovePhotoAsync(string key)
        {
            return Task.FromResult(true);
        }

        internal void SelectInstructions(IEnumerable<ICheckListItemPresentation> checkListItems)
        {
            // Only the instructions of the one photo the caller passes are sent to the assistant.
            CurrentExecution.Instance.Assistant.ChangeInstructionsSelection(checkListItems.GetInstructions());

            PersistExecutionAsync();
        }

        public override async Task PersistExecutionAsync()
        {
            await base.PersistExecutionAsync();

            // With no active execution, GetLogicPhotos uses the assignment list's photos, so that
            // list has to be saved here as well.
            if (!CurrentExecution.Instance.ExecutionActive)
            {
                await ServiceAssignmentList.Instance.PersistAsync();
            }
        }
    }
}
