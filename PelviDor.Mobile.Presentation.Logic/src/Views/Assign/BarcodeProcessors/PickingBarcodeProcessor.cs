/*
 * Processes picking scans, where the service must belong to the logged-in user's store. A barcode
 * whose franchise matches the user's store goes straight to the final processing step. Any other
 * franchise is rejected with an error sound and a delayed alert. When a franchise question is
 * answered, the answer decides which franchise is passed to the final step, and previous answers
 * are not memorized.
 */
using System.Threading.Tasks;
using JalvaNex.Plugins.Device.Core;
using JalvaNex.Plugins.Notification.Messages;
using JalvaNex.Plugins.Notification.Messages.OneWay;
using PelviDor.Mobile.Business.Logic;
using PelviDor.Mobile.Business.Logic.Assignment;
using PelviDor.Mobile.Presentation.Logic.Views.Assign.Questions;

namespace PelviDor.Mobile.Presentation.Logic.Views.Assign.BarcodeProcessors
{
    internal class PickingBarcodeProcessor : ServiceBarcodeProcessorBase
    {
        public PickingBarcodeProcessor(BarcodeProcessorParameters processorParameters, IAssignmentType assignmentTypeManager)
            : base(processorParameters, assignmentTypeManager)
        {
            MemorizePreviousAnswers = false;
        }

        protected override async Task GetAssignmentFranchiseAsync(
            string serviceNumber,
            string barcodeFranchise,
            string barcode)
        {
            // Exact string comparison: a barcode franchise that differs from StoreID in any way is
            // rejected, and nothing further is done with that barcode.
            if (barcodeFranchise == LoggedUser.User.StoreID)
            {
                await FinishBarcodeProcessAsync(barcodeFranchise, serviceNumber, barcode);
            }
            else
            {
                // Reject service: barcode franchise not equal to user franchise
                await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Sentence);

                var rejectMessage = TextSource.GetText("Message_Info_InvalidBarcode");
                await NotificationManager.DelayedPublishAsync(
                    new NotificationGenericMessage(this, rejectMessage, NotificationModeEnum.Alert), "DEFAULT");
            }
        }

        /// <summary>
        /// Starts from the barcode's franchise. UserFranchise replaces it with the user's store.
        /// NoAnswer and Refuse run the rejection and then continue with an empty franchise. Any
        /// other answer keeps the barcode's franchise. FinishBarcodeProcessAsync runs in every
        /// case, after the rejection when there is one.
        /// </summary>
        protected override async void OnAskFranchiseResult(NotificationAskFranchiseResult result, string barcode)
        {
            var finalFranchise = result.Question.BarcodeFranchise;

            switch (result.AssignAnswer)
            {
                case FranchiseAssignAnswerTypeEnum.UserFranchise:
                    finalFranchise = LoggedUser.User.StoreID;
                    break;
                case FranchiseAssignAnswerTypeEnum.NoAnswer:
                case FranchiseAssignAnswerTypeEnum.Refuse:
                    await RejectFranchiseAsync(result.Question.ServiceNumber, finalFranchise, barcode);
                    finalFranchise = "";
                    break;
            }

            await FinishBarcodeProcessAsync(finalFranchise, result.Question.ServiceNumber, barcode);
        }

        protected override bool MustAskForFranchise(FranchiseQuestionParams questionParams)
        {
            // when scanning a barcode, franchise is always required
            return true;
        }
    }
}
