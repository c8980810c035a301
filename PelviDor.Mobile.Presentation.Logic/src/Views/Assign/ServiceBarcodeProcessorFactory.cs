/*
 * Picks and caches the barcode processor that handles scans for the current assignment type. A
 * static table maps each assignment type to a function of the any-franchise flag that returns a
 * processor class. The chosen class is built by reflection with a fresh parameter snapshot of the
 * shared presentation model. The factory keeps only the last processor: while the assignment type
 * (and, for delivery assignment, the flag) stays the same, the cached instance is returned after
 * its parameters are refreshed from the model; otherwise a new instance replaces it.
 */
using System;
using System.Collections.Generic;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Logic.Assignment;
using PelviDor.Mobile.Presentation.Logic.Views.Assign.BarcodeProcessors;

namespace PelviDor.Mobile.Presentation.Logic.Views.Assign
{
    internal class ServiceBarcodeProcessorFactory
    {
        /// <summary>
        /// Shared presentation model read on every call; parameters are rebuilt from it, so changes
        /// to the model reach the processor on the next call.
        /// </summary>
        ServiceAssignmentPresentation _model;
        ServiceBarcodeProcessorBase _currentProcessor;
        /// <summary>
        /// Flag value the cached processor was created with; it is compared only for delivery
        /// assignment.
        /// </summary>
        bool _anyFranchiseOptionSelected;

