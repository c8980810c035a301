using PelviDor.Mobile.Business.Logic.Assignment;

namespace PelviDor.Mobile.Presentation.Logic.Views.Assign.BarcodeProcessors
{
	/// <summary>
	/// Point corner barcode processing in which the scanned service is not checked for
	/// assignment, as for the other point corner movements.
	/// </summary>
	internal class RemoveFromPointCornerBarcodeProcessor : PointCornerBarcodeProcessor
	{
		protected override bool ValidateIfServiceCanBeAssigned => false;

		public RemoveFromPointCornerBarcodeProcessor(BarcodeProcessorParameters processorParameters,
			IAssignmentType assignmentTypeManager)
			: base(processorParameters, assignmentTypeManager)
		{
		}
	}
}
