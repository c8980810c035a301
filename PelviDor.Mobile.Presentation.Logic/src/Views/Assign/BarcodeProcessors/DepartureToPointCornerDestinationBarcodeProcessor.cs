/*
 * Point-corner barcode processor for departure to the corner destination; its only change from the
 * base is returning false for ValidateIfServiceCanBeAssigned, so all processing is inherited.
 */
using PelviDor.Mobile.Business.Logic.Assignment;

namespace PelviDor.Mobile.Presentation.Logic.Views.Assign.BarcodeProcessors
{
	/// <summary>
	///     Barcode processor used in:
	///     - AçãoSaídaParaRincon_DestinoActivity
	/// </summary>
	internal class DepartureToPointCornerDestinationBarcodeProcessor : PointCornerBarcodeProcessor
	{
		protected override bool ValidateIfServiceCanBeAssigned => false;

		public DepartureToPointCornerDestinationBarcodeProcessor(BarcodeProcessorParameters processorParameters,
			IAssignmentType assignmentTypeManager)
			: base(processorParameters, assignmentTypeManager)
		{
		}
	}
}