        /// <summary>
        /// Each entry takes the any-franchise flag, but only DeliveryAssignment and Platform use
        /// it: a true flag returns the any-franchise platform processor and a false flag the plain
        /// platform processor. Several types share one processor class, yet the cache is keyed on
        /// the type, so moving from NotificationReviewInPlatform to ServiceReview still builds a
        /// new ReviewOrWithholdInPlatformProcessor. A type with no entry, such as Unknown, makes
        /// the lookup throw KeyNotFoundException.
        /// </summary>
        static Dictionary<ServiceAssignmentTypeEnum, Func<bool, Type>> _allProcessorTypes = new Dictionary<ServiceAssignmentTypeEnum, Func<bool, Type>>
        {
            {ServiceAssignmentTypeEnum.DeliveryAssignment, (bool anyFranchiseOptionSelected) => { return anyFranchiseOptionSelected ? typeof(PlatformAnyFranchiseBarcodeProcessor) :typeof(PlatformBarcodeProcessor); } },
            {ServiceAssignmentTypeEnum.Platform, (bool anyFranchiseOptionSelected) => { return anyFranchiseOptionSelected ? typeof(PlatformAnyFranchiseBarcodeProcessor) :typeof(PlatformBarcodeProcessor); } },
            {ServiceAssignmentTypeEnum.PassThroughPlatform, (bool anyFranchiseOptionSelected) => typeof(PassThroughPlatformProcessor) },
            {ServiceAssignmentTypeEnum.RemoveFromPointCorner, (bool anyFranchiseOptionSelected) => typeof(RemoveFromPointCornerBarcodeProcessor) },
            {ServiceAssignmentTypeEnum.PointCorner, (bool anyFranchiseOptionSelected) => typeof(PointCornerBarcodeProcessor) },
            {ServiceAssignmentTypeEnum.DeliveryNotifyService, (bool anyFranchiseOptionSelected) => typeof(DeliveryBarcodeProcessor) },
            {ServiceAssignmentTypeEnum.PickingAssignment, (bool anyFranchiseOptionSelected) => typeof(PickingBarcodeProcessor) },
            { ServiceAssignmentTypeEnum.NotificationReviewInPlatform, (bool anyFranchiseOptionSelected) => typeof(ReviewOrWithholdInPlatformProcessor) },
            { ServiceAssignmentTypeEnum.NotificationWithholdInPlatform, (bool anyFranchiseOptionSelected) => typeof(ReviewOrWithholdInPlatformProcessor) },
            { ServiceAssignmentTypeEnum.ArrivalToPlatform, (bool anyFranchiseOptionSelected) => typeof(ArrivalToPlatformBarcodeProcessor) },
            { ServiceAssignmentTypeEnum.DepartureToPlatform, (bool anyFranchiseOptionSelected) => typeof(DepartureToPlatformBarcodeProcessor) },
            { ServiceAssignmentTypeEnum.ArrivalFromPlatform, (bool anyFranchiseOptionSelected) => typeof(ArrivalFromPlatformBarcodeProcessor) },
            { ServiceAssignmentTypeEnum.ServiceConfirmation, (bool anyFranchiseOptionSelected) => typeof(ServiceConfirmationBarcodeProcessor) },
            { ServiceAssignmentTypeEnum.PublicServiceConfirmation, (bool anyFranchiseOptionSelected) => typeof(ServiceConfirmationBarcodeProcessor) },
            { ServiceAssignmentTypeEnum.NotifyAboutClosedDelivery , (bool anyFranchiseOptionSelected) => typeof(ReopenDeliveryProcessor) },
            { ServiceAssignmentTypeEnum.MarkDeliveries, (bool anyFranchiseOptionSelected) => typeof(MarkDeliveriesBarcodeProcessor) },
            { ServiceAssignmentTypeEnum.MarkPickings, (bool anyFranchiseOptionSelected) => typeof(MarkPickingsBarcodeProcessor) },
            { ServiceAssignmentTypeEnum.PreClassifyInPlatform, (bool anyFranchiseOptionSelected) => typeof(PreClassifyInPlatformBarcodeProcessor) },
            { ServiceAssignmentTypeEnum.MarkServices, (bool anyFranchiseOptionSelected) => typeof(MarkServicesBarcodeProcessor) },
            { ServiceAssignmentTypeEnum.CreateVehicle, (bool anyFranchiseOptionSelected) => typeof(VehicleBarcodeProcessor) },
            { ServiceAssignmentTypeEnum.UpdateVehicle, (bool anyFranchiseOptionSelected) => typeof(VehicleBarcodeProcessor) },
            { ServiceAssignmentTypeEnum.ArrivalServiceAssignment, (bool anyFranchiseOptionSelected) => typeof(DeliveryBarcodeProcessor) },
            { ServiceAssignmentTypeEnum.DepartureServiceAssignment, (bool anyFranchiseOptionSelected) => typeof(DeliveryBarcodeProcessor) },
            { ServiceAssignmentTypeEnum.RegressionStates, (bool anyFranchiseOptionSelected) => typeof(RegresionStatesBarcodeProcessor) },
            { ServiceAssignmentTypeEnum.DepartureToPointCornerForDestination, (bool anyFranchiseOptionSelected) => typeof(DepartureToPointCornerDestinationBarcodeProcessor) },
            { ServiceAssignmentTypeEnum.DepositDeliveriesInPointCorner, (bool anyFranchiseOptionSelected) => typeof(DepositDeliveriesInPointCornerBarcodeProcessor) },
            { ServiceAssignmentTypeEnum.ArrivalFromPointCornerForDestination, (bool anyFranchiseOptionSelected) => typeof(ArrivalFromPointCornerDestinationBarcodeProcessor) },
            { ServiceAssignmentTypeEnum.AssignPickingsInPointCorner, (bool anyFranchiseOptionSelected) => typeof(PointCornerBarcodeProcessor) },
            { ServiceAssignmentTypeEnum.RemovePickingsFromPointCorner, (bool anyFranchiseOptionSelected) => typeof(RemoveFromPointCornerBarcodeProcessor) },
            { ServiceAssignmentTypeEnum.ArrivalFromPointCornerOrigin, (bool anyFranchiseOptionSelected) => typeof(ArrivalFromPointCornerDestinationBarcodeProcessor) },
            { ServiceAssignmentTypeEnum.ServicePicking, (bool anyFranchiseOptionSelected) => typeof(PickingBarcodeProcessor) },
            { ServiceAssignmentTypeEnum.DocumentationPicking, (bool anyFranchiseOptionSelected) => typeof(PickingBarcodeProcessor) },
            { ServiceAssignmentTypeEnum.BranchConfirmationPicking, (bool anyFranchiseOptionSelected) => typeof(PickingBarcodeProcessor) },
            { ServiceAssignmentTypeEnum.ServiceReview, (bool anyFranchiseOptionSelected) => typeof(ReviewOrWithholdInPlatformProcessor) }

        };

