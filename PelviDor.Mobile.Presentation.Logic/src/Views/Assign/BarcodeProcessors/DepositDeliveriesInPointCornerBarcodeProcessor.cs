/*
 * Point-corner barcode processor for depositing deliveries; its only change from the base is
 * returning false for ValidateIfServiceCanBeAssigned, so all processing is inherited.
 */
using PelviDor.Mobile.Business.Logic.Assignment;

namespace PelviDor.Mobile.Presentation.Logic.Views.Assign.BarcodeProcessors
{
	/// <summary>
	///     Barcode processor used in:
	///     - AçõesRincónDevoluçãoActivity
	/// </summary>
	internal class DepositDeliveriesInPointCornerBarcodeProcessor : PointCornerBarcodeProcessor
	{
		protected override bool ValidateIfServiceCanBeAssigned => false;

		public DepositDeliveriesInPointCornerBarcodeProcessor(BarcodeProcessorParameters processorParameters,
			IAssignmentType assignmentTypeManager)
			: base(processorParameters, assignmentTypeManager)
		{
		}
	}
}
