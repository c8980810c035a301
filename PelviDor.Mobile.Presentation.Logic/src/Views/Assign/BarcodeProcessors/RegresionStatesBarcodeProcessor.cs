/*
 * Service barcode processor for regressing states that overrides two base hooks with constants,
 * ValidateIfServiceCanBeAssigned and MustAskForFranchise, both false, and leaves all other
 * processing to ServiceBarcodeProcessorBase.
 */
using PelviDor.Mobile.Business.Logic.Assignment;
using PelviDor.Mobile.Presentation.Logic.Views.Assign.Questions;

namespace PelviDor.Mobile.Presentation.Logic.Views.Assign.BarcodeProcessors
{
	/// <summary>
	///     Barcode processor used in:
	///     - AçaoRegressarEstados
	/// </summary>
	internal class RegresionStatesBarcodeProcessor : ServiceBarcodeProcessorBase
	{
		protected override bool ValidateIfServiceCanBeAssigned => false;

		public RegresionStatesBarcodeProcessor(BarcodeProcessorParameters processorParameters,
			IAssignmentType assignmentTypeManager)
			: base(processorParameters, assignmentTypeManager)
		{
		}

		/// <summary>
		/// Returns false on every call, so no franchise question is raised here.
		/// </summary>
		protected override bool MustAskForFranchise(FranchiseQuestionParams questionParams)
		{
			return false;
		}
	}
}
