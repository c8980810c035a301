/*
 * Handles a scanned barcode for a pass-through platform assignment without ever asking about
 * franchises: both franchise question hooks return false, and previous answers are not memorized.
 * Each accepted barcode becomes a create-assignment request attributed to the logged-in user's
 * store and is passed to the assignment type manager. The processor then keeps one presentation
 * entry per service number in Assignments and counts the reads for each. Finally it publishes a
 * completion notification with the looked-up barcode details, plays the success sound and
 * refreshes totals.
 */
using System.Threading.Tasks;
using JalvaNex.Plugins.Device.Core;
using JalvaNex.Plugins.Notification.Messages.OneWay;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Logic;
using PelviDor.Mobile.Business.Logic.Assignment;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Presentation.Logic.Views.Assign.Questions;
using System.Collections.Generic;

namespace PelviDor.Mobile.Presentation.Logic.Views.Assign.BarcodeProcessors
{
    internal class PassThroughPlatformProcessor : ServiceBarcodeProcessorBase
    {
        public PassThroughPlatformProcessor(BarcodeProcessorParameters processorParameters, IAssignmentType assignmentTypeManager)
            :base(processorParameters, assignmentTypeManager)
        {
            MemorizePreviousAnswers = false;
        }

        protected override async Task DoProcessAsync(ServiceAssignmentTypeEnum assignmentType,
                                                     string barcode,
                                                     string serviceNumber,
                                                     ServicePickTypeEnum pickType)
        {
            // Assigned volumes start at zero, and the franchise is the user's store rather than
            // the one carried by the barcode. The barcode list holds only this scan.
            var serviceAssignment = new ServiceAssignment
            {
                AssignedVolumes = 0,
                AssignmentType = assignmentType,
                AssingmentOperation = ServiceAssignmentOperationEnum.CreateAssignment,
                Franchise = LoggedUser.User.StoreID,
                PickType = pickType,
                ServiceNumber = serviceNumber,
                Notes = CurrentNotes,
                Barcodes = new List<string>() { barcode }
            };

            AssignmentTypeManager.AddAssignmentBarcode(serviceAssignment, barcode);

            // Discern if the assignment is a new assignment or already exists
            if (Assignments.ContainsKey(serviceNumber))
            {
                // If the assignmnet exists, update the Volumes Read info
                Assignments[serviceNumber].VolumesRead++;
            }
            else
            {
                // If the assignment does not exist add a new one
                // to the list of Assignments
                var assingmentPresentation = new AssignmentPresentation(AssignmentTypeManager.AssignmentType)
                {
                    AddedService = true,
                    ServiceNumber = serviceNumber,
                    VolumesRead = 1,
                    VolumesTotal = -1,
                    Barcode = barcode,
                    Franchise = LoggedUser.User.StoreID,
                    ImageId = "",
                    ShowFranchise = AssignmentTypeManager.ShowFranchise,
                    FranchiseFormatted = AssignmentTypeManager.GetFranchiseDescription(LoggedUser.User.StoreID)
                };
                // A new entry starts with one read and total -1. With a Loading or Unloading type,
                // VolumesState treats a negative total as Valid, so three scans of one service
                // give 3 read against -1 without turning Invalid. The ContainsKey check above
                // means the key is absent at this point.
                Assignments.TryAdd(serviceNumber, assingmentPresentation);
            }

            // Notify User that barcode has been accepted
            var serviceBarcode = ServiceBarcodeLogic.Instance.GetServiceBarcode(barcode);

            // The message carries the destination and source franchise, service counter and volume
            // from the barcode lookup, plus a localized confirmation text. It is published to this
            // processor's notification context.
            await NotificationManager.PublishAsync(
                new NotificationProcessBarcodeCompleteMessage(
                    this, 
                    serviceBarcode.DestinationFranchise, 
                    serviceBarcode.SourceFranchise,
                    serviceBarcode.ServiceCounter,
                    serviceBarcode.Volume,
                    TextSource.GetText("Label_Item_PassThrouhgPlatform_CorrectBarcode")), NotificationsContext);

            await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Success);
            // Totals are refreshed once per accepted scan, after the notification and the sound.
            UpdateTotalsAction(false);
        }

        /// <summary>
        /// Never asks, and tells the caller not to use a memorized answer either. The overload
        /// below also never asks.
        /// </summary>
        protected override bool MustAskForFranchise(string barcodeFranchise, string newFranchiseId, out bool useMemorizedAnswer)
        {
            useMemorizedAnswer = false;
            return false;
        }

        protected override bool MustAskForFranchise(FranchiseQuestionParams questionParams)
        {
            return false;
        }
    }
}