        /// <summary>
        /// The model is held for the factory's lifetime and is not checked here; a null model
        /// throws only when parameters are first built.
        /// </summary>
        public ServiceBarcodeProcessorFactory(ServiceAssignmentPresentation model)
        {
            _model = model;
        }

        /// <summary>
        /// Starts as Unknown with no processor, so the first call always creates one.
        /// </summary>
        ServiceAssignmentTypeEnum _currentAssignType = ServiceAssignmentTypeEnum.Unknown;
        public ServiceBarcodeProcessorBase GetBarcodeProcessor(ServiceAssignmentTypeEnum assignmentType, IAssignmentType assignmentTypeManager, bool anyFranchiseOptionSelected)
        {
            // On reuse, the assignmentTypeManager argument is not used; the processor keeps the
            // one it was created with.
            if (CanUseCurrentProcessor(assignmentType, anyFranchiseOptionSelected))
            {
                var param = GetProcessorParameters(_model);
                _currentProcessor.UpdateProcessorParameters(param);
                return _currentProcessor;
            }
            // Example: DeliveryAssignment with the flag true gives
            // PlatformAnyFranchiseBarcodeProcessor. A later call with the same type and the flag
            // false fails the reuse test and builds a PlatformBarcodeProcessor.
            _anyFranchiseOptionSelected = anyFranchiseOptionSelected;
            _currentAssignType = assignmentType;
            var processorType = _allProcessorTypes[assignmentType](anyFranchiseOptionSelected);
            _currentProcessor = GetBarcodeProcessorInstance(processorType, _model, assignmentTypeManager);
            return _currentProcessor;
        }

        ServiceBarcodeProcessorBase GetBarcodeProcessorInstance(Type processorType, ServiceAssignmentPresentation assignmentPresentation, IAssignmentType assignmentTypeManager)
        {
            var param = GetProcessorParameters(assignmentPresentation);
            // Reflection needs a public constructor on each mapped class taking
            // BarcodeProcessorParameters and IAssignmentType in that order; a class without one
            // fails here with MissingMethodException.
            var processor = Activator.CreateInstance(processorType, new object[] { param, assignmentTypeManager });
            return (ServiceBarcodeProcessorBase)processor;
        }

        bool CanUseCurrentProcessor(ServiceAssignmentTypeEnum assignmentType, bool anyFranchiseOptionSelected)
        {
            var result = assignmentType == _currentAssignType && _currentProcessor != null;
            // The flag is checked only for DeliveryAssignment; for every other type, including
            // Platform, a matching type and an existing processor alone allow reuse.
            if (assignmentType == ServiceAssignmentTypeEnum.DeliveryAssignment)
                result &= (_anyFranchiseOptionSelected == anyFranchiseOptionSelected);
            return result;
        }

        BarcodeProcessorParameters GetProcessorParameters(ServiceAssignmentPresentation assignmentPresentation)
        {
            // Builds a new snapshot each time from the model's current values; a missing current
            // assignment type or missing notes becomes an empty string.
            return new BarcodeProcessorParameters(assignmentPresentation.Assignments,
                        assignmentPresentation.DefaultFranchise,
                        assignmentPresentation.Answers,
                        assignmentPresentation.Context,
                        assignmentPresentation.SetTotalsInfo,
                        assignmentPresentation.ScannerNotificationsContext,
                        barcodeReadType: assignmentPresentation.BarcodeReadType,
						assignmentTypeNotes: assignmentPresentation.CurrentAssignmentType?.Notes ?? "",
                        anyFranchiseOptionSelected: assignmentPresentation.AnyFranchiseOptionSelected);
        }
    }
}
