/*
 * Decides when the user must be asked which franchise a scanned service belongs to, and keeps
 * earlier answers memorized. It asks whenever the barcode franchise differs from the default, and
 * in one repeat case when they match.
 */
using PelviDor.Mobile.Business.Logic;
using PelviDor.Mobile.Business.Logic.Assignment;
using PelviDor.Mobile.Presentation.Logic.Views.Assign.Questions;

namespace PelviDor.Mobile.Presentation.Logic.Views.Assign.BarcodeProcessors
{
    internal class PlatformAnyFranchiseBarcodeProcessor : ServiceBarcodeProcessorBase
    {
        public PlatformAnyFranchiseBarcodeProcessor(BarcodeProcessorParameters processorParameters, IAssignmentType assignmentTypeManager)
            : base(processorParameters, assignmentTypeManager)
        {
            MemorizePreviousAnswers = true;
        }

        /// <summary>
        /// Example: a barcode franchise of A with default B always asks. Barcode A with default A
        /// asks only if a franchise was corrected before, the user's store is A and the previous
        /// franchise was A. Otherwise it proceeds without asking.
        /// </summary>
        protected override bool MustAskForFranchise(FranchiseQuestionParams questionParams)
        {
            if (questionParams.BarcodeFranchise != questionParams.DefaultFranchiseID)
            {
                return true;
            }
            else
            {
                if (questionParams.HasCorrectedFranchise &&
                        (LoggedUser.User.StoreID == questionParams.PreviousFranchiseId) &&
                            (questionParams.BarcodeFranchise == questionParams.PreviousFranchiseId))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
