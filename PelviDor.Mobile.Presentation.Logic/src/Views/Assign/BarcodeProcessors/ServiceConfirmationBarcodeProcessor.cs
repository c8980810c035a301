using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Logic.Assignment;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Presentation.Logic.Views.Assign.Questions;
using JalvaNex.Plugins.Device.Core;
using JalvaNex.Plugins.Notification.Messages.OneWay;

namespace PelviDor.Mobile.Presentation.Logic.Views.Assign.BarcodeProcessors
{
	/// <summary>
	///     Barcode processor used in:
	///     - AçãoConfPubliEntregaActivity
	///     - AçãoConfPubliRecolhaActivity
	///     - AçãoConfReceptorEntregaActivity
	///     - AçãoConfReceptorRecolhaActivity
	/// </summary>
	internal class ServiceConfirmationBarcodeProcessor : ServiceBarcodeProcessorBase
	{
		public ServiceConfirmationBarcodeProcessor(BarcodeProcessorParameters processorParameters,
			IAssignmentType assignmentTypeManager)
			: base(processorParameters, assignmentTypeManager)
		{
		}

		/// <summary>
		/// No franchise question; the franchise is checked in DoProcessAsync against the logged
		/// user's store instead.
		/// </summary>
		protected override bool MustAskForFranchise(FranchiseQuestionParams questionParams)
		{
			return false;
		}

		/// <summary>
		///     Processes a read barcode.
		/// </summary>
		/// <param name="assignmentType">Type of the operation associated with the barcode.</param>
		/// <param name="barcode">Barcode to process.</param>
		/// <param name="serviceNumber">Processed service number.</param>
		/// <param name="pickType">Service pick type.</param>
		protected override async Task DoProcessAsync(ServiceAssignmentTypeEnum assignmentType, string barcode,
			string serviceNumber, ServicePickTypeEnum pickType)
		{
			// Check if the assignment type is valid
			if (!await AssignmentTypeManager.ValidateServiceTypeAsync(serviceNumber))
			{
				// An invalid service type stops here, before the franchise check, and the barcode
				// is not processed.
				await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Delete);
				await NotificationManager.DelayedPublishAsync(
					new NotificationGenericMessage(this,
						string.Format(TextSource.GetText("ServiceAssignmentController_InvalidServiceType"),
							AssignmentType.GetStringVal())));

				return;
			}

			// Check if the franchise is correct
			var franchise = ServiceBarcodeLogic.Instance.GetFranchise(barcode, AssignmentType);

			// The franchise is read with the processor's AssignmentType, not the assignmentType
			// parameter.
			if (franchise != LoggedUser.User.StoreID)
			{
				await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Delete);

				// Only type B gets the delivery wording; every other type gets the picking
				// wording.
				var textType = AssignmentType == ServiceAssignmentTypeEnum.B
					? "Message_Error_DeliveryConfirmation_WrongFranchise"
					: "Message_Error_PickingConfirmation_WrongFranchise";

				await NotificationManager.DelayedPublishAsync(
					new NotificationGenericMessage(this,
						string.Format(TextSource.GetText(textType), AssignmentType.GetStringVal())));
				return;
			}

			// Reached only when both the service type check and the franchise check pass.
			await FinishBarcodeProcessAsync(franchise, serviceNumber, barcode);
		}
	}
}
