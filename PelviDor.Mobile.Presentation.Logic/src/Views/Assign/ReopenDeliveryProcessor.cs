/*
 * Handles a scanned service barcode when reopening a delivery. The scan is refused if the service
 * type fails validation, if the service is stored locally but not finalized, or if it is already
 * in the assignment list for reopening. Each refusal plays an error sound, shows a delayed message
 * and publishes the completion message. Otherwise the franchise is read from the barcode and the
 * service goes to the base class's ProcessNewServiceAsync, followed by completion and a totals
 * refresh. Both franchise-question overrides answer false, so this processor never asks for a
 * franchise.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Logic.Assignment;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Libraries.Utilities;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Presentation.Logic.Views.Assign
{
    internal class ReopenDeliveryProcessor : ServiceBarcodeProcessorBase
    {
        #region Constructor

        public ReopenDeliveryProcessor(PelviDor.Mobile.Presentation.Logic.Views.Assign.BarcodeProcessors.BarcodeProcessorParameters processorParameters, IAssignmentType assignmentTypeManager) : base(processorParameters, assignmentTypeManager)
        {
            base.MemorizePreviousAnswers = false;
        }

        #endregion

        #region ServiceBarcodeProcessorBase implementation

        protected override async Task DoProcessAsync(ServiceAssignmentTypeEnum assignmentType, string barcode, string serviceNumber, ServicePickTypeEnum pickType)
        {
            // Service type validation runs before any lookup, so an invalid type is reported even
            // when the service is stored locally.
            if (!await AssignmentTypeManager.ValidateServiceTypeAsync(serviceNumber))
            {
                await BarcodeReadFeedback.FeedbackAsync(JalvaNex.Plugins.Device.Core.SoundTypeEnum.Error);
                await NotificationManager.DelayedPublishAsync(new JalvaNex.Plugins.Notification.Messages.OneWay.NotificationGenericMessage(this,
                                                                                                                                             string.Format(TextSource.GetText("ServiceAssignmentController_InvalidServiceType"),
                                                                                                                                                           AssignmentType.GetStringVal())), "DEFAULT", true);
                // Every exit from this method publishes the completion message, including each
                // refusal path.
                await NotificationManager.PublishAsync(new NotificationProcessBarcodeCompleteMessage(this), this.NotificationsContext);
                return;
            }
            // A service that is not stored locally is not rejected here. Only a known service
            // that is not finalized is refused.
            var serviceDB = await (await AllServices.Instance).GetServiceAsync(serviceNumber);
            if (serviceDB != null)
            {
                if (!serviceDB.IsFinalized())
                {
                    await BarcodeReadFeedback.FeedbackAsync(JalvaNex.Plugins.Device.Core.SoundTypeEnum.Error);
                    await NotificationManager.DelayedPublishAsync(new JalvaNex.Plugins.Notification.Messages.OneWay.NotificationGenericMessage(this,
                                                                                                                                                 string.Format(TextSource.GetText("ServiceAssignmentController_ServiceNotFinalized"),
                                                                                                                                                               AssignmentType.GetStringVal())), "DEFAULT", true);
                    await NotificationManager.PublishAsync(new NotificationProcessBarcodeCompleteMessage(this), this.NotificationsContext);
                    return;
                }
            }
            ServiceAssignment anAssignment = null;
            // TryGetValue leaves anAssignment null when the service number is not in the shared
            // list, so the reopen check below is skipped for services not yet scanned.
            ServiceAssignmentList.Instance.Assignments.TryGetValue(serviceNumber, out anAssignment);
            if (anAssignment != null)
            {
                // Only an entry already marked ReopenDelivery is refused. An entry with any other
                // operation continues to franchise resolution and ProcessNewServiceAsync.
                if (anAssignment.AssingmentOperation == ServiceAssignmentOperationEnum.ReopenDelivery)
                {
                    await BarcodeReadFeedback.FeedbackAsync(JalvaNex.Plugins.Device.Core.SoundTypeEnum.Error);
                    await NotificationManager.DelayedPublishAsync(new JalvaNex.Plugins.Notification.Messages.OneWay.NotificationGenericMessage(this,
                                                                                                                                                 TextSource.GetText("ServiceAssignmentController_ServiceAlreadyReopened")), "DEFAULT", true);
                    await NotificationManager.PublishAsync(new NotificationProcessBarcodeCompleteMessage(this), this.NotificationsContext);
                    return;
                }
            }
            // The franchise is always read as for a Delivery barcode, whatever assignmentType was
            // passed in.
            string theFranchise = ServiceBarcodeLogic.Instance.GetFranchise(barcode, ServiceAssignmentTypeEnum.Delivery);
            // A null or empty franchise ends processing quietly: no error sound or message, only
            // the completion notification.
            if (string.IsNullOrEmpty(theFranchise))
            {
                await NotificationManager.PublishAsync(new NotificationProcessBarcodeCompleteMessage(this), this.NotificationsContext);
                return;
            }
            // The Boolean that ProcessNewServiceAsync returns is not checked here, so completion
            // and the totals refresh follow in every case.
            await this.ProcessNewServiceAsync(serviceNumber, theFranchise, barcode);
            await NotificationManager.PublishAsync(new NotificationProcessBarcodeCompleteMessage(this), this.NotificationsContext);
            UpdateTotalsAction(false);
        }

        protected override bool MustAskForFranchise(string barcodeFranchise, string newFranchiseId, out bool useMemorizedAnswer)
        {
            // Setting the out flag to false is required before the method returns, and tells the
            // caller not to reuse a remembered answer.
            useMemorizedAnswer = false;
            return false;
        }

        /// <summary>
        /// This overload also answers false, so the parameter-based path never raises a franchise
        /// question either.
        /// </summary>
        protected override bool MustAskForFranchise(Questions.FranchiseQuestionParams questionParams)
        {
            return false;
        }

        #endregion
    }
}
