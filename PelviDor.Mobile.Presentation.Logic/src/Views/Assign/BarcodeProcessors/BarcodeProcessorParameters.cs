using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using PelviDor.Mobile.Libraries.Interfaces.Device;

namespace PelviDor.Mobile.Presentation.Logic.Views.Assign.BarcodeProcessors
{
	/// <summary>
	/// Parameters of views or services that want to process a barcode
	/// </summary>
	public sealed class BarcodeProcessorParameters
	{
		/// <summary>
		/// Assignments that are being built (all the amounts that would be assigned, not only the ones processed)
		/// </summary>
		public ConcurrentDictionary<string, IAssignmentPresentation> Assignments { get; }

		/// <summary>
		/// Default Franchise
		/// </summary>
		public string DefaultFranchise { get; }

		/// <summary>
		/// Pairs of Question-anwser selected
		/// </summary>
		public List<KeyValuePair<FranchiseAssignmentQuestion, FranchiseAssignmentAnswer>> Answers { get; }

		/// <summary>
		/// Context to notify in case of messages for batch operations
		/// </summary>
		public string NotificationsContext { get; }

		/// <summary>
		/// Action method in the view to trigger in case of totals updates needed
		/// </summary>
		public Action<bool> UpdateTotalsAction { get; }

		/// <summary>
		/// Context to notify in case of a barcode believed to be a service but the checksum not matching
		/// </summary>
		public string ScannerNotificationsContext { get; }

		/// <summary>
		/// How the user wants the barcodes to be read (if using a device)
		/// </summary>
		public BarcodeReadTypeEnum BarcodeReadType { get; }

		/// <summary>
		/// Current notes to use
		/// </summary>
		public string CurrentNotes { get; }

		/// <summary>
		/// True if any of the franchise options was selected
		/// </summary>
		public bool AnyFranchiseOptionSelected { get; }

		/// <summary>
		/// Constructor
		/// </summary>
		public BarcodeProcessorParameters(ConcurrentDictionary<string, IAssignmentPresentation> assignments, string defaultFranchise, List<KeyValuePair<FranchiseAssignmentQuestion, FranchiseAssignmentAnswer>> answers, string notificationsContext, Action<bool> updateTotalsAction, string scannerNotificationsContext, BarcodeReadTypeEnum barcodeReadType, string assignmentTypeNotes, bool anyFranchiseOptionSelected)
		{
			// The dictionary is stored as given, not copied, so processors add to and update the
			// same assignments the view shows.
			Assignments = assignments;
			DefaultFranchise = defaultFranchise;
			Answers = answers;
			NotificationsContext = notificationsContext;
			// Processors call this after each scan; the pre-classify processor passes false.
			UpdateTotalsAction = updateTotalsAction;
			ScannerNotificationsContext = scannerNotificationsContext;
			BarcodeReadType = barcodeReadType;
			CurrentNotes = assignmentTypeNotes;
			// All values are taken as given; nothing here checks for null, so callers must supply
			// what the processors use.
			AnyFranchiseOptionSelected = anyFranchiseOptionSelected;
		}
	}
}
