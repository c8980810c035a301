/*
 * Handles one scanned service barcode for pre-classification in platform. It adds or bumps an
 * entry keyed by service number in the shared Assignments dictionary and asks the pre-classify
 * service list for the barcode's result. It passes the assignment and result to the assignment
 * type manager, then publishes a completion message, plays a sound and refreshes totals. Both
 * franchise-question overrides return false, and the franchise used is the logged user's store.
 */
using System;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Logic.Assignment;
using PelviDor.Mobile.Business.Logic.Assignment.Transit;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Libraries.Interfaces.Operation;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Presentation.Logic.Views.Assign.Questions;
using JalvaNex.Plugins.Device.Core;
using JalvaNex.Plugins.Notification.Messages;
using MvvmCross;

namespace PelviDor.Mobile.Presentation.Logic.Views.Assign.BarcodeProcessors
{
	/// <summary>
	/// Processes the barcodes scanned with <see cref="AssignmentTypeEnum.PreClassifyInPlatform"/>
	/// </summary>
	internal class PreClassifyInPlatformBarcodeProcessor : ServiceBarcodeProcessorBase
	{
		private readonly IPreClassifyServicesList _preClassifyServices;
		/// <summary>
		/// Pre Classify Services
		/// </summary>
		protected IPreClassifyServicesList PreClassifyServices => _preClassifyServices;


		/// <summary>
		/// Constructor
		/// </summary>
		public PreClassifyInPlatformBarcodeProcessor(BarcodeProcessorParameters processorParameters, IAssignmentType assignmentTypeManager) : base(processorParameters, assignmentTypeManager)
		{
			// Resolved once per processor instance from the MvvmCross IoC container.
			_preClassifyServices = Mvx.IoCProvider.Resolve<IPreClassifyServicesList>();
		}

		/// <inheritdoc cref="ServiceBarcodeProcessorBase.DoProcessAsync" />
		protected override async Task DoProcessAsync(ServiceAssignmentTypeEnum assignmentType, string barcode, string serviceNumber, ServicePickTypeEnum pickType)
		{
			// Built for every scan, whether or not the service is already listed; it holds only
			// the current barcode and takes its franchise from the logged user's store rather than
			// DefaultFranchise.
			var assignment = new ServiceAssignment
			{
				AssignedVolumes = 0,
				AssignmentType = assignmentType,
				AssingmentOperation = ServiceAssignmentOperationEnum.New,
				Franchise = LoggedUser.User.StoreID,
				PickType = pickType,
				ServiceNumber = serviceNumber,
				Notes = CurrentNotes,
				Barcodes = new System.Collections.Generic.List<string> { barcode }
			};

			//Checks that the assignment exists, if not it creates it
			if (Assignments.ContainsKey(serviceNumber)) //existe
			{
				// Service already listed, so this scan counts as one more volume read.
				Assignments[serviceNumber].VolumesRead++;
			}
			else //no existe
			{
				// First scan of this service: the entry starts with one volume read and is marked
				// as an added service.
				var assignmentPresentation = new AssignmentPresentation(AssignmentTypeManager.AssignmentType)
				{
					AddedService = true,
					ServiceNumber = serviceNumber,
					VolumesRead = 1,
					VolumesTotal = -1,
					Barcode = barcode,
					Franchise = LoggedUser.User.StoreID,
					ImageId = "",
					ShowFranchise = AssignmentTypeManager.ShowFranchise,
					FranchiseFormatted = AssignmentTypeManager.GetFranchiseDescription(LoggedUser.User.StoreID),
				};
				Assignments.TryAdd(serviceNumber, assignmentPresentation);
			}

			// The barcode is parsed so the lookup and the notification below can use its
			// franchise, counter and volume parts.
			var serviceBarcode = ServiceBarcodeLogic.Instance.GetServiceBarcode(barcode);
			var barcodeResult = await PreClassifyServices.GetPreClassifyServiceResultAsync(serviceBarcode);
			// Only NotExists and Error count as failures; any other result is treated as success,
			// for example when choosing the sound below.
			var currentBarcodeHasError = barcodeResult == PreClassifyResultEnum.NotExists ||
				barcodeResult == PreClassifyResultEnum.Error;
			
			(AssignmentTypeManager as AssignmentTypePreClassifyPlatform).AddAssignmentBarcode(assignment, barcode, barcodeResult);
			await NotificationManager.PublishAsync(new NotificationProcessBarcodeCompleteMessage(this, serviceBarcode.DestinationFranchise, serviceBarcode.SourceFranchise, serviceBarcode.ServiceCounter, serviceBarcode.Volume, barcodeResult.GetStringVal(), currentBarcodeHasError), NotificationsContext);
			await BarcodeReadFeedback.FeedbackAsync(currentBarcodeHasError ? SoundTypeEnum.Error : SoundTypeEnum.Success);
			// Asks the view to recalculate its totals, passing false.
			UpdateTotalsAction(false);
		}

		/// <inheritdoc cref="ServiceBarcodeProcessorBase.MustAskForFranchise(string,string,out bool)" />
		protected override bool MustAskForFranchise(string barcodeFranchise, string newFranchiseId, out bool useMemorizedAnswer)
		{
			// No memorized answer applies, because no question is asked in this mode.
			useMemorizedAnswer = false;
			return false;
		}

		/// <inheritdoc cref="ServiceBarcodeProcessorBase.MustAskForFranchise(FranchiseQuestionParams)" />
		protected override bool MustAskForFranchise(FranchiseQuestionParams questionParams)
		{
			// Pre-classification never prompts for a franchise.
			return false;
		}
	}
}
