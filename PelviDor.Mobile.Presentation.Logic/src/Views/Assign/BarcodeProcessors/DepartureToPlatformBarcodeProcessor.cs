/*
 * Transit-picking barcode processor for departure to the platform that differs from its base only
 * in reporting true for UseSelectedDefaultFranchise.
 */
using PelviDor.Mobile.Business.Logic.Assignment;

namespace PelviDor.Mobile.Presentation.Logic.Views.Assign.BarcodeProcessors
{
	/// <summary>
	///     Barcode processor used in:
	///     - AçãoSaídaParaPlataformaActivity
	/// </summary>
	internal class DepartureToPlatformBarcodeProcessor : TransitPickingBarcodeProcessor
	{
		/// <summary>
		/// Constant for every instance; the inherited processing decides how it is used.
		/// </summary>
		protected override bool UseSelectedDefaultFranchise => true;

		public DepartureToPlatformBarcodeProcessor(BarcodeProcessorParameters processorParameters,
			IAssignmentType assignmentTypeManager)
			: base(processorParameters, assignmentTypeManager)
		{
		}
	}
}
