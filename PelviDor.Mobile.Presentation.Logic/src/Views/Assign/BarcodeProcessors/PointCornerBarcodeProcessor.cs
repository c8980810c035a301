using PelviDor.Mobile.Business.Logic.Assignment;
using PelviDor.Mobile.Presentation.Logic.Views.Assign.Questions;

namespace PelviDor.Mobile.Presentation.Logic.Views.Assign.BarcodeProcessors
{
	/// <summary>
	/// Barcode processing for services left in or taken from a point corner: the point corner is
	/// the destination, so no franchise is asked.
	/// </summary>
	internal class PointCornerBarcodeProcessor : ServiceBarcodeProcessorBase
	{
		public PointCornerBarcodeProcessor(BarcodeProcessorParameters processorParameters,
			IAssignmentType assignmentTypeManager)
			: base(processorParameters, assignmentTypeManager)
		{
		}

		protected override bool MustAskForFranchise(FranchiseQuestionParams questionParams)
		{
			return false;
		}
	}
}
