using System.Collections.Generic;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Logic.Assignment;
using PelviDor.Mobile.Libraries.Interfaces.Device;
using JalvaNex.Plugins.Device.Core;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Question;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Result;
using MvvmCross;

namespace PelviDor.Mobile.Presentation.Logic.Views.Assign.BarcodeProcessors
{
	/// <summary>
	///     Barcode processor used in:
	///     - AçãoChegadaAoLadoActivity
	/// </summary>
	internal class ArrivalToPlatformBarcodeProcessor : TransitPickingBarcodeProcessor
	{
		/// <summary>
		/// Set once the driver answers "accept all"; later new assignments on this instance skip
		/// the question.
		/// </summary>
		private bool _acceptAllNewAssignments;

		/// <summary>
		/// Resolved from the IoC container on every access.
		/// </summary>
		protected IBarcodeReadFeedback BarcodeReadFeedback => Mvx.IoCProvider.Resolve<IBarcodeReadFeedback>();

		public ArrivalToPlatformBarcodeProcessor(BarcodeProcessorParameters processorParameters,
			IAssignmentType assignmentTypeManager)
			: base(processorParameters, assignmentTypeManager)
		{
		}

		/// <summary>
		///     Triggered when a new assignment is created from a read barcode.
		/// </summary>
		/// <param name="assignment">New assignment that will be processed.</param>
		/// <param name="barcode">Barcode that created the new assignment.</param>
		/// <returns>Task for async.</returns>
		protected override async Task OnNewAssignmentAsync(ServiceAssignment assignment, string barcode)
		{
			if (!_acceptAllNewAssignments)
			{
				await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Delete);

				var possibleAnswers = new List<string>
				{
					TextSource.GetText("Message_Question_Accept"),
					TextSource.GetText("Message_Question_AcceptAll")
				};

				// Only the camera scan is stopped before the question, and it is restarted
				// afterwards.
				await CancelScannerAsync();

				// Waits for a result
				var result = await NotificationManager.PublishAsync<NotificationQuestionCustomAnswerResult>(
					new NotificationQuestionWithCustomAnswerMessage(this,
						TextSource.GetText("Common_Notification_NewBarcode"),
						possibleAnswers));
				// Index 1 matches "AcceptAll" in possibleAnswers. Any other answer still leaves
				// the new assignment in place.
				if (result.SelectedAnswerIndex == 1)
				{
					_acceptAllNewAssignments = true;
				}

				await ResetScannerAsync();
			}
			else
			{
				await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.New);
			}
		}

		private async Task CancelScannerAsync()
		{
			// Cancel the scan
			if (BarcodeReadType == BarcodeReadTypeEnum.Camera)
			{
				await BarcodeReader.CancelScanAsync();
			}
		}

		private async Task ResetScannerAsync()
		{
			// Reset the scanner
			if (BarcodeReadType == BarcodeReadTypeEnum.Camera)
			{
				await BarcodeReader.ScanAsync();
			}
		}
	}
}
