/*
 * Handles each scanned barcode in the arrival-from-platform flow by recording the service in the
 * shared ServiceAssignmentList singleton and mirroring it in this processor's Assignments
 * dictionary for display. DoProcessAsync adds the assignment, then branches: a service already
 * shown gets its volume counts refreshed, while an unseen one gets a new display entry with the
 * next order number. New services raise a question asking whether to accept them, unless the user
 * has already chosen to accept all, and camera scanning is paused around that question. Every
 * barcode ends with a totals update and then a completion message.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Logic.Assignment;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Presentation.Logic.Views.Assign.Questions;
using JalvaNex.Plugins.Device.Core;
using JalvaNex.Plugins.Notification.Messages.OneWay;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Question;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Result;
using MvvmCross;
using static PelviDor.Mobile.Presentation.Logic.Common.Constants;

namespace PelviDor.Mobile.Presentation.Logic.Views.Assign.BarcodeProcessors
{
	/// <summary>
	///     Barcode processor used in:
	///     - AçãoChegadaDaPlataformaActivity
	/// </summary>
	internal class ArrivalFromPlatformBarcodeProcessor : ServiceBarcodeProcessorBase
	{
		/// <summary>
		/// Set once the user picks the second answer (index 1) of the new-service question; from
		/// then on, for the life of this instance, new services skip the question and play the New
		/// sound instead. Nothing shown resets it.
		/// </summary>
		private bool _acceptAllNewAssignments;

		public ArrivalFromPlatformBarcodeProcessor(BarcodeProcessorParameters processorParameters,
			IAssignmentType assignmentTypeManager)
			: base(processorParameters, assignmentTypeManager)
		{
		}

		/// <summary>
		/// Returns false on every call, so wherever the base consults it, no franchise question is
		/// raised in this flow.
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
			// Keep the assignment type of the existing assignment if the barcode is already on the list
			var assignmentTypeOriginal = assignmentType;

			// The type is captured before the Add below so ProcessExistingAssignmentAsync can
			// compare it with the type of the entry read back after the add and choose the sound.
			if (ServiceAssignmentList.Instance.Assignments.ContainsKey(serviceNumber))
			{
				assignmentTypeOriginal = ServiceAssignmentList.Instance.Assignments[serviceNumber].AssignmentType;
			}

			// Insert the assignment in the list
			ServiceAssignmentList.Instance.Add(new ServiceAssignment
			{
				AssignmentType = assignmentType,
				AssingmentOperation = ServiceAssignmentOperationEnum.Add,
				Franchise = ServiceBarcodeLogic.Instance.GetFranchise(barcode, AssignmentTypeManager.AssignmentType),
				PickType = pickType,
				ServiceNumber = serviceNumber,
				Barcodes = new List<string>(),
				Id = System.Guid.NewGuid()
			}, barcode);

			// The entry is read back by service number rather than using the object just built,
			// and this lookup relies on Add having stored an entry under that key.
			var assignment = ServiceAssignmentList.Instance.Assignments[serviceNumber];

			// Process the new or existing assigment for the barcode
			if (Assignments.ContainsKey(serviceNumber))
			{
				// The branch tests this processor's Assignments, not the shared list, so a service
				// known to the shared list but not yet shown here takes the new-assignment path.
				await ProcessExistingAssignmentAsync(assignment, assignmentTypeOriginal);
			}
			else
			{
				await ProcessNewAssignmentAsync(assignment, barcode);
			}

			// Update totals
			UpdateTotalsAction(false);

			// notify
			await NotificationManager.PublishAsync(new NotificationProcessBarcodeCompleteMessage(this),
				NotificationsContext);
		}

		/// <summary>
		/// Copies the stored volume counts into the displayed entry and plays Ok when the type is
		/// unchanged, or New when it differs from previousAssignmentType.
		/// </summary>
		private async Task ProcessExistingAssignmentAsync(ServiceAssignment assignment,
			ServiceAssignmentTypeEnum previousAssignmentType)
		{
			// Update the read volume count in the existing assignment
			var existingAssigment = Assignments[assignment.ServiceNumber];
			existingAssigment.VolumesRead = assignment.AssignedVolumes;
			existingAssigment.VolumesTotal = assignment.TotalVolumes;
			// Complete only on exact equality: 3 read of 3 total is complete, while 2 of 3 is not.
			existingAssigment.IsComplete = existingAssigment.VolumesRead == existingAssigment.VolumesTotal;

			await NotificationManager.DelayedPublishAsync(
				new NotificationGenericMessage(this, TextSource.GetText("Common_Notification_BarcodeCorrect")));

			// if the assignment type changed play a different sound
			var soundType = assignment.AssignmentType == previousAssignmentType
				? SoundTypeEnum.Ok
				: SoundTypeEnum.New;

			await BarcodeReadFeedback.FeedbackAsync(soundType);
		}

		/// <summary>
		/// The display entry is added before any question, so the service stays listed whichever
		/// answer is given; answer index 0 only leaves the accept-all flag unset.
		/// </summary>
		private async Task ProcessNewAssignmentAsync(ServiceAssignment assignment, string barcode)
		{
			// Calc order
			var order = Assignments.Values.Count == 0 ? 0 : Assignments.Values.Max(s => s.Order) + 1;

			// Assign new service
			var franchise = ServiceBarcodeLogic.Instance.GetFranchise(barcode, AssignmentTypeManager.AssignmentType);
			var imageId = await AssignmentTypeManager.GetImageIdAsync(assignment.ServiceNumber);

			// Order is 0 when the dictionary is empty, because Max would throw on an empty
			// sequence; otherwise it is one past the highest, so orders 0, 1 and 4 give 5. TryAdd
			// leaves an existing entry for the same service number untouched, and ImageId falls
			// back to an empty string when the image id has no mapping.
			Assignments.TryAdd(assignment.ServiceNumber, new AssignmentPresentation(AssignmentTypeManager.AssignmentType)
			{
				ShowVolumeInfo = true,
				AddedService = true,
				Order = order,
				ServiceNumber = assignment.ServiceNumber,
				VolumesRead = assignment.AssignedVolumes,
				VolumesTotal = assignment.TotalVolumes,
				Barcode = barcode,
				ShowFranchise = AssignmentTypeManager.ShowFranchise,
				Franchise = franchise,
				FranchiseFormatted = AssignmentTypeManager.GetFranchiseDescription(franchise),
				ImageId = AssignmentsImageMapping.ContainsKey(imageId) ? AssignmentsImageMapping[imageId] : ""
			});

			if (!_acceptAllNewAssignments)
			{
				await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Delete);

				var possibleAnswers = new List<string>
				{
					TextSource.GetText("Message_Question_Accept"),
					TextSource.GetText("Message_Question_AcceptAll")
				};

				// Pauses the camera scan while the question is open, and ResetScannerAsync
				// restarts it once the answer arrives; both do nothing for other read types.
				await CancelScannerAsync();

				var result = await NotificationManager.PublishAsync<NotificationQuestionCustomAnswerResult>(
					new NotificationQuestionWithCustomAnswerMessage(this,
						TextSource.GetText("Common_Notification_NewBarcode"),
						possibleAnswers));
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
			if (BarcodeReadType == Libraries.Interfaces.Device.BarcodeReadTypeEnum.Camera)
			{
				await BarcodeReader.CancelScanAsync();
			}
		}

		private async Task ResetScannerAsync()
		{
			// Reset the scanner
			if (BarcodeReadType == Libraries.Interfaces.Device.BarcodeReadTypeEnum.Camera)
			{
				await BarcodeReader.ScanAsync();
			}
		}
	}
}
