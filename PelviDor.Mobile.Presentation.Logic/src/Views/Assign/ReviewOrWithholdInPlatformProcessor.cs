/*
 * Handles a scanned service barcode for review or withholding in the platform, using the logged
 * user's store as the franchise. After service type validation, a service already in Assignments
 * only has its read volume count increased and a sound chosen. Any other service goes through the
 * base ProcessNewServiceAsync. When no assignment is reported as added, a ReopenDelivery
 * assignment is built and added to the shared list directly. The existing-service path always
 * reports false, so it always leads to that direct add. Completion is published and totals
 * refreshed on every path after validation.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Logic.Assignment;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Libraries.Utilities;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Presentation.Logic.Views.Assign
{
    internal class ReviewOrWithholdInPlatformProcessor : ServiceBarcodeProcessorBase
    {
        #region Constructor

        public ReviewOrWithholdInPlatformProcessor(PelviDor.Mobile.Presentation.Logic.Views.Assign.BarcodeProcessors.BarcodeProcessorParameters processorParameters, IAssignmentType assignmentTypeManager) : base(processorParameters, assignmentTypeManager)
        {
            base.MemorizePreviousAnswers = false;
        }

        #endregion

        #region ServiceBarcodeProcessorBase implementation

        protected override async Task DoProcessAsync(ServiceAssignmentTypeEnum assignmentType, string barcode, string serviceNumber, ServicePickTypeEnum pickType)
        {
            if (!await AssignmentTypeManager.ValidateServiceTypeAsync(serviceNumber))
            {
                await BarcodeReadFeedback.FeedbackAsync(JalvaNex.Plugins.Device.Core.SoundTypeEnum.Error);
                await NotificationManager.DelayedPublishAsync(new JalvaNex.Plugins.Notification.Messages.OneWay.NotificationGenericMessage(this,
                                                                                                                                             string.Format(TextSource.GetText("ServiceAssignmentController_InvalidServiceType"),
                                                                                                                                                           AssignmentType.GetStringVal())), "DEFAULT", true);
                await NotificationManager.PublishAsync(new NotificationProcessBarcodeCompleteMessage(this), this.NotificationsContext);
                return;
            }
            bool assignmentAdded = false;
            // Assignments is checked by service number to choose between counting volumes on an
            // existing entry and treating the scan as a new service.
            if (this.Assignments.ContainsKey(serviceNumber))
                assignmentAdded = await this.ProcessExistingAssignmentAsync(serviceNumber, barcode);
            else
                assignmentAdded = await this.ProcessNewServiceAsync(serviceNumber, LoggedUser.User.StoreID, barcode);
            // A true result means the base path already added the assignment, so the manual add
            // below is skipped.
            if (assignmentAdded)
            {
                await NotificationManager.PublishAsync(new NotificationProcessBarcodeCompleteMessage(this), this.NotificationsContext);
                UpdateTotalsAction(false);
                return;
            }
            // This assignment is built only when nothing was added above. It records the
            // ReopenDelivery operation, the user's store, the given pick type and the current
            // notes.
            var assignment = new ServiceAssignment
            {
                AssignmentType = AssignmentType,
                AssingmentOperation = ServiceAssignmentOperationEnum.ReopenDelivery,
                Franchise = LoggedUser.User.StoreID,
                PickType = pickType,
                ServiceNumber = serviceNumber,
                Notes = CurrentNotes
            };
            // The barcode is passed along with the assignment when it is added to the shared list.
            ServiceAssignmentList.Instance.Add(assignment, barcode);
            await NotificationManager.PublishAsync(new NotificationProcessBarcodeCompleteMessage(this), this.NotificationsContext);
            UpdateTotalsAction(false);
        }

        protected override async Task<bool> ProcessExistingAssignmentAsync(string serviceNumber, string barcode)
        {
            IAssignmentPresentation anAssignment = this.Assignments[serviceNumber];
            // GetVolumesToAdd decides how many volumes this barcode adds to the running count for
            // the service.
            anAssignment.VolumesRead += ServiceAssignmentList.Instance.GetVolumesToAdd(serviceNumber, barcode, AssignmentType);
            JalvaNex.Plugins.Device.Core.SoundTypeEnum beeps = JalvaNex.Plugins.Device.Core.SoundTypeEnum.OK;
            // A VolumesTotal of -1 skips the comparison and keeps the OK sound. For example, with
            // a total of 3, a fourth read gives 4 > 3 and plays Error.
            if (anAssignment.VolumesTotal != -1)
            {
                beeps = anAssignment.VolumesRead <= anAssignment.VolumesTotal
                    ? JalvaNex.Plugins.Device.Core.SoundTypeEnum.OK
                    : JalvaNex.Plugins.Device.Core.SoundTypeEnum.Error;
            }
            // This message is published before the sound plays, whichever sound was chosen.
            await NotificationManager.DelayedPublishAsync(new JalvaNex.Plugins.Notification.Messages.OneWay.NotificationGenericMessage(this,
                                                                                                                                         TextSource.GetText("Common_Notification_BarcodeCorrect")), "DEFAULT", true);
            await BarcodeReadFeedback.FeedbackAsync(beeps);
            // Returning false makes DoProcessAsync go on to build and add a ReopenDelivery
            // assignment for this service.
            return false;
        }

        protected override bool MustAskForFranchise(string barcodeFranchise, string newFranchiseId, out bool useMemorizedAnswer)
        {
            // Both overloads answer false, so no franchise question is asked and no remembered
            // answer is used.
            useMemorizedAnswer = false;
            return false;
        }

        protected override bool MustAskForFranchise(Questions.FranchiseQuestionParams questionParams)
        {
            return false;
        }

        #endregion
    }
}
