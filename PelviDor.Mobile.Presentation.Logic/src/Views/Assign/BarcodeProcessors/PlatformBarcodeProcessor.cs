/*
 * Decides, for each platform scan, whether a destination-franchise question is needed. It compares
 * the barcode franchise and any correction against DefaultFranchiseID from the question parameters
 * rather than the user's store. When a question is needed, one of the base AskForFranchiseAsync
 * overloads is called and GetQuestion supplies a title and three or four answers; otherwise
 * processing finishes with DefaultFranchiseID. The constructor turns memorizing of answers on,
 * unlike the delivery processor.
 */
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Logic;
using PelviDor.Mobile.Business.Logic.Assignment;
using PelviDor.Mobile.Presentation.Logic.Views.Assign.Questions;
using System.Collections.Generic;

namespace PelviDor.Mobile.Presentation.Logic.Views.Assign.BarcodeProcessors
{
    /// <summary>
    /// Platform flow: asks whenever the barcode, or its correction, differs from the default
    /// franchise; answers are memorized.
    /// </summary>
    internal class PlatformBarcodeProcessor : ServiceBarcodeProcessorBase
    {
        public PlatformBarcodeProcessor(BarcodeProcessorParameters processorParameters, IAssignmentType assignmentTypeManager)
            : base(processorParameters, assignmentTypeManager)
        {
            MemorizePreviousAnswers = true;
        }

        /// <summary>
        /// Same branching as the delivery processor; only the rule inside MustAskForFranchise and
        /// the question contents differ.
        /// </summary>
        protected override Task AskForFranchiseAsync(FranchiseQuestionParams questionParams, string barcode)
        {
            if (MustAskForFranchise(questionParams))
            {
                return questionParams.HasCorrectedFranchise
                    ? AskForFranchiseAsync(questionParams.ServiceNumber,
                                           questionParams.BarcodeFranchise,
                                           questionParams.NewFranchiseId,
                                           barcode)
                    : AskForFranchiseAsync(questionParams.ServiceNumber,
                                           questionParams.BarcodeFranchise,
                                           barcode);
            }

            // Barcode and correction agree with the default franchise, so it is used without
            // asking.
            return FinishBarcodeProcessAsync(questionParams.DefaultFranchiseID,
                                             questionParams.ServiceNumber,
                                             barcode);
        }

        protected override FranchiseAssignmentQuestion GetQuestion(string serviceNumber, string barcodeFranchise, string newFranchise, string userFranchise)
        {
            // The title is one fixed localized text; the franchises appear in the answer labels
            // instead.
            var title = TextSource.GetText("ServiceAssignmentController_Common_DestinationFranchise_Question");

            var assignmentQuestion = new FranchiseAssignmentQuestion
            {
                BarcodeFranchise = barcodeFranchise,
                UserFranchise = userFranchise,
                NewFranchise = newFranchise,
                Title = title,
                ServiceNumber = serviceNumber,
                Options = new List<KeyValuePair<string, FranchiseAssignAnswerTypeEnum>>()
            };

            // Each label is the franchise followed by a localized suffix, for example "S1 " plus
            // the elected-franchise text.
            assignmentQuestion.Options.Add(string.Format("{0} " + TextSource.GetText("ServiceAssignmentController_ElectedFranchise_Question"), userFranchise), FranchiseAssignAnswerTypeEnum.UserFranchise);
            assignmentQuestion.Options.Add(string.Format("{0} " + TextSource.GetText("ServiceAssignmentController_Barcode_Answer"), barcodeFranchise), FranchiseAssignAnswerTypeEnum.BarcodeFranchise);

            // The correction answer is offered only when a corrected franchise exists; Refuse is
            // always the last option.
            if (!string.IsNullOrEmpty(newFranchise))
            {
                // With this option the list holds four entries; without it, three.
                assignmentQuestion.Options.Add(string.Format("{0} " + TextSource.GetText("ServiceAssignmentController_Correction_Answer"), newFranchise), FranchiseAssignAnswerTypeEnum.NewFranchise);
            }

            assignmentQuestion.Options.Add(TextSource.GetText("ServiceAssignmentController_Common_Refuse_Answer"), FranchiseAssignAnswerTypeEnum.Refuse);

            return assignmentQuestion;
        }

        protected override bool MustAskForFranchise(FranchiseQuestionParams questionParams)
        {
            // Starts false; only a mismatch in one of the branches below sets it.
            var result = false;

            if (questionParams.HasCorrectedFranchise)
            {
                // Example with default "D1": barcode "D1" and correction "D1" gives false, while
                // barcode "D1" and correction "D2" gives true, since either mismatch is enough.
                if ((questionParams.DefaultFranchiseID != questionParams.BarcodeFranchise) || (questionParams.DefaultFranchiseID != questionParams.NewFranchiseId))
                {
                    result = true;
                }
            }
            else
            {
                // StoreID is not consulted in this method, so a scan for another store is accepted
                // without asking as long as it matches the default.
                if (questionParams.BarcodeFranchise != questionParams.DefaultFranchiseID)
                {
                    result = true;
                }
            }

            return result;
        }
    }
}
