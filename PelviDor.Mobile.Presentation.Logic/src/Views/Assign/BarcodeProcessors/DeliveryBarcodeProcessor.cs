/*
 * Decides, for each scanned delivery barcode, whether the user has to confirm a franchise,
 * comparing against the logged-in user's StoreID. AskForFranchiseAsync consults
 * MustAskForFranchise. When that returns true, one of the base overloads shows a question, and
 * GetQuestion supplies its title and two answers. When it returns false, processing finishes
 * straight away with DefaultFranchiseID from the question parameters. MustAskForFranchise and
 * GetQuestion replace the base versions, so the delivery rules apply wherever the base class calls
 * them.
 */
using System.Threading.Tasks;
using JalvaNex.Plugins.Device.Core;
using JalvaNex.Plugins.Notification.Messages.OneWay;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Logic;
using PelviDor.Mobile.Business.Logic.Assignment;
using PelviDor.Mobile.Presentation.Logic.Views.Assign.Questions;
using System.Collections.Generic;

namespace PelviDor.Mobile.Presentation.Logic.Views.Assign.BarcodeProcessors
{
    /// <summary>
    /// Delivery flow: asks only when the barcode, or its correction, points to a franchise other
    /// than the user's store; answers are not memorized.
    /// </summary>
    internal class DeliveryBarcodeProcessor : ServiceBarcodeProcessorBase
    {
        /// <summary>
        /// Forwards both arguments to the base class unchanged; this processor declares no state of
        /// its own.
        /// </summary>
        public DeliveryBarcodeProcessor(BarcodeProcessorParameters processorParameters, IAssignmentType assignmentTypeManager)
            : base(processorParameters, assignmentTypeManager)
        {
            // Assigned after the base constructor has run, so it overrides whatever value the base
            // class set.
            MemorizePreviousAnswers = false;
        }

        /// <summary>
        /// HasCorrectedFranchise picks the overload: the four-argument one also passes
        /// NewFranchiseId so the correction can be shown.
        /// </summary>
        protected override Task AskForFranchiseAsync(FranchiseQuestionParams questionParams, string barcode)
        {
            // Example: StoreID "S1", barcode franchise "S1" and no correction gives false, so the
            // scan finishes with DefaultFranchiseID, which need not equal StoreID.
            if (MustAskForFranchise(questionParams))
            {
                // A corrected franchise adds the correction to the question; otherwise only the
                // user and barcode franchises are shown.
                return questionParams.HasCorrectedFranchise
                    ? AskForFranchiseAsync(questionParams.ServiceNumber,
                                           questionParams.BarcodeFranchise,
                                           questionParams.NewFranchiseId,
                                           barcode)
                    : AskForFranchiseAsync(questionParams.ServiceNumber,
                                           questionParams.BarcodeFranchise,
                                           barcode);
            }

            // No question needed, so the default franchise is used directly.
            return FinishBarcodeProcessAsync(questionParams.DefaultFranchiseID,
                                             questionParams.ServiceNumber,
                                             barcode);
        }

        /// <summary>
        /// The correction appears only in the title: unlike the platform question, NewFranchise is
        /// not set on the returned object.
        /// </summary>
        protected override FranchiseAssignmentQuestion GetQuestion(string serviceNumber,
                                                                   string barcodeFranchise,
                                                                   string newFranchise,
                                                                   string userFranchise)
        {
            // Placeholders are {0} user franchise, {1} barcode franchise and, only when a
            // correction exists, {2} corrected franchise.
            var title = string.IsNullOrEmpty(newFranchise)
                ? string.Format(TextSource.GetText("ServiceAssignmentController_Common_DifferentDestinationFranchise_Question") + System.Environment.NewLine +
                    " {0} " + TextSource.GetText("ServiceAssignmentController_Common_MyFranchise_Question") + System.Environment.NewLine +
                    " {1} " + TextSource.GetText("ServiceAssignmentController_Common_Barcode_Question"),
                    userFranchise, barcodeFranchise)
                : string.Format(TextSource.GetText("ServiceAssignmentController_Common_DifferentDestinationFranchise_Question") + System.Environment.NewLine +
                    " {0} " + TextSource.GetText("ServiceAssignmentController_Common_MyFranchise_Question") + System.Environment.NewLine +
                    " {1} " + TextSource.GetText("ServiceAssignmentController_Common_Barcode_Question") + System.Environment.NewLine +
                    " {2} " + TextSource.GetText("ServiceAssignmentController_Common_Correction_Question"), userFranchise, barcodeFranchise, newFranchise);

            var assignmentQuestion = new FranchiseAssignmentQuestion
            {
                BarcodeFranchise = barcodeFranchise,
                UserFranchise = userFranchise,
                Title = title,
                ServiceNumber = serviceNumber,
                Options = new List<KeyValuePair<string, FranchiseAssignAnswerTypeEnum>>()
            };

            // Delivery offers only two answers: assign to the user's franchise or refuse.
            assignmentQuestion.Options.Add(TextSource.GetText("ServiceAssignmentController_Common_AssignMyFranchise_Answer"), FranchiseAssignAnswerTypeEnum.UserFranchise);
            // The order of the Add calls is the order of the options, so assigning to the user's
            // franchise comes first and refusing second.
            assignmentQuestion.Options.Add(TextSource.GetText("ServiceAssignmentController_Common_Refuse_Answer"), FranchiseAssignAnswerTypeEnum.Refuse);
            return assignmentQuestion;
        }

        protected override bool MustAskForFranchise(FranchiseQuestionParams questionParams)
        {
            var result = false;
            
            // With a correction, the question is asked unless both the correction and the barcode
            // match the user's store.
            if (questionParams.HasCorrectedFranchise)
            {
                // Example with StoreID "S1": barcode "S1" and correction "S2" gives true, and
                // barcode "S2" with correction "S1" also gives true; only both "S1" gives false.
                if ((questionParams.NewFranchiseId != LoggedUser.User.StoreID) || (questionParams.BarcodeFranchise != LoggedUser.User.StoreID))
                {
                    result = true;
                }
            }
            else
            {
                // Strings are compared by value, so a null or empty barcode franchise differs from
                // a non-empty StoreID and triggers the question.
                if (LoggedUser.User.StoreID != questionParams.BarcodeFranchise)
                {
                    result = true;
                }
            }

            // Starts false, so only the branches above can turn the question on.
            return result;
        }
    }
}
