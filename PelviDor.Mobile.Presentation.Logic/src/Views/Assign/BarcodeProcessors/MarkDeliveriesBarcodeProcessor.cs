/*
 * Delivery barcode processor that accepts a barcode only when the franchise read from it matches
 * the logged-in user's store. DoProcessAsync rejects a mismatch with the Delete sound and a
 * destination-mismatch message, then returns early; matching barcodes go on to the inherited
 * DoProcessAsync. Assignment validation and the franchise question are both switched off.
 */
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Logic.Assignment;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Libraries.Interfaces.Device;
using PelviDor.Mobile.Libraries.Interfaces.UserManagement;
using PelviDor.Mobile.Presentation.Logic.Views.Assign.Questions;
using JalvaNex.Plugins.Device.Core;
using JalvaNex.Plugins.Notification;
using JalvaNex.Plugins.Notification.Messages.OneWay;
using MvvmCross;

namespace PelviDor.Mobile.Presentation.Logic.Views.Assign.BarcodeProcessors
{
	/// <summary>
	///     Barcode processor used in:
	///     - AçãoMarcarEntregueActivity
	/// </summary>
	internal class MarkDeliveriesBarcodeProcessor : DeliveryBarcodeProcessor
	{
		/// <summary>
		/// Resolved from the IoC container on every access; it is not cached.
		/// </summary>
		public INotificationService NotificationManager => Mvx.IoCProvider.Resolve<INotificationService>();
		private static ILoggedUser _loggedUser;

		/// <summary>
		/// Resolved on first access and kept in a static field, so every instance of this class
		/// shares the same logged-user object.
		/// </summary>
		private static ILoggedUser LoggedUser => _loggedUser ?? (_loggedUser = Mvx.IoCProvider.Resolve<ILoggedUser>());

		protected IBarcodeReadFeedback BarcodeReadFeedback => Mvx.IoCProvider.Resolve<IBarcodeReadFeedback>();

		protected override bool ValidateIfServiceCanBeAssigned => false;

		public MarkDeliveriesBarcodeProcessor(BarcodeProcessorParameters processorParameters,
			IAssignmentType assignmentTypeManager)
			: base(processorParameters, assignmentTypeManager)
		{
		}

		/// <summary>
		/// Returns false on every call, so this flow never asks for a franchise.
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
			// The franchise is read using the assignmentType passed in, and a mismatch with
			// StoreID stops processing before the base class sees the barcode.
			var franchise = ServiceBarcodeLogic.Instance.GetFranchise(barcode, assignmentType);
			if (franchise != LoggedUser.User.StoreID)
			{
				await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Delete);
				await NotificationManager.PublishAsync(new NotificationGenericMessage(this,
						TextSource.GetText("Label_Message_DestinationFranchiseNotMatch")));
				return;
			}

			await base.DoProcessAsync(assignmentType, barcode, serviceNumber, pickType);
		}
	}
}
