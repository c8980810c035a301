/*
 * Handles a scanned barcode in transit picking. It records the scan in the shared
 * ServiceAssignmentList singleton, then mirrors the resulting assignment into the view's
 * Assignments dictionary, either refreshing an existing row or adding a new one. Totals are
 * refreshed and a completion message is published afterwards. Subclasses can switch franchise
 * resolution to DefaultFranchise and override the feedback given when a row is added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JalvaNex.Plugins.Device.Core;
using JalvaNex.Plugins.Notification.Messages;
using JalvaNex.Plugins.Notification.Messages.OneWay;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Presentation.Logic.Views.Assign.Questions;

namespace PelviDor.Mobile.Presentation.Logic.Views.Assign.BarcodeProcessors
{
    internal abstract class TransitPickingBarcodeProcessor : ServiceBarcodeProcessorBase
    {
        /// <summary>
        /// When true and no franchise option is selected, GetFranchise discards the barcode-derived
        /// franchise and uses DefaultFranchise instead.
        /// </summary>
        protected virtual bool UseSelectedDefaultFranchise => false;

        public TransitPickingBarcodeProcessor(BarcodeProcessorParameters processorParameters, Business.Logic.Assignment.IAssignmentType assignmentTypeManager)
            : base(processorParameters, assignmentTypeManager)
        {
        }

        /// <summary>
        /// Always false, so this processor never asks the franchise question.
        /// </summary>
        protected override bool MustAskForFranchise(FranchiseQuestionParams questionParams)
        {
            return false;
        }

        protected override async Task DoProcessAsync(ServiceAssignmentTypeEnum assignmentType, string barcode,
            string serviceNumber, ServicePickTypeEnum pickType)
        {
            // The assignment type is captured before Add runs so the existing-row branch can
            // compare old and new types. It falls back to the incoming type when the service is
            // not yet listed.
            var prevAssignmentType = assignmentType;
            if (ServiceAssignmentList.Instance.Assignments.ContainsKey(serviceNumber))
            {
                prevAssignmentType = ServiceAssignmentList.Instance.Assignments[serviceNumber].AssignmentType;
            }

            var franchise = GetFranchise(barcode);
            // The entry is read back by service number after this call, so the indexer below
            // relies on Add having stored an entry for serviceNumber.
            ServiceAssignmentList.Instance.Add(new ServiceAssignment
            {
                AssignmentType = assignmentType,
                AssingmentOperation = ServiceAssignmentOperationEnum.Normal,
                Franchise = franchise,
                PickType = pickType,
                ServiceNumber = serviceNumber,
                Barcodes = new List<string>(),
                Id = Guid.NewGuid()
            }, barcode);

            var assignmentSelected = ServiceAssignmentList.Instance.Assignments[serviceNumber];
            // The presentation dictionary, not the shared list, decides whether an existing row is
            // refreshed or a new row is added.
            if (Assignments.ContainsKey(serviceNumber))
            {
                await ProcessExistingAssignmentAsync(assignmentSelected, barcode, prevAssignmentType);
            }
            else
            {
                await ProcessNewAssignmentAsync(assignmentSelected, barcode);
            }

            // Runs after either branch and before the completion message.
            UpdateTotalsAction(false);
            await NotificationManager.PublishAsync(new NotificationProcessBarcodeCompleteMessage(this), NotificationsContext);
        }

        private string GetFranchise(string barcode)
        {
            var franchise = ServiceBarcodeLogic.Instance.GetFranchise(barcode, AssignmentTypeManager.AssignmentType);
            if (UseSelectedDefaultFranchise && !AnyFranchiseOptionSelected)
            {
                franchise = DefaultFranchise;
            }

            return franchise;
        }

        private async Task ProcessExistingAssignmentAsync(ServiceAssignment assignment, string barcode, ServiceAssignmentTypeEnum previousAssignmentType)
        {
            var presentation = Assignments[assignment.ServiceNumber];
            presentation.VolumesRead = assignment.AssignedVolumes;
            presentation.VolumesTotal = assignment.TotalVolumes;
            // A row counts as complete only on an exact match, for example 3 read of 3 total.
            presentation.IsComplete = presentation.VolumesRead == presentation.VolumesTotal;

            await NotificationManager.DelayedPublishAsync(
                new NotificationGenericMessage(this, TextSource.GetText("Common_Notification_BarcodeCorrect")),
                "DEFAULT",
                true);

            // Plays Correct only when the scan changed the type from the one captured before Add.
            // Rescanning a service whose type did not change plays NotValid.
            await BarcodeReadFeedback.FeedbackAsync(
                assignment.AssignmentType != previousAssignmentType
                    ? SoundTypeEnum.Correct
                    : SoundTypeEnum.NotValid);
        }

        private async Task ProcessNewAssignmentAsync(ServiceAssignment assignment, string barcode)
        {
            // The new row goes after every existing row. With orders 0, 1 and 4 it gets 5, and an
            // empty dictionary starts at 0.
            var newItemOrder = Assignments.Values.Count == 0 ? 0 : Assignments.Values.Max(s => s.Order) + 1;
            var imageId = await this.AssignmentTypeManager.GetImageIdAsync(assignment.ServiceNumber);
            var franchise = GetFranchise(barcode);
            // TryAdd leaves any entry already stored under this service number as it is. ImageId
            // becomes an empty string when the image id has no mapping.
            Assignments.TryAdd(assignment.ServiceNumber,
                new AssignmentPresentation(AssignmentTypeManager.AssignmentType)
                {
                    ShowVolumeInfo = true,
                    AddedService = true,
                    Order = newItemOrder,
                    ServiceNumber = assignment.ServiceNumber,
                    VolumesRead = assignment.AssignedVolumes,
                    VolumesTotal = assignment.TotalVolumes,
                    Barcode = barcode,
                    ImageId = Common.Constants.AssignmentsImageMapping.ContainsKey(imageId) ? Common.Constants.AssignmentsImageMapping[imageId] : "",
                    ShowFranchise = AssignmentTypeManager.ShowFranchise,
                    FranchiseFormatted = AssignmentTypeManager.GetFranchiseDescription(franchise),
                });

            await OnNewAssignmentAsync(assignment, barcode);
        }

        /// <summary>
        /// Default feedback for an added row is the same delayed BarcodeCorrect message as for
        /// existing rows, followed by the Correct sound. Subclasses may override this.
        /// </summary>
        protected virtual async Task OnNewAssignmentAsync(ServiceAssignment assignment, string barcode)
        {
            await NotificationManager.DelayedPublishAsync(
                new NotificationGenericMessage(this, TextSource.GetText("Common_Notification_BarcodeCorrect")),
                "DEFAULT",
                true);

            await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Correct);
        }
    }
}
